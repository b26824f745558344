/*
 * Reads and writes rows of the Model.MML_CaseProdModelLink table, which pairs a
 * CaseProductProjectionId with a ModelProjectionId, through a shared IPhdAdo connection held by
 * the base table class. Reads build a where clause from whichever key fields are set, run the base
 * select and merge the rows into the work list. Writes collect changed rows into a DataTable whose
 * three columns are the two ids and a row action, then send the table in one IUD_Table call. Each
 * instance guards its connection, order-by and list state with its own lock, and list events keep
 * the work list and its deleted list ready for setAll.
 */
namespace PRIVARA.PhdSql.Tables {
   using PRIVARA.PhdSql.Tables.Base;
   using System;
   using System.Linq;
   using System.Text;

   using System.Data;
   using PRIVARA.PhdSql.Framework.Dal;
   using PRIVARA.EventManager;
   using PRIVARA.Common;

   // MML_CaseProdModelLinkClass is a singleton class.
   // Access through this property
   //      MML_CaseProdModelLinkClass.MML_CaseProdModelLinkClassInstance
   public class MML_CaseProdModelLinkClass : phdSqlBaseTable<MML_CaseProdModelLinkStruc> {
      #region singleton
      /// <summary>
      /// Shared instance built with the parameterless constructor;
      /// MML_CaseProdModelLinkClassNewInstance gives a separate instance with its own lock,
      /// connection and work list.
      /// </summary>
      private static readonly MML_CaseProdModelLinkClass instance = new MML_CaseProdModelLinkClass();
      /// <summary>
      /// Serializes use of this instance's PhdAdoClass, TempOrderBy and work list; C# locks are
      /// re-entrant, so overloads that lock can call others that lock again.
      /// </summary>
      private object lockObj;

      public static MML_CaseProdModelLinkClass MML_CaseProdModelLinkClassInstance {
         get { return instance; }
      }

      public static MML_CaseProdModelLinkClass MML_CaseProdModelLinkClassNewInstance(string dalLabel) {
         return new MML_CaseProdModelLinkClass(dalLabel);
      }

      public int NextInsertedId { get { return WorkList.NextInsertedId; } }

      #endregion singleton

      #region constructors
      /// <summary>
      /// SQL text and the DataTable schema must be set up before any read or write runs.
      /// </summary>
      internal MML_CaseProdModelLinkClass() : base() {
         setupSqlStatements();
         lockObj = new object();
      }

      internal MML_CaseProdModelLinkClass(string dalLabel) : base(dalLabel) {
         setupSqlStatements();
         lockObj = new object();
      }
      #endregion constructors

      #region public function

      #region getAll

      /// <summary>
      /// Passes a cleared struct to getByPk, so the rows returned depend on the id values Clear
      /// leaves: buildPkWhereClause adds only ids that are zero or more.
      /// </summary>
      public override phdBaseListCl<MML_CaseProdModelLinkStruc> getAll() {
         MML_CaseProdModelLinkStruc struc = new MML_CaseProdModelLinkStruc();
         struc.Clear();
         return getByPk(struc);
      }
      #endregion getAll

      #region getById

      public virtual phdBaseListCl<MML_CaseProdModelLinkStruc>  getById(MML_CaseProdModelLinkStruc struc) {
         return getByPk(struc);
      }

      #endregion getById

      #region getByPk

      /// <summary>
      /// Builds the select from the set key fields, reads into a new list and merges it into the
      /// work list, all under the lock so parameters and SQL text are not overwritten by another
      /// caller.
      /// </summary>
      public override phdBaseListCl<MML_CaseProdModelLinkStruc>  getByPk(MML_CaseProdModelLinkStruc struc) {
         phdBaseListCl<MML_CaseProdModelLinkStruc> tempList = new phdBaseListCl<MML_CaseProdModelLinkStruc>();

         lock(lockObj) {
            PhdAdoClass.clearParameters();
            buildPkSelectStatement(buildPkWhereClause(struc));
            try {
               BaseExecuteReader(tempList);
               MergeLists(tempList);
            } catch (PhdDbException ex) {
               throw new PhdDbException(ex.Message); ;
            }
         }
         return tempList;
      }

      /// <summary>
      /// TempOrderBy is set only for this call and reset afterwards, so later reads fall back to
      /// the default ordering.
      /// </summary>
      public virtual phdBaseListCl<MML_CaseProdModelLinkStruc>  getByPk(MML_CaseProdModelLinkStruc struc, string orderBy) {
         phdBaseListCl<MML_CaseProdModelLinkStruc> tempList;

         lock(lockObj) {
            TempOrderBy = orderBy;
            tempList = getByPk(struc);
            TempOrderBy = string.Empty;
         }
         return tempList;
      }
      #endregion getByPk

      #region primePkFields
      /// <summary>
      /// Returns a struct with both key fields set, for passing to getByPk or getByCluster.
      /// </summary>
      public virtual MML_CaseProdModelLinkStruc primePkFields(int inCaseProductProjectionId, int inModelProjectionId) {
         MML_CaseProdModelLinkStruc struc = new MML_CaseProdModelLinkStruc();
         struc.Clear();
         struc.CaseProductProjectionId = inCaseProductProjectionId;
         struc.ModelProjectionId = inModelProjectionId;
         return struc;
      }
      #endregion primePkFields

      #region getByCluster
      /// <summary>
      /// The cluster key is the same two columns as the primary key, so this is a key lookup.
      /// </summary>
      public override phdBaseListCl<MML_CaseProdModelLinkStruc>  getByCluster(MML_CaseProdModelLinkStruc struc) {
         return getByPk(struc);
      }

      // must use this from within a data transaction scope
      internal virtual phdBaseListCl<MML_CaseProdModelLinkStruc>  getByCluster(IPhdAdo ado, MML_CaseProdModelLinkStruc struc) {
         phdBaseListCl<MML_CaseProdModelLinkStruc>  list;
         lock(lockObj) {
            IPhdAdo saveAdo = PhdAdoClass;
            PhdAdoClass = ado;
            try {
               list = getByCluster(struc);
            } finally {
               PhdAdoClass = saveAdo;
            }
         }
         return list;
      }

      /// <summary>
      /// Reads rows from a reader already opened on the given connection: each row is copied into
      /// workStruct by fillWorkStruct, added to the result, and the result is merged into the work
      /// list.
      /// </summary>
      internal phdBaseListCl<MML_CaseProdModelLinkStruc> readRows(IPhdAdo ado) {
         phdBaseListCl<MML_CaseProdModelLinkStruc> tempList = new phdBaseListCl<MML_CaseProdModelLinkStruc>();

         lock(lockObj) {
            IPhdAdo saveAdo = PhdAdoClass;
            PhdAdoClass = ado;
            try {
               while (PhdAdoClass.Read()) {
                  fillWorkStruct();
                  tempList.AddFromRead(workStruct);
               }
               MergeLists(tempList);
            } finally {
               PhdAdoClass = saveAdo;
            }
         }

         return tempList;
      }
      public virtual phdBaseListCl<MML_CaseProdModelLinkStruc>  getByCluster(MML_CaseProdModelLinkStruc struc, string orderBy) {
         phdBaseListCl<MML_CaseProdModelLinkStruc>  list;
         lock(lockObj) {
            TempOrderBy = orderBy;
            list = getByCluster(struc);
            TempOrderBy = string.Empty;
         }
         return list;
      }

      public virtual MML_CaseProdModelLinkStruc primeClusterFields(int inCaseProductProjectionId, int inModelProjectionId) {

         return primePkFields(inCaseProductProjectionId, inModelProjectionId);
      }
      #endregion getByCluster

      #region getByFk
      /// <summary>
      /// Unlike the key lookup, a field is filtered only when it is greater than zero; with neither
      /// set, buildFkSelect selects every row.
      /// </summary>
      public virtual phdBaseListCl<MML_CaseProdModelLinkStruc>  getByFk(MML_CaseProdModelLinkStruc struc) {
         phdBaseListCl<MML_CaseProdModelLinkStruc> tempList = new phdBaseListCl<MML_CaseProdModelLinkStruc>();
         lock(lockObj) {
            StringBuilder sb = new StringBuilder();
            PhdAdoClass.clearParameters();
            addFkToWhereClause(sb, struc);
            buildFkSelect(sb);
            try {
               BaseExecuteReader(tempList);
               MergeLists(tempList);
            } catch (PhdDbException ex) {
               throw new PhdDbException(ex.Message); ;
            }
            // Clears the order-by that addFkToWhereClause extended, so it does not carry into the
            // next query.
            TempOrderBy = string.Empty;
         }

         return tempList;
      }
      public virtual phdBaseListCl<MML_CaseProdModelLinkStruc>  getByFk(MML_CaseProdModelLinkStruc struc, string orderBy) {
         phdBaseListCl<MML_CaseProdModelLinkStruc>  list;
         lock(lockObj) {
            TempOrderBy = orderBy;
            list = getByFk(struc);
            TempOrderBy = string.Empty;
         }

         return list;
      }
      #endregion getByFk

      #region setById

      /// <summary>
      /// Writes one row through the IUD procedure. promptUser records whether this call opened the
      /// connection, so a connection the caller opened is left open.
      /// </summary>
      public override MML_CaseProdModelLinkStruc setById(MML_CaseProdModelLinkStruc struc) {
         bool promptUser = false;
         MML_CaseProdModelLinkStruc retStruc = new MML_CaseProdModelLinkStruc();
         string funcName = "IUD_MML_CaseProdModelLinkTable";

         lock(lockObj) {
            try {
               if (PhdAdoClass.State != ConnectionState.Open) {
                  PhdAdoClass.openConnection();
                  promptUser = true;
               }
               // Clears earlier rows so only this struct is sent.
               PhdAdoClass.ClearRows();
               addRowToIUDTable(struc);
               PhdAdoClass.IUD_Table("IUD_MML_CaseProdModelLink", funcName);
               // The returned struct is marked Clean once the procedure call succeeds.
               retStruc = struc;
               retStruc.Status = RecordStatus.Clean;
            } catch (PhdDbException ex) {
               throw new PhdDbException(ex.Message); ;
            } finally {
               if (promptUser) {
                  PhdAdoClass.closeConnection();
               }
            }
         }
         return retStruc;
      }

      // must use this from within a data transaction scope
      internal virtual MML_CaseProdModelLinkStruc setById(IPhdAdo ado, MML_CaseProdModelLinkStruc struc) {
         MML_CaseProdModelLinkStruc retStruc = new MML_CaseProdModelLinkStruc();
         lock(lockObj) {
            try {
               PhdAdoClass.ClearRows();
               addRowToIUDTable(struc);
               ado.IUD_Table("IUD_MML_CaseProdModelLink", "InTable", PhdAdoClass.WorkTable, true);
               retStruc = struc;
               retStruc.Status = RecordStatus.Clean;
            } catch (PhdDbException ex) {
               throw new PhdDbException(ex.Message);
            }
         }
         return retStruc;
      }
      #endregion setById

      #region setAll
      /// <summary>
      /// Sends every pending change in one IUD call: first work-list rows that are neither Clean
      /// nor Delete, then every row on the deleted list.
      /// </summary>
      public override void setAll() {
         bool promptUser = false;
         string funcName = "IUD_MML_CaseProdModelLink";

         lock(lockObj) {
            try {
               if (PhdAdoClass.State != ConnectionState.Open) {
                  PhdAdoClass.openConnection();
                  promptUser = true;
               }
               PhdAdoClass.ClearRows();
               for (int index = 0; index < workList.Count; index++) {
                  if (workList[index].Status != RecordStatus.Delete && workList[index].Status != RecordStatus.Clean) {
                     addRowToIUDTable(workList[index]);
                  }
               }
               for (int index = 0; index < WorkList.DeletedList.Count; index++) {
                  addRowToIUDTable(workList.DeletedList[index]);
               }
               PhdAdoClass.IUD_Table("IUD_MML_CaseProdModelLink", funcName);
            } catch (PhdDbException ex) {
               // Flags the connection's transaction as failed before rethrowing.
               PhdAdoClass.TransactionError = true;
               throw new PhdDbException(ex.Message);
            } finally {
               if (promptUser) {
                  PhdAdoClass.closeConnection();
               }
            }
         }
      }
      #endregion setAll
      #endregion public function

      #region protected function
      /// <summary>
      /// Clean rows are skipped. The three values follow the schema order, so for ids 7 and 12 with
      /// Status Delete the row is [7, 12, Delete], and the status fills the RowAction column.
      /// </summary>
      protected void addRowToIUDTable(MML_CaseProdModelLinkStruc struc) {

          if (struc.Status == RecordStatus.Clean) { return; }

         base.addRowToTable(new object[] { struc.CaseProductProjectionId, struc.ModelProjectionId, struc.Status });
      }

      #endregion protected function

      #region private functions
      /// <summary>
      /// Adds a condition for each id that is zero or more. For ids 5 and -1 only
      /// CaseProductProjectionId is filtered; with both negative it returns an empty string and the
      /// select is not filtered by key.
      /// </summary>
      private string buildPkWhereClause(MML_CaseProdModelLinkStruc struc) {
         StringBuilder sb = new StringBuilder();

         if (struc.CaseProductProjectionId >= 0) { addFieldToWhereClause("CaseProductProjectionId", sb, struc.CaseProductProjectionId); }
         if (struc.ModelProjectionId >= 0) { addFieldToWhereClause("ModelProjectionId", sb, struc.ModelProjectionId); }
         if (sb.Length <= 0) {
            return string.Empty;
         }
         return " (" + sb.ToString() + ") ";
      }

      private string buildClusterWhereClause(MML_CaseProdModelLinkStruc struc) {

         return buildPkWhereClause(struc);
      }
      /// <summary>
      /// A builder holding at least one condition is wrapped in a where clause; either way
      /// DefaultOrderBy is appended.
      /// </summary>
      private void buildFkSelect(StringBuilder sb) {
         if (sb.Length > 1) {
            SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
         } else {
            SqlStr = baseSelect + DefaultOrderBy;
         }
      }

      /// <summary>
      /// Each id used as a filter is also appended to TempOrderBy, so with both set a TempOrderBy
      /// of "Name" becomes "Name, CaseProductProjectionId, ModelProjectionId".
      /// </summary>
      protected virtual void addFkToWhereClause(StringBuilder sb, MML_CaseProdModelLinkStruc struc) {

         if (struc.CaseProductProjectionId > 0) {
            addFieldToWhereClause("CaseProductProjectionId", sb, struc.CaseProductProjectionId);
            if (TempOrderBy.Length > 0) {
               TempOrderBy = TempOrderBy.Trim() + ", CaseProductProjectionId";
            } else {
               TempOrderBy = "CaseProductProjectionId";
            }
         }
         if (struc.ModelProjectionId > 0) {
            addFieldToWhereClause("ModelProjectionId", sb, struc.ModelProjectionId);
            if (TempOrderBy.Length > 0) {
               TempOrderBy = TempOrderBy.Trim() + ", ModelProjectionId";
            } else {
               TempOrderBy = "ModelProjectionId";
            }
         }

      }

      /// <summary>
      /// The column order in baseSelect fixes the ordinals fillWorkStruct reads.
      /// </summary>
      private void setupSqlStatements() {

         TableId = TableIdCl.TableId("MML_CaseProdModelLink");
         TableName = "MML_CaseProdModelLink";
         baseSelect = "select CaseProductProjectionId, ModelProjectionId\r\n  from Model.MML_CaseProdModelLink";

         DefaultOrderBy = " order by MML_CaseProdModelLink.CaseProductProjectionId, MML_CaseProdModelLink.ModelProjectionId";

         PkDefaultOrderBy = " order by CaseProductProjectionId, ModelProjectionId";

         defaultWhere = "  where (CaseProductProjectionId = @InCaseProductProjectionId and ModelProjectionId = @InModelProjectionId)";

         defaultRange = " where (CaseProductProjectionId >= @StartCaseProductProjectionId and CaseProductProjectionId <= @EndCaseProductProjectionId and ModelProjectionId = @StartModelProjectionId and ModelProjectionId = @EndModelProjectionId)";

         // Inserts, updates and deletes all go through the IUD_Table procedure call, not row SQL.
         InsertRowsSql = string.Empty;
         UpdateRowsSql = string.Empty;
         DeleteRowsSql = string.Empty;

         buildTableSchema();
      }
      #endregion private functions

      #region fill working struct
      /// <summary>
      /// Ordinals 0 and 1 match the two columns of baseSelect.
      /// </summary>
      protected override void fillWorkStruct() {
         workStruct.CaseProductProjectionId = PhdAdoClass.GetInt32(0);
         workStruct.ModelProjectionId = PhdAdoClass.GetInt32(1);
     }
      #endregion fill working struct

      #region Event handlers
      /// <summary>
      /// Stamps the added record with the list's next inserted id before firing the list-changed
      /// event.
      /// </summary>
      protected override void ListAddEventHandler(object sender, MML_CaseProdModelLinkStruc data) {
         data.NextInsertedId = workList.NextInsertedId;
         PhdDbEventArgs<MML_CaseProdModelLinkStruc> dbArgs = new PhdDbEventArgs<MML_CaseProdModelLinkStruc>(data, "MML_CaseProdModelLinkList");
         evMgr.Fire<MML_CaseProdModelLinkEvEnum, PhdDbEventArgs<MML_CaseProdModelLinkStruc>>(MML_CaseProdModelLinkEvEnum.MML_CaseProdModelLinkListChanged, this, dbArgs);
         workList.ListDirty = true; ;
      }

      /// <summary>
      /// A record changed to Delete status is copied to the deleted list, which setAll sends after
      /// the pending rows.
      /// </summary>
      protected override void ListChangeEventHandler(object sender, MML_CaseProdModelLinkStruc data) {
         PhdDbEventArgs<MML_CaseProdModelLinkStruc> dbArgs = new PhdDbEventArgs<MML_CaseProdModelLinkStruc>(data, "MML_CaseProdModelLinkList");
         evMgr.Fire<MML_CaseProdModelLinkEvEnum, PhdDbEventArgs<MML_CaseProdModelLinkStruc>>(MML_CaseProdModelLinkEvEnum.MML_CaseProdModelLinkListChanged, this, dbArgs);
         if (data.Status == RecordStatus.Delete) {
            WorkList.saveToDeleted(data);
         }
         workList.ListDirty = true; ;
      }
      /// <summary>
      /// Fires the deleted event and marks the list dirty; unlike the change handler it adds
      /// nothing to the deleted list.
      /// </summary>
      protected override void ListDeleteEventHandler(object sender, MML_CaseProdModelLinkStruc data) {
         PhdDbEventArgs<MML_CaseProdModelLinkStruc> dbArgs = new PhdDbEventArgs<MML_CaseProdModelLinkStruc>(data, "MML_CaseProdModelLinkList");
         evMgr.Fire<MML_CaseProdModelLinkEvEnum, PhdDbEventArgs<MML_CaseProdModelLinkStruc>>(MML_CaseProdModelLinkEvEnum.MML_CaseProdModelLinkListDeleted, this, dbArgs);
         workList.ListDirty = true; ;
      }
      #endregion Event handlers

      #region support functions
      /// <summary>
      /// Stages only the two ids, with no RowAction value, unlike addRowToIUDTable.
      /// </summary>
      protected void addRowToTable(MML_CaseProdModelLinkStruc struc) {
         base.addRowToTable(new object[] { struc.CaseProductProjectionId, struc.ModelProjectionId });
      }

      /// <summary>
      /// Columns must match the order of values in addRowToIUDTable: the two ids, then RowAction.
      /// </summary>
      protected void buildTableSchema() {
         createDataTable("MML_CaseProdModelLink");
         buildTableSchema("CaseProductProjectionId", "int");
         buildTableSchema("ModelProjectionId", "int");
         buildTableSchema("RowAction", "int");
      }

      #endregion support functions

      #region Iport Table
      /// <summary>
      /// Opens the connection itself and always closes it in finally, so it should not be called
      /// while another call is using the same connection.
      /// </summary>
      public void ImportData() {
         try {
            PhdAdoClass.openConnection();
            PhdAdoClass.ImportTable(TableName, "dbo.import_MML_CaseProdModelLink");
         } catch (PhdDbException ex) {
            throw new PhdDbException(ex.Message);
         } finally {
            PhdAdoClass.closeConnection();
         }

      }
      #endregion Iport Table
   }
}
