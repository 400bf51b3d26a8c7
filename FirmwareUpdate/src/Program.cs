using System;
using System.Windows.Forms;

namespace FirmwareUpdate {
    static class Program {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its UI thread.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.Run(new FirmwareUpdater());
        }
    }
}
