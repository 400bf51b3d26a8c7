using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// The stand-in hoop of stubs/hoop, plugged in for a test; its programs (DFU-programmer.exe,
    /// format.com) are on PATH, where the FirmwareUpdater finds them by name.
    /// </summary>
    sealed class StandInHoop : IDisposable
    {
        public const string Drive = "/media/PHOENIX";
        static readonly string folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "hoop"));

        static StandInHoop()
        {
            Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public StandInHoop(string arguments)
        {
            Run("plug " + arguments);
        }

        public static void Run(string arguments)
        {
            using (Process hoop = Process.Start(new ProcessStartInfo(Path.Combine(folder, "hoop"), arguments) { UseShellExecute = false }))
            {
                hoop.WaitForExit();
                if (hoop.ExitCode != 0)
                    throw new InvalidOperationException("hoop " + arguments + " failed");
            }
        }

        public static string Info
        {
            get { return File.ReadAllText(Path.Combine(Drive, "hoopinfo.txt")); }
        }

        public void Dispose()
        {
            Run("unplug");
        }
    }
}
