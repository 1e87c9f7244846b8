/*
 * Searches Excel workbooks for text that rules match and adds each hit to a shared found-items
 * list that signals a new-item event. MakeSearcher builds a SearchAll, and its DoIt runs every
 * rule over every source. For a source covering the whole book it first searches document
 * properties and links. Then it searches each chosen sheet range for cell formulas and values,
 * comments, hyperlinks, shapes, headers, footers and sheet properties, as the rule's search mask
 * allows. Each loop polls the stop event without waiting and throws StopException, which unwinds
 * to DoIt. A failure on one item is traced and skipped, and only a run that completes sets the
 * no-more-items event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.ComponentModel;

using Excel       = Microsoft.Office.Interop.Excel;
using Office      = Microsoft.Office.Core;

namespace RenreVex
{
    //
    // class SandREngine
    //
    public class SandREngine : IDisposable
    {
        //
        // class PropHandler
        //
        internal class PropHandler : IPropHandler<string>
        {
            private Rule    m_rule;
            /// <summary>
            /// Holds the properties of the wrapped object whose values the rule matched, together
            /// with their text.
            /// </summary>
            private TargetProps m_target_props;
            private  object m_obj;

            //
            //

            public PropHandler(Rule rule, object o)
            {
                m_rule  = rule;
                m_obj = o;
                m_target_props = new TargetProps(o);
            }

            /// <summary>
            /// This callback gets one string property value at a time and adds the property with
            /// its text only when the rule matches, so a non-matching value leaves the list
            /// unchanged.
            /// </summary>
            public void Do(PropertyDescriptor prop, string val)
            {
                if(m_rule.Match(val))
                    m_target_props.Add(prop, val);
            }
            public TargetProps TargetProps
            {
                get { return m_target_props; }
            }

            //
            //
            public static TargetProps GetMatchedProps(Rule rule, object o, PropertyDescriptorCollection prop_descs, params string[] names)
            {
                // Runs the handler over the object through TypeStuff.EnumProps with the given
                // descriptors and names, then returns what matched. Callers wrap the result in a
                // TargetPropsList and report a hit only when its Count is above zero.
                PropHandler handler = new PropHandler(rule, o);
                TypeStuff.EnumProps(o, handler, prop_descs, names);
                return handler.TargetProps;
            }
        }
        //
        // class FindBase
        //
        public abstract class FindBase : ICellProcessor
        {
            /// <summary>
            /// The rule that each visited cell is tested against, and the engine whose FoundItems
            /// list receives the hits.
            /// </summary>
            protected Rule       m_rule;
            protected SandREngine m_engine;

            public FindBase(SandREngine engine, Rule rule)
            {
                m_engine = engine;
                m_rule = rule;
            }
            public abstract void Do(Excel._Workbook book, Excel.Range cell);
            public abstract FilledCellsWalker.CellType CellType { get; }

            protected bool CheckProp(Excel._Workbook book, Excel.Range cell
                , PropertyDescriptor src_prop, PropertyDescriptor dst_prop)
            {
                // Reads src_prop from the cell but records dst_prop with the matched text as the
                // only target of a new FoundCell. A null value counts as no match and adds
                // nothing.
                object val = src_prop.GetValue(cell);
                if (null == val)
                    return false;

                string str = val.ToString();
                if (m_rule.Match(str))
                {
                    // we have to do it here, because potentially in rule there may be different specifications
                    // for sheet cells
                    TargetPropsList target_props_list = new TargetPropsList(new TargetProps(cell, dst_prop, str));
                    m_engine.FoundItems.Add(new FoundCell(m_rule, book, cell, target_props_list));
                    return true;
                }
                return false;
            }
        }
        //
        // class FindInFormula
        //
        public class FindInFormula : FindBase
        {
            /// <summary>
            /// Looked up once for the type from FoundCellBase.AllProps. Because the same property
            /// is both read and recorded, a formula match targets the formula text itself.
            /// </summary>
            protected static PropertyDescriptor s_prop = FoundCellBase.AllProps.Find(PROP, false);
            const string PROP = "FormulaLocal";

            public FindInFormula(SandREngine engine, Rule rule)
                : base(engine, rule)
            {
            }
            public override void Do(Excel._Workbook book, Excel.Range cell)
            {
                cell.Calculate();
                CheckProp(book, cell, s_prop, s_prop);

                // The stop event is polled without blocking after each cell. FindAllInSheet
                // rethrows the resulting StopException, and SearchAll.DoIt ends the search on it.
                if (m_engine.SyncEvents.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }
            }
            public override FilledCellsWalker.CellType CellType
            {
                get { return FilledCellsWalker.CellType.formula; }
            }
        }
        // class FindInValue
        //
        public class FindInValue : FindBase
        {
            const string PROP_VALUE = "Value";
            const string PROP_TEXT  = "Text";

            protected static PropertyDescriptor s_prop_text;
            protected static PropertyDescriptor s_prop_value;

            /// <summary>
            /// Both descriptors are looked up once, when the type is first used, and shared by
            /// every instance.
            /// </summary>
            static FindInValue()
            {
                s_prop_text  = FoundCellBase.AllProps.Find(PROP_TEXT, false);
                s_prop_value = FoundCellBase.AllProps.Find(PROP_VALUE, false);
            }

            public FindInValue(SandREngine engine, Rule rule)
                : base(engine, rule)
            {
            }
            public override void Do(Excel._Workbook book, Excel.Range cell)
            {
                // The cell's displayed Text is matched, but the hit records the Value property. So
                // a cell storing 0.5 shown as 50% is found by "50%", while its target is the
                // stored value.
                CheckProp(book, cell, s_prop_text, s_prop_value);

                if (m_engine.SyncEvents.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }
            }
            public override FilledCellsWalker.CellType CellType
            {
                get { return FilledCellsWalker.CellType.text; }
            }
        }
        //
        // class SearchAll
        //
        public class SearchAll
        {
            /// <summary>
            /// The inputs of one search run, which are the sources and the rules, plus the engine
            /// that collects the hits.
            /// </summary>
            RulesManager            m_rules_mgr;
            SandREngine             m_engine;
            List<SrcToProcess>      m_sources;

            public SearchAll(SandREngine engine, List<SrcToProcess> sources, RulesManager rules_mgr)
            {
                m_engine    = engine;
                m_sources   = sources;
                m_rules_mgr = rules_mgr;
            }
            
            public void DoIt()
            {
                try
                {
                    Excel._Workbook             book;
                    SrcToProcess.RangeOnSheet   ros;
                    Excel._Worksheet            sheet;
                    Excel.Range          intersection;

                    // Rules form the outer loop, so every hit for one rule is reported, across all
                    // sources, before the next rule starts.
                    foreach (Rule rule in m_rules_mgr.Rules)
                    {
                        foreach (SrcToProcess src in m_sources)
                        {
                            book = src.Book;
                            // Workbook-level parts are searched once per source when it covers the
                            // whole book. Its sheet ranges below are searched in either case.
                            if (src.EntireBook)
                            {
                                m_engine.FindAllInWorkbook(rule, src.Book);
                            }

                            foreach (KeyValuePair<string, SrcToProcess.RangeOnSheet> ros_pair in src.Ranges)
                            {
                                ros = ros_pair.Value;
                                sheet = ros.Sheet;

                                // Limits each chosen range to the sheet's used area, so cells
                                // outside it are not walked.
                                intersection = ExcelHelper.Intersect(m_engine.ExcelApp, sheet.UsedRange, ros.Range);                                

                                m_engine.FindAllInSheet(rule, book, sheet, intersection);
                            }
                        }
                    }
                    // Reached only when every rule and source has finished. A stop leaves through
                    // the catch below without setting this event.
                    m_engine.SyncEvents.NoMoreItemsEvent.Set();
                }
                catch (StopException e)
                {
                    // A stop is only traced here, so DoIt returns normally instead of passing the
                    // exception to its caller.
                    Trace.WriteLine(String.Format("SandREngine.DoIt, stopped by \n\t\"{0}.{1}\"\n", e.TargetSite.ReflectedType, e.TargetSite.Name));
                }
            }
        }


        Excel.Application   m_excel;
        /// <summary>
        /// The shared result list. It is created with the sync object's new-item event and can be
        /// replaced through the FoundItems property.
        /// </summary>
        ListOfFoundItems    m_found_items;
        SyncEvents          m_events;
        /// <summary>
        /// The searcher most recently made by MakeSearcher. It is null before the first call and
        /// after Dispose.
        /// </summary>
        SearchAll           m_finder;

        //
        // 
        public SandREngine(Excel.Application excel, SyncEvents events)
        {
            m_excel   = excel;
            m_events  = events;
            m_found_items = new ListOfFoundItems(m_events.NewItemEvent);
        }

        //
        // ==============================================================================
        //

        public Excel.Application ExcelApp
        {
            get { return m_excel; }
        }
        public ListOfFoundItems FoundItems
        {
            get { return m_found_items; }
            set { m_found_items = value; }
        }
        public SyncEvents SyncEvents
        {
            get { return m_events; }
        }

        public SearchAll Finder
        {
            get { return m_finder; }
        }

        ///
        /// Finding ALL
        /// 
        void FindAllInSheet4Comments(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, Excel.Range range)
        {
            Excel.Range cr;
            string text;
            TargetPropsList target_props_list;

            // Walks every comment on the sheet but keeps only those whose parent cell lies inside
            // range. Unlike hyperlinks and shapes, comments are limited to the chosen range.
            foreach (Excel.Comment comment in sheet.Comments)
            {
                try
                {
                    // A comment's parent is the cell it belongs to, and that cell is tested
                    // against the range and reported as the hit's location.
                    cr = (Excel.Range)comment.Parent;
                    if (null == ExcelHelper.Intersect(book.Application, cr, range))
                        continue;

                    // Calling Text with all three arguments missing only reads the whole comment
                    // text and changes nothing.
                    text = comment.Text(Type.Missing, Type.Missing, Type.Missing);
                    if (rule.Match(text))
                    {
                        target_props_list = new TargetPropsList(new TargetProps(comment, text));
                        FoundItems.Add(new FoundComment(rule, book, cr, target_props_list));
                    }
                }
                catch (Exception e)
                {
                    // A failure on one comment is traced and the loop moves on to the next.
                    Utils.TraceError(e);
                }

                // The stop check sits outside the try, so the catch above cannot swallow its
                // StopException. DoEvents then lets pending window messages run between comments.
                if (m_events.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }
        //
        //
        void FindAllInSheet4Hyperlinks(Rule rule, Excel._Workbook book, Excel._Worksheet sheet)
        {
            TargetPropsList target_props_list;
            object   parent;

            foreach (Excel.Hyperlink hlink in sheet.Hyperlinks)
            {
                try
                {
                    // Each hyperlink is tested on six string properties, across the whole sheet,
                    // whatever the chosen range.
                    target_props_list = new TargetPropsList(
                          SandREngine.PropHandler.GetMatchedProps(
                                rule, hlink, FoundHyperlink.AllProps
                                , "Address", "Name", "EmailSubject", "SubAddress", "ScreenTip", "TextToDisplay"
                          ));

                    if (target_props_list.Count > 0)
                    {
                        parent = hlink.Parent;
                        // A hyperlink hangs off either a shape or a cell, and the matching
                        // FoundHyperlink constructor is chosen. A hit whose parent is neither is
                        // not recorded.
                        if (parent is Excel.Shape)
                        {
                            FoundItems.Add(new FoundHyperlink(rule, book, sheet, hlink, (Excel.Shape)parent, target_props_list));
                        }
                        else if (parent is Excel.Range)
                        {
                            FoundItems.Add(new FoundHyperlink(rule, book, sheet, hlink, (Excel.Range)parent, target_props_list));
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.TraceError(e);
                }

                if (m_events.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }
        //
        //
        void FindAllInSheet4Shapes(Rule rule, Excel._Workbook book, Excel._Worksheet sheet)
        {
            TargetPropsList   target_props_list;

            foreach (Excel.Shape shape in sheet.Shapes)
            {
                try
                {
                    if (shape.Type == Office.MsoShapeType.msoComment) // comments are searched separately
                        continue;

                    // Starts with matches on the shape's own properties. Text matches are appended
                    // to the same list, so one FoundShape covers both.
                    target_props_list = new TargetPropsList(
                          SandREngine.PropHandler.GetMatchedProps(rule, shape, FoundShape.AllProps
                                , "AlternativeText", "Name", "OnAction")
                    );

                    object text_frame_obj = shape.TextFrame;
                    // Check if it is possible to work with Text/Characters
                    if (null != text_frame_obj)
                    {
                        // A failure while reading the characters is traced on its own, so the
                        // property matches found above are still reported.
                        try
                        {
                            object chars_obj = ((Excel.TextFrame)text_frame_obj).Characters(Type.Missing, Type.Missing);
                            if (null != chars_obj)
                            {
                                target_props_list.AddRange(
                                  SandREngine.PropHandler.GetMatchedProps(rule, chars_obj, FoundShape.CharsProps
                                        , "Caption", "Text")
                                );
                            }
                        }
                        catch (Exception e)
                        {
                            Utils.TraceError(e);
                        }
                    }

                    if (target_props_list.Count > 0)
                        FoundItems.Add(new FoundShape(rule, book, sheet, shape, target_props_list));
                }
                catch (Exception e)
                {
                    Utils.TraceError(e);
                }

                if (m_events.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }
        //
        //
        void FindAllInSheet4Headers(Rule rule, Excel._Workbook book, Excel._Worksheet sheet)
        {
            // The three header texts are checked together and reported as at most one FoundHeader
            // per sheet. This search has no stop check or DoEvents.
            Excel.PageSetup pagesetup = sheet.PageSetup;
            if(null == pagesetup)
                return;

            TargetPropsList targetpropslist = new TargetPropsList(
                  SandREngine.PropHandler.GetMatchedProps(rule, pagesetup, FoundHeaderFooterBase.AllProps
                  , "LeftHeader", "CenterHeader", "RightHeader"));

            if (targetpropslist.Count > 0)
                FoundItems.Add(new FoundHeader(rule, book, sheet, targetpropslist));
        }
        //
        //
        void FindAllInSheet4Footers(Rule rule, Excel._Workbook book, Excel._Worksheet sheet)
        {
            // Mirrors the header search with the three footer properties, giving at most one
            // FoundFooter per sheet.
            Excel.PageSetup pagesetup = sheet.PageSetup;
            if(null == pagesetup)
                return;

            TargetPropsList  targetpropslist = new TargetPropsList(
                  SandREngine.PropHandler.GetMatchedProps(rule, pagesetup, FoundHeaderFooterBase.AllProps, "LeftFooter", "CenterFooter", "RightFooter"));

            if (targetpropslist.Count > 0)
                FoundItems.Add(new FoundFooter(rule, book, sheet, targetpropslist));
        }
        //
        //
        void FindAllInSheet4Worksheet(Rule rule, Excel._Workbook book, Excel._Worksheet sheet)
        {
            // Checks the sheet's Name, its ScrollArea and its On... handler properties, reporting
            // all matches as at most one FoundWorksheet.
            TargetPropsList targetpropslist = new TargetPropsList(
                  SandREngine.PropHandler.GetMatchedProps(rule, sheet, FoundWorksheet.AllProps
                    , "OnDoubleClick", "OnSheetDeactivate", "OnEntry", "OnSheetActivate", "ScrollArea"
                    , "OnData", "OnCalculate", "Name"));

            if (targetpropslist.Count > 0)
                FoundItems.Add(new FoundWorksheet(rule, book, sheet, targetpropslist));
        }
        //
        //
        void FindAllInSheet(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, Excel.Range range)
        {
            // Each part runs only when its bit is set in the rule's search mask. The order below
            // is the order in which one sheet's hits are added.
            try
            {
                // check range formulas
                if (rule.CheckSearchType(Rule.SearchForMask.cells_formulas))
                    FilledCellsWalker.SearchRange(book, range, new FindInFormula(this, rule));

                // check range values
                if (rule.CheckSearchType(Rule.SearchForMask.cells_values))
                    FilledCellsWalker.SearchRange(book, range, new FindInValue(this, rule));

                // check comments
                if (rule.CheckSearchType(Rule.SearchForMask.comments))
                    FindAllInSheet4Comments(rule, book, sheet, range);

                // check hyperlinks
                if (rule.CheckSearchType(Rule.SearchForMask.hyperlinks))
                    FindAllInSheet4Hyperlinks(rule, book, sheet);

                // check shapes
                if (rule.CheckSearchType(Rule.SearchForMask.shapes))
                    FindAllInSheet4Shapes(rule, book, sheet);

                // check headers
                if (rule.CheckSearchType(Rule.SearchForMask.headers))
                    FindAllInSheet4Headers(rule, book, sheet);

                // check footers
                if (rule.CheckSearchType(Rule.SearchForMask.footers))
                    FindAllInSheet4Footers(rule, book, sheet);

                // check worksheet
                if (rule.CheckSearchType(Rule.SearchForMask.worksheet))
                    FindAllInSheet4Worksheet(rule, book, sheet);
            }
            catch (StopException e)
            {
                // A stop is traced and rethrown, so SearchAll.DoIt ends the whole run instead of
                // moving on to the next range.
                Trace.WriteLine(String.Format("SandREngine.FindAllInSheet, stopped by \n\t\"{0}.{1}\"\n", e.TargetSite.ReflectedType, e.TargetSite.Name));
                throw e;
            }
            catch (Exception e)
            {
                // Any other failure skips this sheet's remaining checks. It is traced, and the
                // search continues with the next range or source.
                Utils.TraceError(e);
            }
        }

        void FindAllInWorkbook4BuiltinProps(Rule rule, Excel._Workbook book)
        {
            // The as cast turns an object that is not a DocumentProperties into null, so this part
            // is traced and skipped instead of throwing.
            object builtin_props = book.BuiltinDocumentProperties;
            Office.DocumentProperties tmp = builtin_props as Office.DocumentProperties;
            if (null == tmp)
            {
                Trace.WriteLine(String.Format("FindAllInWorkbook4BuiltinProps, builtin_props == null"));
                return;
            }

            TargetPropsList target_props_list;
            foreach (Office.DocumentProperty prop in tmp)
            {
                // A property whose link source, name or value matches becomes its own
                // FoundBuiltinProp, and the stop event is polled after each property.
                target_props_list = new TargetPropsList(
                        SandREngine.PropHandler.GetMatchedProps(rule, prop, FoundPropBase.AllProps, "LinkSource", "Name", "Value"));

                if (target_props_list.Count > 0)
                    FoundItems.Add(new FoundBuiltinProp(rule, book, target_props_list));

                if (m_events.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }
        
        void FindAllInWorkbook4CustomProps(Rule rule, Excel._Workbook book)
        {
            object custom_props = book.CustomDocumentProperties;

            // Follows the built-in property search, but reports FoundCustomProp items.
            Office.DocumentProperties tmp = custom_props as Office.DocumentProperties;
            if (null == tmp)
            {
                Trace.WriteLine(String.Format("FindAllInWorkbook4CustomProps, custom_props == null"));
                return;
            }

            TargetPropsList   target_props_list;
            foreach (Office.DocumentProperty prop in tmp)
            {
                target_props_list = new TargetPropsList(
                      SandREngine.PropHandler.GetMatchedProps(rule
                      , prop, FoundPropBase.AllProps, "LinkSource", "Name", "Value"));

                if (0 < target_props_list.Count)
                {
                    FoundItems.Add(new FoundCustomProp(rule, book, target_props_list));
                }
                if (m_events.StopEvent.WaitOne(0, false))
                {
                    throw new StopException();
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }
        
        void FindAllInWorkbook4Links(Rule rule, Excel._Workbook book)
        {
            // OLE links are searched before Excel links, and each kind keeps its own link type in
            // the target.
            DoFindSpecificLinks(rule, book, Excel.XlLink.xlOLELinks);
            DoFindSpecificLinks(rule, book, Excel.XlLink.xlExcelLinks);
        }

        void DoFindSpecificLinks(Rule rule, Excel._Workbook book, Excel.XlLink link_type)
        {
            // LinkSources returns the link source names of the requested type. The null check
            // skips a book that returns nothing for that type.
            Array links = (Array)book.LinkSources(link_type);
            if (null != links)
            {
                TargetPropsList target_props_list;
                foreach (string val in links)
                {
                    if (rule.Match(val))
                    {
                        // A matching source name is recorded with its book and link type, giving
                        // one FoundLink per source.
                        target_props_list = new TargetPropsList(new TargetProps(book, val, link_type));
                        FoundItems.Add(new FoundLink(rule, book, target_props_list));
                    }

                    if (m_events.StopEvent.WaitOne(0, false))
                    {
                        throw new StopException();
                    }

                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }

        void FindAllInWorkbook(Rule rule, Excel._Workbook book)
        {
            try
            {
                // check builtin props
                if (rule.CheckSearchType(Rule.SearchForMask.builtin_prop))
                    FindAllInWorkbook4BuiltinProps(rule, book);

                // check custom props
                if (rule.CheckSearchType(Rule.SearchForMask.custom_prop))
                    FindAllInWorkbook4CustomProps(rule, book);

                // check links
                if (rule.CheckSearchType(Rule.SearchForMask.links))
                    FindAllInWorkbook4Links(rule, book);
            }
            catch (StopException e)
            {
                // Rethrown for the same reason as in FindAllInSheet, so that a stop ends the whole
                // run.
                Trace.WriteLine(String.Format("SandREngine.FindAllInWorkbook, stopped by \n\t\"{0}.{1}\"\n", e.TargetSite.ReflectedType, e.TargetSite.Name));
                throw e;
            }
            catch (Exception e)
            {
                // Other failures go to Utils.ReportError instead of being traced, and the
                // remaining workbook parts for this rule are skipped.
                Utils.ReportError(e);
            }
        }

        //
        // =============================== 
        //

        public SearchAll MakeSearcher(List<SrcToProcess> sources, RulesManager rules_mgr)
        {
            // Replaces any earlier searcher. The caller then runs DoIt on the returned object.
            m_finder = new SearchAll(this, sources, rules_mgr);
            return m_finder;
        }

        ///
        /// IDisposable members
        /// 
        ///
        public void Dispose()
        {
            // Empties and releases the result list, then forgets the searcher and the Excel
            // application. The sync events are left untouched.
            if (null != m_found_items)
            {
                m_found_items.Clear();
                m_found_items = null;
            }
            if (null != m_finder)
            {
                m_finder = null;
            }
            m_excel = null;
        }
    }
}
