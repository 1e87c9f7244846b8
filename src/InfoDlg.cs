/*
 * Shows an information message with an optional "don't show again" checkbox whose state persists
 * as a per-user registry DWORD. On load the stored value is read, and if it is 0 the dialog closes
 * at once with OK; the OK button writes 0 when the box is checked and 1 otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RenreVex {
    internal class InfoDlg : System.Windows.Forms.Form {
        private string m_regkey;
        private string m_valname;
        private HelpTopicIdx m_topic;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label m_Description;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.CheckBox m_DontShowCheck;
        private System.Windows.Forms.Button m_Help;
        private System.Windows.Forms.Button m_Cancel;

        public InfoDlg(Form owner, 
                       string text, 
                       string regkey, 
                       string valname, 
                       bool has_dont_show_option,
                       HelpTopicIdx topic) {
            InitializeComponent();
            m_DontShowCheck.Visible = has_dont_show_option;
            m_Description.Text = text;
            m_regkey = regkey;
            m_valname = valname;
            m_topic = topic;
            // Help button stays hidden when no topic is given.
            m_Help.Visible = (m_topic != HelpTopicIdx.none);
        }

        private void InfoDlg_Load(object sender, EventArgs ea) {
            // A missing value defaults to 1, so the message is shown.
            int value = Utils.GetOptionFromRegistry(m_regkey, m_valname, 1);
            if (value == 0) {
                // Reports OK, as if the user had confirmed the message.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void OK_Click(object sender, EventArgs ea) {
            // Save the checkbox value to the registry
            try {
                // CreateSubKey opens the key under HKEY_CURRENT_USER, creating it if absent.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey
                    (m_regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                    // Stores 0 for a checked box, the value that makes InfoDlg_Load skip the
                    // dialog next time.
                    key.SetValue(m_valname, m_DontShowCheck.Checked ? 0 : 1,
                        RegistryValueKind.DWord);
                }
            }
            catch (Exception e) { 
                // The dialog still closes with OK, because m_OK carries DialogResult.OK.
                Utils.ReportError(e, false);
            }
        }

        /// <summary>
        /// Nothing is written, so any checkbox change is discarded.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e) {
            Close();
        }

        private void Help_Click(object sender, System.EventArgs e) {
            Connect.DoHelp(m_topic, this);
        }

        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new 
                System.ComponentModel.ComponentResourceManager(typeof(InfoDlg));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_Description = new System.Windows.Forms.Label();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_DontShowCheck = new System.Windows.Forms.CheckBox();
            this.m_Help = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::RenreVex.Properties.Resources.Information1;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_Description
            // 
            resources.ApplyResources(this.m_Description, "m_Description");
            this.m_Description.Name = "m_Description";
            // 
            // m_OK
            // 
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.Name = "m_OK";
            this.m_OK.UseVisualStyleBackColor = true;
            this.m_OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // m_DontShowCheck
            // 
            resources.ApplyResources(this.m_DontShowCheck, "m_DontShowCheck");
            this.m_DontShowCheck.Name = "m_DontShowCheck";
            this.m_DontShowCheck.UseVisualStyleBackColor = true;
            // 
            // m_Help
            // 
            resources.ApplyResources(this.m_Help, "m_Help");
            this.m_Help.Name = "m_Help";
            this.m_Help.UseVisualStyleBackColor = true;
            this.m_Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // InfoDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Help);
            this.Controls.Add(this.m_DontShowCheck);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_Description);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDlg";
            this.Load += new System.EventHandler(this.InfoDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
