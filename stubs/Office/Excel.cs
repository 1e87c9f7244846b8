// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): only the members the add-in
// and the stand-in host call. Excel does not exist on these machines; workbooks live in memory and
// in their own XML file (BookFile.cs). Formulas are kept as text and not calculated: a formula
// cell shows the value stored with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using MsoCore = Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Keeps workbooks, sheets and cells in memory behind classes shaped like Excel's.
    /// Workbooks.Open loads a book through BookFile, makes it active and raises WorkbookOpen; Close
    /// removes it, and the last book in the list becomes active. A Range is a list of rectangular
    /// areas over its sheet's cell dictionary, keyed by the row shifted 16 bits left and or-ed with
    /// the column. Reads take the top-left cell, and writes fill every cell of every area.
    /// AddressParser turns A1 or R1C1 text into areas, trying the application's current style
    /// first, and prints areas back as absolute addresses.
    /// </summary>
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlLink { xlExcelLinks = 1, xlOLELinks = 2 }
    public enum XlLinkType { xlLinkTypeExcelLinks = 1, xlLinkTypeOLELinks = 2 }
    public enum XlFileFormat { xlWorkbookNormal = -4143 }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void DocEvents_SelectionChangeEventHandler(Range Target);
    public delegate void DocEvents_ActivateEventHandler();

    public interface DocEvents_Event
    {
        event DocEvents_SelectionChangeEventHandler SelectionChange;
        event DocEvents_ActivateEventHandler Activate;
    }

    public class _Application
    {
        readonly Workbooks m_books;
        bool m_visible = true;

        internal _Application()
        {
            m_books = new Workbooks((Application)this);
            CommandBars = new MsoCore.CommandBars();
            ReferenceStyle = XlReferenceStyle.xlA1;
            ScreenUpdating = true;
        }

        public Workbooks Workbooks { get { return m_books; } }
        public MsoCore.CommandBars CommandBars { get; private set; }
        public XlReferenceStyle ReferenceStyle { get; set; }
        public bool ScreenUpdating { get; set; }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; if (VisibleChanged != null) VisibleChanged(this, EventArgs.Empty); }
        }

        /// <summary>For the host window, which hides while Visible is false.</summary>
        public event EventHandler VisibleChanged;

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        internal void OnWorkbookOpen(Workbook book)
        {
            if (WorkbookOpen != null) WorkbookOpen(book);
        }

        internal Workbook ActiveBook { get; set; }

        /// <summary>The selection of the active sheet of the active workbook.</summary>
        public object Selection
        {
            get
            {
                if (ActiveBook == null) return null;
                return ((_Worksheet)ActiveBook.ActiveSheet).Selected;
            }
        }

        /// <summary>Asks the user for a value; type 8 returns the range the typed address names on
        /// the active sheet, false on cancel.</summary>
        public object InputBox(string Prompt, object Title, object Default, object Left, object Top,
            object HelpFile, object HelpContextID, object Type)
        {
            string text = Default is Range ? ((Range)Default).get_Address(null, null, ReferenceStyle, null, null) : Default as string;
            // With no InputBoxHandler set, the call acts as a cancel and returns false, where
            // Excel shows its own dialog.
            if (InputBoxHandler == null || !InputBoxHandler(Prompt, Title as string ?? "Input", ref text))
                return false;
            // Any Type but 8 returns the typed text unchanged in this stub; Excel converts and
            // checks the input, giving a number for type 1, for instance.
            if (!(Type is int) || (int)Type != 8)
                return text;
            return ((_Worksheet)ActiveBook.ActiveSheet).get_Range(text, System.Type.Missing);
        }

        /// <summary>The host's input box: returns false on cancel.</summary>
        public delegate bool InputBoxDelegate(string prompt, string title, ref string text);
        public InputBoxDelegate InputBoxHandler;

        public Range Intersect(Range Arg1, Range Arg2,
            object Arg3, object Arg4, object Arg5, object Arg6, object Arg7, object Arg8, object Arg9, object Arg10,
            object Arg11, object Arg12, object Arg13, object Arg14, object Arg15, object Arg16, object Arg17, object Arg18, object Arg19, object Arg20,
            object Arg21, object Arg22, object Arg23, object Arg24, object Arg25, object Arg26, object Arg27, object Arg28, object Arg29, object Arg30)
        {
            Range result = Arg1;
            foreach (object o in new object[] { Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15,
                Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30 })
            {
                Range r = o as Range;
                if (r == null) continue;
                if (r.Sheet != result.Sheet) throw new COMException("Intersect of ranges on different sheets");
                List<Area> areas = new List<Area>();
                foreach (Area a in result.Areas)
                    foreach (Area b in r.Areas)
                    {
                        Area c = new Area(Math.Max(a.R1, b.R1), Math.Max(a.C1, b.C1), Math.Min(a.R2, b.R2), Math.Min(a.C2, b.C2));
                        if (c.R1 <= c.R2 && c.C1 <= c.C2) areas.Add(c);
                    }
                if (areas.Count == 0) return null;
                result = new Range(result.Sheet, areas);
            }
            return result;
        }

        public Range Union(Range Arg1, Range Arg2,
            object Arg3, object Arg4, object Arg5, object Arg6, object Arg7, object Arg8, object Arg9, object Arg10,
            object Arg11, object Arg12, object Arg13, object Arg14, object Arg15, object Arg16, object Arg17, object Arg18, object Arg19, object Arg20,
            object Arg21, object Arg22, object Arg23, object Arg24, object Arg25, object Arg26, object Arg27, object Arg28, object Arg29, object Arg30)
        {
            _Worksheet sheet = null;
            List<Area> areas = new List<Area>();
            foreach (object o in new object[] { Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15,
                Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30 })
            {
                Range r = o as Range;
                if (r == null) continue;
                if (sheet != null && r.Sheet != sheet) throw new COMException("Union of ranges on different sheets");
                sheet = r.Sheet;
                areas.AddRange(r.Areas);
            }
            return sheet == null ? null : new Range(sheet, areas);
        }
    }

    /// <summary>The Excel application; the host creates one and hands it to the add-in.</summary>
    public class Application : _Application
    {
    }

    public class Workbooks : IEnumerable
    {
        readonly Application m_app;
        readonly List<Workbook> m_books = new List<Workbook>();

        internal Workbooks(Application app) { m_app = app; }

        public int Count { get { return m_books.Count; } }

        /// <summary>Enumerates a snapshot, so closing books while enumerating does not fail.</summary>
        public IEnumerator GetEnumerator() { return new List<Workbook>(m_books).GetEnumerator(); }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru)
        {
            foreach (Workbook open in m_books)
            {
                if (string.Equals(Path.GetFullPath(BookFile.NativePath(open.FullName)), Path.GetFullPath(BookFile.NativePath(Filename)), StringComparison.OrdinalIgnoreCase))
                {
                    open.Activate();
                    return open;
                }
                if (string.Equals(open.Name, BookFile.FileName(Filename), StringComparison.OrdinalIgnoreCase))
                    throw new COMException("A document with the name '" + open.Name + "' is already open.");
            }
            Workbook book = BookFile.Load(m_app, Filename);
            book.ReadOnly = ReadOnly is bool && (bool)ReadOnly;
            m_books.Add(book);
            book.Activate();
            m_app.OnWorkbookOpen(book);
            return book;
        }

        internal void Remove(Workbook book)
        {
            m_books.Remove(book);
            if (m_app.ActiveBook == book)
                m_app.ActiveBook = m_books.Count > 0 ? m_books[m_books.Count - 1] : null;
        }
    }

    public class _Workbook
    {
        internal _Workbook(Application app, string full_name)
        {
            Application = app;
            FullName = full_name;
            Sheets = new Sheets();
            BuiltinDocumentProperties = new MsoCore.DocumentProperties();
            CustomDocumentProperties = new MsoCore.DocumentProperties();
            Links = new List<KeyValuePair<XlLink, string>>();
        }

        public Application Application { get; private set; }
        /// <summary>The path exactly as it was passed to Open.</summary>
        public string FullName { get; private set; }
        public string Name { get { return BookFile.FileName(FullName); } }
        public string Path { get { return FullName.Substring(0, FullName.Length - Name.Length).TrimEnd('\\', '/'); } }
        /// <summary>
        /// This stub always reports xlWorkbookNormal, whatever file was loaded, unlike Excel, which
        /// reports the book's actual format.
        /// </summary>
        public XlFileFormat FileFormat { get { return XlFileFormat.xlWorkbookNormal; } }
        public bool ReadOnly { get; internal set; }
        public Sheets Sheets { get; private set; }
        public Sheets Worksheets { get { return Sheets; } }
        public object BuiltinDocumentProperties { get; private set; }
        public object CustomDocumentProperties { get; private set; }
        internal List<KeyValuePair<XlLink, string>> Links { get; private set; }

        internal Worksheet m_active_sheet;
        public object ActiveSheet { get { return m_active_sheet; } }

        public void Activate()
        {
            Application.ActiveBook = (Workbook)this;
        }

        public void Save()
        {
            if (ReadOnly) throw new COMException("'" + Name + "' is read-only.");
            BookFile.Save((Workbook)this, FullName);
        }

        public void SaveCopyAs(object Filename)
        {
            BookFile.Save((Workbook)this, (string)Filename);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // A missing or non-boolean SaveChanges closes without saving here; Excel instead
            // prompts the user when the book has unsaved changes.
            if (SaveChanges is bool && (bool)SaveChanges)
            {
                if (Filename is string) BookFile.Save((Workbook)this, (string)Filename); else Save();
            }
            Application.Workbooks.Remove((Workbook)this);
        }

        /// <summary>The link sources of the kind asked for, null when there are none.</summary>
        public object LinkSources(object Type)
        {
            XlLink kind = Type is XlLink ? (XlLink)Type : XlLink.xlExcelLinks;
            List<string> found = new List<string>();
            foreach (KeyValuePair<XlLink, string> link in Links)
                if (link.Key == kind) found.Add(link.Value);
            return found.Count == 0 ? null : found.ToArray();
        }

        public void ChangeLink(string Name, string NewName, XlLinkType Type)
        {
            XlLink kind = Type == XlLinkType.xlLinkTypeOLELinks ? XlLink.xlOLELinks : XlLink.xlExcelLinks;
            int idx = Links.FindIndex(l => l.Key == kind && l.Value == Name);
            if (idx < 0) throw new COMException("No link '" + Name + "'.");
            Links[idx] = new KeyValuePair<XlLink, string>(kind, NewName);
        }
    }

    public class Workbook : _Workbook
    {
        internal Workbook(Application app, string full_name) : base(app, full_name) { }
    }

    public class Sheets : IEnumerable
    {
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        public int Count { get { return Items.Count; } }

        /// <summary>By 1-based index or by name.</summary>
        public object this[object Index]
        {
            get
            {
                // An index outside 1..Count raises the list's ArgumentOutOfRangeException here,
                // not the COMException Excel raises.
                if (Index is int) return Items[(int)Index - 1];
                foreach (Worksheet sheet in Items)
                    if (string.Equals(sheet.Name, Index as string, StringComparison.OrdinalIgnoreCase)) return sheet;
                throw new COMException("No sheet '" + Index + "'.");
            }
        }

        public IEnumerator GetEnumerator() { return new List<Worksheet>(Items).GetEnumerator(); }
    }

    internal struct Area
    {
        public readonly int R1, C1, R2, C2;
        public Area(int r1, int c1, int r2, int c2) { R1 = r1; C1 = c1; R2 = r2; C2 = c2; }
    }

    internal class CellData
    {
        public object Value;
        public string Formula;
    }

    public class _Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        internal readonly SortedDictionary<long, CellData> CellStore = new SortedDictionary<long, CellData>();
        /// <summary>What is selected on the sheet: a Range or a Shape.</summary>
        internal object Selected;
        string m_name;

        internal _Worksheet(Workbook book, string name)
        {
            Book = book;
            m_name = name;
            Comments = new Comments();
            Hyperlinks = new Hyperlinks();
            Shapes = new Shapes();
            PageSetup = new PageSetup();
            Selected = new Range(this, new[] { new Area(1, 1, 1, 1) });
        }

        internal Workbook Book { get; private set; }
        internal static long Key(int row, int col) { return ((long)row << 16) | (uint)col; }

        public Application Application { get { return Book.Application; } }
        public object Parent { get { return Book; } }
        public int Index { get { return Book.Sheets.Items.IndexOf((Worksheet)this) + 1; } }

        public string Name
        {
            get { return m_name; }
            set
            {
                // Only the characters and the length are checked; Excel also refuses a name that
                // another sheet of the same book already has.
                if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0 || value.Length > 31)
                    throw new COMException("Invalid sheet name '" + value + "'.");
                m_name = value;
            }
        }

        public string ScrollArea { get; set; }
        public string OnDoubleClick { get; set; }
        public string OnSheetActivate { get; set; }
        public string OnSheetDeactivate { get; set; }
        public string OnEntry { get; set; }
        public string OnData { get; set; }
        public string OnCalculate { get; set; }

        public Comments Comments { get; private set; }
        public Hyperlinks Hyperlinks { get; private set; }
        public Shapes Shapes { get; private set; }
        public PageSetup PageSetup { get; private set; }

        public Range Cells { get { return new Range(this, new[] { new Area(1, 1, MaxRows, MaxColumns) }); } }

        /// <summary>The bounding block of the filled cells; A1 on an empty sheet, as in Excel.</summary>
        public Range UsedRange
        {
            get
            {
                int r1 = int.MaxValue, c1 = int.MaxValue, r2 = 1, c2 = 1;
                foreach (long key in CellStore.Keys)
                {
                    int r = (int)(key >> 16), c = (int)(key & 0xFFFF);
                    r1 = Math.Min(r1, r); c1 = Math.Min(c1, c); r2 = Math.Max(r2, r); c2 = Math.Max(c2, c);
                }
                if (r1 == int.MaxValue) { r1 = 1; c1 = 1; }
                return new Range(this, new[] { new Area(r1, c1, r2, c2) });
            }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            Range first = Cell1 as Range ?? new Range(this, AddressParser.Parse(this, (string)Cell1));
            Range second = Cell2 as Range ?? (Cell2 is string ? new Range(this, AddressParser.Parse(this, (string)Cell2)) : null);
            if (second == null) return first;
            Area a = first.Areas[0], b = second.Areas[0];
            return new Range(this, new[] { new Area(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2)) });
        }

        public void Activate()
        {
            Book.Activate();
            if (Book.m_active_sheet == this) return;
            Book.m_active_sheet = (Worksheet)this;
            ((Worksheet)this).RaiseActivate();
        }
    }

    /// <summary>A worksheet: Activate is both a method (from _Worksheet) and an event (of
    /// DocEvents_Event), as in Excel.</summary>
    public class Worksheet : _Worksheet, DocEvents_Event
    {
        internal Worksheet(Workbook book, string name) : base(book, name) { }

        public event DocEvents_SelectionChangeEventHandler SelectionChange;
        DocEvents_ActivateEventHandler m_activate;
        event DocEvents_ActivateEventHandler DocEvents_Event.Activate
        {
            add { m_activate += value; }
            remove { m_activate -= value; }
        }

        internal void RaiseActivate()
        {
            if (m_activate != null) m_activate();
        }

        internal void RaiseSelectionChange(Range target)
        {
            if (SelectionChange != null) SelectionChange(target);
        }
    }

    /// <summary>Cells of a sheet in one or more rectangular areas. Enumerating yields the single
    /// cells, area by area and row by row.</summary>
    public class Range : IEnumerable
    {
        internal Range(_Worksheet sheet, IEnumerable<Area> areas)
        {
            Sheet = sheet;
            Areas = new List<Area>(areas);
        }

        internal _Worksheet Sheet { get; private set; }
        internal List<Area> Areas { get; private set; }

        public Application Application { get { return Sheet.Application; } }
        public Worksheet Worksheet { get { return (Worksheet)Sheet; } }
        public object Parent { get { return Sheet; } }
        public Range Cells { get { return this; } }
        public int Row { get { return Areas[0].R1; } }
        public int Column { get { return Areas[0].C1; } }

        CellData TopLeft
        {
            get
            {
                CellData cell;
                Sheet.CellStore.TryGetValue(_Worksheet.Key(Areas[0].R1, Areas[0].C1), out cell);
                return cell;
            }
        }

        public object Value
        {
            // Only the top-left cell is read, even for a block; Excel returns a two-dimensional
            // array of values for a multi-cell range.
            get { CellData cell = TopLeft; return cell == null ? null : cell.Value; }
            set { SetAll(value); }
        }

        /// <summary>The displayed text of the value.</summary>
        public string Text
        {
            // The top-left value is formatted with the current culture and no number formats;
            // Excel applies the cell's number format and gives null for a block whose cells show
            // different text.
            get { CellData cell = TopLeft; return cell == null ? "" : FormatValue(cell.Value); }
        }

        /// <summary>The formula of a formula cell, else its value as text; setting it stores a
        /// formula when the text starts with '='.</summary>
        public string FormulaLocal
        {
            // Only the top-left cell is read, even for a block, where Excel returns an array of
            // formulas for a multi-cell range.
            get { CellData cell = TopLeft; return cell == null ? "" : (cell.Formula ?? FormatValue(cell.Value)); }
            set { SetAll(value); }
        }

        internal static string FormatValue(object value)
        {
            if (value == null) return "";
            if (value is bool) return (bool)value ? "TRUE" : "FALSE";
            if (value is double) return ((double)value).ToString(CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        void SetAll(object value)
        {
            foreach (Area a in Areas)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                        SetCell(Sheet, r, c, value);
        }

        internal static void SetCell(_Worksheet sheet, int row, int col, object value)
        {
            long key = _Worksheet.Key(row, col);
            string text = value as string;
            if (value == null || text == "")
            {
                sheet.CellStore.Remove(key);
                return;
            }
            CellData cell = new CellData();
            double number;
            if (text == null)
                cell.Value = value;
            else if (text.StartsWith("="))
            {
                CellData old;
                cell.Formula = text;
                cell.Value = sheet.CellStore.TryGetValue(key, out old) ? old.Value : null;
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                cell.Value = number;
            else
                cell.Value = text;
            sheet.CellStore[key] = cell;
        }

        /// <summary>Formulas are not calculated here: the value stored with the cell stays.</summary>
        public object Calculate() { return true; }

        /// <summary>Makes the range the sheet's selection (the application's Selection while the
        /// sheet is active) and raises SelectionChange, as picking cells in Excel does.</summary>
        public object Select()
        {
            Sheet.Selected = this;
            ((Worksheet)Sheet).RaiseSelectionChange(this);
            return true;
        }

        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            // RowAbsolute, ColumnAbsolute, External and RelativeTo are ignored, so addresses
            // always come out absolute, such as $A$1 or R1C1. In Excel, false for the first two
            // gives relative parts.
            StringBuilder sb = new StringBuilder();
            foreach (Area a in Areas)
            {
                if (sb.Length > 0) sb.Append(',');
                sb.Append(AddressParser.Format(a, ReferenceStyle));
            }
            return sb.ToString();
        }

        public IEnumerator GetEnumerator()
        {
            foreach (Area a in Areas)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                        yield return new Range(Sheet, new[] { new Area(r, c, r, c) });
        }
    }

    /// <summary>Reads and prints addresses in A1 and R1C1 style: cells, blocks, whole rows,
    /// whole columns, several areas separated by commas.</summary>
    internal static class AddressParser
    {
        static readonly Regex A1Cell = new Regex(@"^\$?([A-Z]{1,3})\$?(\d+)$", RegexOptions.IgnoreCase);
        static readonly Regex A1Col = new Regex(@"^\$?([A-Z]{1,3})$", RegexOptions.IgnoreCase);
        static readonly Regex A1Row = new Regex(@"^\$?(\d+)$");
        static readonly Regex RCCell = new Regex(@"^R(\d+)C(\d+)$", RegexOptions.IgnoreCase);
        static readonly Regex RCCol = new Regex(@"^C(\d+)$", RegexOptions.IgnoreCase);
        static readonly Regex RCRow = new Regex(@"^R(\d+)$", RegexOptions.IgnoreCase);

        public static string ColumnName(int col)
        {
            string name = "";
            for (; col > 0; col = (col - 1) / 26)
                name = (char)('A' + (col - 1) % 26) + name;
            return name;
        }

        static int ColumnIndex(string name)
        {
            int col = 0;
            foreach (char ch in name.ToUpperInvariant())
                col = col * 26 + (ch - 'A' + 1);
            return col;
        }

        public static string Format(Area a, XlReferenceStyle style)
        {
            bool whole_cols = a.R1 == 1 && a.R2 == _Worksheet.MaxRows;
            bool whole_rows = a.C1 == 1 && a.C2 == _Worksheet.MaxColumns;
            if (style == XlReferenceStyle.xlR1C1)
            {
                if (whole_rows) return a.R1 == a.R2 ? "R" + a.R1 : "R" + a.R1 + ":R" + a.R2;
                if (whole_cols) return a.C1 == a.C2 ? "C" + a.C1 : "C" + a.C1 + ":C" + a.C2;
                string first = "R" + a.R1 + "C" + a.C1;
                return a.R1 == a.R2 && a.C1 == a.C2 ? first : first + ":R" + a.R2 + "C" + a.C2;
            }
            if (whole_rows) return "$" + a.R1 + ":$" + a.R2;
            if (whole_cols) return "$" + ColumnName(a.C1) + ":$" + ColumnName(a.C2);
            string start = "$" + ColumnName(a.C1) + "$" + a.R1;
            return a.R1 == a.R2 && a.C1 == a.C2 ? start : start + ":$" + ColumnName(a.C2) + "$" + a.R2;
        }

        public static List<Area> Parse(_Worksheet sheet, string address)
        {
            bool r1c1_first = sheet.Application.ReferenceStyle == XlReferenceStyle.xlR1C1;
            List<Area> areas = new List<Area>();
            foreach (string part in address.Replace(" ", "").Split(','))
            {
                string[] ends = part.Split(':');
                if (ends.Length > 2) throw new COMException("Invalid address '" + address + "'.");
                Area? area = r1c1_first ? (ParseArea(ends, true) ?? ParseArea(ends, false)) : (ParseArea(ends, false) ?? ParseArea(ends, true));
                if (area == null) throw new COMException("Invalid address '" + address + "'.");
                areas.Add(area.Value);
            }
            return areas;
        }

        static Area? ParseArea(string[] ends, bool r1c1)
        {
            Area? a = ParseEnd(ends[0], r1c1);
            Area? b = ends.Length > 1 ? ParseEnd(ends[1], r1c1) : a;
            if (a == null || b == null) return null;
            Area x = a.Value, y = b.Value;
            Area result = new Area(Math.Min(x.R1, y.R1), Math.Min(x.C1, y.C1), Math.Max(x.R2, y.R2), Math.Max(x.C2, y.C2));
            if (result.R1 < 1 || result.C1 < 1 || result.R2 > _Worksheet.MaxRows || result.C2 > _Worksheet.MaxColumns) return null;
            // A lone column or row name is not a range; it needs its pair ("A:A", "3:3").
            if (ends.Length == 1 && (result.R1 != result.R2 || result.C1 != result.C2)) return null;
            return result;
        }

        static Area? ParseEnd(string text, bool r1c1)
        {
            Match m;
            if (r1c1)
            {
                if ((m = RCCell.Match(text)).Success) return Cell(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
                if ((m = RCRow.Match(text)).Success) return new Area(int.Parse(m.Groups[1].Value), 1, int.Parse(m.Groups[1].Value), _Worksheet.MaxColumns);
                if ((m = RCCol.Match(text)).Success) return new Area(1, int.Parse(m.Groups[1].Value), _Worksheet.MaxRows, int.Parse(m.Groups[1].Value));
                return null;
            }
            if ((m = A1Cell.Match(text)).Success) return Cell(int.Parse(m.Groups[2].Value), ColumnIndex(m.Groups[1].Value));
            if ((m = A1Row.Match(text)).Success) return new Area(int.Parse(m.Groups[1].Value), 1, int.Parse(m.Groups[1].Value), _Worksheet.MaxColumns);
            if ((m = A1Col.Match(text)).Success) return new Area(1, ColumnIndex(m.Groups[1].Value), _Worksheet.MaxRows, ColumnIndex(m.Groups[1].Value));
            return null;
        }

        static Area Cell(int row, int col) { return new Area(row, col, row, col); }
    }

    public class Comments : IEnumerable
    {
        internal readonly List<Comment> Items = new List<Comment>();
        public int Count { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return new List<Comment>(Items).GetEnumerator(); }
    }

    public class Comment
    {
        string m_text = "";

        internal Comment(Range cell) { Cell = cell; }

        internal Range Cell { get; private set; }
        /// <summary>The cell the comment belongs to.</summary>
        public object Parent { get { return Cell; } }
        public bool Visible { get; set; }

        /// <summary>Returns the text; with a text given, it replaces the whole text (or inserts it
        /// at Start, overwriting when Overwrite is true).</summary>
        public string Text(object Text, object Start, object Overwrite)
        {
            string text = Text as string;
            if (text != null)
            {
                if (Start is int)
                {
                    int at = Math.Min(Math.Max((int)Start - 1, 0), m_text.Length);
                    string rest = Overwrite is bool && (bool)Overwrite ? m_text.Substring(Math.Min(at + text.Length, m_text.Length)) : m_text.Substring(at);
                    m_text = m_text.Substring(0, at) + text + rest;
                }
                else
                    m_text = text;
            }
            return m_text;
        }
    }

    public class Hyperlinks : IEnumerable
    {
        internal readonly List<Hyperlink> Items = new List<Hyperlink>();
        public int Count { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return new List<Hyperlink>(Items).GetEnumerator(); }
    }

    public class Hyperlink
    {
        internal Hyperlink(object parent) { Parent = parent; }

        /// <summary>The cell (Range) or the Shape the hyperlink sits on.</summary>
        public object Parent { get; private set; }
        public string Address { get; set; }
        public string SubAddress { get; set; }
        public string Name { get; set; }
        public string ScreenTip { get; set; }
        public string TextToDisplay { get; set; }
        public string EmailSubject { get; set; }
    }

    public class Shapes : IEnumerable
    {
        internal readonly List<Shape> Items = new List<Shape>();
        public int Count { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return new List<Shape>(Items).GetEnumerator(); }
    }

    public class Shape
    {
        internal Shape(_Worksheet sheet) { Sheet = sheet; }

        internal _Worksheet Sheet { get; private set; }
        public object Parent { get { return Sheet; } }
        public string Name { get; set; }
        public MsoCore.MsoShapeType Type { get; set; }
        public string AlternativeText { get; set; }
        public string OnAction { get; set; }
        /// <summary>Null for a shape that holds no text.</summary>
        public TextFrame TextFrame { get; internal set; }

        public object Select(object Replace)
        {
            // Replace is ignored, and the shape always becomes the only selection; in Excel,
            // Replace false adds the shape to the current selection.
            Sheet.Selected = this;
            return true;
        }
    }

    public class TextFrame
    {
        internal readonly Characters All = new Characters();

        public Characters Characters(object Start, object Length)
        {
            // Start and Length are ignored, and the Characters of the whole text come back, where
            // Excel returns only the span asked for.
            return All;
        }
    }

    public class Characters
    {
        public string Text { get; set; }
        public string Caption { get { return Text; } set { Text = value; } }
    }

    public class PageSetup
    {
        public string LeftHeader { get; set; }
        public string CenterHeader { get; set; }
        public string RightHeader { get; set; }
        public string LeftFooter { get; set; }
        public string CenterFooter { get; set; }
        public string RightFooter { get; set; }
    }
}
