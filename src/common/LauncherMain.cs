/*
 * Launches files, normally Java jars, from the program's base directory and logs the outcome.
 * Every argument starting with a slash names a file; with none, the first jar in the base
 * directory is used instead. openProcess starts one process per name, running jars through javaw
 * with all original arguments appended in quoted form, and its "true" or "false" string goes to
 * Logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Launcher;

namespace Launcher.common
{
    public class LauncherMain
    {

        private RequirementsChecker reqCheck;

        public LauncherMain()
        {
            reqCheck = new RequirementsChecker();
        }

        public void Start(string[] args)
        {
            startProgram(args);
        }

        private void startProgram(string[] args)
        {
            var currentDir = AppDomain.CurrentDomain.BaseDirectory;

            var filenames = getFileNameToOpen(args);
            // If no argument starts with a slash and the directory holds no jar either, nothing is
            // started or logged.
            if (filenames.Count() == 0)
                filenames = getFirstJarFileNameFound(currentDir);


            if (filenames.Count() == 0) return;

            String result = openProcess(filenames, currentDir, args);

            Logger.log(filenames, args, result);
        }

        private static List<string> getFileNameToOpen(string[] args)
        {
            List<string> filenames = new List<string>();

            foreach (var arg in args)
            {
                // Any argument starting with a slash is taken as a file name, and that slash is
                // dropped, so "/app.jar" becomes "app.jar".
                if (arg.StartsWith('/'))
                {
                    var filename = arg.Remove(0, 1);
                    filenames.Add(filename);
                }
            }
            return filenames;
        }

        private static List<string> getFirstJarFileNameFound(string currentDir)
        {
            List<string> files = new List<string>();

            var jarFiles = Directory.GetFiles(currentDir, "*.jar");
            // Only one name is kept even when several jars exist, and which one depends on the
            // order Directory.GetFiles returns.
            if (jarFiles.Count() > 0)
                files.Add(Path.GetFileName(jarFiles[0]));

            return files;
        }

        private static String openProcess(List<string> filenames, string currentDir, string[] args)
        {
            string result = "true";

            try
            {
                foreach (string filename in filenames)
                {
                    using var proc = new Process();

                    proc.EnableRaisingEvents = false;
                    if (filename.Contains(".jar")) {
                        string jar = currentDir + filename;

                        proc.StartInfo.FileName = "javaw";
                        proc.StartInfo.Arguments = "-jar \"" + jar + "\"";
                    }
                    // Every original argument, including the slash-prefixed file names, follows
                    // the quoted jar path in each process's arguments.
                    proc.StartInfo.Arguments += getArgumentsString(args);
                    proc.Start();
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop, so names after the failing one are not started.
                result = "false" + Environment.NewLine + "Exception: " + e.Message + e.StackTrace;
            }
            return result;
        }

        private static string getArgumentsString(string[] args)
        {
            string arguments = "";
            foreach (var arg in args)
            {
                arguments += (" " + quoteArgument(arg));
            }

            return arguments;
        }

        private static string quoteArgument(string arg)
        {
            // Non-empty arguments without a space, tab or quote pass unchanged; anything else is
            // wrapped in quotes, and an empty argument becomes "".
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return arg;

            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in arg)
            {
                // Backslashes are counted rather than copied, because the next character decides
                // how many are written: before a quote each is doubled and one more escapes the
                // quote, so a"b becomes "a\"b"; before other characters they are written as they
                // are.
                if (ch == '\\')
                {
                    backslashes++;
                }
                else if (ch == '"')
                {
                    quoted.Append('\\', backslashes * 2 + 1);
                    quoted.Append('"');
                    backslashes = 0;
                }
                else
                {
                    quoted.Append('\\', backslashes);
                    quoted.Append(ch);
                    backslashes = 0;
                }
            }
            // Trailing backslashes are doubled so the closing quote is not read as escaped: C:\my
            // dir\ becomes "C:\my dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }



    }

}
