using System;
using System.Linq;
using System.Security.Cryptography;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;

using System.Data;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public class ReportGroupClass : phdSqlBaseTable<ReportGroupStruc>
    {
        private object lockObj;
        /// <summary>
        /// Shared default instance using the base DAL; ReportGroupClassNewInstance gives separate
        /// instances on their own DAL label.
        /// </summary>
        private static readonly ReportGroupClass instance = new ReportGroupClass();
        public static ReportGroupClass ReportGroupClassInstance
        {
            get { return instance; }
        }
        public static ReportGroupClass ReportGroupClassNewInstance(string dalLabel)
        {
            return new ReportGroupClass(dalLabel);
        }

        public SequenceGenerator seqGenerator;

        internal ReportGroupClass() : base() 
        {
            setupSqlStatements();
            lockObj = new object();
        }

        internal ReportGroupClass(string dalLabel) :
            base(dalLabel) 
        {
            setupSqlStatements();
            lockObj = new object();
        }


        public override phdBaseListCl<ReportGroupStruc> getAll()
        {
            bool opened = false;

            PrepRead("");
            // Clears the cached list before reloading, so anything not yet saved is lost.
            this.Clear();

            try
            {
                opened = OpenConn();
                ReadRows();
            }
            catch (PhdDbException phdDbExcp)
            {
                throw new Exception("Unable to read the Report Group table.", phdDbExcp);
            }
            finally
            {
                CloseConn(opened);
            }
            // Returns the same workList object the instance holds, so changes the caller makes
            // affect the cache directly.
            return workList;
        }

        /// <summary>
        /// Fills a new list and leaves workList untouched.
        /// </summary>
        internal phdBaseListCl<ReportGroupStruc> getLocalList()
        {
            phdBaseListCl<ReportGroupStruc> readList = new phdBaseListCl<ReportGroupStruc>();
            bool opened = false;

            PrepRead("");

            try
            {
                opened = OpenConn();
                ReadRows(ref readList);
            }
            catch (PhdDbException phdDbExcp)
            {
                throw new Exception("Unable to read the Report Group table.", phdDbExcp);
            }
            finally
            {
                CloseConn(opened);
            }
            return readList;
        }

        /// <summary>
        /// getByLabel reads the ReportGroup table and constructs a list of rows, then returns
        /// the row that corresponds to the Label. If the Label is not a match, an empty stucture
        /// is returned.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns>ReportGroupStruct</returns>
        public ReportGroupStruc getByLabel(ReportGroupStruc struc)
        {
            return getByLabel(struc.Label);
        }

        public ReportGroupStruc getByLabel(string inLabel)
        {
            ReportGroupStruc struc = new ReportGroupStruc();
            bool opened = false;

            struc.Label = inLabel;
            // BinarySearch depends on workList being sorted by label; getAll loads rows ordered by
            // Label, and the sort below keeps that order after rows are added.
            int workIndex = workList.BinarySearch(struc);

            if (workIndex >= 0)
                struc = workList[workIndex];
            else
            {
                PrepRead(inLabel);

                try
                {
                    opened = OpenConn();
                    // Adds the matching row to workList without clearing it first, so the same
                    // label searched for again is found in the cache.
                    ReadRows();
                }
                catch (PhdDbException phdDbExcp)
                {
                    throw new Exception("Unable to read the ReportGroup table.", phdDbExcp);
                }
                finally
                {
                    CloseConn(opened);
                }

                workList.Sort();
                struc.Label = inLabel;
                workIndex = workList.BinarySearch(struc);
                if (workIndex >= 0)
                    struc = workList[workIndex];
                else
                    struc.Clear();

            }
            return struc;
        }

        /// <summary>
        /// setAll deletes, updates or inserts the rows of the ReportGroup table held in the work list.
        /// </summary>
        public override void setAll()
        {
            ReportGroupStruc struc = new ReportGroupStruc();
            bool opened = false;

            lock (lockObj)
            {
                try
                {
                    opened = OpenConn();

                    // Check the deleted list first, then delete all the items on the deleted list.
                    for (int adx = workList.DeletedList.Count - 1; adx >= 0; adx--)
                    {
                        deleteByPk(workList.DeletedList[adx]);
                    }
                    workList.DeletedList.Clear();

                    // Now process all of the columns in the list.
                    for (int ndx = workList.Count - 1; ndx >= 0; ndx--)
                    {
                        struc = workList[ndx];
                        switch (struc.Status)
                        {
                            case RecordStatus.Insert:
                                // On insert, the id the database generates is written back into
                                // the struct.
                                struc.ReportGroupId = UpsertTable(ref struc, PhdAdoClass);
                                // Structs are copied by value, so the changed copy has to be
                                // written back into the list.
                                workList[ndx] = struc;
                                break;
                            case RecordStatus.Change:
                                UpsertTable(ref struc, PhdAdoClass);
                                workList[ndx] = struc;
                                break;
                            case RecordStatus.Delete:
                                // A Delete row goes through the upsert procedure, which is given
                                // the row action, and is then taken out of the list.
                                UpsertTable(ref struc, PhdAdoClass);
                                workList.RemoveAt(ndx);
                                workList.DeletedList.Clear();
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (PhdDbException phdDbExcp)
                {
                    PhdAdoClass.TransactionError = true;
                    // The inner exception is dropped; only its message is kept.
                    throw new PhdDbException(phdDbExcp.Message);
                }
                finally
                {
                    CloseConn(opened);
                }
            }
        }

        /// <summary>
        /// setById updates, inserts or deletes the given row of the ReportGroup table.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns>ReportGroupStruct</returns>
        public ReportGroupStruc setById(ReportGroupStruc struc)
        {
            bool opened = false;

            lock (lockObj) 
            {
                try
                {
                    opened = OpenConn();

                    // Get the deleted items out first.
                    for (int adx = workList.DeletedList.Count - 1; adx >= 0; adx--)
                    {
                        deleteByPk(workList.DeletedList[adx]);
                    }

                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            struc.ReportGroupId = UpsertTable(ref struc, PhdAdoClass);
                            break;
                        case RecordStatus.Change:
                            UpsertTable(ref struc, PhdAdoClass);
                            break;
                        case RecordStatus.Delete:
                            // Here the delete goes straight to the table, not through the upsert
                            // procedure as setAll does.
                            deleteByPk(struc);
                            break;
                        default:
                            break;
                    }
                }
                catch (PhdDbException phdDbExcp)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(phdDbExcp.Message);
                }
                finally
                {
                    CloseConn(opened);
                }
                return struc;
            }
        }

        /// <summary>
        /// deleteByPk.  Deletes the single row by Id value, not by the Label.
        /// The label should never change in the first place, so there should not be
        /// an issue where someone is attempting to change a label.
        /// </summary>
        /// <param name="struc"></param>
        private void deleteByPk(ReportGroupStruc struc)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<Int32>("inReportGroupId", struc.ReportGroupId);

            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from phdRpt.ReportGroup where (ReportGroupId = @inReportGroupId);";

            try
            {
                PhdAdoClass.ExecuteNonQuery();
            }
            catch (PhdDbException phdDbExcp)
            {
                throw new PhdDbException(phdDbExcp.Message);
            }
        }

        /// <summary>
        /// SetupUpdate prepares the stored procedure parameter list.
        /// </summary>
        /// <param name="struc"></param>
        private void SetupUpdate(ReportGroupStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("inReportGroupId", struc.ReportGroupId);
            phdAdo.AddInputParameter<Int32>("inProjectId", struc.ProjectId);
            phdAdo.AddInputParameter<String>("inLabel", struc.Label);
            // The procedure chooses insert, update or delete from the numeric value of the record
            // status.
            phdAdo.AddInputParameter<Int32>("inRowAction", (Int32)struc.Status);
            phdAdo.AddOutputParameter<Int32>("outAutoId");
        }

        /// <summary>
        /// UpdateTable updates the table in the database.  It executes the stored procedure that
        /// corresponds to the action required, then returns the value that is stored in
        /// the ReportGroup for the Id key.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns>inReportGroupId</returns>
        private int UpsertTable(ref ReportGroupStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);
            // The 4 passed here is taken as the position of outAutoId, the fifth parameter,
            // counted from zero at inReportGroupId.
            int retVal = phdAdo.ExecuteNonQueryOut("phdRpt.Upsert_ReportGroupGrp",
                CommandType.StoredProcedure, 4);
            
            // Marks the row as saved so that a later setAll skips it.
            struc.Status = RecordStatus.Clean;

            return retVal;

        }

        /// <summary>
        /// PrepRead sets up the parameters for the getByReportId command.
        /// If the call is for a single row, then the inLabel must be populated
        /// for the database query call.
        /// </summary>
        private void PrepRead(string inLabel = "")
        {
            PhdAdoClass.clearParameters();

            PhdAdoClass.CmdType = CommandType.Text;
            // An empty label reads all rows ordered by Label, which the binary search in
            // getByLabel needs.
            if (inLabel != String.Empty)
            {
                PhdAdoClass.CmdText = @"select rg.ReportGroupId, rg.ProjectId, rg.Label 
            from phdRpt.ReportGroup rg
            where rg.Label = @inLabel;";
                PhdAdoClass.AddInputParameter<String>("inLabel", inLabel);
            }
            else
                PhdAdoClass.CmdText = @"select rg.ReportGroupId, rg.ProjectId, rg.Label 
            from phdRpt.ReportGroup rg
            order by rg.Label;";
        }

        /// <summary>
        /// ReadRows is the row reading processor that prepares the list for the caller.
        /// There may be the possibility to place this in the abstract class by providing
        /// the ExectuteReader call to the child, along with the Clear call and the Add call.
        /// </summary>
        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();
            PrimeOrdinals();

            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                workList.Add(workStruct);
            }
        }

        /// <summary>
        /// ReadRows is the row reading processor that is an overload to the workList to the readList
        /// provided in the signature.  This version of the method allows a caller to get a list without
        /// clearing out the existing worklist.
        /// </summary>
        /// <param name="readList"></param>
        private void ReadRows(ref phdBaseListCl<ReportGroupStruc> readList)
        {
            if (readList == null)
                readList = new phdBaseListCl<ReportGroupStruc>();
            if (readList.Count > 0)
                readList.Clear();

            PhdAdoClass.ExecuteReader();
            PrimeOrdinals();

            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                readList.Add(workStruct);
            }
        }

        /// <summary>
        /// fillDataStruct fills a single entry in the list with the ReportGroup data from the
        /// current row being processed.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new ReportGroupStruc();

            // Column order follows the select list: id, then project, then label.
            workStruct.ReportGroupId = PhdAdoClass.GetInt32(0);
            workStruct.ProjectId = PhdAdoClass.GetInt32(1);
            // Labels are trimmed so that searches on them match.
            workStruct.Label = PhdAdoClass.GetString(2).Trim();
        }

        /// <summary>
        /// PrimeOrdinals prepares a set of offsets into the data list so that all of 
        /// the calls post display are simpler and cannot be confused.
        /// Right now they are offsets, however they could also be the columnID for
        /// each value, if needbe.
        /// </summary>
        private void PrimeOrdinals()
        {
        }

        /// <summary>
        /// OpenConn opens the connection to the database.
        /// </summary>
        /// <returns></returns>
        private bool OpenConn()
        {
            bool opened = false;

            // Opens the connection only when it is not already open, and reports whether it did
            // so.
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                opened = true;
            }

            return opened;
        }

        /// <summary>
        /// CloseConn closes the connection to the database.  This is the paired call to OpenConn.
        /// </summary>
        /// <param name="opened"></param>
        private void CloseConn(bool opened)
        {
            // Closes only a connection that this call pair opened, so a connection opened by the
            // caller stays open.
            if ((opened) && (PhdAdoClass.State == ConnectionState.Open))
                PhdAdoClass.closeConnection();
        }

        /// <summary>
        /// Setups the sql statements. This must come after the class constructor creates the table schema.
        /// </summary>
        private void setupSqlStatements()
        {
            // Assign the tableId and name.
            this.TableId = TableIdCl.TableId("phdRpt.ReportGroup");
            this.TableName = "phdRpt.ReportGroup";

            buildTableSchema();
            // Set up once per instance together with the table schema.
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        protected void buildTableSchema()
        {
            base.createDataTable("ReportGroup");
            base.buildTableSchema("ReportGroupId", "int", true);

            base.buildTableSchema("Label", "string");
            base.buildTableSchema("RowAction", "int");
        }
    }
}
