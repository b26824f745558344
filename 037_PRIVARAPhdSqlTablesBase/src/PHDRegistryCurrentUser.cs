/*
 * Narrows the registry helper to the current-user hive and to the settings keys chosen by
 * Phd_WinEnum. openKey must run first: it fixes subkeyPath and holds a writable key, which the
 * one-argument GetValue and SetValue overloads and deleteValue then use directly. Apart from the
 * int overload, which defers to the base reader, these methods catch their own exceptions and fall
 * back to the caller's default or return false.
 */
using System;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// This class provides an interface to the PHD Current-User registry.
    /// </summary>
    public class PHDRegistryCurrentUser : PHDRegistry
    {
        private const string phdSubkeyLabel = "SOFTWARE\\PRIVARA Consultants\\PHD";
        private const string phdWinSubkeyLabel = "SOFTWARE\\PRIVARA Consultants\\PHDWin";

        public PHDRegistryCurrentUser(Phd_WinEnum pw) :
                                        base(regEnum.currentUser)
        {
        }

        /// <summary>
        /// Chooses the subkey path for the area, opens it writable, and creates it if opening
        /// fails.
        /// </summary>
        public bool openKey(Phd_WinEnum pw)
        {
            bool success = false;

            // The areas of PHDWin each have a subkey of their own under the PHDWin key.
            switch (pw)
            {
                case Phd_WinEnum.phd :
                case Phd_WinEnum.PhdCurrentUser :
                case Phd_WinEnum.isTransfer :
                    this.subkeyPath = phdSubkeyLabel;
                    break;

                case Phd_WinEnum.phdwin :
                    this.subkeyPath = phdWinSubkeyLabel;
                    break;

                default :
                    // Example: an area member named X, not one of the four listed, maps to the
                    // PHDWin key path followed by "\X".
                    this.subkeyPath = phdWinSubkeyLabel + "\\" + pw.ToString();
                    break;
            }

            // Try first to open the key.

            if (this.openSubKey(subkeyPath))
            {
                success = true;
            }           
            else   // open failed, try to create the key.
            {
                // CreateSubKey also creates any missing parent keys, so on a profile without them
                // the whole path is built.
                success = this.createSubkey(subkeyPath);
            }

            return success;
        }

        public int GetValue(string property, int defValue)
        {
            // Passes the stored path, which the base reader uses only when no key is held yet.
            return base.GetValue(this.subkeyPath, property, defValue); 
        }

        public string GetValue(string property, string defValue)
        {
            string returnValue;

            try
            {
                // Reads straight from the held key. A null regKey or a non-string value lands in
                // the catch and returns defValue.
                returnValue = (string) this.regKey.GetValue(property, defValue);
            }
            catch (Exception)
            {
                returnValue = defValue;
            }

            return returnValue;
        }

        public bool GetValue(string property, bool defValue)
        {
            bool returnValue;

            try
            {
                // Convert.ToBoolean accepts a bool, a numeric DWORD (any non-zero is true) or the
                // strings "True" and "False". Other text throws, and the default is returned.
                returnValue =Convert.ToBoolean(this.regKey.GetValue(property, defValue));
            }
            catch (Exception)
            {
                returnValue = Convert.ToBoolean(defValue);
            }

            return returnValue;
        }
        /// <summary>
        /// Set Value sets the property iont he registry efault sub-key to
        /// the input given in the newVvalue parameter.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>

        public bool SetValue(string property, Object newValue)
        {
            bool success = true;

            try
            {
                // Writes without closing, so the key stays usable for later calls.
                this.regKey.SetValue(property, newValue);
            }
            catch (Exception e)
            {
                this.errorMsg = defMsg + e.Message;
                success = false;
            }

            return success;
        }

        public bool deleteValue(string property)
        {
            bool success = true;

            try
            {
                // Throws, and so returns false, when the value does not exist; the message goes to
                // the console rather than to errorMsg.
                this.regKey.DeleteValue(property);
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.Message);
                success = false;
            }

            return success;
        }

    }
}
