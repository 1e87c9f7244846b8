/*
 * Shows the results of a search over Excel sources in a list and replaces the checked results.
 * When the form is shown, StartSearch resets the engine's sync events and starts an
 * UpdateSearchResults thread that turns found items into list rows through a ResultsListCache. It
 * runs the searcher itself on the UI thread. EndSearch then joins that thread, finishes the list
 * and, unless preview or search-only is set, replaces at once. Row icons stand in for checkboxes,
 * and m_checked_count tracks the checked rows. A close attempted while CompletedEvent is unset is
 * refused and recorded as DialogResult.Cancel, which EndSearch and Replace_Click check afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using PelriRia.Licensing;

namespace RenreVex
{
	public class WorkDlg : System.Windows.Forms.Form, IFlushResults
	{
		private const string
			SUBKEY = "WorkDlg";

		/// <summary>
		/// Registry key under which the dialog position is saved and loaded; it is also passed to
		/// the already-replaced warning.
		/// </summary>
		public const string
			REGKEY = @"Software\PelriRia Ltd\SandR4Excel\" + SUBKEY;
		
		public const string
				REGVAL_ALREADY_REPLACED = "ReplaceWarning";

		/// <summary>
		/// Indices into the four-image strip built in the constructor; a row's ImageIndex doubles
		/// as its check state, and DoReplace selects rows by IMGIDX_CHECKED.
		/// </summary>
		private const int
				IMGIDX_EMPTY = 0,
				IMGIDX_CHECKED = 1,
				IMGIDX_REPLACED = 2,
				IMGIDX_FAILED = 3;

		/// <summary>
		/// Source of the found items, the Excel application and the SyncEvents that coordinate the
		/// search, the updater thread and DoReplace.
		/// </summary>
		private SandREngine
			m_engine;
		
		private List<SrcToProcess>
			m_sources;
		
		private RulesManager
			m_rules_mgr;

		/// <summary>
		/// JoinAllThreads joins each of these while it is alive, then clears both.
		/// </summary>
		private Thread
			m_updater_thread,
			m_worker_thread;

		/// <summary>
		/// search_only hides replacing altogether; without preview_changes, EndSearch replaces
		/// right after the search.
		/// </summary>
		readonly private bool
			m_search_only,
			m_preview_changes;

		/// <summary>
		/// Built with this dialog as its IFlushResults target; it takes rows from AddFoundItem and
		/// is emptied by EndUpdateResultsList.
		/// </summary>
		private ResultsListCache
			m_results_cache;

		internal delegate void WorkClosingHandler(bool ok_clicked);
		/// <summary>
		/// Raised from FormClosing with true when the dialog ends with DialogResult.OK.
		/// </summary>
		internal event WorkClosingHandler WorkClosing;
	    
		/// <summary>
		/// When search_only is set, the check and replace buttons are hidden and no icon list is
		/// attached. Otherwise a 64x16 strip is built whose four 16x16 images match the IMGIDX
		/// constants.
		/// </summary>
		public WorkDlg(SandREngine engine, List<SrcToProcess> sources, RulesManager rules_mgr, bool search_only, bool preview_changes)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Overrides the designer's true; check state is shown by the row icons, which the
			// mouse handlers toggle.
			m_ResultsList.CheckBoxes = false;
			m_engine = engine;
			m_sources = sources;
			m_rules_mgr = rules_mgr;

			m_search_only = search_only;
			m_preview_changes = preview_changes;

			if(search_only)
			{
				m_CheckAll.Hide();
				m_UncheckAll.Hide();
				m_Replace.Hide();
			}
			else
			{
				ImageList state_images = new ImageList();
				state_images.ColorDepth = ColorDepth.Depth32Bit;
				state_images.TransparentColor = Color.White;
				state_images.ImageSize = new Size(16, 16);

				Bitmap state_img = global::RenreVex.Properties.Resources.BMP_STATES;

                if (Application.RenderWithVisualStyles)
				{
					// this way it will be rendered in proper style under WinXP
					// Lucky so, cos Aero contains complete set of visual styles
					state_img = new Bitmap(64, 16);
					Graphics g = Graphics.FromImage(state_img);
					VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedNormal);
					renderer.DrawBackground(g, new Rectangle(0, 1, 16, 16));
					
					renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedNormal);
					renderer.DrawBackground(g, new Rectangle(16, 1, 16, 16));

					System.Drawing.Imaging.ImageAttributes attrs = new System.Drawing.Imaging.ImageAttributes();
					g.DrawImage(global::RenreVex.Properties.Resources.BMP_STATES,
						new Rectangle(32, 1, 32, 16),
						32, 0, 32, 16,
						GraphicsUnit.Pixel,
						attrs);
					attrs.Dispose();
					g.Dispose();
				}

				// AddStrip cuts the 64-pixel strip into four 16-pixel images, giving indices 0 to
				// 3.
				state_images.Images.AddStrip(state_img);

				m_ResultsList.SmallImageList = state_images;
			}
			m_results_cache = new ResultsListCache(this);
			// Starts as None so that a later Cancel can only mean a close was attempted while work
			// was running.
			this.DialogResult = DialogResult.None;
		}

		/// <summary>
		/// Passes through the engine's event set, the same one the search, the updater thread and
		/// DoReplace signal and wait on.
		/// </summary>
		public SyncEvents SyncEvents
		{
			get
			{
				return m_engine.SyncEvents;
			}
		}
		
		internal bool IsCanceled
		{
			get
			{
				return m_progress_canceled;
			}
			set
			{
				m_progress_canceled = value;
			}
		}
		
		/// <summary>
		/// m_checked_count changes only in SetItemCheckState, and m_processed only in DoReplace.
		/// </summary>
		private int
			m_checked_count = 0,
			m_processed = 0;		// items DoReplace went through in this window, for the trial limit

		private bool
			m_was_replaced = false,
			m_progress_canceled = false;

		/// <summary>
		/// Runs on the updater thread before the row reaches the list: the row is marked checked
		/// unless the dialog is search-only, which already raises m_checked_count.
		/// </summary>
		private void AddFoundItem(ListViewItem item)
		{
			SetItemCheckState(item, !m_search_only);
			m_results_cache.AddItem(item);
		}

		delegate void FlushResultsCallback(ListViewItem[] uploading_items);

		private IAsyncResult
			m_flush_async_res;

		/// <summary>
		/// Off the UI thread, it re-posts itself through BeginInvoke and keeps only the latest
		/// IAsyncResult, which EndUpdateResultsList waits on. On the UI thread, it appends the
		/// batch and shows the new total in the status strip.
		/// </summary>
		public void FlushResults(ListViewItem[] uploading_items)
		{
			if (m_ResultsList.InvokeRequired)
			{
				// No wait for the previous flush: the updater calls this holding the found items'
				// lock, which the search on the UI thread waits for. Each flush has its own array.
				FlushResultsCallback d = new FlushResultsCallback(FlushResults);
				m_flush_async_res = BeginInvoke(d, new Object[] { uploading_items });
			}
			else
			{
				m_ResultsList.Items.AddRange(uploading_items);
				m_SearchStatus.Items[0].Text = String.Format(RenreVex.Properties.Resources.STR_FMT_OBJECTS_FOUND, m_ResultsList.Items.Count);
			}
		}

        /// <summary>
        /// Completes updating results list widget
        /// </summary>
		/// <returns>true if dialog has been closed and current thread has to exit immediately</returns>
		private bool EndUpdateResultsList()
		{
			// A close was attempted during the search: only the last posted flush is ended, and
			// the caller must return without touching the list.
			if (this.DialogResult == DialogResult.Cancel)
			{
				if (m_flush_async_res != null)
					EndInvoke(m_flush_async_res);
				return true;
			}
			// Flushes the updater posted may still be queued; they are listed first, in order.
			while (m_flush_async_res != null && !m_flush_async_res.IsCompleted)
				Application.DoEvents();
			// Runs only after every posted batch has been added, so the cache's remaining rows
			// land last and keep the found order.
			m_results_cache.Flush();
			if (m_ResultsList.Items.Count > 0)
			{
				m_ResultsList.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
				m_ResultsList.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent);
				// Walks down from the last column to index 2; with 5 columns, i takes 4, 3 and 2,
				// each sized to its header.
				for (int i = m_ResultsList.Columns.Count; 2 < i--; )
					m_ResultsList.AutoResizeColumn(i, ColumnHeaderAutoResizeStyle.HeaderSize);
				if (m_search_only)
				{
					// Index 3 holds the replacement text, the fourth field the updater builds, so
					// the header and every row's sub-item go together.
					m_ResultsList.Columns.RemoveAt(3);		// removing Replacement column in search only mode, since it's not in use
					foreach (ListViewItem item in m_ResultsList.Items)
						item.SubItems.RemoveAt(3);		// Mono's list view draws column i from SubItems[i]
				}
			}
			m_engine.FoundItems.Clear();			// to free memory used by Excel ranges
			return false;
		}

		/// <summary>
		/// Locks the controls while a search or replacement runs; EndSearch and the finally block
		/// of DoReplace enable them again.
		/// </summary>
		private void DisableBeforeStart()
		{
			m_CheckAll.Enabled = m_UncheckAll.Enabled = m_Replace.Enabled =
			m_ResultsList.Enabled = m_Close.Enabled = false;
		}

		private delegate void EndUpdateCallback();

		/// <summary>
		/// Replaces any rows still checked before closing, unless the dialog is search-only, so
		/// Close also applies pending replacements.
		/// </summary>
		private void OK_Click(object sender, EventArgs ea)
		{
			Utils.SetCulture4Excel();
			try
			{
				if (!m_search_only)
					DoReplace();
				// SaveAndCloseDlg is offered only when a replacement run counted some rows and
				// Connect lists renamed books.
				if (Connect.RenamedBooks.Names.Count > 0 && m_was_replaced && !m_search_only)
					using (SaveAndCloseDlg dlg = new SaveAndCloseDlg(m_engine.ExcelApp.Workbooks, m_search_only))
						dlg.ShowDialog();
				this.DialogResult = DialogResult.OK;
				Utils.FormPosition.Save(REGKEY, this);
			}
			finally
			{
				Utils.SetCulture2Original();
			}
			Close();
		}

		private void WorkDlg_FormClosing(object sender, FormClosingEventArgs ea)
		{
			Trace.WriteLine("WorkDlg.WorkDlg_FormClosing");

			JoinAllThreads(true);			// worker thread has to complete all the current operation before
											// call to FreeAll; finalization of replace is interrupted
			
			if (!m_engine.SyncEvents.CompletedEvent.WaitOne(0, false))	// this checking as well as the worker thread itself are redundant
			{															// because we never call JoinAllThreads until the thread is completed
				// Cancel records the attempt; EndSearch or Replace_Click acts on it once the
				// running work returns.
				DialogResult = DialogResult.Cancel;
				ea.Cancel = true;
				return;
			}
			foreach(ListViewItem item in m_ResultsList.SelectedItems)	// deselect all results to prevent selection of replaced items
			{
				try
				{
					IFound found = ((ItemTag)item.Tag).Found;
					found.Deselect();
				}
				catch(Exception e)
				{
					Utils.TraceError(e);
				}
			}

			// Subscribers learn whether DialogResult is OK.
			WorkClosing(DialogResult == DialogResult.OK);
			
			m_engine.FoundItems.Clear();
			// Forces a full collection right after the found items are cleared, so the Excel range
			// objects they held can be reclaimed now.
			GC.Collect();
			GC.GetTotalMemory(true);
		}

		/// <summary>
		/// StopEvent makes the updater save its place and leave; FinalizeEvent makes it finish
		/// every found item before leaving.
		/// </summary>
		private void JoinAllThreads(bool stop_immediately)
		{
			if(stop_immediately)
				m_engine.SyncEvents.StopEvent.Set();
			else
				m_engine.SyncEvents.FinalizeEvent.Set();
			if (m_updater_thread != null && m_updater_thread.IsAlive)
				m_updater_thread.Join();
			if (m_worker_thread != null && m_worker_thread.IsAlive)
				m_worker_thread.Join();
			m_updater_thread = m_worker_thread = null;
		}

        private UpdateSearchResults MakeSearchUpdater()
        {
            return new WorkDlg.UpdateSearchResults(this);
        }

		private void WorkDlg_Load(object sender, EventArgs e)
		{	
			if(!Utils.FormPosition.Load(REGKEY, this))
				this.CenterToParent();
		}

		private void WorkDlg_Shown(object sender, EventArgs ea)
		{
			StartSearch();
		}

		/// <summary>
		/// Runs on the UI thread from Shown and returns only after the search and EndSearch are
		/// done.
		/// </summary>
		private void StartSearch()
		{
			// Every event starts unset, so a Stop, Finalize or Completed left over from an earlier
			// run does not end this one early.
			foreach(System.Threading.EventWaitHandle _event in m_engine.SyncEvents.EventArray)
			{
				_event.Reset();
			}

			m_engine.FoundItems.Clear();
			
			Utils.SetCulture4Excel();
			m_engine.ExcelApp.ScreenUpdating = false;
			m_engine.ExcelApp.Visible = false;
				
			DisableBeforeStart();
			
			m_ResultsList.Items.Clear();
			m_SearchStatus.Items[0].Text = String.Format(RenreVex.Properties.Resources.STR_FMT_OBJECTS_FOUND, 0);

			// Paired with the EndUpdate in EndSearch, which is skipped when the dialog closes
			// instead.
			m_ResultsList.BeginUpdate();

			// Building the updater shows the search progress window; the outer finally disposes it
			// only after EndSearch has joined the thread.
			UpdateSearchResults updater = MakeSearchUpdater();
			try
			{
                try
                {
					m_updater_thread = new System.Threading.Thread(updater.DoIt);
					m_updater_thread.Start();
					// The search runs synchronously here while the updater thread consumes its
					// found items.
					m_engine.MakeSearcher(m_sources, m_rules_mgr).DoIt();
                }
                catch (Exception error)
                {
					Utils.ReportError(error);
                }
                finally
                {
                    EndSearch();
                }
			}
			finally
			{
				if(updater != null)
					updater.Dispose();
			}
		}

		private void EndSearch()
        {
            Trace.WriteLine("WorkDlg.EndSearch");

            // Unless canceled, FinalizeEvent lets the updater drain every found item before the
            // join returns.
            JoinAllThreads(IsCanceled);
			// From here on, FormClosing lets the dialog close.
			m_engine.SyncEvents.CompletedEvent.Set();

			m_engine.ExcelApp.Visible = true;

			m_engine.ExcelApp.ScreenUpdating = true;
			Utils.SetCulture2Original();

			if (this.DialogResult == DialogResult.Cancel)
				Close();
			else
			{
				if (EndUpdateResultsList())
					return;     // closing of dialog has been initiated

				m_ResultsList.Enabled = true;
				m_ResultsList.EndUpdate();

				int found_count = m_ResultsList.Items.Count;
				bool have_found = 0 < found_count;
				m_CheckAll.Enabled = m_UncheckAll.Enabled =
				m_Replace.Enabled = have_found;
				m_Close.Enabled = true;
				// In fact, it is of a very little benefit here,
				// but being used from Excel for a short time, this can be forgotten
				this.Activate();
				if (found_count == 0)
				{
					MessageBox.Show(this, RenreVex.Properties.Resources.STR_NOT_FOUND, RenreVex.Properties.Resources.STR_APPNAME, MessageBoxButtons.OK);
					Close();
				}
				else
				{
					// The updater marks every row checked, so without preview all found rows are
					// replaced and the dialog closes.
					if (!m_preview_changes && !m_search_only)
					{
						DoReplace();
						Close();
					}
				}
			}
		}

		private void Replace_Click(object sender, EventArgs ea)
		{
			DoReplace();
			// Special case: cancelling dialog in matrix processing results in dialog's being
			// closed before the replacement thread is started;
			// we have to reverse this order and provide opportunity to cancel replacement
			if (this.DialogResult == DialogResult.Cancel)
			{
				if (MessageBox.Show(this, RenreVex.Properties.Resources.STR_WARN_BREAK_REPLACE, RenreVex.Properties.Resources.STR_APPNAME,
					MessageBoxButtons.YesNo) == DialogResult.Yes)
					Close();
				else
					DialogResult = DialogResult.None;
			}
		}

		private void DoReplace()
		{
			// Finalize rather than Stop lets any live thread finish its work. StopEvent is then
			// cleared, so the loop's check below reacts only to a close requested during this run.
			JoinAllThreads(false);
			m_engine.SyncEvents.StopEvent.Reset();			// drop flag of search's cancellation
			m_engine.SyncEvents.CompletedEvent.Reset();
			
			m_engine.FoundItems.Clear();
			
			Utils.SetCulture4Excel();
			bool replace_btns_enabled = true;
			try
			{
				DisableBeforeStart();
				m_ResultsList.BeginUpdate();
				MlLicense lic = Connect.GetLicense();
				// With no licence nothing is replaced; the finally block still enables the
				// controls again.
				if (lic == null)
					throw new WOLicenseException();
				bool expired = lic.LicenseType == LicenseType.Trial;
				using(PleaseWaitDlg progress = new PleaseWaitDlg())
				{
					progress.Show(this, PleaseWaitDlg.ProcessType.replace);
					// total is the progress range: rows already done in this window plus rows
					// still checked. Example: 10 done and 5 checked give 15, and the bar starts at
					// 10.
					int total = m_processed + m_checked_count;
					// Replacements made earlier in this window count too, so Close after Replace still
					// offers to save the renamed books.
					m_was_replaced = 0 < total;
					// Rows are picked by icon, not by Checked; replaced and failed rows carry
					// other icons and are left out.
					foreach(ListViewItem item in m_ResultsList.Items)
						if (item.ImageIndex == IMGIDX_CHECKED)
						{
							// FormClosing sets StopEvent through JoinAllThreads(true) when the
							// window is closed mid-run.
							if (m_engine.SyncEvents.StopEvent.WaitOne(0, false))
								break;
							// Trial limit: when the licence is Trial the warning is shown before
							// item 1 and again every 10 processed items, with the licence re-read
							// each time. If it is still Trial once 10 or more are done, the loop
							// stops and Check All, Uncheck All and Replace stay disabled. The
							// count runs over the whole results window, Replace and Close alike:
							// with 25 checked items only items 1 to 10 are replaced.
							if (expired && m_processed % 10 == 0)
							{
								MessageBox.Show(this, RenreVex.Properties.Resources.STR_TRIAL_LIMIT_WARN, RenreVex.Properties.Resources.STR_MAIN_CAPT);
								lic = Connect.GetLicense();
								if (lic == null)
									throw new WOLicenseException();
								expired = lic.LicenseType == LicenseType.Trial;
								// forbid replacements if expired
								if (expired && 10 <= m_processed)
								{
									replace_btns_enabled = false;
									break;
								}
							}
							try
							{
								ItemTag tag = (ItemTag)item.Tag;
								// continue skips the m_processed increment below, so rows done
								// earlier do not count toward the trial limit.
								if (tag.Replaced)
									continue;
								ITargetInfo target_info = tag.TargetInfo;
								tag.Status = target_info.Set(tag.TargetProps.ComObj, tag.Found.Rule);
								// A non-null status marks a failed Set; its Message goes to the
								// status column, index 4.
								if (tag.Status != null)
								{
									item.BackColor = Color.Pink;
									item.SubItems[4].Text = tag.Status.Message;
									item.ImageIndex = IMGIDX_FAILED;
								}
								else
								{
									item.SubItems[4].Text = RenreVex.Properties.Resources.STR_STATUS_REPLACED;
									item.ImageIndex = IMGIDX_REPLACED;
									// Tells Connect to save the books it closes after this run.
									Connect.RenamedBooks.UpdateOccurs = true;
								}
								tag.Replaced = true;
								// Only Checked and the count change here, since the icon already
								// shows replaced or failed.
								SetItemCheckState(item, false);
								if(this.Visible)
									progress.UpdateProgress(0, total, m_processed, SandRResItemType.replaced);
								// Keeps the window responsive and lets a close request arrive,
								// which the StopEvent check at the top of the loop then sees.
								Application.DoEvents();
							}
							catch (Exception e)
							{
								Utils.ReportError(e);
							}
							// Counted even when the row threw, so a failing row still uses up the
							// trial allowance.
							++ m_processed;
						}
				}
			}
			catch (WOLicenseException)
			{
				return;
			}
			catch (Exception e)
			{
				Utils.ReportError(e);
			}
			finally
			{	
				Utils.SetCulture2Original();
				// Lets FormClosing accept a close again.
				m_engine.SyncEvents.CompletedEvent.Set();
				m_ResultsList.EndUpdate();

				m_CheckAll.Enabled = replace_btns_enabled;
				m_UncheckAll.Enabled = replace_btns_enabled;
				m_Replace.Enabled = replace_btns_enabled;
				m_ResultsList.Enabled = true;
				m_Close.Enabled = true;
			}
		}

		private void Help_Click(object sender, System.EventArgs e)
		{
			Connect.DoHelp(HelpTopicIdx.results, this);
		}

		/// <summary>
		/// Mirrors the list selection in Excel by selecting or deselecting the found object; errors
		/// are reported, and the culture is restored either way.
		/// </summary>
		private void ResultsList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs ea)
		{
			Utils.SetCulture4Excel();
			try
			{
				IFound found = ((ItemTag)ea.Item.Tag).Found;
				if (ea.IsSelected)
					found.Select();
				else
					found.Deselect();
			}
			catch (Exception e)
			{
				Utils.ReportError(e);
			}

			Utils.SetCulture2Original();
		}

		/// <summary>
		/// Failed rows are skipped along with replaced ones, since DoReplace marks both as
		/// Replaced.
		/// </summary>
		private void CheckAll_Click(object sender, System.EventArgs e)
		{
			m_ResultsList.BeginUpdate();
			foreach(ListViewItem item in m_ResultsList.Items)
				if(!((ItemTag)item.Tag).Replaced)
					SetItemCheckState(item, true, true);
			m_ResultsList.EndUpdate();
		}

		private void UncheckAll_Click(object sender, System.EventArgs e)
		{
			m_ResultsList.BeginUpdate();
			foreach(ListViewItem item in m_ResultsList.Items)
				SetItemCheckState(item, false, true);
			m_ResultsList.EndUpdate();
		}
		
		/// <summary>
		/// SetItemCheckState changes m_checked_count before Checked, so the count read here already
		/// includes this change.
		/// </summary>
		private void ResultsList_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			m_Replace.Enabled = 0 < m_checked_count || e.Item.Checked;
		}

		/// <summary>
		/// Keeps a replaced row unchecked when a check is attempted on it and shows the warning
		/// stored under REGKEY and REGVAL_ALREADY_REPLACED.
		/// </summary>
		private void ResultsList_ItemCheck(object sender, ItemCheckEventArgs ea)
		{
			// forbid selecting items which has been already replacement
			ListViewItem item = m_ResultsList.Items[ea.Index];
			if (ea.CurrentValue == CheckState.Unchecked && ((ItemTag)item.Tag).Replaced)
			{
				// ResultsList_ItemCheck and ResultsList_MouseClick are mutually exclusive
				// so, we can assign new state directy, no need in assigning ea.NewValue too
				ea.NewValue = CheckState.Unchecked;
				Utils.ShowWarning(this, RenreVex.Properties.Resources.STR_WORKDLG_ALREADY_REPLACED, REGKEY, REGVAL_ALREADY_REPLACED, true);
			}
		}

		/// <summary>
		/// A double-click toggles a row from anywhere on it, while a single click toggles only from
		/// its icon.
		/// </summary>
		private void ResultsList_MouseDoubleClick(object sender, MouseEventArgs ea)
		{
			if (m_search_only || ea.Button != MouseButtons.Left)
				return;
			
			ListViewItem item = m_ResultsList.GetItemAt(ea.X, ea.Y);
			if (item == null)
				return;
			ChangeItemCheckStateView(item);
		}

		private void ResultsList_MouseClick(object sender, MouseEventArgs ea)
		{
			if (m_search_only || ea.Button != MouseButtons.Left)
				return;
			
			ListViewItem item = m_ResultsList.GetItemAt(ea.X, ea.Y);
			if (item == null)
				return;
			// Only the icon area acts as the checkbox, so clicking text just selects the row.
			Rectangle rect = m_ResultsList.GetItemRect(item.Index, ItemBoundsPortion.Icon);
			if (!rect.Contains(ea.Location))
				return;
			ChangeItemCheckStateView(item);
		}

		/// <summary>
		/// Only empty and checked icons toggle; replaced and failed rows ignore clicks, so finished
		/// rows cannot be queued again.
		/// </summary>
		private void ChangeItemCheckStateView(ListViewItem item)
		{
			switch(item.ImageIndex)
			{
				case IMGIDX_EMPTY:
					item.ImageIndex = IMGIDX_CHECKED;
					SetItemCheckState(item, true);
					break;
				case IMGIDX_CHECKED:
					item.ImageIndex = IMGIDX_EMPTY;
					SetItemCheckState(item, false);
					break;
			}
		}

		private void SetItemCheckState(ListViewItem item, bool check)
		{
			SetItemCheckState(item, check, false);
		}

		/// <summary>
		/// Counts only real transitions, so m_checked_count stays equal to the number of checked
		/// rows and a repeated call changes nothing. set_ico also updates the icon for the callers
		/// that have not set it themselves.
		/// </summary>
		private void SetItemCheckState(ListViewItem item, bool check, bool set_ico)
		{
			if (check && !item.Checked)
			{
				++this.m_checked_count;
				item.Checked = true;
				if (set_ico)
					item.ImageIndex = IMGIDX_CHECKED;
			}
			else if (!check && item.Checked)
			{
                --this.m_checked_count;
				item.Checked = false;
				if (set_ico)
					item.ImageIndex = IMGIDX_EMPTY;
			}
		}

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.StatusStrip m_SearchStatus;
		private System.Windows.Forms.ToolStripStatusLabel m_StripStatusLabel;
		private System.Windows.Forms.ListView m_ResultsList;
		private System.Windows.Forms.ColumnHeader m_LocHeader;
		private System.Windows.Forms.ColumnHeader m_TypeHeader;
		private System.Windows.Forms.ColumnHeader m_MatchHeader;
		private System.Windows.Forms.ColumnHeader m_ValueHeader;
		private System.Windows.Forms.Label m_ResultsCapt;
		private System.Windows.Forms.Button m_Close;
		private System.Windows.Forms.Button m_Help;
		private System.Windows.Forms.Button m_Replace;
		private System.Windows.Forms.Button m_CheckAll;
		private System.Windows.Forms.Button m_UncheckAll;
		private System.Windows.Forms.ColumnHeader m_StatusHeader;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkDlg));
			this.m_SearchStatus = new System.Windows.Forms.StatusStrip();
			this.m_StripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.m_ResultsList = new System.Windows.Forms.ListView();
			this.m_LocHeader = new System.Windows.Forms.ColumnHeader();
			this.m_TypeHeader = new System.Windows.Forms.ColumnHeader();
			this.m_MatchHeader = new System.Windows.Forms.ColumnHeader();
			this.m_ValueHeader = new System.Windows.Forms.ColumnHeader();
			this.m_StatusHeader = new System.Windows.Forms.ColumnHeader();
			this.m_ResultsCapt = new System.Windows.Forms.Label();
			this.m_Close = new System.Windows.Forms.Button();
			this.m_Help = new System.Windows.Forms.Button();
			this.m_Replace = new System.Windows.Forms.Button();
			this.m_CheckAll = new System.Windows.Forms.Button();
			this.m_UncheckAll = new System.Windows.Forms.Button();
			this.m_SearchStatus.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_SearchStatus
			// 
			resources.ApplyResources(this.m_SearchStatus, "m_SearchStatus");
			this.m_SearchStatus.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
			this.m_SearchStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_StripStatusLabel});
			this.m_SearchStatus.Name = "m_SearchStatus";
			// 
			// m_StripStatusLabel
			// 
			this.m_StripStatusLabel.Name = "m_StripStatusLabel";
			resources.ApplyResources(this.m_StripStatusLabel, "m_StripStatusLabel");
			// 
			// m_ResultsList
			// 
			resources.ApplyResources(this.m_ResultsList, "m_ResultsList");
			this.m_ResultsList.CheckBoxes = true;
			this.m_ResultsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_LocHeader,
				this.m_TypeHeader,
				this.m_MatchHeader,
				this.m_ValueHeader,
				this.m_StatusHeader});
			this.m_ResultsList.FullRowSelect = true;
			this.m_ResultsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_ResultsList.Name = "m_ResultsList";
			this.m_ResultsList.UseCompatibleStateImageBehavior = false;
			this.m_ResultsList.View = System.Windows.Forms.View.Details;
			this.m_ResultsList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ResultsList_MouseDoubleClick);
			this.m_ResultsList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.ResultsList_ItemChecked);
			this.m_ResultsList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ResultsList_MouseClick);
			this.m_ResultsList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ResultsList_ItemSelectionChanged);
			// 
			// m_LocHeader
			// 
			resources.ApplyResources(this.m_LocHeader, "m_LocHeader");
			// 
			// m_TypeHeader
			// 
			resources.ApplyResources(this.m_TypeHeader, "m_TypeHeader");
			// 
			// m_MatchHeader
			// 
			resources.ApplyResources(this.m_MatchHeader, "m_MatchHeader");
			// 
			// m_ValueHeader
			// 
			resources.ApplyResources(this.m_ValueHeader, "m_ValueHeader");
			// 
			// m_StatusHeader
			// 
			resources.ApplyResources(this.m_StatusHeader, "m_StatusHeader");
			// 
			// m_ResultsCapt
			// 
			resources.ApplyResources(this.m_ResultsCapt, "m_ResultsCapt");
			this.m_ResultsCapt.Name = "m_ResultsCapt";
			// 
			// m_Close
			// 
			resources.ApplyResources(this.m_Close, "m_Close");
			this.m_Close.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_Close.Name = "m_Close";
			this.m_Close.UseVisualStyleBackColor = true;
			this.m_Close.Click += new System.EventHandler(this.OK_Click);
			// 
			// m_Help
			// 
			resources.ApplyResources(this.m_Help, "m_Help");
			this.m_Help.Name = "m_Help";
			this.m_Help.UseVisualStyleBackColor = true;
			this.m_Help.Click += new System.EventHandler(this.Help_Click);
			// 
			// m_Replace
			// 
			resources.ApplyResources(this.m_Replace, "m_Replace");
			this.m_Replace.Name = "m_Replace";
			this.m_Replace.UseVisualStyleBackColor = true;
			this.m_Replace.Click += new System.EventHandler(this.Replace_Click);
			// 
			// m_CheckAll
			// 
			resources.ApplyResources(this.m_CheckAll, "m_CheckAll");
			this.m_CheckAll.Name = "m_CheckAll";
			this.m_CheckAll.UseVisualStyleBackColor = true;
			this.m_CheckAll.Click += new System.EventHandler(this.CheckAll_Click);
			// 
			// m_UncheckAll
			// 
			resources.ApplyResources(this.m_UncheckAll, "m_UncheckAll");
			this.m_UncheckAll.Name = "m_UncheckAll";
			this.m_UncheckAll.UseVisualStyleBackColor = true;
			this.m_UncheckAll.Click += new System.EventHandler(this.UncheckAll_Click);
			// 
			// WorkDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_UncheckAll);
			this.Controls.Add(this.m_CheckAll);
			this.Controls.Add(this.m_Replace);
			this.Controls.Add(this.m_Close);
			this.Controls.Add(this.m_Help);
			this.Controls.Add(this.m_ResultsCapt);
			this.Controls.Add(this.m_SearchStatus);
			this.Controls.Add(this.m_ResultsList);
			this.Name = "WorkDlg";
			this.Shown += new System.EventHandler(this.WorkDlg_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WorkDlg_FormClosing);
			this.Load += new System.EventHandler(this.WorkDlg_Load);
			this.m_SearchStatus.ResumeLayout(false);
			this.m_SearchStatus.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        /// <summary>
        /// Runs DoIt on its own thread to turn the engine's found items into rows and reports
        /// progress in a wait window that it owns.
        /// </summary>
        internal class UpdateSearchResults : IDisposable
        {
        	private WorkDlg
        		m_dlg;
			private PleaseWaitDlg
				m_progress;

            /// <summary>
            /// Shows the search progress window, owned by the results dialog, as soon as the
            /// updater is built.
            /// </summary>
            public UpdateSearchResults(WorkDlg dlg)
            {
                m_dlg = dlg;
                m_progress = new PleaseWaitDlg();
                m_progress.Show(m_dlg, PleaseWaitDlg.ProcessType.search);
            }

            /// <summary>
            /// Closes the progress window once; later calls do nothing.
            /// </summary>
            public void Dispose()
            {
                if (m_progress != null)
                {
                    m_progress.Close();
                    m_progress = null;
                }
            }

            public void DoIt()
            {
                SandREngine engine = m_dlg.m_engine;
                // Resume position for the next pass: found item, its target props and the target
                // info within those props.
                int
                    first_item_unprocessed = 0,         // first item to process at the next wave
                    first_props_unprocessed = 0,
                    first_info_unprocessed = 0;
                try
                {
                    // Blocks until any sync event is signaled before the first pass.
                    WaitHandle.WaitAny(engine.SyncEvents.EventArray);
                    // Keeps going while no stop is requested; FinalizeEvent overrides a stop so
                    // that the remaining items are drained.
                    while (!engine.SyncEvents.StopEvent.WaitOne(0, false) ||
                        engine.SyncEvents.FinalizeEvent.WaitOne(0, false))
                    {
                        // The search cannot change the list during a pass while this lock is held,
                        // which is why FlushResults must not wait.
                        lock (engine.FoundItems.Summary)
                        {
                            List<IFound> found_items = engine.FoundItems.Summary;
                            int
                                items_count = found_items.Count,                            // we should calculate it here since the queue may
																							// grow during the loop we do not intend to extend
                                current_item = first_item_unprocessed;
                            for (
                                ;
                                current_item < items_count;
                                ++current_item)
                            {
                                IFound found_item = found_items[current_item];
                                List<TargetProps> props_list = found_item.TargetPropsList.List;
                                for (int props_count = props_list.Count, current_props = first_props_unprocessed;
                                    current_props < props_count;
                                    ++current_props)
                                {
                                    TargetProps props = props_list[current_props];
                                    List<ITargetInfo> info_list = props.List;
                                    for (int info_count = info_list.Count, current_info = first_info_unprocessed;
                                        current_info < info_count;
                                        ++current_info)
                                    {
                                        ITargetInfo info = info_list[current_info];
                                        try
                                        {
                                            string target = info.Target;
											string[] itm_fields = new String[]{
												found_item.PropLocation, 
												found_item.ItemTypeDetailed(info.Name), 
												target, 
												found_item.Rule.Replace(target),
												RenreVex.Properties.Resources.STR_STATUS_FOUND
											};
											ListViewItem working_item = new ListViewItem(itm_fields);
											// Every row starts with the checked icon; AddFoundItem
											// sets Checked to match unless the dialog is
											// search-only.
											working_item.ImageIndex = IMGIDX_CHECKED;
                                            working_item.Tag = new ItemTag(found_item, props, info);
                                            m_progress.UpdateProgress(first_item_unprocessed, items_count,
                                                current_item, SandRResItemType.found);
                                            m_dlg.AddFoundItem(working_item);
                                            // Cancel leaves the pass without saving a resume
                                            // position.
                                            if (m_dlg.IsCanceled)
                                                goto unlock;
                                        }
                                        catch (Exception e)
                                        {
                                            Utils.TraceError(e);
                                        }
                                        if (engine.SyncEvents.StopEvent.WaitOne(0, false) &&
                                            !engine.SyncEvents.FinalizeEvent.WaitOne(0, false))
                                        {
                                            // The next pass restarts at the following target info.
                                            // Example: stopping at item 3, props 1, info 0 resumes
                                            // at 3, 1, 1.
                                            first_item_unprocessed = current_item;
                                            first_props_unprocessed = current_props;
                                            first_info_unprocessed = current_info + 1;
                                            goto unlock;
                                        }
                                    }
                                }
                            }
                            // The whole snapshot was handled, so the next pass starts at items
                            // added since.
                            first_item_unprocessed = items_count;
                        unlock:
                            if (engine.SyncEvents.NoMoreItemsEvent.WaitOne(0, false))
                                break;
                        }
                        // A finalize pass has just covered every item present, so the thread ends.
                        if (engine.SyncEvents.FinalizeEvent.WaitOne(0, false))
                            break;
                        WaitHandle.WaitAny(engine.SyncEvents.EventArray);
                    }
                }
                finally
                {
					// Shows the progress as complete, using the engine's total found count.
					int found_count = engine.FoundItems.Count;
                    m_progress.UpdateProgress(0, found_count, found_count, SandRResItemType.found);
                }
            }
        }
	}
}
