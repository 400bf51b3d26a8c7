using System.IO;

namespace FirmwareUpdate {
    public static class Util {
        public static FirmwareUpdater FirmwareUpdaterInstance { get; set; }

        /// <summary>
        /// Copies the files of a folder onto the root of a drive, replacing files of the same name.
        /// </summary>
        public static void Copy(string folder, string drive) {
            foreach (string file in Directory.GetFiles(folder)) {
                File.Copy(file, Path.Combine(drive, Path.GetFileName(file)), true);
            }
        }
    }
}
