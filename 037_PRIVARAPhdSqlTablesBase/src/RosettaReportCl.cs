/*
 * Launches an external reporting program with an argument string built on the database side.
 * IsRosettaInstalled reads the program's path from an ini file under local application data and
 * also requires a license check to pass. StartRosetta runs that check and then calls
 * ReadRosettaBase. ReadRosettaBase sends the server, database, login, report id, a registry email
 * and a port to a stored procedure and keeps the returned text in rosettaXml. StartRosetta finally
 * starts the program with that text as its arguments. Connection details come from the default
 * connection strings at construction.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Reads the requsted Rosetta command line from SQL Server and fires off the REpRt command.
    /// </summary>

    public class RosettaReportCl : IIntegration
    {
        /// <summary>
        /// Created in the constructor and handed to TableIdCl.removeFromList by the finalizer.
        /// </summary>
        private IPhdAdo ado = null;

        private int reportId;
        private string dbName;
        private string srvName;
        private string userName;
        private string password;
        /// <summary>
        /// When true, userName and password are set to empty strings and are sent to the procedure
        /// that way.
        /// </summary>
        private Boolean integratedSecurity;

        public string rosettaXml;

        private PhdSqlConnStrCl connStr;

        // the Rosetta program itself.
        private string RosettaPath;

        public string Label { get; }

        /// <summary>
        /// Created on first read of RosettaInstance, with report id 0.
        /// </summary>
        private static RosettaReportCl rosettaInstance;

        /// <summary>
        /// A shared instance without a report id, made on first use.
        /// </summary>
        public static RosettaReportCl RosettaInstance
        {
            get
            {
                if (rosettaInstance == null)
                    rosettaInstance = new RosettaReportCl(0);
                return rosettaInstance;
            }
        }

        /// <summary>
        /// Constructor assumes connection strings are already initialized.
        /// Init in the phd main app.
        /// </summary>
        /// <param name="reportId"></param>

        public RosettaReportCl(int reportId)
        {
            // Both calls read the default connection strings, so those must be set up before any
            // instance is made.
            this.ado = phdSqlDalCl.CreatePhdSqlDal(true, "RosettaReportCl");
            this.connStr = phdSqlDalCl.GetDefaultConnStr();

            this.reportId = reportId;
            this.dbName = this.connStr.DataBaseLabel;
            this.srvName = this.connStr.SrvLabel;
            this.integratedSecurity = this.connStr.IntegratedSecurity;

            if (this.integratedSecurity)
            {
                this.userName = String.Empty;
                this.password = String.Empty;
            }
            else
            {
                this.userName = this.connStr.UserName;
                this.password = this.connStr.PassW;
            }

            this.Label = "PetroVisual";
        }

        ~RosettaReportCl()
        {
            TableIdCl.removeFromList(ado);
        }

        /// <summary>
        /// Returns true if the Rosetta program is found and licensed.
        /// </summary>
        public Boolean IsRosettaInstalled()
        {
            // parse the ini file to determine where rosetta is located, if at all
            RosettaPath = "";
            Boolean isLicensed = false;
            Boolean rosettaInstalled = false;
            // The ini file is expected to hold text of the form key=path; everything after the
            // first '=' is taken as the path.
            string iniFileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\SYVELIN Digital\\PHDWin\\RosettaPath.ini";
            if (File.Exists(iniFileName))
            {
                using (StreamReader sr = new StreamReader(iniFileName))
                {
            	    string fileContents = sr.ReadToEnd();
                   	if (fileContents.Contains( "="))
                	{
                	  // Example: contents "Path=C:\Tools\r.exe" followed by a line break give
                	  // "C:\Tools\r.exe". A path that does not exist on disk is cleared, so the
                	  // program counts as not installed.
                	  RosettaPath = fileContents.Substring(fileContents.IndexOf( "=") + 1).Replace("\r\n","");
                	  if (!File.Exists( RosettaPath))
                        	RosettaPath = "";
                    }
                }

                // The license check runs only when the ini file exists; a passing check and a
                // non-empty path are both needed.
                CaseEco.Instance.IsPetroVisualLicensed(out isLicensed);
                if (isLicensed && RosettaPath != "")
                    rosettaInstalled = true;
            }

            return rosettaInstalled;
        }

        /// <summary>
        /// Start the Rosetta program with the command line parameters.
        /// </summary>
        public void StartRosetta(Boolean useReportId = true)
        {
            // The installed check also sets RosettaPath, which the process start below needs.
            if (!IsRosettaInstalled())
              throw new Exception("Rosetta does not appear to be installed and data report cannot be sent.");

            try
            {
                // Fills rosettaXml, which is used as the whole argument string.
                ReadRosettaBase(useReportId);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to load the Rosetta format and output destination.", e);
            }

            Process myProcess = new Process();

            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo();
            myProcessStartInfo.FileName = RosettaPath;
            myProcessStartInfo.Arguments = rosettaXml;
            myProcess.StartInfo = myProcessStartInfo;

            // The Process object is not kept, and the call returns once the program starts,
            // without waiting for it.
            myProcess.Start();
        }

        /// <summary>
        /// Pulls the given Rosetta command line info from SQL Server.  This method 
        /// does not validate the command line.
        /// </summary>
        /// <param name="useReportId"></param>

        public void ReadRosettaBase(Boolean useReportId)
        {
            string regValue = null;
            int PvTcpPort;
            string reportNotUsed = String.Empty;

            // A missing key or value gives null, which becomes an empty string below.
            regValue = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\PRIVARA Consultants\PHDwin\Registration", "eMail", null);
            if (regValue == null)
            	regValue = String.Empty;
                
            PvTcpPort = CaseEco.Instance.PVCmdPort();
            // A port below 1, such as -1, is sent as 0.
            if (PvTcpPort < 1)
            	PvTcpPort = 0;

            this.ado.clearParameters();
            this.ado.AddReturnValue("outStr", reportNotUsed);

            this.ado.AddInputParameter("inSrvName", this.srvName);
            this.ado.AddInputParameter("inDbName", this.dbName);
            this.ado.AddInputParameter("inUserName", this.userName);
            this.ado.AddInputParameter("inPw", password);
            // With useReportId false, the procedure gets 0 instead of the stored id; the shared
            // instance holds 0 either way.
            this.ado.AddInputParameter("inReportId", useReportId ? this.reportId : 0);
            this.ado.AddInputParameter("inEmailAddress", regValue);
            this.ado.AddInputParameter("inTcpPort", PvTcpPort);

            this.ado.CmdType = CommandType.StoredProcedure;
     		this.ado.CmdText = "phdDefaults.defaults.parseRosetta";

            try
            {
                ado.openConnection();

                // callScalar is given the procedure name again, and its string result is trimmed
                // and kept in rosettaXml.
                rosettaXml = this.ado.callScalar<string>("phdDefaults.defaults.parseRosetta");
                rosettaXml = rosettaXml.Trim();

                // An empty result after trimming is turned into an error.
                if (rosettaXml == null || rosettaXml == String.Empty)
                {
                    throw new Exception("Read of the XML command line failed.");
                }
            }
            catch (Exception e)
            {
                // Callers receive a new Exception carrying only the message text, and StartRosetta
                // wraps it again.
                throw new Exception(e.Message);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
    }
}
