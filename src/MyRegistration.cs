/*
 * Takes a registration key typed by the user and hands it to the licence manager, which trims,
 * checks and stores it. Only a successful registration sets DialogResult to OK, which closes the
 * modal dialog. Cancel and Esc close it with Cancel, and Enter clicks OK because OK is the accept
 * button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelriRia.Licensing;

namespace RenreVex
{
    /// <summary>
    /// Asks for a registration key and installs it; a refused key is reported and changes nothing.
    /// </summary>
    public class MyRegistration : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label m_PromptLabel;
        private System.Windows.Forms.TextBox m_KeyText;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_Help;

        public MyRegistration()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            // Register trims the text itself, so spaces around a pasted key do not make it fail. A
            // key that is empty after trimming is refused.
            if (MlLicenseManager.Register(m_KeyText.Text))
            {
                DialogResult = DialogResult.OK;
                return;
            }
            // The dialog stays open, so the key can be corrected or the dialog cancelled.
            Utils.ShowWarning(this, new ComponentResourceManager(typeof(MyRegistration)).GetString("STR_KEY_REFUSED"));
        }

        private void Help_Click(object sender, EventArgs e)
        {
            Connect.DoHelp(HelpTopicIdx.register, this);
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
                System.ComponentModel.ComponentResourceManager(typeof(MyRegistration));
            this.m_PromptLabel = new System.Windows.Forms.Label();
            this.m_KeyText = new System.Windows.Forms.TextBox();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_PromptLabel
            // 
            resources.ApplyResources(this.m_PromptLabel, "m_PromptLabel");
            this.m_PromptLabel.Name = "m_PromptLabel";
            // 
            // m_KeyText
            // 
            resources.ApplyResources(this.m_KeyText, "m_KeyText");
            this.m_KeyText.Name = "m_KeyText";
            // 
            // m_OK
            // 
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.Name = "m_OK";
            this.m_OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            // 
            // m_Help
            // 
            resources.ApplyResources(this.m_Help, "m_Help");
            this.m_Help.Name = "m_Help";
            this.m_Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // MyRegistration
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.m_OK;
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.m_PromptLabel);
            this.Controls.Add(this.m_KeyText);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "MyRegistration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
