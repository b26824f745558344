/*
 * Reads and writes string and DWORD values under one subkey of HKEY_CURRENT_USER; a fixed default
 * path is used unless the constructor supplies another. Every call opens the subkey with
 * CreateSubKey, which creates it if it is missing, so even reads can create the key.
 */
using System;
using Microsoft.Win32;

namespace PRIVARA.Utilities.Registry
{
    public class clsRegHelper
    {
        private string SubKey = "Software\\PRIVARA Consultants\\PDHWin 3.0";

        public clsRegHelper() { }
        /// <summary>
        /// The new subkey applies to all calls except the SetRegValue overloads that take a subkey
        /// of their own.
        /// </summary>
        public clsRegHelper(string lSubKey)
        {
            SubKey = lSubKey;
        }

        public string GetRegValue(string Key, string DefaultValue)
        {
            // A missing value returns DefaultValue; ToString turns a stored value of any kind into
            // text.
            return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(SubKey).GetValue(Key, DefaultValue).ToString();
        }

        public int GetRegValue(string Key, int DefaultValue)
        {
            // The cast throws InvalidCastException when the stored value is not a DWORD, for
            // example a string stored under the same name.
            return (int)Microsoft.Win32.Registry.CurrentUser.CreateSubKey(SubKey).GetValue(Key, DefaultValue);
        }

        public void SetRegValue(string Key, string Value)
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(SubKey).SetValue(Key, Value, RegistryValueKind.String);
        }
        public void SetRegValue(string Key, int Value)
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(SubKey).SetValue(Key, Value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Writes under lSubKey, which is also relative to HKEY_CURRENT_USER, and leaves the stored
        /// SubKey unchanged.
        /// </summary>
        public void SetRegValue(string lSubKey, string Key, int Value)
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(lSubKey).SetValue(Key, Value, RegistryValueKind.DWord);
        }
        public void SetRegValue(string lSubKey, string Key, string Value)
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(lSubKey).SetValue(Key, Value, RegistryValueKind.String);
        }
    }
}
