using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using PelriRia.Controls.Wizard;
using PelriRia.Licensing;
using PelriRia.TabWizard;
using RenreVex;

namespace PelriRia.TrialWizards
{
    /// <summary>
    /// The first-run wizard: language, program information, the trial's terms, and a last page
    /// where the user may choose to enter a key. Finish starts the trial, or registers the key
    /// (a refused key is reported and the wizard stays open with nothing installed). Choosing the
    /// other language chooses it as the language menu does (Connect.DoLanguage), sets
    /// languageChanged and closes, so the caller shows the wizard again in that language.
    /// </summary>
    public class StartWizard : WizardBase
    {
        /// <summary>Set when the wizard closed because the user chose another language.</summary>
        public bool languageChanged;

        protected TabPage selectLangPage;
        protected TabPage programInfoPage;
        protected TabPage trialInfoPage;
        protected TabPage completingPage;
        protected InfoPage infoPage1;
        protected InfoPage infoPage2;
        protected InfoPage infoPage3;
        protected Header header1;
        protected Panel panel2;
        protected Panel panel3;
        protected Panel panel4;
        protected Label label1;
        protected Label label2;
        protected Label label3;
        protected Label label4;
        protected Label label5;
        protected Label label6;
        protected LinkLabel supportLink;
        protected CheckBox enterKey;
        protected TextBox registrationKey;

        private Panel m_LangPanel;
        private RadioButton m_EnglishRadio;
        private RadioButton m_RussianRadio;

        public StartWizard()
        {
            InitializeComponent();
            // The neutral resources are Russian: every UI culture but English shows them.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != "en")
                m_RussianRadio.Checked = true;
            else
                m_EnglishRadio.Checked = true;
            // Hooked after the initial choice, so only the user's choice closes the wizard.
            m_EnglishRadio.CheckedChanged += new EventHandler(this.Language_CheckedChanged);
            m_RussianRadio.CheckedChanged += new EventHandler(this.Language_CheckedChanged);
        }

        private void Language_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            if (!radio.Checked)
                return;
            // Connect keeps it for the later dialogs and stores it when it disconnects.
            Connect.DoLanguage((radio == m_RussianRadio) ? "ru" : "en");
            languageChanged = true;
            Close();
        }

        private void EnterKey_CheckedChanged(object sender, EventArgs e)
        {
            registrationKey.Enabled = enterKey.Checked;
        }

        private void SupportLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Connect.DoHelp(HelpTopicIdx.support, this);
        }

        /// <summary>
        /// Finish (WizardResult Ok) installs the trial or the entered key before the wizard
        /// closes; a refused key cancels the closing.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (WizardResult == WizardResultEnum.Ok)
            {
                if (!enterKey.Checked)
                    MlLicenseManager.StartTrial();
                else if (!MlLicenseManager.Register(registrationKey.Text))
                {
                    Utils.ShowWarning(this, new ComponentResourceManager(typeof(StartWizard)).GetString("STR_KEY_REFUSED"));
                    WizardResult = WizardResultEnum.Cancel;
                    e.Cancel = true;
                }
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartWizard));
            this.selectLangPage = new TabPage();
            this.programInfoPage = new TabPage();
            this.trialInfoPage = new TabPage();
            this.completingPage = new TabPage();
            this.infoPage1 = new InfoPage();
            this.infoPage2 = new InfoPage();
            this.infoPage3 = new InfoPage();
            this.header1 = new Header();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.panel4 = new Panel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.supportLink = new LinkLabel();
            this.enterKey = new CheckBox();
            this.registrationKey = new TextBox();
            this.m_LangPanel = new Panel();
            this.m_EnglishRadio = new RadioButton();
            this.m_RussianRadio = new RadioButton();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // selectLangPage: the welcome text (label6) fills the space between the title
            // (label1) and the language choice.
            // 
            this.selectLangPage.Controls.Add(this.infoPage1);
            this.selectLangPage.Name = "selectLangPage";
            this.infoPage1.Controls.Add(this.label6);
            this.infoPage1.Controls.Add(this.m_LangPanel);
            this.infoPage1.Controls.Add(this.label1);
            this.infoPage1.Dock = DockStyle.Fill;
            this.infoPage1.Name = "infoPage1";
            this.label1.Dock = DockStyle.Top;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label6.Dock = DockStyle.Fill;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.m_LangPanel.Controls.Add(this.m_EnglishRadio);
            this.m_LangPanel.Controls.Add(this.m_RussianRadio);
            this.m_LangPanel.Dock = DockStyle.Bottom;
            resources.ApplyResources(this.m_LangPanel, "m_LangPanel");
            this.m_LangPanel.Name = "m_LangPanel";
            resources.ApplyResources(this.m_EnglishRadio, "m_EnglishRadio");
            this.m_EnglishRadio.Name = "m_EnglishRadio";
            resources.ApplyResources(this.m_RussianRadio, "m_RussianRadio");
            this.m_RussianRadio.Name = "m_RussianRadio";
            // 
            // programInfoPage
            // 
            this.programInfoPage.Controls.Add(this.infoPage2);
            this.programInfoPage.Name = "programInfoPage";
            this.infoPage2.Controls.Add(this.panel2);
            this.infoPage2.Dock = DockStyle.Fill;
            this.infoPage2.Name = "infoPage2";
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // trialInfoPage: header above the terms. The panels keep fixed bounds (beside the
            // side image, or below the header), so the labels MyStartWizard anchors in them
            // keep their size.
            // 
            this.trialInfoPage.Controls.Add(this.panel3);
            this.trialInfoPage.Controls.Add(this.header1);
            this.trialInfoPage.Name = "trialInfoPage";
            this.header1.Dock = DockStyle.Top;
            resources.ApplyResources(this.header1, "header1");
            this.header1.Name = "header1";
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.label5);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // completingPage
            // 
            this.completingPage.Controls.Add(this.infoPage3);
            this.completingPage.Name = "completingPage";
            this.infoPage3.Controls.Add(this.panel4);
            this.infoPage3.Dock = DockStyle.Fill;
            this.infoPage3.Name = "infoPage3";
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.enterKey);
            this.panel4.Controls.Add(this.registrationKey);
            this.panel4.Controls.Add(this.supportLink);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.enterKey, "enterKey");
            this.enterKey.Name = "enterKey";
            this.enterKey.CheckedChanged += new EventHandler(this.EnterKey_CheckedChanged);
            resources.ApplyResources(this.registrationKey, "registrationKey");
            this.registrationKey.Enabled = false;
            this.registrationKey.Name = "registrationKey";
            resources.ApplyResources(this.supportLink, "supportLink");
            this.supportLink.Name = "supportLink";
            this.supportLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.SupportLink_LinkClicked);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.selectLangPage);
            this.tabControl.Controls.Add(this.programInfoPage);
            this.tabControl.Controls.Add(this.trialInfoPage);
            this.tabControl.Controls.Add(this.completingPage);
            // 
            // StartWizard
            // 
            resources.ApplyResources(this, "$this");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "StartWizard";
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
