using System;
using System.Diagnostics;
using System.Globalization;
using Launcher.common;

namespace Launcher
{
    public class RequirementsChecker
    {
        public RequirementsChecker()
        {
        }

        public bool isJavaInstalled(double requiredVersion)
        {
            try
            {
                using var process = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = "java.exe",
                        Arguments = " -version",
                        RedirectStandardError = true,
                        UseShellExecute = false
                    }
                };

                // When the process does not start, output stays empty, so the version parsing
                // below throws and the catch returns false.
                string output = process.Start() ? process.StandardError.ReadToEnd() : "";

                if (output.ToLower().Contains("is not recognized")) return false;

                // The third space-separated token of the version banner is the quoted version, with
                // ".0" added for a version without a minor part; for "1.8.0_202" the next line yields
                // 1.8, for "11.0.2" it yields 11.0, and for "21" it yields 21.0.
                var vstr = output.Split(' ')[2].Replace("\"", "") + ".0";
                var versionStr = vstr.Split('.')[0] + "." + vstr.Split('.')[1];

                // Invariant culture keeps the dot as the decimal separator whatever the machine
                // locale is.
                return Convert.ToDouble(versionStr, CultureInfo.InvariantCulture) >= requiredVersion;
            }
            catch (Exception e)
            {
                Logger.log("Eroare : " + e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }
        }
    }
}
