/*
 * Writes launcher diagnostics to launcher.log in the program's base directory; each call to either
 * overload replaces the file's previous content instead of appending to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Launcher.common
{
    class Logger
    {
        static string logName = "launcher.log";
        static string currentDir = AppDomain.CurrentDomain.BaseDirectory;

        public static void log(List<string> fileNamesToOpen, string[] args, string result)
        {
            string message = "Launcher log: " + DateTime.Now + Environment.NewLine;

            foreach (var fileName in fileNamesToOpen)
            {
                message += "Filenames: " + fileName + Environment.NewLine;
                message += "FullPath: " + currentDir + fileName + Environment.NewLine;
            }

            message += "Arguments: ";
            for (int i = 0; i < args.Length; i++)
            {
                // An argument containing "pass" is written followed by asterisks, and the argument
                // after it is skipped, so -password secret is logged as -password********.
                if (args[i].Contains("pass"))
                {
                    message += args[i] + "******** ";
                    i++;
                }
                else
                {
                    message += args[i] + " ";
                }
            }


            message += Environment.NewLine + "Operation finished : " + result;

            File.WriteAllText(Path.Combine(currentDir, logName), message);
        }

        public static void log(string message)
        {
            File.WriteAllText(Path.Combine(currentDir, logName), message);
        }
    }
}
