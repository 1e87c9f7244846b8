/*
 * Lets the user choose a sheet and range in the workbook held by a list-view group's tag, and
 * reports the choice through PickRangeClosing. Show records the group, gives its book to the
 * picker control, shows the form, then disables and hides the owner. Closing restores the owner
 * and raises the event with the book, sheet, range and whether OK was pressed. It then saves the
 * window position under REGKEY and restores the culture set in the constructor.
 */
using System;
using System.Windows.Forms;
using PelriRia.Controls;

namespace RenreVex
{
    public partial class PickRangeDlg : Form
    {
        private const string SUBKEY = "PickRangeDlg";
        public const string REGKEY = "Software\\PelriRia Ltd\\SandR4Excel\\PickRangeDlg";

        private ListViewGroup m_book_group;

        #region Constructor / Show / Load 

        public PickRangeDlg()
        {
            InitializeComponent();
            Utils.SetCulture4Excel();
        }

        internal delegate void PickRangeClosingHandler(ListViewGroup book_group, 
            RangeInfo range_info, bool ok_pressed);
        internal event PickRangeClosingHandler PickRangeClosing;

        public PickRangeCtrl PickRange
        {
            get { return m_PickRangeCtrl; }
        }

        public ListViewGroup BookGroup
        {
            get { return m_book_group;}
        }

        new
        public void Show(IWin32Window owner, ListViewGroup book_group)
        {
            m_book_group = book_group;
            // The group's Tag must be a SrcToProcess, or the cast throws before the form is shown.
            m_PickRangeCtrl.Book = ((SrcToProcess)book_group.Tag).Book;
            base.Show(owner);

            // オーナーウィンドウを無効にしておかないとアクティブになって隠れてしまう
            Owner.Enabled = false;
            Owner.Visible = false; // 無効にすると最初に一度だけオーナーが最前面にきてしまう（無効にしなくてもそうなるが）
        }

        private void PickRangeDlg_Load(object sender, EventArgs e)
        {
            // フォームのサイズや位置を復帰する
            if (!Utils.FormPosition.Load(REGKEY, this))
            {
                CenterToParent();
            }
        }

        #endregion

        private void PickRangeDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            Owner.Visible = true;
            Owner.Enabled = true;
            if (m_PickRangeCtrl.Book != null)
            {
                // A subscriber is required here, since the event is raised with no null check
                // whenever a book is set.
                PickRangeClosing(m_book_group, 
                    new RangeInfo(m_PickRangeCtrl.Book, m_PickRangeCtrl.Sheet, m_PickRangeCtrl.Range), 
                    DialogResult == DialogResult.OK );
            }

            // フォームのサイズや位置を保存する
            Utils.FormPosition.Save(REGKEY, this);
            Utils.SetCulture2Original();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
