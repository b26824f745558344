/*
 * Wraps the Cases.Scenario table, reading scenario rows into the inherited work list and writing
 * inserts, changes and deletes back to the database. Reads go through getAll or doTheRead: each
 * locks, clears the list, opens the connection, primes the shared column ordinals and fills
 * workStruct one row at a time through fillWorkStruct before adding it to workList. Writes go
 * through setAll for the whole work list or setById for one struct. Each upsert first writes the
 * kill and start link dates with Corp.Upsert_LinkDate, then the scenario itself with
 * cases.Upsert_CaseScenario. List events raised by the base class are forwarded to the event
 * manager and mark the list dirty.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables {
  /// <summary>
  /// Table Wrapper for the table: Scenario
  /// </summary>
  /// <remarks>
  /// note that the base class does a lot of work behind the scenes.  One of the most critical pieces is the
  /// DataRow type.  Most, if not all, of the wrapper classes use a "Strongly Typed" struct with field names
  /// that map to the table field names.  The Scenario table does not.  So only the
  /// "typical" data table functions that accepts generic "IStructSupport" have been included.
  /// </remarks>
  public class CaseScenarioClass : phdSqlBaseTable<CaseScenarioStruc> {
    /// <summary>
    /// Built once at type initialization through the parameterless constructor, so the singleton
    /// uses the base class's default connection.
    /// </summary>
    private static readonly CaseScenarioClass instance = new CaseScenarioClass();
    /// <summary>
    /// Per-instance lock, so it serializes only callers that share this instance and its one
    /// connection.
    /// </summary>
    private object lockObj;
    /// <summary>
    /// Static because PrimeOrdinals writes column positions into CaseScenarioConst through the type
    /// name, and fillWorkStruct reads them back; two instances reading at once would otherwise
    /// overwrite each other's positions between those steps.
    /// </summary>
    private static readonly object ordinalLock = new object();
    /// <summary>
    /// Reads the second result set of a single-scenario load into the kill and start link date
    /// structs in ReadRows.
    /// </summary>
    private CaseLinkDates linkDates;

    /// <summary>
    /// Holds a sequential id.
    /// </summary>
    public SequenceGenerator seqGenerator;

    // *************************************************************************
    //
    //    Constructors / singleton stuff
    //
    // *************************************************************************
    /// <summary>
    /// Singleton access to the class
    /// </summary>
    public static CaseScenarioClass CaseScenarioClassInstance {
      get {
        return instance;
      }
    }

    /// <summary>
    /// Returns a new instance of the table class that has its own connection.  
    /// </summary>
    /// <param name="dalLabel"></param>
    /// <returns></returns>
    public static CaseScenarioClass CaseScenarioClassNewInstance(string dalLabel) {
      // Each call builds a separate object with its own lockObj, so only ordinalLock is shared
      // between it and the singleton.
      return new CaseScenarioClass(dalLabel);
    }

    /// <summary>
    /// Create a singleton instance of the class.
    /// </summary>
    internal CaseScenarioClass() :
      base() {
      // Runs before lockObj is created; it only sets the table name, the schema and seqGenerator,
      // so it takes no lock.
      setupSqlStatements();
      lockObj = new object();
      linkDates = new CaseLinkDates();
    }

    /// <summary>
    /// Constructor to be used any time you want your own instance of the class, for
    /// multi-thread usage.
    /// </summary>
    internal CaseScenarioClass(string dalLabel) :
      base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
      linkDates = new CaseLinkDates();
    }

    // *************************************************************************
    //
    //    Select Methods
    //
    // *************************************************************************
    /// <summary>
    /// Get all records from the Scenario table.
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<CaseScenarioStruc> getAll() {
      // The parameterless PrepRead sets a text query that inner-joins four tables and selects
      // ModelPhaseConfigurationId as a literal 0.
      PrepRead();

      // Holds what OpenConn returned so the finally block can hand it back to CloseConn.
      bool conState = false;
      // lockObj is per instance and keeps callers of the same instance from interleaving reads and
      // writes on its one connection and work list. ordinalLock is shared by all instances.
      lock (lockObj) lock (ordinalLock) {
        // The list is emptied first, so after this call it holds only rows from this read; if a
        // row fails partway, the rows already added stay in it when the exception propagates.
        WorkList.Clear();
        try {
          conState = OpenConn();
          PhdAdoClass.ExecuteReader();
          // Must follow ExecuteReader, because GetOrdinal resolves names against the columns of
          // the reader that is now open.
          PrimeOrdinals();
          while (PhdAdoClass.Read()) {
            fillWorkStruct();

            workList.AddFromRead(workStruct);
          }
        } catch (Exception ex) {
          // The original exception is kept as the inner exception.
          throw new Exception("Unable to read the Case Scenario table.", ex);
        } finally {
          // Runs on success and on failure, so the connection is handed back even when the read
          // throws.
          CloseConn(conState);
        }
      }

      // Returns the workList field itself, so callers that share this instance see each other's
      // reads replace its contents.
      return workList;
    }

    /// <summary>
    /// Select * from cases.scenario where (Primary Key)
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<CaseScenarioStruc> getByPk(CaseScenarioStruc struc) {
      // Loads one scenario by id through cases.LoadScenario; doTheRead takes the single-row path,
      // which also reads the link dates.
      PrepRead(struc.CaseScenarioId);

      doTheRead();

      return workList;
    }

    public override phdBaseListCl<CaseScenarioStruc> getByCluster(CaseScenarioStruc struc) {
      // Sends project, scenario and case ids with inIsIncremental set to false to
      // cases.LoadScenario; ReadRows then keeps only the first row returned.
      PrepRead(ref struc);

      doTheRead();

      return workList;
    }

    public virtual phdBaseListCl<CaseScenarioStruc> getByFk(CaseScenarioStruc struc) {
      // Uses cases.LoadScenarioByFk with the same parameters and reads every row with nullDates
      // set, so no link dates are loaded and both link ids come back as -1.
      PrepRead(ref struc, false);

      doTheRead(true);

      return workList;
    }

    /// <summary>
    /// Builds and returns a primary key.
    /// </summary>
    /// <param name="inCaseScenarioId"></param>
    /// <returns></returns>
    public CaseScenarioStruc primePkFields(
      int inCaseScenarioId) {
      CaseScenarioStruc retStruc = new CaseScenarioStruc();
      // Resets every field through Clear, then sets only the id, so the result is usable as a key
      // for getByPk.
      retStruc.Clear();

      retStruc.CaseScenarioId = inCaseScenarioId;

      return retStruc;
    }

    /// <summary>
    /// Process and update all records in the workList.
    /// </summary>
    /// <returns></returns>
    public override void setAll() {
      CaseScenarioStruc struc = new CaseScenarioStruc();
      bool conState = false;
      lock (lockObj) {
        try {
          // The write path opens with true and closes with true as a pair; in the catch block
          // TransactionError is set before the finally block runs, so CloseConn already sees the
          // failure.
          conState = OpenConn(true);

          // Deletes run before any insert or change, and DeleteByPk removes Delete-status rows
          // from workList, so the loop below sees only the remaining rows.
          DeleteByPk();

          for (int i = 0; i < workList.Count; i++) {
            struc = workList[i];
            // Only Insert and Change rows are written; Clean and any other status are skipped.
            switch (struc.Status) {
              case RecordStatus.Insert:
                struc.CaseScenarioId = UpsertTable(ref struc, PhdAdoClass);
                // Stores struc back into the list so the Clean status that UpsertTable sets
                // through ref is kept in workList.
                workList[i] = struc;
                break;
              case RecordStatus.Change:
                UpsertTable(ref struc, PhdAdoClass);
                workList[i] = struc;
                break;
              default:
                //do nothing
                break;
            }
          }
        } catch (Exception err) {
          PhdAdoClass.TransactionError = true;

          throw new Exception(err.Message);
        } finally {
          CloseConn(conState, true);
        }
      }
    }

    /// <summary>
    /// Gathers ids into one comma-separated string. For example, ids 5 and 7 in DeletedList plus a
    /// workList row 9 marked Delete give "5, 7, 9", which is sent as a single parameter and split
    /// on the database side.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder inValues = new StringBuilder();
      for (int i = 0; i < workList.DeletedList.Count; i++) {
        if (inValues.Length > 0) {
          inValues.Append(", ");
        }

        inValues.Append(workList.DeletedList[i].CaseScenarioId.ToString());

      }

      // Walks backwards so that RemoveAt does not shift rows that have not been visited yet.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (inValues.Length > 0) {
            inValues.Append(", ");
          }

          inValues.Append(workList[i].CaseScenarioId.ToString());
          workList.RemoveAt(i);
        }
      }      

      // With nothing to delete, no statement is sent.
      if (inValues.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", inValues.ToString());
        PhdAdoClass.CmdText = @"delete from Cases.Scenario
          from Cases.Scenario t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CaseScenarioId; ";
        PhdAdoClass.ExecuteNonQuery();
      }

      // Reached only after the delete statement succeeds; if it throws, DeletedList keeps its
      // entries.
      workList.DeletedList.Clear();

    }

    /// <summary>
    /// Add, Update or Delete values in the Scenario table by the Primary Key.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public CaseScenarioStruc setById(CaseScenarioStruc struc) {
      // Writes one struct through the same upsert path as setAll, or deletes it by id. After an
      // Insert or Change the returned struc has status Clean; a Delete leaves its status as it
      // was, and any other status still opens and closes the connection.
      bool conState = false;
      lock (lockObj) {
        try {
          conState = OpenConn(true);

          switch (struc.Status) {
            case RecordStatus.Insert:
              struc.CaseScenarioId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }
        } catch (Exception err) {
          PhdAdoClass.TransactionError = true;

          throw new Exception(err.Message);
        } finally {
          CloseConn(conState, true);
        }
      }

      return struc;
    }

    private void deleteByPk(CaseScenarioStruc struc) {
      // Calling this from setById takes lockObj a second time on the same thread; C# Monitor locks
      // are reentrant, so this does not block.
      lock (lockObj) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>("inCaseScenarioId", struc.CaseScenarioId);
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.CmdText = @"delete from Cases.Scenario where (CaseScenarioId = @inCaseScenarioId);";

        try {
          PhdAdoClass.ExecuteNonQuery();
        } catch (Exception err) {
          throw new Exception(err.Message);
        }
      }
    }

    /// <summary>
    /// Clears parameters first, so values left by the link date calls are not sent to the scenario
    /// procedure.
    /// </summary>
    private void SetupUpdate(CaseScenarioStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      // Decides which case id is written. Example: the struc has case 12 and the current user's
      // case is 3. If the current case is incremental, 3 is written; otherwise 12 is written. When
      // the two ids are equal, the struc's own value is written either way.
      int inCaseCaseId = 0;

      //always force writes to base case for new cases.
      if (struc.CaseCaseId != CurrentUser.CurrentCaseId && PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.IsIncremental) {
        inCaseCaseId = CurrentUser.CurrentCaseId; 
      } else {
        inCaseCaseId = struc.CaseCaseId;
      }

      phdAdo.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
      phdAdo.AddInputParameter<int>("inCaseCaseId", inCaseCaseId);
      phdAdo.AddInputParameter<int>("inModelPhaseConfigurationId", struc.ModelPhaseConfigurationId);
      phdAdo.AddInputParameter<bool>("inExcludeSum", struc.ExcludeSum);
      // The enum is cast to byte to match the read side, which uses GetByte for ExcludeVol.
      phdAdo.AddInputParameter<byte>("inExcludeVol", (byte)struc.ExcludeVol );
      phdAdo.AddInputParameter<bool>("inExcludeCash", struc.ExcludeCash);
      
      phdAdo.AddInputParameter<double>("inCaseDiscountFactor", struc.CaseDiscountFactor);
      phdAdo.AddInputParameter<int>("inMaxEcoYears", struc.MaxEcoYears);
      phdAdo.AddInputParameter<int>("inCaseAttributes", struc.CaseAttributes);
      phdAdo.AddInputParameter<int>("inKillDateLinkId", struc.KillDateLinkId);
      phdAdo.AddInputParameter<int>("inStartDateLinkId", struc.StartDateLinkId);
      phdAdo.AddInputParameter<int>("inLifeOption", struc.LifeOption);

      phdAdo.AddInputParameter<bool>("inUPDMaxEcoYears", struc.UPDMaxEcoYears);
      phdAdo.AddInputParameter<bool>("inUPDDiscountFactor", struc.UPDDiscountFactor);
      phdAdo.AddInputParameter<int>("inMinimumLife", struc.MinimumLife);
      phdAdo.AddInputParameter<int>("inExtendedLife", struc.ExtendedLife);
    }

    /// <summary>
    /// Order matters: link dates are written first, then SetupUpdate replaces their parameters with
    /// the scenario's, and only then is the upsert procedure run.
    /// </summary>
    private int UpsertTable(ref CaseScenarioStruc struc, IPhdAdo phdAdo) {
      int tempId = 0;

      //StartDate, killDate - curren
      UpdateLinkDates(ref struc, phdAdo);
      SetupUpdate(struc, phdAdo);

      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = @"cases.Upsert_CaseScenario";
      phdAdo.ExecuteNonQuery();

      // Reached only when ExecuteNonQuery did not throw; on failure the struc keeps its Insert or
      // Change status.
      struc.Status = RecordStatus.Clean;

      return tempId;
    }

    /// <summary>
    /// The command type and procedure name are set once; SetupLinkDates only resets parameters, so
    /// the same procedure runs twice, first for the kill date and then for the start date.
    /// </summary>
    private void UpdateLinkDates(ref CaseScenarioStruc struc, IPhdAdo phdAdo) {
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "Corp.Upsert_LinkDate";

      try {
        CorpLinkDateStruc tempStruc = struc.KillDate;
        SetupLinkDates(ref tempStruc, phdAdo);
        phdAdo.ExecuteNonQuery();
        tempStruc = struc.StartDate;
        SetupLinkDates(ref tempStruc, phdAdo);
        phdAdo.ExecuteNonQuery();
      } catch (Exception err) {
        // Wraps any failure from either link date write with the original exception kept as inner.
        throw new Exception("Unable to update the Link Dates.", err);
      }
    }

    /// <summary>
    /// Sends the link time as the fixed string "00:00" and inTypeOf as 0, whatever the struc holds,
    /// and registers outAutoId as an output parameter.
    /// </summary>
    private void SetupLinkDates(ref CorpLinkDateStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inCorpLinkDateId", struc.LinkDateId);
      phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
      phdAdo.AddInputParameter<DateTime>("inLinkDate", struc.LinkDate);
      phdAdo.AddInputParameter<string>("inLinkTime", "00:00");
      phdAdo.AddInputParameter<int>("inLinkType", (int) struc.LinkType);
      phdAdo.AddInputParameter<int>("inOffset", struc.Offset);
      phdAdo.AddInputParameter<int>("inCorpProductId", struc.ProductId);
      phdAdo.AddInputParameter<int>("inLinkSegment", struc.LinkSegment);
      phdAdo.AddInputParameter<double>("inCumVal", struc.CumVal);
      phdAdo.AddInputParameter<double>("inTypeOf", 0);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    //*****************************************************************************
    //
    //     Protected Override methods
    //
    //*****************************************************************************
    private void PrepRead() {
      // Because every join is an inner join, a scenario with no matching row in any one of the
      // four joined tables is not returned. Rows are ordered by project, corporate scenario and
      // case.
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"select cs.CaseScenarioId, cs.ProjProjectId, cs.CorpScenarioId, cs.CaseCaseId, cs.Deleted,
                 0 [ModelPhaseConfigurationId], sr.ExcludeSum, sr.ExcludeVol, sr.ExcludeCash,
                 ss.CaseDiscountFactor, ss.MaxEcoYears, ees.EcoStatus, ss.CaseAttributes,
                 ss.lifeOption, ees.Ecl, ss.KillDateLinkId, ss.StartDateLinkId,
                 ss.UPDMaxEcoYears, ss.UPDDiscountFactor, ps.ReportDate, ss.MinimumLife, ss.ExtendedLife 
          from Cases.Scenario cs 
          inner join cases.eclEcoStatus ees on 
            ees.corpScenarioId = cs.corpScenarioId and 
            ees.CaseId = cs.caseCaseId
          inner join cases.scenarioSettings ss on
            ss.corpScenarioId = cs.corpScenarioId and 
            ss.caseCaseId = cs.caseCaseId
          inner join cases.scenarioReport sr on 
            sr.ScenarioId = cs.corpScenarioId and
            sr.CaseId = cs.caseCaseId
          inner join dbo.ProjectScenario ps on 
            ps.ProjProjectId = cs.ProjProjectId and 
            ps.CorpScenarioId = cs.CorpScenarioId 
            order by cs.ProjProjectId, cs.CorpScenarioId, cs.CaseCaseId;";
    }

    /// <summary>
    /// Single-key load that sends only inId to cases.LoadScenario.
    /// </summary>
    private void PrepRead(int inId) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = @"cases.LoadScenario";
    }

    /// <summary>
    /// Both procedures receive the same four parameters; useCaseId only chooses which procedure
    /// name is set.
    /// </summary>
    private void PrepRead(ref CaseScenarioStruc struc, bool useCaseId = true) {
      PhdAdoClass.CmdType = CommandType.StoredProcedure;

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inProjId", struc.ProjProjectId);
      PhdAdoClass.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
      PhdAdoClass.AddInputParameter<int>("inCaseId", struc.CaseCaseId);
      PhdAdoClass.AddInputParameter<bool>("inIsIncremental", false);
      if (useCaseId) {
        PhdAdoClass.CmdText = @"cases.LoadScenario";
      } else {
        PhdAdoClass.CmdText = @"cases.LoadScenarioByFk";
      }
    }

    /// <summary>
    /// Keeps at most one scenario row. When a second result set follows, its first row becomes
    /// KillDate and its second row becomes StartDate, in that order.
    /// </summary>
    private void ReadRows() {
      CorpLinkDateStruc tempStruc = null;

      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();

      if (PhdAdoClass.Read()) {
        fillWorkStruct();

        if (PhdAdoClass.NextResultSet()) {
          // The link date result set has its own columns, so linkDates primes its own ordinals on
          // it rather than reusing the scenario positions.
          linkDates.PrimeOrdinals(PhdAdoClass);
          PhdAdoClass.Read();
          tempStruc = new CorpLinkDateStruc();
          linkDates.fillWorkStruct(PhdAdoClass, ref tempStruc);
          workStruct.KillDate = tempStruc;

          PhdAdoClass.Read();
          tempStruc = new CorpLinkDateStruc();
          linkDates.fillWorkStruct(PhdAdoClass, ref tempStruc);
          workStruct.StartDate = tempStruc;
        }

        // Added only when the first result set had a row, so a missing scenario leaves workList
        // empty.
        workList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// Reads only the first result set, adding every row with empty link dates.
    /// </summary>
    private void ReadMultiRows() {
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();

      while (PhdAdoClass.Read()) {
        fillWorkStruct(true);

        workList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// Fill the current workStruct with data from the current read.
    /// </summary>
    protected virtual void fillWorkStruct(bool nullDates = false) {
      // Starts from a fresh CaseScenarioStruc on each call, so no field carries over from the
      // previous row.
      workStruct = new CaseScenarioStruc();
      workStruct.CaseScenarioId = PhdAdoClass.GetInt32(CaseScenarioConst.CaseScenarioIdPos);
      workStruct.ProjProjectId = PhdAdoClass.GetInt32(CaseScenarioConst.ProjProjectIdPos);
      workStruct.CorpScenarioId = PhdAdoClass.GetInt32(CaseScenarioConst.CorpScenarioIdPos);
      workStruct.CaseCaseId = PhdAdoClass.GetInt32(CaseScenarioConst.CaseCaseIdPos);
      workStruct.Deleted = PhdAdoClass.GetBoolean(CaseScenarioConst.DeletedPos);
      // Forced to 0 whatever the column holds.
      workStruct.ModelPhaseConfigurationId = 0;
      workStruct.ExcludeSum = PhdAdoClass.GetBoolean(CaseScenarioConst.ExcludeSumPos);
      workStruct.ExcludeVol = (ExcludeVolumesEnum) PhdAdoClass.GetByte(CaseScenarioConst.ExcludeVolPos);
      workStruct.ExcludeCash = PhdAdoClass.GetBoolean(CaseScenarioConst.ExcludeCashPos);
      workStruct.CaseDiscountFactor = PhdAdoClass.GetDouble(CaseScenarioConst.CaseDiscountFactorPos);
      workStruct.MaxEcoYears = PhdAdoClass.GetInt32(CaseScenarioConst.MaxEcoYearsPos);
      workStruct.EcoStatus = PhdAdoClass.GetInt32(CaseScenarioConst.EcoStatusPos);
      workStruct.CaseAttributes = PhdAdoClass.GetInt32(CaseScenarioConst.CaseAttributesPos);
      workStruct.KillDateLinkId = PhdAdoClass.GetInt32(CaseScenarioConst.KillDateLinkIdPos);
      workStruct.StartDateLinkId = PhdAdoClass.GetInt32(CaseScenarioConst.StartDateLinkIdPos);
      workStruct.LifeOption = PhdAdoClass.GetInt32(CaseScenarioConst.LifeOptionPos);

      workStruct.EclDate = PhdAdoClass.GetDateTime(CaseScenarioConst.EclDatePos);
      workStruct.ReportDate = PhdAdoClass.GetDateTime(CaseScenarioConst.ReportDatePos);
      workStruct.UPDMaxEcoYears = PhdAdoClass.GetBoolean(CaseScenarioConst.UPDMaxEcoYearsPos);
      workStruct.UPDDiscountFactor = PhdAdoClass.GetBoolean(CaseScenarioConst.UPDDiscountFactorPos);
      // A database NULL in either life column is read as 0.
      workStruct.MinimumLife = (PhdAdoClass.IsDbNull(CaseScenarioConst.MinimumLifePos)) ? 0 : PhdAdoClass.GetInt32(CaseScenarioConst.MinimumLifePos);
      workStruct.ExtendedLife = (PhdAdoClass.IsDbNull(CaseScenarioConst.ExtendedLifePos)) ? 0 : PhdAdoClass.GetInt32(CaseScenarioConst.ExtendedLifePos);

      workStruct.isRecompletion = PhdAdoClass.GetBoolean(CaseScenarioConst.isRecompletionPos);

      // When set, both link dates become empty structs and both link ids become -1, overriding the
      // ids just read from the row.
      if (nullDates) {
        workStruct.StartDate = new CorpLinkDateStruc();
        workStruct.StartDateLinkId = -1;
        workStruct.KillDate = new CorpLinkDateStruc();
        workStruct.KillDateLinkId = -1;
      }
    }

    /// <summary>
    /// Reset the ordinals if the fields are going to change due to a "select *" or a sql select.
    /// </summary>
    private void PrimeOrdinals() {
      // Writes static positions shared by all instances, so callers must hold ordinalLock from
      // this call until the last fillWorkStruct. The ECL column feeds EclDatePos.
      CaseScenarioConst.CaseScenarioIdPos = PhdAdoClass.GetOrdinal("CaseScenarioId");
      CaseScenarioConst.ProjProjectIdPos = PhdAdoClass.GetOrdinal("ProjProjectId");
      CaseScenarioConst.CorpScenarioIdPos = PhdAdoClass.GetOrdinal("CorpScenarioId");
      CaseScenarioConst.CaseCaseIdPos = PhdAdoClass.GetOrdinal("CaseCaseId");
      CaseScenarioConst.DeletedPos = PhdAdoClass.GetOrdinal("Deleted");
      CaseScenarioConst.ModelPhaseConfigurationIdPos = PhdAdoClass.GetOrdinal("ModelPhaseConfigurationId"); 
      CaseScenarioConst.ExcludeSumPos = PhdAdoClass.GetOrdinal("ExcludeSum");
      CaseScenarioConst.ExcludeVolPos = PhdAdoClass.GetOrdinal("ExcludeVol");
      CaseScenarioConst.ExcludeCashPos = PhdAdoClass.GetOrdinal("ExcludeCash");
      CaseScenarioConst.CaseDiscountFactorPos = PhdAdoClass.GetOrdinal("CaseDiscountFactor");
      CaseScenarioConst.MaxEcoYearsPos = PhdAdoClass.GetOrdinal("MaxEcoYears");
      CaseScenarioConst.EcoStatusPos = PhdAdoClass.GetOrdinal("EcoStatus");
      CaseScenarioConst.CaseAttributesPos = PhdAdoClass.GetOrdinal("CaseAttributes");
      CaseScenarioConst.EclDatePos = PhdAdoClass.GetOrdinal("ECL");
      CaseScenarioConst.KillDateLinkIdPos = PhdAdoClass.GetOrdinal("KillDateLinkId");
      CaseScenarioConst.StartDateLinkIdPos = PhdAdoClass.GetOrdinal("StartDateLinkId");
      CaseScenarioConst.LifeOptionPos = PhdAdoClass.GetOrdinal("LifeOption");
      CaseScenarioConst.ReportDatePos = PhdAdoClass.GetOrdinal("ReportDate");
      CaseScenarioConst.UPDMaxEcoYearsPos = PhdAdoClass.GetOrdinal("UPDMaxEcoYears");
      CaseScenarioConst.UPDDiscountFactorPos = PhdAdoClass.GetOrdinal("UPDDiscountFactor");
      CaseScenarioConst.MinimumLifePos = PhdAdoClass.GetOrdinal("MinimumLife");
      CaseScenarioConst.ExtendedLifePos = PhdAdoClass.GetOrdinal("ExtendedLife");
      CaseScenarioConst.isRecompletionPos = PhdAdoClass.GetOrdinal("isRecompletion");
    }


    /// <summary>
    /// Shared body of the keyed reads; multiRows picks ReadMultiRows over ReadRows.
    /// </summary>
    private void doTheRead(bool multiRows = false) {
      bool conState = false;
      // Takes lockObj and then ordinalLock, the same order as getAll, so two readers cannot each
      // hold one lock while waiting for the other.
      lock (lockObj) lock (ordinalLock) {
        WorkList.Clear();
        try {
          conState = OpenConn();

          if (multiRows) {
            ReadMultiRows();
          } else {
            ReadRows();
          }
        } catch (Exception ex) {
          throw new Exception("Unable to read the CaseScenario table.", ex);
        } finally {
          CloseConn(conState);
        }
      }
    }

    private void setupSqlStatements() {
      TableName = "CaseScenario";

      buildTableSchema();

      // Creates the sequence generator starting from -1.
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    // *************************************************************************
    //
    // Protected methods
    //
    // *************************************************************************
    /// <summary>
    /// This is where Item added to internal table events are handled (named ListAdd).
    /// This method handles the actual "firing" of the phd events using the phd event
    /// framework.  You need to fire corp/base on the phd event registry and optionally
    /// the data event registry.
    /// </summary>
    protected override void ListAddEventHandler(object sender, CaseScenarioStruc data) {
      // Fires the Added event with the list name as context and marks the list dirty.
      PhdDbEventArgs<CaseScenarioStruc> args = new PhdDbEventArgs<CaseScenarioStruc>(data, "CaseScenarioList");
      evMgr.Fire<CaseScenarioEvEnum, PhdDbEventArgs<CaseScenarioStruc>>(CaseScenarioEvEnum.CaseScenarioListAdded, this, args);
      workList.ListDirty = true;
    }


    /// <summary>
    /// This is where Item changed in internal table events are handled (named ListChange).
    /// This method handles the actual "firing" of the phd events using the phd event
    /// framework.  You need to fire corp/base on the phd event registry and optionally
    /// the data event registry.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, CaseScenarioStruc data) {
      PhdDbEventArgs<CaseScenarioStruc> args = new PhdDbEventArgs<CaseScenarioStruc>(data, "CaseScenarioList");
      evMgr.Fire<CaseScenarioEvEnum, PhdDbEventArgs<CaseScenarioStruc>>(CaseScenarioEvEnum.CaseScenarioListChanged, this, args);
      // A row changed to Delete status is moved to the deleted list, which DeleteByPk drains on
      // the next setAll.
      if (data.Status == RecordStatus.Delete) {
        base.WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    /// <summary>
    /// This is where Item deleted from internal table events are handled (named ListDelete).
    /// This method handles the actual "firing" of the phd events using the phd event
    /// framework.  You need to fire corp/base on the phd event registry and optionally
    /// the data event registry.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, CaseScenarioStruc data) {
      PhdDbEventArgs<CaseScenarioStruc> args = new PhdDbEventArgs<CaseScenarioStruc>(data, "CaseScenarioList");
      // Fires the Deleted event and marks the list dirty; unlike the change handler, it does not
      // move the row to the deleted list.
      evMgr.Fire<CaseScenarioEvEnum, PhdDbEventArgs<CaseScenarioStruc>>(CaseScenarioEvEnum.CaseScenarioListDeleted, this, args);
      workList.ListDirty = true;
    }

    protected void buildTableSchema() {
      // Describes the in-memory CaseScenario data table column by column; the third argument is
      // passed only for CaseScenarioId.
      createDataTable("CaseScenario");

      buildTableSchema("CaseScenarioId", "int", true);
      buildTableSchema("ProjProjectId", "int");
      buildTableSchema("CorpScenarioId", "int");
      buildTableSchema("CaseCaseId", "int");
      buildTableSchema("Deleted", "bool");
      buildTableSchema("ModelPhaseConfigurationId", "int");
      buildTableSchema("ExcludeSum", "bool");
      buildTableSchema("ExcludeVol", "bool");
      buildTableSchema("ExcludeCash", "bool");
      buildTableSchema("CorpLinkId", "int");
      buildTableSchema("ECLDate", "DateTime");
      buildTableSchema("KillDate", "DateTime");
      buildTableSchema("StartDate", "DateTime");
      buildTableSchema("CaseDiscountFactor", "double");
      buildTableSchema("MaxEcoYears", "int");
      buildTableSchema("EcoStatus", "int");
      buildTableSchema("CaseAttributes", "int");
      buildTableSchema("EclDateLinkId", "int");
      buildTableSchema("KillDateLinkId", "int");
      buildTableSchema("StartDateLinkId", "int");
      buildTableSchema("LifeOption", "int");
      buildTableSchema("MinimumLife", "int");
      buildTableSchema("ExtendedLife", "int");
      buildTableSchema("RowAction", "int");
    }

    internal void fillWorkStruct(IPhdAdo ado) {
      IPhdAdo oldAdo = PhdAdoClass;

      PhdAdoClass = ado; 
      PhdAdoClass = oldAdo;
    }

    /// <summary>
    /// The parameter hides the inherited PhdAdoClass, so the check runs on the caller's connection.
    /// The connection is opened only if it is not already open and is closed only if this method
    /// opened it.
    /// </summary>
    internal bool doesScenarioExist(IPhdAdo PhdAdoClass, int scenId) {
      bool retVal = false;
      bool stateChanged = false;

      if (PhdAdoClass.State != ConnectionState.Open) {
        PhdAdoClass.openConnection();
        stateChanged = true;
      }
      try {
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
        // A count above zero means the corporate scenario exists; a count of zero returns false.
        if (PhdAdoClass.ExecuterScalar<int>("select count(cs.CorpScenarioId) from Corp.Scenario cs where (cs.CorpScenarioId = @InScenId);",
          CommandType.Text) > 0) {
          retVal = true;
        }

      } catch (Framework.Dal.PhdDbException err) {
        throw new Framework.Dal.PhdDbException(err.Message);
      } finally {
        if(stateChanged)
          PhdAdoClass.closeConnection();
      }
      return retVal;

    }
  }
}
