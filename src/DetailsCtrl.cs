/*
 * Edits one search-and-replace rule. LoadRule copies a rule's match flags, target bitmask,
 * matching mode and find/replace texts into check boxes, a checked list and two combos, and
 * SaveRule writes them back, warns about unbalanced parentheses or back-references to missing
 * groups, and returns a clone. The "..." buttons open popup menus that splice regex, wildcard or
 * back-reference tokens into the find or replace text, at the selection that the KeyUp and MouseUp
 * handlers last recorded. The checked list, the "All" check box and a shared reentrancy flag keep
 * formulas and values exclusive, stop the user from unchecking the last target, and keep "All" in
 * step. SetSearchModeView disables the replace controls for search-only use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace RenreVex
{
	/// <summary>
	/// Custom UserControl that holds the rule details of the S&R dialog.
	/// </summary>
	public class DetailsCtrl : UserControl
	{
        /// <summary>
        /// SUBKEY names both the registry subkey and the control itself, since InitializeComponent
        /// assigns it to Name.
        /// </summary>
        private const string SUBKEY = "DetailsCtrl";
        /// <summary>
        /// REGKEY and REGVAL_FORMULAS_XOR_VALUES are passed to Utils.ShowWarning when the
        /// formulas/values exclusion fires. The regex warnings in SaveRule use
        /// Constants.REGKEY_ROOT instead.
        /// </summary>
        public const string REGKEY = Constants.REGKEY_ROOT + @"\" + SUBKEY; // where our user's preferences are stored

        public const string REGVAL_FORMULAS_XOR_VALUES = "FormulasXorValues";

        #region Component Declarations
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button m_ReplaceIns;
		private System.Windows.Forms.Button m_FindIns;
		private System.Windows.Forms.ComboBox m_ReplaceCombo;
		private System.Windows.Forms.ComboBox m_FindCombo;
		private System.Windows.Forms.Label m_ReplaceLabel;
		private System.Windows.Forms.Label m_FindLabel;
		private System.Windows.Forms.CheckBox m_MatchCaseCheck;
		private System.Windows.Forms.CheckedListBox m_SearchForList;
		private System.Windows.Forms.GroupBox m_Details;
		private System.Windows.Forms.ComboBox m_UseCombo;
		private System.Windows.Forms.CheckBox m_UseCheck;
		private System.Windows.Forms.CheckBox m_MatchContentCheck;
		private System.Windows.Forms.CheckBox m_SearchForCheck;
		private System.Windows.Forms.Label m_SearchForLabel;
        /// <summary>
        /// The three popup menus are created here at field initialization, then filled and wired in
        /// the constructor.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip m_FindInsRegexMenu = new ContextMenuStrip();
        private System.Windows.Forms.ContextMenuStrip m_FindInsWildcardMenu = new ContextMenuStrip();
        private System.Windows.Forms.ContextMenuStrip m_ReplaceInsMenu = new ContextMenuStrip();
        #endregion Component Declarations

		public DetailsCtrl()
		{
			// InitializeComponent must run first, because the code below fills controls that it
			// creates.
			InitializeComponent();
            // The item order fixes the list indices. Index 0 (formulas) and index 1 (values) are
            // hard-coded in SearchForList_ItemCheck and SearchForCheck_CheckedChanged. SaveRule
            // reads Rule.SearchFor.count items, so that count may not exceed the eleven added
            // here.
            m_SearchForList.Items.AddRange(new object[] {
				RenreVex.Properties.Resources.STR_CELLS_FORMULAS,
				RenreVex.Properties.Resources.STR_CELLS_VALUES,
				RenreVex.Properties.Resources.STR_COMMENTS,
				RenreVex.Properties.Resources.STR_HYPERLINK_ADDRESSES,
                RenreVex.Properties.Resources.STR_SHAPES,
				RenreVex.Properties.Resources.STR_HEADERS,
				RenreVex.Properties.Resources.STR_FOOTERS,
				RenreVex.Properties.Resources.STR_WORKSHEET_PROPS,
				RenreVex.Properties.Resources.STR_BUILT_IN_PROPERTIES,
				RenreVex.Properties.Resources.STR_CUSTOM_PROPERTIES,
				RenreVex.Properties.Resources.STR_LINKS});

            #region Find Ins. popup-menu init
            // The handler identifies a clicked item only by comparing its text with these same
            // resource strings, so each label must differ from the others in this menu.
            m_FindInsRegexMenu.Items.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_ANY),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_ZERO_MORE),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_ONE_MORE),
                new ToolStripSeparator(),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_BEGIN_LINE),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_END_LINE),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_BEGIN_WORD),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_END_WORD),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_LINE_BREAK),
                new ToolStripSeparator(),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_ANY_IN_SET),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_ANY_NOT_IN_SET),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_OR),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_ESCAPE_SPEC_CHAR),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_TAG),
                new ToolStripSeparator(),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_EMAIL),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_HREF),
                new ToolStripSeparator(),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_COMPLETE_LIST)
                });
            m_FindInsRegexMenu.ItemClicked += new ToolStripItemClickedEventHandler(FindInsRegexMenu_ItemClicked);

            // This menu shares STR_ESCAPE_SPEC_CHAR, STR_REGEX_TAG and STR_COMPLETE_LIST with the
            // regex menu. Each menu has its own handler, so a shared label maps to the token that
            // handler chooses.
            m_FindInsWildcardMenu.Items.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_WILDCARD_ZERO_MORE),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_WILDCARD_ANY_CHAR),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_WILDCARD_ANY_DIGIT),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_WILDCARD_ANY_IN_SET),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_WILDCARD_ANY_NOT_IN_SET),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_ESCAPE_SPEC_CHAR),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REGEX_TAG),
                new ToolStripSeparator(),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_COMPLETE_LIST)
                });
            m_FindInsWildcardMenu.ItemClicked += new ToolStripItemClickedEventHandler(FindInsWildcardMenu_ItemClicked);
            #endregion Find Ins. popup-menu init

            #region Replace Ins. popup-menu init
            m_ReplaceInsMenu.Items.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_REPLACE_FINDWHAT), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 1)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 2)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 3)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 4)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 5)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 6)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 7)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 8)), 
                new ToolStripMenuItem(String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, 9)), 
                new ToolStripSeparator(),
                new ToolStripMenuItem(RenreVex.Properties.Resources.STR_COMPLETE_LIST)
                });
            m_ReplaceInsMenu.ItemClicked += new ToolStripItemClickedEventHandler(ReplaceInsMenu_ItemClicked);
            // Only the replace menu is attached as a ContextMenuStrip, so a right-click on its
            // "..." button also opens it. The find menus open only through FindIns_Click, which
            // picks one by m_UseCombo.
            m_ReplaceIns.ContextMenuStrip = m_ReplaceInsMenu;
            #endregion Replace Ins. popup-menu init
        } // constructor DetailsCtrl

        #region Component Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailsCtrl));
            this.m_ReplaceIns = new System.Windows.Forms.Button();
            this.m_FindIns = new System.Windows.Forms.Button();
            this.m_ReplaceCombo = new System.Windows.Forms.ComboBox();
            this.m_FindCombo = new System.Windows.Forms.ComboBox();
            this.m_ReplaceLabel = new System.Windows.Forms.Label();
            this.m_FindLabel = new System.Windows.Forms.Label();
            this.m_MatchCaseCheck = new System.Windows.Forms.CheckBox();
            this.m_SearchForList = new System.Windows.Forms.CheckedListBox();
            this.m_Details = new System.Windows.Forms.GroupBox();
            this.m_SearchForLabel = new System.Windows.Forms.Label();
            this.m_SearchForCheck = new System.Windows.Forms.CheckBox();
            this.m_UseCombo = new System.Windows.Forms.ComboBox();
            this.m_UseCheck = new System.Windows.Forms.CheckBox();
            this.m_MatchContentCheck = new System.Windows.Forms.CheckBox();
            this.m_Details.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ReplaceIns
            // 
            resources.ApplyResources(this.m_ReplaceIns, "m_ReplaceIns");
            this.m_ReplaceIns.Name = "m_ReplaceIns";
            this.m_ReplaceIns.Text = RenreVex.Properties.Resources.STR_DOTS;
            this.m_ReplaceIns.UseVisualStyleBackColor = true;
            this.m_ReplaceIns.Click += new System.EventHandler(this.ReplaceIns_Click);
            // 
            // m_FindIns
            // 
            resources.ApplyResources(this.m_FindIns, "m_FindIns");
            this.m_FindIns.Name = "m_FindIns";
            this.m_FindIns.TabStop = false;
            this.m_FindIns.Text = RenreVex.Properties.Resources.STR_DOTS;
            this.m_FindIns.UseVisualStyleBackColor = true;
            this.m_FindIns.Click += new System.EventHandler(this.FindIns_Click);
            // 
            // m_ReplaceCombo
            // 
            resources.ApplyResources(this.m_ReplaceCombo, "m_ReplaceCombo");
            this.m_ReplaceCombo.FormattingEnabled = true;
            this.m_ReplaceCombo.Name = "m_ReplaceCombo";
            this.m_ReplaceCombo.SelectedIndexChanged += new System.EventHandler(this.ReplaceCombo_SelectedIndexChanged);
            this.m_ReplaceCombo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ReplaceCombo_MouseUp);
            this.m_ReplaceCombo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ReplaceCombo_KeyUp);
            // 
            // m_FindCombo
            // 
            resources.ApplyResources(this.m_FindCombo, "m_FindCombo");
            this.m_FindCombo.FormattingEnabled = true;
            this.m_FindCombo.Name = "m_FindCombo";
            this.m_FindCombo.SelectedIndexChanged += new System.EventHandler(this.FindCombo_SelectedIndexChanged);
            this.m_FindCombo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FindCombo_MouseUp);
            this.m_FindCombo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FindCombo_KeyUp);
            // 
            // m_ReplaceLabel
            // 
            resources.ApplyResources(this.m_ReplaceLabel, "m_ReplaceLabel");
            this.m_ReplaceLabel.Name = "m_ReplaceLabel";
            // 
            // m_FindLabel
            // 
            resources.ApplyResources(this.m_FindLabel, "m_FindLabel");
            this.m_FindLabel.Name = "m_FindLabel";
            // 
            // m_MatchCaseCheck
            // 
            resources.ApplyResources(this.m_MatchCaseCheck, "m_MatchCaseCheck");
            this.m_MatchCaseCheck.Name = "m_MatchCaseCheck";
            this.m_MatchCaseCheck.UseVisualStyleBackColor = true;
            // 
            // m_SearchForList
            // 
            resources.ApplyResources(this.m_SearchForList, "m_SearchForList");
            this.m_SearchForList.CheckOnClick = true;
            this.m_SearchForList.FormattingEnabled = true;
            this.m_SearchForList.Name = "m_SearchForList";
            this.m_SearchForList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.SearchForList_ItemCheck);
            // 
            // m_Details
            // 
            resources.ApplyResources(this.m_Details, "m_Details");
            this.m_Details.Controls.Add(this.m_SearchForLabel);
            this.m_Details.Controls.Add(this.m_SearchForCheck);
            this.m_Details.Controls.Add(this.m_SearchForList);
            this.m_Details.Controls.Add(this.m_UseCombo);
            this.m_Details.Controls.Add(this.m_UseCheck);
            this.m_Details.Controls.Add(this.m_MatchContentCheck);
            this.m_Details.Controls.Add(this.m_MatchCaseCheck);
            this.m_Details.Controls.Add(this.m_ReplaceIns);
            this.m_Details.Controls.Add(this.m_FindIns);
            this.m_Details.Controls.Add(this.m_ReplaceCombo);
            this.m_Details.Controls.Add(this.m_FindCombo);
            this.m_Details.Controls.Add(this.m_ReplaceLabel);
            this.m_Details.Controls.Add(this.m_FindLabel);
            this.m_Details.Name = "m_Details";
            this.m_Details.TabStop = false;
            // 
            // m_SearchForLabel
            // 
            resources.ApplyResources(this.m_SearchForLabel, "m_SearchForLabel");
            this.m_SearchForLabel.Name = "m_SearchForLabel";
            // 
            // m_SearchForCheck
            // 
            resources.ApplyResources(this.m_SearchForCheck, "m_SearchForCheck");
            this.m_SearchForCheck.Name = "m_SearchForCheck";
            this.m_SearchForCheck.UseVisualStyleBackColor = true;
            this.m_SearchForCheck.CheckedChanged += new System.EventHandler(this.SearchForCheck_CheckedChanged);
            // 
            // m_UseCombo
            // 
            resources.ApplyResources(this.m_UseCombo, "m_UseCombo");
            this.m_UseCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_UseCombo.FormattingEnabled = true;
            this.m_UseCombo.Items.AddRange(new object[] {
            RenreVex.Properties.Resources.STR_REGULAR_EXPRESSIONS,
            RenreVex.Properties.Resources.STR_WILDCARDS});
            this.m_UseCombo.Name = "m_UseCombo";
            // 
            // m_UseCheck
            // 
            resources.ApplyResources(this.m_UseCheck, "m_UseCheck");
            this.m_UseCheck.Name = "m_UseCheck";
            this.m_UseCheck.UseVisualStyleBackColor = true;
            this.m_UseCheck.CheckedChanged += new System.EventHandler(this.UseCheck_CheckedChanged);
            // 
            // m_MatchContentCheck
            // 
            resources.ApplyResources(this.m_MatchContentCheck, "m_MatchContentCheck");
            this.m_MatchContentCheck.Name = "m_MatchContentCheck";
            this.m_MatchContentCheck.UseVisualStyleBackColor = true;
            // 
            // DetailsCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Details);
            this.Name = SUBKEY;
            this.m_Details.ResumeLayout(false);
            this.m_Details.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child controls such as m_Details are disposed by base.Dispose; components holds only
            // the designer container.
            if (disposing)
            {
                if (null != components)
                    components.Dispose();
            } // if
            base.Dispose(disposing);
        } // Dispose

        #region Public Properties & Methods
        /// <summary>
        /// A get_ accessor for the rule this control is working on.
        /// </summary>
        /// <returns>
        /// The new rule as last presented via a LoadRule() call.
        /// </returns>
        public Rule NewRule
        {
            get
            {
                // This is null until LoadRule has run. After SaveRule it holds the updated rule
                // itself, not the clone that SaveRule returned.
                return m_new_rule;
            } // get_NewRule
        } // NewRule

		/// <summary>
		/// Called from the 'host' dialog when this dialog is brought up,
		/// so that we can update the dialog controls from the given rule.
		/// </summary>
		/// <param name="rule">
		/// The rule that should be presented in our UI controls:
		/// </param>
		public void LoadRule(Rule rule)
		{
            Trace.WriteLine("DetailsCtrl.LoadRule");
            // The rule is kept in m_new_rule, and SaveRule later writes the control values into
            // it.
            m_new_rule = rule;

            m_MatchCaseCheck.Checked = m_new_rule.MatchCase;
            m_MatchContentCheck.Checked = m_new_rule.MatchWholeWord;

            // Item index n maps to bit (1 << n) of SearchType. The item order in the constructor
            // must therefore match Rule.SearchForMask. Each SetItemChecked here raises
            // SearchForList_ItemCheck, so the formulas/values exclusion also applies while
            // loading. That handler keeps the only checked item checked, so a second pass
            // unchecks it once the rule's items are checked.
            for (int pass = 0; pass < 2; pass++)
                for (int ct = m_SearchForList.Items.Count; ct-- > 0; )
                    m_SearchForList.SetItemChecked(ct, 0 != ((1 << ct) & (long)m_new_rule.SearchType));

            // Any UseAdvIdx other than Rule.UseAdv.none is used directly as m_UseCombo's index, so
            // it must be 0 (regular expressions) or 1 (wildcards), or setting SelectedIndex
            // throws. Setting Checked raises UseCheck_CheckedChanged only when the state actually
            // changes.
            if (m_new_rule.UseAdvIdx != (int)Rule.UseAdv.none)
            {
                m_UseCheck.Checked = true;
                m_UseCombo.SelectedIndex = m_new_rule.UseAdvIdx;
            }
            else
            {
                // Setting Checked to false raises no event when the box was already clear, so the
                // dependent controls are disabled here by hand. This disables the replace button
                // whatever SetSearchModeView set before.
                m_UseCheck.Checked = false;
                m_UseCombo.Enabled = false;
                // Index 0 is preselected, so re-checking the box starts in regular-expression
                // mode.
                m_UseCombo.SelectedIndex = 0;
                m_FindIns.Enabled = false;
                m_ReplaceIns.Enabled = false;
            } // else

            m_FindCombo.Text = m_new_rule.Target.ToString();
            m_ReplaceCombo.Text = m_new_rule.Value.ToString();
            // The insert menus splice at the stored selection, which must lie within the new texts.
            m_find_sel_start = m_find_sel_len = m_repl_sel_start = m_repl_sel_len = 0;
            m_FindCombo.Focus();
        } // LoadRule
		
		/// <summary>
		/// This is when our UI controls are read into the rule:
		/// called from the outside world, e.g. from the 'host' dialog,
		/// so that we can update the rule from the dialog controls.
        ///
        /// NB: callers should notify the user that the user's settings
        /// are not valid where possible!
		/// </summary>
		/// <returns>
		/// A clone of the (updated) rule, which this user control owns:
		/// </returns>
		public Rule SaveRule()
		{
            Trace.WriteLine("DetailsCtrl.SaveRule");
            m_new_rule.MatchCase = m_MatchCaseCheck.Checked;
            m_new_rule.MatchWholeWord = m_MatchContentCheck.Checked;

            // Configure S&R options for range
            for (int ct = (int)Rule.SearchFor.count; ct-- > 0; /**/)
            {
                if (false == m_SearchForList.GetItemChecked(ct))
                    m_new_rule.SearchType &= ~(Rule.SearchForMask)(1 << ct);
                else
                    m_new_rule.SearchType |= (Rule.SearchForMask)(1 << ct);
            } // for

            // Configure S&R options for Find & Replace
            if (m_UseCheck.Checked)
            {
                // The stored index is the same value that LoadRule later feeds back into
                // m_UseCombo.
                m_new_rule.UseAdvIdx = m_UseCombo.SelectedIndex;
            }
            else
            {
                m_new_rule.UseAdvIdx = (int)Rule.UseAdv.none;
            } // else if

            // Set the Find & Replace strings (target & value)
            m_new_rule.Target = new Rule.FindWhat(m_FindCombo.Text);
            // New target and value objects replace the old ones, built from the raw combo text.
            // The warnings below read their text after InterpretAs has run with the chosen mode.
            m_new_rule.Value = new Rule.ReplaceWith(m_ReplaceCombo.Text);

            // Interpret target & value according to matching type specified above
            m_new_rule.Target.InterpretAs(m_new_rule.UseAdvIdx);
            m_new_rule.Value.InterpretAs(m_new_rule.UseAdvIdx);

            #region Warnings Concerning Diaper Like Rules
            // These checks only warn: the rule is saved and returned either way. They run on the
            // text after InterpretAs, and only when advanced matching is on and the registry
            // option under Constants.REGKEY_ROOT is nonzero (default 1).
            if (m_new_rule.UseAdvIdx != (int)Rule.UseAdv.none
                && Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_REGEX_TAGGED, 1) != 0)
            {
                // The scan counts the balance of unescaped parentheses and the number of capturing
                // groups. A '(' not followed by '?' counts as a group, so "(?:x)" changes the
                // balance but not the group count. The loop visits only inner characters so that
                // i-1 and i+1 stay in range; the first and last characters are handled after it.
                // Example: "(a)(b)" ends with balance 0 and two groups.
                string find_what = m_new_rule.Target.ToString();
                int max_tags_founds = 0;
                int parentheses_count = 0;
                for (
                    int i = 1, lim = find_what.Length - 1;
                    i < lim;
                    ++i)
                {
                    // A character right after a backslash is treated as escaped and ignored.
                    if (find_what[i - 1] == '\\')
                        continue;
                    if (find_what[i] == '(')
                    {
                        ++parentheses_count;
                        if (find_what[i + 1] != '?')
                            ++max_tags_founds;
                    }
                    if (find_what[i] == ')')
                        --parentheses_count;
                } // for i
                // No backslash can come before the first character, so only the look-ahead for '?'
                // applies here.
                if (find_what.Length > 1 && find_what[0] == '(') // begin
                {
                    ++parentheses_count;
                    if (find_what[1] != '?')
                        ++max_tags_founds;
                } // if
                // A final ')' closes a group only when no backslash comes right before it.
                if (find_what.Length > 1 && find_what[find_what.Length - 2] != '\\'
                    && find_what[find_what.Length - 1] == ')') // end
                {
                    --parentheses_count;
                } // if

                // Any nonzero balance warns, and so does a lone "(" or ")", which the checks above
                // skip because they need a length above 1. An empty pattern gives balance 0 and no
                // warning.
                if (parentheses_count != 0 || find_what.Length == 1 && (find_what[0] == '(' || find_what[0] == ')'))
                {
                    // ShowWarning receives the same registry value that gates these checks.
                    Utils.ShowWarning(ParentForm, RenreVex.Properties.Resources.STR_WARN_REGEX_BRACES,
                        Constants.REGKEY_ROOT, Constants.REGVAL_REGEX_TAGGED, true);
                } // if

                // A back-reference is read as '$' followed by one to ten digits, and the highest
                // number wins.
                Regex rx_rep = new Regex(@"\$(\d{1,10})", RegexOptions.Compiled);
                MatchCollection matches = rx_rep.Matches(m_new_rule.Value.ToString());
                int max_tags_requested = 0;
                foreach (Match match in matches)
                {
                    string value = match.Groups[1].Value;
                    int num = 0;
                    // TryParse leaves num at 0 for a number too large for int, so such a reference
                    // never raises the warning.
                    int.TryParse(value, out num);
                    if (max_tags_requested < num)
                        max_tags_requested = num;
                } // foreach match
                // Example: find "(a)b" with replace "$2" finds one group but asks for group 2, so
                // the warning shows. "$0" alone never warns.
                if (max_tags_founds < max_tags_requested)
                {
                    Utils.ShowWarning(ParentForm, RenreVex.Properties.Resources.STR_WARN_REGEX_TAGGED,
                         Constants.REGKEY_ROOT, Constants.REGVAL_REGEX_TAGGED, true);
                } // if
            } // if
            #endregion Warnings Concerning Diaper Like Rules

            // The clone is returned. m_new_rule stays with this control and is overwritten by the
            // next SaveRule or replaced by the next LoadRule.
            return (Rule)m_new_rule.Clone();
		} // SaveRule

        /// <summary>
        /// Called whenever this control is loaded: we don't know what we're
        /// doing (serach-only or rename-presentation), until we're so loaded.
        /// </summary>
        /// <param name="search_only"></param>
        public void SetSearchModeView(bool search_only)
        {
            // in "search mode", we don't have any of these controls:
            m_ReplaceLabel.Enabled = !search_only;
            // Only the enabled state changes; SaveRule still reads the replace text.
            m_ReplaceCombo.Enabled = !search_only;
            // UseCheck_CheckedChanged re-enables this button only while m_ReplaceCombo is enabled,
            // so search-only mode survives toggling advanced matching.
            m_ReplaceIns.Enabled = !search_only;
        } // SetSearchModeView
        #endregion Public Properties & Methods

        #region Private Data Declarations
		/// <summary>
		/// Set by LoadRule and written by SaveRule; it is null before the first LoadRule.
		/// </summary>
		private Rule m_new_rule;
		/// <summary>
		/// Reentrancy guard shared by SearchForList_ItemCheck and SearchForCheck_CheckedChanged.
		/// Each sets it before changing check states, so the events those changes raise return at
		/// once.
		/// </summary>
		private bool m_SearchForListInUse = false;
        /// <summary>
        /// These hold the find combo's caret position and selection length, recorded on key and
        /// mouse release. Focus moves to the button and menu before an insertion, so the menus
        /// splice over this stored range. LoadRule resets it to zero.
        /// </summary>
        private int m_find_sel_start = 0;
        private int m_find_sel_len = 0;
        /// <summary>
        /// The same stored range for the replace combo, used by ReplaceInsMenu_ItemClicked.
        /// </summary>
        private int m_repl_sel_start = 0;
        private int m_repl_sel_len = 0;
        #endregion Private Data Declarations

        #region Combo Box Event Handlers
        private void FindCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
        } // FindCombo_SelectedIndexChanged

		private void ReplaceCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
        } // ReplaceCombo_SelectedIndexChanged
        #endregion Combo Box Event Handlers

        #region Button Event Handlers
        /// <summary>
        /// We pop up the find in menu when the user presses the ... button.
        /// </summary>
        private void FindIns_Click(object sender, System.EventArgs e)
        {
            // Without advanced matching there is no menu to show.
            if (false == m_UseCheck.Checked)
            {
                return;
            } // if(use adv. options)

            // Show places the menu at this point, taken relative to m_FindCombo.
            System.Drawing.Point p = m_FindCombo.Location;
            p.Offset(0, m_FindCombo.Height / 2);
            // Index 0 opens the regex menu and index 1 the wildcard menu; with no selection,
            // neither opens.
            if (0 == m_UseCombo.SelectedIndex)
            {
                m_FindInsRegexMenu.Show(m_FindCombo, p);
            }
            else if (1 == m_UseCombo.SelectedIndex)
            {
                m_FindInsWildcardMenu.Show(m_FindCombo, p);
            } // else if
        } // FindIns_Click

        /// <summary>
        /// I.e. the user is clicking the ... button:
        /// </summary>
        private void ReplaceIns_Click(object sender, EventArgs e)
        { // on the Define S & R screen
            // This handler does not check the matching mode; the button's Enabled state is its
            // only gate.
            Point p = m_ReplaceCombo.Location;
            p.Offset(0, -m_ReplaceCombo.Height);
            m_ReplaceInsMenu.Show(m_ReplaceCombo, p);
        } // ReplaceIns_Click
        #endregion Button Event Handlers

        #region Popup-Menu Event Handlers
        /// <summary>
        /// Inserts the regular expression element picked from the menu
        /// at the last known caret position of the find combo.
        /// </summary>
        private void FindInsRegexMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs ea)
        {
            // Substring throws if the stored range lies beyond the current text, which is why
            // LoadRule resets it. Example: text "abcd" with start 1 and length 2 gives head "a"
            // and tail "d", so the pick replaces "bc".
            string head = m_FindCombo.Text.Substring(0, m_find_sel_start);
            string tail = m_FindCombo.Text.Substring(m_find_sel_start + m_find_sel_len);
            m_FindCombo.Focus();

            string picked = ea.ClickedItem.Text;
            string insert = null;
            // caret_offset counts from m_find_sel_start, the start of the inserted text. An offset
            // of 1 puts the caret inside "[]" or "()", 2 puts it after the '^' of "[^]", and
            // insert.Length puts it after a whole pattern.
            int caret_offset = 1;
            if (picked == RenreVex.Properties.Resources.STR_REGEX_ANY)
                insert = ".";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_ZERO_MORE)
                insert = "*";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_ONE_MORE)
                insert = "+";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_BEGIN_LINE)
                insert = "^";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_END_LINE)
                insert = "$";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_BEGIN_WORD)
                insert = "<";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_END_WORD)
                insert = ">";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_LINE_BREAK)
            {
                insert = "\\n";
                caret_offset = 2;
            }
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_ANY_IN_SET)
                insert = "[]";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_ANY_NOT_IN_SET)
            {
                insert = "[^]";
                caret_offset = 2;
            }
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_OR)
                insert = "|";
            else if (picked == RenreVex.Properties.Resources.STR_ESCAPE_SPEC_CHAR)
            {
                insert = "\\";
                caret_offset = 2;
            }
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_TAG)
                insert = "()";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_EMAIL)
            {
                insert = @"([a-zA-Z_0-9\-]+?\.?)+?@([a-zA-Z_0-9\-]+?\.?)+?";
                caret_offset = insert.Length;
            }
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_HREF)
            {
                insert = @"http\://([a-zA-Z_0-9\-]+?\.?)+";
                caret_offset = insert.Length;
            }
            else if (picked == RenreVex.Properties.Resources.STR_COMPLETE_LIST)
                Connect.DoHelp(HelpTopicIdx.regex_list, Parent);

            // When nothing is inserted, as for the complete-list item, the text stays as it was,
            // but the caret is still set to m_find_sel_start plus caret_offset.
            if (null != insert)
                m_FindCombo.Text = head + insert + tail;
            // The stored range is not updated here. A second pick before the next key or mouse
            // release splices at the same range of the new text.
            m_FindCombo.SelectionStart = m_find_sel_start + caret_offset;
        } // FindInsRegexMenu_ItemClicked

        /// <summary>
        /// Inserts the wildcard element picked from the menu
        /// at the last known caret position of the find combo.
        /// </summary>
        private void FindInsWildcardMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs ea)
        {
            // Head and tail are cut from the stored range exactly as in the regex handler, with
            // the same bounds rule.
            string head = m_FindCombo.Text.Substring(0, m_find_sel_start);
            string tail = m_FindCombo.Text.Substring(m_find_sel_start + m_find_sel_len);
            m_FindCombo.Focus();

            string picked = ea.ClickedItem.Text;
            string insert = null;
            // Most tokens leave the caret one character past the insertion start. "[!]" uses 2, so
            // the caret lands after the '!'.
            int caret_offset = 1;
            if (picked == RenreVex.Properties.Resources.STR_WILDCARD_ANY_CHAR)
                insert = "?";
            else if (picked == RenreVex.Properties.Resources.STR_WILDCARD_ANY_DIGIT)
                insert = "#";
            else if (picked == RenreVex.Properties.Resources.STR_WILDCARD_ZERO_MORE)
                insert = "*";
            else if (picked == RenreVex.Properties.Resources.STR_WILDCARD_ANY_IN_SET)
                insert = "[]";
            else if (picked == RenreVex.Properties.Resources.STR_WILDCARD_ANY_NOT_IN_SET)
            {
                insert = "[!]";
                caret_offset = 2;
            }
            else if (picked == RenreVex.Properties.Resources.STR_ESCAPE_SPEC_CHAR)
                insert = "\\";
            else if (picked == RenreVex.Properties.Resources.STR_REGEX_TAG)
                insert = "()";
            else if (picked == RenreVex.Properties.Resources.STR_COMPLETE_LIST)
                Connect.DoHelp(HelpTopicIdx.wcard_list, Parent);

            if (null != insert)
                m_FindCombo.Text = head + insert + tail;
            m_FindCombo.SelectionStart = m_find_sel_start + caret_offset;
        } // FindInsWildcardMenu_ItemClicked

        /// <summary>
        /// Inserts the back-reference picked from the menu
        /// at the last known caret position of the replace combo.
        /// </summary>
        private void ReplaceInsMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs ea)
        {
            // The stored replace range is split the same way; LoadRule's reset keeps it inside the
            // loaded text.
            string head = m_ReplaceCombo.Text.Substring(0, m_repl_sel_start);
            string tail = m_ReplaceCombo.Text.Substring(m_repl_sel_start + m_repl_sel_len);
            // This becomes false only for the complete-list item, which opens help instead of
            // editing.
            bool move_caret = true;
            m_ReplaceCombo.Focus();

            string picked = ea.ClickedItem.Text;
            string insert = null;
            // "$0" stands for the whole match, so it never triggers SaveRule's group warning.
            if (picked == RenreVex.Properties.Resources.STR_REPLACE_FINDWHAT)
                insert = "$0";
            else
            {
                // Each label is rebuilt with the format string the constructor used, and the first
                // equal one gives "$" followed by that digit.
                for (int tag = 1; tag <= 9; ++tag)
                {
                    if (picked == String.Format(RenreVex.Properties.Resources.STR_REPLACE_TAGGED, tag))
                    {
                        insert = "$" + tag;
                        break;
                    } // if
                } // for tag
            } // else

            if (null != insert)
            {
                m_ReplaceCombo.Text = head + insert + tail;
            }
            else if (picked == RenreVex.Properties.Resources.STR_COMPLETE_LIST)
            {
                move_caret = false;
                HelpTopicIdx topic = HelpTopicIdx.regex_list_full;
                // The help topic follows m_UseCombo: index 1 opens the wildcard list, and any
                // other index opens the full regex list.
                if (1 == m_UseCombo.SelectedIndex)
                    topic = HelpTopicIdx.wcard_list;
                Connect.DoHelp(topic, Parent);
            } // else if

            // Every insertion here is two characters, "$0" to "$9", so start plus 2 puts the caret
            // after it. This also runs for a click that inserted nothing but was not the
            // complete-list item.
            if (move_caret)
                m_ReplaceCombo.SelectionStart = m_repl_sel_start + 2;
        } // ReplaceInsMenu_ItemClicked
        #endregion Popup-Menu Event Handlers

        #region Check Box Event Handlers
        /// <summary>
        /// The user is clicking on the Use.. check box: we have to
        /// enable the "..." buttons too.
        /// </summary>
        private void UseCheck_CheckedChanged(object sender, EventArgs e)
        {
            // The find button and the mode combo follow the check box directly.
            m_FindIns.Enabled = m_UseCombo.Enabled = m_UseCheck.Checked;
            // The replace button changes only while the replace combo is enabled, so search-only
            // mode set by SetSearchModeView stays in force.
            if (m_ReplaceCombo.Enabled)
                m_ReplaceIns.Enabled = m_UseCheck.Checked;
            // A mode is always selected while advanced matching is on, so SaveRule does not store
            // -1 from an empty selection.
            if (m_UseCombo.Enabled && -1 == m_UseCombo.SelectedIndex)
                m_UseCombo.SelectedIndex = 0;
        } // UseCheck_CheckedChanged

        /// <summary>
        /// ItemCheck fires before the item's state changes. Here CheckedItems and GetItemChecked
        /// still show the old states, while e.NewValue holds the new one.
        /// </summary>
        private void SearchForList_ItemCheck(object sender, ItemCheckEventArgs e)
        { // "All" vs. "formulas" vs "values" == search for numbers, but 
            // clicks also change the "All" check box
            if (m_SearchForListInUse)
                return;

            // The guard is set before any SetItemChecked below, so the ItemCheck events those
            // calls raise return at once.
            m_SearchForListInUse = true;
            // With exactly one checked item, an item being unchecked must be that one, so the
            // change is undone by rewriting NewValue.
            if (CheckState.Unchecked == e.NewValue
                && 1 == m_SearchForList.CheckedItems.Count)
            {
                // a user can't un-click the last element checked:
                e.NewValue = CheckState.Checked;
                // The guard is cleared on this early path too, and "All" is left as it was.
                m_SearchForListInUse = false;
                return;
            } // if

            // Checking formulas unchecks values, and checking values unchecks formulas. The nested
            // SetItemChecked takes effect at once, so the count below already excludes the item it
            // cleared.
            if (0 == e.Index && CheckState.Checked == e.NewValue) // formulas checked
            { // auto un-check "values" when "formulas" got checked
                if (m_SearchForList.GetItemChecked(1))
                {
                    m_SearchForList.SetItemChecked(1, false);
                    Utils.ShowWarning(ParentForm, RenreVex.Properties.Resources.STR_FORMULAS_XOR_VALUES,
                        REGKEY, REGVAL_FORMULAS_XOR_VALUES, true);
                } // if
            }
            else if (1 == e.Index && CheckState.Checked == e.NewValue) // values checked
            { // auto un-check "formulas" when "values" got checked
                if (m_SearchForList.GetItemChecked(0))
                {
                    m_SearchForList.SetItemChecked(0, false);
                    Utils.ShowWarning(ParentForm, RenreVex.Properties.Resources.STR_FORMULAS_XOR_VALUES,
                        REGKEY, REGVAL_FORMULAS_XOR_VALUES, true);
                } // if
            } // end values checked

            // "All" turns on when, after this change, every item but one is checked; CheckedItems
            // still lacks the item now being checked. Example with 11 items: values is clear and
            // the other ten are checked. Checking values unchecks formulas, leaving 9, and 9 + 2 =
            // 11, so "All" turns on. Any uncheck clears "All".
            m_SearchForCheck.Checked = CheckState.Checked == e.NewValue
                && m_SearchForList.CheckedItems.Count + 2 == m_SearchForList.Items.Count;

            // The guard is cleared only here, so the CheckedChanged raised by setting
            // m_SearchForCheck above returns at once.
            m_SearchForListInUse = false;
        } // SearchForList_ItemCheck

        private void SearchForCheck_CheckedChanged(object sender, EventArgs e)
        {
            // This returns when the change came from SearchForList_ItemCheck.
            if (m_SearchForListInUse)
                return;
            m_SearchForListInUse = true;

            // update checks in "list"
            bool check = m_SearchForCheck.Checked;
            // If neither formulas nor values is checked, checking "All" turns formulas on. The
            // test also passes when both are checked, and then it changes nothing.
            if (check && m_SearchForList.GetItemChecked(1) == m_SearchForList.GetItemChecked(0))
                m_SearchForList.SetItemChecked(0, true);
            for (int ix = 0; ix < m_SearchForList.Items.Count; ix++)
            {
                // Items 0 and 1 are skipped, so unchecking "All" clears only items 2 and up and
                // leaves the formulas/values choice as it was. The guard keeps ItemCheck from
                // running, so its last-item rule is not applied here.
                if (1 == ix || 0 == ix)
                    continue;
                m_SearchForList.SetItemChecked(ix, check);
            } // for 

            m_SearchForListInUse = false;
        } // SearchForCheck_CheckedChanged
        #endregion Check Box Event Handlers

        #region Combo Box Change Handlers - for focus retention

        private void FindCombo_KeyUp(object sender, KeyEventArgs e)
        {
            // The range is read on release, so it reflects the caret after the key took effect.
            // FindInsRegexMenu_ItemClicked and FindInsWildcardMenu_ItemClicked splice at it.
            m_find_sel_start = m_FindCombo.SelectionStart;
            m_find_sel_len = m_FindCombo.SelectionLength;
        } // FindCombo_KeyUp

        private void FindCombo_MouseUp(object sender, MouseEventArgs e)
        {
            // Mouse release records clicks and drag selections the same way as key release.
            m_find_sel_start = m_FindCombo.SelectionStart;
            m_find_sel_len = m_FindCombo.SelectionLength;
        } // FindCombo_MouseUp

        private void ReplaceCombo_KeyUp(object sender, KeyEventArgs e)
        {
            // ReplaceInsMenu_ItemClicked splices its back-reference at this range.
            m_repl_sel_start = m_ReplaceCombo.SelectionStart;
            m_repl_sel_len = m_ReplaceCombo.SelectionLength;
        } // ReplaceCombo_KeyUp

        private void ReplaceCombo_MouseUp(object sender, MouseEventArgs e)
        {
            // Mouse release updates the replace range just as key release does.
            m_repl_sel_start = m_ReplaceCombo.SelectionStart;
            m_repl_sel_len = m_ReplaceCombo.SelectionLength;
        } // ReplaceCombo_MouseUp
        #endregion Combo Box Change Handlers - for focus retention
    } // DetailsCtrl class
} // namespace RenreVex
