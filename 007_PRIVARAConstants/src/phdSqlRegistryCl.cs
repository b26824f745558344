/*
 * Keeps the current database settings as values under one key in the current user's registry hive.
 * DbLabel names the database flavor, "MS" or "Oracle". setWorkKey uses it to choose which value
 * UserName, SeverName and DatabaseName read and write, so each flavor keeps its own user, server
 * and database name.
 */
using Microsoft.Win32;

namespace PRIVARA.Constants
{
    public static class phdSqlRegistryCl
    {
        /// <summary>
        /// Matches the fallback UserName returns when the key exists but holds no user value.
        /// </summary>
        public static string DefaultUserName = "None";
        static string keyName = @"HKEY_CURRENT_USER\Software\PRIVARA Consultants\Current DB";
        static string DbValue = "Db Label";
        static string MsUserValue = "MsUserName";
        static string MsDatabaseValue = "MsDatabaseName";
        static string MsServerValue = "MsServerName";
        static string OraUserValue = "OraUserName";
        static string OraDatabaseValue = "OraDatabaseName";

        static string OraServerValue = "OraServerName";
        /// <summary>
        /// Shared cache, overwritten on every DbLabel read.
        /// </summary>
        static string Label;
        public static string DbLabel
        {
            get
            {
                // GetValue returns null when the key is missing. A missing key or an empty
                // value is replaced with "MS".
                Label = (string)Registry.GetValue(keyName, DbValue, "");
                if (string.IsNullOrEmpty(Label))
                {
                    Label = "MS";
                    // Writing "MS" back stores the default so later reads find it; SetValue
                    // creates the key if it is absent.
                    DbLabel = "MS";
                }
                return Label;
            }
            set
            {
                Registry.SetValue(keyName, DbValue, value);
            }
        }
        /// <summary>
        /// Shared by the three properties. Each accessor calls setWorkKey just before using it, and
        /// each such call reads DbLabel from the registry again.
        /// </summary>
        static string workKey;
        public static string UserName
        {
            get
            {
                setWorkKey(1);
                // If the key itself is absent, GetValue returns null rather than "None".
                return (string)Registry.GetValue(keyName, workKey, "None");
            }
            set
            {
                setWorkKey(1);
                Registry.SetValue(keyName, workKey, value);
            }
        }
        public static string SeverName
        {
            get
            {
                setWorkKey(3);
                return (string)Registry.GetValue(keyName, workKey, "");
            }
            set
            {
                setWorkKey(3);
                Registry.SetValue(keyName, workKey, value);
            }
        }
        public static string DatabaseName
        {
            get
            {
                setWorkKey(2);
                return (string)Registry.GetValue(keyName, workKey, "");
            }
            set
            {
                setWorkKey(2);
                Registry.SetValue(keyName, workKey, value);
            }
        }
        /// <summary>
        /// 1 picks the user value, 2 the database value and 3 the server value. The comparisons are
        /// case-sensitive, so a label like "ms", or an unknown number, leaves workKey as the
        /// previous call set it.
        /// </summary>
        private static void setWorkKey(int whichKey)
        {
            switch (whichKey)
            {
                case 1:
                    if (DbLabel == "MS")
                        workKey = MsUserValue;
                    else if (DbLabel == "Oracle")
                        workKey = OraUserValue;
                    break;
                case 2:
                    if (DbLabel == "MS")
                        workKey = MsDatabaseValue;
                    else if (DbLabel == "Oracle")
                        workKey = OraDatabaseValue;
                    break;
                case 3:
                    if (DbLabel == "MS")
                        workKey = MsServerValue;
                    else if (DbLabel == "Oracle")
                        workKey = OraServerValue;
                    break;

            }
        }
    }
}
