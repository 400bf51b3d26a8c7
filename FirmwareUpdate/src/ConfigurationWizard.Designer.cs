namespace FirmwareUpdate
{
    partial class ConfigurationWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblRevision = new System.Windows.Forms.Label();
            this.rbRevision92 = new System.Windows.Forms.RadioButton();
            this.rbRevision107 = new System.Windows.Forms.RadioButton();
            this.chkUpgraded = new System.Windows.Forms.CheckBox();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblRevision
            // 
            this.lblRevision.AutoSize = true;
            this.lblRevision.Location = new System.Drawing.Point(12, 12);
            this.lblRevision.Name = "lblRevision";
            this.lblRevision.Text = "Which board revision is printed on your hoop's circuit board?";
            // 
            // rbRevision92
            // 
            this.rbRevision92.AutoSize = true;
            this.rbRevision92.Checked = true;
            this.rbRevision92.Location = new System.Drawing.Point(24, 36);
            this.rbRevision92.Name = "rbRevision92";
            this.rbRevision92.Text = "Revision 92";
            // 
            // rbRevision107
            // 
            this.rbRevision107.AutoSize = true;
            this.rbRevision107.Location = new System.Drawing.Point(24, 60);
            this.rbRevision107.Name = "rbRevision107";
            this.rbRevision107.Text = "Revision 107";
            // 
            // chkUpgraded
            // 
            this.chkUpgraded.AutoSize = true;
            this.chkUpgraded.Location = new System.Drawing.Point(44, 84);
            this.chkUpgraded.Name = "chkUpgraded";
            this.chkUpgraded.Text = "My revision 107 hoop has the LED upgrade";
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(12, 116);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Text = "Serial number (optional):";
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(160, 113);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(180, 20);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(184, 150);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(265, 150);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // ConfigurationWizard
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(360, 190);
            this.Controls.Add(this.lblRevision);
            this.Controls.Add(this.rbRevision92);
            this.Controls.Add(this.rbRevision107);
            this.Controls.Add(this.chkUpgraded);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConfigurationWizard";
            this.Text = "Hoop Configuration Wizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigurationWizard_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblRevision;
        private System.Windows.Forms.RadioButton rbRevision92;
        private System.Windows.Forms.RadioButton rbRevision107;
        private System.Windows.Forms.CheckBox chkUpgraded;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.TextBox txtSerial;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
