using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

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

        /// <summary>
        /// The account password as the settings keep it: encrypted for the current user.
        /// </summary>
        public static string ProtectPassword(string password) {
            return string.IsNullOrEmpty(password) ? password : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// The password of the settings; one saved before passwords were encrypted is read as it is.
        /// </summary>
        public static string UnprotectPassword(string saved) {
            try {
                return string.IsNullOrEmpty(saved) ? saved : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(saved), null, DataProtectionScope.CurrentUser));
            } catch (Exception) {
                return saved;
            }
        }
    }
}
