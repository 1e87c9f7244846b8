using System;
using System.Windows.Forms;

namespace RenreVex
{
    /// <summary>
    /// The options kept in the registry: whether each "don't show again" notice still shows (1
    /// shows, 0 does not, as InfoDlg reads them) and the trace log. OK writes them, Cancel writes
    /// nothing.
    /// </summary>
    public class SettingsDlg : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox m_NoticesGroup;
        private System.Windows.Forms.CheckBox m_RegexTaggedCheck;
        private System.Windows.Forms.CheckBox m_CopyOpenedCheck;
        private System.Windows.Forms.CheckBox m_ModeWarningCheck;
        private System.Windows.Forms.CheckBox m_FormulasXorValuesCheck;
        private System.Windows.Forms.CheckBox m_TraceCheck;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_Help;

        public SettingsDlg()
        {
            InitializeComponent();
            m_RegexTaggedCheck.Checked = Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_REGEX_TAGGED, 1) != 0;
            m_CopyOpenedCheck.Checked = Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_COPY_OPENED, 1) != 0;
            m_ModeWarningCheck.Checked = Utils.GetOptionFromRegistry(SandRWizard.REGKEY, SandRWizard.REGVAL_MODEWARNING, 1) != 0;
            m_FormulasXorValuesCheck.Checked = Utils.GetOptionFromRegistry(DetailsCtrl.REGKEY, DetailsCtrl.REGVAL_FORMULAS_XOR_VALUES, 1) != 0;
            m_TraceCheck.Checked = Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_ERROR_TRACE, 0) != 0;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Utils.SetOptionToRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_REGEX_TAGGED, m_RegexTaggedCheck.Checked ? 1 : 0);
            Utils.SetOptionToRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_COPY_OPENED, m_CopyOpenedCheck.Checked ? 1 : 0);
            Utils.SetOptionToRegistry(SandRWizard.REGKEY, SandRWizard.REGVAL_MODEWARNING, m_ModeWarningCheck.Checked ? 1 : 0);
            Utils.SetOptionToRegistry(DetailsCtrl.REGKEY, DetailsCtrl.REGVAL_FORMULAS_XOR_VALUES, m_FormulasXorValuesCheck.Checked ? 1 : 0);
            Utils.SetOptionToRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_ERROR_TRACE, m_TraceCheck.Checked ? 1 : 0);
            Connect.TraceEnabled = m_TraceCheck.Checked;
        }

        private void Help_Click(object sender, EventArgs e)
        {
            Connect.DoHelp(HelpTopicIdx.options, this);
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
                System.ComponentModel.ComponentResourceManager(typeof(SettingsDlg));
            this.m_NoticesGroup = new System.Windows.Forms.GroupBox();
            this.m_RegexTaggedCheck = new System.Windows.Forms.CheckBox();
            this.m_CopyOpenedCheck = new System.Windows.Forms.CheckBox();
            this.m_ModeWarningCheck = new System.Windows.Forms.CheckBox();
            this.m_FormulasXorValuesCheck = new System.Windows.Forms.CheckBox();
            this.m_TraceCheck = new System.Windows.Forms.CheckBox();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_Help = new System.Windows.Forms.Button();
            this.m_NoticesGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_NoticesGroup
            // 
            resources.ApplyResources(this.m_NoticesGroup, "m_NoticesGroup");
            this.m_NoticesGroup.Controls.Add(this.m_RegexTaggedCheck);
            this.m_NoticesGroup.Controls.Add(this.m_CopyOpenedCheck);
            this.m_NoticesGroup.Controls.Add(this.m_ModeWarningCheck);
            this.m_NoticesGroup.Controls.Add(this.m_FormulasXorValuesCheck);
            this.m_NoticesGroup.Name = "m_NoticesGroup";
            this.m_NoticesGroup.TabStop = false;
            // 
            // m_RegexTaggedCheck
            // 
            resources.ApplyResources(this.m_RegexTaggedCheck, "m_RegexTaggedCheck");
            this.m_RegexTaggedCheck.Name = "m_RegexTaggedCheck";
            // 
            // m_CopyOpenedCheck
            // 
            resources.ApplyResources(this.m_CopyOpenedCheck, "m_CopyOpenedCheck");
            this.m_CopyOpenedCheck.Name = "m_CopyOpenedCheck";
            // 
            // m_ModeWarningCheck
            // 
            resources.ApplyResources(this.m_ModeWarningCheck, "m_ModeWarningCheck");
            this.m_ModeWarningCheck.Name = "m_ModeWarningCheck";
            // 
            // m_FormulasXorValuesCheck
            // 
            resources.ApplyResources(this.m_FormulasXorValuesCheck, "m_FormulasXorValuesCheck");
            this.m_FormulasXorValuesCheck.Name = "m_FormulasXorValuesCheck";
            // 
            // m_TraceCheck
            // 
            resources.ApplyResources(this.m_TraceCheck, "m_TraceCheck");
            this.m_TraceCheck.Name = "m_TraceCheck";
            // 
            // m_OK
            // 
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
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
            // SettingsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.m_OK;
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.m_NoticesGroup);
            this.Controls.Add(this.m_TraceCheck);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "SettingsDlg";
            this.m_NoticesGroup.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
