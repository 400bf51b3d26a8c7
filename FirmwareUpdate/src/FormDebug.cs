using System;
using System.Windows.Forms;

namespace FirmwareUpdate {
    /// <summary>
    /// Device-level messages (and drive arrival/removal) above, serial-port messages below.
    /// Safe to call from any thread.
    /// </summary>
    public partial class FormDebug : Form {
        /// <summary>
        /// These let Invoke call the same method again on the UI thread.
        /// </summary>
        private delegate void AppendTextDelegate(TextBox textBox, string text, DateTime? timestamp);
        private delegate void SetVisibilityDelegate(bool visible);

        public FirmwareUpdater FirmwareUpdater { get; set; }

        public FormDebug() {
            InitializeComponent();
        }

        public void LogDebugMessage(string message, bool printTimestamp) {
            this.AppendText(txtDeviceMessages, message, printTimestamp ? DateTime.Now : (DateTime?)null);
        }

        public void LogDebugMessage(SerialMessage message, bool printTimestamp) {
            // A serial message keeps its own timestamp, not the time it was logged.
            this.AppendText(txtSerialMessages, message.Message, printTimestamp ? message.Timestamp : (DateTime?)null);
        }

        public void SetVisibility(bool visible) {
            if (this.InvokeRequired) {
                // Invoke waits until the UI thread has run the call.
                this.Invoke(new SetVisibilityDelegate(SetVisibility), visible);
                return;
            }
            this.Visible = visible;
            if (visible) {
                this.BringToFront();
            }
        }

        private void AppendText(TextBox textBox, string text, DateTime? timestamp) {
            if (textBox.InvokeRequired) {
                textBox.Invoke(new AppendTextDelegate(AppendText), textBox, text, timestamp);
                return;
            }
            // No line break is added, so each text carries its own; a timestamped line reads like
            // "14:03:07.125: text".
            textBox.AppendText(timestamp == null ? text : string.Format("{0:HH:mm:ss.fff}: {1}", timestamp, text));
        }

        //Closing only hides the window, so it keeps collecting messages
        private void FormDebug_FormClosing(object sender, FormClosingEventArgs e) {
            // Only a user's close is cancelled; closing for application exit or shutdown still
            // goes through.
            if (e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = true;
                this.Visible = false;
            }
        }
    }
}
