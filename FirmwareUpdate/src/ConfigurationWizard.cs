using System;
using System.Windows.Forms;

namespace FirmwareUpdate {
    /// <summary>
    /// Asks for the hoop's board revision, LED upgrade and serial. Model holds the answer, or null when cancelled.
    /// </summary>
    public partial class ConfigurationWizard : Form {
        public HoopConfigModel Model { get; set; }

        public ConfigurationWizard() {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e) {
            this.Model = new HoopConfigModel {
                Revision = rbRevision107.Checked ? 107 : 92,
                IsUpgraded = chkUpgraded.Checked,
                Serial = txtSerial.Text
            };
            this.DialogResult = DialogResult.OK;
        }

        private void ConfigurationWizard_FormClosing(object sender, FormClosingEventArgs e) {
            if (this.DialogResult != DialogResult.OK) {
                this.Model = null;
            }
        }
    }
}
