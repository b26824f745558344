/*
 * Reads and writes rows of corp.LinkDate for one DAL connection, keeping them in the base class's
 * workList. A read first sets SQL text on PhdAdoClass through PrepRead. doTheRead then clears the
 * list, opens a connection, and ReadRows builds one struct per row using column ordinals taken
 * from the open reader. Writes go through setAll or setById: deletions run first as a single
 * batched delete, then inserts and changes go through the corp.Upsert_LinkDate procedure, which
 * returns the row id. The base class's list events fire LinkDateEvEnum events and hand rows marked
 * Delete to the deleted list that the next setAll removes. Reads and writes on one instance take
 * lockObj.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp {
    public class CorpLinkDateClass : phdSqlBaseTable<CorpLinkDateStruc> {
        /// <summary>
        /// Shared instance built with the parameterless constructor, so it relies on the base
        /// class's default DAL; use CorpLinkDateClassNewInstance for an instance bound to a named
        /// DAL label.
        /// </summary>
        private static readonly CorpLinkDateClass instance = new CorpLinkDateClass();
        public static CorpLinkDateClass CorpLinkDateClassInstance { get { return instance; } }

        /// <summary>
        /// Each call returns a new object with its own lockObj and product cache, so separate
        /// instances don't block each other.
        /// </summary>
        public static CorpLinkDateClass CorpLinkDateClassNewInstance(String dalLabel)
        { return new CorpLinkDateClass(dalLabel); }

        /// <summary>
        /// Column order matches indexes 0 to 8 used by the reader overload of fillWorkStruct. The
        /// text ends with a space and no terminator so that PrepRead(int) can append its where
        /// clause.
        /// </summary>
        private string DefaultSelect = "select ld.LinkDateId, ld.CaseCaseId, ld.LinkDate, \r\n" +
               "               ld.LinkType, ld.Offset, ld.ProductId,\r\n" +
               "               ld.LinkSegment, ld.CumVal, ld.typeOf\r\n" +
        "        from corp.LinkDate ld ";

        /// <summary>
        /// Both constructors do the same setup: table name, DataTable schema and a new sequence
        /// generator, then the lock object.
        /// </summary>
        internal CorpLinkDateClass() {
            this.setupSqlStatements();
            lockObj = new Object();
        }

        internal CorpLinkDateClass(String dalLabel)
            : base(dalLabel) {
            this.setupSqlStatements();
            lockObj = new Object();
        }

        /// <summary>
        /// Product cache for this instance; null until the first ProductList call.
        /// </summary>
        private List<LdProducts> products;
        /// <summary>
        /// Per-instance lock taken by readRows, doTheRead, setAll, setById and deleteByPk;
        /// deleteByPk's nested lock when called from setById succeeds because Monitor locks are
        /// re-entrant on the same thread.
        /// </summary>
        private object lockObj;

        public SequenceGenerator seqGenerator;


        /// <summary>
        /// Reads in the return from the stored procedure which returns all rows 
        /// of the table corp.LinkDate
        /// </summary>
        /// <param name="reader"></param>
        internal void readRows(IDataReader reader, ref phdBaseListCl<CorpLinkDateStruc> ldList) {
            // The whole read plus MergeLists runs under the lock, so setAll or setById on this
            // instance can't interleave with it; rows go into the caller's ldList, not workList.
            lock (lockObj) {
                while (reader.Read()) {
                    fillWorkStruct(reader);
                    ldList.AddFromRead(workStruct);
                }
                MergeLists(ldList);
            }
        }


        /// <summary>
        /// Assigns the variables read from the data dictionary to the WorkStruct.
        /// </summary>
        /// <param name="reader"></param>
        protected void fillWorkStruct(IDataReader reader) {
            // This overload reads by fixed column index. Columns 9 and 10 must exist in the
            // caller's result set, which is wider than DefaultSelect.
            workStruct = new CorpLinkDateStruc();
            workStruct.LinkDateId = reader.GetInt32(0);
            workStruct.CaseCaseId = reader.GetInt32(1);
            workStruct.LinkDate = reader.GetDateTime(2);
            workStruct.LinkType = (Link_DatesEnum)reader.GetInt32(3);
            workStruct.Offset = reader.GetInt32(4);
            workStruct.ProductId = reader.GetInt32(5);
            workStruct.LinkSegment = reader.GetInt32(6);
            workStruct.CumVal = reader.GetDouble(7);
            workStruct.TypeOf = reader.GetByte(8);
            // Columns 9 and 10 fill only the two label fields, which the ordinal-based
            // fillWorkStruct overload leaves unset.
            workStruct.ProductLabel = reader.GetString(9).Trim();
            workStruct.TypeLabel = reader.GetString(10).Trim();
        }


        /// <summary>
        /// Will return a list of LinkDateSelections, used to load the options for
        /// LinkDate entries.
        /// </summary>
        /// <returns></returns>
        public List<LinkDateSelection> getStringOptions() {
            // Each call queries again; unlike ProductList, nothing is cached.
            List<LinkDateSelection> options = new List<LinkDateSelection>();

            // Parameters are cleared first because PhdAdoClass is reused by every query this
            // instance runs.
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = "select lls.LdStringsId, lls.Label, lls.Abbr,\r\n" +
               "                 lls.LdStringFormat, lls.Description\r\n" +
               "          from PhdDefaults.Labels.LdStrings lls\r\n" +
               "          order by lls.LdStringsId";

            try {
                this.PhdAdoClass.openConnection();
                this.PhdAdoClass.ExecuteReader();

                while (this.PhdAdoClass.Read()) {
                    LinkDateSelection sel = new LinkDateSelection();
                    sel.LabelId = this.PhdAdoClass.GetInt32(0);
                    sel.Label = this.PhdAdoClass.GetString(1).Trim();
                    sel.Abbr = this.PhdAdoClass.GetString(2).Trim();
                    sel.FormatOf = this.PhdAdoClass.GetString(3).Trim();
                    sel.Description = this.PhdAdoClass.GetString(4).Trim();
                    options.Add(sel);
                }
            } catch (Exception ex) {
                // The caught exception is kept as InnerException.
                throw new Exception("Unable to load Conversion options.", ex);
            } finally {
                // Closes only when the state isn't Closed, which covers failures both before and
                // after the connection opened.
                if (this.PhdAdoClass.State != ConnectionState.Closed)
                    this.PhdAdoClass.closeConnection();
            }

            return options;
        }


        /// <summary>
        /// Read all of the Products into the List, if it isn't already read
        /// in. This Products List is an in memory list accessible to the DLL. 
        /// </summary>
        /// <returns></returns>
        public List<LdProducts> ProductList() {
            // Only a non-empty list counts as loaded: if the procedure returns no rows, every
            // later call queries again.
            if (this.products == null)
                this.products = new List<LdProducts>();
            if (this.products.Count > 0)
                return this.products;

            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "corp.LinkDateProducts ";

            try {
                this.PhdAdoClass.openConnection();
                this.PhdAdoClass.ExecuteReader();

                while (this.PhdAdoClass.Read()) {
                    LdProducts prod = new LdProducts();
                    prod.ProductId = this.PhdAdoClass.GetInt32(0);
                    prod.Label = this.PhdAdoClass.GetString(1).Trim();
                    prod.TypeOf = (Product_TypesEnum)this.PhdAdoClass.GetInt32(2);
                    prod.TypeLabel = this.PhdAdoClass.GetString(3).Trim();
                    this.products.Add(prod);
                }
            } catch (Exception ex) {
                throw new Exception("Unable to load the list of Products.", ex);
            } finally {
                if (this.PhdAdoClass.State != System.Data.ConnectionState.Closed)
                    PhdAdoClass.closeConnection();
            }

            return this.products;
        }


        /// <summary>
        /// Indicator if any LinkDate values have been loaded.
        /// </summary>
        /// <returns></returns>
        public bool hasBeenLoaded() {
            // False when workList is null or empty; a single row is enough for true.
            bool f = true;
            if (workList == null || workList.Count < 1)
                f = false;

            return f;
        }

        /// <summary>
        /// Read all of the LinkDateStrucs.
        /// </summary>
        /// <returns></returns>
        public override phdBaseListCl<CorpLinkDateStruc> getAll() {
            // PrepRead sets the SQL text and clears parameters, then doTheRead runs it and
            // replaces workList's contents.
            PrepRead();
            this.doTheRead();
            return this.workList;
        }

        /// <summary>
        /// Read a single LinkDateStruc based on the primary key
        /// </summary>
        /// <param Name="struc"></param>
        /// <returns></returns>
        public override phdBaseListCl<CorpLinkDateStruc> getByPk(CorpLinkDateStruc struc) {
            // Only LinkDateId is taken from struc; the matching rows come back in workList.
            PrepRead(struc.LinkDateId);
            this.doTheRead();
            return this.workList;
        }

        /// <summary>
        /// For those tables with a single primary key, this will initialize the member variable 
        /// to use for the primary key.
        /// </summary>
        /// <param Name="inLinkDateId"></param>
        /// <returns></returns>
        public CorpLinkDateStruc primePkFields(int inLinkDateId) {
            // Clear sets LinkDateId to -1 among other defaults; the given id then overwrites it,
            // leaving every other field at its blank value.
            CorpLinkDateStruc struc = new CorpLinkDateStruc();
            struc.Clear();
            struc.LinkDateId = inLinkDateId;
            return struc;
        }

        /// <summary>
        /// Runs PhdSqlCode.BaseSelect with no parameters; no field of struc is read here.
        /// </summary>
        public virtual phdBaseListCl<CorpLinkDateStruc> getByFk(CorpLinkDateStruc struc) {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " ;";
            this.doTheRead();
            return this.workList;
        }


        /// <summary>
        /// Writes all of the changes currently in the workList to the database.
        /// </summary>
        public override void setAll() {
            CorpLinkDateStruc struc = new CorpLinkDateStruc();
            bool sharedCn = false;

            // Deletes run before inserts and changes, and DeleteByPk removes Delete-status rows
            // from workList, so the loop meets only Insert, Change or Clean rows; Clean rows fall
            // through the switch unchanged.
            lock (lockObj) {
                try {
                    // OpenConn's result goes back to CloseConn in finally, so the close matches
                    // how the connection was opened.
                    sharedCn = OpenConn(true);
                    this.DeleteByPk();

                    for (int i = 0; i < this.workList.Count; ++i) {
                        struc = this.workList[i];
                        switch (struc.Status) {
                            case RecordStatus.Insert:
                                // On insert the id returned by the procedure replaces LinkDateId
                                // (-1 after Clear); storing struc back in workList[i] keeps that
                                // id and the Clean status UpsertTable set.
                                struc.LinkDateId = UpsertTable(ref struc, this.PhdAdoClass);
                                this.workList[i] = struc;
                                break;
                            case RecordStatus.Change:
                                // For a change the returned id is ignored, since LinkDateId
                                // already names the row.
                                UpsertTable(ref struc, this.PhdAdoClass);
                                this.workList[i] = struc;
                                break;
                            case RecordStatus.Delete:
                                continue;
                        }
                    }
                } catch (Exception ex) {
                    // TransactionError is set before rethrowing; the new exception carries the
                    // message text.
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                } finally {
                    CloseConn(sharedCn, true);
                }
            }
        }

        private void DeleteByPk() {
            StringBuilder sb = new StringBuilder();
            // Ids come from two places: rows already moved to DeletedList by
            // ListChangeEventHandler, and rows still in workList with Delete status. Example:
            // DeletedList ids 5 and 7 plus a workList row 9 marked Delete give "5, 7, 9".
            for (int i = 0; i < this.workList.DeletedList.Count; i++) {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(workList.DeletedList[i].LinkDateId.ToString());
            }

            // Walks backward so that RemoveAt doesn't shift the indexes of rows not yet visited.
            for (int i = this.workList.Count - 1; i >= 0; i--) {
                if (this.workList[i].Status == RecordStatus.Delete) {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(workList[i].LinkDateId.ToString());
                    workList.RemoveAt(i);
                }
            }

            // No ids means no statement is sent. Otherwise all ids go as one string parameter,
            // which is passed to dbo.DelimitedSplit with ',' as the delimiter and joined on Item =
            // LinkDateId.
            if (sb.Length > 0) {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.CmdType = CommandType.Text;
                this.PhdAdoClass.AddInputParameter<String>("idStr", sb.ToString());
                this.PhdAdoClass.CmdText = "delete from Corp.LinkDate\r\n" +
                    "          from Corp.LinkDate t \r\n" +
                    "          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n            ds.Item = t.LinkDateId; ";
                this.PhdAdoClass.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes a single changed CorpLinkDateStruc to the Database.
        /// </summary>
        /// <Param Name="struc"></Param>
        /// <returns></returns>
        public CorpLinkDateStruc setById(CorpLinkDateStruc struc) {
            bool sharedCn = false;

            lock (lockObj) {
                try {
                    sharedCn = OpenConn(true);
                    // Unlike setAll, a Delete here removes only this row by id, and the returned
                    // struc keeps Delete status; an insert comes back with its new LinkDateId and
                    // Clean status.
                    switch (struc.Status) {
                        case RecordStatus.Insert:
                            struc.LinkDateId = UpsertTable(ref struc, this.PhdAdoClass);
                            break;
                        case RecordStatus.Change:
                            UpsertTable(ref struc, this.PhdAdoClass);
                            break;
                        case RecordStatus.Delete:
                            deleteByPk(struc);
                            break;
                    }
                } catch (Exception ex) {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message); 
                } finally {
                    CloseConn(sharedCn, true);
                }
            }
            // Returns the same object that was passed in, updated in place.
            return struc;
        }

        /// <summary>
        /// Deletes one row by LinkDateId with a parameterized statement; workList and DeletedList
        /// aren't touched.
        /// </summary>
        private void deleteByPk(CorpLinkDateStruc struc) {
            lock (lockObj) {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.AddInputParameter<int>("inLinkDateId", struc.LinkDateId);
                this.PhdAdoClass.CmdType = CommandType.Text;
                this.PhdAdoClass.CmdText = "delete from Corp.LinkDate where (LinkDateId = @inLinkDateId);";

                try {
                    this.PhdAdoClass.ExecuteNonQuery();
                } catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Assigns the parameters necessary for executing the SQL update statement.
        /// </summary>
        /// <param Name="struc"></param>
        private void SetupUpdate(CorpLinkDateStruc struc, IPhdAdo phdAdo) {
            // Ten input parameters, then the output parameter. The output must stay last because
            // UpsertTable finds it at Parameters.Count - 1.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inCorpLinkDateId", struc.LinkDateId);
            phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
            phdAdo.AddInputParameter<DateTime>("inLinkDate", struc.LinkDate);
            // Always "00:00"; no field of struc feeds this parameter.
            phdAdo.AddInputParameter<string>("inLinkTime", "00:00");
            phdAdo.AddInputParameter<int>("inLinkType", (int)struc.LinkType);
            phdAdo.AddInputParameter<int>("inOffset", struc.Offset);
            phdAdo.AddInputParameter<int>("inCorpProductId", struc.ProductId);
            phdAdo.AddInputParameter<int>("inLinkSegment", struc.LinkSegment);
            phdAdo.AddInputParameter<double>("inCumVal", struc.CumVal);
            phdAdo.AddInputParameter<int>("inTypeOf", struc.TypeOf);

            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        /// <summary>
        /// Executes the SqlServer Update for the LinkDate table.
        /// </summary>
        /// <param Name="struc"></param>
        public int UpsertTable(ref CorpLinkDateStruc struc, IPhdAdo phdAdo) {
            // With 10 inputs plus outAutoId there are 11 parameters, so index 10 is passed to
            // ExecuteNonQueryOut to identify the output parameter; its int result becomes newId.
            this.SetupUpdate(struc, phdAdo);

            int newId = phdAdo.ExecuteNonQueryOut("corp.Upsert_LinkDate", CommandType.StoredProcedure,
                phdAdo.Command.Parameters.Count - 1);
            // Reached only when the procedure call doesn't throw, so on failure Status keeps its
            // earlier value.
            struc.Status = RecordStatus.Clean;

            return newId;
        }

        private void PrepRead() {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.DefaultSelect;
        }

        private void PrepRead(int inId) {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inId", inId);
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = this.PhdAdoClass.CmdText = this.DefaultSelect +
                " where (ld.LinkDateId = @inId);";
        }

        /// <summary>
        /// Reads all of the LinkDate rows.
        /// </summary>
        private void ReadRows() {
            // Ordinals are read after ExecuteReader because they come from the open result set's
            // column names.
            this.PhdAdoClass.ExecuteReader();
            // PrimeOrdinals stores positions in static fields of CorpLinkDateConst, so every
            // instance shares them, and they are primed again on each read.
            PrimeOrdinals();

            while (this.PhdAdoClass.Read()) {
                fillWorkStruct();
                this.workList.AddFromRead(this.workStruct);
            }

            // Only the reader is closed here; the connection is closed by CloseConn in doTheRead.
            this.PhdAdoClass.CloseReader();
        }

        /// <summary>
        /// Assigns the variables read from the data dictionary to the WorkStruct.
        /// </summary>
        protected override void fillWorkStruct() {
            // Uses the ordinals from PrimeOrdinals, so it depends on that call having run for the
            // current result set; ProductLabel and TypeLabel are left unfilled.
            this.workStruct = new CorpLinkDateStruc();
            this.workStruct.LinkDateId = this.PhdAdoClass.GetInt32(CorpLinkDateConst.LinkDateIdPos);
            this.workStruct.CaseCaseId = this.PhdAdoClass.GetInt32(CorpLinkDateConst.CaseCaseIdPos);
            this.workStruct.LinkDate = this.PhdAdoClass.GetDateTime(CorpLinkDateConst.LinkDatePos);
            this.workStruct.LinkType = (Link_DatesEnum)this.PhdAdoClass.GetInt32(CorpLinkDateConst.LinkTypePos);
            this.workStruct.Offset = this.PhdAdoClass.GetInt32(CorpLinkDateConst.OffsetPos);
            this.workStruct.ProductId = this.PhdAdoClass.GetInt32(CorpLinkDateConst.ProductIdPos);
            this.workStruct.LinkSegment = this.PhdAdoClass.GetInt32(CorpLinkDateConst.LinkSegmentPos);
            this.workStruct.CumVal = this.PhdAdoClass.GetDouble(CorpLinkDateConst.CumValPos);
            this.workStruct.TypeOf = this.PhdAdoClass.GetByte(CorpLinkDateConst.typeOfPos);
        }

        /// <summary>
        /// Load the ordinal values for each field in the PhdAdoClass query.
        /// </summary>
        private void PrimeOrdinals() {
            CorpLinkDateConst.LinkDateIdPos = this.PhdAdoClass.GetOrdinal("LinkDateId");
            CorpLinkDateConst.CaseCaseIdPos = this.PhdAdoClass.GetOrdinal("CaseCaseId");
            CorpLinkDateConst.LinkDatePos = this.PhdAdoClass.GetOrdinal("LinkDate");
            CorpLinkDateConst.LinkTypePos = this.PhdAdoClass.GetOrdinal("LinkType");
            CorpLinkDateConst.OffsetPos = this.PhdAdoClass.GetOrdinal("Offset");
            CorpLinkDateConst.ProductIdPos = this.PhdAdoClass.GetOrdinal("ProductId");
            CorpLinkDateConst.LinkSegmentPos = this.PhdAdoClass.GetOrdinal("LinkSegment");
            CorpLinkDateConst.CumValPos = this.PhdAdoClass.GetOrdinal("CumVal");
            CorpLinkDateConst.typeOfPos = this.PhdAdoClass.GetOrdinal("typeOf");
        }

        /// <summary>
        /// Executes the query previously setup to read the LinkDate entry/entries.
        /// </summary>
        private void doTheRead() {
            bool sharedCn = false;
            lock (lockObj) {
                // Clearing first means results replace, rather than add to, whatever an earlier
                // read left.
                this.WorkList.Clear();
                try {
                    sharedCn = OpenConn(false);
                    ReadRows();
                } catch (Exception ex) {
                    // Any failure, including one in OpenConn, is wrapped with the caught exception
                    // as InnerException.
                    throw new Exception("Unable to read the LinkDate table.", ex);
                } finally {
                    CloseConn(sharedCn, false);
                }
            }
        }

        /// <summary>
        /// Default data elements for the class.
        /// </summary>

        private void setupSqlStatements() {
            this.TableName = "LinkDate";

            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }


        /// <summary>
        /// Fires a "List Added" event.
        /// </summary>
        /// <Param Name="sender"></Param>
        /// <Param Name="data"></Param>
        protected override void ListAddEventHandler(object sender, CorpLinkDateStruc data) {
            // Each handler wraps the struct in PhdDbEventArgs tagged "LinkDateList", fires the
            // matching LinkDateEvEnum event through evMgr and marks the list dirty.
            PhdDbEventArgs<CorpLinkDateStruc> args = new PhdDbEventArgs<CorpLinkDateStruc>(data, "LinkDateList");
            evMgr.Fire<LinkDateEvEnum, PhdDbEventArgs<CorpLinkDateStruc>>(LinkDateEvEnum.LinkDateListAdded, this, args);
            this.workList.ListDirty = true;
        }

        /// <summary>
        /// Fires a "List Changed" event.
        /// </summary>
        /// <Param Name="sender"></Param>
        /// <Param Name="data"></Param>
        protected override void ListChangeEventHandler(object sender, CorpLinkDateStruc data) {
            PhdDbEventArgs<CorpLinkDateStruc> args = new PhdDbEventArgs<CorpLinkDateStruc>(data, "LinkDateList");
            evMgr.Fire<LinkDateEvEnum, PhdDbEventArgs<CorpLinkDateStruc>>(LinkDateEvEnum.LinkDateListChanged, this, args);
            // Rows changed to Delete go to saveToDeleted, and DeleteByPk reads
            // workList.DeletedList the next time setAll runs.
            if (data.Status == RecordStatus.Delete)
                this.WorkList.saveToDeleted(data);
            this.workList.ListDirty = true;
        }

        /// <summary>
        /// Fires a "List Deleted" event.
        /// </summary>
        /// <Param Name="sender"></Param>
        /// <Param Name="data"></Param>
        protected override void ListDeleteEventHandler(object sender, CorpLinkDateStruc data) {
            PhdDbEventArgs<CorpLinkDateStruc> args = new PhdDbEventArgs<CorpLinkDateStruc>(data, "LinkDateList");
            evMgr.Fire<LinkDateEvEnum, PhdDbEventArgs<CorpLinkDateStruc>>(LinkDateEvEnum.LinkDateListDeleted, this, args);
            this.workList.ListDirty = true;
        }


        protected void buildTableSchema() {
            // Nine LinkDate columns plus RowAction; only LinkDateId gets the extra true argument.
            this.createDataTable("LinkDate");
            this.buildTableSchema("LinkDateId", "int", true);
            this.buildTableSchema("CaseCaseId", "int");
            this.buildTableSchema("LinkDate", "DateTime");
            this.buildTableSchema("LinkType", "int");
            this.buildTableSchema("Offset", "int");
            this.buildTableSchema("ProductId", "int");
            this.buildTableSchema("LinkSegment", "int");
            this.buildTableSchema("CumVal", "double");
            this.buildTableSchema("typeOf", "int");
            this.buildTableSchema("RowAction", "int");
        }
    }
}
