/*
 * Holds the settings for one database connection: server, database, integrated security or user
 * name and password, and flags for async use, MARS and backup before merge. The DataBaseLabel
 * setter normalizes names by replacing spaces with underscores. When UsePrefix is true it also
 * adds the "Phd_" prefix through DatabasePrefix.AddPhdToName, leaving MASTER as given.
 * connectionLabelValidationCl checks server and database labels for length, first character and
 * allowed characters, and collects failure messages in ErrMsgSrv and ErrMsgDb.
 */
using System.Text.RegularExpressions;

namespace PRIVARA.Constants
{
    public class PhdSqlConnStrCl
    {
        private connectionLabelValidationCl conValidate = new connectionLabelValidationCl();
        public bool UsePrefix = true; // This is true unless you work with the MASTER database or the Phd_Products database
        public PhdSqlConnStrCl() { }
        /// <summary>
        /// UsePrefix is set before DataBaseLabel because that setter reads it. In the other order,
        /// a false argument would not stop the prefix from being added.
        /// </summary>
        public PhdSqlConnStrCl(  string srvName, string dbName, bool prefix = true)
        {
            UsePrefix = prefix;
            SrvLabel = srvName;
            DataBaseLabel = dbName;
            IntegratedSecurity = true;
        }

        /// <summary>
        /// Turns integrated security off for a user name and password login, keeping the same
        /// UsePrefix-first order.
        /// </summary>
        public PhdSqlConnStrCl( string srvName, string dbName, string userName,  string passW, bool prefix = true)
        {
            UsePrefix = prefix;
            SrvLabel = srvName;
            DataBaseLabel = dbName;
            IntegratedSecurity = false;
            UserName = userName;
            PassW = passW;
        }

        /// <summary>
        /// No database is set, so DataBaseLabel stays null and UsePrefix keeps its default of true
        /// for any later assignment.
        /// </summary>
        public PhdSqlConnStrCl(string srvName, string userName, string passW)
        {
            SrvLabel = srvName;
            IntegratedSecurity = false;
            UserName = userName;
            PassW = passW;
        }
        private bool asyncConnection;
        public bool AsyncConnection
        {
            get { return asyncConnection; }
            set { asyncConnection = value; }
        }

        public bool MarsEnabled { get; set; } // Whether or not to enable MARS

        private bool backUpBeforeMerge;
        public bool BackUpBeforeMerge
        {
            get { return backUpBeforeMerge; }
            set { backUpBeforeMerge = value; }
        }

        private string srvLabel;                     //        DataSource   Server Name
        public string SrvLabel
        {
            get
            {
                return srvLabel;
            }
            set
            {
                srvLabel = value;
            }
        }
        private string databaseLabel;   //  Catalog/InitialCatalog  Database Name
        public string DataBaseLabel
        {
            get { return databaseLabel; }
            set
            {
                // A null value is ignored, leaving the previous name in place.
                if (value == null) return;

                // MASTER is matched regardless of case and stored exactly as given, with no prefix
                // and no space replacement.
                if (value.ToUpper() == @"MASTER")  // Because the master database has a lot of control this is a spectial case.  
                {
                    databaseLabel = value;
                    return;
                }

                if (UsePrefix)
                {
                    // For example, "my sales" becomes "my_sales" and then "Phd_my_sales".
                    // "phd_data" already has the prefix and is stored unchanged.
                    databaseLabel = DatabasePrefix.AddPhdToName(value.Replace(' ', '_'));  // We can't have embedded spaces.
                }
                else databaseLabel = value.Replace(' ', '_'); ;
               
            }
        }
        /// <summary>
        /// Defaults to true, so the parameterless constructor yields integrated security until this
        /// is set to false.
        /// </summary>
        private bool integratedSecurity = true; //  IntegratedSecurity       true or false
        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }
        private string userName;                //  UserID              User Name
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        private string passW;                   //  Password            Password
        public string PassW
        {
            get { return passW; }
            set { passW = value; }
        }
    }

    /// <summary>
    /// validServerLabel and validDatabaseLabel each clear their own message first, so after a call
    /// ErrMsgSrv or ErrMsgDb describes only that check.
    /// </summary>
    public class connectionLabelValidationCl
    {
        /// <summary>
        /// validPassword accepts six or more characters: "abc123" passes, while "abc12" and null
        /// fail.
        /// </summary>
        private const int minPasswordLen = 6;
        private string errMsgSrv;
        public string ErrMsgSrv
        {
            get { return errMsgSrv; }
            set
            {
                // Once a message exists, assigning appends instead of replacing: setting "A" then
                // "B" reads "A, B". Only the clear methods reset it.
                if (errMsgSrv == null || errMsgSrv.Length == 0)
                {
                    errMsgSrv = value;
                    return;
                }
                errMsgSrv += ", " + value;
            }
        }

        private string errMsgDb;
        public string ErrMsgDb
        {
            get { return errMsgDb; }
            set
            {
                // Same appending rule as ErrMsgSrv, reset only by ClearErrDb.
                if (errMsgDb == null || errMsgDb.Length == 0)
                {
                    errMsgDb = value;
                    return;
                }
                errMsgDb += ", " + value;
            }
        }
        // Clears the Error message.
        private void ClearErrSrv()
        {
            errMsgSrv = string.Empty;
        }
        private void ClearErrDb()
        {
            errMsgDb = string.Empty;
        }
        //------ Begin Database Label Validation -----------------
        public bool validDatabaseLabel(string s)
        {
            bool retval = true;
            ClearErrDb();

            if (s.Length < 1)
            {
                ErrMsgDb = @"Length of the Database Name must between 1 to 30 characters.";
                return false;
            }
            // The checks are exclusive: only the first failure among length, leading digit and
            // disallowed characters sets a message.
            if (!validLabelLength(s))
            {
                ErrMsgDb = @"Length of the Database Name must between 1 to 30 characters.";
                retval = false;
            }
            else if (!firstCharIsChar(s))
            {
                ErrMsgDb = @"The Database Name cannot begin with a number.";
                retval = false;
            }
            else if (!validAlphaNumeric(s))
            {
                retval = false;
                // Writes the field directly, bypassing the appending setter. Because the message
                // was cleared on entry, the result is the same.
                errMsgDb = @"The Database Name may only contain letters, numbers, the - and the \ characters.";
            }
            return retval;
        }
        // ------ Begin Server Label Validation -----------------
        public bool validServerLabel(string s)
        {
            bool retVal = true;

            ClearErrSrv();
            if (missingName(s))
            {
                ErrMsgSrv = "Length of the Server Name must between 1 to 30 characters.";
                return false;
            }
            // Names longer than 30 characters fail here; empty names were already rejected by
            // missingName.
            if (!validLabelLength(s))
            {
                ErrMsgSrv = @"Length of the Server Name must between 1 to 30 characters.";
                retVal = false;
            }
            else if (!firstCharIsChar(s))
            {
                if (!firstCharIsNumber(s))
                {
                    ErrMsgSrv = @"The Server Name cannot begin with a number.";
                    retVal = false;
                }
            }
            else if (!validAlphaNumeric(s))
            {
                retVal = false;
                errMsgSrv = @"The Server Name may only contain letters, numbers, the - and the \ characters.";
            }
            return retVal;
        }

        //------ User name validation -----------------

        public bool validUserName(string s)
        {
            bool retVal = false;

            // Any non-empty string is a valid user name; null and the empty string are not.
            if (s != null && s.Length > 0) retVal = true;

            return retVal;
        }

        //------ Password Name Validation -----------------
        public bool validPassword(string s)
        {
            bool retVal = false;

            if (s != null && s.Length >= minPasswordLen) retVal = true;

            return retVal;
        }

        //------ First Char is Char validation -----------------
        private bool firstCharIsChar(string s)
        {
            bool retVal = true;

            // Only ASCII digits '0' to '9' count as numbers, so a leading letter, space or symbol
            // passes.
            if (s[0] >= '0' && s[0] <= '9') retVal = false;

            return retVal;
        }

        //------ First Char is Number validation -----------------
        private bool firstCharIsNumber(string s)
        {
            bool retVal = false;

            if (s[0] >= '0' && s[0] <= '9') retVal = true;

            return retVal;
        }

        //------ Valid Alpha Numeric validation -----------------
        private bool validAlphaNumeric(string s)
        {
            // The negated class matches any character other than letters A-Z and a-z, digits,
            // space, underscore, hyphen and backslash. A single such character makes the label
            // invalid, e.g. "Db.1" fails on the period.
            var r = new Regex("[^A-Z _a-z0-9\\-\\\\]");
            bool retVal = true;

            if (r.IsMatch(s)) retVal = false;
            return retVal;
        }

        //------ Valid Length validation -----------------
        private bool validLabelLength(string s)
        {
            bool retVal = true;
            // Only the 30-character upper bound is tested here; the callers check for empty input
            // separately.
            if (s.Length > 30) retVal = false;
            return retVal;
        }

        //------ Missing label validation -----------------
        private bool missingName(string s)
        {
            bool retVal = false;
            if (s.Length < 1) retVal = true;

            return retVal;
        }
    }
}
