using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
    /// <summary>
    /// Describes range with its sheet and book
    /// </summary>
    class RangeInfo
    {

        Excel.Workbook m_book;
        /// <summary>
        /// Book
        /// </summary>
        public Excel.Workbook Book { get { return m_book; } }

        Excel.Worksheet m_sheet;
        /// <summary>
        /// Sheet
        /// </summary>
        public Excel.Worksheet Sheet { get { return m_sheet; } }

        Excel.Range m_range;
        /// <summary>
        /// Range
        /// </summary>
        public Excel.Range Range { get { return m_range; } }

        String m_range_name = "";
        /// <summary>
        /// Name of the range with sheet name
        /// </summary>
        public string RangeName { get { return m_range_name; } }

        public RangeInfo(Excel.Workbook book, Excel.Worksheet sheet, Excel.Range range)
        {
            m_book = book;
            m_sheet = sheet;
            m_range = range;
            // Sheet name in single quotes followed by the address in the book's application
            // reference style. Example: 'Data'!$A$1:$B$3 in A1 style.
            m_range_name = "'" + sheet.Name + "'!" + ExcelHelper.GetAddress(m_book.Application, range);
        }
    }
}
