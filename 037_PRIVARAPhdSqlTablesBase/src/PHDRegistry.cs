/*
 * Wraps one Windows registry hive, chosen at construction, together with a current subkey handle
 * held in regKey, and every method works through that shared handle. createSubkey and openSubKey
 * leave regKey writable. The private GetValue opens the named subkey read-only only when no key is
 * held yet. SetValue reopens the key through CreateSubKey whenever it is missing or read-only,
 * then closes it after writing. Read failures return the caller's default and leave the exception
 * text in errorMsg, and the typed GetValue overloads convert the object that the shared reader
 * returns.
 */
using System;
using Microsoft.Win32;
using System.Security;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Provides basic support for reading and writing the PHD registry.  This class
    /// can be used to read any registry section.
    /// </summary>
    public class PHDRegistry
    {
        /// <summary>
        /// The subkey handle every method works on; it stays null until an open, a create or a read
        /// supplies one.
        /// </summary>
        protected RegistryKey regKey = null;
        private RegistryKey systemRegKey = null;
        /// <summary>
        /// True when regKey was opened by a read; SetValue then replaces it with a writable key
        /// before writing.
        /// </summary>
        private bool regKeyReadOnly = false;
        protected string subkeyPath;
        /// <summary>
        /// Holds defMsg plus the message of the last caught exception; it is set by failed reads
        /// and writes and is not reset on success.
        /// </summary>
        protected string errorMsg = null;
        protected const string defMsg = "Reading or writing the registry failed." +
                                        "System Error -> ";

        /// <summary>
        /// Picks the hive root. A value outside the five listed cases leaves systemRegKey null, and
        /// openSubKey and deleteSubKey then skip the hive call.
        /// </summary>
        public PHDRegistry(regEnum reg)
        {
            switch (reg)
            {
                case regEnum.classesRoot:
                    this.systemRegKey = Registry.ClassesRoot;
                    break;

                case regEnum.currentUser:
                    this.systemRegKey = Registry.CurrentUser;
                    break;

                case regEnum.localMacine:
                    this.systemRegKey = Registry.LocalMachine;
                    break;

                case regEnum.users:
                    this.systemRegKey = Registry.Users;
                    break;

                case regEnum.currentConfig:
                    this.systemRegKey = Registry.CurrentConfig;
                    break;
            }
        }

        /// <summary>
        /// Creates the subkey path under the hive, or opens it if it already exists, and holds it
        /// as a writable key. Null or empty input returns false without touching subkeyPath, and
        /// any exception from the hive call also returns false.
        /// </summary>
        public bool createSubkey(string subKey)
        {
            bool success = true;

            if ((subKey == null) || (subKey == String.Empty))
            {
                return false;
            }

            subkeyPath = subKey;

            try
            {
                regKey = systemRegKey.CreateSubKey(subkeyPath);
                regKeyReadOnly = false;
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Opens the subkey for writing. Returns false when the key does not exist, since
        /// OpenSubKey then returns null. Unlike createSubkey, it does not store subKey in
        /// subkeyPath and lets exceptions reach the caller.
        /// </summary>
        public bool openSubKey(string subKey)
        {
            bool success = true;

            if (systemRegKey != null)
            {
                regKey = systemRegKey.OpenSubKey(subKey, true);
                regKeyReadOnly = false;
            }

            // When systemRegKey is null, the previous regKey is kept, so the result reflects
            // whatever key was held before.
            if (regKey == null)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Close the active registry key.
        /// </summary>
        public void Close()
        {
            // Requires a key to have been opened, created or read first.
            regKey.Close();
        }

        public void deleteSubKey(string subkeyPath)
        {
            if (systemRegKey != null)
            {
                // Removes the subkey and everything below it; exceptions, such as the one for a
                // missing subkey, reach the caller.
                systemRegKey.DeleteSubKeyTree(subkeyPath);
            }
        }

        /// <summary>
        /// Shared reader behind the typed overloads. regSubkey is used only when no key is held;
        /// otherwise the value comes from whatever key regKey already points to. A missing value, a
        /// missing subkey or any exception yields defaultValue, and an exception's text is stored
        /// in errorMsg.
        /// </summary>
        private Object GetValue(string regSubkey, string property, Object defaultValue)
        {
            Object regValue = defaultValue;

            try
            {
                if (regKey == null)
                {
                    regKey = systemRegKey.OpenSubKey(regSubkey);
                    regKeyReadOnly = true;
                }

                if (regKey != null)
                {
                    regValue = regKey.GetValue(property, defaultValue);
                }

            }
            catch (System.Security.SecurityException e)
            {
                errorMsg = defMsg + e.Message;
            }

            catch (System.UnauthorizedAccessException e)
            {
                errorMsg = defMsg + e.Message;
            }

            catch (Exception e)
            {
                errorMsg = defMsg + e.Message;
            }

            return regValue;
        }

        public virtual int GetValue(string regSubkey, string property, int defaultValue)
        {
            Object rv = defaultValue;
            // Convert.ToInt32 turns a registry string such as "42" into 42. A non-numeric string
            // throws FormatException to the caller, since only the private reader catches
            // exceptions.
            return Convert.ToInt32(GetValue(regSubkey, property, rv));
        }

        public string GetValue(string regSubkey, string property, string defaultValue)
        {
            Object rv = defaultValue;
            return (string) GetValue(regSubkey, property, rv);
        }

        /// <summary>
        /// Reads the value as text and parses it, so "True" or "false" convert. A DWORD 1 becomes
        /// "1", fails TryParse and returns defaultValue.
        /// </summary>
        public bool GetValue(string regSubkey, string property, bool defaultValue)
        {
            bool returnValue = defaultValue;
            
            Object rv = defaultValue;
            string stringValue = Convert.ToString(GetValue(regSubkey, property, rv));

            if (!bool.TryParse(stringValue, out returnValue))
            {
                returnValue = defaultValue;
            }
            
            return returnValue;
        }

        /// <summary>
        /// Writes propValue and closes the key afterward. If no writable key is held, the subkey is
        /// created or opened writable first. Any exception returns false and puts the message in
        /// errorMsg.
        /// </summary>
        public bool SetValue(string subkey, string property, Object propValue)
        {
            bool success = true;

            try
            {
                if (regKey == null || regKeyReadOnly)
                {
                    // The subkey argument is used only when no writable key is held yet.
                    regKey = systemRegKey.CreateSubKey(subkey);
                    regKeyReadOnly = false;
                }


                if (regKey != null)
                {
                    regKey.SetValue(property, propValue);
                    Close();
                }
            }
            catch (SecurityException e)
            {
                success = false;
                errorMsg = defMsg + e.Message;
            }

            catch (UnauthorizedAccessException e)
            {
                success = false;
                errorMsg = defMsg + e.Message;
            }

            catch (Exception e)
            {
                success = false;
                errorMsg = defMsg + e.Message;
            }

            return success;
        }

    }
}
