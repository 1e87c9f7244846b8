/*
 * Drives the search-and-replace wizard, its rule dialog, the range picker and the help button from
 * code. It checks what the wizard hands back through the sources list and RulesManager it was
 * given. Each test opens a workbook written from XML in a new Excel application, builds the wizard
 * over an engine for that application and presses footer and toolbar buttons. Dialogs that the
 * wizard shows modally are answered from a timer in WithModal, which closes any other modal form
 * so that a surprise dialog fails the test instead of hanging it. The constructor disposes forms
 * left open by earlier tests, so lookups in Application.OpenForms see only the current test's
 * forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelriRia.Controls;
using PelriRia.TabWizard;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex.Tests
{
    public class WizardTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this cleanup runs before each one.
        /// </summary>
        public WizardTests()
        {
            TestBooks.CloseForms();
        }

        /// <summary>
        /// Two sheets, Data holding x in B2 and an empty Other. The tests rely on this order and on
        /// the filled cell.
        /// </summary>
        const string BOOK = "<Sheet Name='Data'><Cell Ref='B2' Text='x'/></Sheet><Sheet Name='Other'/>";

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static WizardFooter Footer(Form wiz)
        {
            return Find<WizardFooter>(wiz, "FooterPanel");
        }

        /// <summary>Runs open (which shows a modal T) while a timer hands the dialog to act. Any other modal
        /// form would wait for a user: the timer closes it, so the test fails instead of hanging.</summary>
        static void WithModal<T>(Action open, Action<T> act) where T : Form
        {
            // The timer ticks every 50 ms during open's blocking modal loop.
            using (Timer timer = new Timer())
            {
                // The dialog already handed to act. Later ticks skip it, so act runs once, and any
                // further modal form gets closed.
                T done = null;
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // Takes the first modal form other than done. With T as Form, as in Finish and
                    // FileDialog, that is whatever modal appears first.
                    Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != done);
                    if (modal is T && done == null)
                        act(done = (T)modal);
                    else if (modal != null)
                        modal.Close();
                };
                timer.Start();
                open();
            }
        }

        /// <summary>Opens the range picker by open, selects range on its sheet and presses OK.</summary>
        static void PickRange(Action open, Excel.Range range)
        {
            // open must leave exactly one visible picker, and Single throws otherwise. The picker
            // itself is not modal, which is why no timer is needed.
            open();
            PickRangeDlg pick = Application.OpenForms.OfType<PickRangeDlg>().Single(f => f.Visible);
            // The picker reads the book's selection, so selecting the range in Excel is how it is
            // chosen.
            range.Select();
            Find<Button>(pick, "m_OK").PerformClick();
            // Lets the wizard finish reacting to OK before the caller checks it.
            Application.DoEvents();
        }

        /// <summary>A wizard as Connect opens it, on the sources page with the open books as sources.</summary>
        static SandRWizard WizardWithSources(List<SrcToProcess> sources, RulesManager rules_mgr)
        {
            Excel.Application app = new Excel.Application();
            TestBooks.Open(app, TestBooks.NewFolder(), "src.xml", BOOK);
            SandRWizard wiz = new SandRWizard(new SandREngine(app, new SyncEvents()), sources, rules_mgr, false);
            wiz.WizClosing += delegate { };
            wiz.Show();
            // info to mode, then mode to sources, with the backup turned off in between.
            Footer(wiz).NextButton.PerformClick();
            Find<CheckBox>(wiz, "m_MakeBakupCheck").Checked = false;
            Footer(wiz).NextButton.PerformClick();
            ToolStripSplitButton add_book = (ToolStripSplitButton)Find<ToolStrip>(wiz, "m_SourcesToolStrip").Items["m_AddBook"];
            // Adding every open book gives the sources page a source, which enables Next.
            add_book.DropDownItems["m_AllOpenBooksMenuItem"].PerformClick();
            return wiz;
        }

        /// <summary>Presses the rules page's button and, in the rule dialog it opens, sets the find text and
        /// whatever set does, then presses OK.</summary>
        static void RuleDlg(Form wiz, string button, string find, Action<AddRuleDlg> set = null)
        {
            WithModal<AddRuleDlg>(() => Find<ToolStrip>(wiz, "m_RulesToolStrip").Items[button].PerformClick(), dlg =>
            {
                // A rule dialog needs a find text. set runs after it, so it can change other
                // fields first.
                Find<ComboBox>(dlg, "m_FindCombo").Text = find;
                if (set != null) set(dlg);
                Find<Button>(dlg, "m_OK").PerformClick();
            });
        }

        static string[] RulesListed(Form wiz)
        {
            return Find<ListView>(wiz, "m_RulesList").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>Presses Finish; an error report it shows is closed, so the test fails instead of hanging.</summary>
        static void Finish(Form wiz)
        {
            // The first modal form after Finish, an error report, gets closed. If none appears,
            // nothing is closed.
            WithModal<Form>(Footer(wiz).NextButton.PerformClick, f => f.Close());
        }

        [Fact]
        public void Wizard_FromBookRangeAndRule_HandsThemOnAtFinish()
        {
            Excel.Application app = new Excel.Application();
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "src.xml", BOOK);
            Excel.Worksheet data = (Excel.Worksheet)book.Worksheets["Data"];
            List<SrcToProcess> sources = new List<SrcToProcess>();
            RulesManager rules_mgr = new RulesManager();
            // Null means WizClosing has not been raised yet.
            bool? closed_ok = null;

            SandRWizard wiz = new SandRWizard(new SandREngine(app, new SyncEvents()), sources, rules_mgr, false);
            wiz.WizClosing += ok => closed_ok = ok;
            wiz.Show();
            TabControl steps = Find<TabControl>(wiz, "tabControl");
            Button next = Footer(wiz).NextButton;
            Button back = Footer(wiz).BackButton;
            // Kept to show below that the last page relabels Next.
            string next_text = next.Text;
            Assert.False(back.Enabled);

            next.PerformClick();                                  // info -> mode
            Find<CheckBox>(wiz, "m_MakeBakupCheck").Checked = false;
            next.PerformClick();                                  // mode -> sources
            // Next stays disabled until the sources page has a source.
            Assert.False(next.Enabled);
            back.PerformClick();                                  // the sources page holds Next off, the mode page not
            Assert.Equal(1, steps.SelectedIndex);
            Assert.True(next.Enabled);
            next.PerformClick();
            Assert.Equal(2, steps.SelectedIndex);

            // Add range: the book's entry of the drop-down opens the range picker, which hides the wizard.
            ToolStrip sources_bar = Find<ToolStrip>(wiz, "m_SourcesToolStrip");
            ToolStripSplitButton add_range = (ToolStripSplitButton)sources_bar.Items["m_AddRange"];
            PickRange(() =>
            {
                // The drop-down entries are keyed by the book's full name.
                add_range.DropDownItems[book.FullName].PerformClick();
                Assert.False(wiz.Visible);
            }, data.get_Range("E7", Type.Missing));
            Assert.True(wiz.Visible, "wizard back after the range picker");
            Assert.True(next.Enabled, "next after a source");
            PickRange(() => add_range.DropDownItems[book.FullName].PerformClick(), data.get_Range("B2:C3", Type.Missing));
            // Change: the row's old range gives way to the new one, the other row keeps its own.
            ListView sources_list = Find<ListView>(wiz, "m_SourcesList");
            // SubItems[2] holds the range address. This selects the B2:C3 row for Change.
            sources_list.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "'Data'!$B$2:$C$3").Selected = true;
            // Change replaces the selected B2:C3 with D5.
            PickRange(() => sources_bar.Items["m_ChangeRange"].PerformClick(), data.get_Range("D5", Type.Missing));

            next.PerformClick();                                  // sources -> rules
            Assert.False(next.Enabled);
            RuleDlg(wiz, "m_AddRule", "x", dlg => Find<ComboBox>(dlg, "m_ReplaceCombo").Text = "y");
            Assert.True(next.Enabled, "next after a rule");

            next.PerformClick();                                  // rules -> finish
            Assert.NotEqual(next_text, next.Text);
            // Reaching the last page does not raise WizClosing. Only Finish does.
            Assert.Null(closed_ok);
            Finish(wiz);

            Assert.Equal(WizardResultEnum.Ok, wiz.WizardResult);
            Assert.True(closed_ok);
            SrcToProcess src = Assert.Single(sources);
            Assert.Same(book, src.Book);
            Assert.False(src.EntireBook);
            Assert.Equal("Data", Assert.Single(src.Ranges).Key);
            // Both rows on Data are merged into one range. E7 comes first and D5 stands where
            // B2:C3 was: "$E$7,$D$5".
            Assert.Equal("$E$7,$D$5", ExcelHelper.GetAddress(app, src.Ranges["Data"].Range));
            Rule rule = Assert.Single(rules_mgr.Rules);
            Assert.Equal("x", rule.Target.ToString());
            Assert.Equal("y", rule.Value.ToString());
        }

        [Fact]
        public void Wizard_CancelAndCloseBox_HandNothingOn()
        {
            // Runs once with Cancel and once with the close box. Both should behave the same.
            foreach (bool cancel in new[] { true, false })
            {
                List<SrcToProcess> sources = new List<SrcToProcess>();
                SandRWizard wiz = WizardWithSources(sources, new RulesManager());
                bool? closed_ok = null;
                wiz.WizClosing += ok => closed_ok = ok;
                Assert.True(Footer(wiz).NextButton.Enabled);
                if (cancel) Footer(wiz).CancelButton.PerformClick();
                else wiz.Close();                                 // the close box
                Assert.False(wiz.Visible);
                Assert.Equal(WizardResultEnum.Cancel, wiz.WizardResult);
                // WizClosing is raised with false, not left unraised.
                Assert.False(closed_ok);
                Assert.Empty(sources);
            }
        }

        [Fact]
        public void Wizard_RulesAddEditDelete_ListAndFinishFollow()
        {
            RulesManager rules_mgr = new RulesManager();
            SandRWizard wiz = WizardWithSources(new List<SrcToProcess>(), rules_mgr);
            Footer(wiz).NextButton.PerformClick();                // sources -> rules
            ListView list = Find<ListView>(wiz, "m_RulesList");

            RuleDlg(wiz, "m_AddRule", "a");
            RuleDlg(wiz, "m_AddRule", "b");
            // The list shows each rule's find text in quotes.
            Assert.Equal(new[] { "'a'", "'b'" }, RulesListed(wiz));
            // Clears the selection so only the first row is edited.
            list.SelectedItems.Clear();
            list.Items[0].Selected = true;
            RuleDlg(wiz, "m_EditRule", "c", dlg => Find<CheckBox>(dlg, "m_MatchCaseCheck").Checked = true);
            // Editing changes the first rule in place, keeping its position.
            Assert.Equal(new[] { "'c'", "'b'" }, RulesListed(wiz));
            list.SelectedItems.Clear();
            list.Items[1].Selected = true;
            // Deletes the selected second rule.
            Find<ToolStrip>(wiz, "m_RulesToolStrip").Items["m_DeleteRule"].PerformClick();
            Assert.Equal(new[] { "'c'" }, RulesListed(wiz));

            Footer(wiz).NextButton.PerformClick();                // rules -> finish
            Finish(wiz);
            Rule rule = Assert.Single(rules_mgr.Rules);
            Assert.Equal("c", rule.Target.ToString());
            Assert.True(rule.MatchCase);
        }

        /// <summary>Runs press, which opens a file dialog; the test answers it with path and presses its OK.</summary>
        static void FileDialog(Action press, string path)
        {
            WithModal<Form>(press, dlg => TestBooks.AnswerFileDialog(dlg, path));
        }

        /// <summary>
        /// The options compared after a save and a load, since the reloaded rules are new objects.
        /// </summary>
        static object[] Options(Rule r)
        {
            return new object[] { r.Target.ToString(), r.Target.Interpret, r.Value.ToString(), r.Value.Interpret,
                r.SearchType, r.MatchCase, r.MatchWholeWord, r.UseAdvIdx };
        }

        [Fact]
        public void Wizard_RulesSaveAndLoad_GiveBackEveryOption()
        {
            RulesManager rules_mgr = new RulesManager();
            SandRWizard wiz = WizardWithSources(new List<SrcToProcess>(), rules_mgr);
            Footer(wiz).NextButton.PerformClick();                // sources -> rules
            RuleDlg(wiz, "m_AddRule", "a.b", dlg =>
            {
                Find<ComboBox>(dlg, "m_ReplaceCombo").Text = "$0!";
                Find<CheckBox>(dlg, "m_MatchCaseCheck").Checked = true;
                CheckedListBox kinds = Find<CheckedListBox>(dlg, "m_SearchForList");
                // The list's item order follows Rule.SearchFor, so the enum value is the item
                // index.
                kinds.SetItemChecked((int)Rule.SearchFor.comments, false);
                kinds.SetItemChecked((int)Rule.SearchFor.shapes, true);
            });
            RuleDlg(wiz, "m_AddRule", "c?t*", dlg =>
            {
                Find<ComboBox>(dlg, "m_ReplaceCombo").Text = "dog";
                Find<CheckBox>(dlg, "m_MatchContentCheck").Checked = true;
                Find<CheckBox>(dlg, "m_UseCheck").Checked = true;
                // The combo's item order follows Rule.UseAdv.
                Find<ComboBox>(dlg, "m_UseCombo").SelectedIndex = (int)Rule.UseAdv.wildcards;
                Find<CheckedListBox>(dlg, "m_SearchForList").SetItemChecked((int)Rule.SearchFor.links, true);
            });
            RuleDlg(wiz, "m_AddRule", "^x", dlg =>
            {
                Find<CheckBox>(dlg, "m_UseCheck").Checked = true;
                Find<ComboBox>(dlg, "m_UseCombo").SelectedIndex = (int)Rule.UseAdv.regexp;
            });
            ToolStrip bar = Find<ToolStrip>(wiz, "m_RulesToolStrip");
            string file = Path.Combine(TestBooks.NewFolder(), "rules.dat");

            FileDialog(() => bar.Items["m_Save"].PerformClick(), file);
            // Copies the references before Load replaces the manager's rules.
            List<Rule> saved = new List<Rule>(rules_mgr.Rules);
            Assert.Equal(3, saved.Count);
            FileDialog(() => bar.Items["m_Load"].PerformClick(), file);
            Footer(wiz).NextButton.PerformClick();                // rules -> finish
            Finish(wiz);

            Assert.Equal(saved.Count, rules_mgr.Rules.Count);
            for (int i = 0; i < saved.Count; i++)
            {
                // Loaded rules are new objects that are equal in every option.
                Assert.NotSame(saved[i], rules_mgr.Rules[i]);
                Assert.Equal(Options(saved[i]), Options(rules_mgr.Rules[i]));
            }
        }

        [Fact]
        public void Wizard_HelpOnEachPageAndInRuleDialog_AsksForItsTopic()
        {
            Excel.Application app = new Excel.Application();
            TestBooks.Open(app, TestBooks.NewFolder(), "src.xml", BOOK);
            // Puts a logging rundll32.exe first on PATH while it lives, so each help request adds
            // a line to its log.
            using (TestBooks.FakeRundll32 help = new TestBooks.FakeRundll32())
            {
                SandRWizard wiz = new SandRWizard(new SandREngine(app, new SyncEvents()), new List<SrcToProcess>(), new RulesManager(), false);
                wiz.Show();
                Button next = Footer(wiz).NextButton;
                int asked = 0;
                Action<Action, HelpTopicIdx> ask = (press, topic) =>
                {
                    press();
                    // Waits until the log has asked lines, then checks the newest. On the third
                    // request, for example, it checks Lines(3)[2] for the topic number after -t=.
                    Assert.EndsWith("-t=" + (int)topic, help.Lines(++asked)[asked - 1]);
                };
                Action page_help = Footer(wiz).HelpButton.PerformClick;

                ask(page_help, HelpTopicIdx.work);                // info
                next.PerformClick();
                ask(page_help, HelpTopicIdx.wizard_1);            // mode
                next.PerformClick();
                ask(page_help, HelpTopicIdx.wizard_2);            // sources
                ((ToolStripSplitButton)Find<ToolStrip>(wiz, "m_SourcesToolStrip").Items["m_AddBook"])
                    .DropDownItems["m_AllOpenBooksMenuItem"].PerformClick();
                next.PerformClick();
                ask(page_help, HelpTopicIdx.wizard_3);            // rules, and the rule dialog opened there
                // Help in the rule dialog asks for the same topic as the rules page.
                ask(() => RuleDlg(wiz, "m_AddRule", "x", dlg => Find<Button>(dlg, "m_Help").PerformClick()), HelpTopicIdx.wizard_3);
                next.PerformClick();
                ask(page_help, HelpTopicIdx.work);                // finish
            }
        }

        [Fact]
        public void PickRange_FollowsSheetComboSelectionAndEntireSheet()
        {
            Excel.Application app = new Excel.Application();
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "pick.xml", BOOK);
            Excel.Worksheet data = (Excel.Worksheet)book.Worksheets["Data"];
            Excel.Worksheet other = (Excel.Worksheet)book.Worksheets["Other"];
            // Activated before the control is built, so the control should start on Other.
            other.Activate();
            using (Form form = new Form())
            {
                PickRangeCtrl ctrl = new PickRangeCtrl();
                ctrl.Book = book;
                form.Controls.Add(ctrl);
                form.Show();
                ComboBox sheets = Find<ComboBox>(ctrl, "m_SheetsCombo");
                CheckBox entire = Find<CheckBox>(ctrl, "m_EntireSheetCheck");

                Assert.Equal(new[] { "Data", "Other" }, new[] { sheets.Items[0].ToString(), sheets.Items[1].ToString() });
                Assert.Same(other, ctrl.Sheet);
                // The control starts on the active sheet and reflects its selection.
                Assert.Equal("$A$1", ctrl.RangeText);

                // Choosing a sheet in the combo activates it in the book.
                sheets.SelectedIndex = 0;                         // activates the sheet in the book
                Assert.Same(data, book.ActiveSheet);
                data.get_Range("B2:C3", Type.Missing).Select();
                Assert.Equal("$B$2:$C$3", ctrl.RangeText);
                Assert.Equal("$B$2:$C$3", ExcelHelper.GetAddress(app, ctrl.Range));

                entire.Checked = true;
                // Entire sheet shows the resource text and makes Range the sheet's whole Cells.
                Assert.Equal(Properties.Resources.STR_ENTIRE_SHEET, ctrl.RangeText);
                Assert.Equal(ExcelHelper.GetAddress(app, data.Cells), ExcelHelper.GetAddress(app, ctrl.Range));
                entire.Checked = false;
                // Unchecking brings back the selection that was there before.
                Assert.Equal("$B$2:$C$3", ctrl.RangeText);

                entire.Checked = true;
                // Activating a sheet in the book moves the control with it, and the checked box
                // makes Range that sheet's whole Cells.
                other.Activate();                                 // from the book side: the box keeps the whole sheet
                Assert.Same(other, ctrl.Sheet);
                Assert.Equal(Properties.Resources.STR_ENTIRE_SHEET, ctrl.RangeText);
                Assert.Same(other, ctrl.Range.Worksheet);
                Assert.Equal(ExcelHelper.GetAddress(app, other.Cells), ExcelHelper.GetAddress(app, ctrl.Range));
            }
        }
    }
}
