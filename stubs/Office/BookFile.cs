// Stand-in's own workbook file format (Excel's .xls/.xlsx are not read here): an XML file written
// with XmlSerializer that keeps what the add-in searches. See README.md for an example.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using MsoCore = Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    [XmlRoot("Workbook")]
    public class BookXml
    {
        [XmlElement("Sheet")] public List<SheetXml> Sheets = new List<SheetXml>();
        [XmlElement("BuiltinProperty")] public List<PropertyXml> BuiltinProperties = new List<PropertyXml>();
        [XmlElement("CustomProperty")] public List<PropertyXml> CustomProperties = new List<PropertyXml>();
        [XmlElement("Link")] public List<LinkXml> Links = new List<LinkXml>();
    }

    public class SheetXml
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string ScrollArea;
        [XmlAttribute] public string OnDoubleClick;
        [XmlAttribute] public string OnSheetActivate;
        [XmlAttribute] public string OnSheetDeactivate;
        [XmlAttribute] public string OnEntry;
        [XmlAttribute] public string OnData;
        [XmlAttribute] public string OnCalculate;
        [XmlElement("Cell")] public List<CellXml> Cells = new List<CellXml>();
        [XmlElement("Comment")] public List<CommentXml> Comments = new List<CommentXml>();
        [XmlElement("Hyperlink")] public List<HyperlinkXml> Hyperlinks = new List<HyperlinkXml>();
        [XmlElement("Shape")] public List<ShapeXml> Shapes = new List<ShapeXml>();
        public PageSetup PageSetup;
    }

    /// <summary>A cell holds Text or Number, and may hold a Formula beside the value it shows.</summary>
    public class CellXml
    {
        [XmlAttribute] public string Ref;
        [XmlAttribute] public string Formula;
        [XmlAttribute] public string Text;
        [XmlAttribute] public string Number;
    }

    public class CommentXml
    {
        [XmlAttribute] public string Ref;
        [XmlAttribute] public string Text;
        [XmlAttribute] public bool Visible;
    }

    /// <summary>On a cell (Ref) or on a shape (Shape, the shape's name).</summary>
    public class HyperlinkXml
    {
        [XmlAttribute] public string Ref;
        [XmlAttribute] public string Shape;
        [XmlAttribute] public string Address;
        [XmlAttribute] public string SubAddress;
        [XmlAttribute] public string Name;
        [XmlAttribute] public string ScreenTip;
        [XmlAttribute] public string TextToDisplay;
        [XmlAttribute] public string EmailSubject;
    }

    public class ShapeXml
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public MsoCore.MsoShapeType Type = MsoCore.MsoShapeType.msoTextBox;
        [XmlAttribute] public string Text;
        [XmlAttribute] public string AlternativeText;
        [XmlAttribute] public string OnAction;
    }

    public class PropertyXml
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Value;
        [XmlAttribute] public string LinkSource;
    }

    public class LinkXml
    {
        [XmlAttribute] public XlLink Type = XlLink.xlExcelLinks;
        [XmlAttribute] public string Source;
    }

    internal static class BookFile
    {
        static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(BookXml));

        /// <summary>The file name after the last slash or backslash.</summary>
        public static string FileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        /// <summary>A Windows-style path as this machine's file system spells it.</summary>
        public static string NativePath(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        public static Workbook Load(Application app, string file_name)
        {
            BookXml data;
            using (FileStream fs = new FileStream(NativePath(file_name), FileMode.Open, FileAccess.Read))
                data = (BookXml)s_serializer.Deserialize(fs);

            Workbook book = new Workbook(app, file_name);
            foreach (SheetXml sx in data.Sheets)
            {
                Worksheet sheet = new Worksheet(book, sx.Name);
                book.Sheets.Items.Add(sheet);
                sheet.ScrollArea = sx.ScrollArea;
                sheet.OnDoubleClick = sx.OnDoubleClick;
                sheet.OnSheetActivate = sx.OnSheetActivate;
                sheet.OnSheetDeactivate = sx.OnSheetDeactivate;
                sheet.OnEntry = sx.OnEntry;
                sheet.OnData = sx.OnData;
                sheet.OnCalculate = sx.OnCalculate;
                foreach (CellXml cx in sx.Cells)
                {
                    Range cell = sheet.get_Range(cx.Ref, Type.Missing);
                    CellData data_cell = new CellData();
                    data_cell.Formula = cx.Formula;
                    // Only numbers and text come back from the file: Save writes any value that is
                    // not a double, such as a bool, as Text through Convert.ToString. So a True
                    // cell reloads as the string "True", where Excel would keep a Boolean cell.
                    data_cell.Value = cx.Number != null ? (object)double.Parse(cx.Number, CultureInfo.InvariantCulture) : cx.Text;
                    sheet.CellStore[_Worksheet.Key(cell.Row, cell.Column)] = data_cell;
                }
                foreach (CommentXml cx in sx.Comments)
                {
                    Comment comment = new Comment(sheet.get_Range(cx.Ref, Type.Missing));
                    comment.Text(cx.Text ?? "", Type.Missing, Type.Missing);
                    comment.Visible = cx.Visible;
                    sheet.Comments.Items.Add(comment);
                }
                foreach (ShapeXml shx in sx.Shapes)
                {
                    Shape shape = new Shape(sheet);
                    shape.Name = shx.Name;
                    shape.Type = shx.Type;
                    shape.AlternativeText = shx.AlternativeText;
                    shape.OnAction = shx.OnAction;
                    if (shx.Text != null)
                    {
                        shape.TextFrame = new TextFrame();
                        shape.TextFrame.All.Text = shx.Text;
                    }
                    sheet.Shapes.Items.Add(shape);
                }
                foreach (HyperlinkXml hx in sx.Hyperlinks)
                {
                    object parent = hx.Shape != null
                        ? (object)sheet.Shapes.Items.Find(s => s.Name == hx.Shape)
                        : sheet.get_Range(hx.Ref, Type.Missing);
                    Hyperlink link = new Hyperlink(parent);
                    link.Address = hx.Address;
                    link.SubAddress = hx.SubAddress;
                    link.Name = hx.Name;
                    link.ScreenTip = hx.ScreenTip;
                    link.TextToDisplay = hx.TextToDisplay;
                    link.EmailSubject = hx.EmailSubject;
                    sheet.Hyperlinks.Items.Add(link);
                }
                // Only the six header and footer strings of the saved PageSetup are copied back,
                // so any other page settings that Save wrote are not restored, unlike Excel, which
                // keeps a workbook's full page setup.
                if (sx.PageSetup != null)
                {
                    sheet.PageSetup.LeftHeader = sx.PageSetup.LeftHeader;
                    sheet.PageSetup.CenterHeader = sx.PageSetup.CenterHeader;
                    sheet.PageSetup.RightHeader = sx.PageSetup.RightHeader;
                    sheet.PageSetup.LeftFooter = sx.PageSetup.LeftFooter;
                    sheet.PageSetup.CenterFooter = sx.PageSetup.CenterFooter;
                    sheet.PageSetup.RightFooter = sx.PageSetup.RightFooter;
                }
            }
            if (book.Sheets.Items.Count == 0)
                book.Sheets.Items.Add(new Worksheet(book, "Sheet1"));
            book.m_active_sheet = book.Sheets.Items[0];
            LoadProperties(data.BuiltinProperties, (MsoCore.DocumentProperties)book.BuiltinDocumentProperties);
            LoadProperties(data.CustomProperties, (MsoCore.DocumentProperties)book.CustomDocumentProperties);
            foreach (LinkXml lx in data.Links)
                book.Links.Add(new KeyValuePair<XlLink, string>(lx.Type, lx.Source));
            return book;
        }

        /// <summary>
        /// Every property value reloads as a string, because SaveProperties writes Value through
        /// Convert.ToString. In Office a DocumentProperty also carries a Type, so a number or date
        /// property gives back a number or date; this stub neither stores nor restores that type.
        /// </summary>
        static void LoadProperties(List<PropertyXml> from, MsoCore.DocumentProperties to)
        {
            foreach (PropertyXml px in from)
                to.Items.Add(new MsoCore.DocumentProperty { Name = px.Name, Value = px.Value, LinkSource = px.LinkSource });
        }

        public static void Save(Workbook book, string file_name)
        {
            BookXml data = new BookXml();
            foreach (Worksheet sheet in book.Sheets.Items)
            {
                SheetXml sx = new SheetXml();
                sx.Name = sheet.Name;
                sx.ScrollArea = sheet.ScrollArea;
                sx.OnDoubleClick = sheet.OnDoubleClick;
                sx.OnSheetActivate = sheet.OnSheetActivate;
                sx.OnSheetDeactivate = sheet.OnSheetDeactivate;
                sx.OnEntry = sheet.OnEntry;
                sx.OnData = sheet.OnData;
                sx.OnCalculate = sheet.OnCalculate;
                foreach (KeyValuePair<long, CellData> kv in sheet.CellStore)
                {
                    CellXml cx = new CellXml();
                    cx.Ref = AddressParser.ColumnName((int)(kv.Key & 0xFFFF)) + (kv.Key >> 16);
                    cx.Formula = kv.Value.Formula;
                    if (kv.Value.Value is double)
                        cx.Number = ((double)kv.Value.Value).ToString("R", CultureInfo.InvariantCulture);
                    else if (kv.Value.Value != null)
                        cx.Text = Convert.ToString(kv.Value.Value, CultureInfo.InvariantCulture);
                    sx.Cells.Add(cx);
                }
                foreach (Comment comment in sheet.Comments.Items)
                    sx.Comments.Add(new CommentXml { Ref = RefOf(comment.Cell), Text = comment.Text(Type.Missing, Type.Missing, Type.Missing), Visible = comment.Visible });
                foreach (Shape shape in sheet.Shapes.Items)
                    sx.Shapes.Add(new ShapeXml
                    {
                        Name = shape.Name, Type = shape.Type, AlternativeText = shape.AlternativeText, OnAction = shape.OnAction,
                        Text = shape.TextFrame == null ? null : shape.TextFrame.All.Text
                    });
                foreach (Hyperlink link in sheet.Hyperlinks.Items)
                    sx.Hyperlinks.Add(new HyperlinkXml
                    {
                        Ref = link.Parent is Range ? RefOf((Range)link.Parent) : null,
                        Shape = link.Parent is Shape ? ((Shape)link.Parent).Name : null,
                        Address = link.Address, SubAddress = link.SubAddress, Name = link.Name,
                        ScreenTip = link.ScreenTip, TextToDisplay = link.TextToDisplay, EmailSubject = link.EmailSubject
                    });
                sx.PageSetup = sheet.PageSetup;
                data.Sheets.Add(sx);
            }
            SaveProperties((MsoCore.DocumentProperties)book.BuiltinDocumentProperties, data.BuiltinProperties);
            SaveProperties((MsoCore.DocumentProperties)book.CustomDocumentProperties, data.CustomProperties);
            foreach (KeyValuePair<XlLink, string> link in book.Links)
                data.Links.Add(new LinkXml { Type = link.Key, Source = link.Value });

            using (FileStream fs = new FileStream(NativePath(file_name), FileMode.Create))
                s_serializer.Serialize(fs, data);
        }

        static string RefOf(Range cell)
        {
            return cell.get_Address(null, null, XlReferenceStyle.xlA1, null, null).Replace("$", "");
        }

        static void SaveProperties(MsoCore.DocumentProperties from, List<PropertyXml> to)
        {
            foreach (MsoCore.DocumentProperty p in from)
                to.Add(new PropertyXml { Name = p.Name, Value = Convert.ToString(p.Value, CultureInfo.InvariantCulture), LinkSource = p.LinkSource });
        }
    }
}
