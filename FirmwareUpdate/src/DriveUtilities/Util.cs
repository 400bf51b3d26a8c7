using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace FenveVia {
    /// <summary>
    /// Commands to a hoop, by its serial port or by the command file (runnow.txt) that it runs
    /// from its drive, and the DFU programmer's view of its bootloader.
    /// </summary>
    public static class Util {
        public static bool CreateRunNow(DriveInfo drive, string text) {
            try {
                File.WriteAllText(Path.Combine(drive.RootDirectory.FullName, "runnow.txt"), text);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        public static void SetBootloader(SerialPort port) {
            port.WriteLine("bootloader");
        }

        public static bool SetBootloader(DriveInfo drive) {
            return CreateRunNow(drive, "bootloader" + Environment.NewLine);
        }

        public static List<DriveInfo> GetFormattedDevices() {
            return DriveMonitor.GetFormattedDevices();
        }

        public static void GetBootloaderVersion(out string results, out string errors) {
            try {
                ProcessUtil.Run(DriveMonitor.DfuProgrammer, DriveMonitor.DfuTarget + " get bootloader-version", out results, out errors);
            } catch (Exception ex) {
                results = "";
                errors = ex.Message;
            }
        }
    }
}
