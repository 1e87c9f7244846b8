/*
 * Connects an Excel add-in: when Excel connects it, it builds a temporary command bar whose
 * buttons, like the ribbon callbacks further down, lead to the same Do* methods. The main action
 * opens a SandRWizard that shares the engine, source list and rules manager with the WorkDlg it
 * may start. When the wizard is cancelled or the work window closes, the workbooks recorded in the
 * two static holders are closed, and they are saved only if RenamedBooks.UpdateOccurs was set
 * during the run. The UI culture is read from the registry on connection, changed by DoLanguage
 * and written back on disconnection. Help runs as a separate rundll32 process whose command line
 * the static constructor prepares.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using System.Globalization;

using System.Runtime.InteropServices;

using System.Drawing;
using System.Collections.Generic;
using System.IO;

// Add an alias to the System.Reflection.Missing type in order to 
// avoid long references in the source code.
using Missing = System.Reflection.Missing;

using Extensibility;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Core;
using PelriRia.Licensing;
using PelriRia.TabWizard;
using System.Resources;
using PelriRia.Tools;
using System.Xml.Serialization;
using System.Xml.Schema;

using Microsoft.Win32;

namespace RenreVex
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("7F5529BD-0803-4678-AFED-1B7DF4DC2B3D"), ProgId("RenreVex.Connect")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class Connect : Object, Extensibility.IDTExtensibility2, IRibbonExtensibility
	{
        /// <summary>
        /// Names matched by GetImageByName; any other name, like IMGID_MAIN itself, falls to the
        /// default case and gets the main icon.
        /// </summary>
        public const string IMGID_HOMEPAGE = "Homepage";
        public const string IMGID_LICENSE = "License";
        public const string IMGID_REGISTER = "Register";
        public const string IMGID_LANGUAGE = "Language";
        public const string IMGID_ABOUT = "About";
        public const string IMGID_SETTINGS = "Settings";
        public const string IMGID_HELP = "Help";
        public const string IMGID_MAIN = "Main";
        #region Private variables

        /// <summary>
        /// The same rules manager and source list objects are passed to every SandRWizard and
        /// WorkDlg created here, so those dialogs share them rather than holding separate lists.
        /// </summary>
        RulesManager m_rules_mgr = new RulesManager();
        List<SrcToProcess> m_sources = new List<SrcToProcess>();
        /// <summary>
        /// Null until OnConnection casts the application object Excel passes in.
        /// </summary>
        Excel.Application m_excel;//=null
        /// <summary>
        /// The bar and its controls live for one connection; OnDisconnection deletes the bar and
        /// nulls this field.
        /// </summary>
        Office.CommandBar m_cmd_bar;//=null
        Office.CommandBarButton m_btn;//=null
        Office.CommandBarPopup m_popup_help;//=null
        Office.CommandBarPopup m_popup_lang;//=null
        Office.CommandBarButton m_btn_help;//=null
        Office.CommandBarButton m_btn_about;//=null
        Office.CommandBarButton m_btn_register;//=null
        Office.CommandBarButton m_btn_license;//=null
        Office.CommandBarButton m_btn_homepage;//=null
        Office.CommandBarButton m_btn_settings;//=null
        Office.CommandBarButton m_btn_lang_rus;//=null
        Office.CommandBarButton m_btn_lang_eng;//=null
        /// <summary>
        /// Created in OnConnection and disposed and nulled in OnDisconnection.
        /// </summary>
        SandREngine m_engine;//=null
        /// <summary>
        /// CloseForms closes and nulls the current wizard and work dialog, and DoMainButton calls
        /// it before building a new wizard.
        /// </summary>
        SandRWizard m_wiz_dlg;//=null
        WorkDlg m_work_dlg;//=null
        Mutex m_mtx_external;//=null
        /// <summary>
        /// Created only for an external connection and released by whichever of OnWizClosing
        /// (cancel) or OnWorkClosing runs first; the null checks keep it from being released twice.
        /// </summary>
        Mutex m_mtx_disconnect;//=null

        /// <summary>
        /// True only after an external connection; it makes a cancelled wizard close every open
        /// workbook.
        /// </summary>
        bool m_is_standalone;//=false
        /// <summary>
        /// Set at the end of OnConnection and cleared at the end of OnDisconnection; GetCustomUI
        /// checks it.
        /// </summary>
        bool m_is_connected;//=false
        bool m_is_registered;//=false

        /// <summary>
        /// Static, so it is shared by every Connect instance and by the static Do* methods that set
        /// the UI culture before showing a form.
        /// </summary>
        static CultureInfo s_culture;

        static string s_help_cmd_line_args = "";
        /// <summary>
        /// At most one help process is kept; DoHelp kills a running one before starting the next.
        /// </summary>
        static Process s_help_process;// = null;

        static bool s_trace_enabled = false;

        /// <summary>
        /// Static so that code outside this class can record books through RenamedBooks and
        /// ProgramOpenBooks; CloseOpenAndRenamedBooks empties both after closing.
        /// </summary>
        static RenamedBooksHolder s_renamed_books = new RenamedBooksHolder();
        static ProgramOpenBooksHolder s_program_open_books = new ProgramOpenBooksHolder();

        #endregion

        #region External functions
        /// <summary>
        /// Used by ShowHelp.Do, first with command 15 to open a topic and then with 18 on the
        /// handle that call returned.
        /// </summary>
        [DllImport("hhctrl.ocx", CharSet = CharSet.Auto)]
        static extern /*HWND*/IntPtr HtmlHelp
        (
            HandleRef hwnd,//HWND hwndCaller, // handle of window requesting help
            [MarshalAs(UnmanagedType.LPTStr)] string file,//LPCTSTR pszFile,         // name of help file
            int cmd,//UINT uCommand  HH_HELP_CONTEXT = 15
            int data//DWORD dwData        // HH_HELP_CONTEXT: help topic identifier
        );

        /// <summary>
        /// Gives ShowHelp an owner window when no Control is passed as parent.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern /*HWND*/IntPtr GetActiveWindow();
        
        /// <summary>
        /// ShowHelp polls this until the help window it opened no longer exists.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern /*BOOL*/int IsWindow
        (
            HandleRef hwnd
        );
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once per AppDomain, before the first use of Connect, so the help command line is
        /// ready before any DoHelp call.
        /// </summary>
        static Connect()
        {
            Trace.WriteLine("Connect.Connect()");
            
            // Makes the WinForms dialogs shown by the add-in draw with visual styles.
            System.Windows.Forms.Application.EnableVisualStyles();
            
            string our_asm_path = Assembly.GetExecutingAssembly().Location;
            // The folder below stops before the last separator, so it has no trailing slash and
            // the format string adds one. The location must contain a separator, because an index
            // of -1 would make Substring throw.
            int idx = our_asm_path.LastIndexOfAny(new char[] { '\\', '/' });
            string our_folder = our_asm_path.Substring(0, idx);
            // Takes the file name between the last backslash or forward slash (as Mono's location
            // has) and the last dot, so the extension is dropped.
            string our_name = our_asm_path.Substring((idx+1), (our_asm_path.LastIndexOf('.') - (idx + 1)));
            // Builds the fixed part of a rundll32 command line that calls _ShowWnd@16 in the
            // sibling "<name>Shim.dll"; DoHelp appends the numeric topic after "-t=". For an
            // assembly at C:\A\RenreVex.dll this gives "C:\A\RenreVexShim.dll" and "-n=RenreVex".
            s_help_cmd_line_args = String.Format("\"{0}\\{1}Shim.dll\" _ShowWnd@16 \"-n={1}\" \"-k={2}\" \"-v={3}\" -t=",
                our_folder,
                our_name,
                Constants.REGKEY_ROOT,
                Constants.REGVAL_LANGUAGE
            );
        }
        #endregion

        #region Properties
        public RulesManager RulesMgr
        {
        	get { return m_rules_mgr; }
        }
        /// <summary>
        /// Returns null before OnConnection has run.
        /// </summary>
        Excel.Application ExcelApp
        {
            get
            {
                return m_excel;
            }
        }

        /// <summary>
        /// OnConnection sets it from a registry value whose default is 0; any nonzero value turns
        /// it on.
        /// </summary>
        public static bool TraceEnabled//=false
        {
            get
            {
                return s_trace_enabled;
            }
            set
            {
                s_trace_enabled = value;
            }
        }

        /// <summary>
        /// The setter swaps the whole holder, so code that kept the old instance no longer sees the
        /// one CloseOpenAndRenamedBooks uses.
        /// </summary>
        public static RenamedBooksHolder RenamedBooks//=new RenamedBooksHolder()
        {
            get
            {
                return s_renamed_books;
            }
            set
            {
                s_renamed_books = value;
            }
        }

        public static ProgramOpenBooksHolder ProgramOpenBooks//=new ProgramOpenBooksHolder()
        {
            get
            {
                return s_program_open_books;
            }
            set
            {
                s_program_open_books = value;
            }
        }
        #endregion

        #region Classes

        /// <summary>
        /// Holds pairs of book names; each pair goes unchanged to ExcelHelper.CloseDeleteTmpBook.
        /// </summary>
        public class RenamedBooksHolder
        {
            Dictionary<string,string> m_books = new Dictionary<string,string>();
            
            /// <summary>
            /// Reset to false in DoMainButton before each wizard run; while it stays false,
            /// CloseOpenAndRenamedBooks passes true as search_only to both holders.
            /// </summary>
            bool m_copy_updated = false;

            /// <summary>
            /// The setter stores the caller's dictionary itself, so later changes the caller makes
            /// to it are seen here.
            /// </summary>
            public Dictionary<string,string> Names
            {
                get { return m_books; }
                set
                {
                    m_books = value;
                }
            }

            public bool UpdateOccurs
            {
                get { return m_copy_updated; }
                set { m_copy_updated = value; }
            }

            /// <summary>
            /// The loop does not change m_books, which matters because a Dictionary changed during
            /// foreach throws InvalidOperationException. The caller clears the names only after
            /// this loop returns.
            /// </summary>
            public void CloseBooks(Dictionary<string,Excel._Workbook> dict_books, bool search_only)
            {
                foreach(KeyValuePair<string,string> kvp in m_books)
                {
                    ExcelHelper.CloseDeleteTmpBook(dict_books, kvp, search_only);
                }
            }
        }

        public class ProgramOpenBooksHolder
        {
            List<string> m_books = new List<string>();

            /// <summary>
            /// The setter sorts the given list in place, so the caller's list is reordered too.
            /// Items added later through the getter are not sorted.
            /// </summary>
            public List<string> Names
            {
                get { return m_books; }
                set 
                { 
                    m_books = value;
                    m_books.Sort();
                }
            }

            /// <summary>
            /// Closes the books one by one in list order, looking each name up in the dictionary
            /// the caller built once for both holders.
            /// </summary>
            public void CloseBooks(Dictionary<string,Excel._Workbook> dict_books, bool search_only)
            {
                foreach (string book_name in m_books)
                {
                    ExcelHelper.CloseBook(dict_books, book_name, search_only);
                }
            }
        }

        #endregion

        #region IDTExtensibility2 Members

        /// <summary>
        /// The order matters: the culture is set before any caption is read from resources, and the
        /// handlers and m_is_connected are set only after the bar and all its buttons exist.
        /// </summary>
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            Trace.WriteLine("Connect.OnConnection");

            m_excel = (Excel.Application)application;
            // The engine is bound to this Excel instance and shared by every wizard and work
            // dialog created until OnDisconnection.
            m_engine = new SandREngine(m_excel, new SyncEvents());

            // The language stored by the last disconnection, else the UI language Excel runs in;
            // the bar is built in it like the dialogs.
            s_culture = new CultureInfo(Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_LANGUAGE, Thread.CurrentThread.CurrentUICulture.Name));
            TraceEnabled = (Utils.GetOptionFromRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_ERROR_TRACE, 0) != 0);
            Utils.SetUICulture(s_culture);

            // The last argument makes the bar temporary, matching the Delete call in
            // OnDisconnection.
            m_cmd_bar = m_excel.CommandBars.Add(RenreVex.Properties.Resources.STR_CMD_BAR, Office.MsoBarPosition.msoBarTop, Missing.Value, true);
            m_btn = AddButton(m_cmd_bar.Controls, RenreVex.Properties.Resources.STR_BTN_MAIN, OnMainBtnClick);

            m_popup_help = (Office.CommandBarPopup)m_cmd_bar.Controls.Add(Office.MsoControlType.msoControlPopup, Missing.Value, Missing.Value, Missing.Value, true);
            m_popup_help.Caption = RenreVex.Properties.Resources.STR_POPUP_HELP;
            m_btn_help = AddButton(m_popup_help.Controls, RenreVex.Properties.Resources.STR_BTN_HELP, OnHelpClick);
            m_btn_about = AddButton(m_popup_help.Controls, RenreVex.Properties.Resources.STR_BTN_ABOUT, OnAboutClick);
            m_btn_register = AddButton(m_popup_help.Controls, RenreVex.Properties.Resources.STR_BTN_REGISTER, OnRegisterClick);
            m_btn_license = AddButton(m_popup_help.Controls, RenreVex.Properties.Resources.STR_BTN_LICENSE, OnLicenseClick);
            m_btn_homepage = AddButton(m_popup_help.Controls, RenreVex.Properties.Resources.STR_BTN_HOMEPAGE, OnHomepageClick);
            m_btn_settings = AddButton(m_popup_help.Controls, RenreVex.Properties.Resources.STR_BTN_SETTINGS, OnSettingsClick);

            // The language popup is added inside the help popup, not directly on the bar.
            m_popup_lang = (Office.CommandBarPopup)m_popup_help.Controls.Add(Office.MsoControlType.msoControlPopup, Missing.Value, Missing.Value, Missing.Value, true);
            m_popup_lang.Caption = RenreVex.Properties.Resources.STR_POPUP_LANG;
            // The tags are the language codes OnLanguageClick passes to DoLanguage.
            m_btn_lang_eng = AddButton(m_popup_lang.Controls, RenreVex.Properties.Resources.STR_BTN_ENGLISH, OnLanguageClick);
            m_btn_lang_eng.Tag = "en";
            m_btn_lang_rus = AddButton(m_popup_lang.Controls, RenreVex.Properties.Resources.STR_BTN_RUSSIAN, OnLanguageClick);
            m_btn_lang_rus.Tag = "ru";

            // Brings back the position OnDisconnection saved under APP_DATA_PATH.
            CmdBarPositionHolder.Load(m_cmd_bar, Constants.APP_DATA_PATH);

            // OnWorkbookOpen forwards only while a wizard exists.
            m_excel.WorkbookOpen += new Excel.AppEvents_WorkbookOpenEventHandler(OnWorkbookOpen);
            m_is_connected = true;

            // An outside client loads the add-in with Excel hidden, so nobody can press the
            // button: the wizard opens at once, and the disconnect mutex is held until the
            // wizard or the work window closes (OnWizClosing/OnWorkClosing release it).
            if (connectMode == Extensibility.ext_ConnectMode.ext_cm_External)
            {
                m_is_standalone = true;
                // When a mutex of this name already exists, this thread is not given ownership.
                // The later ReleaseMutex then throws, and the closing handlers catch and trace
                // that.
                m_mtx_disconnect = new Mutex(true, Constants.MUTEX_DISCONNECT);
                DoMainButton();
            }
        }

        /// <summary>
        /// CloseForms runs first so no dialog is still using the engine or its handlers when the
        /// engine is disposed at the end.
        /// </summary>
        public void OnDisconnection(Extensibility.ext_DisconnectMode removeMode, ref System.Array custom)
        {
            Trace.WriteLine("Connect.OnDisconnection");

            CloseForms();

            // The position is saved before the bar goes, so the next connection restores it.
            CmdBarPositionHolder.Save(m_cmd_bar, Constants.APP_DATA_PATH);
            m_cmd_bar.Delete();
            m_cmd_bar = null;

            // A new delegate instance is enough to unsubscribe, because delegate equality compares
            // the target object and the method.
            m_excel.WorkbookOpen -= new Excel.AppEvents_WorkbookOpenEventHandler(OnWorkbookOpen);

            // OnConnection reads this value back as the culture name the next time it runs.
            Utils.SetOptionToRegistry(Constants.REGKEY_ROOT, Constants.REGVAL_LANGUAGE, s_culture.Name);

            m_engine.Dispose();
            m_engine = null;
            m_is_connected = false;
        }

        /// <summary>
        /// Every button is created temporary, shows only its caption and has its click handler
        /// attached before it is returned.
        /// </summary>
        private static Office.CommandBarButton AddButton(Office.CommandBarControls controls, string caption, Office._CommandBarButtonEvents_ClickEventHandler on_click)
        {
            Office.CommandBarButton btn = (Office.CommandBarButton)controls.Add(Office.MsoControlType.msoControlButton, Missing.Value, Missing.Value, Missing.Value, true);
            btn.Caption = caption;
            btn.Style = Office.MsoButtonStyle.msoButtonCaption;
            btn.Click += on_click;
            return btn;
        }

        /// <summary>
        /// These three IDTExtensibility2 members have to exist but do nothing here.
        /// </summary>
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        public void OnStartupComplete(ref System.Array custom)
        {
        }

        public void OnBeginShutdown(ref System.Array custom)
        {
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// These bar handlers call the same Do* methods as the ribbon callbacks, so both UIs behave
        /// alike.
        /// </summary>
        private void OnMainBtnClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoMainButton();
        }

        private void OnHelpClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoHelp(HelpTopicIdx.intro);
        }

        private void OnAboutClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoAbout();
        }

        private void OnRegisterClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoRegister();
        }

        private void OnLicenseClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoLicense();
        }

        private void OnHomepageClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoHomepage();
        }

        private void OnSettingsClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            DoSettings();
        }

        private void OnLanguageClick(Office.CommandBarButton ctrl, ref bool cancel_def)
        {
            // The Tag is "en" or "ru", set on the two language buttons in OnConnection.
            DoLanguage(ctrl.Tag);
        }

        /// <summary>
        /// Each dialog is closed, detached from its closing event, disposed and nulled, so
        /// OnWorkbookOpen and later calls see no dialog.
        /// </summary>
        private void CloseForms()
        {
            if (m_wiz_dlg != null)
            {
                m_wiz_dlg.Close();
                m_wiz_dlg.WizClosing -= new SandRWizard.WizClosingHandler(OnWizClosing);
                m_wiz_dlg.Dispose();
                m_wiz_dlg = null;
            }
            if (m_work_dlg != null)
            {
                m_work_dlg.Close();
                m_work_dlg.WorkClosing -= new WorkDlg.WorkClosingHandler(OnWorkClosing);
                m_work_dlg.Dispose();
                m_work_dlg = null;
            }
        }

        /// <summary>
        /// Only the wizard is told about opened workbooks; an open work dialog is not.
        /// </summary>
        private void OnWorkbookOpen(Excel.Workbook book)
        {
            Trace.WriteLine("Connect.OnWorkbookOpen");
            if (m_wiz_dlg != null)
            {
                m_wiz_dlg.DoWorkbookOpen(book);
            }
        }

        /// <summary>
        /// OK starts the work dialog with the wizard's SearchOnly and PreviewChanges choices. The
        /// wizard object stays referenced until the next CloseForms. Cancel closes the tracked
        /// books, and a standalone session also closes every open workbook and releases the
        /// disconnect mutex.
        /// </summary>
        private void OnWizClosing(bool ok_clicked)
        {
            if (ok_clicked)
            {
                m_work_dlg = new WorkDlg
                (
                    m_engine, m_sources, m_rules_mgr, m_wiz_dlg.SearchOnly, m_wiz_dlg.PreviewChanges
                );
                m_work_dlg.WorkClosing += new WorkDlg.WorkClosingHandler(OnWorkClosing);
                m_work_dlg.Show();
            }
            else
            {
                CloseOpenAndRenamedBooks();

                if (m_is_standalone)
                {
                    // The switch to Excel's culture is always undone in finally, even if closing
                    // the workbooks throws.
                    Utils.SetCulture4Excel();
                    try
                    {
                        try
                        {
                            foreach (Excel._Workbook book in ExcelApp.Workbooks)
                            {
                                // Each book has its own try, so one failing close is traced and
                                // the other books are still closed. The outer catch reports errors
                                // from the enumeration itself.
                                try
                                {
                                    Trace.WriteLine(String.Format("\t{0} Closing...", book.Name));
                                    book.Close(Type.Missing, Type.Missing, Type.Missing);
                                }
                                catch (Exception e)
                                {
                                    Utils.TraceError(e);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Utils.ReportError(e);
                        }
                    }
                    finally
                    {
                        Utils.SetCulture2Original();
                    }

                    if (m_mtx_disconnect != null)
                    {
                        try
                        {
                            m_mtx_disconnect.ReleaseMutex();
                            m_mtx_disconnect.Close();
                            m_mtx_disconnect = null;
                        }
                        catch (Exception e)
                        {
                            Utils.TraceError(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracked books are closed whatever ok_clicked says; the work dialog itself is left for
        /// CloseForms to dispose.
        /// </summary>
        private void OnWorkClosing(bool ok_clicked)
        {
            Trace.WriteLine("Connect.OnWorkClosing");

            CloseOpenAndRenamedBooks();

            // Only a standalone session owns this mutex; the null check skips the release if
            // OnWizClosing already did it.
            if (m_is_standalone && m_mtx_disconnect != null)
            {
                try
                {
                    m_mtx_disconnect.ReleaseMutex();
                    m_mtx_disconnect.Close();
                    m_mtx_disconnect = null;
                }
                catch (Exception e)
                {
                    Utils.TraceError(e);
                }
            }
        }
        #endregion

        /// <summary>
        /// One name-to-book dictionary is built and used by both holders. Books the program opened
        /// are closed before the renamed ones. If a CloseBooks call throws, the Clear after it is
        /// skipped and the exception goes on up once the culture is restored.
        /// </summary>
        private void CloseOpenAndRenamedBooks()
        {
            Utils.SetCulture4Excel();
            try
            {
                Dictionary<string, Excel._Workbook> dict = ExcelHelper.GetBooksDictionary(ExcelApp.Workbooks);

                // Books are saved only when the run replaced something; a cancelled wizard and a
                // search-only run close them without saving.
                bool dont_save = !RenamedBooks.UpdateOccurs;
                ProgramOpenBooks.CloseBooks(dict, dont_save);
                ProgramOpenBooks.Names.Clear();

                RenamedBooks.CloseBooks(dict, dont_save);
                RenamedBooks.Names.Clear();
            }
            finally
            {
                Utils.SetCulture2Original();
            }
        }
        #region IRibbonExtensibility interface

        /// <summary>
        /// Returns the ribbon XML from resources only while connected; before OnConnection or after
        /// OnDisconnection it returns an empty string.
        /// </summary>
        public string GetCustomUI(string ribbon_id)
        {
            if (!m_is_connected)
            {
                return "";
            }

            return RenreVex.Properties.Resources.STR_RIBBON_XML;
        }

        /// <summary>
        /// A failure is reported to the user and null is returned instead of a picture.
        /// </summary>
        public stdole.IPictureDisp GetAllImages(string image_name)
        {
            stdole.IPictureDisp iPictRet = null;
            try
            {
                iPictRet = CustomAxHost.GetIPictureDispFromImage(GetImageByName(image_name));
            }
            catch (Exception ex)
            {
                Utils.ReportError(ex);
            }
            return iPictRet;
        }

        /// <summary>
        /// Picks an icon resource and the image index passed to BuildIcon. For example, "Help"
        /// gives ICO_HELP at index 4, "About" gives ICO_MAIN at index 1, and an unknown name gives
        /// ICO_MAIN at index 4. Any exception is traced and null is returned.
        /// </summary>
        public static Image GetImageByName(string image_name)
        {
            int size_idx = 1;//64x64
            MultiIcon mIcon;
            Image imgRet = null;
            try
            {
                mIcon = null;
                switch (image_name)
                {
                    case IMGID_HOMEPAGE: 
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_URL); 
                        break;
                    case IMGID_LICENSE: 
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_LICENSE); 
                        break;
                    case IMGID_REGISTER: 
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_REGISTER); 
                        break;
                    case IMGID_LANGUAGE: 
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_LANGUAGE); 
                        break;
                    case IMGID_ABOUT: 
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_MAIN); 
                        break;
                    case IMGID_SETTINGS: 
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_OPTIONS); 
                        break;
                    case IMGID_HELP:
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_HELP);
                        size_idx = 4;//32x32
                        break;
                    case IMGID_MAIN:
                    default:
                        mIcon = new MultiIcon(RenreVex.Properties.Resources.ICO_MAIN);
                        size_idx = 4;
                        break;
                }

                // ToBitmap returns a new Bitmap, so the Icon can be disposed here while the caller
                // owns the image.
                using (Icon i = mIcon.BuildIcon(size_idx))
                {
                    imgRet = i.ToBitmap();
                }
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                imgRet = null;
            }
            return imgRet;
        }

        /// <summary>
        /// Every control gets the same screentip, and GetSupertip likewise returns one supertip for
        /// all.
        /// </summary>
        public string GetScreentip(IRibbonControl control)
        {
            return RenreVex.Properties.Resources.STR_SCREEN_TIP;
        }
        public string GetSupertip(IRibbonControl control)
        {
            return RenreVex.Properties.Resources.STR_SUPER_TIP;
        }

        public void OnMainButton(IRibbonControl control)
        {
            DoMainButton();
        }
        public void OnHelp(IRibbonControl control)
        {
            DoHelp(HelpTopicIdx.intro);
        }
        public void OnAbout(IRibbonControl control)
        {
            DoAbout();
        }
        public void OnRegister(IRibbonControl control)
        {
            DoRegister();
        }
        public void OnLicense(IRibbonControl control)
        {
            DoLicense();
        }
        public void OnHomepage(IRibbonControl control)
        {
            DoHomepage();
        }
        public void OnSettings(IRibbonControl control)
        {
            DoSettings();
        }
        /// <summary>
        /// Maps the ribbon control ids to the same codes the bar buttons keep in their Tag; any
        /// other id is ignored.
        /// </summary>
        public void OnLanguage(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "Help.Language.Eng":
                    DoLanguage("en");
                    break;
                case "Help.Language.Rus":
                    DoLanguage("ru");
                    break;
            }
        }

        /// <summary>
        /// With no licence, the start wizard is shown again and again while it reports a language
        /// change and no licence loads. It stops once a licence loads or the wizard closes without
        /// a language change, which leaves null. A trial counts as expired when ActivityDays is
        /// negative or above TrialPeriod: with TrialPeriod 30, 31 days shows the end wizard but 30
        /// does not.
        /// </summary>
        internal static MlLicense GetLicense()
        {
            MlLicense lic;
            lic = MlLicenseManager.LoadLicense();
            if (lic == null)
            {
                bool ok = true;
                while (ok && lic == null)
                {
                    MyStartWizard wiz = new MyStartWizard();
                    wiz.ShowDialog();
                    WizardResultEnum ec = wiz.WizardResult;
                    ok = wiz.languageChanged;
                    lic = MlLicenseManager.LoadLicense();
                }
            }
            else if (lic.LicenseType == LicenseType.Trial)
            {
                if (lic.ActivityDays < 0 || MlLicenseManager.TrialPeriod < lic.ActivityDays)
                {
                    MyEndWizard myend = new MyEndWizard();
                    myend.ShowDialog();
                    lic = MlLicenseManager.LoadLicense();
                    // If the end wizard left a trial licence in place (or none), null is returned,
                    // so an expired trial is never handed back to the caller.
                    if (lic != null && lic.LicenseType == LicenseType.Trial)
                    {
                        lic = null;
                    }
                }
            }

            return lic;
        }

        #endregion

        #region Main invokations
        /// <summary>
        /// Any open dialogs are replaced by a fresh wizard, and UpdateOccurs is reset so the next
        /// close decides about saving from this run alone. Show returns at once; the outcome
        /// arrives later in OnWizClosing.
        /// </summary>
        private void DoMainButton()
        {
            Trace.WriteLine("Connect.DoMainButtonClick");

            try
            {
                Utils.SetUICulture(s_culture);

                CloseForms();

                m_wiz_dlg = new SandRWizard(m_engine, m_sources, m_rules_mgr, m_is_standalone);
                m_wiz_dlg.WizClosing += new SandRWizard.WizClosingHandler(OnWizClosing);

                RenamedBooks.UpdateOccurs = false;

                m_wiz_dlg.Show();
            }
            catch (COMException ex)
            {
                Utils.ReportError(ex);
            }
            catch (Exception ex)
            {
                Utils.ReportError(ex);
            }
        }

        /// <summary>
        /// Do blocks its thread: it opens the topic by context id, waits for that help window to
        /// close and then makes a second call on the same handle.
        /// </summary>
        private class ShowHelp
        {
            HelpTopicIdx m_topic;
            object m_parent = null;

            public ShowHelp(HelpTopicIdx topic, object parent)
            {
                m_topic = topic;
                m_parent = parent;
            }
            public void Do()
            {
                IntPtr helpHandle;
                string help_file;

                // When parent is not a Control, the active window becomes the owner.
                Control host = m_parent as Control;

                help_file = Utils.TrimPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) + "\\" + RenreVex.Properties.Resources.STR_HELP_FILE;
                
                helpHandle = HtmlHelp
                (
                    new HandleRef
                    (
                        host,
                        (host != null) ? host.Handle : GetActiveWindow()
                    ),
                    help_file,
                    15,//help by context
                    (int)m_topic//topic value
                );

                HandleRef hwnd = new HandleRef(null, helpHandle);
                
                // Polls every 100 ms. If HtmlHelp returned no window, IsWindow returns 0 and the
                // loop ends at once.
                while (IsWindow(hwnd) != 0)
                {
                    Thread.Sleep(100);
                }
                
                HtmlHelp(hwnd, help_file, 18, (int)m_topic);
            }
        }

        /// <summary>
        /// The topic's numeric value finishes the prepared command line, so topic value 3 gives
        /// args ending in "-t=3". Failures are only traced, and parent is not used by this path.
        /// </summary>
        internal static void DoHelp(HelpTopicIdx topic, object parent)
        {
            try
            {
                if (s_help_process != null && !s_help_process.HasExited)
                {
                    s_help_process.Kill();
                }
                s_help_process = Process.Start("rundll32.exe", s_help_cmd_line_args + ((int)topic).ToString());
            }
            catch (Exception e)
            {
                Utils.TraceError(e);
            }
        }

        internal static void DoHelp(HelpTopicIdx topic)
        {
            DoHelp(topic, null);
        }

        /// <summary>
        /// The culture is set before the form is built so its resources load in the chosen
        /// language.
        /// </summary>
        internal static void DoAbout()
        {
            Utils.SetUICulture(s_culture);
            MyAbout about = new MyAbout();
            about.ShowDialog();
        }

        /// <summary>
        /// Shown modally under whatever UI culture is current; this method does not set s_culture.
        /// </summary>
        internal static void DoRegister()
        {
            MyRegistration registration = new MyRegistration();
            registration.ShowDialog();
        }

        internal static void DoLicense()
        {
            DoHelp(HelpTopicIdx.license);
        }

        internal static void DoHomepage()
        {
            // Appends a fixed query string to the resource URL and hands it to Process.Start, with
            // no catch here.
            Process.Start(RenreVex.Properties.Resources.STR_HOMEPAGE + "?dstr");
        }

        internal static void DoSettings()
        {
            Utils.SetUICulture(s_culture);

            SettingsDlg dlg = new SettingsDlg();
            dlg.ShowDialog();
        }

        /// <summary>
        /// The UI culture is switched before the warning so the message already shows in the new
        /// language. s_culture is updated after that and written to the registry in
        /// OnDisconnection. For example, with s_culture ru-RU, "en" gives the specific culture
        /// en-US.
        /// </summary>
        public static void DoLanguage(string lang_id)
        {
            // Compares the two-letter ISO name of the current culture with the tag passed in ("en"
            // or "ru"), so choosing the language already in use changes nothing.
            if (string.Compare(s_culture.TwoLetterISOLanguageName, lang_id, true) != 0)
            {
                Utils.SetUICulture(CultureInfo.CreateSpecificCulture(lang_id));
                Utils.ShowWarning(null, RenreVex.Properties.Resources.STR_LANGUAGE_CHANGED);
                s_culture = CultureInfo.CreateSpecificCulture(lang_id);
            }
        }
        #endregion
    }
}
