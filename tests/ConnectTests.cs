/*
 * Connects the add-in class Connect to an Excel application through OnConnection, drives its
 * command bar and wizard as a user would, and checks the dialogs each button opens, the ribbon
 * XML's callbacks and images, the language switch, disconnection and the standalone mode. The
 * constructor stores the registry language value and the bar-position file, then sets English and
 * deletes the file. Dispose disconnects every Connect a test left attached and then restores both.
 * Buttons and wizard steps block in modal loops, so Windows Forms timers ticking on the same
 * thread answer or close each dialog that opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using PelriRia.TabWizard;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using R = RenreVex.Properties.Resources;

namespace RenreVex.Tests
{
    /// <summary>The add-in connected to a stand-in Excel: its bar, its buttons and their jobs, the ribbon
    /// callbacks, the language, disconnection and the standalone mode.</summary>
    public class ConnectTests : IDisposable
    {
        /// <summary>
        /// Disconnection writes the bar's position to this file and the next connection reads it
        /// back, so its bytes are saved and restored around every test.
        /// </summary>
        static readonly string PosFile = Constants.APP_DATA_PATH + @"\CmdBarPosition.xml";
        /// <summary>
        /// Captured when the test instance is built so that Dispose resets the thread's UI culture,
        /// whatever a language switch left set.
        /// </summary>
        readonly CultureInfo m_saved_ui = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Null when the registry held no language value; Dispose then deletes the value instead of
        /// writing one.
        /// </summary>
        readonly object m_saved_lang;
        /// <summary>
        /// Null when no position file existed before the test, which tells Dispose to delete the
        /// file rather than rewrite it.
        /// </summary>
        readonly byte[] m_saved_pos;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own application with
        /// no bars or books from another test.
        /// </summary>
        readonly Excel.Application m_app = new Excel.Application();
        /// <summary>
        /// Each Connect that Attach made and Detach has not yet removed; Dispose disconnects
        /// whatever is still listed.
        /// </summary>
        readonly List<Connect> m_connected = new List<Connect>();

        public ConnectTests()
        {
            // Runs before any Connect exists; OpenWizard's SingleOrDefault throws if two wizards
            // are listed in Application.OpenForms.
            TestBooks.CloseForms();
            // Every test starts in English with no stored bar position; both are put back afterwards.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.REGKEY_ROOT))
            {
                m_saved_lang = key.GetValue(Constants.REGVAL_LANGUAGE);
                key.SetValue(Constants.REGVAL_LANGUAGE, "en-US");
            }
            // Read before the delete below, so the exact bytes can be written back afterwards.
            m_saved_pos = File.Exists(PosFile) ? File.ReadAllBytes(PosFile) : null;
            File.Delete(PosFile);
        }

        public void Dispose()
        {
            // Iterates a copy, because Detach removes each item from m_connected and changing a
            // list inside its own foreach throws.
            foreach (Connect c in m_connected.ToArray())
                Detach(c);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.REGKEY_ROOT))
            {
                // Passing false makes DeleteValue do nothing when the value is already gone.
                if (m_saved_lang == null) key.DeleteValue(Constants.REGVAL_LANGUAGE, false);
                else key.SetValue(Constants.REGVAL_LANGUAGE, m_saved_lang);
            }
            if (m_saved_pos == null) File.Delete(PosFile);
            else File.WriteAllBytes(PosFile, m_saved_pos);
            Thread.CurrentThread.CurrentUICulture = m_saved_ui;
        }

        /// <summary>
        /// Connects with an empty custom array; the mode decides the run: AfterStartup builds the
        /// bar, and External opens the wizard at once.
        /// </summary>
        Connect Attach(ext_ConnectMode mode)
        {
            Array custom = new object[0];
            Connect c = new Connect();
            // The custom array goes by reference because the IDTExtensibility2 signature declares
            // it that way.
            c.OnConnection(m_app, mode, null, ref custom);
            m_connected.Add(c);
            return c;
        }

        void Detach(Connect c)
        {
            Array custom = new object[0];
            // Removed before disconnecting, so a Connect whose OnDisconnection throws is not
            // disconnected a second time by Dispose.
            m_connected.Remove(c);
            c.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        static CommandBarControl Find(CommandBarControls controls, string caption)
        {
            // Single throws when no control, or more than one, has the caption, so every lookup
            // also checks that captions are unique within that collection.
            return controls.Cast<CommandBarControl>().Single(c => c.Caption == caption);
        }

        /// <summary>Presses a button as Excel does; a timer closes every modal dialog the press opens,
        /// and their type names are returned.</summary>
        static List<string> Press(CommandBarControl button)
        {
            List<Form> seen = new List<Form>();
            // A Windows Forms timer ticks through the message loop, which a modal dialog's loop
            // also pumps, so ticks keep firing while Execute is blocked.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += delegate
                {
                    // A closed form may stay listed until its modal loop ends: it counts once.
                    Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !seen.Contains(f));
                    // Closing the newest unseen modal form ends its ShowDialog; once every dialog
                    // is closed, Execute returns.
                    if (modal != null) { seen.Add(modal); modal.Close(); }
                };
                timer.Start();
                ((CommandBarButton)button).Execute();
            }
            // Type names in the order the dialogs were closed; the list is empty when the press
            // opened none.
            return seen.Select(f => f.GetType().Name).ToList();
        }

        static SandRWizard OpenWizard()
        {
            // Null when no wizard is open, which lets the disconnection test check that its wizard
            // closed.
            return Application.OpenForms.OfType<SandRWizard>().SingleOrDefault();
        }

        /// <summary>Whether a drop-down of the wizard's tool strips holds an item named after the book.</summary>
        static bool ListsBook(Control c, string book)
        {
            ToolStrip strip = c as ToolStrip;
            // DropDownItems.ContainsKey matches items by Name, so the wizard must name each book's
            // item after its full path.
            if (strip != null && strip.Items.OfType<ToolStripDropDownItem>().Any(i => i.DropDownItems.ContainsKey(book)))
                return true;
            // Recurses through every child control, so tool strips at any depth are searched.
            return c.Controls.Cast<Control>().Any(k => ListsBook(k, book));
        }

        [Fact]
        public void EachBarButtonReachesItsJob()
        {
            using (TestBooks.FakeRundll32 rundll = new TestBooks.FakeRundll32())
            {
                // AfterStartup mode builds the command bar at once, which the lookups below need.
                Attach(ext_ConnectMode.ext_cm_AfterStartup);
                CommandBar bar = m_app.CommandBars[R.STR_CMD_BAR];
                Assert.True(bar.Visible);
                CommandBarControls help = ((CommandBarPopup)Find(bar.Controls, R.STR_POPUP_HELP)).Controls;
                CommandBarControls lang = ((CommandBarPopup)Find(help, R.STR_POPUP_LANG)).Controls;
                // Each language button's Tag carries the two-letter code that the switch uses.
                Assert.Equal("en", Find(lang, R.STR_BTN_ENGLISH).Tag);
                Assert.Equal("ru", Find(lang, R.STR_BTN_RUSSIAN).Tag);

                // The main button opens the wizard, which then hears of the books Excel opens.
                Assert.Empty(Press(Find(bar.Controls, R.STR_BTN_MAIN)));
                SandRWizard wiz = OpenWizard();
                Assert.True(wiz.Visible);
                // The book is opened after the wizard is showing, so finding it listed shows that
                // the wizard follows books opened later.
                Excel.Workbook book = TestBooks.Open(m_app, TestBooks.NewFolder(), "b.xml", "<Sheet Name=\"S\"/>");
                Assert.True(ListsBook(wiz, book.FullName));

                Assert.Equal(new[] { "MyAbout" }, Press(Find(help, R.STR_BTN_ABOUT)));
                Assert.Equal(new[] { "MyRegistration" }, Press(Find(help, R.STR_BTN_REGISTER)));
                Assert.Equal(new[] { "SettingsDlg" }, Press(Find(help, R.STR_BTN_SETTINGS)));
                // No program opens addresses on this machine: the homepage's Process.Start fails.
                Assert.Throws<Win32Exception>(() => Press(Find(help, R.STR_BTN_HOMEPAGE)));

                // Expected start of the command line: the shim DLL from the add-in assembly's own
                // folder with its entry point and name argument.
                string shim = Path.GetDirectoryName(typeof(Connect).Assembly.Location) + "\\RenreVexShim.dll _ShowWnd@16 -n=RenreVex ";
                Press(Find(help, R.STR_BTN_HELP));
                // Only the prefix is compared; the rest of the line must end with the help topic's
                // number.
                Assert.Equal(shim, rundll.Lines(1)[0].Substring(0, shim.Length));
                // The topic is passed as the integer value of HelpTopicIdx, so reordering that
                // enum changes the pages opened.
                Assert.EndsWith("-t=" + (int)HelpTopicIdx.intro, rundll.Lines(1)[0]);
                Press(Find(help, R.STR_BTN_LICENSE));
                // The second press adds a second command line, read at index 1.
                Assert.EndsWith("-t=" + (int)HelpTopicIdx.license, rundll.Lines(2)[1]);
            }
        }

        [Fact]
        public void RibbonNamesOnlyCallbacksConnectHas()
        {
            XDocument ui = XDocument.Parse(R.STR_RIBBON_XML);
            // Ribbon callback attributes are recognised by name: loadImage, or names starting with
            // "on" or "get", such as onAction or getLabel.
            List<XAttribute> callbacks = ui.Descendants().Attributes().Where(a => a.Name.LocalName == "loadImage"
                || a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get")).ToList();
            Assert.NotEmpty(callbacks);
            foreach (XAttribute a in callbacks)
            {
                // Office calls loadImage(string), onAction(IRibbonControl) and getX(IRibbonControl) returning a string.
                bool load = a.Name.LocalName == "loadImage";
                // Only public instance methods count, because Office finds callbacks by name at
                // run time.
                MethodInfo m = typeof(Connect).GetMethod(a.Value, BindingFlags.Public | BindingFlags.Instance);
                Assert.True(m != null, a.Value);
                // The expected return type is chosen by attribute: loadImage gives IPictureDisp,
                // onAction gives void, and any getX gives string.
                Assert.Equal(load ? typeof(stdole.IPictureDisp) : a.Name.LocalName == "onAction" ? typeof(void) : typeof(string), m.ReturnType);
                Assert.Equal(new[] { load ? typeof(string) : typeof(IRibbonControl) }, m.GetParameters().Select(p => p.ParameterType));
            }
            // Exactly the two language controls call OnLanguage; sorting the ids makes the check
            // independent of document order.
            Assert.Equal(new[] { "Help.Language.Eng", "Help.Language.Rus" }, ui.Descendants()
                .Where(e => (string)e.Attribute("onAction") == "OnLanguage").Select(e => (string)e.Attribute("id")).OrderBy(s => s));
            // Every IMGID_ field is read with GetValue(null), and each image attribute in the
            // ribbon must name one of these values.
            string[] images = typeof(Connect).GetFields().Where(f => f.Name.StartsWith("IMGID_")).Select(f => (string)f.GetValue(null)).ToArray();
            foreach (XAttribute image in ui.Descendants().Attributes("image"))
                Assert.Contains(image.Value, images);
        }

        [Fact]
        public void RibbonImagesAreCutFromTheIcons()
        {
            // GetImageByName gives each image its own size: 32×32 for the main image and 64×64 for
            // the settings one.
            Assert.Equal(new Size(32, 32), Connect.GetImageByName(Connect.IMGID_MAIN).Size);
            Assert.Equal(new Size(64, 64), Connect.GetImageByName(Connect.IMGID_SETTINGS).Size);
        }

        [Fact]
        public void LanguageSwitchReachesNextDialogAndNextConnection()
        {
            CultureInfo ru = new CultureInfo("ru-RU");
            Connect c = Attach(ext_ConnectMode.ext_cm_AfterStartup);
            CommandBar bar = m_app.CommandBars[R.STR_CMD_BAR];
            CommandBarControls help = ((CommandBarPopup)Find(bar.Controls, R.STR_POPUP_HELP)).Controls;
            CommandBarControls lang = ((CommandBarPopup)Find(help, R.STR_POPUP_LANG)).Controls;
            // Taken while English resources are current, before the switch changes which strings
            // the resources return.
            string en_caption = R.STR_BTN_MAIN;

            // Choosing the language in use changes nothing; another one is announced.
            Assert.Empty(Press(Find(lang, R.STR_BTN_ENGLISH)));
            Assert.Equal(new[] { "MessageBoxForm" }, Press(Find(lang, R.STR_BTN_RUSSIAN)));

            // The bar keeps its English caption until the next connection, so the main button is
            // still found by it.
            Press(Find(bar.Controls, en_caption));
            // The title of the next wizard is compared with the form's Russian "$this.Text"
            // resource.
            string ru_title = new ComponentResourceManager(typeof(SandRWizard)).GetString("$this.Text", ru);
            // Guards the next check: if both titles were equal, a wizard still in English would
            // pass.
            Assert.NotEqual(new ComponentResourceManager(typeof(SandRWizard)).GetString("$this.Text", new CultureInfo("en")), ru_title);
            Assert.Equal(ru_title, OpenWizard().Text);

            Detach(c);
            Attach(ext_ConnectMode.ext_cm_AfterStartup);
            // CommandBarControls are indexed from 1, so this is the bar's first control, the main
            // button, now built with the Russian caption.
            Assert.Equal(R.ResourceManager.GetString("STR_BTN_MAIN", ru), m_app.CommandBars[R.STR_CMD_BAR].Controls[1].Caption);
            Assert.NotEqual(en_caption, m_app.CommandBars[R.STR_CMD_BAR].Controls[1].Caption);
        }

        [Fact]
        public void DisconnectionClosesFormsRemovesBarAndKeepsItsPosition()
        {
            Connect c = Attach(ext_ConnectMode.ext_cm_AfterStartup);
            CommandBar bar = m_app.CommandBars[R.STR_CMD_BAR];
            Press(Find(bar.Controls, R.STR_BTN_MAIN));
            // The left edge, row 3 and top 40 are set now so that the next connection shows
            // whether all three were stored.
            bar.Position = MsoBarPosition.msoBarLeft;
            bar.RowIndex = 3;
            bar.Top = 40;

            Detach(c);
            Assert.Null(OpenWizard());
            // The add-in's bar is the only bar in this application, so a count of zero means it
            // was deleted.
            Assert.Equal(0, m_app.CommandBars.Count);

            Attach(ext_ConnectMode.ext_cm_AfterStartup);
            bar = m_app.CommandBars[R.STR_CMD_BAR];
            // Compared as one array so that a single failure reports all four values together.
            Assert.Equal(new object[] { MsoBarPosition.msoBarLeft, 3, 40, true }, new object[] { bar.Position, bar.RowIndex, bar.Top, bar.Visible });
        }

        /// <summary>
        /// A mutex is owned by a thread and the owner can take it again, so only another thread can
        /// tell whether Connect holds it; WaitOne(0) answers without waiting.
        /// </summary>
        static bool OtherThreadAcquiresDisconnectMutex()
        {
            bool got = false;
            Thread t = new Thread(() =>
            {
                using (Mutex m = new Mutex(false, Constants.MUTEX_DISCONNECT))
                {
                    got = m.WaitOne(0);
                    // Released at once, so the add-in can still take the mutex later in the test.
                    if (got) m.ReleaseMutex();
                }
            });
            t.Start();
            t.Join();
            return got;
        }

        [Fact]
        public void StandaloneOpensWizardAndOnCancelClosesBooksAndReleasesMutex()
        {
            // A book open before the standalone run starts, which closing the wizard must close as
            // well.
            TestBooks.Open(m_app, TestBooks.NewFolder(), "a.xml", "<Sheet Name=\"S\"/>");
            // External mode opens the wizard without a button press.
            Attach(ext_ConnectMode.ext_cm_External);
            SandRWizard wiz = OpenWizard();
            Assert.True(wiz.Visible);
            // The disconnect mutex stays held for as long as the standalone wizard is open.
            Assert.False(OtherThreadAcquiresDisconnectMutex());

            wiz.Close();
            Assert.Equal(0, m_app.Workbooks.Count);
            Assert.True(OtherThreadAcquiresDisconnectMutex());
        }

        static T FindIn<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; a missing name makes the [0] throw, which fails the test.
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>Runs run while a timer answers each modal dialog it opens, once: a file dialog
        /// with the file path, the rule dialog with the rule "old" to "new", a warning with OK, the
        /// renamed copies' question with the choice named copies and OK; any other is closed.</summary>
        static void Answering(string path, Action run, string copies = null)
        {
            List<Form> seen = new List<Form>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // Unlike Press, this also requires Visible, so a dialog is answered only once
                    // it is showing.
                    Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                    if (modal == null) return;
                    seen.Add(modal);
                    if (modal is AddRuleDlg)
                    {
                        FindIn<ComboBox>(modal, "m_FindCombo").Text = "old";
                        FindIn<ComboBox>(modal, "m_ReplaceCombo").Text = "new";
                        FindIn<Button>(modal, "m_OK").PerformClick();
                    }
                    else if (modal.GetType().DeclaringType == typeof(CommonDialog))
                        TestBooks.AnswerFileDialog(modal, path);
                    else if (modal is InfoDlg || modal is SaveAndCloseDlg)
                    {
                        // copies names the radio button to check; it is needed only by the tests
                        // that reach this dialog.
                        if (modal is SaveAndCloseDlg)
                            FindIn<RadioButton>(modal, copies).Checked = true;
                        FindIn<Button>(modal, "m_OK").PerformClick();
                    }
                    else
                        modal.Close();
                };
                timer.Start();
                // run executes on this thread, so the timer's ticks arrive from inside its modal
                // loops.
                run();
            }
        }

        /// <summary>Walks the wizard Connect has open, in search-and-replace mode with the backup box
        /// as given, the book added through Add Book's file dialog and one rule added through Add
        /// Rule, to Finish (call it inside Answering). Returns the results window Finish opens once its
        /// search has ended.</summary>
        static WorkDlg FinishWizard(bool backup)
        {
            SandRWizard wiz = OpenWizard();
            // The footer's Next button is reused for every step, and the same button ends the
            // wizard on the last page.
            Button next = wiz.Controls.OfType<WizardFooter>().Single().NextButton;
            next.PerformClick();                                  // info -> mode
            // Set while the mode page is shown, before leaving it.
            FindIn<CheckBox>(wiz, "m_MakeBakupCheck").Checked = backup;
            next.PerformClick();                                  // mode -> sources
            ((ToolStripSplitButton)FindIn<ToolStrip>(wiz, "m_SourcesToolStrip").Items["m_AddBook"]).PerformButtonClick();
            next.PerformClick();                                  // sources -> rules
            FindIn<ToolStrip>(wiz, "m_RulesToolStrip").Items["m_AddRule"].PerformClick();
            next.PerformClick();                                  // rules -> finish
            next.PerformClick();                                  // Finish
            WorkDlg work = Application.OpenForms.OfType<WorkDlg>().Single();
            Button replace = FindIn<Button>(work, "m_Replace");
            // Pumps messages for up to 20 s; the results window enables Replace once its search
            // has ended.
            for (DateTime end = DateTime.Now.AddSeconds(20); !replace.Enabled && DateTime.Now < end; )
                Application.DoEvents();
            Assert.True(replace.Enabled, "the search did not end");
            return work;
        }

        [Fact]
        public void ReplaceLeavesBackupWithOldContentBesideTheBookOnlyWhenAsked()
        {
            Attach(ext_ConnectMode.ext_cm_AfterStartup);
            TestBooks.WithTrial(() =>
            {
                // Two passes, with and without the backup box, each in a fresh folder, so that
                // only this pass's files are counted.
                foreach (bool backup in new[] { true, false })
                {
                    string dir = TestBooks.NewFolder();
                    string path = TestBooks.Write(dir, "b.xml", "<Sheet Name=\"S\"><Cell Ref=\"A1\" Text=\"old\"/></Sheet>");
                    Press(Find(m_app.CommandBars[R.STR_CMD_BAR].Controls, R.STR_BTN_MAIN));
                    // Close replaces the checked matches, answering the trial notice, and saves the book.
                    Answering(path, () => FindIn<Button>(FinishWizard(backup), "m_Close").PerformClick());
                    Assert.Contains("\"new\"", File.ReadAllText(path));
                    // Every file in the folder except the book itself, which is only a backup when
                    // one was asked for.
                    string[] others = Directory.GetFiles(dir).Where(f => f != path).ToArray();
                    if (backup)
                    {
                        // The backup's name starts with the book's name b and "-bak-".
                        Assert.StartsWith("b-bak-", Path.GetFileName(Assert.Single(others)));
                        Assert.Contains("\"old\"", File.ReadAllText(others[0]));
                    }
                    else
                        Assert.Empty(others);
                }
            });
        }

        [Fact]
        public void RenamedCopyAsksAtCloseWhereTheReplacementGoes()
        {
            Attach(ext_ConnectMode.ext_cm_AfterStartup);
            // A book of the same name is open, so the wizard opens a renamed copy of the file.
            TestBooks.Open(m_app, TestBooks.NewFolder(), "b.xml", "<Sheet Name=\"S\"/>");
            TestBooks.WithTrial(() =>
            {
                // The radio button the close question is answered with: update the original, or
                // keep the copy.
                foreach (string copies in new[] { "m_UpdateOriginalRadio", "m_LeaveCopyRadio" })
                {
                    string dir = TestBooks.NewFolder();
                    string path = TestBooks.Write(dir, "b.xml", "<Sheet Name=\"S\"><Cell Ref=\"A1\" Text=\"old\"/></Sheet>");
                    Press(Find(m_app.CommandBars[R.STR_CMD_BAR].Controls, R.STR_BTN_MAIN));
                    Answering(path, () =>
                    {
                        WorkDlg work = FinishWizard(false);
                        FindIn<Button>(work, "m_Replace").PerformClick();
                        FindIn<Button>(work, "m_Close").PerformClick();
                    }, copies);
                    // The copy is closed; the original holds the replacement, or, with the copies
                    // kept, is left as it was and the copy beside it (a longer name) holds it.
                    Assert.Equal(1, m_app.Workbooks.Count);
                    // Sorted by path length, so the original (shorter name) comes first and a kept
                    // copy second.
                    string[] files = Directory.GetFiles(dir).OrderBy(f => f.Length).ToArray();
                    Assert.Equal(copies == "m_LeaveCopyRadio" ? new[] { "old", "new" } : new[] { "new" },
                        files.Select(f => File.ReadAllText(f).Contains("\"new\"") ? "new" : "old"));
                }
            });
        }

        [Fact]
        public void StandaloneEndsWhenResultsWindowClosesClosingTheBookItOpened()
        {
            // The file is only written, not opened; the wizard opens it through its own file
            // dialog.
            string path = TestBooks.Write(TestBooks.NewFolder(), "a.xml", "<Sheet Name=\"S\"><Cell Ref=\"A1\" Text=\"old\"/></Sheet>");
            Attach(ext_ConnectMode.ext_cm_External);
            WorkDlg work = null;
            Answering(path, () => work = FinishWizard(false));
            // While the results window is open, the book the wizard opened is the only one.
            Assert.Equal(path, m_app.Workbooks.Cast<Excel.Workbook>().Single().FullName);
            Assert.False(OtherThreadAcquiresDisconnectMutex());

            // Closing the results window ends the standalone run: the book closes and the mutex is
            // released.
            work.Close();
            Assert.Equal(0, m_app.Workbooks.Count);
            Assert.True(OtherThreadAcquiresDisconnectMutex());
        }
    }
}
