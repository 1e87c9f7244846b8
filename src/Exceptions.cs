/*
 * Two exception types that carry no message or data; code tells them apart only by type.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
    class WOLicenseException : Exception
    {
        public WOLicenseException() : base() { }
    }

    class StopException : Exception
    {
        public StopException() : base() { }
    }
}
