/*
 * Shows the add-in's name, version and licence state in a fixed-size dialog centred on its parent.
 * The constructor builds the controls first and then overwrites all three label texts, so the
 * texts that InitializeComponent applies from resources are replaced at run time. The OK button is
 * both the accept and the cancel button, so Enter and Esc both close the dialog with
 * DialogResult.OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using PelriRia.Licensing;

namespace RenreVex
{
    /// <summary>
    /// The add-in's name and version, and the installed licence: a trial with its days left (or
    /// ended), a full licence, or none.
    /// </summary>
    public class MyAbout : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label m_NameLabel;
        private System.Windows.Forms.Label m_VersionLabel;
        private System.Windows.Forms.Label m_LicenseLabel;
        private System.Windows.Forms.Button m_OK;

        public MyAbout()
        {
            InitializeComponent();
            System.ComponentModel.ComponentResourceManager resources = new
                System.ComponentModel.ComponentResourceManager(typeof(MyAbout));
            m_NameLabel.Text = RenreVex.Properties.Resources.STR_APPNAME;
            m_VersionLabel.Text = string.Format(resources.GetString("STR_VERSION_FMT"),
                Assembly.GetExecutingAssembly().GetName().Version);
            // The licence is read once, when the dialog is built. Example with a 30-day period: 12
            // days used shows 18 left, 30 days used shows 0 left, and 31 days used shows ended.
            MlLicense lic = MlLicenseManager.LoadLicense();
            if (lic == null)
                m_LicenseLabel.Text = resources.GetString("STR_LIC_NONE");
            else if (lic.LicenseType == LicenseType.Full)
                m_LicenseLabel.Text = resources.GetString("STR_LIC_FULL");
            // Ended as Connect.GetLicense counts it: day TrialPeriod itself still passes.
            else if (lic.ActivityDays < 0 || MlLicenseManager.TrialPeriod < lic.ActivityDays)
                m_LicenseLabel.Text = resources.GetString("STR_LIC_TRIAL_ENDED");
            else
                m_LicenseLabel.Text = string.Format(resources.GetString("STR_LIC_TRIAL_FMT"),
                    MlLicenseManager.TrialPeriod - lic.ActivityDays);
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
                System.ComponentModel.ComponentResourceManager(typeof(MyAbout));
            this.m_NameLabel = new System.Windows.Forms.Label();
            this.m_VersionLabel = new System.Windows.Forms.Label();
            this.m_LicenseLabel = new System.Windows.Forms.Label();
            this.m_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_NameLabel
            // 
            resources.ApplyResources(this.m_NameLabel, "m_NameLabel");
            this.m_NameLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.m_NameLabel.Name = "m_NameLabel";
            this.m_NameLabel.UseMnemonic = false;
            // 
            // m_VersionLabel
            // 
            resources.ApplyResources(this.m_VersionLabel, "m_VersionLabel");
            this.m_VersionLabel.Name = "m_VersionLabel";
            // 
            // m_LicenseLabel
            // 
            resources.ApplyResources(this.m_LicenseLabel, "m_LicenseLabel");
            this.m_LicenseLabel.Name = "m_LicenseLabel";
            // 
            // m_OK
            // 
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.Name = "m_OK";
            // 
            // MyAbout
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.m_OK;
            this.CancelButton = this.m_OK;
            this.Controls.Add(this.m_NameLabel);
            this.Controls.Add(this.m_VersionLabel);
            this.Controls.Add(this.m_LicenseLabel);
            this.Controls.Add(this.m_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "MyAbout";
            this.ResumeLayout(false);
        }
    }
}
