/*
 * Finds SQL Server instances and lists their databases through SMO. The constructors fill a
 * private PhdSqlConnStrCl, using Windows authentication or a SQL login. SetupServer turns that
 * into a ServerConnection and an SMO Server. It builds new ones on every call, and GetDatabases
 * calls it each time. The static methods list the servers visible to SmoApplication and turn their
 * version strings into product names through convertVerNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Data;

using PRIVARA.Constants;
using PRIVARA.Common;


namespace PRIVARA.PhdSql.SmoAccess
{
    public class PhdSmoBrowser
    {
        /// <summary>
        /// Returned for a missing version string or a major number that has no case.
        /// </summary>
        private const string unknownLabel = "Unknown Version";
        private const string sqlServerLabel = "SQL Server ";
        
        private PhdSqlConnStrCl connStr;
        private Microsoft.SqlServer.Management.Smo.Server server;
        protected Microsoft.SqlServer.Management.Common.ServerConnection sc;
        protected Microsoft.SqlServer.Management.Smo.Database currentDatabase;
        

        /// <summary>
        /// Defaults to Windows authentication.
        /// </summary>
        public PhdSmoBrowser(string srvName, string dbName)
        {
            connStr = new PhdSqlConnStrCl();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = dbName;
            connStr.IntegratedSecurity = true;
        }
        /// <summary>
        /// Runs the two-argument constructor, then switches to a SQL login with the given
        /// credentials.
        /// </summary>
        public PhdSmoBrowser(string srvName, string dbName, string userId, string pw) : this(srvName, dbName)
        {
            this.connStr.IntegratedSecurity = false;
            this.connStr.UserName = userId;
            this.connStr.PassW = pw;
        }
        /// <summary>
        /// Copies the values rather than keeping the caller's object, so later changes to constr do
        /// not affect this browser. Credentials are copied only for SQL logins.
        /// </summary>
        public PhdSmoBrowser(PhdSqlConnStrCl constr)
        {
            connStr = new PhdSqlConnStrCl();
            this.connStr.SrvLabel = constr.SrvLabel;
            this.connStr.DataBaseLabel = constr.DataBaseLabel;
            this.connStr.IntegratedSecurity = constr.IntegratedSecurity;
            if (!connStr.IntegratedSecurity)
            {
                this.connStr.UserName = constr.UserName;
                this.connStr.PassW = constr.PassW;
            }
        }
        /// <summary>
        /// Replaces sc and server on every call, choosing the trusted or the user/password
        /// constructor from IntegratedSecurity.
        /// </summary>
        protected bool SetupServer()
        {
            bool retBool = true;

            if (connStr.IntegratedSecurity)
            {
                sc = new Microsoft.SqlServer.Management.Common.ServerConnection(connStr.SrvLabel);
            }
            else
            {
                sc = new Microsoft.SqlServer.Management.Common.ServerConnection(connStr.SrvLabel, connStr.UserName, connStr.PassW);
            }
            server = new Microsoft.SqlServer.Management.Smo.Server(sc);

            if (server == null)
            {
                retBool = false;
            }

            return retBool;
        }

        /// <summary>
        /// localOnly true limits the list to instances on this machine; each entry is column 0 of
        /// the returned table.
        /// </summary>
        public static List<string> GetSqlServers(bool localOnly=false)
        {
            List<string> returnList = new List<string>();
            
            DataTable svrTable = SmoApplication.EnumAvailableSqlServers(localOnly);
            for (int idx = 0; idx < svrTable.Rows.Count; idx++)
            {
                returnList.Add(svrTable.Rows[idx].Field<string>(0));
            }

            return returnList;
        }

        /// <summary>
        /// Takes the label from column 0 and the version text from column 4 of each enumerated row.
        /// </summary>
        public static List<PhdServerCl> GetSqlServerAndVersion(bool localOnly = false)
        {
            PhdServerCl tempSrvCl;
            List<PhdServerCl> returnList = new List<PhdServerCl>();

            DataTable svrTable = SmoApplication.EnumAvailableSqlServers(localOnly);
            for (int idx = 0; idx < svrTable.Rows.Count; idx++)
            {
                tempSrvCl = new PhdServerCl();
                tempSrvCl.Label = svrTable.Rows[idx].Field<string>(0);
                tempSrvCl.Version = convertVerNumber(svrTable.Rows[idx].Field<string>(4));
                returnList.Add(tempSrvCl);
            }

            return returnList;
        }
        
        /// <summary>
        /// Reads the text before the first period. For example, "13.0.5026.0" gives "13", which
        /// maps to SQL Server 2016. Majors outside 10 to 14, or text with no period, give "Unknown
        /// Version".
        /// </summary>
        private static string convertVerNumber(string vNum)
        {
            int periodIndex;
            string returnValue = unknownLabel;

            if (vNum == null || vNum == String.Empty)
            {
                return returnValue;
            }

            if (String.IsNullOrEmpty(vNum))
                return unknownLabel;


            periodIndex = vNum.IndexOf(".");
            if (periodIndex >= 0)
            {
                switch (vNum.Substring(0,periodIndex))
                {
                    case "10":
                        returnValue = "SQL Server 2008";
                        break;
                    case "11":
                        returnValue = "SQL Server 2012";
                        break;
                    case "12":
                        returnValue = "SQL Server 2014";
                        break;
                    case "13":
                        returnValue = "SQL Server 2016";
                        break;
                    case "14":
                        returnValue = "SQL Server 2017";
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Skips system databases. With phdOnly, it keeps names that contain "phd_" anywhere,
        /// ignoring case: MyPHD_Hist matches but PhdUsers does not.
        /// </summary>
        public List<string> GetDatabases(bool phdOnly = true)
        {
            List<string> returnList = new List<string>();

            SetupServer();

            for (int dbCount = 0; dbCount < server.Databases.Count; dbCount++)
            {
                if (!server.Databases[dbCount].IsSystemObject)  //does all the dbs
                {
                    if (phdOnly)
                    {
                        if (server.Databases[dbCount].Name.ToLower().Contains("phd_"))  //only database that look like phdhistory...naming convention
                        {
                            returnList.Add(server.Databases[dbCount].Name);
                        }
                    }
                    else
                    {
                        returnList.Add(server.Databases[dbCount].Name);
                    }
                }
            }

            return returnList;
        }
    }
}
