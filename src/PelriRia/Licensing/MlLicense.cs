using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace PelriRia.Licensing
{
    public enum LicenseType { Trial, Full }

    /// <summary>
    /// An installed licence: a trial counted from its start date, or a full one.
    /// </summary>
    public class MlLicense
    {
        LicenseType m_type;
        DateTime m_start;

        internal MlLicense(LicenseType type, DateTime start)
        {
            m_type = type;
            m_start = start;
        }

        public LicenseType LicenseType
        {
            get { return m_type; }
        }

        /// <summary>
        /// Whole days since the trial started; negative when the start date lies ahead.
        /// </summary>
        public int ActivityDays
        {
            get { return (DateTime.Today - m_start.Date).Days; }
        }
    }

    /// <summary>
    /// Keeps the licence in the current user's registry under the add-in's key: the trial's start
    /// date (REGVAL_TRIAL_START, DATE_FORMAT) and the registered key (REGVAL_KEY).
    /// </summary>
    public static class MlLicenseManager
    {
        internal const string REGVAL_TRIAL_START = "TrialStart";
        internal const string REGVAL_KEY = "LicenseKey";
        internal const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// The trial's length in days.
        /// </summary>
        public const int TrialPeriod = 30;

        /// <summary>
        /// The installed licence; null when none is installed or the installed key does not check
        /// out. A start date that cannot be read counts as a trial that has run out.
        /// </summary>
        public static MlLicense LoadLicense()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RenreVex.Constants.REGKEY_ROOT))
            {
                if (key == null)
                    return null;
                string lic_key = key.GetValue(REGVAL_KEY) as string;
                if (lic_key != null)
                    return KeyChecksOut(lic_key) ? new MlLicense(LicenseType.Full, DateTime.Today) : null;
                string start = key.GetValue(REGVAL_TRIAL_START) as string;
                if (start == null)
                    return null;
                DateTime date;
                if (!DateTime.TryParseExact(start, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    date = DateTime.MaxValue;
                return new MlLicense(LicenseType.Trial, date);
            }
        }

        /// <summary>
        /// Starts the trial today; does nothing and returns false when a trial or key is already
        /// installed.
        /// </summary>
        public static bool StartTrial()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RenreVex.Constants.REGKEY_ROOT))
            {
                if (key.GetValue(REGVAL_TRIAL_START) != null || key.GetValue(REGVAL_KEY) != null)
                    return false;
                key.SetValue(REGVAL_TRIAL_START, DateTime.Today.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), RegistryValueKind.String);
                return true;
            }
        }

        /// <summary>
        /// Installs the key when it checks out; a refused key changes nothing and returns false.
        /// </summary>
        public static bool Register(string lic_key)
        {
            lic_key = lic_key.Trim();
            if (!KeyChecksOut(lic_key))
                return false;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RenreVex.Constants.REGKEY_ROOT))
            {
                key.SetValue(REGVAL_KEY, lic_key, RegistryValueKind.String);
            }
            return true;
        }

        /// <summary>
        /// KEYS_DATA lists the SHA-256 hashes (32 bytes each) of the valid keys' UTF-8 text; a
        /// key checks out only when its hash is among them.
        /// </summary>
        static bool KeyChecksOut(string lic_key)
        {
            byte[] keys = RenreVex.Properties.Resources.KEYS_DATA;
            if (keys == null || lic_key.Length == 0)
                return false;
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(lic_key));
            }
            for (int pos = 0; pos + hash.Length <= keys.Length; pos += hash.Length)
            {
                int i = 0;
                while (i < hash.Length && keys[pos + i] == hash[i])
                    ++i;
                if (i == hash.Length)
                    return true;
            }
            return false;
        }
    }
}
