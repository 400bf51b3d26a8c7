using System;
using System.Windows.Forms;
using FirmwareUpdate.Properties;

namespace FirmwareUpdate {
    /// <summary>
    /// The FenveVia account's username and password: saved to the settings, then used to log in.
    /// </summary>
    public partial class AccountSettingsForm : Form {
        /// <summary>
        /// Must be set before Save is clicked, since btnSave_Click logs in through this form's api.
        /// </summary>
        public FirmwareUpdater FirmwareUpdaterForm { get; set; }

        public AccountSettingsForm() {
            InitializeComponent();
        }

        private void AccountSettingsForm_Load(object sender, EventArgs e) {
            txtUsername.Text = Settings.Default.Username;
            txtPassword.Text = Util.UnprotectPassword(Settings.Default.Password);
        }

        private void btnSave_Click(object sender, EventArgs e) {
            string username = txtUsername.Text;
            Settings.Default["Username"] = username;
            // Only the protected form of the password is stored; the Load handler unprotects it to
            // fill the box.
            Settings.Default["Password"] = Util.ProtectPassword(txtPassword.Text);
            // Saved before logging in, so the account is kept even when the login fails.
            Settings.Default.Save();

            FirmwareUpdater updater = this.FirmwareUpdaterForm;
            // The dialog closes without waiting; the login result reaches the log later.
            updater.api.Login(username, txtPassword.Text).ContinueWith(t => {
                if (t.Result) {
                    updater.LogMessage(string.Format("---FenveVia user '{0}' successfully logged in---", username));
                } else {
                    updater.LogMessage(string.Format("---FenveVia user '{0}' failed to log in. Syncing will be disabled--", username));
                }
            });
            this.DialogResult = DialogResult.OK;
        }
    }
}
