/*
 * Runs LauncherMain and RequirementsChecker against shell scripts placed first on PATH, then
 * checks what those scripts received and what launcher.log holds. Each test's constructor writes a
 * recording javaw into a private temporary folder and clears jars and the log from the program
 * folder. Dispose restores PATH and clears them again. Launch tests read the recorded arguments
 * back through received.
 */
using System;
using System.IO;
using System.Threading;
using Launcher;
using Launcher.common;
using Xunit;

// The tests share the program's folder, its launcher.log and PATH.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    public class LauncherTests : IDisposable
    {
        static readonly string programDir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string logPath = Path.Combine(programDir, "launcher.log");
        /// <summary>
        /// Captured per instance, so each test restores the PATH it started with, even after a test
        /// replaces PATH outright.
        /// </summary>
        readonly string originalPath = Environment.GetEnvironmentVariable("PATH");
        readonly string recordDir = Directory.CreateTempSubdirectory().FullName;

        public LauncherTests()
        {
            // A javaw that writes the arguments it receives, one a line, to <jar name>.args.
            string javaw = Path.Combine(recordDir, "javaw");
            // $1 is -jar and $2 the jar path, so the file is named after the jar; writing to .tmp
            // and then renaming means a reader never sees a half-written list.
            File.WriteAllText(javaw, "#!/bin/sh\nf=\"" + recordDir + "/$(basename \"$2\")\"\n"
                + "printf '%s\\n' \"$@\" > \"$f.tmp\" && mv \"$f.tmp\" \"$f.args\"\n");
            File.SetUnixFileMode(javaw, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            // Prepended so this javaw is found before any installed one.
            Environment.SetEnvironmentVariable("PATH", recordDir + ":" + originalPath);
            // Also clears leftovers from an earlier interrupted run.
            cleanProgramDir();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", originalPath);
            cleanProgramDir();
            Directory.Delete(recordDir, true);
        }

        static void cleanProgramDir()
        {
            File.Delete(logPath);
            foreach (var jar in Directory.GetFiles(programDir, "*.jar"))
                File.Delete(jar);
        }

        string[] received(string jarName)
        {
            string file = Path.Combine(recordDir, jarName + ".args");
            // Polls up to 100 times at 100 ms, about ten seconds, because the launched process may
            // still be running when Start returns; a file still missing then makes ReadAllLines
            // throw.
            for (int i = 0; i < 100 && !File.Exists(file); i++)
                Thread.Sleep(100);
            return File.ReadAllLines(file);
        }

        [Fact]
        public void startsTheJarInItsFolderWithEveryArgumentForwardedAndLogged()
        {
            File.WriteAllText(Path.Combine(programDir, "app.jar"), "");

            new LauncherMain().Start(new[] { "--name", "a b\\", "say \"hi\"", "", "2026/12/14", "--password", "secret" });

            // Concatenated without a separator, matching the FullPath the launcher logs.
            string jar = programDir + "app.jar";
            Assert.Equal(new[] { "-jar", jar, "--name", "a b\\", "say \"hi\"", "", "2026/12/14", "--password", "secret" },
                received("app.jar"));
            string log = File.ReadAllText(logPath);
            Assert.Contains("Filenames: app.jar" + Environment.NewLine + "FullPath: " + jar + Environment.NewLine, log);
            // Arguments are joined by single spaces, so the empty one leaves a double space; after
            // the argument starting with --pass, only asterisks appear.
            Assert.Contains("Arguments: --name a b\\ say \"hi\"  2026/12/14 --password******** " + Environment.NewLine, log);
            Assert.DoesNotContain("secret", log);
            Assert.EndsWith("Operation finished : true", log);
        }

        [Fact]
        public void namedFilesTakePrecedenceAndOneWithoutJarStopsTheLaunch()
        {
            File.WriteAllText(Path.Combine(programDir, "app.jar"), "");

            // The app.jar in the folder is ignored once arguments name files, and notes.txt,
            // having no .jar, ends the run after a.jar started.
            new LauncherMain().Start(new[] { "/a.jar", "/notes.txt", "/b.jar", "--pass" });

            // The named jar still receives every argument, its own name included.
            Assert.Equal(new[] { "-jar", programDir + "a.jar", "/a.jar", "/notes.txt", "/b.jar", "--pass" },
                received("a.jar"));
            Assert.False(File.Exists(Path.Combine(recordDir, "b.jar.args")));
            Assert.False(File.Exists(Path.Combine(recordDir, "app.jar.args")));
            string log = File.ReadAllText(logPath);
            Assert.Contains("Filenames: notes.txt" + Environment.NewLine, log);
            Assert.Contains("Arguments: /a.jar /notes.txt /b.jar --pass******** " + Environment.NewLine, log);
            Assert.Contains("Operation finished : false" + Environment.NewLine + "Exception: ", log);
        }

        [Fact]
        public void writesNoLogWhenThereIsNothingToLaunch()
        {
            new LauncherMain().Start(new[] { "--name", "x" });

            Assert.False(File.Exists(logPath));
        }

        [Fact]
        public void javaIsInstalledUpToTheVersionThatJavaExeReports()
        {
            var stubs = new DirectoryInfo(programDir);
            // Walks up from the build output until a folder containing stubs is found.
            while (!Directory.Exists(Path.Combine(stubs.FullName, "stubs")))
                stubs = stubs.Parent;
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs.FullName, "stubs") + ":" + originalPath);
            var checker = new RequirementsChecker();

            Assert.True(checker.isJavaInstalled(1.8));
            // The stub's reported version satisfies 1.8 but not 18.
            Assert.False(checker.isJavaInstalled(18));

            // A first release reports its version without a minor part.
            string javaExe = Path.Combine(recordDir, "java.exe");
            // The version goes to standard error.
            File.WriteAllText(javaExe, "#!/bin/sh\necho 'openjdk version \"21\" 2023-09-19' >&2\n");
            File.SetUnixFileMode(javaExe, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            Environment.SetEnvironmentVariable("PATH", recordDir + ":" + originalPath);
            // The same checker sees the new PATH, so the lookup happens on each call.
            Assert.True(checker.isJavaInstalled(21));
        }

        [Fact]
        public void javaIsNotInstalledWithoutJavaExeAndTheErrorIsLogged()
        {
            // Only the recording javaw is reachable, so no java.exe can be found.
            Environment.SetEnvironmentVariable("PATH", recordDir);

            Assert.False(new RequirementsChecker().isJavaInstalled(1.8));
            Assert.StartsWith("Eroare : ", File.ReadAllText(logPath));
        }
    }
}
