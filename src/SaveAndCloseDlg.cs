/*
 * A dialog that, on OK, closes every workbook the program opened and then every renamed book,
 * using the caller's workbook collection without owning it. The radio buttons choose whether each
 * renamed pair is passed on as stored, or with the renamed-file suffix put before the value's
 * extension. The search-only flag goes unchanged to every close call, and both Connect lists are
 * emptied afterwards.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
    public partial class SaveAndCloseDlg : Form
    {
        private Excel.Workbooks m_workbooks;
        private bool m_search_only;

        public SaveAndCloseDlg(Excel.Workbooks workbooks, bool search_only)
        {
            InitializeComponent();

            m_workbooks = workbooks;
            m_search_only = search_only;
        }

        private void SaveAndCloseDlg_Load(object sender, EventArgs e)
        {

        }

        private void OK_Click(object sender, EventArgs e)
        {
            // The finally block restores the original culture and closes the form even if a close
            // throws.
            Utils.SetCulture4Excel();
            try
            {
                // Built once, so every close below looks books up in the same name map.
                Dictionary<string, Excel._Workbook> wb = ExcelHelper.GetBooksDictionary(m_workbooks);
                foreach (string name in Connect.ProgramOpenBooks.Names)
                    ExcelHelper.CloseBook(wb, name, m_search_only);
                // Reached only if no close threw; after an exception the names stay listed.
                Connect.ProgramOpenBooks.Names.Clear();
                if (m_UpdateOriginalRadio.Checked)
                {
                    foreach (KeyValuePair<string, string> p in Connect.RenamedBooks.Names)
                        ExcelHelper.CloseDeleteTmpBook(wb, p, m_search_only);
                }
                else
                    foreach (KeyValuePair<string, string> p in Connect.RenamedBooks.Names)
                    {
                        // For example, "Data.xlsx" gives ".xlsx", so the value becomes "Data",
                        // then the suffix, then ".xlsx"; with no extension the suffix is simply
                        // appended.
                        string ext = Path.GetExtension(p.Value);
                        KeyValuePair<string, string> p1 = new KeyValuePair<string, string>(p.Key, p.Value.Substring(0, p.Value.Length - ext.Length) + Utils.GetAuxFileName(Utils.AuxFileNameType.renamed) + ext);
                        ExcelHelper.CloseDeleteTmpBook(wb, p1, m_search_only);
                    }
                Connect.RenamedBooks.Names.Clear();
            }
            finally
            {
                Utils.SetCulture2Original();
                Close();
            }
        }

        private void SaveAndCloseDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_workbooks = null;  // not to release m_workbooks (we did not own it)
        }

        private void Help_Click(object sender, EventArgs e)
        {
            Connect.DoHelp(HelpTopicIdx.wizard_2, this);
        }
    }
}

#pragma warning restore 1591
