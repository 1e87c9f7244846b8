using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
    public class FilledCellsWalker
    {
        /// <summary>
        /// What makes a cell filled: formula, a formula or a constant; text, a displayed text.
        /// </summary>
        public enum CellType { formula, text }

        /// <summary>
        /// Calls processor.Do once for each filled cell of range, area by area and row by row;
        /// a null range visits nothing. Areas may overlap, so visited cells are remembered.
        /// A StopException from the processor is not caught: it ends the walk and reaches the
        /// caller.
        /// </summary>
        public static void SearchRange(Excel._Workbook book, Excel.Range range, ICellProcessor processor)
        {
            if (null == range)
                return;

            HashSet<long> visited = new HashSet<long>();
            foreach (Excel.Range cell in range)
            {
                if (!visited.Add(((long)cell.Row << 32) | (uint)cell.Column))
                    continue;

                object content = (processor.CellType == CellType.formula) ? cell.FormulaLocal : cell.Text;
                if (null == content || content.ToString().Length == 0)
                    continue;

                processor.Do(book, cell);

                System.Windows.Forms.Application.DoEvents();
            }
        }
    }
}
