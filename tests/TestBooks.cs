using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PelriRia.Licensing;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex.Tests
{
    /// <summary>Stand-in workbooks for the tests: files in the stand-in's XML format, opened in a
    /// fresh stand-in Application; and the trial licence replacing needs.</summary>
    static class TestBooks
    {
        /// <summary>Disposes the forms an earlier test left open, so each test sees only its own.</summary>
        public static void CloseForms()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                f.Dispose();
        }

        /// <summary>A new empty folder under the temp path.</summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "renrevex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes a workbook file; body is the XML inside &lt;Workbook&gt;.</summary>
        public static string Write(string dir, string name, string body)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "<?xml version=\"1.0\"?>\n<Workbook>\n" + body + "\n</Workbook>\n");
            return path;
        }

        public static Excel.Workbook Open(Excel.Application app, string dir, string name, string body)
        {
            return app.Workbooks.Open(Write(dir, name, body), false, false, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>Answers Mono's open or save file dialog: the path typed in its file name box, then its OK.</summary>
        public static void AnswerFileDialog(Form dlg, string path)
        {
            dlg.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            ((Button)dlg.AcceptButton).PerformClick();
        }

        /// <summary>Runs run with a trial started through the licensing code, as replacing needs a
        /// licence; whatever licence was installed is put back afterwards.</summary>
        public static void WithTrial(Action run)
        {
            object old_start, old_key;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.REGKEY_ROOT))
            {
                old_start = key.GetValue(MlLicenseManager.REGVAL_TRIAL_START);
                old_key = key.GetValue(MlLicenseManager.REGVAL_KEY);
                key.DeleteValue(MlLicenseManager.REGVAL_TRIAL_START, false);
                key.DeleteValue(MlLicenseManager.REGVAL_KEY, false);
            }
            try
            {
                Assert.True(MlLicenseManager.StartTrial());
                run();
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.REGKEY_ROOT))
                {
                    key.DeleteValue(MlLicenseManager.REGVAL_TRIAL_START, false);
                    if (old_start != null) key.SetValue(MlLicenseManager.REGVAL_TRIAL_START, old_start);
                    if (old_key != null) key.SetValue(MlLicenseManager.REGVAL_KEY, old_key);
                }
            }
        }

        /// <summary>While it lives, a rundll32.exe first on PATH (the help shim's runner) that writes its
        /// arguments to a log, a line a run.</summary>
        public sealed class FakeRundll32 : IDisposable
        {
            readonly string m_path = Environment.GetEnvironmentVariable("PATH");
            readonly string m_log;

            public FakeRundll32()
            {
                string bin = NewFolder();
                string exe = Path.Combine(bin, "rundll32.exe");
                File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" >> \"$0.log\"\n");
                Process.Start("chmod", "+x " + exe).WaitForExit();
                m_log = exe + ".log";
                Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + m_path);
            }

            /// <summary>The logged lines, once there are count of them or 5 seconds have passed.</summary>
            public string[] Lines(int count)
            {
                for (int i = 0; i < 100 && (!File.Exists(m_log) || File.ReadAllLines(m_log).Length < count); i++)
                    Thread.Sleep(50);
                return File.Exists(m_log) ? File.ReadAllLines(m_log) : new string[0];
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("PATH", m_path);
            }
        }
    }
}
