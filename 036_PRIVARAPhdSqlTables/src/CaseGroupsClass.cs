/*
 * Loads and saves case-group property rows for the current user's scenario through stored
 * procedures, and keeps them in the work list inherited from the base table. Reads run PrepRead to
 * pick the all-parents or single-case procedure, then OpenConn and ExecuteReader. PrimeOrdinals
 * then stores column positions in static CaseGroupConst fields, and fillWorkStruct builds one row
 * at a time; aggregate-unit allocation options come from later result sets. Saves go through
 * setAll or setById, which delete or upsert each row and then write aggregate-unit options as a
 * table-valued parameter. Before an upsert, checkCaseEconStatus may reset related cases between
 * GEL and non-GEL types, or refuse the save when duplicate cases are reported. Saves and the
 * connection swap in getByCaseId(int, IPhdAdo) take lockObj; getAll, getByCaseId(int) and the
 * parent readers run without it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// Rows are CaseGroupPropertyStruc values held in the inherited workList, and workStruct is the
  /// scratch row that the readers fill before adding it.
  /// </summary>
  public class CaseGroupsClass : phdSqlBaseTable<CaseGroupPropertyStruc>
  {
    /// <summary>
    /// One lock object per instance, so the shared singleton and each instance made by
    /// CaseGroupsClassNewInstance serialize their saves separately.
    /// </summary>
    private Object lockObj;


    #region Standard Objects
    /// <summary>
    /// Built with the parameterless constructor; CaseGroupsClassNewInstance gives callers separate
    /// instances bound to a named DAL label instead.
    /// </summary>
    private static readonly CaseGroupsClass instance = new CaseGroupsClass();
    public SequenceGenerator seqGenerator;
    #endregion

    #region Get, Set, and New Statements

    /// <summary>
    /// Filled by checkCaseEconStatus with the cases that groups.compareEconomicTypes reports. It
    /// stays filled after a refused upsert so callers can show which cases clash, and it is set
    /// back to null when none are found.
    /// </summary>
    private List<duplicateGrpCases> dupCaseNames;

      public List<duplicateGrpCases> DupCaseNames
    {
        get 
        {
          // Lazy creation means readers get an empty list rather than null, including right after
          // checkCaseEconStatus has reset the field.
          if (dupCaseNames == null)
          {
            dupCaseNames = new List<duplicateGrpCases>();
          }

          return dupCaseNames; 
        }
    }

        /// <summary>Gets a reference to the One and Only CaseGroupsClass
        /// - from a Table Perspective.</summary>
        public static CaseGroupsClass CaseGroupsClassInstance
    {
      get { return instance; }
    }

    /// <summary>Returns a new instance of Class
    /// <c>CaseGroupsClass</c> using the supplied Connection string</summary>
    public static CaseGroupsClass CaseGroupsClassNewInstance(string dalLabel)
    {
      // Each call yields a fresh instance with its own lock, work list and AGU options table.
      return new CaseGroupsClass(dalLabel);
    }

    #endregion

    #region Private Support Data

    /// <summary>
    /// Source of the default project, scenario and case ids used by reads, blank placeholder rows
    /// and saves.
    /// </summary>
    private CurrentUserClass currentUser = CurrentUserClass.Instance;

    /// <summary>
    /// Created once by setupAGUTable and reused on every save; its rows are cleared before and
    /// after each write.
    /// </summary>
    private DataTable AGUOptionsTable;

    #endregion

    #region Constructors


    internal CaseGroupsClass()
    {
      setupSqlStatements();
      lockObj = new Object();
    }
    internal CaseGroupsClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new Object();
    }
    #endregion

    #region Public Functions

    public override phdBaseListCl<CaseGroupPropertyStruc> getAll()
    {
      bool connCreated = false;

      // PrepRead with no case id selects groups.LoadAllParentProperties for the current user's
      // scenario, and Clear empties the work list so the rows read replace the earlier ones.
      PrepRead();
      Clear();

      try
      {
        // The flag from OpenConn is handed to CloseConn in finally, so the close step runs even
        // when ReadRows throws.
        connCreated = OpenConn();
        ReadRows();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the dbo.GroupCaseProperty table.", ex);
      }
      finally
      {
        CloseConn(connCreated);
      }
      return workList;
    }

    /// <summary>Gets all rows meeting a certain where clause.</summary>
    public virtual phdBaseListCl<CaseGroupPropertyStruc> getByCaseId(int caseId, IPhdAdo ado)
    {
      phdBaseListCl<CaseGroupPropertyStruc> retList;

      // The caller's ado replaces PhdAdoClass only while the lock is held and is restored in
      // finally, even when the read throws. Other lockObj holders therefore never run against the
      // swapped connection.
      lock (lockObj)
      {
      IPhdAdo wrkAdo = this.PhdAdoClass;
      PhdAdoClass = ado;
      try
      {

      retList = this.getByCaseId(caseId);
      // A blank row takes its case id from currentUser, not from caseId. For example, a request
      // for case 42 with no stored row and current case 7 yields one cleared row with CaseId 7.
      if (retList.Count <= 0)
      {
        workStruct = new CaseGroupPropertyStruc();
        workStruct.Clear();
        workStruct.CorpScenarioId = currentUser.ScenarioId;
        workStruct.CaseId = currentUser.CurrentCaseId;
        retList.Add(workStruct);
      }
      }
      finally
      {
        PhdAdoClass = wrkAdo;
      }
      }

      return retList;
    }

    public phdBaseListCl<CaseGroupPropertyStruc> getGroupParentData(int caseId)
    {
      // The results go into a new list, not into workList, so calling this leaves the table's
      // cached rows untouched.
      phdBaseListCl<CaseGroupPropertyStruc> retVal = new phdBaseListCl<CaseGroupPropertyStruc>();
      CaseGroupPropertyStruc localStruc = new CaseGroupPropertyStruc();

      bool connCreated = false;

      // A caseId of 0 makes PrepRead select groups.LoadAllParentProperties for the whole scenario
      // instead of one case.
      PrepRead(caseId);

      try
      {
        connCreated = OpenConn();
        PhdAdoClass.ExecuteReader();

        PrimeOrdinals();
        localStruc.Clear();
        // The same localStruc is refilled for every row and handed to AddFromRead each time. The
        // four later flags (blended ownership, die-before-GEL, sum daily, BOE allocations) are
        // never read here and keep whatever Clear left.
        while (PhdAdoClass.Read())
        {
          localStruc.CorpScenarioId = PhdAdoClass.GetInt32(CaseGroupConst.corpScenarioIdPos);
          localStruc.CaseId = PhdAdoClass.GetInt32(CaseGroupConst.caseIdPos);
          localStruc.SumPlot = (GroupTypesEnum)PhdAdoClass.GetByte(CaseGroupConst.sumPlotPos);
          localStruc.VolumeInterest = (VolumeInterestEnum)PhdAdoClass.GetByte(
          CaseGroupConst.volumeInterestPos);
          localStruc.VolumeGather = (GatherVolumeUntilEnum)PhdAdoClass.GetByte(CaseGroupConst.volumeGatherPos);
          localStruc.IncludeTestData = PhdAdoClass.GetBoolean(CaseGroupConst.includeTestDataPos);
          localStruc.EconomicLife = (EconomicLifeEnum)PhdAdoClass.GetByte(CaseGroupConst.economicLifePos);
          localStruc.CaseLife = (CaseLifeEnum)PhdAdoClass.GetByte(CaseGroupConst.caseLifePos);
          localStruc.DebugMode = PhdAdoClass.GetBoolean(CaseGroupConst.debugModePos);
          localStruc.NormalizeOn = (NormalizeOnEnum)PhdAdoClass.GetByte(CaseGroupConst.NormalizeOnPos);
          localStruc.BeginNormalization = (BeginNormalizationEnum)PhdAdoClass.GetByte(CaseGroupConst.BeginNormalizationPos);

          // ProjectId always comes from the current user; the reader's ProjectId column is not
          // used.
          localStruc.ProjectId = currentUser.ProjectId;
          retVal.AddFromRead(localStruc);
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Parent Group Case Property table.", ex);
      }
      finally
      {
        CloseConn(connCreated);
      }

      return retVal;
    }

    public CaseGroupPropertyStruc getGroupParentStruc(int caseId)
    {
      CaseGroupPropertyStruc retVal = new CaseGroupPropertyStruc();

      bool connCreated = false;

      // As in getGroupParentData, a caseId of 0 switches to the all-parents procedure, so several
      // rows may come back.
      PrepRead(caseId);

      try
      {
        connCreated = OpenConn();
        PhdAdoClass.ExecuteReader();

        PrimeOrdinals();
        retVal.Clear();
        // Each row overwrites retVal, so with several rows the last one decides the result. With
        // no rows the struct keeps the state from Clear.
        while (PhdAdoClass.Read())
        {
          retVal.CorpScenarioId = PhdAdoClass.GetInt32(CaseGroupConst.corpScenarioIdPos);
          retVal.CaseId = PhdAdoClass.GetInt32(CaseGroupConst.caseIdPos);
          retVal.SumPlot = (GroupTypesEnum)PhdAdoClass.GetByte(CaseGroupConst.sumPlotPos);
          // Only SumPlotAll parents return their settings. Any other group type is cleared again,
          // so the caller sees the same state as when no row was read.
          if (retVal.SumPlot == GroupTypesEnum.SumPlotAll)
            {
              retVal.VolumeInterest = (VolumeInterestEnum)PhdAdoClass.GetByte(
              CaseGroupConst.volumeInterestPos);
              retVal.VolumeGather = (GatherVolumeUntilEnum)PhdAdoClass.GetByte(CaseGroupConst.volumeGatherPos);
              retVal.IncludeTestData = PhdAdoClass.GetBoolean(CaseGroupConst.includeTestDataPos);
              retVal.EconomicLife = (EconomicLifeEnum)PhdAdoClass.GetByte(CaseGroupConst.economicLifePos);
              retVal.CaseLife = (CaseLifeEnum)PhdAdoClass.GetByte(CaseGroupConst.caseLifePos);
              retVal.DebugMode = PhdAdoClass.GetBoolean(CaseGroupConst.debugModePos);
              retVal.NormalizeOn = (NormalizeOnEnum)PhdAdoClass.GetByte(CaseGroupConst.NormalizeOnPos);
              retVal.BeginNormalization = (BeginNormalizationEnum)PhdAdoClass.GetByte(CaseGroupConst.BeginNormalizationPos);
              retVal.ProjectId = currentUser.ProjectId;
            }
          else
          {
                retVal.Clear();
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Parent Group Properties.", ex);
      }
      finally
      {
        CloseConn(connCreated);
      }

      return retVal;

    }
    /// <summary>Gets all rows meeting a certain where clause.</summary>
    public virtual phdBaseListCl<CaseGroupPropertyStruc> getByCaseId(int caseId)
    {
      bool connCreated = false;

      // Reads one case for the current user's scenario. Clear empties workList first, so the
      // returned list holds only this case, or the blank placeholder that ReadCaseRow adds.
      PrepRead(caseId);
      Clear();

      try
      {
        connCreated = OpenConn();
        ReadCaseRow();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Group Case Property table.", ex);
      }
      finally
      {
        CloseConn(connCreated);
      }
      return workList;
    }

    public virtual phdBaseListCl<CaseGroupPropertyStruc> getByCaseId(CaseGroupPropertyStruc struc)
    {
      // Only CaseId is taken from struc; the scenario still comes from currentUser inside
      // PrepRead.
      return this.getByCaseId(struc.CaseId);
    }

    /// <summary>Updates all modified rows and deletes all flagged for deletion.</summary>
    public override void setAll()
    {
      CaseGroupPropertyStruc localStruc = new CaseGroupPropertyStruc();

      bool connCreated = false;

      // The connection is opened with the transaction flag and closed with it in finally, so
      // deletes, upserts and AGU option writes for the whole list go through one
      // OpenConn/CloseConn pair.
      lock (lockObj)
      {
        try
        {
          connCreated = OpenConn(true);

          // Rows that ListChangeEventHandler saved to DeletedList are removed first, before the
          // live rows are walked.
          for (int i = 0; i < workList.DeletedList.Count; i++)
          {
            deleteByPk(workList.DeletedList[i]);
          }

          for (int i = 0; i < workList.Count; i++)
          {
            localStruc = workList[i];

            // Ids of zero or less count as unset and are filled from the current user before the
            // row is written.
            if (localStruc.ProjectId <= 0)
              localStruc.ProjectId = currentUser.ProjectId;

            if (localStruc.CorpScenarioId <= 0)
              localStruc.CorpScenarioId = currentUser.ScenarioId;

            if (localStruc.CaseId <= 0)
              localStruc.CaseId = currentUser.CurrentCaseId;

            // |1=Add|2=Update|3=Delete|0=Saved|}
            switch (localStruc.Status)
            {
              // Insert and Change both go through the upsert procedure. Storing localStruc back
              // into workList[i] keeps the Clean status that UpsertTable sets.
              case RecordStatus.Insert:
                {
                  UpsertTable(ref localStruc, PhdAdoClass);
                  workList[i] = localStruc;
                  break;
                }
              case RecordStatus.Change:
                {
                  UpsertTable(ref localStruc, PhdAdoClass);
                  workList[i] = localStruc;
                  break;
                }
              case RecordStatus.Delete:
                {
                  deleteByPk(localStruc);
                  break;
                }
            }
            // Closing the reader after each row lets the same PhdAdoClass run the next command.
            PhdAdoClass.CloseReader();

            // This runs for every row whatever its status, including Clean and Delete rows. It
            // writes only when the row is an aggregate unit with at least one option.
            updateAGUOptions(localStruc);
          }
        }
        catch (Exception ex)
        {
          // The transaction is marked as failed before CloseConn runs in finally. Callers receive
          // a plain Exception carrying only the message; the original is not attached as
          // InnerException.
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally
        {
          CloseConn(connCreated, true);
        }
      }
    }

    public virtual CaseGroupPropertyStruc setById(CaseGroupPropertyStruc struc, bool useTrans = false)
    {
      // A call with only a struct binds to the override below, because C# prefers the candidate
      // that needs no default argument. This overload is reached only when useTrans is passed
      // explicitly.
      bool connCreated = false;

      lock (lockObj)
      {
        try
        {
          connCreated = OpenConn(useTrans);

          // A group type of Empty means the case has no group row, so the row is deleted instead
          // of upserted.
          if (struc.SumPlot == GroupTypesEnum.Empty)
            deleteByPk(struc);
          else
            UpsertTable(ref struc, PhdAdoClass);

          if (struc.SumPlot == GroupTypesEnum.Empty)
            deleteByPk(struc);

          updateAGUOptions(struc);
        }
        catch (Exception ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally
        {
          CloseConn(connCreated, useTrans);
        }
      }

      // UpsertTable takes struc by ref, so the returned value carries the Clean status set on a
      // successful upsert.
      return struc;
    }

    public override CaseGroupPropertyStruc setById(CaseGroupPropertyStruc struc)
    {
      // Same flow as the overload above, but always inside a transaction.
      bool connCreated = false;

      lock (lockObj)
      { 
          try
          {
            connCreated = OpenConn(true);

            if (struc.SumPlot == GroupTypesEnum.Empty)
              deleteByPk(struc);
            else
              UpsertTable(ref struc, PhdAdoClass);

            if (struc.SumPlot == GroupTypesEnum.Empty)
                deleteByPk(struc);

            updateAGUOptions(struc);
          }
          catch (Exception ex)
          {
            PhdAdoClass.TransactionError = true;
            throw new Exception(ex.Message);
          }
          finally
          {
            CloseConn(connCreated, true);
          }
        }
    
      return struc;
    }
    #endregion

    #region Support Functionality

    private void deleteByPk(CaseGroupPropertyStruc struc)
    {
      // The delete is keyed on project, scenario and case. The ids are used as given; only setAll
      // fills missing ones from the current user first.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inProjId", struc.ProjectId);
      PhdAdoClass.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
      PhdAdoClass.AddInputParameter<int>("inCaseId", struc.CaseId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from Groups.CaseProperty where (ProjectId = @inProjID and CorpScenarioId = @inScenId and CaseId = @inCaseId);";
      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException ex)
      {
        // Only PhdDbException is rewrapped, keeping just its message; other exception types pass
        // through unchanged.
        throw new PhdDbException(ex.Message);
      }
    }

    private int SetupUpdate(CaseGroupPropertyStruc struc, IPhdAdo phdAdo)
    {
      // Parameters are rebuilt from scratch on each call so that nothing is left over from the
      // duplicate check or from GEL resets run earlier on the same phdAdo.
      phdAdo.clearParameters();

      if (struc.ProjectId <= 0)
        struc.ProjectId = currentUser.ProjectId;

      phdAdo.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
      phdAdo.AddInputParameter<int>("inCaseId", struc.CaseId);
      phdAdo.AddInputParameter<byte>("inSumPlot", (byte)struc.SumPlot);
      phdAdo.AddInputParameter<byte>("inVolumeInterest", (byte)struc.VolumeInterest);
      phdAdo.AddInputParameter<byte>("inVolumeGather", (byte)struc.VolumeGather);
      phdAdo.AddInputParameter<bool>("inIncludeTestData", struc.IncludeTestData);

      // For Multi-Unit cases (All and AGU), Economic Life is always set to GEL.
      if (struc.SumPlot == GroupTypesEnum.SumPlotAll || struc.SumPlot == GroupTypesEnum.AggregateUnitSumPlot)
       struc.EconomicLife = EconomicLifeEnum.GEL;

      phdAdo.AddInputParameter<byte>("inEconomicLife", (byte)struc.EconomicLife);
      phdAdo.AddInputParameter<byte>("inCaseLife", (byte)struc.CaseLife);
      phdAdo.AddInputParameter<bool>("inDebugMode", struc.DebugMode);
      phdAdo.AddInputParameter<byte>("inNormalizeOn", (byte)struc.NormalizeOn);
      phdAdo.AddInputParameter<byte>("inBeginNormalization", (byte)struc.BeginNormalization);
      phdAdo.AddInputParameter<bool>("inUseBlendedOwnership", struc.UseBlendedOwnership);
      phdAdo.AddInputParameter<bool>("inCasesCanDieBeforeTheGEL", struc.CasesCanDieBeforeTheGEL);
      phdAdo.AddInputParameter<bool>("inSumDaily", struc.SumDaily);
      phdAdo.AddInputParameter<bool>("inBOEAllocations", struc.BOEAllocations);
      // Rows written from this class always send inFromMerge as false.
      phdAdo.AddInputParameter<bool>("inFromMerge", false);
      phdAdo.AddOutputParameter<int>("outAutoId");
      // The output parameter is added last, so its index is Count - 1. With 16 inputs plus
      // outAutoId, Count is 17 and the index returned is 16.
      return phdAdo.Command.Parameters.Count - 1;
    }

    private int UpsertTable(ref CaseGroupPropertyStruc struc, IPhdAdo phdAdo)
    {
      // The economic-type check runs before any parameters are built. On refusal nothing is
      // upserted, and DupCaseNames lists the clashing cases.
      if (!checkCaseEconStatus(ref struc, phdAdo))
      {
        throw new Exception("Error Code -> 1477, Duplicate cases found in one or more Economic Groups.");
      }

      int outResult;

      int index = SetupUpdate(struc, phdAdo);
      // The index tells ExecuteNonQueryOut which parameter is the output, and outResult is what it
      // returns for that index.
      outResult = phdAdo.ExecuteNonQueryOut("groups.Upsert_CaseProperty",
                                            CommandType.StoredProcedure,
                                            index);
      // Clean is set only after the procedure has run without throwing, so a failed row keeps its
      // Insert or Change status.
      struc.Status = RecordStatus.Clean;

      return outResult;
    }

    private bool checkCaseEconStatus(ref CaseGroupPropertyStruc struc, IPhdAdo phdAdo)
    {
      bool retVal = true;
      bool getDups = false;

      // Only changed rows whose group type moved away from origSumPlot, the value captured by
      // fillWorkStruct, need the check. Inserts and unchanged types pass at once.
      if (struc.Status != RecordStatus.Change)
        return retVal;

      if (struc.origSumPlot == struc.SumPlot)
        return retVal;

      // Moving to GasOnly, NonGasBoe or OilAndNgl resets the related cases to non-GEL right away,
      // without a duplicate check. Moving to a limited type checks for duplicates only when the
      // old type was one of those three, so for example a change from OilOnly to SumPlotAll does
      // nothing here. Types in neither list, such as Empty, also do nothing.
      if (IsUnitEconNotLimited(struc.SumPlot))
      { 
          //GAS ONLY and BOE WITHOUT GAS cannot calculate commodity or ProCo Share or the unit can die
        setToNonGelType(ref struc, phdAdo);
      }
      else if (IsUnitEconLimited(struc.SumPlot))
      {
            //Check for duplicates only if new type allows unit to Die and previous did not allow a dieing case
          getDups = IsUnitEconNotLimited(struc.origSumPlot);
      }

      // Example: a change from GasOnly to SumPlotAll runs groups.compareEconomicTypes. Two
      // returned rows make this return false, and UpsertTable then throws error 1477; zero rows
      // reset the cases to GEL and let the save go on.
      if (getDups)
      {
        // A new list on each check, so names from an earlier failed save never mix with the
        // current result.
        dupCaseNames = new List<duplicateGrpCases>();
        phdAdo.clearParameters();
        phdAdo.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
        phdAdo.AddInputParameter<int>("inCaseId", struc.CaseId);

        phdAdo.CmdType = CommandType.StoredProcedure;
        phdAdo.CmdText = "groups.compareEconomicTypes";

        try
        {
          phdAdo.ExecuteReader();

          while (phdAdo.Read())
          {
              duplicateGrpCases dup = new duplicateGrpCases();

              dup.caseId = phdAdo.GetInt32(0);
              dup.caseName = phdAdo.GetString(1).Trim();                  
              dupCaseNames.Add(dup);
          }

          if (dupCaseNames.Count <= 0)
          {
            // The reader must be closed before setToGelType runs a command on the same phdAdo. The
            // close in finally runs again on every path.
            phdAdo.CloseReader();
            setToGelType(ref struc, phdAdo);
          }
        }
        catch (Exception ex)
        {
          // Marks the surrounding transaction as failed, then wraps the error with the original as
          // InnerException.
          phdAdo.TransactionError = true;
          throw new Exception("Check for duplicate economic cases failed.", ex);
        }
        finally
        {
          phdAdo.CloseReader();
        }

        if (dupCaseNames.Count > 0)
          retVal = false;
        else
        {  
            // On success the field is reset, and the DupCaseNames getter then hands out a fresh
            // empty list.
            dupCaseNames = null;
        }

      }

      return retVal;
    }

    private bool setToGelType(ref CaseGroupPropertyStruc struc, IPhdAdo phdAdo)
    {
      bool retVal = true;

      // Both reset procedures are keyed on scenario and case only. A failure is rethrown, and its
      // outer handler in setAll or setById marks the transaction.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
      phdAdo.AddInputParameter<int>("inCaseId", struc.CaseId);

      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "groups.setToGelType";

      try
      {
        phdAdo.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to reset the cases to a GEL type.", ex);
      }

      return retVal;
    }

    private bool setToNonGelType(ref CaseGroupPropertyStruc struc, IPhdAdo phdAdo)
    {
      bool retVal = true;

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", struc.CorpScenarioId);
      phdAdo.AddInputParameter<int>("inCaseId", struc.CaseId);

      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "groups.setToNonGelType";

      try
      {
        phdAdo.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to reset the cases to a non-gel type.", ex);
      }

      return retVal;
    }

    /// <summary>
    /// The three types for which checkCaseEconStatus resets the related cases to non-GEL.
    /// </summary>
    private bool IsUnitEconNotLimited(GroupTypesEnum grpType)
    {
      bool retVal = false;

      if ((grpType == GroupTypesEnum.GasOnly || 
            grpType == GroupTypesEnum.NonGasBoe || 
            grpType == GroupTypesEnum.OilAndNgl))
          retVal = true;

      return retVal;
    }

    /// <summary>
    /// The five types whose selection, coming from a non-GEL type, triggers the duplicate check and
    /// a GEL reset.
    /// </summary>
    private bool IsUnitEconLimited(GroupTypesEnum grpType)
    {
      bool retVal = false;

      if (grpType == GroupTypesEnum.SumPlotAll || 
            grpType == GroupTypesEnum.AggregateUnitSumPlot || 
            grpType == GroupTypesEnum.OilOnly || 
            grpType == GroupTypesEnum.WithGasBoe || 
            grpType == GroupTypesEnum.NglOnly)
          retVal = true;

      return retVal;
    }

    /// <summary>
    /// Both branches take the scenario from currentUser, never from the caller. A caseId of 0 means
    /// all parent rows for that scenario, and any other value means that one case.
    /// </summary>
    private void PrepRead(int caseId = 0)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;

      if (caseId == 0)
      {
        PhdAdoClass.AddInputParameter<int>("inCorpScenId", currentUser.ScenarioId);
        PhdAdoClass.CmdText = "groups.LoadAllParentProperties";
      }
      else
      {
        PhdAdoClass.AddInputParameter<int>("inCorpScenId", currentUser.ScenarioId);
        PhdAdoClass.AddInputParameter<int>("inCaseId", caseId);
        PhdAdoClass.CmdText = "groups.LoadParentProperties";
      }
    }

    /// <summary>
    /// Reads every case row for the scenario. After the case rows it reads the following result
    /// sets for the allocation options of aggregate-unit rows, matched by scenario and case id,
    /// which are turned on when their sort number is above zero.
    /// </summary>
    private void ReadRows()
    {
      CaseGroupAllocationStruc allocStruc;
      
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();

      // The first result set holds the case rows. Each call to fillWorkStruct makes a new struct,
      // so the rows added stay distinct.
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
      }
      // Every later result set is read with the same four-column layout. Here isOn comes from the
      // sort number: 3 gives on, 0 or negative gives off. readAllocationOptions instead reads
      // column 4.
      while (PhdAdoClass.NextResultSet())
      {
        while (PhdAdoClass.Read())
        {
          allocStruc = new CaseGroupAllocationStruc();
          {
            allocStruc.scenarioId = PhdAdoClass.GetInt32(0);
            allocStruc.caseId = PhdAdoClass.GetInt32(1);
            allocStruc.rsvCatSortNumber = PhdAdoClass.GetInt32(2);
            allocStruc.subcatLabel = PhdAdoClass.GetString(3).Trim();
            if (allocStruc.rsvCatSortNumber > 0)
              allocStruc.isOn = true;
            else
              allocStruc.isOn = false;

            // An option row is added to every matching aggregate-unit case row; option rows that
            // match no loaded aggregate-unit row are dropped.
            for (int i = 0; i < workList.Count; i++)
            {
              if (workList[i].SumPlot == GroupTypesEnum.AggregateUnitSumPlot &&
                  workList[i].CaseId == allocStruc.caseId &&
                  workList[i].CorpScenarioId == allocStruc.scenarioId)
                workList[i].AGUnitOptions.Add(allocStruc);
            }
          }
        }
      }
      // An empty scenario still yields one cleared row for the current scenario and case, so
      // callers always get at least one entry.
      if (workList.Count <= 0)
      {
        workStruct = new CaseGroupPropertyStruc();
        workStruct.Clear();
        workStruct.CorpScenarioId = currentUser.ScenarioId;
        workStruct.CaseId = currentUser.CurrentCaseId;
        workList.Add(workStruct);
      }
    }

    private void ReadCaseRow()
    {
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();

      // Only the first row is read, since the procedure is queried for a single case.
      if (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
        // Allocation options are read only for aggregate-unit rows, and only from the next result
        // set.
        if (workStruct.SumPlot == GroupTypesEnum.AggregateUnitSumPlot)
        {
          if (PhdAdoClass.NextResultSet())
          {
            readAllocationOptions();
          }
        }
      }

      if (workList.Count <= 0)
      {
        workStruct = new CaseGroupPropertyStruc();
        workStruct.Clear();
        workStruct.CorpScenarioId = currentUser.ScenarioId;
        workStruct.CaseId = currentUser.CurrentCaseId;
        workList.Add(workStruct);
      }
    }

    private void readAllocationOptions()
    {
      CaseGroupAllocationStruc allocStruc;

      // Options go onto workStruct, which is the row that ReadCaseRow has just filled. This must
      // run right after fillWorkStruct, before anything replaces workStruct.
      while (PhdAdoClass.Read())
      {
        allocStruc = new CaseGroupAllocationStruc();
        
        allocStruc.scenarioId = PhdAdoClass.GetInt32(0);
        allocStruc.caseId = PhdAdoClass.GetInt32(1);
        allocStruc.rsvCatSortNumber = PhdAdoClass.GetInt32(2);
        allocStruc.subcatLabel = PhdAdoClass.GetString(3).Trim();

        // Column 4 equal to 1 means on, and any other value means off. ReadRows decides the same
        // flag from the sort number instead.
        if (PhdAdoClass.GetInt32(4) == 1)
          allocStruc.isOn = true;
        else
          allocStruc.isOn = false;

        workStruct.AGUnitOptions.Add(allocStruc);
      }
    }

    protected override void fillWorkStruct()
    {
      workStruct = new CaseGroupPropertyStruc();
      workStruct.CorpScenarioId = PhdAdoClass.GetInt32(CaseGroupConst.corpScenarioIdPos);
      workStruct.CaseId = PhdAdoClass.GetInt32(CaseGroupConst.caseIdPos);
      workStruct.SumPlot = (GroupTypesEnum)PhdAdoClass.GetByte(CaseGroupConst.sumPlotPos);
      // This snapshot of the stored group type is what checkCaseEconStatus compares against when a
      // changed row is saved.
      workStruct.origSumPlot = workStruct.SumPlot;
      workStruct.VolumeInterest = (VolumeInterestEnum)PhdAdoClass.GetByte(
                                                      CaseGroupConst.volumeInterestPos);
      workStruct.VolumeGather = (GatherVolumeUntilEnum)PhdAdoClass.GetByte(
                                                   CaseGroupConst.volumeGatherPos);
      workStruct.IncludeTestData = PhdAdoClass.GetBoolean(CaseGroupConst.includeTestDataPos);
      workStruct.EconomicLife = (EconomicLifeEnum)PhdAdoClass.GetByte(CaseGroupConst.economicLifePos);
      workStruct.CaseLife = (CaseLifeEnum)PhdAdoClass.GetByte(CaseGroupConst.caseLifePos);
      workStruct.DebugMode = PhdAdoClass.GetBoolean(CaseGroupConst.debugModePos);
      workStruct.NormalizeOn = (NormalizeOnEnum)PhdAdoClass.GetByte(CaseGroupConst.NormalizeOnPos);
      workStruct.BeginNormalization = (BeginNormalizationEnum)PhdAdoClass.GetByte(CaseGroupConst.BeginNormalizationPos);
      workStruct.UseBlendedOwnership = PhdAdoClass.GetBoolean(CaseGroupConst.UseBlendedOwnershipPos);
      workStruct.CasesCanDieBeforeTheGEL = PhdAdoClass.GetBoolean(CaseGroupConst.CasesCanDieBeforeTheGELPos);
      workStruct.SumDaily = PhdAdoClass.GetBoolean(CaseGroupConst.SumDailyPos);
      workStruct.BOEAllocations = PhdAdoClass.GetBoolean(CaseGroupConst.BoeAllocationsPos);
      // ProjectId comes from the current user rather than from the row, and each row starts with
      // an empty options list.
      workStruct.ProjectId = currentUser.ProjectId;
      workStruct.AGUnitOptions = new phdBaseListCl<CaseGroupAllocationStruc>();
    }

    private void PrimeOrdinals()
    {
      // The positions go into static CaseGroupConst fields shared by every instance. This must run
      // after ExecuteReader and before any Get call that uses them, and every column named here
      // must be present in the result set being read.
      CaseGroupConst.projectIdPos = PhdAdoClass.GetOrdinal("ProjectId");
      CaseGroupConst.corpScenarioIdPos = PhdAdoClass.GetOrdinal("CorpScenarioId");
      CaseGroupConst.caseIdPos = PhdAdoClass.GetOrdinal("caseId");
      CaseGroupConst.sumPlotPos = PhdAdoClass.GetOrdinal("SumPlot");
      CaseGroupConst.volumeInterestPos = PhdAdoClass.GetOrdinal("VolumeInterest");
      CaseGroupConst.volumeGatherPos = PhdAdoClass.GetOrdinal("VolumeGather");
      CaseGroupConst.includeTestDataPos = PhdAdoClass.GetOrdinal("IncludeTestData");
      CaseGroupConst.economicLifePos = PhdAdoClass.GetOrdinal("EconomicLife");
      CaseGroupConst.caseLifePos = PhdAdoClass.GetOrdinal("CaseLife");
      CaseGroupConst.debugModePos = PhdAdoClass.GetOrdinal("DebugMode");
      CaseGroupConst.NormalizeOnPos = PhdAdoClass.GetOrdinal("NormalizeOn");
      CaseGroupConst.BeginNormalizationPos = PhdAdoClass.GetOrdinal("BeginNormalization");
      CaseGroupConst.UseBlendedOwnershipPos = PhdAdoClass.GetOrdinal("UseBlendedOwnership");
      CaseGroupConst.CasesCanDieBeforeTheGELPos = PhdAdoClass.GetOrdinal("CasesCanDieBeforeTheGEL");
      CaseGroupConst.SumDailyPos = PhdAdoClass.GetOrdinal("SumDaily");
      CaseGroupConst.BoeAllocationsPos = PhdAdoClass.GetOrdinal("BoeAllocations");
    }

    private void setupSqlStatements()
    {
      // Runs from both constructors, so every instance has its table id, local schema and sequence
      // generator before use.
      this.TableId = TableIdCl.TableId("dbo.GroupCaseProperty");
      TableName = "dbo.GroupCaseProperty";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    private void updateAGUOptions(CaseGroupPropertyStruc struc)
    {
      // Only aggregate-unit rows carry allocation options. A row with an empty options list makes
      // no call at all.
      if (struc.SumPlot == GroupTypesEnum.AggregateUnitSumPlot)
      {
        setupAGUTable();
        
        fillAGUOptionsTable(struc);

        if (AGUOptionsTable.Rows.Count > 0)
        {
            writeAGUOptions();
            AGUOptionsTable.Rows.Clear();
        }
      }
    }

    private void writeAGUOptions()
    {
      PhdAdoClass.clearParameters();

      // The DataTable is sent as a table-valued parameter of type groups.AGUSubCategory. Its
      // column order of scenario, case, isOn and sort number has to match that type, and
      // subcatLabel is not sent.
      PhdAdoClass.AddTableParameterByType("inTable", "groups.AGUSubCategory", AGUOptionsTable);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "groups.upsert_AGUOptions";
      PhdAdoClass.ExecuteNonQuery();
      PhdAdoClass.CloseReader();
    }

    private void fillAGUOptionsTable(CaseGroupPropertyStruc struc)
    {
      DataRow workRow = null;

      for (int i = 0; i < struc.AGUnitOptions.Count; i++)
      {
        workRow = AGUOptionsTable.NewRow();
        // The indexes follow the column order built in setupAGUTable, with isOn placed before the
        // sort number.
        workRow[0] = struc.AGUnitOptions[i].scenarioId;
        workRow[1] = struc.AGUnitOptions[i].caseId;
        workRow[2] = struc.AGUnitOptions[i].isOn;
        workRow[3] = struc.AGUnitOptions[i].rsvCatSortNumber;
        AGUOptionsTable.Rows.Add(workRow);
      }
    }

    private void setupAGUTable()
    {
        // Columns are defined only on the first call; later calls just drop rows left from an
        // earlier save.
        if (AGUOptionsTable == null)
        {
            AGUOptionsTable = new DataTable();

            DataColumn col = new DataColumn("scenarioId", typeof(int));
            AGUOptionsTable.Columns.Add(col);
            col = new DataColumn("caseId", typeof(int));
            AGUOptionsTable.Columns.Add(col);
            col = new DataColumn("isOn", typeof(bool));
            AGUOptionsTable.Columns.Add(col);
            col = new DataColumn("subcatSortNumber", typeof(int));
            AGUOptionsTable.Columns.Add(col);
        }
        else
            AGUOptionsTable.Rows.Clear();
    }
    #endregion

    #region Event Handlers

    /// <summary>Protected override for handling Adding a row.</summary>
    protected override void ListAddEventHandler(object sender, CaseGroupPropertyStruc data)
    {
      // Each list event raises the matching CaseGroupsPropertyEvEnum event and then marks the list
      // dirty.
      PhdDbEventArgs<CaseGroupPropertyStruc> evnt
        = new PhdDbEventArgs<CaseGroupPropertyStruc>(data, "GroupCasePropertyList");

      evMgr.Fire(CaseGroupsPropertyEvEnum.GroupCasePropertyListAdded, this, evnt);
      workList.ListDirty = true;

    }

    /// <summary>Protected override for handling Changing a row.</summary>
    protected override void ListChangeEventHandler(object sender, CaseGroupPropertyStruc data)
    {
      PhdDbEventArgs<CaseGroupPropertyStruc> evnt
        = new PhdDbEventArgs<CaseGroupPropertyStruc>(data, "GroupCasePropertyList");

      evMgr.Fire(CaseGroupsPropertyEvEnum.GroupCasePropertyListChanged, this, evnt);

      // Rows flagged for deletion are copied to DeletedList, which setAll deletes before it saves
      // the remaining rows.
      if (data.Status == RecordStatus.Delete)
        base.WorkList.saveToDeleted(data);

      workList.ListDirty = true;

    }

    /// <summary>Protected override for handling Deleting a row.</summary>
    protected override void ListDeleteEventHandler(object sender, CaseGroupPropertyStruc data)
    {
      PhdDbEventArgs<CaseGroupPropertyStruc> evnt
        = new PhdDbEventArgs<CaseGroupPropertyStruc>(data, "GroupCasePropertyList");

      evMgr.Fire(CaseGroupsPropertyEvEnum.GroupCasePropertyListDeleted, this, evnt);
      workList.ListDirty = true;
    }
    #endregion

    #region Build Table Schema
    /// <summary>Defined the data table on the local client for storing
    /// the table information.</summary>
    protected void buildTableSchema()
    {
      // Defines ten local columns ending with RowAction. The reads and saves in this class use
      // stored-procedure parameters and reader ordinals, not this table.
      createDataTable("GroupCaseProperty");

      buildTableSchema("CorpScenarioId", "int");
      buildTableSchema("CaseId", "int");
      buildTableSchema("SumPlot", "byte");
      buildTableSchema("VolumeInterest", "byte");
      buildTableSchema("VolumeGather", "byte");
      buildTableSchema("IncludeTestData", "bool");
      buildTableSchema("EconomicLife", "byte");
      buildTableSchema("CaseLife", "byte");
      buildTableSchema("DebugMode", "bool");
      buildTableSchema("RowAction", "int");
    }
    #endregion

  }
}
