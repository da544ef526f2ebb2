// Stand-in for the SQL Server 2019 Express installer (SQLEXPR_x64_ENU.exe), which cannot be had
// here. It installs nothing: it only starts the processes that the wizard watches and creates the
// instance's registry key that the wizard checks. A real build embeds the real installer instead.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace Agilent.Aria.SQLServerInstallWrapper.Stubs
{
    /// <summary>
    /// Represents the stand-in installer.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Main
        /// </summary>
        /// <param name="args">the silent-install arguments</param>
        /// <returns>the exit code</returns>
        public static int Main(string[] args)
        {
            if (Process.GetCurrentProcess().ProcessName == "ScenarioEngine")
            {
                // Stays long enough for the wizard's one-second poll to see this process.
                Thread.Sleep(5000);

                foreach (string arg in args)
                {
                    if (arg.StartsWith("/INSTANCENAME=", StringComparison.OrdinalIgnoreCase))
                    {
                        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + arg.Substring("/INSTANCENAME=".Length)).Close();
                    }
                }

                return 0;
            }

            // Extracts into <temp>\SQLEXPR_x64_ENU, the folder that the wizard removes afterwards.
            string extractionFolderPath = Path.Combine(Path.GetTempPath(), "SQLEXPR_x64_ENU");
            string scenarioEnginePath = Path.Combine(extractionFolderPath, "ScenarioEngine.exe");
            Directory.CreateDirectory(extractionFolderPath);
            File.Copy(Assembly.GetExecutingAssembly().Location, scenarioEnginePath, true);

            // The same arguments are the command line less the program's own path.
            string commandLine = Environment.CommandLine.TrimStart();
            int programEnd = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) + 1 : commandLine.IndexOf(' ');
            string arguments = programEnd > 0 && programEnd < commandLine.Length ? commandLine.Substring(programEnd).TrimStart() : string.Empty;

            using (Process scenarioEngine = Process.Start(new ProcessStartInfo(scenarioEnginePath, arguments) { UseShellExecute = false }))
            {
                scenarioEngine.WaitForExit();

                return scenarioEngine.ExitCode;
            }
        }
    }
}
