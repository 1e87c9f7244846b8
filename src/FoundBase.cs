/*
 * Represents single matches found in an Excel workbook, one class per kind of object: cell,
 * comment, hyperlink, shape, worksheet, header or footer, document property, or link. FoundBase
 * holds the rule, workbook, optional sheet and the TargetPropsList of matched properties, and
 * builds a quoted location string when it is constructed. Subclasses that sit on a cell or shape
 * append "!" and an address or shape name to that string in their own constructors. Select
 * activates the workbook, then the sheet, and each subclass then selects its own object. Static
 * constructors cache property descriptors for the Excel interop type each class covers.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;
using System.ComponentModel;

namespace RenreVex
{
  
  public class FoundBase : IFound
  {
    protected Rule m_rule;
    
    protected Excel._Workbook m_book;
    /// <summary>
    /// Built by FormatLocation in the base constructor; derived constructors run afterwards and
    /// append their suffix to it.
    /// </summary>
    protected string m_prop_location;
    
    /// <summary>
    /// Stays null when the three-argument constructor is used for workbook-level items;
    /// FormatLocation and Select both branch on that.
    /// </summary>
    protected Excel._Worksheet m_sheet;
    
    protected TargetPropsList m_target_props_list;

    public FoundBase(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, TargetPropsList target_props_list)
    {
      m_rule = rule;
      m_book = book;
      m_sheet = sheet;
      m_target_props_list = target_props_list;
      // FormatLocation reads Book and Sheet through the properties, so the fields must be assigned
      // before this call.
      m_prop_location = FormatLocation(this);
    }

    /// <summary>
    /// Leaves m_sheet null, so the location holds only path and book name.
    /// </summary>
    public FoundBase(Rule rule, Excel._Workbook book, TargetPropsList target_props_list)
    {
      m_rule = rule;
      m_book = book;
      m_target_props_list = target_props_list;
      m_prop_location = FormatLocation(this);
    }

    public Excel._Workbook Book
    {
      get { return m_book; }
    }

    public Rule Rule
    {
      get { return m_rule; }
    }

    public Excel._Worksheet Sheet
    {
      get { return m_sheet; }
    }

    public TargetPropsList TargetPropsList
    {
      get { return m_target_props_list; }
    }

    public virtual string PropLocation
    {
      get { return m_prop_location; }
    }

    public virtual string ItemType
    {
      get { return ""; }
    }

    /// <summary>
    /// prop_name must not be null, because its Length is read; with an ItemType of "Cell" and
    /// prop_name "Value", the result is "Cell: Value", and the two extra capacity characters cover
    /// ": ".
    /// </summary>
    public virtual string ItemTypeDetailed(string prop_name)
    {
      System.Text.StringBuilder str = new System.Text.StringBuilder(ItemType);
      str.Capacity += prop_name.Length + 2;
      str.Append(": ").Append(prop_name);
      return str.ToString();
    }

    /// <summary>
    /// Example: path "D:\Docs", book "a.xlsx", sheet "S1" gives 'D:\Docs\[a.xlsx]S1'; a book with
    /// an empty Path gives '[a.xlsx]S1', and without a sheet '[a.xlsx]'.
    /// </summary>
    protected static string FormatLocation(FoundBase found_item)
    {
      string location;
      string path_str = found_item.Book.Path;
      if (found_item.Sheet != null)
        location = string.Format(@"'{0}[{1}]{2}'", path_str.Length > 0 ? path_str + @"\" : "", found_item.Book.Name, found_item.Sheet.Name);
      else
        location = string.Format(@"'{0}[{1}]'", path_str.Length > 0 ? path_str + @"\" : "", found_item.Book.Name);
      return location;
    }

    public virtual bool Select()
    {
      // Nothing is activated while Excel is hidden or screen updating is off, so the user's view
      // does not change during a silent run.
      if (m_book == null || !m_book.Application.ScreenUpdating || !m_book.Application.Visible)
        return false;
      m_book.Activate();
      // For workbook-level items the book is activated but false is returned, so overrides stop
      // before selecting anything further.
      if (m_sheet == null)
        return false;
      m_sheet.Activate();
      return true;
    }

    public virtual void Deselect()
    {
      //  nothing to do 
    }

  }

  /// <summary>
  /// Base for items anchored on a range; the sheet is taken from the cell itself rather than passed
  /// in.
  /// </summary>
  public class FoundCellBase : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;
    
    protected Excel.Range m_cell;

    static FoundCellBase()
    {
      s_all_props = TargetPropsList.GetProperties(typeof(Excel.Range));
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }

    public FoundCellBase(Rule rule, Excel._Workbook book, Excel.Range cell, TargetPropsList target_props)
      : base(rule, book, cell.Worksheet, target_props)
    {
      m_cell = cell;
      // Produces a location such as 'path\[book]sheet'!address, using ExcelHelper.GetAddress for
      // the address text.
      m_prop_location += "!" + ExcelHelper.GetAddress(book.Application, m_cell);
    }

    public override bool Select()
    {
      // The cell is selected only after its book and sheet were activated, because selecting a
      // range on an inactive sheet is not possible in Excel.
      if (!base.Select())
        return false;
      m_cell.Select();
      return true;
    }
  }

  public class FoundCell : FoundCellBase
  {
    public FoundCell(Rule rule, Excel._Workbook book, Excel.Range cell, TargetPropsList target_props)
      : base(rule, book, cell, target_props)
    {
    }
    
    public override string ItemType
    {
      get { return Properties.Resources.STR_CELL; }
    }
  }
  
  public class FoundComment : FoundCellBase
  {
    /// <summary>
    /// The comment's visibility captured when the match was recorded, so Deselect can restore it.
    /// </summary>
    private readonly bool m_visibility;

    public FoundComment(Rule rule, Excel._Workbook book, Excel.Range cell, TargetPropsList target_props)
      : base(rule, book, cell, target_props)
    {
      // Expects the first TargetProps in the list to wrap an Excel.Comment, as built by the
      // TargetProps(Comment, text) constructor.
      Excel.Comment comment = (Excel.Comment)m_target_props_list.List[0].ComObj;
      m_visibility = comment.Visible;
    }

    public override string ItemType
    {
      get { return Properties.Resources.STR_COMMENT; }
    }
    
    public override bool Select()
    {
      if (!base.Select() || m_target_props_list.Count < 1)
        return false;

      Excel.Comment cmnt = (Excel.Comment)m_target_props_list.List[0].ComObj;
      // Shows the comment so the user can see the matched text while the cell is selected.
      cmnt.Visible = true;
      return true;
    }

    public override void Deselect()
    {
      if (m_target_props_list.Count < 1)
        return;
      Excel.Comment cmnt = (Excel.Comment)m_target_props_list.List[0].ComObj;
      // Hides the comment again only if it was hidden when found; a comment that was already
      // visible is left alone.
      if (cmnt.Visible && !m_visibility)
        cmnt.Visible = false;
    }

  }

  /// <summary>
  /// A hyperlink anchored either on a range or on a shape; each constructor sets one anchor and
  /// leaves the other null.
  /// </summary>
  public class FoundHyperlink : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;

    protected Excel.Hyperlink m_hlink;
    protected Excel.Range m_range;
    protected Excel.Shape m_shape;

    enum ObjType { range, shape };

    static FoundHyperlink()
    {
      s_all_props = TargetPropsList.GetProperties(typeof(Excel.Hyperlink));
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }

    public FoundHyperlink(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, Excel.Hyperlink hlink, Excel.Range range, TargetPropsList target_props)
      : base(rule, book, sheet, target_props)
    {
      m_hlink = hlink;
      m_range = range;
      m_prop_location += "!" + ExcelHelper.GetAddress(book.Application, m_range);
    }

    public FoundHyperlink(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, Excel.Hyperlink hlink, Excel.Shape shape, TargetPropsList target_props)
      : base(rule, book, sheet, target_props)
    {
      m_hlink = hlink;
      m_shape = shape;
      // Shapes have no cell address, so the shape name serves as the location suffix.
      m_prop_location += "!" + shape.Name;
    }

    public override string ItemType
    {
      get { return Properties.Resources.STR_HYPERLINK; }
    }

    public override bool Select()
    {
      try
      {
        if (!base.Select())
          return false;
        // The range anchor is tried first; if neither anchor is set, true is still returned after
        // the base activation.
        if (m_range != null)
          m_range.Select();
        else if (m_shape != null)
          m_shape.Select(true);
        return true;
      }
      catch (Exception ex)
      {
        // COM errors while selecting are logged and reported as a failed selection instead of
        // being thrown.
        Utils.TraceError(ex);
        return false;
      }
    }

  }

  public class FoundShape : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;
    /// <summary>
    /// Descriptors for Excel.Characters, exposed separately through CharsProps next to the Shape
    /// descriptors.
    /// </summary>
    static protected PropertyDescriptorCollection s_chars_props;

    protected Excel.Shape m_shape;
    
    static FoundShape()
    {
      s_all_props = TargetPropsList.GetProperties(typeof(Excel.Shape));
      s_chars_props = TargetPropsList.GetProperties(typeof(Excel.Characters));
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }

    public static PropertyDescriptorCollection CharsProps
    {
      get { return s_chars_props; }
    }

    public FoundShape(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, Excel.Shape shape, TargetPropsList target_props_list)
      : base(rule, book, sheet, target_props_list)
    {
      m_shape = shape;
    }

    public override string ItemType
    {
      get { return Properties.Resources.STR_SHAPE; }
    }

    public override bool Select()
    {
      try
      {
        if (!base.Select())
          return false;
        // Passing true replaces the current selection instead of adding to it.
        m_shape.Select(true);
        return true;
      }
      catch (Exception ex)
      {
        Utils.TraceError(ex);
        return false;
      }
    }
  }

  /// <summary>
  /// Has no Select override, so selecting activates only the workbook and the sheet.
  /// </summary>
  public class FoundWorksheet : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;

    static FoundWorksheet()
    {
      s_all_props = TargetPropsList.GetProperties(typeof(Excel._Worksheet));
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }

    public FoundWorksheet(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, TargetPropsList target_props)
      : base(rule, book, sheet, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_WORKSHEET_PROP; }
    }
  }

  /// <summary>
  /// Headers and footers share one descriptor set taken from Excel.PageSetup.
  /// </summary>
  public class FoundHeaderFooterBase : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;

    static FoundHeaderFooterBase()
    {
      s_all_props = TargetPropsList.GetProperties(typeof(Excel.PageSetup));
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }

    public FoundHeaderFooterBase(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, TargetPropsList target_props)
      : base(rule, book, sheet, target_props)
    { }
  }

  public class FoundHeader : FoundHeaderFooterBase
  {
    public FoundHeader(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, TargetPropsList target_props)
      : base(rule, book, sheet, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_HEADER; }
    }
  }

  public class FoundFooter : FoundHeaderFooterBase
  {
    public FoundFooter(Rule rule, Excel._Workbook book, Excel._Worksheet sheet, TargetPropsList target_props)
      : base(rule, book, sheet, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_FOOTER; }
    }
  }

  public class FoundPropBase : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;

    static FoundPropBase()
    {
      s_all_props = TargetPropsList.GetProperties(typeof(Office.DocumentProperty));
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }

    /// <summary>
    /// Document properties belong to the workbook, so no sheet is stored.
    /// </summary>
    public FoundPropBase(Rule rule, Excel._Workbook book, TargetPropsList target_props)
      : base(rule, book, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_CUSTOM_PROP; }
    }
  }

  public class FoundBuiltinProp : FoundPropBase
  {
    public FoundBuiltinProp(Rule rule, Excel._Workbook book, TargetPropsList target_props)
      : base(rule, book, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_BUILT_IN_PROP; }
    }
  }

  public class FoundCustomProp : FoundPropBase
  {
    public FoundCustomProp(Rule rule, Excel._Workbook book, TargetPropsList target_props)
      : base(rule, book, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_CUSTOM_PROP; }
    }
  }

  public class FoundLink : FoundBase
  {
    static protected PropertyDescriptorCollection s_all_props;
    
    static FoundLink()
    {
      // Links have no descriptor-based properties; their text is changed through XlLinkMethodsInfo
      // instead.
      s_all_props = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
    }

    public static PropertyDescriptorCollection AllProps
    {
      get { return s_all_props; }
    }
    public FoundLink(Rule rule, Excel._Workbook book, TargetPropsList target_props)
      : base(rule, book, target_props)
    { }

    public override string ItemType
    {
      get { return Properties.Resources.STR_LINK; }
    }
  }

}
