/*
 * Shows progress while a WorkDlg searches or replaces, and turns closing either window into a
 * cancel. Show sets the bar style for the process type and takes the parent's SyncEvents before
 * the form loads, so Load can center it on the parent. Shown hooks the parent's events, and
 * FormClosing unhooks them. UpdateProgress can be called from another thread: it reposts itself to
 * the UI thread with BeginInvoke, and once the form is closed it sets StopEvent instead of
 * touching controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenreVex
{
    public partial class PleaseWaitDlg : Form
    {
        private Point m_owner_loc;
        private Size m_owner_size;
        private SyncEvents m_events;
        private WorkDlg m_parent;
        private ProcessType m_type;
        /// <summary>
        /// Starts true and is cleared only in Load, so updates arriving before the form has loaded
        /// also set the stop event.
        /// </summary>
        private bool m_closed = true;

        public PleaseWaitDlg()
        {
            InitializeComponent();
        }

        public enum ProcessType
        {
            search,
            replace,
        }

        private void PleaseWaitDlg_Load(object sender, EventArgs e)
        {
            MoveToCenterOf(m_parent);
            m_closed = false;
        }

        public void Show(WorkDlg dlg, ProcessType type)
        {
            m_type = type;

            switch (m_type)
            {
                case ProcessType.search:
                    m_ProgressBar.Style = ProgressBarStyle.Marquee;
                    break;
                case ProcessType.replace:
                    m_ProgressBar.Style = ProgressBarStyle.Continuous;
                    break;
            }

            m_owner_loc = dlg.Location;
            m_owner_size = dlg.Size;
            m_events = dlg.SyncEvents;
            m_parent = dlg;
            // Set before the window is shown: set on a shown form, Mono recreates its handle later.
            ShowInTaskbar = true;
            base.Show();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DoCancel();
        }

        private delegate void UpdateProgressCallback(int min, int max, int position,
            SandRResItemType type);

        public void UpdateProgress(int min, int max, int position, SandRResItemType type)
        {
            if (m_closed)
            {
                m_events.StopEvent.Set();
                return;
            }


            if (InvokeRequired)
            {
                UpdateProgressCallback update_cb = new UpdateProgressCallback(UpdateProgress);
                // The queued call runs later on the UI thread and checks m_closed again, so a
                // close in between still stops the work.
                BeginInvoke(update_cb, new object[] { min, max, position, type });
                return;
            }

            // Other item types leave the display unchanged.
            switch (type)
            {
                case SandRResItemType.found:
                    m_ProgressLabel.Text = String.Format(Properties.Resources.STR_PLEASEWAIT_SEARCH_FMT, max);
                    break;
                case SandRResItemType.replaced:
                    // Minimum and Maximum are set before Value, which must fall between them; with
                    // min 0, max 10 and position 4 the bar is 40% full.
                    m_ProgressBar.Step = 1;
                    m_ProgressBar.Minimum = min;
                    m_ProgressBar.Maximum = max;
                    m_ProgressBar.Value = position;
                    m_ProgressLabel.Text = String.Format(Properties.Resources.STR_PLEASEWAIT_REPLACE_FMT, position);
                    break;
            }
        }

        private void PleaseWaitDlg_Shown(object sender, EventArgs e)
        {
            m_parent.Activated += new EventHandler(Parent_Activated);
            m_parent.FormClosing += new FormClosingEventHandler(Parent_FormClosing);
        }

        private void PleaseWaitDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_events.StopEvent.Set();
            m_closed = true;
            // A new delegate instance still removes the earlier one, because delegates compare
            // equal by target and method.
            m_parent.Activated -= new EventHandler(Parent_Activated);
            m_parent.FormClosing -= new FormClosingEventHandler(Parent_FormClosing);
        }

        private void PleaseWaitDlg_Activated(object sender, EventArgs e)
        {

        }

        private void Parent_Activated(object sender, EventArgs e)
        {

        }

        private void Parent_FormClosing(object sender, FormClosingEventArgs e)
        {
            DoCancel();
        }

        private void MoveToCenterOf(Form form)
        {
            Point pt = form.Location;
            Size sz = form.Size;
            // For an 800x600 parent and a 300x100 dialog the offset is (250, 250), which centers
            // the dialog.
            pt.Offset((sz.Width - Size.Width) / 2, (sz.Height - Size.Height) / 2);
            Location = pt;
        }

        private void DoCancel()
        {
            // The flag is set before Close, whose FormClosing handler also sets StopEvent.
            m_parent.IsCanceled = true;
            Close();
        }
    }
}
