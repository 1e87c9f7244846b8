namespace RenreVex
{
    partial class PleaseWaitDlg
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.ProgressBar m_ProgressBar;
        private System.Windows.Forms.Label m_ProgressLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PleaseWaitDlg));
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_ProgressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // m_ProgressBar
            // 
            resources.ApplyResources(this.m_ProgressBar, "m_ProgressBar");
            this.m_ProgressBar.Name = "m_ProgressBar";
            this.m_ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // m_ProgressLabel
            // 
            resources.ApplyResources(this.m_ProgressLabel, "m_ProgressLabel");
            this.m_ProgressLabel.Name = "m_ProgressLabel";
            // 
            // PleaseWaitDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ProgressLabel);
            this.Controls.Add(this.m_ProgressBar);
            this.Controls.Add(this.m_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "PleaseWaitDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.PleaseWaitDlg_Shown);
            this.Activated += new System.EventHandler(this.PleaseWaitDlg_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PleaseWaitDlg_FormClosing);
            this.Load += new System.EventHandler(this.PleaseWaitDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
