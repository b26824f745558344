using System;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp {
  /// <summary>
  /// Class CorpCaseTypeClass provides an interface between the database and a list
  /// of CorpCaseTypeStruc. 
  /// </summary>
  public class CorpCaseTypeClass : phdSqlBaseTable<CorpCaseTypeStruc> {

    #region variables.
    // Singleton
    private static readonly CorpCaseTypeClass instance = new CorpCaseTypeClass();
    // Must have an annoy-0-mous lock obj for thread-safe behavior.
    private Object lockObj;

    /// <summary>
    /// Next negative ID to use. Use -1 or -2.
    /// </summary>
    public SequenceGenerator seqGenerator;
    #endregion

    #region Constructors, destructors.
    /// <summary>
    /// Singleton instance of this class.
    /// </summary>
    public static CorpCaseTypeClass CorpCaseTypeClassInstance {
      get { return instance; }
    }
    /// <summary>
    /// Returns a new instance of CorpCaseType object to be used as a temporary work
    /// instance. This instance has all the same parameters as the singleton, but 
    /// will not be shared with the rest of the program. I.e. it will not fire events.
    /// </summary>
    public static CorpCaseTypeClass CorpCaseTypeClassNewInstance(string dalLabel) {
      return new CorpCaseTypeClass(dalLabel);
    }
    // Singleton constructor.
    internal CorpCaseTypeClass()  : base() {
      setupSqlStatements();
      lockObj = new object();
    }
    // Temp instance constructor.
    internal CorpCaseTypeClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion

    #region Base class method overrides.
    //
    // Always called in MAIN as the first call to populate the list box.
    /// <summary>
    /// This method will fill "workList" with all records from the database.
    /// </summary>
    /// <returns>Should ignore return value. The base class will return "workList" to the caller.</returns>
    public override phdBaseListCl<CorpCaseTypeStruc> getAll() {
      // PrepRead sets the command text before doTheRead clears the list and opens the connection.
      lock (lockObj) {
        PrepRead();
        doTheRead();
      }
      return workList;
    }
    /// <summary>
    /// This method will fill "workList" with the record matching "struc" CaseId.
    /// I.E. workList.Count will be zero or one.
    /// </summary>
    /// <param name="struc">Record matching CaseId will be returned as "workList".</param>
    /// <returns>Should ignore return value. The base class will return "workList" to the caller.</returns>
    public override phdBaseListCl<CorpCaseTypeStruc> getByPk(CorpCaseTypeStruc struc) {
      // The primary key filter returns at most one row, so workList holds zero or one record.
      lock (lockObj) {
        PrepRead(struc.CorpCaseTypeId);
        doTheRead();
      }
      return workList;
    }
    /// <summary>
    /// Use this method to quickly build a select list struc with the Primary
    /// Key field filled in for a call to getByPk.
    /// </summary>
    /// <param name="inCorpCaseTypeId">To be assigned to the CorpCaseTypeId struc field.</param>
    /// <returns>Prepared struc for a call to getByPk.</returns>
    public CorpCaseTypeStruc primePkFields(Int32 inCorpCaseTypeId) {
      // Clear leaves every field at its empty value, so only the key is meaningful to getByPk.
      CorpCaseTypeStruc retStruc = new CorpCaseTypeStruc(); ;
      retStruc.Clear();
      retStruc.CorpCaseTypeId = inCorpCaseTypeId;
      return retStruc;
    }
    /// <summary>
    /// This method will fill "workList" with all records from the database matching
    /// the "struc" label.
    /// </summary>
    /// <param name="struc">Struc holding CorpCaseTypeStruc.Label to be found.</param>
    /// <returns>Should ignore return value. The base class will return "workList" to the caller.</returns>
    public override phdBaseListCl<CorpCaseTypeStruc> getByLabel(CorpCaseTypeStruc struc) {
      return getByLabel(struc.Label);
    }
    /// <summary>
    /// This method will fill "workList" with all records from the database matching
    /// the "inLabel".
    /// </summary>
    /// <param name="inLabel">String holding CorpCaseTypeStruc.Label to be found.</param>
    /// <returns>Should ignore return value. The base class will return "workList" to the caller.</returns>
    public virtual phdBaseListCl<CorpCaseTypeStruc> getByLabel(string inLabel) {
      bool weOpened = false;

      // ---------------------------------------------------------------------------
      lock (lockObj) {
        PrepRead(inLabel);
        WorkList.Clear();
        try {
          weOpened = OpenConn(false);
          ReadRows();
        } catch (Exception ee) {
          throw new Exception("Unable to read the Corp. Case Type table.", ee);
        } finally {
          CloseConn(weOpened);
        }
      }
      // ---------------------------------------------------------------------------
      return WorkList;
    }
    // Always called in MAIN to synchronize the list objects with the database objects.
    /// <summary>
    /// Saves new or modified records to the database. 
    /// Ignores negative CorpCaseTypeIds. Will throw an error.
    /// </summary>
    /// <remarks>Errors are thrown to calling function.</remarks>
    public override void setAll() {
      CorpCaseTypeStruc workStruc = new CorpCaseTypeStruc();

      bool weOpened = false;
      lock (lockObj) {
        try {
          weOpened = OpenConn(true);
          // Delete first so that a new struc.Label won't kick back
          // a "label exists" error when it really doesn't.
          DeleteByPk();
          // Update changed DB records.
          for (Int32 ii = 0; ii < workList.Count; ii++) {
            // Changed rows are written before new rows; see the comment above the next loop for
            // why new rows come after.
            if (workList[ii].Status == RecordStatus.Change) {
              workStruc = workList[ii];
              SetRow(ref workStruc);
              workList[ii] = workStruc;
            } // if .Status
          } // for ii
          // Enter new records, if any. IDs need to be corrected after the write
          // so that the key constaints will be satisfied.
          for (Int32 ii = 0; ii < workList.Count; ii++) {
            if (workList[ii].Status == RecordStatus.Insert) {
              workStruc = workList[ii];
              // For a New record, SetRow stores the ID returned by the upsert over the negative
              // placeholder.
              SetRow(ref workStruc);
              workList[ii] = workStruc;
            } // if .Status
          } // for ii
        } catch (Exception dte) {
          PhdAdoClass.TransactionError = true;
          // Only the message is rethrown; the inner exception and its stack trace are lost.
          throw new Exception(dte.Message);
        } finally {
          CloseConn(weOpened, true);
        }
      }

    }
    /// <summary>
    /// Updates a single record in the DB.
    /// </summary>
    /// <param name="struc">The record to be updated or inserted.</param>
    /// <returns>struc</returns>
    public CorpCaseTypeStruc setById(CorpCaseTypeStruc struc) {
      bool weOpened = false;
      lock (lockObj) {
        try {
          weOpened = OpenConn(true);
          // A record in any status other than New, Changed or Deleted writes nothing but still
          // goes through open and close.
          SetRow(ref struc);
        } catch (Exception dte) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(dte.Message);
        } finally {
          CloseConn(weOpened, true);
        }
      }
      // The returned copy holds any new ID and the Loaded status; the caller's own variable is not
      // updated.
      return struc;
    }

    private void DeleteByPk() {
      StringBuilder deleteString = new StringBuilder();

      for (Int32 ii = 0; ii < workList.DeletedList.Count; ii++) {
        if (deleteString.Length > 0) {
          deleteString.Append(", ");
        }
        deleteString.Append(workList.DeletedList[ii].CorpCaseTypeId.ToString());
      }
      // Remove deleted records from the list so that they won't 
      // be deleted again.
      for (Int32 ii = workList.Count - 1; ii >= 0; --ii) {
        if (workList[ii].Status == RecordStatus.Delete) {
          if (deleteString.Length > 0) {
            deleteString.Append(", ");
          }
          deleteString.Append(workList[ii].CorpCaseTypeId.ToString());
          workList.RemoveAt(ii);
        } // if .Status
      } // for ii
      if (deleteString.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", deleteString.ToString());
        PhdAdoClass.CmdText = @"delete from Corp.CaseType
          from Corp.CaseType t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CorpCaseTypeId; ";

        PhdAdoClass.ExecuteNonQuery();
      }
    }
    private void SetRow(ref CorpCaseTypeStruc struc) {
      switch (struc.Status) {
      case RecordStatus.Insert:
        struc.CorpCaseTypeId = UpsertTable(ref struc, PhdAdoClass);
        break;
      case RecordStatus.Change:
        UpsertTable(ref struc, PhdAdoClass);
        break;
      // A Deleted record reaching SetRow is removed by its own ID, separately from the batch
      // delete.
      case RecordStatus.Delete:
        // Probably only called from list box delete which has probably been taken care of.
        // The DB delete was just in case the list was not refreshed.
        deleteByPk(struc);
        break;
      default:
        break;
      } // switch  
    }

    private void deleteByPk(CorpCaseTypeStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<Int32>("inCorpCaseTypeId", struc.CorpCaseTypeId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Corp.CaseType where (CorpCaseTypeId = @inCorpCaseTypeId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (Exception ee) {
        // The rethrow keeps only the message, dropping the original exception type.
        throw new Exception(ee.Message);
      }
    }

    private void SetupUpdate(CorpCaseTypeStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<Int32>("inCorpCaseTypeId", struc.CorpCaseTypeId);
      phdAdo.AddInputParameter<String>("inLabel", struc.Label);
      phdAdo.AddInputParameter<Int32>("inDoNotDelete", struc.DoNotDelete);
      phdAdo.AddInputParameter<Boolean>("inIsDefault", struc.IsDefault);
      phdAdo.AddOutputParameter<Int32>("outAutoId");
    }
    private Int32 UpsertTable(ref CorpCaseTypeStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(struc, phdAdo);
      Int32 newId = phdAdo.ExecuteNonQueryOut(this.PhdSqlCode.UpsertStatement,
        System.Data.CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;

      return newId;
    }

    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " order by cct.Label; ";
    }
    private void PrepRead(string inLabel) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      PhdAdoClass.CmdType = CommandType.Text;
      // Equality on the label can match several rows, so getByLabel may fill more than one record.
      PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " where (cct.Label = @inLabel)";
    }
    private void PrepRead(Int32 inId) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<Int32>("inId", inId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " where (cct.CorpCaseTypeId = @inId)";
    }
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      // Ordinals are looked up by name after each ExecuteReader and stored in shared CaseTypeConst
      // fields, so a column order change in BaseSelect does not break fillWorkStruct.
      PrimeOrdinals();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        // Rows are added with Add rather than AddFromRead, unlike the base fluid reader.
        workList.Add(workStruct);
      }
    }
    protected override void fillWorkStruct() {
      workStruct = new CorpCaseTypeStruc();
      workStruct.CorpCaseTypeId = PhdAdoClass.GetInt32(CaseTypeConst.CorpCaseTypeIdPos);
      workStruct.Label = PhdAdoClass.GetString(CaseTypeConst.LabelPos).Trim();
      workStruct.DoNotDelete = PhdAdoClass.GetInt32(CaseTypeConst.DoNotDeletePos);
      workStruct.IsDefault = PhdAdoClass.GetBoolean(CaseTypeConst.IsDefaultPos);
    }
    private void PrimeOrdinals() {
      CaseTypeConst.CorpCaseTypeIdPos = PhdAdoClass.GetOrdinal("CorpCaseTypeId");
      CaseTypeConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      CaseTypeConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
      CaseTypeConst.IsDefaultPos = PhdAdoClass.GetOrdinal("IsDefault");
    }

    private void doTheRead() {
      bool weOpened = false;
      // Avoid multi-client collisions.
      lock (lockObj) {
        WorkList.Clear();
        // ---------------------------------------------------------------------------
        try {
          weOpened = OpenConn(false);
          ReadRows();
          // The return inside try still runs finally, so the connection is closed on both success
          // and failure.
          return;
        } catch (Exception ee) {
          throw new Exception("Unable to read the CorpCaseType table.", ee);
        } finally {
          CloseConn(weOpened);
        }
        // ---------------------------------------------------------------------------
      } // lock
    }
    private void setupSqlStatements() {
      TableName = "CaseType";
      try {
        PhdSqlCode.BuildSelectStatment(TableName, "corp", "cct");
        PhdSqlCode.BuildUpsertStatment(TableName, "corp", "cct");
      } catch (Exception ee) {
        throw new Exception(ee.Message);
      }
      // The LoadBatch table schema is built at construction, so every instance has it before any
      // batch load.
      buildTableSchema();
      // Negative CorpCaseTypeIds used for new records and table updates.
      seqGenerator = new SequenceGenerator(-1, -1);
    }
    #endregion

    #region Event handlers.
    // *************************************************************************
    // Event processing.
    // *************************************************************************
    // User is adding a CorpCaseType in the List_Box_View, but has not committed anything
    // to the database.
    // Event: DataReposClass:: fe fires a CaseTypeListAddMethod for all observers. 
    protected override void ListAddEventHandler(object sender, CorpCaseTypeStruc data) {
      PhdDbEventArgs<CorpCaseTypeStruc> phdE
        = new PhdDbEventArgs<CorpCaseTypeStruc>(data, "CorpCaseTypeList");
      evMgr.Fire(CorpCaseTypeEvEnum.CorpCaseTypeListAdded, this, phdE);
      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(object sender, CorpCaseTypeStruc data) {
      PhdDbEventArgs<CorpCaseTypeStruc> phdE
        = new PhdDbEventArgs<CorpCaseTypeStruc>(data, "CorpCaseTypeList");
      evMgr.Fire(CorpCaseTypeEvEnum.CorpCaseTypeListChanged, this, phdE);
      // must be saved in case list view is reloaded before being saved to database
      if (data.Status == RecordStatus.Delete) {
        // Keeping the deleted record in DeletedList lets DeleteByPk still remove it from the
        // database after the list view is reloaded.
        this.WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }
    protected override void ListDeleteEventHandler(object sender, CorpCaseTypeStruc data) {
      PhdDbEventArgs<CorpCaseTypeStruc> phdE
        = new PhdDbEventArgs<CorpCaseTypeStruc>(data, "CorpCaseTypeList");
      evMgr.Fire(CorpCaseTypeEvEnum.CorpCaseTypeListDeleted, this, phdE);
      workList.ListDirty = true;
    }
    #endregion

    #region User routines
    /// <summary>
    /// Build a CaseType DataTable to be passed to LoadBatch.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("CorpCaseType");
      buildTableSchema("CorpCaseTypeId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("DoNotDelete", "int");
      buildTableSchema("IsDefault", "bool");
      buildTableSchema("RowAction", "int");
    }

    #endregion
  }
}
