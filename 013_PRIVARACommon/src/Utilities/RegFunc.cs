/*
 * Wraps Windows registry access: plain reads and writes, encrypted reads and writes, deletions and
 * counts. All of them work under a default subkey path or a caller-given path, relative to a
 * swappable static base key; SetLocalMachineValue is the exception and always uses the
 * local-machine hive. Value names are upper-cased before every read and write. The encrypted
 * variants pass text through StringEncryptor after reading or before storing. Exceptions raised
 * inside each method's try block are caught, and the caller gets an empty string, null, false or
 * zero instead.
 */
using Microsoft.Win32;
using PRIVARA.Constants;

namespace PRIVARA.Common.Utilities
{
    public static class RegFunc
    {
        #region Declaration

        private static bool _showError;
        /// <summary>
        /// Relative path under _baseRegistryKey used by every overload without a subkey parameter
        /// and by the delete and count methods.
        /// </summary>
        private static string _subKey = @"SOFTWARE\PRIVARA Consultants\PHD\";
        /// <summary>
        /// Root for every method except SetLocalMachineValue; it starts as HKEY_CURRENT_USER.
        /// </summary>
        private static RegistryKey _baseRegistryKey = Registry.CurrentUser;

        #endregion
        /// <summary>
        /// ShowError, SubKey and BaseRegistryKey are static, so a change made by one caller applies
        /// to every later registry call in the process.
        /// </summary>
        public static bool ShowError
        {
            get { return _showError; }
            set { _showError = value; }
        }
        public static string SubKey
        {
            get { return _subKey; }
            set { _subKey = value; }
        }
        public static RegistryKey BaseRegistryKey
        {
            get { return _baseRegistryKey; }
            set { _baseRegistryKey = value; }
        }
        /// <summary>
        /// Reads a value under the default subkey and returns its ToString text. A missing subkey,
        /// a missing value and a logged read error all give an empty string, so callers cannot tell
        /// them apart.
        /// </summary>
        public static string GetValue(string keyName)
        {
            // OpenSubKey opens the key read-only and returns null instead of throwing when the
            // path does not exist.
            RegistryKey subKey = _baseRegistryKey.OpenSubKey(_subKey);
            
            if (subKey == null) return string.Empty;

            try
            {
                object value = subKey.GetValue(keyName.ToUpper());
                return value == null ? string.Empty : value.ToString();
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + keyName.ToUpper());
                return "";
            }
        }

        /// <summary>
        /// Same as the one-argument GetValue, but reads under a caller-given path relative to the
        /// base key instead of _subKey.
        /// </summary>
        public static string GetValue(string subkey, string keyName)
        {
            RegistryKey keyValue = _baseRegistryKey.OpenSubKey(subkey);

            if (keyValue == null) return string.Empty;

            try
            {
                object value = keyValue.GetValue(keyName.ToUpper());
                return value == null ? string.Empty : value.ToString();
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + keyName.ToUpper());
                return "";
            }
        }

        /// <summary>
        /// Reads and decrypts a value under the default subkey. Unlike GetValue, it returns null
        /// when the subkey is missing or an error occurs. A missing value reaches DecryptString as
        /// an empty string, so the result in that case depends on the encryptor.
        /// </summary>
        public static string SecureGetValue(string keyName)
        {
            RegistryKey key = _baseRegistryKey.OpenSubKey(_subKey);

            if (key == null) return null;

            try
            {
                object value = key.GetValue(keyName.ToUpper());
                string retVal = (value == null) ? string.Empty : value.ToString();
                return StringEncryptor.DecryptString(retVal);
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + keyName.ToUpper());
                return null;
            }
        }
        /// <summary>
        /// Get String value of given key name with given subkey
        /// </summary>
        /// <param name="subkey">Registry Subkey/Path</param>
        /// <param name="keyName">Key Name</param>
        /// <returns>Key Value, or null if Subkey does not exist OR Error</returns>
        public static string SecureGetValue(string subkey, string keyName)
        {
            // Unlike the one-argument form, an exception here is swallowed without being logged.
            RegistryKey keyValue = _baseRegistryKey.OpenSubKey(subkey);

            if (keyValue == null) return null;

            try
            {
                object value = keyValue.GetValue(keyName.ToUpper());
                string retVal = (value == null) ? string.Empty : value.ToString();
                return StringEncryptor.DecryptString(retVal);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a value under the default subkey, creating the subkey if needed, and stores null
        /// as an empty string. It returns false only when an exception is logged; it returns true
        /// even if CreateSubKey yields null and nothing is written.
        /// </summary>
        public static bool SetValue(string keyName, object value)
        {
            try
            {
                if (value == null) value = string.Empty;

                RegistryKey subkey = _baseRegistryKey.CreateSubKey(_subKey);

                // RegistryKey.SetValue picks the registry type from the object's runtime type; for
                // example, an int is stored as a DWORD and a string as a string value.
                subkey?.SetValue(keyName.ToUpper(), value);

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + keyName.ToUpper());
                return false;
            }
        }
        /// <summary>
        /// To Create a SubKey and set a key value in the SubKey
        /// </summary>
        /// <param name="subkey">SubKey to be Created</param>
        /// <param name="keyName">Name of the Key in SubKey</param>
        /// <param name="value">Value of Key</param>
        /// <returns>False if an error occurs, else True</returns>
        public static bool SetValue(string subkey, string keyName, object value)
        {
            try
            {
                if (value == null) value = string.Empty;

                // When the base key is null or CreateSubKey yields null, the write is skipped and
                // the method still returns true.
                RegistryKey newkey = _baseRegistryKey?.CreateSubKey(subkey);

                if (newkey != null)
                    newkey.SetValue(keyName.ToUpper(), value);

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + keyName.ToUpper());
                return false;
            }
        }

        /// <summary>
        /// Ignores BaseRegistryKey. Writing under HKEY_LOCAL_MACHINE normally needs administrative
        /// rights, and a refusal arrives as an exception that is logged and turned into false.
        /// </summary>
        public static bool SetLocalMachineValue(string subkey, string keyName, object value)
        {
            try
            {
                if (value == null) 
                    value = string.Empty;

                var newkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(subkey);

                newkey?.SetValue(keyName.ToUpper(), value);

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + keyName.ToUpper());
                return false;
            }
        }

        /// <summary>
        /// Stores a non-empty value encrypted under the default subkey. A null or empty value is
        /// stored as a plain empty string, not encrypted text.
        /// </summary>
        public static bool SecureSetValue(string keyName, object value)
        {
            try
            {
                if (value == null) value = string.Empty;

                RegistryKey subkey = _baseRegistryKey.CreateSubKey(_subKey);

                // A value that is not a string makes this cast throw; the exception is logged and
                // the method returns false.
                if ((string)value != string.Empty)
                {
                    subkey?.SetValue(keyName.ToUpper(), StringEncryptor.EncryptString((string)value));
                }
                else
                {
                    subkey?.SetValue(keyName.ToUpper(), string.Empty);
                }

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + keyName.ToUpper());
                return false;
            }
        }

        /// <summary>
        /// Same as the two-argument SecureSetValue, but writes under a caller-given path relative
        /// to the base key.
        /// </summary>
        public static bool SecureSetValue(string subkey, string keyName, object value)
        {
            try
            {
                if (value == null) value = string.Empty;

                RegistryKey newkey = _baseRegistryKey.CreateSubKey(subkey);

                if ((string)value != string.Empty)
                {
                    newkey?.SetValue(keyName.ToUpper(), StringEncryptor.EncryptString((string)value));
                }
                else
                {
                    newkey?.SetValue(keyName.ToUpper(), string.Empty);
                }

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + keyName.ToUpper());
                return false;
            }
        }

        /// <summary>
        /// Removes the named value from the default subkey. It returns true only when that value
        /// exists with non-empty text and was deleted; a value holding empty text is treated as
        /// absent and left in place.
        /// </summary>
        public static bool DeleteKey(string keyName)
        {
            try
            {
                // CreateSubKey opens the key writable, which DeleteValue requires, and creates the
                // default subkey if it is absent.
                RegistryKey subkey = _baseRegistryKey.CreateSubKey(_subKey);

                // Existence is checked through GetValue, which upper-cases the name, while
                // DeleteValue uses the name as given; this relies on registry value names being
                // case-insensitive.
                if (subkey != null && !string.IsNullOrEmpty(GetValue(keyName)))
                {
                    subkey.DeleteValue(keyName);
                    return true;
                }

                return false;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);
                return false;
            }
        }
        /// <summary>
        /// Deletes the given key if it exists.
        /// </summary>
        /// <param name="keyName">Name of Key to be deleted</param>
        /// <returns>True if key existed and was deleted; False if Key does not exist or Key could not be deleted or some error occurs</returns>
        public static bool KeyDeleted(string keyName)
        {
            try
            {
                RegistryKey subkey = _baseRegistryKey.CreateSubKey(_subKey);

                if (subkey == null) return false;

                // A value whose text is empty counts as missing, so it is kept and false is
                // returned.
                if (string.IsNullOrEmpty(GetValue(keyName))) return false;

                subkey.DeleteValue(keyName);

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);

                return false;
            }
        }
        /// <summary>
        /// Removes the default subkey with all its values and child keys. It also returns true when
        /// the subkey was already absent, so true means the subkey is gone, not that anything was
        /// deleted.
        /// </summary>
        public static bool DeleteSubKeyTree()
        {
            try
            {
                RegistryKey basekey = _baseRegistryKey;

                if (basekey.OpenSubKey(_subKey) != null)
                    basekey.DeleteSubKeyTree(_subKey);

                return true;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);

                return false;
            }
        }

        /// <summary>
        /// Counts the child keys directly under the default subkey; the result is 0 when the subkey
        /// is absent or an error is logged.
        /// </summary>
        public static int SubKeyCount()
        {
            try
            {
                RegistryKey key = _baseRegistryKey.OpenSubKey(_subKey);
                return key?.SubKeyCount ?? 0;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Retriving subkeys of " + _subKey);

                return 0;
            }
        }

        /// <summary>
        /// Counts the values stored directly in the default subkey; the result is 0 when the subkey
        /// is absent or an error is logged.
        /// </summary>
        public static int ValueCount()
        {
            try
            {
                RegistryKey key = _baseRegistryKey.OpenSubKey(_subKey);
                return key?.ValueCount ?? 0;
            }
            catch (System.Exception e)
            {
                ShowErrorMessage(e, "Retriving keys of " + _subKey);

                return 0;
            }
        }
        #region Private methods -
        /// <summary>
        /// Log Errors and Inner exceptions because Registry functions sometimes cause exceptions like trying to create a subkey/key which already exists.
        /// </summary>
        /// <param name="e">Exception</param>
        /// <param name="title">addtional information if any</param>
        private static void ShowErrorMessage(System.Exception e, string title)
        {
            // Every failure passed here is logged under the GUI subsystem as a debug error,
            // whatever ShowError is set to.
            LogCl.Instance.DbgError(LogSubsysEnum.GUI, title, e);
        }
        #endregion
    }
}
