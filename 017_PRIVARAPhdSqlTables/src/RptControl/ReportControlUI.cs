/*
 * Loads report-control rows for a user and database through a stored procedure, and deletes them
 * by id or by user. A load first clears the in-memory lists and sets the parameters. It then opens
 * the connection and reads the first result set into ReportList, using column ordinals looked up
 * by name. Two more result sets of id/label pairs then fill the report-type and user option lists.
 * Deletes share one executor that runs whatever command was just set on the shared ado object.
 * Every database call closes the connection in a finally block and wraps failures in an Exception
 * with a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.RptControl
{
    public class ReportControlUI
    {
        /// <summary>
        /// Option result sets are read by position: column 0 is the integer id and column 1 the
        /// label.
        /// </summary>
        static int optionIdPos = 0;
        static int optionLabelPos = 1;
        
        /// <summary>
        /// Ordinals of the main result set are filled by PrimeOrdinals after each ExecuteReader.
        /// They are static, so all instances share them and each load overwrites them.
        /// </summary>
        static int ReportControlIdPos;
        static int ReportNamePos;
        static int DescriptionPos;
        static int UserIdPos;
        static int user_LabelPos;
        static int OrigDatabasePos;
        static int ScenarioIdPos;
        static int ScenarioLabelPos;
        static int DateRunPos;
        static int TimeRunPos;
        static int ReportTypeIdPos;

        /// <summary>
        /// One data-access object carries the parameters, command text and connection state for
        /// every call in this class, so each operation clears its parameters before it sets its
        /// command.
        /// </summary>
        private IPhdAdo ado;
        private phdBaseListCl<ReportContolUIStruc> workList;

        #region External Methods
        /// <summary>
        /// Creates an empty list only if the field is null. Otherwise it returns the same list that
        /// loads refill, so callers holding it see later loads in place.
        /// </summary>
        public phdBaseListCl<ReportContolUIStruc> ReportList
        {
            get
            {
                if (workList == null)
                {
                    workList = new phdBaseListCl<ReportContolUIStruc>();
                }
                return workList;
            }
        }
        #endregion

        private List<RptControlOptions> userOptions;
        private List<RptControlOptions> rptTypeOptions;

        public List<RptControlOptions> UserOptions
        {
            get
            {
                return userOptions;
            }
        }

        public List<RptControlOptions> RptTypeOptions
        {
            get
            {
                return rptTypeOptions;
            }
        }

        #region Constructor
        public ReportControlUI()
        {
            this.workList = new phdBaseListCl<ReportContolUIStruc>();
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
            userOptions = new List<RptControlOptions>();
            rptTypeOptions = new List<RptControlOptions>();
        }
        #endregion

        #region Get Report Control

        phdBaseListCl<ReportContolUIStruc> getReportControl()
        {
            int userId = CurrentUserClass.Instance.CurrentUserId;
            string databaseName = CurrentUserClass.Instance.DatabaseName;

            return getReportControl(ReportCtrlUsers.CurrentUser, ReportCtrlUiTypes.Standard, databaseName);
        }

        /// <summary>
        /// Returns the same workList instance that ReportList exposes, after refilling it.
        /// </summary>
        phdBaseListCl<ReportContolUIStruc> getReportControl(ReportCtrlUsers users, ReportCtrlUiTypes typeRpt, string databaseName = "")
        {
            // Reads append to the lists, so they must be emptied first; without this a second load
            // would duplicate rows and options.
            Clear();
            prepRead(users, typeRpt, databaseName);

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                // Ordinals can only be looked up once ExecuteReader has opened the result set.
                PrimeOrdinals();

                while (ado.Read())
                {
                    var line = fillStructure();
                    workList.AddFromRead(line);
                }
                // The option lists follow the main rows in the same reader, so they can be read
                // only after the loop has used up the first result set.
                ReadOptionLists();

            }
            catch (Exception exc)
            {
                // Any failure, from opening the connection to reading the options, comes out as
                // this Exception with the original as its inner exception. Rows read before the
                // failure stay in the list.
                throw new Exception("Unable to load the Report Control data.", exc);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

            return workList;
        }

        void prepRead(ReportCtrlUsers users, ReportCtrlUiTypes typeRpt, string databaseName)
        {
            // The ado object keeps the previous call's parameters, so they are cleared here.
            ado.clearParameters();
            ado.AddInputParameter("inUserId", setUserId(users));
            // The procedure receives the enum's numeric value.
            ado.AddInputParameter("inRpttypeId", (int) typeRpt);
            ado.AddInputParameter("inDataBaseName", setDatabaseName(databaseName));

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "PhdReports.RptMeta.ReadRptControl ";
        }

        /// <summary>
        /// ReportCtrlUsers.CurrentUser sends the current user's id; any other value sends 0.
        /// </summary>
        int setUserId(ReportCtrlUsers users)
        {
            int userId;

            if (users == ReportCtrlUsers.CurrentUser)
            {
                userId = CurrentUserClass.Instance.CurrentUserId;
            }
            else
            {
                userId = 0;
            }

            return userId;
        }

        /// <summary>
        /// Given "", returns the current user's database; any other value, such as "Sales", is
        /// passed through unchanged.
        /// </summary>
        string setDatabaseName(string databaseName)
        {
            string dbName;

            // I don't like setting the parameter based on whether the value is ""
            // but there is no other time I would set the empty string into the 
            // data base
            if (databaseName == string.Empty)
            {
                dbName = CurrentUserClass.Instance.DatabaseName;
            }
            else
            {
                dbName = databaseName;
            }

            return dbName;
        }

        void ReadOptionLists()
        {
            // The second result set holds report types and the third holds users. If one is
            // absent, its list stays empty after the Clear at the start of the load.
            if (ado.NextResultSet())
            {
                FillList(rptTypeOptions);
            }
            if (ado.NextResultSet())
            {
                FillList(userOptions);
            }
        }

        void FillList(List<RptControlOptions> list)
        {
            while (ado.Read())
            {
                var tblrpt = new RptControlOptions();
                
                tblrpt.Id = ado.GetInt32(optionIdPos);
                tblrpt.Label = ado.GetString(optionLabelPos).Trim();

                list.Add(tblrpt);
            } 
        }

        /// <summary>
        /// Builds one row from the current reader position using the primed ordinals, and trims
        /// every string column.
        /// </summary>
        ReportContolUIStruc fillStructure()
        {
            var rpt = new ReportContolUIStruc();

            rpt.ReportControlId = ado.GetInt32(ReportControlIdPos);
            
            rpt.ReportName = ado.GetString(ReportNamePos).Trim();
            rpt.Description = ado.GetString(DescriptionPos).Trim();
            
            // A blank description falls back to the report name. For example, a Description of "
            // " trims to "" and becomes the ReportName, such as "Monthly Summary".
            if (rpt.Description == string.Empty)
            {
                rpt.Description = rpt.ReportName;
            }

            rpt.UserId = ado.GetInt32(UserIdPos);
            rpt.UserName = ado.GetString(user_LabelPos).Trim();
            
            rpt.OriginalDatabase = ado.GetString(OrigDatabasePos).Trim();

            rpt.CorpScenarioId = ado.GetInt32(ScenarioIdPos);
            rpt.CorpScenarioLabel = ado.GetString(ScenarioLabelPos).Trim();
            
            rpt.DateRun = ado.GetDateTime(DateRunPos);

            // The run time comes from its own column as a TimeSpan, separate from the DateRun
            // date.
            rpt.TimeRun = ado.GetTimeSpan(TimeRunPos);

            // The "Report Type" column is read as text, not as a numeric id.
            rpt.RptCtrlType = ado.GetString(ReportTypeIdPos).Trim();

            return rpt;
        }

        void PrimeOrdinals()
        {
            // Names must match the procedure's column names exactly, including the spaces in "User
            // Name", "Scenario Name" and "Report Type".
            ReportControlIdPos = ado.GetOrdinal("ReportControlId");
            ReportNamePos = ado.GetOrdinal("ReportName");
            DescriptionPos = ado.GetOrdinal("Description");
            UserIdPos = ado.GetOrdinal("UserId");
            user_LabelPos = ado.GetOrdinal("User Name");
            OrigDatabasePos = ado.GetOrdinal("OrigDatabase");
            ScenarioIdPos = ado.GetOrdinal("CorpScenarioId");
            ScenarioLabelPos = ado.GetOrdinal("Scenario Name");
            DateRunPos = ado.GetOrdinal("DateRun");
            TimeRunPos = ado.GetOrdinal("TimeRun");
            ReportTypeIdPos = ado.GetOrdinal("Report Type");
        }

        #endregion

        #region Delete Report Control

        /// <summary>
        /// Null or empty input returns without touching the database. Otherwise the ids are sent as
        /// one comma-separated string; for example, [3, 7, 12] becomes "3, 7, 12".
        /// </summary>
        public void DeleteRptControl(List<int> ctrlIds)
        {
            if (ctrlIds == null || ctrlIds.Count <= 0)
            {
                return;
            }

            var ctrlIdsString = new System.Text.StringBuilder();

            for (int i = 0; i < ctrlIds.Count; i++)
            {
                // The separator goes only between items, so the string has no leading or trailing
                // comma.
                if (ctrlIdsString.Length > 0)
                {
                    ctrlIdsString.Append(", ");
                }
                ctrlIdsString.Append(ctrlIds[i].ToString());
            }

            if (ctrlIdsString.Length > 0)
            {

                ado.clearParameters();
                ado.AddInputParameter("inRptIds", ctrlIdsString.ToString());
                ado.CmdType = CommandType.StoredProcedure;
                ado.CmdText = "PhdReports.PhdRpt.DeleteReportControlByIds";

                // Executes the delete command and parameter set just above.
                DeleteRptTables();
            }
        }


        public void DeleteRptControlForUser(int userId)
        {
            ado.clearParameters();
            // The user id is sent as a string parameter.
            ado.AddInputParameter("userdIdStr", userId.ToString());
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "PhdReports.PhdRpt.DeleteReportsByUser";

            DeleteRptTables();
        }


        /// <summary>
        /// Runs, as a non-query, whatever command and parameters are currently set on ado. It must
        /// be called right after that setup, since any call that resets ado in between would change
        /// what gets executed.
        /// </summary>
        void DeleteRptTables()
        {

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
                return;
            }
            catch (Exception exc)
            {
                throw new Exception("Deletion of Reports failed.", exc);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        #endregion

        /// <summary>
        /// Empties the rows and both option lists in place, keeping the same list instances that
        /// callers may hold.
        /// </summary>
        public void Clear()
        {
            workList.Clear();
            rptTypeOptions.Clear();
            userOptions.Clear();
        }

        /// <summary>
        /// Loads the current user's standard reports in the current user's database.
        /// </summary>
        public phdBaseListCl<ReportContolUIStruc> LoadReportControl()
        {
            int userId = CurrentUserClass.Instance.CurrentUserId;
            string databaseName = CurrentUserClass.Instance.DatabaseName;

            return getReportControl(ReportCtrlUsers.CurrentUser, ReportCtrlUiTypes.Standard, databaseName);
        }


        /// <summary>
        /// databaseName defaults to "", which prepRead replaces with the current user's database.
        /// </summary>
        public phdBaseListCl<ReportContolUIStruc> LoadReportControl(ReportCtrlUsers users, ReportCtrlUiTypes typeRpt, string databaseName = "")
        {
            return getReportControl(users, typeRpt, databaseName);
        }


        public void DeleteByControl(List<int> ctrlIds)
        {
            DeleteRptControl(ctrlIds);
        }

        public void DeleteByUser(int userId)
        {
            DeleteRptControlForUser(userId);
        }

        /// <summary>
        /// Collects the ids of rows marked RecordStatus.Delete and deletes them in a single call.
        /// If no row is marked, nothing is sent to the database. The in-memory list is not changed,
        /// so marked rows stay in ReportList until the next load.
        /// </summary>
        public void DeleteFromList()
        {
            List<int> delCtrlIds = new List<int>();

            for (int i = 0; i < ReportList.Count; i++)
            {
                if (ReportList[i].Status == RecordStatus.Delete)
                {
                    delCtrlIds.Add(ReportList[i].ReportControlId);
                }
            }

            if (delCtrlIds.Count > 0)
            {
                DeleteRptControl(delCtrlIds);
            }
        }
    }
}
