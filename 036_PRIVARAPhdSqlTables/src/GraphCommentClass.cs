/*
 * Loads and saves graph comment records in phdGrp.Comment through the table's PhdAdoClass. Reads
 * go through PrepRead, which sets up the PhdGrp.LoadComments stored procedure and can filter it by
 * case. ReadRows then maps each row with fillWorkStruct into workList. Writes through setAll or
 * setById run under lockObj: deletions go out first as one batch statement, then inserts and
 * changes go through the phdGrp.Upsert_GraphComment procedure. OpenConn and CloseConn are paired
 * so that a connection that was already open stays open, while the list event handlers raise
 * events, mark the list dirty and stage deleted rows.
 */
#region Using directives
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.Common;

#endregion

namespace PRIVARA.PhdSql.Tables
{
    public class GraphCommentClass : phdSqlBaseTable<GraphCommentStruc>
    {
        /// <summary>
        /// Shared instance built with the parameterless constructor and returned by
        /// GraphCommentClassInstance. Separate instances for other DAL labels come from
        /// GraphCommentClassNewInstance.
        /// </summary>
        private static readonly GraphCommentClass instance = new GraphCommentClass(); // default or singleton instance

        /// <summary>
        /// Held by setAll and setById so that two writers on this instance cannot interleave
        /// parameter setup and execution on the shared PhdAdoClass. The getAll overloads do not
        /// take it.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// Created in setupSqlStatements with (-1, -1) each time a constructor runs.
        /// </summary>
        public SequenceGenerator seqGenerator;

        // this a seq num that tdplot ignores... FOR THE AUTO CREATED PROD COMMENTS ONLY
        private const int offset = 57;


        public static GraphCommentClass GraphCommentClassInstance
        {
            get { return instance; }
        }


        /// <summary>
        /// this is for creating a temp list somewhere in the event system
        /// </summary>
        /// <param name="dalLabel"></param>
        public static GraphCommentClass GraphCommentClassNewInstance(String dalLabel)
        {
            return new GraphCommentClass(dalLabel);
        }


        /// <summary>
        /// Builds the table id, name, schema and sequence generator before the lock object exists,
        /// so nothing in setupSqlStatements may lock.
        /// </summary>
        internal GraphCommentClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }


        /// <summary>
        /// Same setup as the default constructor, but the DAL label is handed to the base table
        /// first.
        /// </summary>
        internal GraphCommentClass(String dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }



        /// <summary>
        /// PrepRead sets the command before Clear empties the list. The conn flag makes sure only a
        /// connection opened here is closed again. A PhdDbException is wrapped in a general
        /// Exception. The result is the table's own workList field, so callers share it with later
        /// reads.
        /// </summary>
        public override phdBaseListCl<GraphCommentStruc> getAll()
        {
            bool conn = false;

            PrepRead();
            Clear();
            try
            {
                conn = OpenConn();
                ReadRows();
            }
            catch (PhdDbException ex)
            {
                throw new Exception("Unable to read the Graph Comment table.", ex);
            }
            finally
            {
                CloseConn(conn);
            }

            return workList;
        }


        /// <summary>
        /// Runs the same load as the parameterless getAll, on this table's PhdAdoClass.
        /// </summary>
        public virtual phdBaseListCl<GraphCommentStruc> getAll(int graphId, IPhdAdo ado)
        {
            bool conn = false;

            PrepRead();
            Clear();
            try
            {
                conn = OpenConn();
                ReadRows();
            }
            catch (PhdDbException ex)
            {
                throw new Exception("Unable to read the Graph Comment table.", ex);
            }
            finally
            {
                CloseConn(conn);
            }

            return workList;
        }


        /// <summary>
        /// Loads comments for one case through PrepRead(caseId). Because PrepRead only adds
        /// inCaseId when caseId is above zero, getAll(0) or a negative id sends the procedure with
        /// no parameter, just like getAll().
        /// </summary>
        public virtual phdBaseListCl<GraphCommentStruc> getAll(int caseId)
        {
            bool conn = false;

            PrepRead(caseId);
            Clear();
            try
            {
                conn = OpenConn();
                ReadRows();
            }
            catch (PhdDbException ex)
            {
                throw new Exception("Unable to read the Graph Comment table.", ex);
            }
            finally
            {
                CloseConn(conn);
            }

            return workList;
        }



        /// <summary>
        /// Updates all records based upon the action state.
        /// For deleted records, only the Id is used.
        /// </summary>
        public override void setAll()
        {
            // The struc copy is reassigned for each list entry and written back after each upsert.
            GraphCommentStruc struc = new GraphCommentStruc();

            bool conn = false;

            lock (lockObj)
            {
                try
                {
                    // The flag is true only if this call opened the connection, and the finally
                    // block uses it so a caller's open connection survives.
                    conn = OpenConn();

                    // Runs before the loop and removes every Delete-status row from workList, so
                    // the loop only sees Insert, Change or Clean rows and its indexes stay valid.
                    DeleteByPk();

                    for (int i = 0; i < workList.Count; i++)
                    {
                        struc = workList[i];

                        // Clean rows, and any other status, fall to default and send nothing to
                        // the database.
                        switch (struc.Status)
                        {
                            case RecordStatus.Insert:
                                // The id returned by the procedure's output replaces the record's
                                // id, so an inserted record takes its database key.
                                struc.GraphCommentId = this.UpsertTable(ref struc, this.PhdAdoClass);
                                // UpsertTable set Status to Clean only on the local copy, so the
                                // copy is stored back to keep the list in step.
                                workList[i] = struc;
                                break;
                            case RecordStatus.Change:
                                this.UpsertTable(ref struc, this.PhdAdoClass);
                                workList[i] = struc;
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (PhdDbException ex)
                {
                    // Flags the error on the shared ado before rethrowing. Only the original
                    // message is carried into the new exception.
                    this.PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(ex.Message);
                }
                finally 
                {
                    CloseConn(conn);

                }
            }
        }


        /// <summary>
        /// Collects ids from two sources: records staged in DeletedList by ListChangeEventHandler,
        /// and rows still in workList with Delete status, which are also removed from the list. For
        /// example, DeletedList ids 4 and 7 plus a Delete-status row with id 9 give "4, 7, 9",
        /// which is sent as one statement.
        /// </summary>
        private void DeleteByPk()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < this.workList.DeletedList.Count; i++)
            {
                if (sb.Length > 0) { sb.Append(", "); }
                sb.Append(this.workList.DeletedList[i].GraphCommentId.ToString());
            }

            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = this.workList.Count - 1; i >= 0; i--)
            {
                if (this.workList[i].Status == RecordStatus.Delete)
                {
                    if (sb.Length > 0) { sb.Append(", "); }
                    sb.Append(workList[i].GraphCommentId.ToString());
                    this.workList.RemoveAt(i);
                }
            }

            // When no ids were collected, no statement is sent.
            if (sb.Length > 0)
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.CmdType = CommandType.Text;
                this.PhdAdoClass.AddInputParameter("idStr", sb.ToString());
                // Deletes all collected ids in one statement by splitting the string on commas
                // with dbo.DelimitedSplit and joining the pieces to GraphCommentId.
                this.PhdAdoClass.CmdText = @" delete from phdGrp.Comment
          from phdGrp.Comment t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.GraphCommentId; ";
                this.PhdAdoClass.ExecuteNonQuery();
            }

        }


        /// <summary>
        /// Writes one record by its status and returns the updated copy. After an insert the copy
        /// carries the new id, and after an upsert it has Clean status. Delete and other statuses
        /// leave the copy as passed in. The connection and error handling match setAll.
        /// </summary>
        public GraphCommentStruc setById(GraphCommentStruc struc)
        {
            bool conn = false;

            lock (lockObj)
            {
                try
                {
                    conn = OpenConn();

                    switch (struc.Status)
                    {
                        case RecordStatus.Insert:
                            struc.GraphCommentId = this.UpsertTable(ref struc, this.PhdAdoClass);
                            break;
                        case RecordStatus.Change:
                            this.UpsertTable(ref struc, this.PhdAdoClass);
                            break;
                        case RecordStatus.Delete:
                            deleteByPk(struc);
                            break;
                    }
                }
                catch (PhdDbException ex)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(ex.Message);
                }
                finally
                {
                    CloseConn(conn);
                }
            }

            return struc;
        }

        /// <summary>
        /// Deletes a single row by its id with a parameterised statement. Any PhdDbException is
        /// rethrown with its message only.
        /// </summary>
        private void deleteByPk(GraphCommentStruc struc)
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter("inGraphCommentId", struc.GraphCommentId);

            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = "delete from phdGrp.Comment where (GraphCommentId = @inGraphCommentId);";

            try
            {
                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (PhdDbException ex)
            {
                throw new PhdDbException(ex.Message);
            }
        }


        /// <summary>
        /// Binds 23 input parameters in the same field order that fillWorkStruct reads columns 0 to
        /// 22. ProductType and SomeInterest are cast to int, mirroring the enum casts on read. The
        /// outAutoId output receives the id produced by the procedure.
        /// </summary>
        private void SetupUpdate(GraphCommentStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();

            phdAdo.AddInputParameter("inGraphCommentId", struc.GraphCommentId);
            phdAdo.AddInputParameter("inCaseId", struc.CaseId);
            phdAdo.AddInputParameter("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter("inCorpProductId", struc.CorpProductId);
            phdAdo.AddInputParameter("inIsTableComment", struc.IsTableComment);
            phdAdo.AddInputParameter("inIsProductLinked", struc.IsProductLinked);
            phdAdo.AddInputParameter("inProductType", (int)struc.ProductType);
            phdAdo.AddInputParameter("inZoneId", struc.ZoneId);
            phdAdo.AddInputParameter("inIsHorizontal", struc.IsHorizontal);
            phdAdo.AddInputParameter("inGridYPos", struc.GridYPos);
            phdAdo.AddInputParameter("inGridXPos", struc.GridXPos);
            phdAdo.AddInputParameter("inXAxisDate", struc.XAxisDate);
            phdAdo.AddInputParameter("inAlignCode", struc.AlignCode);
            phdAdo.AddInputParameter("inTableStyle", struc.TableStyle);
            phdAdo.AddInputParameter("inTableWidth", struc.TableWidth);
            phdAdo.AddInputParameter("inTableHeight", struc.TableHeigth);
            phdAdo.AddInputParameter("inPointerSym", struc.PointerSym);
            phdAdo.AddInputParameter("inComment", struc.Comment);
            phdAdo.AddInputParameter("inScenarioId", struc.ScenarioId);
            phdAdo.AddInputParameter("inQualifierId", struc.QualifierId);
            phdAdo.AddInputParameter("inCorpStreamId", struc.CorpStreamId);
            phdAdo.AddInputParameter("inSomeInterest", (int)struc.SomeInterest);
            phdAdo.AddInputParameter("inOpacity", struc.Opacity);
            
            phdAdo.AddOutputParameter<int>("outAutoId");
        }



        /// <summary>
        /// Returns the id from ExecuteNonQueryOut and marks the ref copy Clean. Callers must store
        /// the copy back for the new status and id to persist.
        /// </summary>
        private int UpsertTable(ref GraphCommentStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate(struc, phdAdo);

            int lastId = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_GraphComment", CommandType.StoredProcedure, 23);

            struc.Status = RecordStatus.Clean;
            return lastId;
        }









        /// <summary>
        /// Clears old parameters so that earlier writes leave nothing behind. With the default
        /// caseId of 0, no filter parameter is added.
        /// </summary>
        private void PrepRead(int caseId=0)
        {
            this.PhdAdoClass.clearParameters();
            if (caseId > 0)
            {
                this.PhdAdoClass.AddInputParameter("inCaseId", caseId);
            }
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "PhdGrp.LoadComments";
        }




        /// <summary>
        /// PRIVATE METHOD to read all of the rows of the query.
        /// </summary>
        private void ReadRows()
        {
            this.PhdAdoClass.ExecuteReader();
            while (this.PhdAdoClass.Read())
            {
                fillWorkStruct();
                this.workList.AddFromRead(this.workStruct);
            }
        }




        /// <summary>
        /// Builds a fresh struct for each row. Column ordinals must match the select order of
        /// PhdGrp.LoadComments, and the comment text is trimmed of surrounding whitespace.
        /// </summary>
        protected override void fillWorkStruct()
        {
            this.workStruct = new GraphCommentStruc();

            this.workStruct.GraphCommentId = this.PhdAdoClass.GetInt32(0);
            this.workStruct.CaseId = this.PhdAdoClass.GetInt32(1);
            this.workStruct.GraphId = this.PhdAdoClass.GetInt32(2);
            this.workStruct.CorpProductId = this.PhdAdoClass.GetInt32(3);
            this.workStruct.IsTableComment = this.PhdAdoClass.GetBoolean(4);
            this.workStruct.IsProductLinked = this.PhdAdoClass.GetBoolean(5);
            this.workStruct.ProductType = (GraphProdTypeEnum)this.PhdAdoClass.GetInt32(6);
            this.workStruct.ZoneId = this.PhdAdoClass.GetInt32(7);
            this.workStruct.IsHorizontal = this.PhdAdoClass.GetBoolean(8);
            this.workStruct.GridYPos = this.PhdAdoClass.GetDouble(9);
            this.workStruct.GridXPos = this.PhdAdoClass.GetDouble(10);
            this.workStruct.XAxisDate = this.PhdAdoClass.GetDateTime(11);
            this.workStruct.AlignCode = this.PhdAdoClass.GetInt32(12);
            this.workStruct.TableStyle = this.PhdAdoClass.GetInt32(13);
            this.workStruct.TableWidth = this.PhdAdoClass.GetDouble(14);
            this.workStruct.TableHeigth = this.PhdAdoClass.GetDouble(15);
            this.workStruct.PointerSym = this.PhdAdoClass.GetBoolean(16);
            this.workStruct.Comment = this.PhdAdoClass.GetString(17).Trim();
            this.workStruct.ScenarioId = this.PhdAdoClass.GetInt32(18);
            this.workStruct.QualifierId = this.PhdAdoClass.GetInt32(19);
            this.workStruct.CorpStreamId = this.PhdAdoClass.GetInt32(20);
            this.workStruct.SomeInterest = (Stream_InterestEnum)this.PhdAdoClass.GetInt32(21);
            this.workStruct.Opacity = this.PhdAdoClass.GetDouble(22);
        }




        /// <summary>
        /// Opens the connection only when it is not already open and reports whether it did, so
        /// CloseConn closes only what this call opened.
        /// </summary>
        private bool OpenConn()
        {
            bool conn = false;
            if (this.PhdAdoClass.State != ConnectionState.Open)
            {
                this.PhdAdoClass.openConnection();
                conn = true;
            }

            return conn;
        }

        /// <summary>
        /// Closes the connection of the Read resets. Will not close the connection if it was already open before this function was called.
        /// </summary>
        /// <param name="opened"></param>
        private void CloseConn(bool opened)
        {
            // Also checks the current state, so a connection that is already closed is not closed
            // a second time.
            if (opened && this.PhdAdoClass.State == ConnectionState.Open)
            {
                this.PhdAdoClass.closeConnection();
            }
        }


        // ******* TABLE ACCESS ********* //

        private void setupSqlStatements()
        {
            // TableIdCl maps the name to a table id. The schema is then built before any read or
            // write uses the table.
            this.TableId = TableIdCl.TableId("GraphComment");
            this.TableName = "GraphComment";

            buildTableSchema();

            seqGenerator = new SequenceGenerator(-1, -1);
        }





        /// <summary>
        /// Raises the added event with the "GraphCommentList" label and marks the list dirty so a
        /// later save knows there is work.
        /// </summary>
        protected override void ListAddEventHandler(object sender, GraphCommentStruc data)
        {
            PhdDbEventArgs<GraphCommentStruc> evArgs = new PhdDbEventArgs<GraphCommentStruc>(data, "GraphCommentList");
            this.evMgr.Fire(GraphCommentEvEnum.GraphCommentListAdded, this, evArgs);

            this.workList.ListDirty = true;
        }


        /// <summary>
        /// Raises the changed event, and a record whose status has become Delete is staged in the
        /// deleted list so that DeleteByPk includes its id on the next setAll.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, GraphCommentStruc data)
        {
            PhdDbEventArgs<GraphCommentStruc> evArgs = new PhdDbEventArgs<GraphCommentStruc>(data, "GraphCommentList");
            this.evMgr.Fire(GraphCommentEvEnum.GraphCommentListChanged, this, evArgs);

            if (data.Status == RecordStatus.Delete)
            {
                this.WorkList.saveToDeleted(data);
            }
            this.workList.ListDirty = true;
        }


        /// <summary>
        /// Raises the deleted event and marks the list dirty, without staging the record itself.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, GraphCommentStruc data)
        {
            PhdDbEventArgs<GraphCommentStruc> evArgs = new PhdDbEventArgs<GraphCommentStruc>(data, "GraphCommentList");
            this.evMgr.Fire(GraphCommentEvEnum.GraphCommentListDeleted, this, evArgs);

            this.workList.ListDirty = true;
        }




        /// <summary>
        /// Creates the in-memory GraphComment DataTable and adds each column by name and type name.
        /// Only GraphCommentId passes true as the third argument.
        /// </summary>
        protected void buildTableSchema()
        {
            this.createDataTable("GraphComment");

            base.buildTableSchema("GraphCommentId", "int", true);
            base.buildTableSchema("CaseId", "int");
            base.buildTableSchema("GraphId", "int");
            base.buildTableSchema("CorpProductId", "int");
            base.buildTableSchema("IsTableComment", "bool");
            base.buildTableSchema("IsProductLinked", "bool");
            base.buildTableSchema("ProductType", "int");
            base.buildTableSchema("ZoneId", "int");
            base.buildTableSchema("IsHorizontal", "bit");
            base.buildTableSchema("GridYPos", "double");
            base.buildTableSchema("GridXPos", "double");
            base.buildTableSchema("XAxisDate", "DateTime");
            base.buildTableSchema("AlignCode", "int");
            base.buildTableSchema("TableStyle", "int");
            base.buildTableSchema("TableWidth", "double");
            base.buildTableSchema("TableHeight", "double");
            base.buildTableSchema("PointerSym", "bool");
            base.buildTableSchema("Comment", "string");
            base.buildTableSchema("ScenarioId", "int");
            base.buildTableSchema("QualifierId", "int");
            base.buildTableSchema("RowAction", "int");
        }




        /// <summary>
        /// Exposes the constant offset of 57 described above.
        /// </summary>
        public int CommentOffset { get { return offset; } } 



        /// <summary>
        /// Reads from a reader the caller has already executed on its own ado. It opens no
        /// connection, does not clear workList and appends each row through AddFromRead.
        /// </summary>
        internal void ReadComments(IPhdAdo ado)
        {
            GraphCommentStruc struc = new GraphCommentStruc();
            while (ado.Read())
            {
                struc = this.fillWorkStruct(ado);
                this.workList.AddFromRead(struc);
            }
        }


        /// <summary>
        /// The parameter shadows the PhdAdoClass property, so values come from the caller's ado.
        /// Unlike the override above, it fills and returns the existing workStruct field instead of
        /// creating a new one.
        /// </summary>
        internal GraphCommentStruc fillWorkStruct(IPhdAdo PhdAdoClass)
        {
            this.workStruct.GraphCommentId = PhdAdoClass.GetInt32(0);
            this.workStruct.CaseId = PhdAdoClass.GetInt32(1);
            this.workStruct.GraphId = PhdAdoClass.GetInt32(2);
            this.workStruct.CorpProductId = PhdAdoClass.GetInt32(3);
            this.workStruct.IsTableComment = PhdAdoClass.GetBoolean(4);
            this.workStruct.IsProductLinked = PhdAdoClass.GetBoolean(5);
            this.workStruct.ProductType = (GraphProdTypeEnum)PhdAdoClass.GetInt32(6);
            this.workStruct.ZoneId = PhdAdoClass.GetInt32(7);
            this.workStruct.IsHorizontal = PhdAdoClass.GetBoolean(8);
            this.workStruct.GridYPos = PhdAdoClass.GetDouble(9);
            this.workStruct.GridXPos = PhdAdoClass.GetDouble(10);
            this.workStruct.XAxisDate = PhdAdoClass.GetDateTime(11);
            this.workStruct.AlignCode = PhdAdoClass.GetInt32(12);
            this.workStruct.TableStyle = PhdAdoClass.GetInt32(13);
            this.workStruct.TableWidth = PhdAdoClass.GetDouble(14);
            this.workStruct.TableHeigth = PhdAdoClass.GetDouble(15);
            this.workStruct.PointerSym = PhdAdoClass.GetBoolean(16);
            this.workStruct.Comment = PhdAdoClass.GetString(17).Trim();
            this.workStruct.ScenarioId = PhdAdoClass.GetInt32(18);
            this.workStruct.QualifierId = PhdAdoClass.GetInt32(19);
            this.workStruct.CorpStreamId = PhdAdoClass.GetInt32(20);
            this.workStruct.SomeInterest = (Stream_InterestEnum)PhdAdoClass.GetInt32(21);
            this.workStruct.Opacity = PhdAdoClass.GetDouble(22);

            return this.workStruct;
        }

    }
}
