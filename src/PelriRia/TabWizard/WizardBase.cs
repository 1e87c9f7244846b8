/*
 * Provides a step wizard form and its button row. WizardBase docks a tab control, whose pages are
 * the steps, above a WizardFooter and wires the footer's buttons to its own handlers. Each page
 * change recomputes the Back and Next states and turns Next into Finish on the last page. Finish
 * and Cancel record WizardResult, then end the dialog or close the form. Help and F1 raise
 * HelpClick, and the registration buttons call virtual hooks for derived forms to override.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelriRia.Licensing;

namespace PelriRia.TabWizard
{
    /// <summary>
    /// A wizard whose steps are the pages of tabControl, walked with the Back and Next buttons of
    /// FooterPanel. Next on the last page reads Finish: it sets WizardResult to Ok and closes.
    /// Cancel and the close box leave WizardResult at Cancel.
    /// </summary>
    public class WizardBase : System.Windows.Forms.Form
    {
        /// <summary>
        /// Derived forms add their step pages here, and the page order is the step order.
        /// </summary>
        protected TabControl tabControl;
        protected WizardFooter FooterPanel;

        /// <summary>
        /// Starts at Cancel, so closing through the close box, which no handler here sees, still
        /// reports Cancel.
        /// </summary>
        private WizardResultEnum m_result = WizardResultEnum.Cancel;
        private readonly ComponentResourceManager m_resources =
            new ComponentResourceManager(typeof(WizardBase));

        /// <summary>Raised by the Help button and by F1.</summary>
        public event HelpRequestHandler HelpClick;

        public WizardBase()
        {
            this.tabControl = new StepTabControl();
            this.FooterPanel = new WizardFooter();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();

            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            this.tabControl.TabIndex = 0;
            // This handler fires on every page change, including changes made by Back and Next, so
            // the button states are computed in one place.
            this.tabControl.SelectedIndexChanged += new EventHandler(this.TabControl_SelectedIndexChanged);

            this.FooterPanel.Dock = DockStyle.Bottom;
            this.FooterPanel.Name = "FooterPanel";
            this.FooterPanel.TabIndex = 1;
            this.FooterPanel.BackButton.Click += new EventHandler(this.Back_Click);
            this.FooterPanel.NextButton.Click += new EventHandler(this.Next_Click);
            this.FooterPanel.CancelButton.Click += new EventHandler(this.Cancel_Click);
            this.FooterPanel.HelpButton.Click += new EventHandler(this.Help_Click);
            // The footer hides the registration buttons by default. A derived form has to set
            // FooterPanel.RegistrationButtonVisible to show them and to have their text updated on
            // load.
            this.FooterPanel.RegistrationButton.Click += new EventHandler(this.Registration_Click);
            this.FooterPanel.RegistrationMenuButton.Click += new EventHandler(this.RegistrationMenu_Click);
            this.FooterPanel.BackButton.Text = m_resources.GetString("STR_BACK");
            this.FooterPanel.NextButton.Text = m_resources.GetString("STR_NEXT");
            this.FooterPanel.CancelButton.Text = RenreVex.Properties.Resources.STR_CANCEL;
            this.FooterPanel.HelpButton.Text = RenreVex.Properties.Resources.STR_HELP;
            this.FooterPanel.RegistrationButton.Text = RenreVex.Properties.Resources.STR_BTN_REGISTER;

            // Controls are docked from the last added: the footer takes the bottom first and the
            // pages fill the rest.
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.FooterPanel);
            // The footer's Cancel button has no DialogResult of its own. Esc clicks it, and
            // Cancel_Click does the closing.
            this.CancelButton = this.FooterPanel.CancelButton;

            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public WizardResultEnum WizardResult
        {
            get { return m_result; }
            set { m_result = value; }
        }

        public bool BackEnabled
        {
            get { return FooterPanel.BackEnabled; }
            set { FooterPanel.BackEnabled = value; }
        }

        public bool NextEnabled
        {
            get { return FooterPanel.NextButton.Enabled; }
            set { FooterPanel.NextButton.Enabled = value; }
        }

        /// <summary>Whether a full (not trial) licence is installed.</summary>
        protected bool Registered()
        {
            // A running or ended trial counts as unregistered, as do a missing licence and a
            // refused key.
            MlLicense lic = MlLicenseManager.LoadLicense();
            return lic != null && lic.LicenseType == LicenseType.Full;
        }

        protected void UpdateRegistrationButton()
        {
            // Protected, so a derived form can call it again after registering to switch the text
            // from Register to About.
            FooterPanel.RegistrationButton.Text = Registered() ?
                RenreVex.Properties.Resources.STR_BTN_ABOUT :
                RenreVex.Properties.Resources.STR_BTN_REGISTER;
        }

        /// <summary>
        /// The menu hook is also given the main registration button, not the arrow button that was
        /// clicked.
        /// </summary>
        public virtual void OnRegistrationClick(System.Windows.Forms.Button btn) { }
        public virtual void OnRegistrationMenuClick(System.Windows.Forms.Button btn) { }

        protected override void OnLoad(EventArgs e)
        {
            // Sets the buttons for the page that is selected when the form loads. Later changes go
            // through SelectedIndexChanged.
            UpdateButtons();
            if (FooterPanel.RegistrationButtonVisible)
                UpdateRegistrationButton();
            base.OnLoad(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 is caught at form level, so it reaches HelpClick whichever control has focus, and
            // it is not passed on.
            if (keyData == Keys.F1)
            {
                OnHelpClick();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void OnHelpClick()
        {
            if (HelpClick != null)
                HelpClick(this, EventArgs.Empty);
        }

        private bool IsLastPage
        {
            // With no pages, SelectedIndex -1 equals 0 - 1, so Next reads Finish straight away.
            get { return tabControl.SelectedIndex == tabControl.TabCount - 1; }
        }

        /// <summary>
        /// Back is on past the first page, Next is on and reads Finish on the last page. Runs
        /// before the derived form's own SelectedIndexChanged handler, which may turn Next off.
        /// </summary>
        private void UpdateButtons()
        {
            BackEnabled = 0 < tabControl.SelectedIndex;
            // A page that needs input before moving on has to disable Next again in its own
            // handler on every visit.
            NextEnabled = true;
            // Example with three pages: index 0 gives Back off and Next; index 2 gives Back on and
            // Finish.
            FooterPanel.NextButton.Text = m_resources.GetString(IsLastPage ? "STR_FINISH" : "STR_NEXT");
        }

        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void Back_Click(object sender, EventArgs e)
        {
            if (0 < tabControl.SelectedIndex)
                tabControl.SelectedIndex--;
        }

        private void Next_Click(object sender, EventArgs e)
        {
            if (!IsLastPage)
            {
                // Setting SelectedIndex raises SelectedIndexChanged, which updates the buttons for
                // the new page.
                tabControl.SelectedIndex++;
                return;
            }
            m_result = WizardResultEnum.Ok;
            // In a modal dialog, setting DialogResult ends ShowDialog; a modeless form must be
            // closed explicitly. The result is recorded first, so it is already set while the form
            // closes.
            if (Modal)
                DialogResult = DialogResult.OK;
            else
                Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            m_result = WizardResultEnum.Cancel;
            if (Modal)
                DialogResult = DialogResult.Cancel;
            else
                Close();
        }

        private void Help_Click(object sender, EventArgs e)
        {
            OnHelpClick();
        }

        private void Registration_Click(object sender, EventArgs e)
        {
            OnRegistrationClick(FooterPanel.RegistrationButton);
        }

        private void RegistrationMenu_Click(object sender, EventArgs e)
        {
            OnRegistrationMenuClick(FooterPanel.RegistrationButton);
        }

        /// <summary>
        /// Pages fill the whole control, so the page tabs are covered and can't be clicked, and
        /// the keys that walk tabs (Ctrl+Tab, arrows) do nothing: steps change through the buttons.
        /// </summary>
        private class StepTabControl : TabControl
        {
            public StepTabControl()
            {
                TabStop = false;
            }

            public override Rectangle DisplayRectangle
            {
                // Returning the whole client area makes each page cover the tab strip.
                get { return ClientRectangle; }
            }

            /// <summary>
            /// Because the base is not called, its Ctrl+Tab and Ctrl+PageUp/PageDown page switching
            /// is skipped, and KeyDown subscribers are not raised either.
            /// </summary>
            protected override void OnKeyDown(KeyEventArgs ke)
            {
            }
        }
    }

    public enum WizardResultEnum { Ok, Cancel }

    public delegate void HelpRequestHandler(object sender, EventArgs e);

    /// <summary>
    /// The wizard's button row: the registration button with its menu button on the left, Back,
    /// Next, Cancel and Help on the right, under an etched line.
    /// </summary>
    public class WizardFooter : Panel
    {
        internal readonly Button RegistrationButton = new Button();
        internal readonly Button RegistrationMenuButton = new Button();
        internal readonly Button BackButton = new Button();
        internal readonly Button NextButton = new Button();
        internal readonly Button CancelButton = new Button();
        internal readonly Button HelpButton = new Button();

        /// <summary>
        /// The layout is set for the 500-pixel design width, working leftwards from the right edge:
        /// Help at 414, Cancel at 333, Next at 248 and Back at 173, touching Next. The
        /// right-anchored buttons then follow the panel's width. The registration button spans 11
        /// to 121, with the arrow button right after it.
        /// </summary>
        public WizardFooter()
        {
            SuspendLayout();
            Size = new Size(500, 47);
            SetButton(RegistrationButton, 11, 110, AnchorStyles.Top | AnchorStyles.Left, 0);
            SetButton(RegistrationMenuButton, 121, 17, AnchorStyles.Top | AnchorStyles.Left, 1);
            // The arrow is drawn once in the ControlText colour current at that moment, so it does
            // not follow a later colour change.
            RegistrationMenuButton.Image = MakeArrow();
            SetButton(HelpButton, 500 - 11 - 75, 75, AnchorStyles.Top | AnchorStyles.Right, 5);
            SetButton(CancelButton, HelpButton.Left - 6 - 75, 75, AnchorStyles.Top | AnchorStyles.Right, 4);
            SetButton(NextButton, CancelButton.Left - 10 - 75, 75, AnchorStyles.Top | AnchorStyles.Right, 3);
            SetButton(BackButton, NextButton.Left - 75, 75, AnchorStyles.Top | AnchorStyles.Right, 2);
            RegistrationButtonVisible = false;
            ResumeLayout(false);
        }

        private void SetButton(Button btn, int x, int width, AnchorStyles anchor, int tab_index)
        {
            // Each button is 23 pixels high and 13 from the top, which leaves 11 pixels above and
            // below it in the 47-pixel panel under the two-pixel line.
            btn.SetBounds(x, 13, width, 23);
            btn.Anchor = anchor;
            btn.TabIndex = tab_index;
            btn.UseVisualStyleBackColor = true;
            Controls.Add(btn);
        }

        private static Bitmap MakeArrow()
        {
            Bitmap bmp = new Bitmap(7, 4);
            using (Graphics g = Graphics.FromImage(bmp))
                g.FillPolygon(SystemBrushes.ControlText,
                    new Point[] { new Point(0, 0), new Point(7, 0), new Point(3, 4) });
            return bmp;
        }

        [DefaultValue(true)]
        public bool BackEnabled
        {
            get { return BackButton.Enabled; }
            set { BackButton.Enabled = value; }
        }

        /// <summary>
        /// The setting is kept in a field because Visible reads false while the panel is not shown,
        /// which would misreport it.
        /// </summary>
        private bool m_registration_visible;

        [DefaultValue(false)]
        public bool RegistrationButtonVisible
        {
            get { return m_registration_visible; }
            set
            {
                m_registration_visible = value;
                RegistrationButton.Visible = value;
                RegistrationMenuButton.Visible = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The etched line, dark over light, matches the one the Header draws along its bottom
            // edge.
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, 1, Width, 1);
        }
    }
}
