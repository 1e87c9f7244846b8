/*
 * Numbers the help topics: none is -1, and the rest count up from intro at 1, each name taking the
 * next integer.
 */
using System.Windows.Forms;

using Excel       = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;
using Office      = Microsoft.Office.Core;
using Extensibility;
using PelriRia.Tools;

namespace RenreVex
{
public enum HelpTopicIdx
{
      /// <summary>
      /// At -1, none lies outside the run that starts at 1.
      /// </summary>
      none = -1

    , intro     = 1
    , license
    , register
    , support

    , options
    , work
    , wizard_1
    , wizard_2
    , wizard_3
    , results
    , regex_list
    , wcard_list
    
    , whats_new
    , renamed_copy

    , find_what
    , replace_with

    , regex_list_full
}

}
