/*
 * Lets the user pick an Excel range from one workbook, showing the book, its worksheets and the
 * chosen range's address. The caller sets Book before the control loads. On Load the control lists
 * the worksheets, hooks each sheet's selection and activation events, and shows the current Excel
 * selection. After that, a new selection in Excel updates m_range and the address text, and
 * activating a sheet in Excel moves the sheet combo to match. Choosing a sheet in the combo
 * activates it in Excel, and the whole-sheet box replaces the range with all of that sheet's
 * cells; Dispose unhooks the sheet events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace PelriRia.Controls
{
    public partial class PickRangeCtrl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Must be set through Book before Load, because BindWorkbook, CheckSelection and the event
        /// handlers all read it.
        /// </summary>
        private Excel.Workbook m_book;
        /// <summary>
        /// The chosen range: Excel's current selection, the selected sheet's Cells when the
        /// whole-sheet box is checked, or null when the selection is not a range.
        /// </summary>
        private Excel.Range    m_range;
        
        /// <summary>
        /// Wraps a worksheet so the combo shows its name through ToString, and exposes the same
        /// object through its event interface so handlers can be attached to it.
        /// </summary>
        internal struct SheetHolder
        {
            private Excel.Worksheet m_sheet;

            public Excel.Worksheet Sheet { get { return m_sheet; } }
            public Excel.DocEvents_Event SheetEvents { get { return m_sheet; } }

            public SheetHolder(Excel.Worksheet sheet)
            {
                m_sheet = sheet;
            }

            public override string ToString()
            {
                return m_sheet.Name;
            }
        }

        /// <summary>
        /// Kept in the same order as the sheet combo's items, so the combo's SelectedIndex indexes
        /// straight into this list.
        /// </summary>
        private List<SheetHolder> m_sheets = new List<SheetHolder>();

        #region Controls
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox m_RangeGroup;
        private System.Windows.Forms.Label m_SheetLabel;
        private System.Windows.Forms.Label m_BookLabel;
        private System.Windows.Forms.Label m_RangeLabel;
        private System.Windows.Forms.ComboBox m_SheetsCombo;
        private System.Windows.Forms.ComboBox m_BooksCombo;
        private System.Windows.Forms.TextBox m_RangeText;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox m_EntireSheetCheck; 
        #endregion


		public PickRangeCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        public Excel.Application ExcelApp { get { return m_book.Application; } }
        public Excel.Workbook Book
        {
            get { return m_book; }
            set { m_book = value; }
        }
        /// <summary>
        /// The sheet combo's items are all SheetHolders, so the selected item is cast back to read
        /// its worksheet.
        /// </summary>
        public Excel.Worksheet Sheet 
        { 
            get {
                return ((SheetHolder)m_SheetsCombo.SelectedItem).Sheet;
            } 
        }
        public Excel.Range Range { get { return m_range; } }
        public string RangeText { get { return m_RangeText.Text; } }
        public string Title 
        { 
            get { return m_RangeGroup.Text; } 
            set { m_RangeGroup.Text = value; }
        }

        private void CheckSelection()
        {
            // Selection can be something other than a range, such as a selected shape; in that
            // case the range and its text are cleared.
            if ((m_book.Application.Selection as Excel.Range) != null)
            {
                Sheet_SelectionChange((m_book.Application.Selection as Excel.Range));
            }
            else
            {
                m_range = null;
                m_RangeText.Text = string.Empty;
            }
        }

        private void PickRangeCtrl_Load(object sender, System.EventArgs e)
        {
            // In the designer there is no workbook to read.
            if (!DesignMode)
            {
                BindWorkbook();
            }
        }

        /// <summary>
        /// Lists the book and its worksheets (m_sheets and the sheet combo in the same order),
        /// selects the active sheet, follows each sheet's selection and activation, and shows the
        /// current selection.
        /// </summary>
        private void BindWorkbook()
        {
            m_BooksCombo.Items.Clear();
            m_BooksCombo.Items.Add(m_book.Name);
            m_BooksCombo.SelectedIndex = 0;

            // Stays null when the active sheet is not a worksheet, which leaves the first sheet
            // selected.
            Excel.Worksheet active = m_book.ActiveSheet as Excel.Worksheet;
            int active_idx = 0;
            m_sheets.Clear();
            m_SheetsCombo.Items.Clear();
            foreach (Excel.Worksheet sheet in m_book.Worksheets)
            {
                // Sheets are matched by name. Example: with sheets A, B and C and B active,
                // active_idx becomes 1 when B is reached, because m_sheets holds one entry at that
                // point.
                if (active != null && sheet.Name == active.Name)
                    active_idx = m_sheets.Count;
                SheetHolder holder = new SheetHolder(sheet);
                m_sheets.Add(holder);
                m_SheetsCombo.Items.Add(holder);
            }
            // Setting the index raises SelectedIndexChanged, which activates that sheet; the Excel
            // handlers below are attached only after this.
            if (0 < m_sheets.Count)
                m_SheetsCombo.SelectedIndex = active_idx;

            foreach (SheetHolder holder in m_sheets)
            {
                holder.SheetEvents.SelectionChange +=
                    new Excel.DocEvents_SelectionChangeEventHandler(Sheet_SelectionChange);
                holder.SheetEvents.Activate += new Excel.DocEvents_ActivateEventHandler(Sheet_Activate);
            }

            // Shows whatever is selected in Excel when the control opens.
            CheckSelection();
        }

        /// <summary>
        /// Returns true when (tx, ty) lies in the rectangle from (x, y) to (x+w, y+h), edges
        /// included. Example: with x=0, y=0, w=10, h=5, the point (10, 5) is inside and (11, 5) is
        /// not.
        /// </summary>
        private static bool PointInRect(int x, int y, int w, int h, int tx, int ty)
        {
            if (((tx < x) || (ty < y)) || (((x+w) < tx) || ((y+h) < ty)))
                return false;
            return true;
        }


        /// <summary>
        /// Shared handler for every sheet's SelectionChange and also called directly by
        /// CheckSelection; failures are reported instead of being thrown back into the event
        /// source.
        /// </summary>
        private void Sheet_SelectionChange(Excel.Range range)
        {
            try
            {
                Excel.Application app = m_book.Application;
                m_range = range;
                m_RangeText.Text = RenreVex.ExcelHelper.GetAddress(app, range);
            }
            catch (Exception err)
            {
                RenreVex.Utils.ReportError(err);
            }
        }

        private void Sheet_Activate()
        {
            try
            {
                // Combo items show sheet names, so the newly active sheet is found by comparing
                // names.
                string name = (m_book.ActiveSheet as Excel.Worksheet).Name;
                foreach (Object item in m_SheetsCombo.Items)
                    if (item.ToString() == name)
                    {
                        m_SheetsCombo.SelectedItem = item;
                        break;
                    }

                // With the whole-sheet box checked the range becomes the newly active sheet's cells.
                EntireSheetCheck_CheckedChanged(m_EntireSheetCheck, EventArgs.Empty);
            }
            catch (Exception err)
            {
                RenreVex.Utils.ReportError(err);
            }
        }

        /// <summary>
        /// Activating the chosen sheet raises its Activate event, and Sheet_Activate handles it to
        /// keep the combo and the whole-sheet range in step.
        /// </summary>
        private void SheetsCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                ((Excel._Worksheet)((SheetHolder)m_SheetsCombo.SelectedItem).Sheet).Activate();
            }
            catch (Exception err)
            {
                RenreVex.Utils.ReportError(err);
            }
        }

        private void EntireSheetCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (m_EntireSheetCheck.Checked)
            {
                m_RangeText.Text = RenreVex.Properties.Resources.STR_ENTIRE_SHEET;
                // m_sheets parallels the combo, so this is the selected sheet, and its Cells
                // covers every cell on it.
                m_range = (m_sheets[m_SheetsCombo.SelectedIndex].Sheet).Cells;
            }
            else
            {
                // Unchecking restores the range from Excel's current selection.
                CheckSelection(); 
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // The sheets outlive the control: a closed picker must not follow them any more.
                foreach (SheetHolder holder in m_sheets)
                {
                    // Removing a newly created delegate works because delegates compare equal when
                    // they name the same method on the same target.
                    holder.SheetEvents.SelectionChange -=
                        new Excel.DocEvents_SelectionChangeEventHandler(Sheet_SelectionChange);
                    holder.SheetEvents.Activate -= new Excel.DocEvents_ActivateEventHandler(Sheet_Activate);
                }
                m_sheets.Clear();
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickRangeCtrl));
			this.m_RangeGroup = new System.Windows.Forms.GroupBox();
			this.m_EntireSheetCheck = new System.Windows.Forms.CheckBox();
			this.m_RangeText = new System.Windows.Forms.TextBox();
			this.m_RangeLabel = new System.Windows.Forms.Label();
			this.m_SheetsCombo = new System.Windows.Forms.ComboBox();
			this.m_BooksCombo = new System.Windows.Forms.ComboBox();
			this.m_SheetLabel = new System.Windows.Forms.Label();
			this.m_BookLabel = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_RangeGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_RangeGroup
			// 
			resources.ApplyResources(this.m_RangeGroup, "m_RangeGroup");
			this.m_RangeGroup.Controls.Add(this.m_EntireSheetCheck);
			this.m_RangeGroup.Controls.Add(this.m_RangeText);
			this.m_RangeGroup.Controls.Add(this.m_RangeLabel);
			this.m_RangeGroup.Controls.Add(this.m_SheetsCombo);
			this.m_RangeGroup.Controls.Add(this.m_BooksCombo);
			this.m_RangeGroup.Controls.Add(this.m_SheetLabel);
			this.m_RangeGroup.Controls.Add(this.m_BookLabel);
			this.m_RangeGroup.Name = "m_RangeGroup";
			this.m_RangeGroup.TabStop = false;
			// 
			// m_EntireSheetCheck
			// 
			resources.ApplyResources(this.m_EntireSheetCheck, "m_EntireSheetCheck");
			this.m_EntireSheetCheck.Name = "m_EntireSheetCheck";
			this.m_EntireSheetCheck.UseVisualStyleBackColor = true;
			this.m_EntireSheetCheck.CheckedChanged += new System.EventHandler(this.EntireSheetCheck_CheckedChanged);
			// 
			// m_RangeText
			// 
			resources.ApplyResources(this.m_RangeText, "m_RangeText");
			this.m_RangeText.Name = "m_RangeText";
			this.m_RangeText.ReadOnly = true;
			// 
			// m_RangeLabel
			// 
			resources.ApplyResources(this.m_RangeLabel, "m_RangeLabel");
			this.m_RangeLabel.Name = "m_RangeLabel";
			// 
			// m_SheetsCombo
			// 
			this.m_SheetsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_SheetsCombo.FormattingEnabled = true;
			resources.ApplyResources(this.m_SheetsCombo, "m_SheetsCombo");
			this.m_SheetsCombo.Name = "m_SheetsCombo";
			this.m_SheetsCombo.SelectedIndexChanged += new System.EventHandler(this.SheetsCombo_SelectedIndexChanged);
			// 
			// m_BooksCombo
			// 
			resources.ApplyResources(this.m_BooksCombo, "m_BooksCombo");
			this.m_BooksCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_BooksCombo.FormattingEnabled = true;
			this.m_BooksCombo.Name = "m_BooksCombo";
			// 
			// m_SheetLabel
			// 
			resources.ApplyResources(this.m_SheetLabel, "m_SheetLabel");
			this.m_SheetLabel.Name = "m_SheetLabel";
			// 
			// m_BookLabel
			// 
			resources.ApplyResources(this.m_BookLabel, "m_BookLabel");
			this.m_BookLabel.Name = "m_BookLabel";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// PickRangeCtrl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_RangeGroup);
			this.Name = "PickRangeCtrl";
			this.Load += new System.EventHandler(this.PickRangeCtrl_Load);
			this.m_RangeGroup.ResumeLayout(false);
			this.m_RangeGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
        
    }
}
