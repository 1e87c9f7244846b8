using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelriRia.Controls;
using PelriRia.TabWizard;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex.Tests
{
    public class WizardTests
    {
        public WizardTests()
        {
            TestBooks.CloseForms();
        }

        const string BOOK = "<Sheet Name='Data'><Cell Ref='B2' Text='x'/></Sheet><Sheet Name='Other'/>";

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static WizardFooter Footer(Form wiz)
        {
            return Find<WizardFooter>(wiz, "FooterPanel");
        }

        /// <summary>Runs open (which shows a modal T) while a timer hands the dialog to act.</summary>
        static void WithModal<T>(Action open, Action<T> act) where T : Form
        {
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is T && f.Visible)
                        {
                            timer.Stop();
                            act((T)f);
                            return;
                        }
                };
                timer.Start();
                open();
            }
        }

        [Fact]
        public void Wizard_FromBookRangeAndRule_HandsThemOnAtFinish()
        {
            Excel.Application app = new Excel.Application();
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "src.xml", BOOK);
            List<SrcToProcess> sources = new List<SrcToProcess>();
            RulesManager rules_mgr = new RulesManager();
            bool? closed_ok = null;

            SandRWizard wiz = new SandRWizard(new SandREngine(app, new SyncEvents()), sources, rules_mgr, false);
            wiz.WizClosing += ok => closed_ok = ok;
            wiz.Show();
            Button next = Footer(wiz).NextButton;

            next.PerformClick();                                  // info -> mode
            Find<CheckBox>(wiz, "m_MakeBakupCheck").Checked = false;
            next.PerformClick();                                  // mode -> sources
            Assert.False(next.Enabled);

            // Add range: the book's entry of the drop-down opens the range picker.
            ToolStrip sources_bar = Find<ToolStrip>(wiz, "m_SourcesToolStrip");
            ToolStripSplitButton add_range = (ToolStripSplitButton)sources_bar.Items["m_AddRange"];
            add_range.DropDownItems[book.FullName].PerformClick();
            PickRangeDlg pick = null;
            foreach (Form f in Application.OpenForms)
                if (f is PickRangeDlg && f.Visible) pick = (PickRangeDlg)f;
            Assert.False(wiz.Visible);
            ((Excel.Worksheet)book.Worksheets["Data"]).get_Range("B2:C3", Type.Missing).Select();
            Find<Button>(pick, "m_OK").PerformClick();
            Application.DoEvents();
            Assert.True(wiz.Visible, "wizard back after the range picker");
            Assert.True(next.Enabled, "next after a source");

            next.PerformClick();                                  // sources -> rules
            Assert.False(next.Enabled);
            ToolStrip rules_bar = Find<ToolStrip>(wiz, "m_RulesToolStrip");
            WithModal<AddRuleDlg>(() => rules_bar.Items["m_AddRule"].PerformClick(), dlg =>
            {
                Find<ComboBox>(dlg, "m_FindCombo").Text = "x";
                Find<ComboBox>(dlg, "m_ReplaceCombo").Text = "y";
                Find<Button>(dlg, "m_OK").PerformClick();
            });
            Assert.True(next.Enabled, "next after a rule");

            next.PerformClick();                                  // rules -> finish
            next.PerformClick();                                  // Finish

            Assert.Equal(WizardResultEnum.Ok, wiz.WizardResult);
            Assert.True(closed_ok);
            SrcToProcess src = Assert.Single(sources);
            Assert.Same(book, src.Book);
            Assert.False(src.EntireBook);
            Assert.Equal("Data", Assert.Single(src.Ranges).Key);
            Assert.Equal("$B$2:$C$3", ExcelHelper.GetAddress(app, src.Ranges["Data"].Range));
            Rule rule = Assert.Single(rules_mgr.Rules);
            Assert.Equal("x", rule.Target.ToString());
            Assert.Equal("y", rule.Value.ToString());
        }

        class ThreeStepWizard : WizardBase
        {
            public ThreeStepWizard()
            {
                for (int i = 0; i < 3; i++)
                    tabControl.TabPages.Add(new TabPage("step " + i));
            }

            public int Step { get { return tabControl.SelectedIndex; } }
        }

        [Fact]
        public void WizardBase_BackNextFinish_WalksStepsAndEndsOk()
        {
            using (ThreeStepWizard wiz = new ThreeStepWizard())
            {
                bool closed = false;
                wiz.FormClosed += delegate { closed = true; };
                wiz.Show();
                WizardFooter footer = Footer(wiz);
                string next_text = footer.NextButton.Text;
                Assert.False(footer.BackButton.Enabled);

                footer.NextButton.PerformClick();
                Assert.Equal(1, wiz.Step);
                Assert.True(footer.BackButton.Enabled);
                footer.BackButton.PerformClick();
                Assert.Equal(0, wiz.Step);
                Assert.False(footer.BackButton.Enabled);

                footer.NextButton.PerformClick();
                wiz.NextEnabled = false;                      // a step may hold Next off ...
                footer.BackButton.PerformClick();
                Assert.True(footer.NextButton.Enabled);       // ... but not for the other steps
                footer.NextButton.PerformClick();
                footer.NextButton.PerformClick();
                Assert.Equal(2, wiz.Step);
                Assert.NotEqual(next_text, footer.NextButton.Text);
                Assert.False(closed);

                footer.NextButton.PerformClick();
                Assert.True(closed);
                Assert.Equal(WizardResultEnum.Ok, wiz.WizardResult);
            }
        }

        [Fact]
        public void WizardBase_CancelAndCloseBox_EndCancel()
        {
            using (ThreeStepWizard wiz = new ThreeStepWizard())
            {
                DialogResult res = DialogResult.None;
                WithModal<ThreeStepWizard>(() => res = wiz.ShowDialog(), w =>
                {
                    Footer(w).NextButton.PerformClick();
                    Footer(w).CancelButton.PerformClick();
                });
                Assert.Equal(DialogResult.Cancel, res);
                Assert.Equal(WizardResultEnum.Cancel, wiz.WizardResult);
            }
            using (ThreeStepWizard wiz = new ThreeStepWizard())
            {
                wiz.Show();
                wiz.Close();
                Assert.Equal(WizardResultEnum.Cancel, wiz.WizardResult);
            }
        }

        [Fact]
        public void PickRange_FollowsSheetComboSelectionAndEntireSheet()
        {
            Excel.Application app = new Excel.Application();
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "pick.xml", BOOK);
            Excel.Worksheet data = (Excel.Worksheet)book.Worksheets["Data"];
            Excel.Worksheet other = (Excel.Worksheet)book.Worksheets["Other"];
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
                Assert.Equal("$A$1", ctrl.RangeText);

                sheets.SelectedIndex = 0;                         // activates the sheet in the book
                Assert.Same(data, book.ActiveSheet);
                data.get_Range("B2:C3", Type.Missing).Select();
                Assert.Equal("$B$2:$C$3", ctrl.RangeText);
                Assert.Equal("$B$2:$C$3", ExcelHelper.GetAddress(app, ctrl.Range));

                entire.Checked = true;
                Assert.Equal(Properties.Resources.STR_ENTIRE_SHEET, ctrl.RangeText);
                Assert.Equal(ExcelHelper.GetAddress(app, data.Cells), ExcelHelper.GetAddress(app, ctrl.Range));
                entire.Checked = false;
                Assert.Equal("$B$2:$C$3", ctrl.RangeText);

                other.Activate();                                 // from the book side
                Assert.Same(other, ctrl.Sheet);
            }
        }
    }
}
