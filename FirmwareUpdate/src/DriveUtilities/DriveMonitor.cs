using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FenveVia {
    /// <summary>
    /// Finds hoops: by their drive (formatted: it holds hoopinfo.txt; unformatted: a removable
    /// drive that is not ready) or in bootloader mode through the DFU programmer.
    /// </summary>
    public static class DriveMonitor {
        public const string DfuProgrammer = "DFU-programmer.exe";
        public const string DfuTarget = "at32uc3b1256";

        public static List<DriveInfo> GetFormattedDevices() {
            return DriveInfo.GetDrives().Where(x => x.IsReady && File.Exists(Path.Combine(x.RootDirectory.FullName, "hoopinfo.txt"))).ToList();
        }

        public static List<DriveInfo> GetUnformattedDevices() {
            return DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable && !x.IsReady).ToList();
        }

        /// <summary>
        /// The bootloader version of the hoop in bootloader mode, as the DFU programmer answers it; empty when none answers.
        /// </summary>
        public static List<string> GetBootloaderDevices() {
            var devices = new List<string>();
            try {
                string results, errors;
                if (ProcessUtil.Run(DfuProgrammer, DfuTarget + " get bootloader-version", out results, out errors) == 0) {
                    devices.Add(results.Trim());
                }
            } catch (Exception) {
                //no DFU programmer, no bootloader
            }
            return devices;
        }

        /// <summary>
        /// Quick-formats a drive with Windows' format.com and gives it the label; throws when the format fails.
        /// </summary>
        public static void FormatDrive(string drive, string label) {
            string results, errors;
            if (ProcessUtil.Run("format.com", string.Format("{0} /FS:FAT /V:{1} /Q /Y", drive.TrimEnd('\\'), label), out results, out errors) != 0) {
                throw new IOException(errors + results);
            }
        }
    }
}
