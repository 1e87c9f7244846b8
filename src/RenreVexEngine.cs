using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;

using RenreVex.Properties;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;



namespace RenreVex {
	/// <summary>
    /// Replacement pair
    /// </summary>
    public class Rule : ICloneable {
        /// <summary>
        /// The rule's target
        /// </summary>
		public class FindWhat : ICloneable {
			public string Interpret { get { return m_interpret; } }
			public void InterpretAs(int type_idx) {
				// Regexp rules are used as typed, so only plain and wildcard texts are converted.
				if (type_idx == (int)UseAdv.none) 
					Pattern.PlainToRegex(m_str, out m_interpret);
				else if (type_idx == (int)UseAdv.wildcards)
					Pattern.WildcardToRegex(m_str, out m_interpret);
				//else m_interpret field is not affected
			}
			public FindWhat(string str) {
				m_str = str;
				m_interpret = str;
			}
			public override string ToString() { return m_str; }
			FindWhat(string str, string interpret) {
				m_str = str;
				m_interpret = interpret;
			}
			public object Clone() {
				return new FindWhat(m_str, m_interpret);
			}
			public void Assign(string s) {
				m_str = s;
				m_interpret = s;
			}
			private string m_str;
			private string m_interpret;
		}
		/// <summary>
		/// The rule's replace-with part
		/// </summary>
		public class ReplaceWith : ICloneable {
			public string Interpret { get { return m_interpret; } }
			public void InterpretAs(int type_idx) {
				// Only plain replacement text is converted; wildcard and regexp rules keep the
				// typed replacement as the regex substitution string.
				if (type_idx == (int)UseAdv.none) 
					Pattern.ReplacementToRegex(m_str, out m_interpret);
			}
			public ReplaceWith(string str) {
				m_str = str;
				m_interpret = str;
			}
			public override string ToString() { return m_str; }
			ReplaceWith(string str, string interpret) {
				m_str = str;
				m_interpret = interpret;
			}
			public object Clone() {
				return new ReplaceWith(m_str, m_interpret);
			}
			public void Assign(string s) {
				m_str = s;
				m_interpret = s;
			}
			private string m_str;
			private string m_interpret;
		}
		/// <summary>
		/// Stub class
		/// </summary>
		public class Format : ICloneable {
			public object Clone() {
				return new Format();
			}
		}

		//---------------------------------------------------------

        /// <summary>
        /// Data type
        /// </summary>
		public enum SearchFor : byte {cells_formulas = 0, cells_values, comments, hyperlinks, shapes, headers, footers, worksheet, builtin_prop, custom_prop, links, count};
		/// <summary>
		/// A search direction and/or span
		/// </summary>
		public enum Within : byte {all_open_books = 0, workbook, sheet, count};
		/// <summary>
		/// Data type
		/// </summary>
		public enum UseAdv : int {none = -1, regexp = 0, wildcards, count};
		/// <summary>
		/// Data type
		/// </summary>
		[FlagsAttribute]
		public enum SearchForMask : ulong {none = 0, cells_formulas = 1UL, cells_values = 2UL, comments = 4UL, hyperlinks = 8UL, shapes = 16UL, headers = 32UL, footers = 64UL, 
			/// <summary>
			/// count is the number of search kinds, not a flag; all_wo_values is every flag except
			/// cells_values, all_wo_formulas every flag except cells_formulas.
			/// </summary>
			worksheet = 128UL, builtin_prop = 256UL, custom_prop = 512UL, links = 1024UL, count=11UL,
			all_wo_values = 2045UL, all_wo_formulas = 2046UL};
		/// <summary>
		/// Data type
		/// </summary>
		protected enum OtherOpt : int {match_case = 0, whole_word, regexp, wildcards, count=4};
		/// <summary>
		/// Data type
		/// </summary>
		[FlagsAttribute]
		protected enum OtherOptMask : ulong {none = 0, match_case = 1UL, whole_word = 2UL, regexp = 4UL, wildcards = 8UL, count=4UL};

        //---------------------------------------------------------

		private OtherOptMask m_other_opt;
		/// <summary>
		/// New rules search cell formulas and comments.
		/// </summary>
		private SearchForMask m_search_for = SearchForMask.cells_formulas | SearchForMask.comments;
		private FindWhat m_target = new FindWhat("");
		private Format m_fmt_target = new Format();
		private ReplaceWith m_value = new ReplaceWith("");
		private Format m_fmt_value = new Format();

		//----------------------------------------

		/// <summary>
		///  Used internaly in FromString method
		/// </summary>
		protected OtherOptMask OtherOptions { get { return m_other_opt; } set { m_other_opt = value; } }
		public bool MatchCase {
			get { return (m_other_opt & OtherOptMask.match_case) != 0; }
			set { if (value) m_other_opt |= OtherOptMask.match_case; else m_other_opt &= ~OtherOptMask.match_case; }
		}
		public bool MatchWholeWord {
			get { return (m_other_opt & OtherOptMask.whole_word) != 0; }
			set { if (value) m_other_opt |= OtherOptMask.whole_word; else m_other_opt &= ~OtherOptMask.whole_word; }
		}
		public int UseAdvIdx {
			get {
				// If both bits are set, as a parsed OTHR value may do, regexp wins.
				if ((m_other_opt & OtherOptMask.regexp) != 0) return (int) UseAdv.regexp;
				if ((m_other_opt & OtherOptMask.wildcards) != 0) return (int) UseAdv.wildcards;
				return (int) UseAdv.none;
			}
			set {
                // The setter keeps at most one of the regexp and wildcards bits set.
                if (value == (int)UseAdv.regexp) {
					m_other_opt |= OtherOptMask.regexp;
					m_other_opt &= ~OtherOptMask.wildcards;
                } else if (value == (int)UseAdv.wildcards) {
                    m_other_opt &= ~OtherOptMask.regexp;
                    m_other_opt |= OtherOptMask.wildcards;
                }
				else m_other_opt &= ~(OtherOptMask.regexp | OtherOptMask.wildcards);
			}
		}
		/// <summary>
		/// Search in
		/// </summary>
		public SearchForMask SearchType {
			get { return m_search_for; }
			set { m_search_for = value; }
		}
        /// <summary>
        /// "Find What"
        /// </summary>
		public FindWhat Target {
			get { return m_target; }
			set { m_target = value; }
		}
		public Format TargetFmt {
			get { return m_fmt_target; }
			set { m_fmt_target = value; }
		}
		/// <summary>
        /// "Replace With"
        /// </summary>
        public ReplaceWith Value {
			get { return m_value; }
			set { m_value = value; }
		}
		public Format ValueFmt {
			get { return m_fmt_value; }
			set { m_fmt_value = value; }
		}
		
		//-----------------------------------------------
        /// <summary>
        /// clone constructor
        /// </summary>
        /// <returns>clone of the object</returns>
		public object Clone() {
			Rule rule = new Rule();
			rule.m_other_opt = m_other_opt;
			rule.m_search_for = m_search_for;
			rule.m_target = (FindWhat) m_target.Clone();
			rule.m_fmt_target = (Format)m_fmt_target.Clone();
			rule.m_value= (ReplaceWith) m_value.Clone();
			rule.m_fmt_value = (Format)m_fmt_value.Clone();
			return rule;
		}
        /// <summary>
        /// Check if a SearchFor flag is set
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public bool CheckSearchType(SearchForMask mask) {
			return (m_search_for & mask) != 0;
		}
        /// <summary>
        /// Finalizes the rule. Now it does nothing.
        /// </summary>
        /// <returns></returns>
        public Rule Commit() {
			return this; }
        /// <summary>
        /// Check if a text matches the rule.
        /// </summary>
        /// <param name="text">input text</param>
        /// <returns>true if matches</returns>
        public bool Match(string text) {
			string wh, str;
			bool res;
			switch (UseAdvIdx) {
				case (int)UseAdv.none:
					str = text;
					// Plain mode compares the raw text, not Interpret; with MatchWholeWord the
					// whole text must equal the search term, and an empty term matches any text
					// when whole-word is off.
					if (MatchCase)
						wh = m_target.ToString();
					else {
						str = text.ToLower();
						wh = m_target.ToString().ToLower();
					}
					res = false;
					if (MatchWholeWord)
						res = wh.CompareTo(str) == 0;
					else
						res = 0 <= str.IndexOf(wh);
					return res;

				case (int)UseAdv.regexp:
				case (int)UseAdv.wildcards: 
					try {
						RegexOptions rx_opts = RegexOptions.Multiline;
						if (!MatchCase) rx_opts |= RegexOptions.IgnoreCase;
						if (MatchWholeWord) {
							// Whole-word here means the first match must be as long as the input;
							// it is only the whole text when that match starts at 0, which a
							// full-length match always does.
							Match m = Regex.Match(text, m_target.Interpret, rx_opts);
							return m.Success && (m.Length == text.Length);
						}
						return Regex.IsMatch(text, m_target.Interpret, rx_opts);
					} catch {
						return false;
					}
				default:
					// Unreachable through UseAdvIdx, which only yields none, regexp or wildcards.
					return true;
			}
		}
        /// <summary>
        /// Substitutes part of a text corresponfing to "Find What" with "Replace With".
        /// </summary>
        /// <param name="text">input text</param>
        /// <returns>output text</returns>
        public string Replace(string text) {
			string txt = "";
			switch (UseAdvIdx) {
				case (int)UseAdv.none:
				case (int)UseAdv.regexp:
				case (int)UseAdv.wildcards:
					try {
						RegexOptions rx_opts = RegexOptions.Multiline;
						if (!MatchCase) rx_opts |= RegexOptions.IgnoreCase;
						// Every mode, plain included, goes through Regex.Replace, so Target and
						// Value must already hold their regex forms from InterpretAs.
						// MatchWholeWord is not applied here, unlike in Match.
						txt = Regex.Replace(text, m_target.Interpret, m_value.Interpret, rx_opts);
					} catch (Exception exc) {
						Utils.TraceError(exc);
						// An invalid pattern leaves the text unchanged instead of failing the
						// whole replacement.
						txt = text;
					}
					break;
				default:
					throw new ArgumentException(Resources.STR_REPLACE_INVALID_ADV);
			}
			return txt;
		}
        /// <summary>
        /// Serializes the rule to a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
			// Values are written unescaped, so a search or replacement text holding a line break
			// cannot be read back by FromString.
			return string.Format(
				".\r\nFIND={0}\r\nREPL={1}\r\nSFOR={2}\r\nOTHR={3}\r\n\r\n",
				this.Target.ToString(), this.Value.ToString(),
				(ulong) this.SearchType,
				(ulong) this.OtherOptions
			);
		}
        /// <summary>
        /// Parses rules from a string
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<Rule> FromString(string text) {
			List<Rule> rules = new List<Rule>();
			// Each rule is a "." line followed by exactly four "KEY=value" lines; the keys are not
			// checked, so groups 1 to 4 are taken by position as FIND, REPL, SFOR and OTHR, the
			// order ToString writes them.
			MatchCollection ruleMatches = Regex.Matches(text, 
				@"\.\s*?(?:^[a-zA-Z0-9_]{4}\s*?=\s*?([^\r\n]*)(?:\r\n|\n|\r))(?:^[a-zA-Z0-9_]{4}\s*?=\s*?([^\r\n]*)(?:\r\n|\n|\r))(?:^[a-zA-Z0-9_]{4}\s*?=\s*?([^\r\n]*)(?:\r\n|\n|\r))(?:^[a-zA-Z0-9_]{4}\s*?=\s*?([^\r\n]*)(?:\r\n|\n|\r))",
				RegexOptions.Multiline | RegexOptions.Compiled);

			if (0 < ruleMatches.Count) {
				foreach (Match m in ruleMatches) {
					Rule rule = new Rule();

					GroupCollection gs = m.Groups;
					// Stops at the first match with fewer than the five expected groups; rules
					// already parsed are still returned.
					if (gs.Count < 5) break;
					rule.Target = new FindWhat(gs[1].Value);
					rule.Value = new ReplaceWith(gs[2].Value);
					// A non-numeric or negative SFOR or OTHR value throws here and aborts the
					// whole parse, not just this rule.
					rule.SearchType = (SearchForMask) Convert.ToUInt64(gs[3].Value);
					rule.OtherOptions = (OtherOptMask) Convert.ToUInt64(gs[4].Value);
					// Interpreted once OTHR has set the matching type, so a loaded plain or
					// wildcard rule means what it meant when saved.
					rule.Target.InterpretAs(rule.UseAdvIdx);
					rule.Value.InterpretAs(rule.UseAdvIdx);
					rules.Add(rule);
				}

			}
			return rules;
		}
    }


	/// <summary>
    /// Some functions
    /// </summary>
    public struct Utils {
        /// <summary>
        /// Save current working Culture
        /// </summary>
        private static System.Globalization.CultureInfo s_orig_culture;
		private static System.Globalization.CultureInfo s_orig_ui_culture;

        static Utils() {
			s_orig_culture = System.Threading.Thread.CurrentThread.CurrentCulture; 
			s_orig_ui_culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }

		public static void ReportError(Exception e) {
			ReportError(e, true);
		}
		//just to distinguish fom overloaded version
		public static void ReportError(COMException e, bool show_stack_trace) {
			ReportError((Exception)e, show_stack_trace);
		}
		public static void ReportError(Exception e, bool show_stack_trace) {
			if (show_stack_trace)
				MessageBox.Show(string.Format("\n\nError:\n{0}\n\nStackTrace:\n{1}\n", e.Message, e.StackTrace), Resources.STR_APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				MessageBox.Show(string.Format("Error:\n{0}\n", e.Message), Resources.STR_APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		public static string FormatError(Exception e) {
			return string.Format("--------------------------------\nError:\n{0}\n\nStackTrace:\n{1}\n--------------------------------\n", e.Message, e.StackTrace);
		}
		//can be disabled at runtime using debuger to avoid too numerous exceptions.
		public static void TraceError(Exception e) {
			// Trace output depends on Connect.TraceEnabled at the time of each call.
			if (Connect.TraceEnabled)
				Trace.WriteLine(FormatError(e));
		}

		/// <summary>
		/// Shows modal message box with XP-like graphics and "dont show me again" option
		/// if subkey is not null then option's value is stored in HKCU\[subkey][val]
		/// useful to remember user's decision
		/// </summary>
		/// <param name="text">displayed to user string</param>
		/// <param name="subkey">where in the registry this infoDlg decision should be stored, if null value (0) is used instead</param>
		/// <param name="val">name of registry value where user's decision is stored (boolean only, ie. 1 or 0)</param>
		/// <returns>DialogResult</returns>
		public static DialogResult ShowWarning(string text, string subkey, string val) {
			return ShowWarning(null, text, subkey, val, true, HelpTopicIdx.none);
		}
		public static DialogResult ShowWarning(Form owner, string text, string subkey, string val) {
			return ShowWarning(owner, text, subkey, val, true, HelpTopicIdx.none);
		}
		public static DialogResult ShowWarning(Form owner, string text, string subkey, string val, bool has_dont_show_option) {
			return ShowWarning(owner, text, subkey, val, has_dont_show_option, HelpTopicIdx.none);
		}
		public static DialogResult ShowWarning(Form owner, string text, string subkey, string val, bool has_dont_show_option, HelpTopicIdx topic) {
			// The dialog is disposed after it closes; its result is returned.
			using (InfoDlg info_dlg = new InfoDlg(owner, text, subkey, val, has_dont_show_option, topic)) {
				return info_dlg.ShowDialog();
			}
		}
		public static void ShowWarning(Form owner, string text) {
			MessageBox.Show(owner, text, Resources.STR_APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// read a (DWord) value from registry similar to GetProfileInt().
		/// </summary>
		/// <param name="regkey">registry key where the dword is</param>
		/// <param name="valname">value name</param>
		/// <param name="def_val">default value on failure or of non DWord type</param>
		/// <returns></returns>
		public static int GetOptionFromRegistry(string regkey, string valname, int def_val) {
			try {
				// CreateSubKey opens the key or creates it, so reading an option may create the
				// key.
				using (RegistryKey app_regkey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
					try {
						// GetValueKind throws when the value is absent; that is caught and falls
						// through to writing the default, so a missing value is created on first
						// read.
						if (1 <= app_regkey.ValueCount && RegistryValueKind.DWord == app_regkey.GetValueKind(valname))
							return (int) app_regkey.GetValue(valname);
					} catch (Exception exc) { Utils.TraceError(exc); }
					//there were not any dword value or a dword, not in a wanted form
					app_regkey.SetValue(valname, def_val, RegistryValueKind.DWord);
				}
				
			} catch (Exception exc) {
				ReportError(exc, false);
			}
			return def_val;

		}
		/// <summary>
		/// write a (DWord) value to registry similar to WriteProfileInt()
		/// </summary>
		/// <param name="regkey">registry key where the dword is</param>
		/// <param name="valname">value name</param>
		/// <param name="val">value</param>
		public static void SetOptionToRegistry(string regkey, string valname, int val) {
			try {
				using (RegistryKey app_regkey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
					app_regkey.SetValue(valname, val, RegistryValueKind.DWord);
				}
			} catch (Exception exc) {
				ReportError(exc, false);
			}
		}

		/// <summary>
		/// read a (String) value from registry similar to GetProfileString().
		/// </summary>
		/// <param name="regkey">registry key where the string is</param>
		/// <param name="valname">value name</param>
		/// <param name="def_val">default value on failure or of non String type</param>
		/// <returns></returns>
		public static string GetOptionFromRegistry(string regkey, string valname, string def_val) {
			try {
				using (RegistryKey app_regkey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
					try {
						if (1 <= app_regkey.ValueCount && RegistryValueKind.String == app_regkey.GetValueKind(valname))
							return (string) app_regkey.GetValue(valname);
					} catch { }
					//there were not any string value or a value, not in a wanted form
					app_regkey.SetValue(valname, def_val, RegistryValueKind.String);
				}

			} catch (Exception exc) {
				ReportError(exc, false);
			}
			return def_val;

		}
		/// <summary>
		/// write a (String) value to registry similar to WriteProfileString()
		/// </summary>
		/// <param name="regkey">registry key where the string is</param>
		/// <param name="valname">value name</param>
		/// <param name="val">value</param>
		public static void SetOptionToRegistry(string regkey, string valname, string val) {
			try {
				using (RegistryKey app_regkey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
					app_regkey.SetValue(valname, val, RegistryValueKind.String);
				}
			} catch (Exception exc) {
				ReportError(exc, false);
			}
		}

		/// <summary>
		/// get current culture
		/// </summary>
		public static System.Globalization.CultureInfo OriginalCulture { 
			get { 
				return s_orig_culture; 
			}
		}

		/// <summary>
		/// since we don't analyse conversions between cultures, just use invariant culture for Excel and return back in the end
		/// </summary>
		public static void SetCulture4Excel() {
			if (s_orig_culture == null)
				s_orig_culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Excel calls run under en-US so numbers and dates use one fixed format;
			// SetCulture2Original restores the saved culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
		}
		public static void SetCulture2Original() {
			if (s_orig_culture != null)
				System.Threading.Thread.CurrentThread.CurrentCulture = s_orig_culture;
		}
		public static void SetCulture(System.Globalization.CultureInfo culture) {
			if (culture != null) {
				// The culture replaced here becomes the one later restored, overwriting the
				// culture saved at start-up.
				s_orig_culture = System.Threading.Thread.CurrentThread.CurrentCulture;
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			} else {
				// With null the saved culture is restored, or en-US when none was saved.
				System.Threading.Thread.CurrentThread.CurrentCulture = (null != s_orig_culture) ?
					s_orig_culture : new System.Globalization.CultureInfo("en-US");
			}
		}
		public static void SetUICulture(System.Globalization.CultureInfo culture) {
			if (culture != null) {
				s_orig_ui_culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
				System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
			}
			else {
				// With null the UI culture saved by the last non-null call, or at start-up, is
				// restored.
				System.Threading.Thread.CurrentThread.CurrentUICulture = s_orig_ui_culture;
			}
		}


		/// <summary>
		/// serializes an object to "data_file"
		/// </summary>
		/// <param name="data_file">file to store the object to</param>
		/// <param name="obj">object</param>
		public static void Save<T>(string data_file, T obj) {
			// A null object writes nothing and leaves any existing file untouched.
			if (null == obj)
				return;
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			Directory.CreateDirectory(Constants.APP_DATA_PATH);
			// FileMode.Create truncates an existing file, so a failed Serialize can leave it
			// partly written.
			using (FileStream fs = new FileStream(Constants.APP_DATA_PATH + "\\" + data_file, FileMode.Create)) {
				serializer.Serialize(fs, obj);
			}
		}
		/// <summary>
		/// deserializes an object from "data_file"
		/// </summary>
		/// <param name="data_file">file to load the object from</param>
		/// <param name="obj">object</param>
		public static void Load<T>(string data_file, out T obj) {
			obj = default(T);
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			// Throws when the file is missing; obj stays default(T) in that case.
			using (FileStream fs = new FileStream(Constants.APP_DATA_PATH + "\\" + data_file, FileMode.Open)) {
				obj = (T) serializer.Deserialize(fs);
			}
		}

		/// <summary>
		/// get unique file name for replacements results file or stored version of a file, if it is in use by other applications
		/// </summary>
		/// <param name="dir_name">directory</param>
		/// <param name="file_name">original file name</param>
		/// <param name="new_file_name">concrete file name</param>
		public static void GetUniqueFileName(string dir_name, string file_name, out string new_file_name) {
			string file_base = GetAuxFileName(AuxFileNameType.renamed);
			string ext = Path.GetExtension(file_name);
			// The builder starts as "<dir>\<name without extension><stamp>"; idx points one past
			// the stamp so that inserting '-' at idx-1 leaves the counter starting at idx.
			StringBuilder builder = new StringBuilder(dir_name + "\\" + file_name.Substring(0, file_name.Length - ext.Length), dir_name.Length + file_name.Length + file_base.Length + 10);
			builder.Append(file_base);
			int idx = builder.Length + 1;
			builder.Append(ext);
			string candidate = builder.ToString();
			if (!File.Exists(candidate)) {
				new_file_name = candidate;
				return;
			}
			// Only reached when the plain stamped name exists; the name becomes
			// "<stamp>-<n><ext>", trying n from 0 to 9999 before giving up.
			builder.Insert(idx - 1, '-');
			for (int i = 0; i < 10000; i++) {
				// Drops the previous counter and extension so each pass rebuilds
				// "<stamp>-<i><ext>" from the same prefix.
				builder.Remove(idx, builder.Length - idx);
				builder.Insert(idx, i);
				builder.Append(ext);
				if (!File.Exists(builder.ToString())) {
					new_file_name = builder.ToString();
					return;
				}
			}
			// The message shows the prefix up to and including the '-', followed by "XX" in place
			// of the counter.
			throw new Exception(string.Format("Can't create the file \"{0}XX\"!", builder.ToString().Substring(0, idx)));
		}
		public enum AuxFileNameType { backup, renamed, }
		/// <summary>
		/// create a string to use it in file name: it contains of current date and time
		/// string replaces all characters used for some special purposes in the culture,
		/// i.e. there are no chars like :%<>|./
		/// </summary>
		/// <param name="name_type">kind of auxiliary file</param>
		/// <returns></returns>
		public static string GetAuxFileName(AuxFileNameType name_type) {
			// Produces for example "-upd-<date>-14_05_09_37" with hours, minutes, seconds and
			// hundredths, so two names made within the same hundredth of a second are equal;
			// GetUniqueFileName then adds a counter.
			return string.Format(@"-{0}-{1}-{2:HH}_{2:mm}_{2:ss}_{2:ff}",
				name_type == AuxFileNameType.backup ? "bak" : "upd",
				Regex.Replace(DateTime.Now.ToString("d", OriginalCulture), @"[\.\:\%\<\>\|/]", "_").Replace(' ', '-'),
				DateTime.Now);
		}

		internal static string TrimPath(string path) {
			if (path.Length < 1)
				return path;
			int idx = path.Length - 1;
			// Removes only one trailing backslash; an empty path is returned as is.
			if (path[idx] != '\\')
				return path;
			return path.Substring(0, idx);
		}

		public static class FormPosition {
			private const string REGVAL_X = "X";
			private const string REGVAL_Y = "Y";
			private const string REGVAL_WIDTH = "Width";
			private const string REGVAL_HEIGHT = "Height";
			public static bool Load(string regkey, Form wnd) {
				int width, height, x, y;
				try {
					using (RegistryKey app_regkey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
						// A missing value returns null and the int cast throws, which sends the
						// form to the centred fallback.
						width = (int) app_regkey.GetValue(REGVAL_WIDTH);
						height = (int) app_regkey.GetValue(REGVAL_HEIGHT);
						x = (int) app_regkey.GetValue(REGVAL_X);
						y = (int) app_regkey.GetValue(REGVAL_Y);

						// A window lying wholly left of or above the origin is moved back to 0 on
						// that axis so it cannot be restored out of sight.
						if (x + width < 1)
							x = 0;
						if (y + height < 1)
							y = 0;
						wnd.Location = new System.Drawing.Point(x, y);
						//Only resizable forms
						if (wnd.FormBorderStyle == FormBorderStyle.Sizable)
							wnd.Size = new System.Drawing.Size(width, height);
					}
					return true;
				} catch (Exception ex) { //if failed use center positioning
					Utils.TraceError(ex);
					try {
						wnd.StartPosition = FormStartPosition.CenterParent;
						if (wnd.Parent != null) {
							System.Drawing.Point pnt = wnd.Parent.Location;
							System.Drawing.Size sz = wnd.Parent.Size;
							pnt.Offset((sz.Width - wnd.Size.Width) / 2, (sz.Height - wnd.Size.Height) / 2);
							wnd.Location = pnt;
						}
						else {
							Screen scr = Screen.FromControl(wnd);
							System.Drawing.Rectangle rect = scr.WorkingArea;
							System.Drawing.Point pnt = new System.Drawing.Point();
							// Centres on the working area but never places the top-left corner
							// above or left of it when the form is larger.
							pnt.X = Math.Max(rect.X, rect.X + (rect.Width - wnd.Size.Width) / 2);
							pnt.Y = Math.Max(rect.Y, rect.Y + (rect.Height - wnd.Size.Height) / 2);
							wnd.Location = pnt;
						}
					} catch(Exception exc) {
						Utils.TraceError(exc);
					}
				}
				// False tells the caller no stored position was found and the form was centred
				// instead.
				return false;
			}

			public static void Save(string regkey, Form wnd) {
				try {
					using (RegistryKey app_regkey = Registry.CurrentUser.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
						System.Drawing.Point location = wnd.Location;
						System.Drawing.Size size = wnd.Size;
						app_regkey.SetValue(REGVAL_X, location.X, RegistryValueKind.DWord);
						app_regkey.SetValue(REGVAL_Y, location.Y, RegistryValueKind.DWord);
						app_regkey.SetValue(REGVAL_WIDTH, size.Width, RegistryValueKind.DWord);
						app_regkey.SetValue(REGVAL_HEIGHT, size.Height, RegistryValueKind.DWord);
					}
				} catch (Exception exc) { Utils.TraceError(exc); }
			}

		}
	};
}
