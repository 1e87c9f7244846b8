using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using Extensibility;
using System.Runtime.InteropServices;

namespace RenreVex
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// Company folder name shared by the app data path, the temp path and the registry root, so
		/// changing it moves all three.
		/// </summary>
		internal const string CONTORA = @"PelriRia Ltd"; 
		/// <summary>
		/// Returns SandR4Excel app data path + 
		/// </summary>
		internal static readonly string APP_DATA_PATH = Utils.TrimPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)) + @"\" + CONTORA + @"\" + APPFOLDER;
		/// <summary>
		/// Returns Temp path + 
		/// </summary>
		internal static readonly string RENAMED_BOOKS_PATH = Utils.TrimPath(Path.GetTempPath()) + @"\" + CONTORA + @"\" + APPFOLDER;
		/// <summary>
		/// Model name
		/// </summary>
		internal const string APPFOLDER = @"SandR4Excel";
		/// <summary>
		/// Folder name for renamed books; the paths above do not include it.
		/// </summary>
		internal const string RENAMEDBOOKSFOLDER = @"RenamedBooks";
		/// <summary>
		/// This is our registry data path
		/// </summary>
		public const string  REGKEY_ROOT = @"Software\" + CONTORA + @"\" + APPFOLDER;		
		/// <summary>
		/// Registry value that holds language ID
		/// </summary>
		internal const string REGVAL_LANGUAGE = @"Language";
		/// <summary>
		/// !!!WARNING!!! Increasing this value could be a BIG MISTAKE
		/// This is an unique string constant. We are using it to disconnect all 
		/// the loaded SandR dll instances by the Disconnect button. We shouldn't
		/// change it, until there shouldn't be a need in the connect's future 
		/// versions to reload all the instances (it's not possible to reload from 
		/// within the same instance for technical reasons). Otherwise strange things 
		/// will happen :-)
		/// </summary>
		public const string MUTEX_DISCONNECT = @"{1119695C-2E7E-4d22-8AE1-DB17A0F7F120}";
		/// <summary>
		///  unique string constant. We are using it to disable error reporting in the connect
		/// </summary>
		public const string MUTEX_EXTERNAL = @"{CCCCB8EF-020E-4d12-9CDB-71885901FCE6}";
		/// <summary>
		/// Max number of replaces in the trial version ... compare num of replaces
		/// </summary>
		internal const int TRIAL_LIM_REPLACE_MAX = 10;
		/// <summary>
		/// If connect didn't shut down correctly this value will be set and on the next
		/// start the connect will write error log to the desktop
		/// </summary>
		public const string REGVAL_ALREADY_STARTED = "AlreadyStarted";
		/// <summary>
		/// This registry key represents flag that should be set if want to 
		/// enable trace log. It automaticaly handled by the connect. The user should
		/// delete this key and before start
		/// </summary>
		public const string REGVAL_ERROR_TRACE = "TraceEnabled";
		/// <summary>
		/// This is a flag that disable showing the warning that asks to tag regular
		/// expression matches ( this show up if something selected )
		/// </summary>
		internal const string REGVAL_REGEX_TAGGED = "TaggedRXWarning";
		/// <summary>
		/// This is a flag that disable showing the warning that appears when user
		/// is about to load copies, which are not opened in Excel. This message shows
		/// up only if not in View Copies list, operation is started from Service Menu
		/// </summary>
		internal const string REGVAL_COPY_OPENED = "CopyOpen";
		/// <summary>
		/// This is a flag that disables the warining that asks if user would like to 
		/// update copies links if the original workbook is updated
		/// </summary>
		internal const string REGVAL_COPY_UPDATED = "CopyUpdated";
		/// <summary>
		/// COM ProgID of the connect class; it has to match the ProgID the add-in is registered
		/// under.
		/// </summary>
		public const string PROG_ID = "RenreVexShim.Connect";

		internal static readonly Guid GUID1 = new Guid("{CCAE090C-D57F-4eaf-8510-06495CDEF96D}");
		internal static readonly Guid GUID2 = new Guid("{CF009E01-D4E4-4edb-A8D1-1E6722F3A234}");
	}
}
