/*
 * Describes one workbook to process and the ranges to search on each of its sheets. The Excel
 * application, the full file name, the sheet names and the range addresses are stored beside the
 * COM references. If a reference turns out to be disconnected, Book reopens the file through
 * ExcelHelper.OpenBook, and RangeOnSheet looks the sheet up again by name and rebuilds the range
 * from its stored address. AddRangeOnSheet keeps one entry per sheet name and merges further
 * ranges into it by union.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
  public class SrcToProcess
  {
    private Excel.Application m_excel;
    private Excel.Workbook m_book;
    private string m_file_name;
    private bool m_entire_book;
    private bool m_search_only;

    /// <summary>
    /// Keyed by sheet name, so enumeration runs alphabetically by name, not in tab order.
    /// </summary>
    private SortedList<string, RangeOnSheet> m_ranges = new SortedList<string,RangeOnSheet>();

    public SrcToProcess(bool search_only, Excel.Workbook book, bool entire_book)
    {
      m_book = book;
      m_excel = m_book.Application;
      m_file_name = book.FullName;
      m_entire_book = entire_book;
      m_search_only = search_only;
    }

    public RangeOnSheet AddRangeOnSheet(Excel.Worksheet sheet, Excel.Range range)
    {
      RangeOnSheet range_on_sheet;
      // A second range on the same sheet is merged by union; the Range setter then refreshes the
      // stored address.
      if (m_ranges.TryGetValue(sheet.Name, out range_on_sheet))
        range_on_sheet.Range = ExcelHelper.Union(m_excel, range_on_sheet.Range, range);
      else
      {
        // A null range is turned into the whole sheet by the RangeOnSheet constructor.
        range_on_sheet = new RangeOnSheet(this, sheet, range);
        m_ranges.Add(range_on_sheet.SheetName, range_on_sheet);
      }
      return range_on_sheet;
    }

    public Excel.Application ExcelApp
    {
      get { return m_excel; }
    }

    public Excel.Workbook Book
    {
      get
      {
        try
        {
          // if this raise object is disconnected exception
          object obj = m_book.FileFormat;
        }
        catch (Exception ex)
        {
          // Reopens the book from the stored full name, passing m_search_only through to
          // ExcelHelper.OpenBook.
          Utils.TraceError(ex);
          // m_book may be disconnected try to get workbook again
          m_book = ExcelHelper.OpenBook(m_excel, m_file_name, false, m_search_only);
        }
        return m_book;
      }
    }

    public SortedList<string, RangeOnSheet> Ranges
    {
      get { return m_ranges; }
    }

    public bool EntireBook
    {
      get { return m_entire_book; }
      set { m_entire_book = value; }
    }

    public class RangeOnSheet
    {
      private SrcToProcess m_parent;
      private Excel.Worksheet m_sheet;
      private int m_sheet_idx;
      private string m_sheet_name;
      private Excel.Range m_range;
      private string m_range_addr;

      public RangeOnSheet(SrcToProcess book_src, Excel.Worksheet sheet, Excel.Range range)
      {
        m_parent = book_src;
        m_sheet = sheet;
        m_sheet_idx = sheet.Index;
        // The name is kept so the sheet can be looked up again in a reopened book.
        m_sheet_name = sheet.Name;
        if (range == null)
          m_range = sheet.Cells;
        else
          m_range = range;
        // The address is stored so the range can be rebuilt after a disconnect.
        m_range_addr = ExcelHelper.GetAddress(m_parent.ExcelApp, m_range);
      }

      public SrcToProcess Parent
      {
        get { return m_parent; }
      }

      public Excel.Worksheet Sheet
      {
        get
        {
          try
          {
            // if sheet was disconnected this will raise COM disconnected exception
            m_sheet_idx = m_sheet.Index;
          }
          catch (Exception ex)
          {
            Utils.TraceError(ex);
            // get sheet again
            m_sheet = m_parent.Book.Sheets[m_sheet_name] as Excel.Worksheet;
            m_sheet_idx = m_sheet.Index;
          }
          return m_sheet;
        }
      }

      public string SheetName
      {
        get { return m_sheet_name; }
      }

      public Excel.Range Range
      {
        get
        {
          try
          {
            int col = m_range.Column; // if sheet was disconnected this will raise COM disconnected exception
          }
          catch
          {
            // range belongs to disconnected sheet - get new range
            m_range = Sheet.get_Range(m_range_addr, System.Type.Missing);
          }
          return m_range;
        }
        set
        {
          m_range = value;
          // Keeps the stored address in step with the new range, so a later rebuild uses the
          // merged area.
          m_range_addr = ExcelHelper.GetAddress(m_parent.ExcelApp, m_range);
        }
      }
    }
  }
}
