using System;
using System.IO;
using System.Linq;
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
    }
}
