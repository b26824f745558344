using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
  /// <summary>
  /// Class CorpBaseFluidsClass provides an interface between the database and a list
  /// of CorpBaseFluidStruc.
  /// </summary>
  public class CorpBaseFluidsClass : phdSqlBaseTable<CorpBaseFluidStruc> {
    // Singleton
    private static readonly CorpBaseFluidsClass instance = new CorpBaseFluidsClass();
    /// <summary>
    /// Serializes setAll so two saves on the same instance cannot interleave their delete and
    /// upsert steps.
    /// </summary>
    private Object lockObj;

    /// <summary>
    /// Next negative ID to use. Use -1 or -2.
    /// </summary>
    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Singleton instance of this class.
    /// </summary>
    public static CorpBaseFluidsClass CorpBaseFluidsClassInstance {
      get { return instance; }
    }
    /// <summary>
    /// Returns a new instance of CorpBaseFluids object to be used as a temporary work
    /// instance. This instance has all the same parameters as the singleton, but 
    /// will not be shared with the rest of the program. I.e. it will not fire events.
    /// </summary>
    /// <returns></returns>
    public static CorpBaseFluidsClass CorpBaseFluidsClassNewInstance(string dalLabel){
      return new CorpBaseFluidsClass(dalLabel);
    }
    // Singleton constructor.
    internal CorpBaseFluidsClass()  : base() {
      setupSqlStatements();
      lockObj = new object();
    }
    // Temp instance constructor.
    internal CorpBaseFluidsClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    #region Base class method overrides.
    // ***************************************************************************
    // Root Functionality
    // ***************************************************************************
    //
    // Always called in MAIN as the first call to populate the list box.
    /// <summary>
    /// Read all CorpBaseFluid.
    /// </summary>
    /// <returns>The full CorpBaseFluid table.</returns>
    public override phdBaseListCl<CorpBaseFluidStruc> getAll() {
      // Tracks whether this call opened the connection, so only the opener closes it and an outer
      // caller's connection stays open.
      bool weOpened = false;

      // preset the command text
      PrepRead();

      // ---------------------------------------------------------------------------
      // Open local database

      Clear();
      try {
        weOpened = OpenConn(false);
        ReadRows();
      } catch (Exception ee) {
        throw new Exception("Unable to read the Corp.BaseFluid table.", ee);
      } finally {
        CloseConn(weOpened);
      }
      // ---------------------------------------------------------------------------
      return workList;
    }
    // Always called in MAIN to synchronize the list objects with the database objects.
    /// <summary>
    /// Saves new or modified records to the database. 
    /// Ignores negative Ids. Will throw an error.
    /// </summary>
    /// <remarks>Errors are thrown to calling function.</remarks>
    public override void setAll() {
      CorpBaseFluidStruc workStruc = new CorpBaseFluidStruc();

      bool weOpened = false;
      lock (lockObj) {
        try {
          // Opened with true, and closed below with a second true; setAll, setById and both
          // DeleteByPk calls run inside that connection.
          weOpened = OpenConn(true);
          // delete first so that a new label won't kick back
          // a "label exists" error when it really doesn't.
          DeleteByPk();
          for (Int32 ii = 0; ii < workList.Count; ii++) {
            workStruc = workList[ii];
            switch (workStruc.Status) {
            case RecordStatus.Insert:
              // New records first get a negative ID from the generator, then the ID returned by
              // the upsert replaces it.
              workStruc.BaseFluidId = seqGenerator.NextValue;
              workStruc.BaseFluidId = UpsertTable(ref workStruc, PhdAdoClass);
              // Copying back is needed because the list returns its item, and the upsert changed
              // Status to Loaded.
              workList[ii] = workStruc;
              break;
            case RecordStatus.Change:
              UpsertTable(ref workStruc, PhdAdoClass);
              workList[ii] = workStruc;
              break;
            default:
              // do nothing
              break;
            } // switch
          }
        } catch (Exception dte) {
          // Flags the transaction so the closing call in finally can act on the failure; only the
          // message is rethrown, and the inner stack trace is lost.
          PhdAdoClass.TransactionError = true;
          throw new Exception(dte.Message);
        } finally {
          CloseConn(weOpened, true);
        }
      }

    }
    private void DeleteByPk() {
      StringBuilder deleteString = new StringBuilder();

      // IDs saved by saveToDeleted are joined first, for example 4, 9, giving the text "4, 9" for
      // the split function.
      for (Int32 ii = 0; ii < workList.DeletedList.Count; ii++) {
        if (deleteString.Length > 0) {
          deleteString.Append(", ");
        }
        deleteString.Append(workList.DeletedList[ii].BaseFluidId.ToString());
      }
      // Remove deleted records from the list so that they won't 
      // be deleted again.
      for (Int32 ii = workList.Count - 1; ii >= 0; --ii) {
        if (workList[ii].Status == RecordStatus.Delete) {
          if (deleteString.Length > 0) {
            deleteString.Append(", ");
          }
          deleteString.Append(workList[ii].BaseFluidId.ToString());
          workList.RemoveAt(ii);
        } // if .Status
      } // for ii
      if (deleteString.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", deleteString.ToString());
        // One statement deletes every listed ID by joining the split string, instead of one round
        // trip per row; an ID in both sources appears twice, which the join tolerates.
        PhdAdoClass.CmdText = @"delete from Corp.BaseFluid
          from Corp.BaseFluid t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.BaseFluidId; ";

        PhdAdoClass.ExecuteNonQuery();
      }
    }
    private void SetupUpdate(ref CorpBaseFluidStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<Int32>("inBaseFluidId", struc.BaseFluidId);
      phdAdo.AddInputParameter<String>("inLabel", struc.Label);
      phdAdo.AddInputParameter<Double>("inBaseTemp", struc.BaseTemp);
      phdAdo.AddInputParameter<Double>("inBasePressure", struc.BasePressure);
      // The output parameter is added last, so its index is Parameters.Count - 1 in UpsertTable.
      phdAdo.AddOutputParameter<Int32>("outAutoId");
    }
    private Int32 UpsertTable(ref CorpBaseFluidStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(ref struc, phdAdo);
      Int32 newId = phdAdo.ExecuteNonQueryOut(this.PhdSqlCode.UpsertStatement,
        System.Data.CommandType.Text, phdAdo.Command.Parameters.Count - 1);
      // Marks the record saved so the next setAll skips it.
      struc.Status = RecordStatus.Clean;

      return newId;
    }

    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // Sorting by label keeps workList in label order, which findByLabel's BinarySearch relies
      // on.
      PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " order by bf.Label;";
    }
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }
    protected override void fillWorkStruct() {
      workStruct = new CorpBaseFluidStruc();
      workStruct.BaseFluidId = PhdAdoClass.GetInt32(0);
      // Trim drops padding from fixed-width label columns so label comparisons match.
      workStruct.Label = PhdAdoClass.GetString(1).Trim();
      workStruct.BaseTemp = PhdAdoClass.GetDouble(2);
      workStruct.BasePressure = PhdAdoClass.GetDouble(3);
    }
    
    private void setupSqlStatements() {
      TableName = "BaseFluid";
      try {
        PhdSqlCode.BuildSelectStatment(TableName, "corp", "bf");
        PhdSqlCode.BuildUpsertStatment(TableName, "corp", "bf");
      } catch (Exception ee) {
        throw new Exception(ee.Message);
      }
      // IDs given by this generator start at -1 and step by -1, so they never clash with positive
      // database IDs.
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// (Corp_BaseFluid.Label Only) Locate the name is the database list. There will not be
    /// an error thrown if the name is not found. The struc will be set 
    /// with RecordSetStatus = RecordStatus.Clean.
    /// </summary>
    /// <param name="idToFind">The name to be located .</param>
    /// <returns>Struct CorpBaseFluidStruc. If the name wasn't found, the struct
    /// is returned set with RecordStatus.Clean.</returns>
    /// <remarks>Errors are thrown to the calling function.</remarks>
    public override CorpBaseFluidStruc findByLabel(CorpBaseFluidStruc idToFind) {
      // An empty list throws here instead of returning a not-found record, because an unloaded
      // list cannot prove a label is absent.
      if (workList.Count <= 0) {
        throw new Exception("Attempt to locate a record with an empty list. Reload the"
            + " list and try again.");
      }

      CorpBaseFluidStruc retVal;

      // BinarySearch needs workList in the same order its comparer uses, here the label order from
      // getAll.
      Int32 foundAt = workList.BinarySearch(idToFind);
      if (foundAt >= 0) {
        retVal = workList[foundAt];
      } else {
        // On a miss the result is a fresh cleared record, not null.
        retVal = new CorpBaseFluidStruc();
        retVal.Clear();
      }
      return retVal;
    }

    #endregion

    #region Event handlers.
    // *************************************************************************
    // Event processing.
    // *************************************************************************
    // User is adding a base fluid in the List_Box_View, but has not committed anything
    // to the database.
    // Event: DataReposClass:: fe fires a BaseFluidListAddMethod for all observers. 
    protected override void ListAddEventHandler(object sender, CorpBaseFluidStruc data) {
      PhdDbEventArgs<CorpBaseFluidStruc> phdE
        = new PhdDbEventArgs<CorpBaseFluidStruc>(data, "BaseFluidList");
      evMgr.Fire(BaseFluidEvEnum.BaseFluidListAdded, this, phdE);
      // Marks the list unsaved so a later setAll writes the change.
      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(object sender, CorpBaseFluidStruc data) {
      PhdDbEventArgs<CorpBaseFluidStruc> phdE
        = new PhdDbEventArgs<CorpBaseFluidStruc>(data, "BaseFluidList");
      evMgr.Fire(BaseFluidEvEnum.BaseFluidListChanged, this, phdE);
      // must be saved in case list view is reloaded before being saved to database
      if (data.Status == RecordStatus.Delete) {
        this.WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }
    protected override void ListDeleteEventHandler(object sender, CorpBaseFluidStruc data) {
      PhdDbEventArgs<CorpBaseFluidStruc> phdE
        = new PhdDbEventArgs<CorpBaseFluidStruc>(data, "BaseFluidList");
       evMgr.Fire(BaseFluidEvEnum.BaseFluidListDeleted, this, phdE);
       workList.ListDirty = true;
    }
    // ***************************************************************************
    #endregion

    /// <summary>
    /// Build a CorpBaseFluid DataTable to be passed to LoadBatch.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("BaseFluid");
      buildTableSchema("BaseFluidId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("BaseTemp", "double");
      buildTableSchema("BasePressure", "double");
      buildTableSchema("RowAction", "int");
    }
  }
}
