/*
 * Wraps Excel interop calls that take long lists of optional arguments, filling the unused ones
 * with Type.Missing so callers pass only what matters. Range joining splits any number of ranges
 * into calls of at most 30 arguments, the limit of Excel's Union. Books are tracked in a
 * dictionary keyed by full path, built from the open workbooks; the close helpers look a book up
 * there, optionally save it, and may copy its file elsewhere and delete it. Failures while closing
 * are reported through Utils.ReportError instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
    /// <summary>
    /// Provides convenient simple methods to use Excel
    /// </summary>
    struct ExcelHelper
    {
        /// <summary>
        /// Returns the address without a sheet name, in the application's current reference style,
        /// so it reads as $A$1:$B$3 or R1C1:R3C2 to match what the user sees.
        /// </summary>
        public static string GetAddress(Excel.Application excel, Excel.Range range)
        {
            String SheetName = range.Worksheet.Name;
            return range.get_Address(Type.Missing, Type.Missing, excel.ReferenceStyle, Type.Missing, Type.Missing);
        }
        /// <summary>
        /// Ask user to pick a range
        /// </summary>
        public static Excel.Range PickRange(Excel.Application excel, Excel.Worksheet sheet, string title, string promt)
        {
            Excel.Range rng = null;
            try
            {
                ((Excel.Workbook)sheet.Parent).Activate();
                // Activating the owning book first lets the sheet become active, so the box opens
                // over that sheet with its current selection as the default answer.
                sheet.Activate();
                // Type 8 makes InputBox return a range; an empty title keeps Excel's caption.
                // Cancelling returns a non-range value, so the cast throws and the catch yields
                // null.
                rng = (Excel.Range)excel.InputBox(promt, title != string.Empty ? title : Type.Missing,
                    excel.Selection,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    8
                    );
            }
            catch
            {
                rng = null;
            }
            return rng;
        }
        /// <summary>
        /// Open a book
        /// </summary>
        public static Excel.Workbook OpenBook(Excel.Application excel, string file_name, bool update_links, bool read_only)
        {
            return excel.Workbooks.Open(file_name, update_links, read_only, Type.Missing, Type.Missing
                , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }
        /// <summary>
        /// Returns the cells common to both ranges; Excel's other 28 optional arguments stay
        /// missing.
        /// </summary>
        public static Excel.Range Intersect(Excel._Application excel, Excel.Range range1, Excel.Range range2)
        {
            return excel.Intersect(range1, range2, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        public static Excel.Range Union(Excel._Application excel, Excel.Range range1, Excel.Range range2)
        {
            return excel.Union(range1, range2, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }
        /// <summary>
        /// Needs at least one range, since the first range seeds the result when there is no full
        /// chunk. With 65 ranges, chunks 0–29 and 30–59 are each joined and merged, then ranges
        /// 60–64 go into left_ranges for one last call. With 30 ranges the remainder is zero and
        /// the chunk result is returned; with one range it is returned as is.
        /// </summary>
        public static Excel.Range Union(Excel._Application excel, Excel.Range[] ranges)
        {
            int nCycles = ranges.Length / 30;
            int Remainder = ranges.Length % 30;

            Excel.Range union_all = null;
            // i outlives the loop so the remainder is read from i * 30, the first range past the
            // full chunks.
            int i = 0;
            for (; i < nCycles; i++)
            {
                Excel.Range union = excel.Union(ranges[i * 30], ranges[i * 30 + 1], ranges[i * 30 + 2],
					ranges[i * 30 + 3], ranges[i * 30 + 4],
					ranges[i * 30 + 5], ranges[i * 30 + 6],
					ranges[i * 30 + 7], ranges[i * 30 + 8],
					ranges[i * 30 + 9], ranges[i * 30 + 10],
					ranges[i * 30 + 11], ranges[i * 30 + 12],
					ranges[i * 30 + 13], ranges[i * 30 + 14],
					ranges[i * 30 + 15], ranges[i * 30 + 16],
					ranges[i * 30 + 17], ranges[i * 30 + 18],
					ranges[i * 30 + 19], ranges[i * 30 + 20],
					ranges[i * 30 + 21], ranges[i * 30 + 22],
					ranges[i * 30 + 23], ranges[i * 30 + 24],
					ranges[i * 30 + 25], ranges[i * 30 + 26],
					ranges[i * 30 + 27], ranges[i * 30 + 28],
					ranges[i * 30 + 29]);
                // The first chunk starts the running union: Union takes no null range.
                union_all = union_all == null ? union : excel.Union(union_all, union, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            // 29 slots because the first argument of the final call is the running union, or the
            // first range when there was no full chunk. Slots not filled by the remainder stay
            // Type.Missing.
            object[] left_ranges = new object[29] {
				Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
				Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing };

            // first becomes 1 when the first range seeded the union, so that range is skipped in
            // the copy, and subtracting first keeps left_ranges filling from slot 0.
            int first = 0;
            if (union_all == null)
                union_all = ranges[first++];
            for (int j = first; j < Remainder; j++)
            {
                left_ranges[j - first] = ranges[i * 30 + j];
            }
            // Nothing is left to join once the last range is in the running union.
            if (Remainder == first)
                return union_all;

            // Reaching this call means Remainder exceeds first, so slot 0 holds a real range and
            // the cast succeeds; later slots may stay Type.Missing.
            union_all = excel.Union(union_all, (Excel.Range)left_ranges[0],
				left_ranges[1], left_ranges[2],
				left_ranges[3], left_ranges[4],
				left_ranges[5], left_ranges[6],
				left_ranges[7], left_ranges[8],
				left_ranges[9], left_ranges[10],
				left_ranges[11], left_ranges[12],
				left_ranges[13], left_ranges[14],
				left_ranges[15], left_ranges[16],
				left_ranges[17], left_ranges[18],
				left_ranges[19], left_ranges[20],
				left_ranges[21], left_ranges[22],
				left_ranges[23], left_ranges[24],
				left_ranges[25], left_ranges[26],
				left_ranges[27], left_ranges[28]);
            return union_all;
        }

        /// <summary>
        /// The book opened from new_old.Key is closed; unless discarding, it is saved and its file
        /// copied over new_old.Value, replacing any file there. Key is deleted even if the book was
        /// not in the dictionary, but an exception in any step skips the rest and is only reported.
        /// </summary>
        public static void CloseDeleteTmpBook(Dictionary<string, Excel._Workbook> dict_books, KeyValuePair<string, string> new_old, bool dont_save)
        {
            try
            {
                Excel._Workbook wb;
                if (dict_books.TryGetValue(new_old.Key, out wb))
                {
                    if (dont_save)
                    {
                        wb.Close(false, Type.Missing, Type.Missing);
                    }
                    else
                    {
                        wb.Save();
                        // Closing before File.Copy releases Excel's hold on the file so it can be
                        // copied and deleted.
                        wb.Close(true, Type.Missing, Type.Missing);
                        File.Copy(new_old.Key, new_old.Value, true);
                    }
                }
                File.Delete(new_old.Key);
            }
            catch (Exception ex)
            {
                Utils.ReportError(ex);
            }
        }

        /// <summary>
        /// Same lookup and close as CloseDeleteTmpBook, without copying or deleting; an unknown
        /// name does nothing.
        /// </summary>
        public static void CloseBook(Dictionary<string, Excel._Workbook> dict_books, string file_name, bool dont_save)
        {
            try
            {
                Excel._Workbook wb;
                if (dict_books.TryGetValue(file_name, out wb))
                {
                    if (dont_save)
                    {
                        wb.Close(false, Type.Missing, Type.Missing);
                    }
                    else
                    {
                        wb.Save();
                        wb.Close(true, Type.Missing, Type.Missing);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ReportError(ex);
            }
        }

        /// <summary>
        /// Keys are each book's FullName, the form the close helpers look up; Add throws if two
        /// open books share one.
        /// </summary>
        public static Dictionary<string, Excel._Workbook> GetBooksDictionary(Excel.Workbooks workbooks)
        {
            Dictionary<string, Excel._Workbook> dict = new Dictionary<string, Excel._Workbook>();
            foreach (Excel._Workbook wb in workbooks)
                dict.Add(wb.FullName, wb);
            return dict;
        }
    }
}
