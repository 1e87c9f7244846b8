/*
 * Declares the contracts the search code is built on. They cover a processor run on each cell,
 * which also reports the kind of cell it handles, and a sink for result list items. They also
 * cover a found item that can describe and select itself, a per-property callback, a target that
 * applies a rule to an object, and whether a result was found or replaced.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Excel       = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
    //
    // interface ICellProcessor
    //
    public interface ICellProcessor
    {
        /// <summary>
        /// SandREngine's FindInFormula and FindInValue implement this and are handed to
        /// FilledCellsWalker.SearchRange, which calls it for each cell.
        /// </summary>
        void Do(Excel._Workbook book, Excel.Range cell);
        FilledCellsWalker.CellType CellType { get; }
    }

    //
    // interface IFlushResults
    //
    internal interface IFlushResults
    {
        void FlushResults(ListViewItem[] uploading_items);
    }

    //
    // interface IFound
    //
    public interface IFound
    {
        Excel._Workbook Book { get; }
        Rule Rule { get; }
        string PropLocation { get; }
        string ItemType { get; }
        string ItemTypeDetailed(string prop_name);
        TargetPropsList TargetPropsList { get; }
        bool Select();
        void Deselect();
    }

    //
    // interface IPropHandler
    //
    public interface IPropHandler<T>
    {
        /// <summary>
        /// SandREngine.PropHandler implements this for string values and keeps the property only
        /// when its rule matches.
        /// </summary>
        void Do(PropertyDescriptor prop, T prop_val);
    }

    //
    // interface ITargetInfo
    //
    public interface ITargetInfo
    {
        string Name { get; }
        string Target { get; }
        Exception Set(object o, Rule rule);
    }

    //
    // enum SandRResItemType
    //
    public enum SandRResItemType
    {
          found    = 0
        , replaced = 1
    }
}
