/*
 * Runs a tabbed wizard that collects what a search-and-replace run over Excel workbooks needs: the
 * mode (search only, or search and replace with backup and preview options), the source books or
 * sheet ranges, and the find/replace rules. Sources live in the sources ListView as one group per
 * workbook. Each group's Tag holds a SrcToProcess, and the group holds either one entire-book item
 * or one item per picked range, whose Tag is a RangeOnSheet. Books are taken from the engine's
 * Excel application or opened through ExcelHelper, and ranges come back through the close callback
 * of a modeless PickRangeDlg. On an OK close the groups become the caller's sources list, the
 * rules are committed to the rules manager, and WizClosing subscribers get the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

using Microsoft.Win32;

using PelriRia.TabWizard;

namespace RenreVex
{
	/// <summary>
	/// Drives WizardBase's tabControl, NextEnabled, BackEnabled, WizardResult and footer
	/// registration button; Excel calls are bracketed by SetCulture4Excel and SetCulture2Original.
	/// </summary>
	public class SandRWizard : WizardBase
	{
		#region Variables

		/// <summary>
		/// add keeps a new range beside the group's others; change replaces the selected source
		/// item with the new one.
		/// </summary>
		private enum ModifyRangeMode{ add, change };
		/// <summary>
		/// Set by DoSelectRange and read later by OnPickRangeClosing, so it describes the single
		/// pick that is currently open.
		/// </summary>
		private ModifyRangeMode m_modify_range_mode;

		private RulesManager m_rules_mgr;
		private SandREngine m_engine;

		/// <summary>
		/// At most one picker is kept; DoSelectRange disposes the previous one before creating the
		/// next.
		/// </summary>
		private PickRangeDlg m_pick_range_dlg;

		/// <summary>
		/// Starts true and is synced to the search-only radio button only by UpdateModeState, which
		/// runs when the mode tab is shown or the radio changes.
		/// </summary>
		private bool m_search_only = true;

		/// <summary>
		/// Owned by the caller; cleared and refilled only in SandRWizard_FormClosing when the
		/// result is OK.
		/// </summary>
		private List<SrcToProcess> m_sources;
		/// <summary>
		/// When true, the Excel window is made visible only while a range is being picked and
		/// hidden again when the picker closes.
		/// </summary>
		private readonly bool m_is_standalone;

		/// <summary>
		/// Invoked once, from the finally block of SandRWizard_FormClosing, with true only for an
		/// OK result.
		/// </summary>
		private WizClosingHandler m_wiz_closing;

		/// <summary>
		/// Index of the shown tab, cast to TabIdx to choose the help topic.
		/// </summary>
		private int m_active_tab;
		internal event WizClosingHandler WizClosing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { m_wiz_closing = m_wiz_closing + (value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{ m_wiz_closing = m_wiz_closing - (value);}
		}

		internal delegate void WizClosingHandler(bool ok);

		/// <summary>
		/// Built in the constructor and attached to the registration button on its first menu
		/// click.
		/// </summary>
		private ContextMenuStrip m_RegisterMenu;
		private ToolStripDropDownButton m_RegisterLanguage;

		#endregion Variables

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TabPage m_InfoTab;
		private PelriRia.Controls.Wizard.InfoPage m_InfoPage;
		private System.Windows.Forms.TabPage m_SourcesTab;
		private PelriRia.Controls.Wizard.Header m_SourcesHeader;
		private System.Windows.Forms.TabPage m_RulesTab;
		private PelriRia.Controls.Wizard.Header m_RulesHeader;
		private System.Windows.Forms.TabPage m_ModeTab;
		private PelriRia.Controls.Wizard.Header m_ModeHeader;
		private System.Windows.Forms.TabPage m_FinishTab;
		private PelriRia.Controls.Wizard.Header m_FinishHeader;
		private System.Windows.Forms.Label m_DescriptionLabel;
		private System.Windows.Forms.ListView m_SourcesList;
		private System.Windows.Forms.ColumnHeader m_BookHeader;
		private System.Windows.Forms.ColumnHeader m_SheetHeader;
		private System.Windows.Forms.ColumnHeader m_RangeHeader;
		private System.Windows.Forms.ListView m_RulesList;
		private System.Windows.Forms.ColumnHeader m_FindWhatHeader;
		private System.Windows.Forms.ColumnHeader m_ReplaceHeader;
		private PelriRia.Controls.TabbableToolStrip m_RulesToolStrip;
		private System.Windows.Forms.ToolStripButton m_AddRule;
		private System.Windows.Forms.ToolStripButton m_EditRule;
		private System.Windows.Forms.ToolStripButton m_DeleteRule;
		private System.Windows.Forms.ToolStripButton m_Save;
		private System.Windows.Forms.ToolStripButton m_Load;
		private System.Windows.Forms.RadioButton m_SearchReplace;
		private System.Windows.Forms.RadioButton m_SearchOnly;
		private System.Windows.Forms.CheckBox m_PreviewChangesCheck;
		private System.Windows.Forms.Label m_SearchOnlyDesc;
		private System.Windows.Forms.CheckBox m_MakeBakupCheck;
		private System.Windows.Forms.Label m_FinishDesc;
		private PelriRia.Controls.TabbableToolStrip m_SourcesToolStrip;
		private System.Windows.Forms.ToolStripButton m_AddFolder;
		private System.Windows.Forms.ToolStripSplitButton m_AddBook;
		private System.Windows.Forms.ToolStripMenuItem m_AllOpenBooksMenuItem;
		private System.Windows.Forms.ToolStripButton m_Remove;
		private System.Windows.Forms.ToolStripSeparator m_SeparatorMenuItem;
		private System.Windows.Forms.ToolStripSplitButton m_AddRange;
		private System.Windows.Forms.ToolStripButton m_ChangeRange;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds the tabs in the order Info, Mode, Sources, Rules, Finish, which gives the indexes
		/// TabIdx relies on; the search-and-replace radio starts checked and both option boxes
		/// start checked.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(SandRWizard));
			this.m_InfoTab = new System.Windows.Forms.TabPage();
			this.m_InfoPage = new PelriRia.Controls.Wizard.InfoPage();
			this.m_DescriptionLabel = new System.Windows.Forms.Label();
			this.m_SourcesTab = new System.Windows.Forms.TabPage();
			this.m_SourcesToolStrip = new PelriRia.Controls.TabbableToolStrip();
			this.m_AddFolder = new System.Windows.Forms.ToolStripButton();
			this.m_AddBook = new System.Windows.Forms.ToolStripSplitButton();
			this.m_AllOpenBooksMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.m_AddRange = new System.Windows.Forms.ToolStripSplitButton();
			this.m_ChangeRange = new System.Windows.Forms.ToolStripButton();
			this.m_Remove = new System.Windows.Forms.ToolStripButton();
			this.m_SourcesList = new System.Windows.Forms.ListView();
			this.m_BookHeader = new System.Windows.Forms.ColumnHeader();
			this.m_SheetHeader = new System.Windows.Forms.ColumnHeader();
			this.m_RangeHeader = new System.Windows.Forms.ColumnHeader();
			this.m_SourcesHeader = new PelriRia.Controls.Wizard.Header();
			this.m_RulesTab = new System.Windows.Forms.TabPage();
			this.m_RulesToolStrip = new PelriRia.Controls.TabbableToolStrip();
			this.m_AddRule = new System.Windows.Forms.ToolStripButton();
			this.m_EditRule = new System.Windows.Forms.ToolStripButton();
			this.m_DeleteRule = new System.Windows.Forms.ToolStripButton();
			this.m_Save = new System.Windows.Forms.ToolStripButton();
			this.m_Load = new System.Windows.Forms.ToolStripButton();
			this.m_RulesList = new System.Windows.Forms.ListView();
			this.m_FindWhatHeader = new System.Windows.Forms.ColumnHeader();
			this.m_ReplaceHeader = new System.Windows.Forms.ColumnHeader();
			this.m_RulesHeader = new PelriRia.Controls.Wizard.Header();
			this.m_ModeTab = new System.Windows.Forms.TabPage();
			this.m_MakeBakupCheck = new System.Windows.Forms.CheckBox();
			this.m_PreviewChangesCheck = new System.Windows.Forms.CheckBox();
			this.m_SearchOnlyDesc = new System.Windows.Forms.Label();
			this.m_SearchReplace = new System.Windows.Forms.RadioButton();
			this.m_SearchOnly = new System.Windows.Forms.RadioButton();
			this.m_ModeHeader = new PelriRia.Controls.Wizard.Header();
			this.m_FinishTab = new System.Windows.Forms.TabPage();
			this.m_FinishDesc = new System.Windows.Forms.Label();
			this.m_FinishHeader = new PelriRia.Controls.Wizard.Header();
			this.tabControl.SuspendLayout();
			this.m_InfoTab.SuspendLayout();
			this.m_InfoPage.SuspendLayout();
			this.m_SourcesTab.SuspendLayout();
			this.m_SourcesToolStrip.SuspendLayout();
			this.m_RulesTab.SuspendLayout();
			this.m_RulesToolStrip.SuspendLayout();
			this.m_ModeTab.SuspendLayout();
			this.m_FinishTab.SuspendLayout();
			this.SuspendLayout();

			this.tabControl.AccessibleDescription = null;
			this.tabControl.AccessibleName = null;
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.BackgroundImage = null;
			this.tabControl.Controls.Add(this.m_InfoTab);
			this.tabControl.Controls.Add(this.m_ModeTab);
			this.tabControl.Controls.Add(this.m_SourcesTab);
			this.tabControl.Controls.Add(this.m_RulesTab);
			this.tabControl.Controls.Add(this.m_FinishTab);
			this.tabControl.Font = null;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.SandRWizard_SelectedIndexChanged);

			this.FooterPanel.AccessibleDescription = null;
			this.FooterPanel.AccessibleName = null;
			resources.ApplyResources(this.FooterPanel, "FooterPanel");
			this.FooterPanel.BackgroundImage = null;
			this.FooterPanel.Font = null;
			this.FooterPanel.RegistrationButtonVisible = true;

			this.m_InfoTab.AccessibleDescription = null;
			this.m_InfoTab.AccessibleName = null;
			resources.ApplyResources(this.m_InfoTab, "m_InfoTab");
			this.m_InfoTab.BackgroundImage = null;
			this.m_InfoTab.Controls.Add(this.m_InfoPage);
			this.m_InfoTab.Font = null;
			this.m_InfoTab.Name = "m_InfoTab";
			this.m_InfoTab.UseVisualStyleBackColor = true;

			this.m_InfoPage.AccessibleDescription = null;
			this.m_InfoPage.AccessibleName = null;
			resources.ApplyResources(this.m_InfoPage, "m_InfoPage");
			this.m_InfoPage.BackColor = System.Drawing.SystemColors.Window;
			this.m_InfoPage.Controls.Add(this.m_DescriptionLabel);
			this.m_InfoPage.Font = null;
			this.m_InfoPage.Image = ((System.Drawing.Image)(resources.GetObject("m_InfoPage.Image")));
			this.m_InfoPage.Name = "m_InfoPage";

			this.m_DescriptionLabel.AccessibleDescription = null;
			this.m_DescriptionLabel.AccessibleName = null;
			resources.ApplyResources(this.m_DescriptionLabel, "m_DescriptionLabel");
			this.m_DescriptionLabel.AutoEllipsis = true;
			this.m_DescriptionLabel.Font = null;
			this.m_DescriptionLabel.Name = "m_DescriptionLabel";

			this.m_SourcesTab.AccessibleDescription = null;
			this.m_SourcesTab.AccessibleName = null;
			resources.ApplyResources(this.m_SourcesTab, "m_SourcesTab");
			this.m_SourcesTab.BackgroundImage = null;
			this.m_SourcesTab.Controls.Add(this.m_SourcesToolStrip);
			this.m_SourcesTab.Controls.Add(this.m_SourcesList);
			this.m_SourcesTab.Controls.Add(this.m_SourcesHeader);
			this.m_SourcesTab.Font = null;
			this.m_SourcesTab.Name = "m_SourcesTab";
			this.m_SourcesTab.UseVisualStyleBackColor = true;

			this.m_SourcesToolStrip.AccessibleDescription = null;
			this.m_SourcesToolStrip.AccessibleName = null;
			resources.ApplyResources(this.m_SourcesToolStrip, "m_SourcesToolStrip");
			this.m_SourcesToolStrip.BackgroundImage = null;
			this.m_SourcesToolStrip.Font = null;
			this.m_SourcesToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_SourcesToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_AddFolder,
				this.m_AddBook,
				this.m_AddRange,
				this.m_ChangeRange,
				this.m_Remove});
			this.m_SourcesToolStrip.Name = "m_SourcesToolStrip";

			this.m_AddFolder.AccessibleDescription = null;
			this.m_AddFolder.AccessibleName = null;
			resources.ApplyResources(this.m_AddFolder, "m_AddFolder");
			this.m_AddFolder.BackgroundImage = null;
			this.m_AddFolder.Image = Properties.Resources.Load;
			this.m_AddFolder.Name = "m_AddFolder";
			this.m_AddFolder.Click += new System.EventHandler(this.Sources_AddFolder_Click);

			this.m_AddBook.AccessibleDescription = null;
			this.m_AddBook.AccessibleName = null;
			resources.ApplyResources(this.m_AddBook, "m_AddBook");
			this.m_AddBook.BackgroundImage = null;
			this.m_AddBook.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_AllOpenBooksMenuItem,
				this.m_SeparatorMenuItem});
			this.m_AddBook.Image = Properties.Resources.Workbook;
			this.m_AddBook.Name = "m_AddBook";
			this.m_AddBook.ButtonClick += new System.EventHandler(this.Sources_AddBook_ButtonClick);
			this.m_AddBook.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.Sources_AddBook_DropDownItemClicked);

			this.m_AllOpenBooksMenuItem.AccessibleDescription = null;
			this.m_AllOpenBooksMenuItem.AccessibleName = null;
			resources.ApplyResources(this.m_AllOpenBooksMenuItem, "m_AllOpenBooksMenuItem");
			this.m_AllOpenBooksMenuItem.BackgroundImage = null;
			this.m_AllOpenBooksMenuItem.Name = "m_AllOpenBooksMenuItem";
			this.m_AllOpenBooksMenuItem.ShortcutKeyDisplayString = null;
			this.m_AllOpenBooksMenuItem.Click += new System.EventHandler(this.Sources_AllOpenBooksMenuItem_Click);

			this.m_SeparatorMenuItem.AccessibleDescription = null;
			this.m_SeparatorMenuItem.AccessibleName = null;
			resources.ApplyResources(this.m_SeparatorMenuItem, "m_SeparatorMenuItem");
			this.m_SeparatorMenuItem.Name = "m_SeparatorMenuItem";

			this.m_AddRange.AccessibleDescription = null;
			this.m_AddRange.AccessibleName = null;
			resources.ApplyResources(this.m_AddRange, "m_AddRange");
			this.m_AddRange.BackgroundImage = null;
			this.m_AddRange.Image = Properties.Resources.SelectRange;
			this.m_AddRange.Name = "m_AddRange";
			this.m_AddRange.ButtonClick += new System.EventHandler(this.Sources_AddRange_Click);
			this.m_AddRange.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.Sources_AddRange_DropDownItemClicked);

			this.m_ChangeRange.AccessibleDescription = null;
			this.m_ChangeRange.AccessibleName = null;
			resources.ApplyResources(this.m_ChangeRange, "m_ChangeRange");
			this.m_ChangeRange.BackgroundImage = null;
			this.m_ChangeRange.Image = Properties.Resources.SelectRange;
			this.m_ChangeRange.Name = "m_ChangeRange";
			this.m_ChangeRange.Click += new System.EventHandler(this.Sources_ChangeRange_Click);

			this.m_Remove.AccessibleDescription = null;
			this.m_Remove.AccessibleName = null;
			resources.ApplyResources(this.m_Remove, "m_Remove");
			this.m_Remove.BackgroundImage = null;
			this.m_Remove.Image = Properties.Resources.Delete;
			this.m_Remove.Name = "m_Remove";
			this.m_Remove.Click += new System.EventHandler(this.Sources_Remove_Click);

			this.m_SourcesList.AccessibleDescription = null;
			this.m_SourcesList.AccessibleName = null;
			resources.ApplyResources(this.m_SourcesList, "m_SourcesList");
			this.m_SourcesList.BackgroundImage = null;
			this.m_SourcesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_BookHeader,
				this.m_SheetHeader,
				this.m_RangeHeader});
			this.m_SourcesList.Font = null;
			this.m_SourcesList.FullRowSelect = true;
			this.m_SourcesList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_SourcesList.HideSelection = false;
			this.m_SourcesList.Name = "m_SourcesList";
			this.m_SourcesList.UseCompatibleStateImageBehavior = false;
			this.m_SourcesList.View = System.Windows.Forms.View.Details;
			this.m_SourcesList.SelectedIndexChanged += new System.EventHandler(this.Sources_SourcesList_SelectedIndexChanged);

			resources.ApplyResources(this.m_BookHeader, "m_BookHeader");
			resources.ApplyResources(this.m_SheetHeader, "m_SheetHeader");
			resources.ApplyResources(this.m_RangeHeader, "m_RangeHeader");

			this.m_SourcesHeader.AccessibleDescription = null;
			this.m_SourcesHeader.AccessibleName = null;
			resources.ApplyResources(this.m_SourcesHeader, "m_SourcesHeader");
			this.m_SourcesHeader.BackColor = System.Drawing.SystemColors.Control;
			this.m_SourcesHeader.CausesValidation = false;
			this.m_SourcesHeader.Font = null;
			this.m_SourcesHeader.Image = ((System.Drawing.Image)(resources.GetObject("m_SourcesHeader.Image")));
			this.m_SourcesHeader.Name = "m_SourcesHeader";

			this.m_RulesTab.AccessibleDescription = null;
			this.m_RulesTab.AccessibleName = null;
			resources.ApplyResources(this.m_RulesTab, "m_RulesTab");
			this.m_RulesTab.BackgroundImage = null;
			this.m_RulesTab.Controls.Add(this.m_RulesToolStrip);
			this.m_RulesTab.Controls.Add(this.m_RulesList);
			this.m_RulesTab.Controls.Add(this.m_RulesHeader);
			this.m_RulesTab.Font = null;
			this.m_RulesTab.Name = "m_RulesTab";
			this.m_RulesTab.UseVisualStyleBackColor = true;

			this.m_RulesToolStrip.AccessibleDescription = null;
			this.m_RulesToolStrip.AccessibleName = null;
			resources.ApplyResources(this.m_RulesToolStrip, "m_RulesToolStrip");
			this.m_RulesToolStrip.BackgroundImage = null;
			this.m_RulesToolStrip.Font = null;
			this.m_RulesToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_RulesToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_AddRule,
				this.m_EditRule,
				this.m_DeleteRule,
				this.m_Save,
				this.m_Load});
			this.m_RulesToolStrip.Name = "m_RulesToolStrip";

			this.m_AddRule.AccessibleDescription = null;
			this.m_AddRule.AccessibleName = null;
			resources.ApplyResources(this.m_AddRule, "m_AddRule");
			this.m_AddRule.BackgroundImage = null;
			this.m_AddRule.Image = Properties.Resources.Add;
			this.m_AddRule.Name = "m_AddRule";
			this.m_AddRule.Click += new System.EventHandler(this.Rules_Add_Click);

			this.m_EditRule.AccessibleDescription = null;
			this.m_EditRule.AccessibleName = null;
			resources.ApplyResources(this.m_EditRule, "m_EditRule");
			this.m_EditRule.BackgroundImage = null;
			this.m_EditRule.Image = Properties.Resources.Edit;
			this.m_EditRule.Name = "m_EditRule";
			this.m_EditRule.Click += new System.EventHandler(this.Rules_Edit_Click);

			this.m_DeleteRule.AccessibleDescription = null;
			this.m_DeleteRule.AccessibleName = null;
			resources.ApplyResources(this.m_DeleteRule, "m_DeleteRule");
			this.m_DeleteRule.BackgroundImage = null;
			this.m_DeleteRule.Image = Properties.Resources.Delete;
			this.m_DeleteRule.Name = "m_DeleteRule";
			this.m_DeleteRule.Click += new System.EventHandler(this.Rules_Delete_Click);

			this.m_Save.AccessibleDescription = null;
			this.m_Save.AccessibleName = null;
			resources.ApplyResources(this.m_Save, "m_Save");
			this.m_Save.BackgroundImage = null;
			this.m_Save.Image = Properties.Resources.Save;
			this.m_Save.Name = "m_Save";
			this.m_Save.Click += new System.EventHandler(this.Rules_Save_Click);

			this.m_Load.AccessibleDescription = null;
			this.m_Load.AccessibleName = null;
			resources.ApplyResources(this.m_Load, "m_Load");
			this.m_Load.BackgroundImage = null;
			this.m_Load.Image = Properties.Resources.Load;
			this.m_Load.Name = "m_Load";
			this.m_Load.Click += new System.EventHandler(this.Rules_Load_Click);

			this.m_RulesList.AccessibleDescription = null;
			this.m_RulesList.AccessibleName = null;
			resources.ApplyResources(this.m_RulesList, "m_RulesList");
			this.m_RulesList.BackgroundImage = null;
			this.m_RulesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_FindWhatHeader,
				this.m_ReplaceHeader});
			this.m_RulesList.Font = null;
			this.m_RulesList.FullRowSelect = true;
			this.m_RulesList.GridLines = true;
			this.m_RulesList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_RulesList.HideSelection = false;
			this.m_RulesList.Name = "m_RulesList";
			this.m_RulesList.ShowGroups = false;
			this.m_RulesList.UseCompatibleStateImageBehavior = false;
			this.m_RulesList.View = System.Windows.Forms.View.Details;
			this.m_RulesList.ItemActivate += new System.EventHandler(this.Rules_RulesList_ItemActivate);
			this.m_RulesList.SelectedIndexChanged += new System.EventHandler(this.Rules_RulesList_SelectedIndexChanged);

			resources.ApplyResources(this.m_FindWhatHeader, "m_FindWhatHeader");
			resources.ApplyResources(this.m_ReplaceHeader, "m_ReplaceHeader");

			this.m_RulesHeader.AccessibleDescription = null;
			this.m_RulesHeader.AccessibleName = null;
			resources.ApplyResources(this.m_RulesHeader, "m_RulesHeader");
			this.m_RulesHeader.BackColor = System.Drawing.SystemColors.Control;
			this.m_RulesHeader.CausesValidation = false;
			this.m_RulesHeader.Font = null;
			this.m_RulesHeader.Image = ((System.Drawing.Image)(resources.GetObject("m_RulesHeader.Image")));
			this.m_RulesHeader.Name = "m_RulesHeader";

			this.m_ModeTab.AccessibleDescription = null;
			this.m_ModeTab.AccessibleName = null;
			resources.ApplyResources(this.m_ModeTab, "m_ModeTab");
			this.m_ModeTab.BackgroundImage = null;
			this.m_ModeTab.Controls.Add(this.m_MakeBakupCheck);
			this.m_ModeTab.Controls.Add(this.m_PreviewChangesCheck);
			this.m_ModeTab.Controls.Add(this.m_SearchOnlyDesc);
			this.m_ModeTab.Controls.Add(this.m_SearchReplace);
			this.m_ModeTab.Controls.Add(this.m_SearchOnly);
			this.m_ModeTab.Controls.Add(this.m_ModeHeader);
			this.m_ModeTab.Font = null;
			this.m_ModeTab.Name = "m_ModeTab";
			this.m_ModeTab.UseVisualStyleBackColor = true;

			this.m_MakeBakupCheck.AccessibleDescription = null;
			this.m_MakeBakupCheck.AccessibleName = null;
			resources.ApplyResources(this.m_MakeBakupCheck, "m_MakeBakupCheck");
			this.m_MakeBakupCheck.BackgroundImage = null;
			this.m_MakeBakupCheck.Checked = true;
			this.m_MakeBakupCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_MakeBakupCheck.Font = null;
			this.m_MakeBakupCheck.Name = "m_MakeBakupCheck";
			this.m_MakeBakupCheck.UseVisualStyleBackColor = true;

			this.m_PreviewChangesCheck.AccessibleDescription = null;
			this.m_PreviewChangesCheck.AccessibleName = null;
			resources.ApplyResources(this.m_PreviewChangesCheck, "m_PreviewChangesCheck");
			this.m_PreviewChangesCheck.BackgroundImage = null;
			this.m_PreviewChangesCheck.Checked = true;
			this.m_PreviewChangesCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_PreviewChangesCheck.Font = null;
			this.m_PreviewChangesCheck.Name = "m_PreviewChangesCheck";
			this.m_PreviewChangesCheck.UseVisualStyleBackColor = true;

			this.m_SearchOnlyDesc.AccessibleDescription = null;
			this.m_SearchOnlyDesc.AccessibleName = null;
			resources.ApplyResources(this.m_SearchOnlyDesc, "m_SearchOnlyDesc");
			this.m_SearchOnlyDesc.Font = null;
			this.m_SearchOnlyDesc.Name = "m_SearchOnlyDesc";

			this.m_SearchReplace.AccessibleDescription = null;
			this.m_SearchReplace.AccessibleName = null;
			resources.ApplyResources(this.m_SearchReplace, "m_SearchReplace");
			this.m_SearchReplace.BackgroundImage = null;
			this.m_SearchReplace.Checked = true;
			this.m_SearchReplace.Font = null;
			this.m_SearchReplace.Name = "m_SearchReplace";
			this.m_SearchReplace.TabStop = true;
			this.m_SearchReplace.UseVisualStyleBackColor = true;

			this.m_SearchOnly.AccessibleDescription = null;
			this.m_SearchOnly.AccessibleName = null;
			resources.ApplyResources(this.m_SearchOnly, "m_SearchOnly");
			this.m_SearchOnly.BackgroundImage = null;
			this.m_SearchOnly.Font = null;
			this.m_SearchOnly.Name = "m_SearchOnly";
			this.m_SearchOnly.UseVisualStyleBackColor = true;
			this.m_SearchOnly.CheckedChanged += new System.EventHandler(this.Mode_SearchOnly_CheckedChanged);

			this.m_ModeHeader.AccessibleDescription = null;
			this.m_ModeHeader.AccessibleName = null;
			resources.ApplyResources(this.m_ModeHeader, "m_ModeHeader");
			this.m_ModeHeader.BackColor = System.Drawing.SystemColors.Control;
			this.m_ModeHeader.CausesValidation = false;
			this.m_ModeHeader.Font = null;
			this.m_ModeHeader.Image = ((System.Drawing.Image)(resources.GetObject("m_ModeHeader.Image")));
			this.m_ModeHeader.Name = "m_ModeHeader";

			this.m_FinishTab.AccessibleDescription = null;
			this.m_FinishTab.AccessibleName = null;
			resources.ApplyResources(this.m_FinishTab, "m_FinishTab");
			this.m_FinishTab.BackgroundImage = null;
			this.m_FinishTab.Controls.Add(this.m_FinishDesc);
			this.m_FinishTab.Controls.Add(this.m_FinishHeader);
			this.m_FinishTab.Font = null;
			this.m_FinishTab.Name = "m_FinishTab";
			this.m_FinishTab.UseVisualStyleBackColor = true;

			this.m_FinishDesc.AccessibleDescription = null;
			this.m_FinishDesc.AccessibleName = null;
			resources.ApplyResources(this.m_FinishDesc, "m_FinishDesc");
			this.m_FinishDesc.Font = null;
			this.m_FinishDesc.Name = "m_FinishDesc";

			this.m_FinishHeader.AccessibleDescription = null;
			this.m_FinishHeader.AccessibleName = null;
			resources.ApplyResources(this.m_FinishHeader, "m_FinishHeader");
			this.m_FinishHeader.BackColor = System.Drawing.SystemColors.Control;
			this.m_FinishHeader.CausesValidation = false;
			this.m_FinishHeader.Font = null;
			this.m_FinishHeader.Image = ((System.Drawing.Image)(resources.GetObject("m_FinishHeader.Image")));
			this.m_FinishHeader.Name = "m_FinishHeader";

			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackEnabled = false;
			this.BackgroundImage = null;
			this.Name = "SandRWizard";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SandRWizard_FormClosing);
			this.Load += new System.EventHandler(this.SandRWizard_Load);
			this.tabControl.ResumeLayout(false);
			this.m_InfoTab.ResumeLayout(false);
			this.m_InfoPage.ResumeLayout(false);
			this.m_SourcesTab.ResumeLayout(false);
			this.m_SourcesToolStrip.ResumeLayout(false);
			this.m_SourcesToolStrip.PerformLayout();
			this.m_RulesTab.ResumeLayout(false);
			this.m_RulesToolStrip.ResumeLayout(false);
			this.m_RulesToolStrip.PerformLayout();
			this.m_ModeTab.ResumeLayout(false);
			this.m_ModeTab.PerformLayout();
			this.m_FinishTab.ResumeLayout(false);
			this.m_FinishTab.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Construction and destruction

		/// <summary>
		/// Builds the language drop-down before InitializeComponent, stores the shared engine,
		/// sources list and rules manager, then wires help, the registration menu and the language
		/// items.
		/// </summary>
		public SandRWizard( SandREngine engine, List<SrcToProcess> sources,
			RulesManager rules_mgr, bool is_standalone)
		{
			m_RegisterMenu = new ContextMenuStrip();
			string langSelItemName = Properties.Resources.STR_POPUP_LANG;
			// The two items are tagged by index below, so the order English then Russian must
			// match the "en" and "ru" tags.
			ToolStripItem[] langItems = new ToolStripItem[2];
			langItems[0] = new ToolStripMenuItem(
				Properties.Resources.STR_BTN_ENGLISH, Connect.GetImageByName("Language"));
			langItems[1] = new ToolStripMenuItem(
				Properties.Resources.STR_BTN_RUSSIAN, Connect.GetImageByName("Language"));
			m_RegisterLanguage = new ToolStripDropDownButton(langSelItemName);
			m_RegisterLanguage.DropDownItems.AddRange(langItems);

			m_rules_mgr = rules_mgr;
			m_engine = engine;
			m_sources = sources;
			m_is_standalone = is_standalone;

			InitializeComponent();

			// Recorded here so the help button picks the correct topic before any tab change.
			m_active_tab = tabControl.SelectedIndex;

			this.HelpClick += new HelpRequestHandler(this.SandRWizard_HelpButtonClicked);
			m_RegisterMenu.Items.AddRange(new ToolStripItem[] {
				new ToolStripMenuItem(Properties.Resources.STR_BTN_HELP,
					Connect.GetImageByName("Help")),
				new ToolStripMenuItem(Properties.Resources.STR_BTN_ABOUT,
					Connect.GetImageByName("About")),
				new ToolStripMenuItem(Properties.Resources.STR_BTN_LICENSE,
					Connect.GetImageByName("License")),
				new ToolStripMenuItem(Properties.Resources.STR_BTN_HOMEPAGE,
					Connect.GetImageByName("Homepage")),
				new ToolStripMenuItem(Properties.Resources.STR_BTN_SETTINGS,
					Connect.GetImageByName("Settings")),
				m_RegisterLanguage
			});
			m_RegisterMenu.ItemClicked 
				+= new ToolStripItemClickedEventHandler(this.RegisterMenu_ItemClicked);
			// The professional renderer is used only while visual styles are enabled.
			if (Application.VisualStyleState != System.Windows.Forms.VisualStyles.VisualStyleState.NoneEnabled)
				m_RegisterMenu.Renderer = new ToolStripProfessionalRenderer();
			// These tags are the language codes passed straight to Connect.DoLanguage.
			m_RegisterLanguage.DropDownItems[0].Tag = "en";
			m_RegisterLanguage.DropDownItems[1].Tag = "ru";
			m_RegisterLanguage.DropDownItemClicked 
				+= new ToolStripItemClickedEventHandler(this.SandRWizard_LanguageDropDownClicked);
		}
	
		public bool SearchOnly
		{
			get{ return m_search_only;}
		}

		/// <summary>
		/// Always false in search-only mode, whatever the checkbox shows.
		/// </summary>
		public bool MakeBackup
		{
			get { return ! m_search_only && m_MakeBakupCheck.Checked;}
		}

		/// <summary>
		/// Always true in search-only mode, so a search-only run is always previewed.
		/// </summary>
		public bool PreviewChanges
		{
			get{ return m_search_only || m_PreviewChangesCheck.Checked;}
		}

		#endregion Construction and destruction

		/// <summary>
		/// Restores the saved window position from the REGKEY registry key and centers on the
		/// parent when none could be loaded.
		/// </summary>
		private void SandRWizard_Load(object sender, EventArgs e)
		{
			if (!Utils.FormPosition.Load(REGKEY, this))
				CenterToParent();
		}

		private const string SUBKEY = "SandRWizard";

		/// <summary>
		/// Also holds the value that suppresses the search-only warning shown by Rules_Add_Click.
		/// </summary>
		public const string REGKEY = "Software\\PelriRia Ltd\\SandR4Excel\\" + SUBKEY;
		public const string REGVAL_MODEWARNING = "ModeWarning";

		/// <summary>
		/// The mode, sources and rules tabs have their own topics; the info and finish tabs fall
		/// back to the general work topic.
		/// </summary>
		private void SandRWizard_HelpButtonClicked(object sender, EventArgs e)
		{
			HelpTopicIdx topic_id = HelpTopicIdx.work;
			switch ((TabIdx)m_active_tab)
			{
			case TabIdx.mode: topic_id = HelpTopicIdx.wizard_1; break;
			case TabIdx.sources: topic_id = HelpTopicIdx.wizard_2; break;
			case TabIdx.rules: topic_id = HelpTopicIdx.wizard_3; break;
			}
			Connect.DoHelp(topic_id, this);
		}

		private void SandRWizard_LanguageDropDownClicked(object sender, 
			ToolStripItemClickedEventArgs e)
		{
			Connect.DoLanguage(e.ClickedItem.Tag as string);
		}

		private void Mode_SearchOnly_CheckedChanged(object sender, EventArgs e)
		{
			UpdateModeState();
		}

		/// <summary>
		/// Search-only mode disables the backup and preview boxes, because MakeBackup and
		/// PreviewChanges ignore them then.
		/// </summary>
		private void UpdateModeState()
		{
			m_search_only = m_SearchOnly.Checked;
			this.m_MakeBakupCheck.Enabled = !m_search_only;
			this.m_PreviewChangesCheck.Enabled = !m_search_only;
		}

		/// <summary>
		/// Lists a workbook's full path in both the add-book and add-range drop-downs, matching
		/// case-insensitively on item Name; the finally block restores the culture even after the
		/// early returns.
		/// </summary>
		public void DoWorkbookOpen(Excel.Workbook book)
		{
			try
			{
				Utils.SetCulture4Excel();

				Trace.WriteLine("SandRWizard.DoWorkbookOpen: " + book.FullName);

				string book_name = book.FullName;
				// look for the book in the add book combobox
				string lower_book_name = book_name.ToLower();
				// Finding the book here returns before the add-range list is checked, so both
				// lists are expected to hold the same books.
				foreach (System.Windows.Forms.ToolStripItem item in this.m_AddBook.DropDownItems)
					if (item.Name.ToLower() == lower_book_name) return;
	
				// Name holds the full path, which the drop-down click handlers pass on as the file
				// to add.
				System.Windows.Forms.ToolStripItem newItem = m_AddBook.DropDownItems.Add(book_name);
				newItem.Name = book_name;
	
				// look for the book in the add range combobox
				foreach (System.Windows.Forms.ToolStripItem item in m_AddRange.DropDownItems)
					if (item.Name.ToLower() == lower_book_name) return;
	
				ToolStripItem newItem2 = m_AddRange.DropDownItems.Add(book_name);
				newItem2.Name = book_name;
			}
			catch (Exception ex)
			{
				Utils.ReportError(ex);
			}
			finally
			{
				Utils.SetCulture2Original();
			}
		}

		/// <summary>
		/// Column 1 (sheet) is always fitted to its content, while column 2 (range) is fitted only
		/// when some item is not an entire-book entry.
		/// </summary>
		private void UpdateSourceList()
		{
			this.m_SourcesList.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent);

			bool entire_book_only = true;
			foreach (ListViewItem item in this.m_SourcesList.Items)
			{
				// An item counts as a range entry when it has a third column or its second column
				// is not the entire-book marker.
				if (2 < item.SubItems.Count || 
					item.SubItems[1].Text != Properties.Resources.STR_ENTIRE_BOOK)
				{
					entire_book_only = false;
					break;
				}
			}
			if (!entire_book_only)
				this.m_SourcesList.AutoResizeColumn(2, ColumnHeaderAutoResizeStyle.ColumnContent);

			// Next stays disabled until at least one source is listed.
			this.NextEnabled = 0 < this.m_SourcesList.Items.Count;
			this.m_ChangeRange.Enabled = 0 < this.m_SourcesList.SelectedItems.Count;
			
			// Brings the wizard back to the front after file dialogs or the Excel window.
			Activate();
		}

		private void Sources_AddFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = Properties.Resources.STR_SELECT_SCANFOLDER;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				string path = dlg.SelectedPath;
				DirectoryInfo dirInfo = new DirectoryInfo(path);
				// Only files directly in the chosen folder whose extension starts with .xl are
				// taken; each one is added as an entire book.
				FileSystemInfo[] files = dirInfo.GetFileSystemInfos("*.xl*");
				List<ListViewGroup> added_groups = new List<ListViewGroup>(files.Length);
				foreach (FileSystemInfo fileinfo in files)
					DoAddBookByName(added_groups, fileinfo.FullName, true);
			}
			dlg.Dispose();
			UpdateSourceList();
		}

		/// <summary>
		/// Static, so it is shared by every wizard instance; DoAddBook moves it to the folder of
		/// the first file chosen.
		/// </summary>
		private static string s_books_init_dir =
			Environment.GetFolderPath(Environment.SpecialFolder.Personal);

		/// <summary>
		/// Returns the groups that were added or found, in dialog order; the list is empty when the
		/// dialog is cancelled or every file fails.
		/// </summary>
		private List<ListViewGroup> DoAddBook(bool multiselect, bool add_book_item)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.InitialDirectory = s_books_init_dir;
			dlg.Filter = Properties.Resources.STR_OPENFILEDIALOG_FILTER;
			dlg.FilterIndex = 0 ;
			dlg.RestoreDirectory = true;
			dlg.Multiselect = multiselect;
			List<ListViewGroup> added_groups = new List<ListViewGroup>(10);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				bool set_init_dir = true;
				foreach (string file_name in dlg.FileNames)
				{
					DoAddBookByName(added_groups, file_name, add_book_item);
					if (set_init_dir)
					{
						set_init_dir = false;
						s_books_init_dir = Path.GetDirectoryName(file_name);
					}
				}
			}
			dlg.Dispose();
			return added_groups;
		}

		/// <summary>
		/// Gets or creates the book's group; with add_book_item set, it replaces all of the group's
		/// items with a single entire-book item. It returns null when the book is unavailable or
		/// already fully included, and any exception is reported while the group found so far is
		/// still returned.
		/// </summary>
		private ListViewGroup DoAddBookByName(System.Collections.IList added_groups, string file_name,
			bool add_book_item)
		{
			ListViewGroup new_book_group = null;
			try
			{
				new_book_group = GetBookGroup(file_name);
				if (new_book_group == null)
					return null;

				// A group whose only item has two columns with the entire-book marker already
				// covers every range, so adding more is refused with a message.
				if (new_book_group.Items.Count == 1 &&
					new_book_group.Items[0].SubItems.Count == 2 &&
					new_book_group.Items[0].SubItems[1].Text == 
					Properties.Resources.STR_ENTIRE_BOOK)
				{
					MessageBox.Show(this, Properties.Resources.STR_ADDRANGE_INCLUDED,
						Properties.Resources.STR_APPNAME,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return null;
				}

				if (add_book_item)
				{
					SrcToProcess src_to_process = new_book_group.Tag as SrcToProcess;
					src_to_process.Ranges.Clear();
					src_to_process.EntireBook = true;
				
					int ind = new_book_group.Items.Count;
					// Items are removed from the last index down so that removing one does not
					// shift the ones still to visit.
					while (0 < ind--)
						new_book_group.Items[ind].Remove();
				
					// Uses the group Name (the workbook's FullName) so the item text matches the
					// group even when a renamed copy was opened.
					file_name = new_book_group.Name;
					ListViewItem item = this.m_SourcesList.Items.Add(file_name);
					item.Name = file_name;
					item.SubItems.Add(Properties.Resources.STR_ENTIRE_BOOK);
					item.Group = new_book_group;
				}
				added_groups.Add(new_book_group);
			}
			catch (Exception ex)
			{
				Utils.ReportError(ex);
			}
			return new_book_group;
		}

		/// <summary>
		/// Matches existing groups by case-insensitive name, gets the workbook, and sets a fresh
		/// SrcToProcess as the group's Tag on every call. A new group's Name comes from the
		/// workbook's FullName rather than the requested path.
		/// </summary>
		private ListViewGroup GetBookGroup(string file_name)
		{
			String book_name = Path.GetFileName(file_name);
			
			string low_file_name = file_name.ToLower();
			ListViewGroupCollection groups = this.m_SourcesList.Groups;
			ListViewGroup book_group = new ListViewGroup();
			bool old_book_group = false;
			foreach (ListViewGroup group in this.m_SourcesList.Groups)
			{
				if (group.Name.ToLower() == low_file_name)
				{
					old_book_group = true;
					book_group = group;
					break;
				}
			}
			Excel.Workbook book = GetBook(file_name, book_name, true);
			if (book == null)
				return null;

			book_group.Tag = new SrcToProcess(m_search_only, book, false);
			if (!old_book_group )
			{
				book_group.Header = book_name;
				book_group.Name = book.FullName;
				groups.Add(book_group);
			}
			return book_group;
		}

		/// <summary>
		/// Reuses an open workbook whose full path matches; when an open book only shares the file
		/// name, the file is copied under a unique name and that copy is opened instead. Returns
		/// null when the user declines the copy or the book cannot be opened.
		/// </summary>
		private Excel.Workbook GetBook( string file_name, string book_name,
			bool rename_if_same_is_open)
		{
			Utils.SetCulture4Excel();

			Excel.Workbook book = null;
			string low_file_name = file_name.ToLower();
			Directory.CreateDirectory(Constants.RENAMED_BOOKS_PATH);

			foreach ( Excel.Workbook open_book in m_engine.ExcelApp.Workbooks)
			{
				string open_book_name = open_book.FullName;
				if (open_book_name.ToLower() == low_file_name)
				{
					book = open_book;
					break;
				}

				// For example, C:\a\Data.xlsx requested while D:\b\Data.xlsx is open: the names
				// match but the paths differ, so the copy prompt is shown.
				if (Path.GetFileName(open_book_name).ToLower() == book_name.ToLower())
				{
					if (rename_if_same_is_open &&
						Utils.ShowWarning(this, Properties.Resources.STR_WARN_COPY_OPENED,
							Constants.REGKEY_ROOT, Constants.REGVAL_COPY_OPENED, true, HelpTopicIdx.renamed_copy) == 
							DialogResult.OK)
					{
						string new_file_name = string.Empty;
						Utils.GetUniqueFileName(Constants.RENAMED_BOOKS_PATH,
							book_name, out new_file_name);

						File.Copy(file_name, new_file_name, true);
						// The mapping goes from the copy back to the original path; backups in
						// SandRWizard_FormClosing use it to name files after the original.
						Connect.RenamedBooks.Names.Add(new_file_name, file_name);
						file_name = new_file_name;
					}
					else
					{
						Utils.SetCulture2Original();
						return null;
					}
				}
			}

			if (book == null)
			{
				try
				{
					// The last flag starts false; only in search-only mode does a failure retry
					// with it true, and only the final error is reported.
					book = ExcelHelper.OpenBook(m_engine.ExcelApp, file_name, true, false);
				}
				catch (Exception ex)
				{
					if (m_search_only)
						try
						{
							book = ExcelHelper.OpenBook(m_engine.ExcelApp, file_name, true, true);
							ex = null;
						}
						catch (Exception ex2)
						{
							ex = ex2;
						}

					if (ex != null)
						Utils.ReportError(ex);
				}	
				// A copy that could not be opened is deleted and its mapping dropped, and each
				// successful open of a non-copied file is recorded in ProgramOpenBooks.
				bool renamed = Connect.RenamedBooks.Names.ContainsKey(file_name);
				if (book == null)
				{
					if (renamed)
					{
						File.Delete(file_name);
						Connect.RenamedBooks.Names.Remove(file_name);
					}
				}
				else if (!renamed)
					Connect.ProgramOpenBooks.Names.Add(file_name);
			}
            Utils.SetCulture2Original();
            return book;
		}

		/// <summary>
		/// Adds one source row: book path, sheet name, and range name when it is not empty. The
		/// RangeOnSheet tag links the row to the group's SrcToProcess.
		/// </summary>
		private void AddRangeToGroup(ListViewGroup book_group, RangeInfo range_info)
		{
            Utils.SetCulture4Excel();

			ListViewItem book_item = this.m_SourcesList.Items.Add(book_group.Name);
			book_item.Name = book_group.Name;
			Excel.Worksheet sheet = range_info.Sheet;
            book_item.SubItems.Add(sheet.Name);
			if (range_info.RangeName != "")
				book_item.SubItems.Add(range_info.RangeName);
			book_item.Tag = new SrcToProcess.RangeOnSheet(book_group.Tag as SrcToProcess, sheet, range_info.Range);
			book_item.Group = book_group;

            Utils.SetCulture2Original();
        }

		private void Sources_AddBook_ButtonClick(object sender, EventArgs e)
		{
			DoAddBook(true, true);
			UpdateSourceList();
		}

		private void Sources_AddRange_Click(object sender, EventArgs e)
		{
			// A single file is chosen and no entire-book item is created; range picking starts on
			// the first group returned.
			List<ListViewGroup> added_groups = DoAddBook(false, false);
			if (added_groups.Count == 0)
				return;
			DoSelectRange(added_groups[0], ModifyRangeMode.add);
		}

		/// <summary>
		/// Works on the first selected row only; any exception while starting the pick is shown as
		/// an invalid-source message.
		/// </summary>
		private void Sources_ChangeRange_Click(object sender, EventArgs e)
		{
			if (0 < m_SourcesList.SelectedItems.Count)
			{
				ListViewItem book_item = this.m_SourcesList.SelectedItems[0];

				try
				{
					ListViewGroup book_group = book_item.Group;
					if (book_group == null)
						return;
					DoSelectRange(book_group, ModifyRangeMode.change);
				}
				catch
				{
					MessageBox.Show(this, 
						string.Format(Properties.Resources.STR_SOURCE_INVALID,
						book_item.Text), Properties.Resources.STR_APPNAME);
				}
			}
		}

		/// <summary>
		/// The clicked item's Name is the full path stored by DoWorkbookOpen.
		/// </summary>
		private void Sources_AddRange_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			try
			{
				ListViewGroup book_group = DoAddBookByName(this.m_SourcesList.Groups, e.ClickedItem.Name, false);
				if (book_group == null)
					return;

				DoSelectRange(book_group, ModifyRangeMode.add);
			}
			catch
			{
				MessageBox.Show(this, 
					string.Format(Properties.Resources.STR_SOURCE_INVALID,
					e.ClickedItem.Text), Properties.Resources.STR_APPNAME);
			}
		}

		/// <summary>
		/// The picker is modeless, so this returns at once and the result arrives in
		/// OnPickRangeClosing.
		/// </summary>
		private void DoSelectRange(ListViewGroup book_group, ModifyRangeMode modify_range_mode)
		{
            Utils.SetCulture4Excel();
            m_modify_range_mode = modify_range_mode;

			if (m_pick_range_dlg != null )
			{
				m_pick_range_dlg.Dispose();  // delete the old instance
				m_pick_range_dlg = null;
			}
			if (m_is_standalone)
				m_engine.ExcelApp.Visible = true;

			this.m_pick_range_dlg = new PickRangeDlg();
			m_pick_range_dlg.Show(this, book_group);
			m_pick_range_dlg.PickRangeClosing += new PickRangeDlg.PickRangeClosingHandler(OnPickRangeClosing);
			Utils.SetCulture2Original();
		}

		/// <summary>
		/// Hides Excel again in standalone mode whatever the outcome. On OK it adds the new row,
		/// then either removes the selected row (change) or de-duplicates the group by range text
		/// (add).
		/// </summary>
		private void OnPickRangeClosing(ListViewGroup book_group, RangeInfo range_info, bool ok_pressed)
		{
            Utils.SetCulture4Excel();
            try
			{
				try
				{
					if (m_is_standalone)
						m_engine.ExcelApp.Visible = false;

					if (ok_pressed)
					{
						AddRangeToGroup(book_group, range_info);

						if (m_modify_range_mode == ModifyRangeMode.change &&
							0 < this.m_SourcesList.SelectedItems.Count)
						{
							this.m_SourcesList.SelectedItems[0].Remove();
						}
						else
						{
							int count = book_group.Items.Count;
							SortedList<string, ListViewItem> items =
								new SortedList<string, ListViewItem>(count);

							// Walks from the newest row to the oldest and keeps the first row seen
							// per range text; for example, picking a range that is already listed
							// drops the older row. Rows without a range column share the empty
							// key, so at most one of them survives.
							while (0 < count--)
							{
								ListViewItem book_item = book_group.Items[count];
								string range_name = (2 < book_item.SubItems.Count) ?
									book_item.SubItems[2].Text : "";
								if (!items.ContainsKey(range_name))
									items.Add(range_name, book_item);
								else
									book_item.Remove();
							}
						}
					}

					UpdateSourceList();
				}
				catch (Exception ex)
				{
					Utils.ReportError(ex);
				}
			}
			finally
			{
				Utils.SetCulture2Original();
			}
		}

		private void Sources_AllOpenBooksMenuItem_Click(object sender, EventArgs e)
		{
            Utils.SetCulture4Excel();

			// Each open workbook is added as an entire book.
			foreach(Excel.Workbook book in m_engine.ExcelApp.Workbooks)
			{
				DoAddBookByName(m_SourcesList.Groups, book.FullName, true);
			}

            Utils.SetCulture2Original();

            UpdateSourceList();
		}

		private void Sources_Remove_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in this.m_SourcesList.SelectedItems)
			{
				ListViewGroup book_group = item.Group;
				// Removing the last row of a group also removes the group; otherwise the row's
				// sheet-name text is removed from the SrcToProcess ranges.
				if (book_group.Items.Count == 1)
					this.m_SourcesList.Groups.Remove(book_group);
				else
				{
					SrcToProcess src_to_process = book_group.Tag as SrcToProcess;
					src_to_process.Ranges.Remove(item.SubItems[1].Text);
				}
				item.Remove();
			}

			UpdateSourceList();
		}

		private void Sources_AddBook_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The fixed menu entries are skipped; every other entry is a book whose Name is its
			// full path.
			if (e.ClickedItem == m_AllOpenBooksMenuItem || e.ClickedItem == this.m_SeparatorMenuItem)
				return;

			try
			{
				DoAddBookByName(m_SourcesList.Groups, e.ClickedItem.Name, true);
				UpdateSourceList();
			}
			catch
			{
				MessageBox.Show(this, 
					string.Format(Properties.Resources.STR_SOURCE_INVALID,
					e.ClickedItem.Text), Properties.Resources.STR_APPNAME);
			}
		}

		private void Sources_SourcesList_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_ChangeRange.Enabled = 0 < m_SourcesList.SelectedItems.Count;
		}

		private void Rules_Add_Click(object sender, EventArgs e)
		{
			// The search-only note is shown before the first rule only, and it can be suppressed
			// through the REGVAL_MODEWARNING registry value.
			if (m_search_only && m_RulesList.Items.Count < 1)
				Utils.ShowWarning(this, Properties.Resources.STR_SEARCH_ONLY_INFO,
					REGKEY, REGVAL_MODEWARNING);

			using (AddRuleDlg addRuleDlg = new AddRuleDlg(m_rules_mgr.DefRule, m_search_only))
			{
				addRuleDlg.Text = Properties.Resources.STR_ADD_RULE;
				if (addRuleDlg.ShowDialog() == DialogResult.OK)
				{
					Rule rule = addRuleDlg.NewRule;
					// The row text shows target and value in quotes, while the Rule itself is kept
					// in Tag for SaveRules.
					ListViewItem item = m_RulesList.Items.Add(new ListViewItem(new string []
					{ "'" + rule.Target + "'", "'" + rule.Value + "'"}));
					item.Tag = rule;
					m_RulesList.SelectedItems.Clear();
					item.Selected = true;
				}
			}
		}

		/// <summary>
		/// Edits only the first selected rule and replaces both the row text and the tagged Rule on
		/// OK.
		/// </summary>
		private void DoEditRule()
		{
			if (m_RulesList.SelectedItems.Count < 1)
				return;

			ListViewItem item = m_RulesList.SelectedItems[0];
			using (AddRuleDlg editRuleDlg = new AddRuleDlg(item.Tag as Rule, m_search_only))
			{
				editRuleDlg.Text = Properties.Resources.STR_EDIT_RULE;
				if (editRuleDlg.ShowDialog() == DialogResult.OK)
				{
					Rule rule = editRuleDlg.NewRule;
					item.Text = "'" + rule.Target + "'";
					item.SubItems[1].Text = "'" + rule.Value + "'";
					item.Tag = rule;
				}
			}
		}

		private void Rules_Edit_Click(object sender, EventArgs e)
		{
			DoEditRule();
		}

		private void Rules_RulesList_ItemActivate(object sender, EventArgs e)
		{
			DoEditRule();
		}

		private void Rules_Delete_Click(object sender, EventArgs e)
		{
			if (m_RulesList.SelectedItems.Count < 1)
				return;

			int count = m_RulesList.SelectedItems.Count;
			// Removes from the last selected index down so the remaining indexes stay valid.
			while (0 < count--)
				m_RulesList.SelectedItems[count].Remove();

			UpdateRulesActionButtons();
		}

		private void Rules_Save_Click(object sender, EventArgs ea)
		{
			try
			{
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.InitialDirectory = Constants.APP_DATA_PATH;
					dlg.FileName = DEF_RULES_FILE;

					dlg.RestoreDirectory = true;
					dlg.CheckFileExists = false;

					if(dlg.ShowDialog() == DialogResult.OK)
					{
						// Copies the list into the rules manager first, so the file matches what
						// the list shows.
						SaveRules();

						StreamWriter sw = new StreamWriter(dlg.FileNames[0]);
						try
						{
							foreach(Rule rule in m_rules_mgr.Rules)
								sw.Write(rule.ToString());
						}
						finally{ sw.Close();}
					}
				}
			}
			catch (Exception e)
			{
				Utils.ReportError(e);
			}
		}

		private void Rules_Load_Click(object sender, EventArgs ea)
		{
			try
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.InitialDirectory = Constants.APP_DATA_PATH;
					dlg.FileName = DEF_RULES_FILE;
										
					dlg.RestoreDirectory = true;
					dlg.Multiselect = false;
					dlg.CheckFileExists = true;

					if(dlg.ShowDialog() == DialogResult.OK)
					{
						// The manager's rules are cleared before the file is read, so a failed or
						// empty load leaves the manager without rules while the list still shows
						// the old ones.
						m_rules_mgr.Rules.Clear();
						StreamReader sr = new StreamReader(dlg.FileNames[0]);
						try
						{
							string strPattern = sr.ReadToEnd();

							m_rules_mgr.Rules = Rule.FromString(strPattern);
							if (m_rules_mgr.Rules.Count < 1)
							{
								Utils.ShowWarning(this, Properties.Resources.STR_RULESLIST_EMPTY);
								return;
							}

							this.m_RulesList.Items.Clear();

							foreach(Rule rule in m_rules_mgr.Rules)
							{
								ListViewItem item = m_RulesList.Items.Add(new ListViewItem(new string []
								{ "'" + rule.Target + "'", "'" + rule.Value + "'"}));
								item.Tag = rule;
							}
							// This sets NextEnabled from the sources, but UpdateRulesActionButtons
							// in the finally block runs afterwards and sets it from the rules
							// count.
							this.UpdateSourceList();
						}
						catch (Exception e)
						{
							Utils.ReportError(e, false);
						}
						finally
						{
							sr.Close();
							UpdateRulesActionButtons();
						}
					}
				}
			}
			catch (Exception e)
			{
				Utils.ReportError(e);
			}
		}

		private const string DEF_RULES_FILE = "RulesList.dat";

		private void Rules_RulesList_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateRulesActionButtons();
		}

		/// <summary>
		/// Edit and delete need a selection; save and Next need at least one rule.
		/// </summary>
		private void UpdateRulesActionButtons()
		{
			bool enable_edit = 0 < m_RulesList.SelectedItems.Count;
			m_EditRule.Enabled = enable_edit;
			m_DeleteRule.Enabled = enable_edit;

			bool enable_next = 0 < m_RulesList.Items.Count;
			m_Save.Enabled = enable_next;
			this.NextEnabled = enable_next;
		}

		/// <summary>
		/// Values must match the order in which InitializeComponent adds the tab pages.
		/// </summary>
		enum TabIdx
		{
			info = 0,
			mode = 1,
			sources = 2,
			rules = 3,
			finish = 4,
			count = 5
		}

		private void SandRWizard_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_active_tab = tabControl.SelectedIndex;
			switch (m_active_tab)
			{
			case (int)TabIdx.mode:
				UpdateModeState();
				break;
			// Open workbooks are re-offered each time this tab is shown, so books opened or closed
			// meanwhile show up in the drop-downs.
			case (int)TabIdx.sources:
				// it can be new books, especially if small blank book has been closed

				foreach ( Excel.Workbook book in m_engine.ExcelApp.Workbooks )
					DoWorkbookOpen(book);

				this.NextEnabled = 0 < m_SourcesList.Items.Count;
				break;
			case (int)TabIdx.rules:
				UpdateRulesActionButtons();
				// For example, a 400-pixel list with a 17-pixel scroll bar gives 381; search-only
				// mode gives the find column all 381, otherwise each column gets 190.
				int width = m_RulesList.Width - SystemInformation.VerticalScrollBarWidth - 2;
				if (m_search_only)
				{
					if (1 < m_RulesList.Columns.Count)
					{
						m_RulesList.Columns.RemoveAt(1);
						m_RulesList.Columns[0].Width = width;
					}
				}
				else
				{
					if (m_RulesList.Columns.Count < 2)
					{
						m_RulesList.Columns.Add(Properties.Resources.STR_RULES_REPLACE_WITH);
						m_RulesList.Columns[0].Width = width / 2;
						m_RulesList.Columns[1].Width = width / 2;
					}
				}
				break;
			case (int)TabIdx.finish:
				break;
			}
		}

		/// <summary>
		/// On OK, rebuilds the caller's sources from the groups, makes backups when asked, commits
		/// the rules and saves the window position. The list is cleared whatever the result, and
		/// subscribers are always notified.
		/// </summary>
		private void SandRWizard_FormClosing(object sender, FormClosingEventArgs ea)
		{
            Utils.SetCulture4Excel();
			try
			{
				if (this.WizardResult == WizardResultEnum.Ok)
				{
					m_sources.Clear();
				
					m_sources.Capacity = this.m_SourcesList.Items.Count;
					foreach (ListViewGroup group in m_SourcesList.Groups)
					{
						Excel.Workbook book = (group.Tag as SrcToProcess).Book;
						if (book == null)
							continue;

						// MakeBackup already implies not SearchOnly, so this depends only on the
						// backup box in replace mode.
						if (MakeBackup && !SearchOnly)
						{
							try
							{
								string book_name = book.FullName;

								string mapped_file;
								if (Connect.RenamedBooks.Names.TryGetValue(book_name, out mapped_file))
									book_name = mapped_file;

								string folder = Path.GetDirectoryName(book_name);
								// For example, C:\x\Book.xlsx becomes C:\x\Book, then the backup
								// auxiliary suffix, then .xlsx; a renamed copy is named after its
								// original path.
								book_name = string.Format(
									"{0}{1}{2}{3}",
									(0 < folder.Length) ? Utils.TrimPath(folder) + "\\" : "",
									Path.GetFileNameWithoutExtension(book_name),
									Utils.GetAuxFileName(Utils.AuxFileNameType.backup),
									Path.GetExtension(book_name));

								book.SaveCopyAs(book_name);
							}
							catch (Exception ex)
							{
								Utils.TraceError(ex);

								if (MessageBox.Show(this,
									string.Format(Properties.Resources.STR_ERROR_OCCURS, ex.Message),
									Properties.Resources.STR_APPNAME,
									MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
									DialogResult.No)
								{
									// Answering No ends the group loop early; rules and position
									// are still saved below, but WizClosing then receives false.
									this.WizardResult = WizardResultEnum.Cancel;
									break;
								}
							}
						}

						SrcToProcess src = (group.Tag as SrcToProcess);
						src.EntireBook = false;
						src.Ranges.Clear();

						foreach (ListViewItem item in group.Items)
						{
							SrcToProcess.RangeOnSheet ros = item.Tag as SrcToProcess.RangeOnSheet;
							// A row without a RangeOnSheet is the entire-book row: a new
							// SrcToProcess covering each worksheet's UsedRange replaces the
							// group's one, and the rest of the group's rows are skipped.
							if (ros == null)
							{
								src = new SrcToProcess( m_search_only, book, true);
								foreach (Excel.Worksheet sheet in book.Worksheets)
								{
									src.AddRangeOnSheet(sheet, sheet.UsedRange);
								}
								break;
							}
							else
							{
								try
								{
									src.AddRangeOnSheet(ros.Sheet, ros.Range);
								}
								catch (Exception e)
								{
									Utils.ReportError(e);
								}
							}
						}

						m_sources.Add(src);
					}

					SaveRules();

					Utils.FormPosition.Save(REGKEY, this);
				}

				m_SourcesList.Items.Clear();
				m_SourcesList.Groups.Clear();
			}
			catch (Exception e)
			{
				Utils.ReportError(e);
			}
			finally
			{
                Utils.SetCulture2Original();
				m_wiz_closing(this.WizardResult == WizardResultEnum.Ok);
				// Forces a full collection once the wizard's Excel references are dropped.
				GC.Collect();
				GC.GetTotalMemory(true);
			}
		}

		/// <summary>
		/// Replaces the manager's rules with the committed form of each Rule tagged on the list
		/// rows, in list order.
		/// </summary>
		private void SaveRules()
		{
			m_rules_mgr.Rules.Clear();
			m_rules_mgr.Rules.Capacity = this.m_RulesList.Items.Count;
			foreach (ListViewItem item in m_RulesList.Items)
			{
				Rule rule = (item.Tag as Rule);
				m_rules_mgr.Rules.Add(rule.Commit());
			}
		}

		public override void OnRegistrationClick(Button btn_register)
		{
			// A registered copy shows About; otherwise registration starts, and the button is
			// refreshed either way.
			if (Registered())
				Connect.DoAbout();
			else
				Connect.DoRegister();

			UpdateRegistrationButton();
		}

		public override void OnRegistrationMenuClick(Button btn_register)
		{
			if (btn_register.ContextMenuStrip == null )
				btn_register.ContextMenuStrip = m_RegisterMenu;

			Point pos = btn_register.Location;
			// The menu is shown at the button's location, moved down by half its height.
			pos.Offset(0, btn_register.Height / 2);
			m_RegisterMenu.Show(btn_register, pos);
		}

		/// <summary>
		/// Items are matched by caption against the resource strings, so the captions must stay
		/// distinct; the language entry has no branch here because its sub-items are handled by
		/// SandRWizard_LanguageDropDownClicked.
		/// </summary>
		private void RegisterMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs ea)
		{
			if (ea.ClickedItem.Text == Properties.Resources.STR_BTN_HELP)
				Connect.DoHelp(HelpTopicIdx.register, this);
			else if (ea.ClickedItem.Text == Properties.Resources.STR_BTN_ABOUT)
				Connect.DoAbout();
			else if (ea.ClickedItem.Text == Properties.Resources.STR_BTN_LICENSE)
				Connect.DoLicense();
			else if (ea.ClickedItem.Text == Properties.Resources.STR_BTN_HOMEPAGE)
				Connect.DoHomepage();
			else if (ea.ClickedItem.Text == Properties.Resources.STR_BTN_SETTINGS)
				Connect.DoSettings();
		}
	}
}
