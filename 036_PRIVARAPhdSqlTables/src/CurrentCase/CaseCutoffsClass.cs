/*
 * Loads and saves the cutoff rows of the current case and scenario, which are held in a list that
 * the `LoadCutoffs` flag gates. Reading runs `NewCutOffList`, then `setupRead`, then
 * `ReadCutoffs`; this order empties the list, sets the stored-procedure parameters from
 * `CurrentUserClass`, then fills the list from the reader. Column positions are resolved into
 * static fields on every read, so they are shared across instances. Saving copies only rows whose
 * status is not `Clean` into a `DataTable` and sends it to an upsert procedure as one table-valued
 * parameter.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.CurrentCase {
  internal class CaseCutoffsClass {

    /// <summary>
    /// Static ordinals are filled by `PrimeOrdinals` from the current result set and used by
    /// `FillWorkStruc`; they are valid only after a read has primed them.
    /// </summary>
    static int CaseIdPos;
    static int ScenarioIdPos;
    static int ProductIdPos;
    static int CutoffValuePos;
    static int CutOffEnabledPos;
    static int LabelPos;
    static int NUnitLabelPos;
    static int DUnitLabelPos;

    /// <summary>
    /// When false, `CutoffsList` never touches the database and `Count` reports zero.
    /// </summary>
    internal bool LoadCutoffs { get; set; }

    IPhdAdo phdAdo;
    phdSqlCodeTable phdSqlCode;
    internal phdBaseListCl<CaseCutOffsStruc> cutoffsList;
    CurrentUserClass currentUser;

    internal CaseCutoffsClass(IPhdAdo ado) {
      phdAdo = ado;
      currentUser = CurrentUserClass.Instance;
      phdSqlCode = new phdSqlCodeTable();
    }

    /// <summary>
    /// The getter loads lazily, and only when `LoadCutoffs` is set; otherwise it returns whatever
    /// list is held, which may be null.
    /// </summary>
    internal phdBaseListCl<CaseCutOffsStruc> CutoffsList {
      get {
        if (LoadCutoffs) {
          // An empty or missing list is read from the database; a list that already has rows is
          // returned as it stands.
          if (this.cutoffsList == null || this.cutoffsList.Count <= 0) {
            readCaseCutoffs();
          }
        }
        return this.cutoffsList;
      } 
      set { cutoffsList = value; }
    }
    
    /// <summary>
    /// Reading goes through `CutoffsList`, so a list that exists but has zero rows triggers a
    /// database read while being counted.
    /// </summary>
    internal int Count {
      get {
        int cnt = 0;
        if (LoadCutoffs && cutoffsList != null)
          cnt = this.CutoffsList.Count;
        return cnt;
      }
    }

    internal void Clear() {
      if (cutoffsList != null)
        this.cutoffsList.Clear();
    }

    /// <summary>
    /// Columns are later filled by index in `FillTable`, so this order (0 `CaseId`, 1 `ScenarioId`,
    /// 2 `ProductId`, 3 `CutoffValue`, 4 `CutOffEnabled`, 5 `RowAction`) must stay aligned with it
    /// and with the table type it is passed as.
    /// </summary>
    private DataTable BuildTable() {
      DataTable retTable = new DataTable("CutOffs");
      DataColumn dcol = new DataColumn("CaseId", Type.GetType("System.Int32"));
      retTable.Columns.Add(dcol);

      dcol = new DataColumn("ScenarioId", Type.GetType("System.Int32"));
      retTable.Columns.Add(dcol);

      dcol = new DataColumn("ProductId", Type.GetType("System.Int32"));
      retTable.Columns.Add(dcol);

      dcol = new DataColumn("CutoffValue", Type.GetType("System.Double"));
      retTable.Columns.Add(dcol);

      dcol = new DataColumn("CutOffEnabled", Type.GetType("System.Boolean"));
      retTable.Columns.Add(dcol);

      dcol = new DataColumn("RowAction", Type.GetType("System.Int32"));
      retTable.Columns.Add(dcol);

      return retTable;
    }

    internal void readCaseCutoffs() {
      NewCutOffList();
      setupRead();
      ReadCutoffs();
    }

    /// <summary>
    /// Opens the connection only if it is not already open and closes it only in that case, so a
    /// caller's open connection is left alone; any failure is wrapped with the original as inner
    /// exception.
    /// </summary>
    private void ReadCutoffs() {
      bool opened = false;
      try {
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          opened = true;
        }
        phdAdo.ExecuteReader();
        // Ordinals must be primed after `ExecuteReader` and before `readRows`, because
        // `FillWorkStruc` reads by these positions.
        PrimeOrdinals();
        readRows();
      }
      catch (Exception ex) {
        throw new Exception("Unable to read Case Cutoffs.", ex);
      }
      finally {
        if (opened && phdAdo.State != ConnectionState.Closed)
          phdAdo.closeConnection();
      }
    }
    private void readRows() {
      // One working struct is filled for every row and handed to `AddFromRead`.
      CaseCutOffsStruc structure = new CaseCutOffsStruc();
      while (phdAdo.Read()) {
        FillWorkStruc(ref structure);
        cutoffsList.AddFromRead(structure);
      }
    }

    private void FillWorkStruc(ref CaseCutOffsStruc struc) {
      struc.ScenarioId = phdAdo.GetInt32(ScenarioIdPos);
      struc.CaseId = phdAdo.GetInt32(CaseIdPos);
      // The list's `ProductId` comes from the `CorpProductId` column.
      struc.ProductId = phdAdo.GetInt32(ProductIdPos);
      struc.CutOffEnabled = phdAdo.GetBoolean(CutOffEnabledPos);
      struc.CutoffValue = phdAdo.GetDouble(CutoffValuePos);
      // The three labels are trimmed; the numeric and boolean fields are taken as read.
      struc.ProductLabel = phdAdo.GetString(LabelPos).Trim();
      struc.NunitLabel = phdAdo.GetString(NUnitLabelPos).Trim();
      struc.DunitLabel = phdAdo.GetString(DUnitLabelPos).Trim();
    }

    private void PrimeOrdinals() {
      ScenarioIdPos = phdAdo.GetOrdinal("ScenarioId");
      CaseIdPos = phdAdo.GetOrdinal("CaseId");
      ProductIdPos = phdAdo.GetOrdinal("CorpProductId");
      CutoffValuePos = phdAdo.GetOrdinal("CutoffValue");
      CutOffEnabledPos = phdAdo.GetOrdinal("CutOffEnabled");
      LabelPos = phdAdo.GetOrdinal("Label");
      NUnitLabelPos = phdAdo.GetOrdinal("N Unit");
      DUnitLabelPos = phdAdo.GetOrdinal("D Unit");
    }

    private void setupRead(int prodId = 0) {
      phdAdo.clearParameters();
      // The scenario and case come from the current user, so the read reflects whichever case is
      // current at call time.
      phdAdo.AddInputParameter<int>("inScenarioId", currentUser.ScenarioId);
      phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "cases.readCutOffs";
    }

    internal void writeCutoffs() {
      DataTable dt;
      bool opened = false;

      // Nothing is written when there is no list, when it is not marked dirty, or when every row
      // is `Clean` and the table comes out empty.
      if (cutoffsList == null)
        return;
      if (cutoffsList.ListDirty == false)
        return;
      dt = this.BuildTable();
      FillTable(dt);
      if (dt.Rows.Count <= 0)
        return;

      try {
        // A transaction is begun only when this method opened the connection; otherwise the call
        // joins whatever the caller has open.
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          phdAdo.BeginTransaction();
          opened = true;
        }
        phdAdo.CmdType = CommandType.StoredProcedure;
        phdAdo.CmdText = "cases.upsert_Cutoffs";
        phdAdo.clearParameters();
        // All changed rows go in one call; each row's `RowAction` carries its record status, so
        // the procedure gets the action per row.
        phdAdo.AddTableParameterByType("inTable", "cases.CutOffsType", dt);
        phdAdo.ExecuteNonQuery();
      }
      catch (Exception ex) {
        // The error flag is set before `EndTransaction` runs in `finally`, and is reset afterwards
        // so later transactions start without it.
        if (opened)
          phdAdo.TransactionError = true;
        throw new Exception("Unable to save Case Cutoffs.", ex);
      }
      finally {
        if (opened) {
          phdAdo.EndTransaction();
          phdAdo.TransactionError = false;
          if (phdAdo.State != ConnectionState.Closed)
            phdAdo.closeConnection();
        }
      }
    }

    private void FillTable(DataTable dt) {
      for (int i = 0; i < this.cutoffsList.Count; i++) {
        if (cutoffsList[i].Status == RecordStatus.Clean) continue;

        DataRow dr = dt.NewRow();
        // A missing scenario id falls back to the current user's: a row with `ScenarioId` 0 while
        // the user's scenario is 4 is written with 4.
        if (cutoffsList[i].ScenarioId <= 0)
          dr[1] = this.currentUser.ScenarioId;
        else
          dr[1] = cutoffsList[i].ScenarioId;
        dr[0] = cutoffsList[i].CaseId;
        dr[2] = cutoffsList[i].ProductId;
        dr[3] = cutoffsList[i].CutoffValue;
        dr[4] = cutoffsList[i].CutOffEnabled;
        // The `RecordStatus` value is stored in the `Int32` `RowAction` column.
        dr[5] = cutoffsList[i].Status;
        dt.Rows.Add(dr);
      }
    }

    // Unused
    private void DeleteByPk(int cutoffId) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inId", cutoffId);
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = "delete from cases.Cutoffs where CaseCutoffsId = @inId;";
      phdAdo.ExecuteNonQuery();
    }

    private int UpsertCaseCutOffs(ref CaseCutOffsStruc struc) {
      int retIdentity = 0;

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseId);
      phdAdo.AddInputParameter<int>("inCorpProductId", struc.ProductId);
      phdAdo.AddInputParameter<int>("inScenarioId", struc.ScenarioId);
      phdAdo.AddInputParameter<double>("inCutoffValue", struc.CutoffValue);
      phdAdo.AddInputParameter<bool>("inCutOffEnabled", struc.CutOffEnabled);
      
      phdAdo.AddOutputParameter<int>("outAutoId");
      if (struc.Status == RecordStatus.Insert) {
        retIdentity = phdAdo.ExecuteNonQueryOut(phdSqlCode.UpsertStatement, CommandType.Text, phdAdo.Command.Parameters.Count - 1);
      }
      else {
        phdAdo.ExecuteNonQueryOut(phdSqlCode.UpsertStatement, CommandType.Text, phdAdo.Command.Parameters.Count - 1);
      }
      struc.Status = RecordStatus.Clean;
      return retIdentity;
    }

    /// <summary>
    /// Reuses the existing list object by clearing it, so references held elsewhere see the reload.
    /// </summary>
    private void NewCutOffList() {
      if (cutoffsList == null)
        cutoffsList = new phdBaseListCl<CaseCutOffsStruc>();
      else {
        cutoffsList.Clear();
      }
    }
  }
}
