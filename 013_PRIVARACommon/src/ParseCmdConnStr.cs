/*
 * Builds a SQL connection string from options that the base class has already parsed, so
 * FillArgList must run before setConnStr. When a ConnStr option is present, its server, database,
 * uid and pwd parts are copied into connStrCl. Otherwise the server, database, winAuth, user and
 * password options are read one by one into connStrCl, and FillConnString assembles
 * ConnectionString from them. Each lookup reuses the inherited workerCa by overwriting its title
 * before calling findOption, so only one lookup can be in progress at a time.
 */
using System;
using System.Text;
using PRIVARA.Constants;

namespace PRIVARA.Common
{
    public class ParseCmdConnStr : ParseCmdLine
    {
        /// <summary>
        /// These constants are the option titles that findOption searches for in the parsed list,
        /// for example /SrvLabel:db1.
        /// </summary>
        public const string ConnStr = "ConnStr";
        public const string WinAuth = "winAuth";
        public const string TrustedConn = "TRUSTED_CONNECTION";
        public const string SrvLabel = "SrvLabel";
        public const string DbLabel = "DbLabel";
        public const string UId = "UID";
        public const string UserId = "UserId";
        public const string PassW = "Pw";
        public const string PWD = "PWD";
        /// <summary>
        /// After setConnStr has run, this holds either the ConnStr option as it was given or the
        /// string built by FillConnString.
        /// </summary>
        public string ConnectionString;
        /// <summary>
        /// connStrCl is created only when it is null, so a caller can supply a prepared instance
        /// before calling setConnStr.
        /// </summary>
        public PhdSqlConnStrCl connStrCl;

        public ParseCmdConnStr()
        {
        }
        public void setConnStr()
        {
            CmdArguments ca = new CmdArguments();

            if (connStrCl == null)
            {
                connStrCl = new PhdSqlConnStrCl();
            }

            String appPath1 = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (!string.IsNullOrEmpty(appPath1))
            {
                String path1 = System.IO.Path.GetDirectoryName(appPath1);
                if (!string.IsNullOrEmpty(path1))
                {
                    System.Diagnostics.Trace.WriteLine(path1);
                    System.Diagnostics.Trace.Flush();
                }
            }
            System.Diagnostics.Trace.WriteLine("After set up");
            System.Diagnostics.Trace.Flush();

            workerCa.cmdTitle = ParseCmdConnStr.ConnStr;
            ConnectionString = findOption(workerCa);
            System.Diagnostics.Trace.WriteLine("After set ConnectionString");
            System.Diagnostics.Trace.Flush();

            // findOption returns an empty string when an option is absent, so a missing ConnStr
            // and an empty one both take the separate-options branch.
            if (ConnectionString == String.Empty)
            {
                workerCa.cmdTitle = ParseCmdConnStr.WinAuth;
                // Only the exact value "0" turns integrated security off. Any other value, or a
                // missing winAuth option, leaves it on.
                if (findOption(workerCa) == "0")
                {
                    connStrCl.IntegratedSecurity = false;
                }
                else
                {
                    connStrCl.IntegratedSecurity = true;
                }
                System.Diagnostics.Trace.WriteLine("Before set server label");
                System.Diagnostics.Trace.Flush();
                // The server and database labels throw SystemException when their options are
                // missing, so setConnStr does not return normally without both.
                setServerLabel();
                setDataBaseLabel();

                // User name and password are read only for SQL authentication, and their lookup
                // results overwrite any values already in connStrCl.
                if (!connStrCl.IntegratedSecurity)
                {
                    setUserId();
                    setPw();
                }
                FillConnString();
                
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(@"Before fill class");
                fillConStrClass();
                System.Diagnostics.Trace.WriteLine(@"After fill class");
            }
        }

        private void fillConStrClass()
        {
            try
            {
                if (ConnectionString == null)
                {
                    System.Diagnostics.Trace.WriteLine(@"Empty Connectionstring");
                }

                int llen = ConnectionString.Length;
                // Server
                int ix = ConnectionString.ToUpper().IndexOf("SERVER=");
                // The key is found in an upper-cased copy, while the semicolon is found in the
                // original string; the two have the same positions for ASCII text. For
                // "server=db1;..." the key is at 0 and the semicolon at 10, so ix becomes 7 and
                // Substring(7, 3) gives "db1".
                if (ix >= 0)
                {
                    int lend = ConnectionString.IndexOf(@";", ix);
                    if (lend < 0)
                    {
                        lend = llen;
                    }
                    ix = ix + 7;
                    // An empty server value fails this test and leaves SrvLabel unchanged.
                    if ((ix < lend) && (lend - 1 < llen))
                    {
                        connStrCl.SrvLabel = ConnectionString.Substring(ix, (lend - ix));
                    }
                    System.Diagnostics.Trace.WriteLine(@"connStrCl.SrvLabel = " + connStrCl.SrvLabel);
                    System.Diagnostics.Trace.Flush();
                }

                // DataBase
                ix = ConnectionString.ToUpper().IndexOf("DATABASE=");
                if (ix >= 0)
                {
                    // An empty database value passes this check, because there is no ix < lend
                    // test here, and it sets DataBaseLabel to an empty string.
                    ix = ix + 9; // Length of "DataBase="
                    int lend = ConnectionString.IndexOf(@";", ix);
                    if (lend < 0)
                    {
                        lend = llen;
                    }
                    if (lend - 1 < llen)
                    {
                        connStrCl.DataBaseLabel = ConnectionString.Substring(ix, lend - ix);
                    }
                    System.Diagnostics.Trace.WriteLine(@"connStrCl.DataBaseLabel = " + connStrCl.DataBaseLabel);
                    System.Diagnostics.Trace.Flush();
                }
                // UserName
                ix = ConnectionString.ToUpper().IndexOf("UID=");
                if (ix >= 0)
                {
                    ix = ix + 4; // Length of "UID="
                    int lend = ConnectionString.IndexOf(@";", ix);
                    if (lend < 0)
                    {
                        lend = llen;
                    }
                    if (lend - 1 < llen)
                    {
                        connStrCl.UserName = ConnectionString.Substring(ix, lend - ix);
                    }
                    System.Diagnostics.Trace.WriteLine(@"connStrCl.UserName = " + connStrCl.UserName);
                    System.Diagnostics.Trace.Flush();
                    // A password is searched for only when a UID key was found.
                    ix = ConnectionString.ToUpper().IndexOf("PWD=");
                    if (ix >= 0)
                    {
                        ix = ix + 4; // Length of "PWD="
                        lend = ConnectionString.IndexOf(@";", ix);
                        if (lend < 0)
                        {
                            lend = llen;
                        }
                        if (lend - 1 < llen)
                        {
                            connStrCl.PassW = ConnectionString.Substring(ix, lend - ix);
                        }
                        System.Diagnostics.Trace.WriteLine(@"connStrCl.PassW set");
                        System.Diagnostics.Trace.Flush();
                    }
                    // Whether a UID key is present decides the security mode: with UID it is SQL
                    // authentication, and without it integrated security is assumed.
                    connStrCl.IntegratedSecurity = false;

                }
                else
                {
                    connStrCl.IntegratedSecurity = true;
                }

            }
            catch (Exception eX)
            {
                System.Diagnostics.Trace.WriteLine(@"Conn Str Class failed " + eX.ExceptionInfo(true));
            }
        }
        /// <summary>
        /// For example, SrvLabel "db1", DataBaseLabel "prod" and an empty UserName give
        /// "server=db1;DataBase=prod;Integrated Security=true". The branch is chosen by whether
        /// UserName is empty, not by the IntegratedSecurity flag.
        /// </summary>
        protected void FillConnString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(@"server=" + connStrCl.SrvLabel.Trim() + @";");
            sb.Append(@"DataBase=" + connStrCl.DataBaseLabel.Trim() + @";");
            if (connStrCl.UserName != String.Empty)
            {
                sb.Append(@"uid=" + connStrCl.UserName + @";");
                sb.Append(@"pwd=" + connStrCl.PassW + @";");
                sb.Append(@"Integrated Security=false;");
            }
            else
            {
                sb.Append(@"Integrated Security=true");
            }
            ConnectionString = sb.ToString();

            return;
        }
        /// <summary>
        /// Reads SrvLabel into connStrCl and throws SystemException when the option is missing or
        /// empty.
        /// </summary>
        protected void setServerLabel()
        {
            workerCa.cmdTitle = SrvLabel;
            connStrCl.SrvLabel = findOption(workerCa);
            if (connStrCl.SrvLabel == String.Empty)
            {
                throw new SystemException("4. Missing Server Label.");
            }
            System.Diagnostics.Trace.WriteLine("End of set server label");
        }

        protected void setDataBaseLabel()
        {
            workerCa.cmdTitle = DbLabel;
            connStrCl.DataBaseLabel = findOption(workerCa);
            if (connStrCl.DataBaseLabel == String.Empty)
            {
                throw new SystemException("5. Missing Database Label.");
            }
            System.Diagnostics.Trace.WriteLine("End of set database label");
        }
        /// <summary>
        /// The UserId title is tried first, and UID is used only when UserId yields nothing.
        /// </summary>
        protected void setUserId()
        {
            workerCa.cmdTitle = UserId;
            connStrCl.UserName = findOption(workerCa);
            if (connStrCl.UserName == String.Empty)
            {
                workerCa.cmdTitle = UId;
                connStrCl.UserName = findOption(workerCa);
            }
            if ((connStrCl.IntegratedSecurity) && (connStrCl.UserName == String.Empty))
            {
                throw new SystemException("6. Missing User Name.");
            }
        }

        /// <summary>
        /// The Pw title is tried first, and PWD is used only when Pw yields nothing.
        /// </summary>
        protected void setPw()
        {
            CmdArguments ca = new CmdArguments();
            workerCa.cmdTitle = PassW;
            connStrCl.PassW = findOption(workerCa);
            if (connStrCl.PassW == String.Empty)
            {
                workerCa.cmdTitle = PWD;
                connStrCl.PassW = findOption(workerCa);
            }
            if ((connStrCl.IntegratedSecurity) && (connStrCl.PassW == String.Empty))
            {
                throw new SystemException("7. Missing Password.");
            }
        }
    }
}
