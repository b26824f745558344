namespace PRIVARA.PhdSql.Tables.Corp {
  using System;
  using System.Data;
  using System.Text;
  using System.Collections.Generic;
  using PRIVARA.PhdSql;
  using PRIVARA.PhdSql.Framework;
  using PRIVARA.PhdSql.Framework.Dal;
  using PRIVARA.PhdSql.Tables;
  using PRIVARA.PhdSql.Tables.Base;
  using PRIVARA.Common;
  using PRIVARA.EventManager;

  /// <summary>
  /// This class processes the PhdSql related activities for the
  ///   FormulaTokens table.
  /// <para/>
  /// This class is based on the phdSqlBaseTable class which contains
  ///   all the provisions for the most basic of Dal access activities.
  /// 
  /// </summary>
  public class FormulaTokensClass
    : phdSqlBaseTable<FormulaTokensStruc> {
    private object lockObj;

    /// <summary>
    /// Built during static initialization, like the well-type singleton; this class never writes,
    /// so there is no save path here.
    /// </summary>
    private static readonly FormulaTokensClass instance = new FormulaTokensClass();

    /// <summary>
    /// Get property for the singleton instance
    /// 
  /// </summary>
    public static FormulaTokensClass FromulaTokensClassInstance {
      get { return instance; }
    }

    /// <summary>
    /// Get thing for new instance
    /// 
  /// </summary>
    /// <param name="dalLabel"></param>
    /// <returns></returns>
    public static FormulaTokensClass FromulaTokensClassNewInstance(string dalLabel) {
      return new FormulaTokensClass(dalLabel);
    }

    public SequenceGenerator seqGenerator;

    /// <summary>
    ///  Constructor 
    /// 
  /// </summary>
    internal FormulaTokensClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Constructor with special DAL label
    /// 
  /// </summary>
    /// <param name="dalLabel">DAL label from configuration</param>
    internal FormulaTokensClass(string dalLabel)
      : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Unlike the well-type class this only checks for a non-empty list, so once loaded it is never
    /// re-read, and an empty table triggers a read on every call.
    /// </summary>
    public bool hasBeenLoaded() {
      bool ret = true;

      if (workList == null || workList.Count < 1) {
        ret = false;
      }

      return ret;
    }

    /// <summary>
    /// Get the entire list of FormulaTokensClass records
    /// 
  /// </summary>
    /// <returns>FormulaTokensList ... Generic list of FormulaTokensStruc</returns>
    public override phdBaseListCl<FormulaTokensStruc> getAll() {
      if (!hasBeenLoaded()) {
        PrepRead();
        // lockObj pattern
        doTheRead();
      }
      return workList;
    }
    
    /// <summary>
    /// Get features selectively
    /// 
  /// </summary>
    /// <param name="typeOf"></param>
    /// <returns></returns>
    public virtual phdBaseListCl<FormulaTokensStruc> getByType(TokenTypeOf typeOf) {
      phdBaseListCl<FormulaTokensStruc> ret;

      ret = new phdBaseListCl<FormulaTokensStruc>();

      if (!hasBeenLoaded()) {
        getAll();
      }

      // Every token of the requested type is returned in the read order, type then EcoId; an empty
      // list comes back when none match.
      for (int i = 0; i < workList.Count; i++) {
        if (workList[i].TypeOf == typeOf) {
          ret.Add(workList[i]);
        }
      }
      return ret;
    }

    /// <summary>
    /// Get back the FormulaTokensStruc from the List in memory ... paired with
    ///   the specified label (case insensitive), or a cleared one if none matches.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public FormulaTokensStruc getByLabel(FormulaTokensStruc struc) {
      FormulaTokensStruc ret;

      ret = null;

      if (!hasBeenLoaded()) {
        getAll();
      }

      for (int i = 0; i < workList.Count; i++) {
        // The comparison ignores case, and the first match in read order wins, so duplicate labels
        // that differ only in case resolve to the lowest type/EcoId.
        if (String.Compare(workList[i].Label, struc.Label, true) == 0) {
          ret = workList[i];
          break;
        }
      }

      // No match ...
      if (ret == null) {
        ret = new FormulaTokensStruc();
        ret.Clear();
      }

      return ret;
    }
    
    /// <summary>
    /// Return the item with the selected primary value
    /// 
  /// </summary>
    /// <param name="inLabel"></param>
    /// <returns></returns>
    public FormulaTokensStruc getByLabel(string inLabel) {
      FormulaTokensStruc struc;
      struc = new FormulaTokensStruc();

      // No load check is needed here because the overload it calls performs one.
      struc.Label = inLabel;
      return getByLabel(struc);
    }

    /// <summary>
    /// Pre-run the SQL read activity
    ///   ...  select all pertinent fields
    /// </summary>
    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // The column names "RefrencesEcl" and "CashFormual" are the names as stored in the database
      // and must match PrimeOrdinals and buildTableSchema exactly.
      PhdAdoClass.CmdText =
  @"select ft.Label, ft.TypeOf, ft.EcoId, ft.Arguments, ft.NeedsIdxMonth, 
                 ft.RefrencesEcl, ft.CashFormual 
          from Corp.[FormulaTokens] ft 
          order by ft.typeOf, ft.EcoId; ";
    }

    /// <summary>
    /// Read the rows
    /// 
  /// </summary>
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();
     
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.Add(workStruct);
      }
    }

    /// <summary>
    /// Fill a single row in the structure
    /// 
  /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new FormulaTokensStruc();
      workStruct.Label = PhdAdoClass.GetString(FromulaTokensConst.LabelPos).Trim();
      workStruct.TypeOf = (TokenTypeOf)PhdAdoClass.GetInt32(FromulaTokensConst.TypeOfPos);
      workStruct.EcoId = PhdAdoClass.GetInt32(FromulaTokensConst.EcoIdPos);
      workStruct.Arguments = PhdAdoClass.GetInt32(FromulaTokensConst.ArgumentsPos);
      workStruct.NeedsIdxMonth = PhdAdoClass.GetBoolean(FromulaTokensConst.NeedsIdxMonthPos);
      workStruct.RefrencesEcl = PhdAdoClass.GetBoolean(FromulaTokensConst.RefrencesEclPos);
      // The CashFormula property is filled from the column spelled "CashFormual".
      workStruct.CashFormula = PhdAdoClass.GetBoolean(FromulaTokensConst.CashFormualPos);
    }

    /// <summary>
    /// Resolve column names once
    /// 
  /// </summary>
    private void PrimeOrdinals() {
      // These ordinals are static and shared, set again on every read.
      FromulaTokensConst.LabelPos         = PhdAdoClass.GetOrdinal("Label");
      FromulaTokensConst.TypeOfPos        = PhdAdoClass.GetOrdinal("TypeOf");
      FromulaTokensConst.EcoIdPos         = PhdAdoClass.GetOrdinal("EcoId");
      FromulaTokensConst.ArgumentsPos     = PhdAdoClass.GetOrdinal("Arguments");
      FromulaTokensConst.NeedsIdxMonthPos = PhdAdoClass.GetOrdinal("NeedsIdxMonth");
      FromulaTokensConst.RefrencesEclPos  = PhdAdoClass.GetOrdinal("RefrencesEcl");
      FromulaTokensConst.CashFormualPos   = PhdAdoClass.GetOrdinal("CashFormual");
    }

    private void doTheRead() {
      bool opened = false;

      // set the lockObj pattern
      lock (lockObj) {
        // Here the clear happens inside the lock, so the clear and the reload are not interleaved
        // with another doTheRead.
        WorkList.Clear();
        try {
          opened = OpenConn(false);
          ReadRows();
        } catch (Exception ex) {
          throw new Exception("Unable to read the FormulaTokens table.", ex);
        } finally {
          CloseConn(opened, false);
        }
      }
    }

    /// <summary>
    /// Setup the table name and schema
    /// 
  /// </summary>
    private void setupSqlStatements() {
      // No select or upsert statements are built; the read uses inline SQL, and the class has no
      // setAll or setById.
      TableName = "FormulaTokens";

      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Event Handler for add event
    /// 
  /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    protected override void ListAddEventHandler(object sender,
        FormulaTokensStruc data) {
      PhdDbEventArgs<FormulaTokensStruc> FormulaTokensEvent;

      FormulaTokensEvent = new PhdDbEventArgs<FormulaTokensStruc>(data,
                              "FormulaTokensList");

      evMgr.Fire<FormulaTokensEvEnum, PhdDbEventArgs<FormulaTokensStruc>>
        (FormulaTokensEvEnum.FormulaTokensListAdded, this, FormulaTokensEvent);

      // Indicate that we've made a change.
      workList.ListDirty = true;
    }

    /// <summary>
    /// Event Handler for change event; a record marked for delete is
    ///   saved to the deleted list.
    /// 
  /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    protected override void ListChangeEventHandler(object sender,
        FormulaTokensStruc data) {
      PhdDbEventArgs<FormulaTokensStruc> FormulaTokensEvent;

      FormulaTokensEvent = new PhdDbEventArgs<FormulaTokensStruc>(data,
                            "FormulaTokensList");

      evMgr.Fire<FormulaTokensEvEnum, PhdDbEventArgs<FormulaTokensStruc>>
        (FormulaTokensEvEnum.FormulaTokensListChanged, this, FormulaTokensEvent);

      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }

      // Indicate that we've made a change.
      workList.ListDirty = true;
    }

    /// <summary>
    /// Event Handler for delete event ... don't call change handler any more.
    /// 
  /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    protected override void ListDeleteEventHandler(object sender,
        FormulaTokensStruc data) {
      PhdDbEventArgs<FormulaTokensStruc> FormulaTokensEvent;

      FormulaTokensEvent = new PhdDbEventArgs<FormulaTokensStruc>(data,
                                  "FormulaTokensList");

      evMgr.Fire<FormulaTokensEvEnum, PhdDbEventArgs<FormulaTokensStruc>>
        (FormulaTokensEvEnum.FormulaTokensListDeleted, this, FormulaTokensEvent);

      // Indicate that we've made a change.
      workList.ListDirty = true;
    }

    /// <summary>
    /// Datatable definition routines
    /// 
  /// </summary>
    protected void buildTableSchema() {
      createDataTable("FormulaTokens");

      buildTableSchema("Label", "string");
      buildTableSchema("TypeOf", "int");
      buildTableSchema("EcoId", "int");
      buildTableSchema("Arguments", "int");
      buildTableSchema("NeedsIdxMonth", "bool");
      buildTableSchema("RefrencesEcl", "bool");
      buildTableSchema("CashFormual", "bool");
      buildTableSchema("RowAction", "int");
    }
  }
}
