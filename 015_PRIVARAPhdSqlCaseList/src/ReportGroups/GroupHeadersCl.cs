using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Rpt;

/*
    This framework class is the base class for the ReportGroup classes. Although the report groups need sorting and filtering,
    they do not need all the data handled by the CaseListCl. That's why this class simplifies some of the calls of the CaseListCl.
    Of course, the programmer needs to add the sorting looks of the CaseListCl to this class when it needs to do sorting.

    The main purpose of the various ReportGroups calss today is to fill the work lists and case lists that hold the data selected
    by the user's selection of Report Groups. Since the same cases can be in multiple report groups, the code here collects them
    all togather so that they are loaded only once. Otherwise, a single case wonld appear multiple times in the case list.

    The users only use the groups to see if they are in the group and were seldomly use them themselves.
*/
namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    /// <summary>
    /// This class is the base calss for setting up all of the Report Group headers filling the grid, and loading the cases those report
    /// groups need to work with. The user interface that is derived from it will load the report groups
    /// </summary>
    public class GroupHeadersCl
    {
        /// <summary>
        /// The stream list is used as a common source of access to all of the streams defined in the corp 
        /// database being used. Whenever it is needed, it can be loaded though the StreamList propery to
        /// run this class as a singleton.
        /// </summary>
        private phdBaseListCl<CorpStreamStruc> streamList;
        /// <summary>
        /// The dataset that holds the data set of the group, and the data of the cases that are in the group
        /// </summary>
        protected DataSet GroupDs;
        /// <summary>
        /// The sort Id the case columns were last built for
        /// </summary>
        public int SortId;
        /// <summary>
        /// The filter Id used with the current sort
        /// </summary>
        protected int FilterId;
        /// <summary>
        /// The seleection statments. To avoid conflicts, the main GroupId/GroupLabel/HasCases selection statement is stored in the first
        /// element of the array and the rest of the sorting statematnts are held in the other selement of the array which
        /// are  the elements after the zeroeth element.
        /// </summary>
        protected StringBuilder[] grpSelectStatments;
        /// <summary>
        /// The current instance of the CurrentUserClass, use CurrentUserClass.Instance
        /// </summary>
        protected CurrentUserClass currentUser;
        /// <summary>
        /// The current instance of the case list that handles all of the case list data
        /// </summary>
        protected CaseListCl caseList;
        /// <summary>
        /// the query builder object for the case list used in thios UI
        /// </summary>
        public C_ListQueryBuilder queryBuilder;
        /// <summary>
        /// The table in the constructed dataset that holds the group headers
        /// </summary>
        protected DataTable BlindDt;
        /// <summary>
        /// The table in the constructed dataset that holds the case headers
        /// </summary>
        protected DataTable CasesDt;
        /// <summary>
        /// The SQL data adapter for filling the data tables
        /// </summary>
        protected SqlDataAdapter adapter;
        /// <summary>
        /// the phdSqlAdo object for opening the connections to the database
        /// </summary>
        private IPhdAdo _phdAdo;
        /// <summary>
        /// Stop the report group and start reading the cases retruned as saved work lists
        /// </summary>
        protected bool readAllCases;
        /// <summary>
        /// Tells the GroupHeadersCl to use the filter already set in the CaseListcl
        /// </summary>
        private bool useCurrentFilter;

        /// <summary>
        /// The derived property that will be used by the thread builders and return a current ADO structute for 
        /// client calls.
        /// </summary>
        /// <remarks>
        /// A derived class can override the phdAdo instance and still get this propery  to return the overridden class.
        /// </remarks>
        protected IPhdAdo phdAdo { get => _phdAdo; set => _phdAdo = value; }

        /// <summary>
        /// This property "gets" the streamList that holds all current work streams in the same instance as the 
        /// singleton stremaclass. If the corp database has changed, it is reloaded. 
        /// This "get" repeats for each query to be sure 
        /// of getting the current corp database's sreams. It can be called once for efficency.
        /// </summary>
        public phdBaseListCl<CorpStreamStruc> StreamList
        {
            // The getter reloads the stream list on every access, so a caller that reads it inside
            // a loop should take the result once and reuse it.
            get
            {
                //This loads the private streamList memeber from the singleton streamClass but reloads only of the corp database changes. Otherwise reusses it.
                LoadStreams();
                return streamList;
            }
        }


        /// <summary>
        /// This constructor fills the datasets sets up the adapter and gets the singleton instances of the classes
        /// needed to help fill the case list.
        /// </summary>
        public GroupHeadersCl()
        {
            // phdAdo has to exist before the adapter, the query builder and the finalizer use it,
            // so this assignment must stay first.
            phdAdo = phdSqlDalCl.CreatePhdSqlDal(true, "GroupHeadersCl");
            adapter = new SqlDataAdapter();
            // The adapter shares phdAdo's command object, which is why SetupLoadCases assigns it
            // again before building the case select.
            adapter.SelectCommand = (SqlCommand)phdAdo.Command;
            adapter.SelectCommand.Connection = (SqlConnection)phdAdo.getConnection();

            currentUser = CurrentUserClass.Instance;
            caseList = CaseListCl.Instance;

            // The builder takes the sort and filter the case list holds at this moment;
            // CreateCaseListInstance replaces them through setSortFilter whenever the user's sort
            // changes.
            queryBuilder = new C_ListQueryBuilder(CurrentUserClass.Instance.ScenarioId, caseList.SortOrder, caseList.Filter, phdAdo);
            GroupDs = new DataSet("Groups");
        }
        public GroupHeadersCl(bool useFilter) : this()
        {
            this.useCurrentFilter = useFilter;
        }
        ~GroupHeadersCl()
        {
            // The finalizer runs on the garbage collector's thread whenever the instance is
            // collected, and it removes this instance's phdAdo from the TableIdCl list.
            TableIdCl.removeFromList(phdAdo);
        }


        /// <summary>
        /// This virtual function lets a derived class load the string builders needed to hold the report group selection Sql's before the
        /// interface loads the grid headers into the tree.
        /// </summary>
        protected virtual void FillGroupSelects(int numberOfElements)
        {
            // Element zero is kept for the main GroupId, GroupLabel and HasCases select, so a
            // derived class that fills the sort selects needs at least one more element than it
            // has sorts.
            grpSelectStatments = new StringBuilder[numberOfElements];
        }

        protected virtual void MakeTables()
        {
            // Column order matters: BuildDataSet relates Columns[0] of this table to Columns[0] of
            // CasesDt, so the report group Id must stay the first column.
            BlindDt = new DataTable(ReportGroupUiConst.RptGrpTableName);
            DataColumn dc = new DataColumn(ReportGroupUiConst.ReportGroupIdColLbl, Type.GetType("System.Int32"));
            BlindDt.Columns.Add(dc);
            dc = new DataColumn(ReportGroupUiConst.ReportGroupLabelColLbl, Type.GetType("System.String"));
            BlindDt.Columns.Add(dc);
            dc = new DataColumn(ReportGroupUiConst.HasCasesColLbl, Type.GetType("System.Int32"));
            // HasCases holds -1 in any row where no value is set.
            dc.DefaultValue = -1;
            BlindDt.Columns.Add(dc);
            dc = new DataColumn(ReportGroupUiConst.CaseNameColLbl, Type.GetType("System.String"));
            dc.DefaultValue = string.Empty;
            BlindDt.Columns.Add(dc);
            dc = new DataColumn("MainGroupId", Type.GetType("System.Int32"));
            dc.DefaultValue = 0;
            BlindDt.Columns.Add(dc);
        }
        /// <summary>
        /// This virtual function builds the actual DatSet with the pair of tables with a relation that creates the hierarchical
        /// relationship between the Report Group headers and their respect Cases.
        /// </summary>
        protected virtual void BuildDataSet()
        {
            //Assemble the dataset
            GroupDs.Tables.Add(BlindDt);
            // CasesDt must already have been built by the derived class before this call, because
            // a null table cannot be added to the DataSet.
            GroupDs.Tables.Add(CasesDt);
            DataColumn dcMaster = BlindDt.Columns[0];
            DataColumn dcChild = CasesDt.Columns[0];
            // The relation ties each case row to its group header through the first column of each
            // table.
            DataRelation drelation = new DataRelation(ReportGroupUiConst.GroupToCasesRelationName, dcMaster, dcChild);
            GroupDs.Relations.Add(drelation);
            // With constraints switched off, case rows whose group Id has no header row, or
            // duplicate header keys, can still be loaded without ADO.NET throwing.
            GroupDs.EnforceConstraints = false;
        }

        /// <summary>
        /// This virtual function loads a flat headers list for all the Report Gropus created before its called.
        /// A derived class inherits this as a virtual function and overrides it to create a derived class that
        /// reads in the headers and shows all of the cases that belong to the Report Groups
        /// </summary>
        protected virtual void LoadHeaders()
        {
            // Derived classes must override this method and must not call the base version,
            // because it always throws.
            throw new NotImplementedException("The LoadHeaders function must be implemented in a derived class.");
        }
        /// <summary>
        /// This virtual function also creates the derived action of building the select statements in the caseList 
        /// querry to match the needs of the report group UI. It does the same things as the CaseSpecificSql function
        /// in the CaseListCl class but makes it virtual to the GroupHeaderCl so that the class can be overridden.
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected virtual void CaseSpecificSql(
            C_ListQueryBuilder queryBuilder)
        {
            //Nothing here for when the a UI does not use thios function. Otherwsie, build the Data Select statments.
        }
        /// <summary>
        /// Virtual function to allow the Report Group to control how its cases are setup. This setup function for 
        /// a thread function that shares the adapter with the groups.
        /// </summary>
        public virtual void SetupLoadCases()
        {

            Trace.WriteLine("Set up load cases Group headers (virtual), thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());

            try
            {
                // The command is rebuilt only when the user's sort has changed since the last
                // build; otherwise the existing select text is reused.
                if (CreateCaseListInstance())
                {
                    adapter.SelectCommand = (SqlCommand)phdAdo.Command;
                    Trace.WriteLine("Build Report Grp SQL, thread Id "+ Thread.CurrentThread.ManagedThreadId.ToString());
                    if (!readAllCases)
                    {
                        // In normal mode the select is restricted to one report group, passed
                        // through the @inRptGroupId parameter.
                        queryBuilder.buildRptGrpSqlStatement(adapter.SelectCommand, "rg.ReportGroupId = @inRptGroupId");
                    }
                    else
                    {
                        // In readAllCases mode the select covers cases outside the listed report
                        // groups.
                        queryBuilder.buildRptGrpSqlStatement(adapter.SelectCommand, "rg.ReportGroupId not in (@inRptGroupIds)");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Building Reeport Group Case select statment failed.", ex);
            }
            finally
            {
                // This runs after success and after failure, so the command text is always
                // refreshed from the builder's current select statement.
                adapter.SelectCommand.CommandType = CommandType.Text;
                adapter.SelectCommand.CommandText = queryBuilder.getSelectStatement(false);
            }
        }
        /// <summary>
        /// Virtual function to allow the Report Group to control how its cases are setup. This is the most generic function 
        /// as a  public function that builds its own select commands without reference to the what the group header
        /// adapter is doing. 
        /// </summary>
        public virtual void SetupLoadCases(SqlDataAdapter adapt)
        {
            //Simple setup command to run the blind set of headers so that they do not conflit with assocaited cases.
            try
            {
                //avoids multiple connection to test whether the selectStatment is built already.
                if (CreateCaseListInstance() || adapt.SelectCommand == null)
                {
                    // A new command is created here, so this adapter does not share the header
                    // adapter's command and both can be set up independently.
                    adapt.SelectCommand = new SqlCommand();
                    adapt.SelectCommand.Connection = (SqlConnection)phdAdo.getConnection();

                    if (!readAllCases)
                    {
                        queryBuilder.buildRptGrpSqlStatement(adapt.SelectCommand, "rg.ReportGroupId = @inRptGroupId");
                    }
                    else
                    {
                        queryBuilder.buildRptGrpSqlStatement(adapt.SelectCommand, "rg.ReportGroupId not in (@inRptGroupIds)");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Setup for loading the cases failed.", ex);
            }
            finally
            {
                // As in the other overload, the command text is always taken from the builder,
                // whether or not a rebuild happened.
                adapt.SelectCommand.CommandType = CommandType.Text;
                adapt.SelectCommand.CommandText = queryBuilder.getSelectStatement(false);
            }

        }
        /// <summary>
        /// This protected function can be used to create a new instance of the CaseListCl for this class using
        /// its selescting and filtering
        /// </summary>
        protected bool CreateCaseListInstance()
        {
            bool built = false;
            // SortId starts at zero, so the first call rebuilds for any nonzero user sort. For
            // example, SortId 0 and user sort 5 rebuilds and returns true, and a second call with
            // sort 5 returns false.
            if (currentUser.SortId != SortId)
            {
                SortId = currentUser.SortId;
                built = true;
            }

            if (built) //build the blind Dt rows
            {
                //Clear out out the data rows so that they do not attempt to use rows from prior caseList runs
                CasesDt.Rows.Clear();

                //Remove the case columns after the first four.
                for (int jdx = CasesDt.Columns.Count - 1; jdx > 3; jdx--)
                {
                    // Columns 0 to 3 are the fixed columns that BuildDataSet and the callers index
                    // directly. The loop runs from the end so that removing a column does not
                    // shift the indices still to be visited.
                    var dc = CasesDt.Columns[jdx];
                    CasesDt.Columns.Remove(dc);
                }


                //change the sort Ids to match the new user sort
                SortId = currentUser.SortId;
                if (useCurrentFilter)
                    FilterId = currentUser.FilterId;
                else
                    FilterId = currentUser.FilterId;

                // The case list is a shared singleton, so changing its sort and filter here also
                // affects every other user of CaseListCl.Instance.
                caseList.ChangeSortAndFilter(SortId, FilterId, false);

                // The builder must receive the new sort and filter before CaseSpecificSql rebuilds
                // the select from them.
                queryBuilder.setSortFilter(caseList.SortOrder, caseList.Filter);

                //clear out the select statment
                queryBuilder.selectStr = new StringBuilder();

                // A derived override appends its select text to the selectStr that has just been
                // emptied.
                CaseSpecificSql(queryBuilder);

                //Add columns from a set of sorts
                caseList.caseListTable.AddColumnsToTable(CasesDt);            

            }
            // True means that the columns and the select statement were rebuilt in this call.
            return built;
        } //End CreateCaseListInstance

        //Load Streams checks if that the correct stream type has been loaded
        private void LoadStreams()
        {
            CorpStreamClass streamClass = CorpStreamClass.CorpStreamClassInstance;
            // Whichever branch runs, streamList is finally replaced by the list that getAll
            // returns.
            if (streamList == null)//First time instance of the stream list
            {
                streamList = new phdBaseListCl<CorpStreamStruc>();
            }
            else //Trying to reload wit no need.
            {
                streamList.Clear();
            }
            //then load the stream list that we will need for displaying.
            streamList = streamClass.getAll();
        }      
    }
}
