/*
 * Exercises the add-in's licensing through its own forms, driven from code: each test sets
 * registry values and the UI culture, then runs a workbook replacement, the About command, the
 * registration form, the start wizard or the settings dialog, and checks what they show and store.
 * Modal forms are answered from a WinForms timer in WithModals, because the code that opens them
 * blocks until they close. The constructor snapshots every value listed in s_values and removes
 * any trial start and key. Dispose restores those values with the UI culture and trace flag, so
 * each test begins with no licence and leaves the settings as it found them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using PelriRia.Licensing;
using PelriRia.TabWizard;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Timer = System.Windows.Forms.Timer;

namespace RenreVex.Tests
{
    /// <summary>
    /// Every test starts with no licence installed; the registry values they touch are put back
    /// afterwards.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// Pairs of HKEY_CURRENT_USER subkey path and value name that the tests change. Entries
        /// from index 3 on are the five options that Stored reads and
        /// SettingsWritesItsBoxesOnOkOnly sets, in the same order as s_boxes.
        /// </summary>
        static readonly string[][] s_values =
        {
            new[] { Constants.REGKEY_ROOT, MlLicenseManager.REGVAL_TRIAL_START },
            new[] { Constants.REGKEY_ROOT, MlLicenseManager.REGVAL_KEY },
            new[] { Constants.REGKEY_ROOT, Constants.REGVAL_LANGUAGE },
            new[] { Constants.REGKEY_ROOT, Constants.REGVAL_REGEX_TAGGED },
            new[] { Constants.REGKEY_ROOT, Constants.REGVAL_COPY_OPENED },
            new[] { SandRWizard.REGKEY, SandRWizard.REGVAL_MODEWARNING },
            new[] { DetailsCtrl.REGKEY, DetailsCtrl.REGVAL_FORMULAS_XOR_VALUES },
            new[] { Constants.REGKEY_ROOT, Constants.REGVAL_ERROR_TRACE },
        };
        /// <summary>
        /// Holds, index for index with s_values, the value each entry had before the test. Null
        /// means the value was absent, so Dispose deletes it instead of writing it back.
        /// </summary>
        readonly object[] m_saved = new object[s_values.Length];
        readonly CultureInfo m_ui_culture = Thread.CurrentThread.CurrentUICulture;
        readonly bool m_trace = Connect.TraceEnabled;

        public LicenseTests()
        {
            // CreateSubKey opens the key and creates it if it is absent, so reading works even
            // where the add-in never ran.
            for (int i = 0; i < s_values.Length; ++i)
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(s_values[i][0]))
                    m_saved[i] = key.GetValue(s_values[i][1]);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.REGKEY_ROOT))
            {
                // With both values gone no licence is installed. Passing false makes a missing
                // value no error.
                key.DeleteValue(MlLicenseManager.REGVAL_TRIAL_START, false);
                key.DeleteValue(MlLicenseManager.REGVAL_KEY, false);
            }
        }

        public void Dispose()
        {
            // Restores in the same order as the snapshot, deleting values that did not exist
            // before the test.
            for (int i = 0; i < s_values.Length; ++i)
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(s_values[i][0]))
                    if (m_saved[i] == null)
                        key.DeleteValue(s_values[i][1], false);
                    else
                        key.SetValue(s_values[i][1], m_saved[i]);
            Thread.CurrentThread.CurrentUICulture = m_ui_culture;
            Connect.TraceEnabled = m_trace;
        }

        /// <summary>
        /// Searches the whole control tree under parent. Indexing [0] throws when nothing matches,
        /// so a renamed control fails the test at this call.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>Runs run while a timer hands each modal form, once, to handle.</summary>
        static void WithModals(Action<Form> handle, Action run)
        {
            // Forms already handed to handle. A form stays in OpenForms while it is shown and the
            // timer ticks every 100 ms, so without this set handle would run on the same form at
            // every tick.
            HashSet<Form> seen = new HashSet<Form>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                // A modal form's own message loop still dispatches this timer's ticks, which is
                // how handle reaches a dialog while run is blocked inside ShowDialog.
                timer.Tick += delegate
                {
                    // ToArray snapshots the list first, because handle may close forms and change
                    // OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f.Modal && f.Visible && seen.Add(f))
                            handle(f);
                };
                timer.Start();
                run();
            }
        }

        /// <summary>Presses the wizard's Next (Finish on the last page) `times` times.</summary>
        static void Next(Form wiz, int times)
        {
            WizardFooter footer = wiz.Controls.OfType<WizardFooter>().Single();
            // The post-decrement runs the body exactly times times: for 4, the test sees 4, 3, 2
            // and 1 before reaching 0.
            while (0 < times--)
                footer.NextButton.PerformClick();
        }

        /// <summary>
        /// Searches a book of `count` cells holding "old" in the results window and presses
        /// Replace, then Close; returns how many cells were replaced.
        /// </summary>
        static int Replace(int count, Action<Form> handle)
        {
            Excel.Application app = new Excel.Application();
            // For count 3 this builds cells A1, A2 and A3, each holding old.
            string cells = string.Concat(Enumerable.Range(1, count).Select(i => "<Cell Ref='A" + i + "' Text='old'/>"));
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "lic.xml", "<Sheet Name='S'>" + cells + "</Sheet>");
            SrcToProcess src = new SrcToProcess(false, book, true);
            // Every sheet's used range becomes a source, so the search covers each filled cell.
            foreach (Excel.Worksheet sheet in book.Sheets)
                src.AddRangeOnSheet(sheet, sheet.UsedRange);
            Rule rule = new Rule();
            rule.SearchType = Rule.SearchForMask.cells_values;
            rule.UseAdvIdx = (int)Rule.UseAdv.none;
            rule.Target = new Rule.FindWhat("old");
            rule.Value = new Rule.ReplaceWith("new");
            // Both texts are interpreted under the rule's own advanced mode, here none.
            rule.Target.InterpretAs(rule.UseAdvIdx);
            rule.Value.InterpretAs(rule.UseAdvIdx);
            RulesManager rules = new RulesManager();
            rules.Rules.Add(rule);

            using (WorkDlg dlg = new WorkDlg(new SandREngine(app, new SyncEvents()), new List<SrcToProcess> { src }, rules, false, true))
                WithModals(handle, () =>
                {
                    dlg.WorkClosing += delegate { };
                    Button replace = Find<Button>(dlg, "m_Replace");
                    dlg.Show();
                    // Replace stays disabled until the search ends. DoEvents pumps the messages
                    // that carry the search forward, and after 20 seconds the loop stops so the
                    // assert below fails instead of hanging.
                    for (DateTime end = DateTime.Now.AddSeconds(20); !replace.Enabled && DateTime.Now < end; )
                        Application.DoEvents();
                    Assert.True(replace.Enabled, "the search did not end");
                    // Lets the search's last progress reports, still queued, reach the closed
                    // progress dialog before Replace resets the stop flag they set.
                    for (DateTime end = DateTime.Now.AddMilliseconds(300); DateTime.Now < end; )
                        Application.DoEvents();
                    // The licence prompts that Replace and Close raise are answered through handle
                    // by WithModals' timer.
                    replace.PerformClick();
                    Find<Button>(dlg, "m_Close").PerformClick();
                });
            Excel.Worksheet ws = (Excel.Worksheet)book.Sheets[1];
            // Counts the cells now showing new. With 12 cells and a trial that stops after ten
            // items, this gives 10.
            return Enumerable.Range(1, count).Count(i => (string)ws.get_Range("A" + i, Type.Missing).Text == "new");
        }

        /// <summary>The add-in as Excel loads it.</summary>
        static Connect Attach(Excel.Application app)
        {
            // OnConnection and OnDisconnection take this array by ref, so it needs a variable even
            // though it is empty.
            Array custom = new object[0];
            Connect c = new Connect();
            // ext_cm_AfterStartup connects the add-in as if it were loaded into an Excel that is
            // already running.
            c.OnConnection(app, ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);
            return c;
        }

        static void Detach(Connect c)
        {
            Array custom = new object[0];
            c.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        /// <summary>Presses About on the add-in's bar; returns the licence line About shows.</summary>
        static string About(Excel.Application app)
        {
            // The help popup is the bar's second control, About its second item.
            CommandBarControls help = ((CommandBarPopup)app.CommandBars[1].Controls[2]).Controls;
            string shown = null;
            // Executes the About item. The handler casts the first new modal form to MyAbout,
            // which throws if some other form comes first. shown stays null if no form appears.
            WithModals(f => { shown = ((MyAbout)f).Controls["m_LicenseLabel"].Text; f.Close(); }, ((CommandBarButton)help[2]).Execute);
            return shown;
        }

        /// <summary>The trial start date as the licence code stores it, `days` days ago.</summary>
        static void TrialStarted(int days)
        {
            // For days 3, this stores today minus three days in DATE_FORMAT. The invariant culture
            // keeps the stored text independent of the thread's culture.
            Utils.SetOptionToRegistry(Constants.REGKEY_ROOT, MlLicenseManager.REGVAL_TRIAL_START,
                DateTime.Today.AddDays(-days).ToString(MlLicenseManager.DATE_FORMAT, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void FirstReplacementShowsStartWizardWhoseTrialReplacesTen()
        {
            // No language stored yet, and Excel's UI culture the invariant one, whose resources are Russian.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.REGKEY_ROOT))
                key.DeleteValue(Constants.REGVAL_LANGUAGE, false);
            // With no stored language, the add-in's language follows this culture.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            Excel.Application app = new Excel.Application();
            Connect c = Attach(app);
            int wizards = 0, notices = 0;
            bool opened_in_russian = false, reopened_in_english = false;
            int replaced = Replace(12, f =>
            {
                if (f is MyStartWizard)
                {
                    RadioButton en = Find<RadioButton>(f, "m_EnglishRadio");
                    // On its first showing the wizard should open in Russian.
                    if (++wizards == 1)
                    {
                        // Choosing English closes the wizard, and GetLicense shows it again. It is
                        // chosen from a timer of its own: WithModals' timer, which closes the notice
                        // the choice brings, does not tick again until this tick ends.
                        opened_in_russian = Find<RadioButton>(f, "m_RussianRadio").Checked;
                        if (!opened_in_russian)
                        {
                            f.Close();      // choosing English would change nothing, and the wizard would wait
                            return;
                        }
                        // This one-shot timer disposes itself on its first tick, so English is
                        // checked exactly once.
                        Timer choose = new Timer { Interval = 1 };
                        choose.Tick += delegate { choose.Dispose(); en.Checked = true; };
                        choose.Start();
                        return;
                    }
                    // On its second showing, English should already be selected.
                    reopened_in_english = en.Checked;
                    // Four presses walk the wizard to its last page and press Finish there, which
                    // the asserts below show starts a trial.
                    Next(f, 4);
                }
                else
                {
                    // The language notice, then the trial limit notice: before item 1, after
                    // item 10, and at Close.
                    ++notices;
                    // Closing each notice lets the blocked code carry on.
                    f.Close();
                }
            });
            Assert.Equal(2, wizards);
            Assert.True(opened_in_russian);
            Assert.True(reopened_in_english);
            // One language notice plus three trial-limit notices.
            Assert.Equal(4, notices);
            Assert.Equal(10, replaced);
            MlLicense lic = MlLicenseManager.LoadLicense();
            Assert.Equal(LicenseType.Trial, lic.LicenseType);
            // The trial started today, so no activity days have passed.
            Assert.Equal(0, lic.ActivityDays);
            // The next dialog comes in English, and English is stored for the next start.
            Assert.Equal("Trial period: " + MlLicenseManager.TrialPeriod + " days left.", About(app));
            // Disconnecting is followed by the check that English is stored for the next start.
            Detach(c);
            Assert.Equal("en-US", Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_LANGUAGE, ""));
        }

        [Fact]
        public void AboutShowsTheLicenceState()
        {
            // English stored, so About's label texts can be compared below.
            Utils.SetOptionToRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_LANGUAGE, "en-US");
            Excel.Application app = new Excel.Application();
            Connect c = Attach(app);
            try
            {
                Assert.Equal("No license is installed.", About(app));
                TrialStarted(3);
                Assert.Equal("Trial period: " + (MlLicenseManager.TrialPeriod - 3) + " days left.", About(app));
                // One day past TrialPeriod counts as ended.
                TrialStarted(MlLicenseManager.TrialPeriod + 1);
                Assert.Equal("The trial period has ended.", About(app));
            }
            finally
            {
                // Detaches even when an assert fails, so the next test's Excel does not share this
                // add-in.
                Detach(c);
            }
        }

        [Fact]
        public void ExpiredTrialGivesNoLicenseAndReplacesNothing()
        {
            // One day past the trial period.
            TrialStarted(MlLicenseManager.TrialPeriod + 1);
            int end_wizards = 0, others = 0;
            // A single cell is enough: the expired trial should stop all replacing.
            int replaced = Replace(1, f =>
            {
                if (f is MyEndWizard)
                    ++end_wizards;
                else
                    ++others;
                f.Close();
            });
            // Replace and Close each ask for the licence.
            Assert.Equal(2, end_wizards);
            Assert.Equal(0, others);
            Assert.Equal(0, replaced);
            // ActivityDays counts the days since the stored trial start: TrialPeriod + 1.
            Assert.Equal(MlLicenseManager.TrialPeriod + 1, MlLicenseManager.LoadLicense().ActivityDays);
        }

        [Fact]
        public void KeyIsRefusedByRegistrationAndByStartWizard()
        {
            int notices = 0;
            Action<Form> close_notice = f => { ++notices; f.Close(); };
            using (MyRegistration reg = new MyRegistration())
            {
                reg.Show();
                Find<TextBox>(reg, "m_KeyText").Text = "ABCD-EFGH-1234";
                // OK with a refused key shows one notice and keeps the form open with no
                // DialogResult.
                WithModals(close_notice, Find<Button>(reg, "m_OK").PerformClick);
                Assert.Equal(1, notices);
                Assert.True(reg.Visible);
                Assert.Equal(DialogResult.None, reg.DialogResult);
            }
            using (MyStartWizard wiz = new MyStartWizard())
            {
                wiz.Show();
                // Three presses reach the page with the key entry.
                Next(wiz, 3);
                Find<CheckBox>(wiz, "enterKey").Checked = true;
                Find<TextBox>(wiz, "registrationKey").Text = "ABCD-EFGH-1234";
                // The next press checks the key, shows the second notice and leaves the wizard on
                // its page.
                WithModals(close_notice, () => Next(wiz, 1));
                Assert.Equal(2, notices);
                Assert.True(wiz.Visible);
                Assert.Equal(WizardResultEnum.Cancel, wiz.WizardResult);
            }
            // Neither a key nor a trial was installed.
            Assert.Null(MlLicenseManager.LoadLicense());
            // The constructor created this key, so OpenSubKey finds it and key is not null.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.REGKEY_ROOT))
                Assert.Null(key.GetValue(MlLicenseManager.REGVAL_TRIAL_START) ?? key.GetValue(MlLicenseManager.REGVAL_KEY));
        }

        static readonly string[] s_boxes = { "m_RegexTaggedCheck", "m_CopyOpenedCheck", "m_ModeWarningCheck", "m_FormulasXorValuesCheck", "m_TraceCheck" };

        /// <summary>
        /// Reads each option with default -1 and joins them. For example, values 0, 1, 0, 1, 0 give
        /// "01010", and five missing values give "-1-1-1-1-1".
        /// </summary>
        static string Stored()
        {
            // The values behind s_boxes, in the same order.
            return string.Concat(s_values.Skip(3).Select(v => Utils.GetOptionFromRegistry(v[0], v[1], -1).ToString()));
        }

        /// <summary>Opens Settings, flips every box and presses `button`; returns the boxes as read.</summary>
        static string FlipSettings(string button)
        {
            string read = "";
            using (SettingsDlg dlg = new SettingsDlg())
                WithModals(f =>
                {
                    foreach (string name in s_boxes)
                    {
                        CheckBox box = Find<CheckBox>(f, name);
                        read += box.Checked ? "1" : "0";
                        box.Checked = !box.Checked;
                    }
                    Find<Button>(f, button).PerformClick();
                }, () => dlg.ShowDialog());
            return read;
        }

        [Fact]
        public void SettingsWritesItsBoxesOnOkOnly()
        {
            // (i + 1) % 2 gives 0, 1, 0, 1, 0 for i = 3 to 7, so the boxes expect "01010".
            for (int i = 3; i < s_values.Length; ++i)
                Utils.SetOptionToRegistry(s_values[i][0], s_values[i][1], (i + 1) % 2);
            // Kept false to match the stored trace value of 0.
            Connect.TraceEnabled = false;
            Assert.Equal("01010", Stored());

            // OK writes the flipped boxes and turns the trace flag on.
            Assert.Equal("01010", FlipSettings("m_OK"));
            Assert.Equal("10101", Stored());
            Assert.True(Connect.TraceEnabled);

            // Cancel loads the written state, flips it and stores nothing, so the registry and
            // trace flag stay as OK left them.
            Assert.Equal("10101", FlipSettings("m_Cancel"));
            Assert.Equal("10101", Stored());
            Assert.True(Connect.TraceEnabled);
        }
    }
}
