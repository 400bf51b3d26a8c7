namespace FirmwareUpdate
{
    partial class FormDebug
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
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.txtDeviceMessages = new System.Windows.Forms.TextBox();
            this.txtSerialMessages = new System.Windows.Forms.TextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.txtDeviceMessages);
            this.splitContainer1.Panel2.Controls.Add(this.txtSerialMessages);
            this.splitContainer1.Size = new System.Drawing.Size(600, 450);
            this.splitContainer1.SplitterDistance = 225;
            // 
            // txtDeviceMessages
            // 
            this.txtDeviceMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceMessages.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.txtDeviceMessages.Multiline = true;
            this.txtDeviceMessages.Name = "txtDeviceMessages";
            this.txtDeviceMessages.ReadOnly = true;
            this.txtDeviceMessages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // txtSerialMessages
            // 
            this.txtSerialMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSerialMessages.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.txtSerialMessages.Multiline = true;
            this.txtSerialMessages.Name = "txtSerialMessages";
            this.txtSerialMessages.ReadOnly = true;
            this.txtSerialMessages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // FormDebug
            // 
            this.ClientSize = new System.Drawing.Size(600, 450);
            this.Controls.Add(this.splitContainer1);
            this.Name = "FormDebug";
            this.Text = "Debug";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDebug_FormClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox txtDeviceMessages;
        private System.Windows.Forms.TextBox txtSerialMessages;
    }
}
