/*
 * Reads and saves the completions (zones) of the current case. `LoadCaseZones` runs a query
 * joining completions to wellbores and fills the list by fixed column positions. `writeCaseZones`
 * first deletes removed rows in one statement, then upserts inserted and changed rows. After an
 * insert, the new database id replaces the temporary one in the history production keys of
 * `CaseTestHistory`. `CaseZoneIdFromCorpId` looks up a completion id by case and corporate zone,
 * loading the list if it is empty.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.CurrentCase {
  class CaseZonesCl {

    CurrentUserClass currentUser = CurrentUserClass.Instance;
    IPhdAdo phdAdo;

    internal phdBaseListCl<CaseZonesStruc> zonesList;

    internal CaseZonesCl() : this( phdSqlDalCl.CreatePhdSqlDal(true, ""))  { }

    internal CaseZonesCl(IPhdAdo ado) {
      phdAdo = ado;
      zonesList = new phdBaseListCl<CaseZonesStruc>();
    }

    internal void readCaseZones() {
      try {
        readRows();
        zonesList.ListDirty = false;
      }
      catch (Exception ex) {
        throw new Exception("Current Case, CaseZones ReadRows failed.", ex);
      }
    }

    /// <summary>
    /// Opens the connection unconditionally and closes it whenever it is open afterwards, including
    /// one the caller had opened.
    /// </summary>
    internal void LoadCaseZones() {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("InCaseId", currentUser.CurrentCaseId);
      phdAdo.CmdText = "select c.CompletionId, c.WellboreId, c.CaseId, c.CompletionAPI, \r\n                 c.LowerPerf, c.UpperPerf, w.Wellnumber\r\n          from cases.completion c\r\n          inner join cases.wellbore w on \r\n            w.WellboreId = c.WellboreId\r\n          where (c.CaseId = @inCaseId)\r\n          order by w.WellboreApi; ";
      phdAdo.CmdType = CommandType.Text;
      try {
        phdAdo.openConnection();
        phdAdo.ExecuteReader();
        readRows();
        zonesList.ListDirty = false;
      }
      catch (Exception ex) {
        throw new Exception(ex.Message);
      }
      finally {
        if (phdAdo.State == ConnectionState.Open){
          phdAdo.closeConnection();
        }
      }
    }

    internal void readRows() {
      CaseZonesStruc structure = new CaseZonesStruc();
      while (phdAdo.Read()) {
        fillWorkStruct(ref structure);
        zonesList.AddFromRead(structure);
      }
    }

    /// <summary>
    /// Positions follow the `LoadCaseZones` query: the wellbore id lands in `CorpZoneId` and the
    /// well number in `ZoneLabel`; `ZoneAbbr` and `HasHistory` are reset for every row.
    /// </summary>
    protected void fillWorkStruct(ref CaseZonesStruc workStruct) {
      workStruct.CompletionId = phdAdo.GetInt32(0);
      workStruct.CorpZoneId = phdAdo.GetInt32(1);
      workStruct.CaseCaseId = phdAdo.GetInt32(2);
      workStruct.ApiCode = phdAdo.GetString(3).Trim();
      workStruct.LPref = phdAdo.GetInt32(4);
      workStruct.UPref = phdAdo.GetInt32(5);
      workStruct.ZoneLabel = phdAdo.GetString(6).Trim();
      workStruct.ZoneAbbr = string.Empty; ;
      workStruct.HasHistory = 0;
    }

    

    internal void writeCaseZones(CaseTestHistory caseTh, CaseTestProductsCl testProducts) {
      if (zonesList == null)
        return;
      if (!zonesList.ListDirty)
        return;
      // Skips work when nothing is dirty, or when there are neither rows nor pending deletions.
      if (zonesList.Count <= 0 && zonesList.DeletedList.Count <= 0)
        return;

      try {
        // Deletions run first and remove rows with `Delete` status from the list, so the loop
        // below sees only rows to insert, change or leave.
        DeleteByPk();
        CaseZonesStruc structure;
        int oldZoneId;

        for (int i = zonesList.Count - 1; i>= 0; i--) {
          structure = zonesList[i];
          switch (structure.Status) {
            case RecordStatus.Insert:
              // The id held before saving keys this zone's entries in the production list and is
              // needed to move them to the new id.
              oldZoneId = structure.CompletionId;
              structure.CompletionId = UpsertCaseZones(structure);
              structure.Status = RecordStatus.Clean;
              // The element is written back so the list holds the new id and `Clean` status.
              zonesList[i] = structure;
              primeChildRows(structure, oldZoneId, caseTh, testProducts);
              break;
            case RecordStatus.Change:
              UpsertCaseZones(structure);
              structure.Status = RecordStatus.Clean;
              zonesList[i] = structure;
              break;
          }
        }
        zonesList.ListDirty = false;
      }
      catch (Exception ex) {
        throw new Exception("Current Case, CaseOwnership SetAll failed.", ex);
      }
    }

    /// <summary>
    /// Collects ids from `DeletedList` and from rows with `Delete` status into one comma-separated
    /// string, e.g. deleted 7 and marked 9 give "7, 9". It deletes them with a single statement
    /// joined through `DelimitedSplit`.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder sb = new StringBuilder();

      // Deal with items that have been deleted from the database.
      for (int i = 0; i < zonesList.DeletedList.Count; i++) {
        if (sb.Length > 0) { sb.Append(", "); }
        sb.Append(zonesList.DeletedList[i].CompletionId.ToString());
      }

      // Build a delimited list of everything that is marked for delete in the list.
      for (int i = zonesList.Count-1; i >= 0; i--) {
        if (zonesList[i].Status == RecordStatus.Delete) {
          if (sb.Length > 0) { sb.Append(", ");  }
          sb.Append(zonesList[i].CompletionId.ToString());
          zonesList.RemoveAt(i);
        }
      }
      if (sb.Length > 0) {
        phdAdo.clearParameters();

        phdAdo.CmdType = CommandType.Text;
        phdAdo.AddInputParameter<string>("idStr", sb.ToString());
        phdAdo.CmdText = "delete from cases.completion\r\n          from cases.completion t \r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n            ds.Item = t.CompletionId; ";
        phdAdo.ExecuteNonQuery();
      }
      zonesList.DeletedList.Clear();
    }

    /// <summary>
    /// Returns the `CompletionId` for the case and corporate zone, or -1 when not found; the binary
    /// search needs the list ordered consistently with the struct's comparison.
    /// </summary>
    public int CaseZoneIdFromCorpId(int caseId, int corpZoneId) {
      int retZoneId = -1;
      int loc;
      CaseZonesStruc struc = new CaseZonesStruc();

      if (zonesList == null || zonesList.Count <= 0) {
        LoadCaseZones();
      }
      struc.CaseCaseId = caseId;
      struc.CorpZoneId = corpZoneId;
      loc = zonesList.BinarySearch(struc);
      if (loc >= 0) {
        retZoneId = zonesList[loc].CompletionId;
      }
      return retZoneId;
    }

    private void primeChildRows(CaseZonesStruc struc, int oldZoneId, CaseTestHistory caseTh, CaseTestProductsCl testProducts) {
      int k;
      CaseTestProductStruc testStruc = new CaseTestProductStruc();
      CaseTestHistKeyStruc keyStruc = new CaseTestHistKeyStruc();
      phdBaseListCl<CaseTestHistValueStruc> valueStruc;

      // Test products are reloaded for the current case, and the reader is closed on both sides of
      // the load so the upsert sequence can continue.
      testProducts.Clear();
      phdAdo.CloseReader();
      testProducts.LoadCaseTestProducts();
      phdAdo.CloseReader();

      for (k = 0; k < caseTh.ProductionList.Keys.Count; k++) {
        // Each production key for the old zone id is replaced by one with the new id and the same
        // product, and its values are carried over.
        if (caseTh.ProductionList.Keys[k].CompletionId == oldZoneId) {
          keyStruc.CorpProductId = caseTh.ProductionList.Keys[k].CorpProductId;

          keyStruc.CompletionId = struc.CompletionId;
          valueStruc = caseTh.ProductionList.Values[k];
          caseTh.ProductionList.RemoveAt(k);
          caseTh.ProductionList.Add(keyStruc, valueStruc);
          // Entries may have shifted, so the same position is checked again.
          k--;
        }
      }
    }

    private int UpsertCaseZones(CaseZonesStruc struc) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCaseZoneId", struc.CompletionId);
      phdAdo.AddInputParameter<int>("inCorpZoneId", struc.CorpZoneId);
      phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
      phdAdo.AddInputParameter<string>("inApiCode", struc.ApiCode);
      phdAdo.AddInputParameter<int>("inLPref", struc.LPref);
      phdAdo.AddInputParameter<int>("inUPref", struc.UPref);

      // The output parameter is added last, so `Parameters.Count - 1` points at it and
      // `ExecuteNonQueryOut` returns its value; for changed rows that value is ignored.
      phdAdo.AddOutputParameter<int>("outAutoId");

      int rslt = phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseZones", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return rslt;
    }

  }

}
