/*
 * Tests the search engine on workbooks that TestBooks.Open builds from XML descriptions, both
 * directly and through the results window. MakeRule builds a rule as the rule dialog does,
 * WholeBook turns every sheet's used range into one source, and Search runs a searcher over it and
 * returns the engine's summary of what it found. SearchInWindow shows a WorkDlg instead and pumps
 * messages until its Close button is enabled, while a watchdog thread ends a hung search. The
 * tests check which kinds each mask flag reaches, how each match mode matches and replaces, how
 * many results are listed, cancellation, and selecting a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using M = RenreVex.Rule.SearchForMask;
using Timer = System.Windows.Forms.Timer;

namespace RenreVex.Tests
{
    /// <summary>
    /// Each test creates its own Excel application and books, so no search sees another test's
    /// data.
    /// </summary>
    public class EngineTests
    {
        public EngineTests()
        {
            // Runs before each test, because SearchInWindow and the cancel timer look up forms by
            // type in Application.OpenForms.
            TestBooks.CloseForms();
        }

        // "zap" once in every kind the search looks at. A1 shows "zap" but its formula lacks it;
        // A2's formula holds it but it shows 3.
        const string ALL_KINDS = @"
<Sheet Name='Data' OnEntry='zap_macro'>
  <Cell Ref='A1' Formula='=""za""&amp;""p""' Text='zap'/>
  <Cell Ref='A2' Formula='=LEN(""zap"")' Number='3'/>
  <Comment Ref='A1' Text='zap note'/>
  <Hyperlink Ref='A2' Address='http://zap.example/'/>
  <Shape Name='Box 1' Text='zap shape'/>
  <PageSetup><CenterHeader>zap head</CenterHeader><CenterFooter>zap foot</CenterFooter></PageSetup>
</Sheet>
<BuiltinProperty Name='Title' Value='zap title'/>
<CustomProperty Name='Client' Value='zap inc'/>
<Link Source='C:\zap\other.xls'/>";

        /// <summary>
        /// find and repl are read according to adv: none is literal, and wildcards and regexp give
        /// patterns with groups.
        /// </summary>
        static Rule MakeRule(string find, string repl, Rule.UseAdv adv, M mask, bool match_case = false, bool whole = false)
        {
            // As the rule dialog's SaveRule builds a rule.
            Rule rule = new Rule();
            rule.SearchType = mask;
            rule.MatchCase = match_case;
            rule.MatchWholeWord = whole;
            rule.UseAdvIdx = (int)adv;
            rule.Target = new Rule.FindWhat(find);
            rule.Value = new Rule.ReplaceWith(repl);
            // Target and Value are interpreted only after both are set, using the mode index that
            // was just stored.
            rule.Target.InterpretAs(rule.UseAdvIdx);
            rule.Value.InterpretAs(rule.UseAdvIdx);
            return rule;
        }

        /// <summary>A whole-book source as the wizard makes it on OK.</summary>
        static List<SrcToProcess> WholeBook(Excel.Workbook book, bool search_only)
        {
            SrcToProcess src = new SrcToProcess(search_only, book, true);
            // Only each sheet's used range is added; cells outside it are never searched.
            foreach (Excel.Worksheet sheet in book.Sheets)
                src.AddRangeOnSheet(sheet, sheet.UsedRange);
            return new List<SrcToProcess> { src };
        }

        static List<IFound> Search(Excel.Workbook book, RulesManager rules)
        {
            SandREngine engine = new SandREngine(book.Application, new SyncEvents());
            // The list is taken right after DoIt returns, so Search suits only runs that have
            // ended by then.
            engine.MakeSearcher(WholeBook(book, true), rules).DoIt();
            // A copy of the summary, so callers can keep it after the engine is gone.
            return new List<IFound>(engine.FoundItems.Summary);
        }

        /// <summary>
        /// Each mask flag with the result type it must produce; both cell flags give FoundCell, so
        /// the A1/A2 checks below tell them apart.
        /// </summary>
        static readonly KeyValuePair<M, Type>[] s_kinds =
        {
            new KeyValuePair<M, Type>(M.cells_formulas, typeof(FoundCell)),
            new KeyValuePair<M, Type>(M.cells_values, typeof(FoundCell)),
            new KeyValuePair<M, Type>(M.comments, typeof(FoundComment)),
            new KeyValuePair<M, Type>(M.hyperlinks, typeof(FoundHyperlink)),
            new KeyValuePair<M, Type>(M.shapes, typeof(FoundShape)),
            new KeyValuePair<M, Type>(M.headers, typeof(FoundHeader)),
            new KeyValuePair<M, Type>(M.footers, typeof(FoundFooter)),
            new KeyValuePair<M, Type>(M.worksheet, typeof(FoundWorksheet)),
            new KeyValuePair<M, Type>(M.builtin_prop, typeof(FoundBuiltinProp)),
            new KeyValuePair<M, Type>(M.custom_prop, typeof(FoundCustomProp)),
            new KeyValuePair<M, Type>(M.links, typeof(FoundLink)),
        };

        [Fact]
        public void SearchFindsEachSelectedKindAndNoOther()
        {
            Excel.Application app = new Excel.Application();
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "kinds.xml", ALL_KINDS);

            // Every kind alone: one item of that kind and nothing else.
            foreach (KeyValuePair<M, Type> kind in s_kinds)
            {
                RulesManager rules = new RulesManager();
                // An empty replacement is enough, because only the search runs here.
                rules.Rules.Add(MakeRule("zap", "", Rule.UseAdv.none, kind.Key));
                List<IFound> found = Search(book, rules);
                // The failure message lists the type and location of each item found, for the kind
                // that failed.
                Assert.True(found.Count == 1, kind.Key + ": " + string.Join(", ", found.Select(f => f.GetType().Name + " " + f.PropLocation)));
                Assert.IsType(kind.Value, found[0]);
            }
            // The two cell kinds read different things: the formula finds A2, the value A1.
            Assert.EndsWith("!$A$2", Search(book, Rules(MakeRule("zap", "", Rule.UseAdv.none, M.cells_formulas)))[0].PropLocation);
            Assert.EndsWith("!$A$1", Search(book, Rules(MakeRule("zap", "", Rule.UseAdv.none, M.cells_values)))[0].PropLocation);
        }

        static RulesManager Rules(params Rule[] rules)
        {
            RulesManager mgr = new RulesManager();
            mgr.Rules.AddRange(rules);
            return mgr;
        }

        [Fact]
        public void RuleModesMatchAndReplace()
        {
            Excel.Application app = new Excel.Application();
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "modes.xml", @"<Sheet Name='S'>
  <Cell Ref='A1' Text='a.b'/><Cell Ref='A2' Text='axb'/><Cell Ref='A3' Text='Cat 12'/>
  <Cell Ref='A4' Text='cat'/><Cell Ref='A5' Text='CAT'/></Sheet>");

            // find, replace, mode, case, whole cell; the cells it must find; the first one replaced.
            var cases = new[]
            {
                new { Rule = MakeRule("a.b", "$0!", Rule.UseAdv.none, M.cells_values), Cells = "A1", Replaced = "$0!" },
                new { Rule = MakeRule("(c?t) #", "$1-", Rule.UseAdv.wildcards, M.cells_values), Cells = "A3", Replaced = "Cat-2" },
                new { Rule = MakeRule("a*", "", Rule.UseAdv.wildcards, M.cells_values, whole: true), Cells = "A1 A2", Replaced = "" },
                new { Rule = MakeRule("[!a-b]#", "_", Rule.UseAdv.wildcards, M.cells_values), Cells = "A3", Replaced = "Cat_2" },
                new { Rule = MakeRule("^c.t$", "dog", Rule.UseAdv.regexp, M.cells_values, match_case: true), Cells = "A4", Replaced = "dog" },
                new { Rule = MakeRule("cat", "dog", Rule.UseAdv.none, M.cells_values, whole: true), Cells = "A4 A5", Replaced = "dog" },
            };
            // All six rules go into one manager and one search, and every match is credited to its
            // rule.
            RulesManager mgr = Rules(cases.Select(c => c.Rule).ToArray());

            List<IFound> found = Search(book, mgr);
            for (int i = 0; i < cases.Length; ++i)
            {
                // Matches are grouped by the very Rule object that produced them, in list order.
                List<IFound> mine = found.Where(f => f.Rule == mgr.Rules[i]).ToList();
                // The address is cut from the character before the last '$': for a location ending
                // "!$A$3" this gives "A$3", then "A3"; this works only for one-letter columns.
                Assert.Equal(cases[i].Cells, string.Join(" ", mine.Select(f => f.PropLocation.Substring(f.PropLocation.LastIndexOf('$') - 1).Replace("$", ""))));
                // Replace is applied to the first match's target: "(c?t) #" on "Cat 12" matches
                // "Cat 1" with group 1 "Cat", giving "Cat-" plus the remaining "2", that is
                // "Cat-2".
                Assert.Equal(cases[i].Replaced, mgr.Rules[i].Replace(mine[0].TargetPropsList.List[0].List[0].Target));
            }
        }


        /// <summary>
        /// Shows a search-only results window as Connect does after the wizard and waits until its
        /// search ends (Close enabled). The search runs on this thread: should it hang, a watchdog
        /// ends the results updater's wait after 20 s, so the test fails instead.
        /// </summary>
        static WorkDlg SearchInWindow(Excel.Application app, List<SrcToProcess> sources, RulesManager rules)
        {
            // The window gets its own engine; its search starts when Show is called.
            WorkDlg dlg = new WorkDlg(new SandREngine(app, new SyncEvents()), sources, rules, true, true);
            dlg.WorkClosing += delegate { };
            Button close = (Button)dlg.Controls["m_Close"];
            // Set only by the watchdog, when the search has not ended within 20 s.
            bool hung = false;
            using (ManualResetEvent ended = new ManualResetEvent(false))
            {
                Thread watchdog = new Thread(() =>
                {
                    // Returns early when the test signals the end within 20 s; otherwise the
                    // results updater thread is aborted so that the loop below can end.
                    if (ended.WaitOne(20000))
                        return;
                    hung = true;
                    // The updater thread is read from a private field by reflection; a rename of
                    // m_updater_thread makes GetField return null, and this line then throws.
                    Thread updater = (Thread)typeof(WorkDlg).GetField("m_updater_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                    if (updater != null)
                        updater.Abort();
                });
                watchdog.Start();
                try
                {
                    dlg.Show();
                    // The 30 s limit is longer than the watchdog's 20 s, so a hang is reported as
                    // hung rather than as not ended.
                    for (DateTime end = DateTime.Now.AddSeconds(30); !close.Enabled && DateTime.Now < end; )
                        Application.DoEvents();
                }
                finally
                {
                    // Signalled in finally so the watchdog exits even when Show throws, and joined
                    // before hung is read.
                    ended.Set();
                    watchdog.Join();
                    Assert.False(hung, "the search hung");
                }
            }
            Assert.True(close.Enabled, "the search did not end");
            return dlg;
        }

        static string Cells(int count)
        {
            // Cells(2), for example, gives A1 "old item 1" and A2 "old item 2", so every cell
            // matches "old".
            return string.Concat(Enumerable.Range(1, count).Select(i => "<Cell Ref='A" + i + "' Text='old item " + i + "'/>"));
        }

        [Fact]
        public void SearchOnlyListsEveryMatchWithItsStatus()
        {
            // More matches than two fills of the results cache (47 each), a built-in property first.
            Excel.Application app = new Excel.Application();
            // 150 matching cells plus the title property give 151 expected rows.
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "many.xml",
                "<Sheet Name='S'>" + Cells(150) + "</Sheet><BuiltinProperty Name='Title' Value='Old prices'/>");
            using (WorkDlg dlg = SearchInWindow(app, WholeBook(book, true), Rules(MakeRule("old", "", Rule.UseAdv.none, M.builtin_prop | M.cells_values))))
            {
                ListView list = (ListView)dlg.Controls["m_ResultsList"];
                Assert.Equal(151, list.Items.Count);
                // The new-value column is gone, so column 3 shows the status.
                Assert.Equal(Properties.Resources.STR_STATUS_FOUND, list.Items[0].SubItems[3].Text);
            }
        }

        [Fact]
        public void CancelDuringSearchKeepsWhatWasFound()
        {
            Excel.Application app = new Excel.Application();
            // Enough cells that the search is still running when the timer presses Cancel.
            Excel.Workbook book = TestBooks.Open(app, TestBooks.NewFolder(), "big.xml", "<Sheet Name='S'>" + Cells(20000) + "</Sheet>");
            // Presses the progress window's Cancel once 100 matches are listed, while the search runs.
            int listed = 0;
            using (Timer cancel = new Timer { Interval = 50 })
            {
                cancel.Tick += delegate
                {
                    WorkDlg work = Application.OpenForms.OfType<WorkDlg>().FirstOrDefault();
                    PleaseWaitDlg progress = Application.OpenForms.OfType<PleaseWaitDlg>().FirstOrDefault();
                    // listed keeps the last count that was read, which gives the lower bound
                    // checked after the search.
                    if (work == null || progress == null || (listed = ((ListView)work.Controls["m_ResultsList"]).Items.Count) < 100)
                        return;
                    // Stopped before the click, so Cancel is pressed only once and the timer's
                    // state records that it was.
                    cancel.Stop();
                    ((Button)progress.Controls.Find("m_Cancel", true)[0]).PerformClick();
                };
                cancel.Start();
                using (WorkDlg dlg = SearchInWindow(app, WholeBook(book, true), Rules(MakeRule("old", "", Rule.UseAdv.none, M.cells_values))))
                {
                    // A timer that is still enabled means the 100-row condition never held while
                    // progress was showing.
                    Assert.False(cancel.Enabled, "Cancel was not pressed");
                    // The search stopped: after Cancel at most two cache fills (47 each) were on their way.
                    Assert.InRange(((ListView)dlg.Controls["m_ResultsList"]).Items.Count, listed, listed + 94);
                }
            }
        }

        [Fact]
        public void SelectingAResultSelectsItsCellOrShapeOnItsBookAndSheet()
        {
            Excel.Application app = new Excel.Application();
            string dir = TestBooks.NewFolder();
            Excel.Workbook book = TestBooks.Open(app, dir, "target.xml", "<Sheet Name='One'><Cell Ref='A1' Text='x'/></Sheet>"
                + "<Sheet Name='Two'><Cell Ref='B3' Text='old cell'/><Shape Name='Note 1' Text='old shape' AlternativeText='' OnAction=''/></Sheet>");
            // Opened after the target book, so it is the active one; selecting a row must switch
            // back to the target book and its sheet Two.
            TestBooks.Open(app, dir, "other.xml", "<Sheet Name='S'><Cell Ref='A1' Text='x'/></Sheet>");
            Excel.Worksheet two = (Excel.Worksheet)book.Sheets[2];
            using (WorkDlg dlg = SearchInWindow(app, WholeBook(book, true), Rules(MakeRule("old", "", Rule.UseAdv.none, M.cells_values | M.shapes))))
            {
                ListView list = (ListView)dlg.Controls["m_ResultsList"];
                // Finds the first row whose tag's Found item is of the given type, for example
                // FoundCell.
                Func<Type, ListViewItem> row = t => list.Items.Cast<ListViewItem>().First(i => t.IsInstanceOfType(((ItemTag)i.Tag).Found));
                // Selection is the active book's active sheet's: the row made them active.
                row(typeof(FoundCell)).Selected = true;
                Excel.Range cell = (Excel.Range)app.Selection;
                Assert.Same(two, cell.Worksheet);
                // In A1 style with the default absolute flags, the address comes back as "$B$3".
                Assert.Equal("$B$3", cell.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing));
                row(typeof(FoundShape)).Selected = true;
                // Sheet Two holds a single shape, so the selection must be exactly that Shape
                // object.
                Assert.Same(two.Shapes.Cast<Excel.Shape>().Single(), app.Selection);
            }
        }
    }
}
