/*
 * Supplies cached lists of report options (summary, destination and report types) read from the
 * reports database for display. Each public property loads its list through LoadRptOpt on first
 * use, or whenever its cached list is empty. All loads share one static data-access object, which
 * the static constructor creates. ClearLists empties the caches so the next property read queries
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public static class ReportOptionsLists
    {
        /// <summary>
        /// Builds the connection settings from the default ones, keeping the server, security mode,
        /// MARS and async flags, but points the database label at PhdReports. The user name and
        /// password are copied only when integrated security is off.
        /// </summary>
        static ReportOptionsLists()
        {
            PhdSqlConnStrCl connStr2 = phdSqlDalCl.GetDefaultConnStr();
            connStr = new PhdSqlConnStrCl();
            connStr.SrvLabel = connStr2.SrvLabel;
            connStr.DataBaseLabel = "PhdReports";
            connStr.IntegratedSecurity = connStr2.IntegratedSecurity;
            if (connStr.IntegratedSecurity == false)
            {
                connStr.UserName = connStr2.UserName;
                connStr.PassW = connStr2.PassW;
            }
            connStr.MarsEnabled = connStr2.MarsEnabled;
            connStr.AsyncConnection = connStr2.AsyncConnection;

            if (ado == null)
                ado = phdSqlDalCl.CreatePhdSqlDal(false, "");

        }

        static PhdSqlConnStrCl connStr;
        static string sqlSelect = @"select ro.ReportOptionsId, ro.TypeOption, ro.Label 
          from phdReports.phdRpt.ReportOptions ro
          where (ro.TypeOption = @inTypeOf);";
        static IPhdAdo ado;

        static List<DisplayReportOptions> rptSummaryOptions;
        /// <summary>
        /// Empties out the lists on the close of a session. They can be re-loaded when the 
        /// reporting is firest chosen.
        /// </summary>
        public static void ClearLists() 
        {
            // The lists are cleared in place rather than set to null, so a list a caller already
            // holds also becomes empty. The Count check in each property then triggers a reload.
            if (rptSummaryOptions != null)
                rptSummaryOptions.Clear();
            if (rptDestinationOptions != null)
                rptDestinationOptions.Clear();
            if (rptTypeOptions != null)
                rptTypeOptions.Clear();
        }

        public static List<DisplayReportOptions> RptSummaryOptions
        {
            get
            {
                // An empty list counts as unloaded, so a query that returns no rows runs again on
                // every read.
                if ((rptSummaryOptions == null) || (rptSummaryOptions.Count <= 0))
                    rptSummaryOptions = LoadRptOpt(ReportOptions.Summary);

                return rptSummaryOptions;
            }
        }

        static List<DisplayReportOptions> rptDestinationOptions;

        public static List<DisplayReportOptions> RptDestinationOptions
        {
            get
            {
                if ((rptDestinationOptions == null) || (rptDestinationOptions.Count <= 0))
                    rptDestinationOptions = LoadRptOpt(ReportOptions.Destination);

                return rptDestinationOptions;
            }
        }

        static List<DisplayReportOptions> rptTypeOptions;

        public static List<DisplayReportOptions> RptTypeOptions
        {
            get
            {
                if ((rptTypeOptions == null) || (rptTypeOptions.Count <= 0))
                    rptTypeOptions = LoadRptOpt(ReportOptions.ReportTypes);

                return rptTypeOptions;
            }
        }

        /// <summary>
        /// Loads the RG options.  This returns a simple list that allows it to be used 
        /// as a combo box for the two report options: reportOption and destination.
        /// </summary>
        /// <param name="typeOf"></param>
        /// <returns></returns>
        private static List<DisplayReportOptions> LoadRptOpt(ReportOptions typeOf)
        {
            bool rosettaInstalled = false;
            DisplayReportOptions item;
            List<DisplayReportOptions> newList = new List<DisplayReportOptions>();

            // The parameters are cleared first because the shared ado still holds those of the
            // previous load.
            ado.clearParameters();
            ado.AddInputParameter<Byte>("inTypeOf", ((Byte)typeOf));

            ado.CmdType = System.Data.CommandType.Text;
            if (typeOf == ReportOptions.ReportTypes)
            {
                // ReportOutId is selected twice so the id stays at column 0 and the label at
                // column 2, the positions the read loop uses for both queries. The inTypeOf
                // parameter is still bound, but this text does not use it.
                ado.CmdText = @"select ro.ReportOutId, ro.ReportOutId, ro.Label 
            from phdDefaults.Labels.reportOut ro;";  
            }
            else
                ado.CmdText = sqlSelect;

            try
            {
                if (typeOf == ReportOptions.ReportTypes)
                    rosettaInstalled = RosettaReportCl.RosettaInstance.IsRosettaInstalled();

                ado.openConnection();
                ado.ExecuteReader();

                while (ado.Read())
                {
                    item = new DisplayReportOptions(ado.GetInt32(0), ado.GetString(2).Trim());
                    // The Rosetta report type is kept only when Rosetta is installed; every other
                    // row is added.
                    if ((typeOf == ReportOptions.ReportTypes) && (item.ReportOptionId == (Int32)ReportTypesEnum.Rosetta))
                    {
                        if (rosettaInstalled)
                            newList.Add(item);
                    }
                    else
                        newList.Add(item);
                }

            }
            catch (Exception excp)
            {
                // Any failure, for every option type, is rethrown with this same message and the
                // original exception as inner.
                throw new Exception("Unable to load Report Summary Options.", excp);
            }
            finally
            {
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection();
            }
            return newList;
        }
    }
}
