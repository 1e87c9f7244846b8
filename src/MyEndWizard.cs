/*
 * Offers a way out of an ended trial. Buy calls Connect.DoHomepage, Enter Key runs the
 * registration, and Help opens the licence topic. Close and Esc end the dialog with Cancel. Only a
 * full licence found after registering ends it with OK, so the caller can tell from the result
 * whether one was installed.
 */
using System;
using System.Windows.Forms;
using PelriRia.Licensing;

namespace RenreVex
{
    /// <summary>
    /// Shown by Connect.GetLicense when the trial has ended: offers the purchase page and entering
    /// a key (MyRegistration); closes by itself once a full licence is installed.
    /// </summary>
    public class MyEndWizard : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label m_InfoLabel;
        private System.Windows.Forms.Button m_Buy;
        private System.Windows.Forms.Button m_EnterKey;
        private System.Windows.Forms.Button m_Close;
        private System.Windows.Forms.Button m_Help;

        public MyEndWizard()
        {
            InitializeComponent();
        }

        private void Buy_Click(object sender, EventArgs e)
        {
            Connect.DoHomepage();
        }

        private void EnterKey_Click(object sender, EventArgs e)
        {
            // The licence is reloaded after DoRegister returns, whatever that returned. While no
            // full licence is installed, this dialog stays open.
            Connect.DoRegister();
            MlLicense lic = MlLicenseManager.LoadLicense();
            if (lic != null && lic.LicenseType == LicenseType.Full)
                DialogResult = DialogResult.OK;
        }

        private void Help_Click(object sender, EventArgs e)
        {
            Connect.DoHelp(HelpTopicIdx.license, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new
                System.ComponentModel.ComponentResourceManager(typeof(MyEndWizard));
            this.m_InfoLabel = new System.Windows.Forms.Label();
            this.m_Buy = new System.Windows.Forms.Button();
            this.m_EnterKey = new System.Windows.Forms.Button();
            this.m_Close = new System.Windows.Forms.Button();
            this.m_Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_InfoLabel
            // 
            resources.ApplyResources(this.m_InfoLabel, "m_InfoLabel");
            this.m_InfoLabel.Name = "m_InfoLabel";
            // 
            // m_Buy
            // 
            resources.ApplyResources(this.m_Buy, "m_Buy");
            this.m_Buy.Name = "m_Buy";
            this.m_Buy.Click += new System.EventHandler(this.Buy_Click);
            // 
            // m_EnterKey
            // 
            resources.ApplyResources(this.m_EnterKey, "m_EnterKey");
            this.m_EnterKey.Name = "m_EnterKey";
            this.m_EnterKey.Click += new System.EventHandler(this.EnterKey_Click);
            // 
            // m_Close
            // 
            this.m_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Close, "m_Close");
            this.m_Close.Name = "m_Close";
            // 
            // m_Help
            // 
            resources.ApplyResources(this.m_Help, "m_Help");
            this.m_Help.Name = "m_Help";
            this.m_Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // MyEndWizard
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Close;
            this.Controls.Add(this.m_InfoLabel);
            this.Controls.Add(this.m_Buy);
            this.Controls.Add(this.m_EnterKey);
            this.Controls.Add(this.m_Close);
            this.Controls.Add(this.m_Help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Name = "MyEndWizard";
            this.ResumeLayout(false);
        }
    }
}
