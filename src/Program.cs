/*
 * Entry point that passes the command-line arguments unchanged to LauncherMain.Start.
 */
using Launcher.common;

namespace Launcher
{
    class Program
    {
        static void Main(string[] args)
        {
            new LauncherMain().Start(args);
        }
    }
}
