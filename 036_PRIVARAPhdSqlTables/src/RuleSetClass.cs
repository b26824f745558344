/*
 * Reads rule sets together with their nested indicators and rules, and writes changes to that
 * three-level hierarchy back to the PhdRules.Imp tables. Reading streams rule-set headers through
 * PhdAdoClass. For each header it opens a second command for indicators and, inside that, a third
 * for rules, while the outer readers stay open. Column positions are looked up by name into the
 * ordinal fields just before each result set is consumed, and the fill methods depend on that
 * order. Writing walks each record's Status (Insert, Change, Delete, Clean) top-down, so parents
 * get their ids before children copy them in. All writes run under lockObj and leave the
 * connection as they found it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.PhdSql.Tables {
  public class RuleSetClass : phdSqlBaseTable<RuleSetStruc> {
    static readonly RuleSetClass instance = new RuleSetClass();
    #region I/O Properties
    /// <summary>
    /// Ordinals for the rule-set header reader, set by PrimeOrdinals after the header query runs
    /// and read by fillWorkStruct.
    /// </summary>
    internal Int32 RuleSetIdPos;
    internal Int32 LabelPos;
    internal Int32 SignaturePos;
    internal Int32 StringDelimiterPos;
    internal Int32 SeparatorPos;
    internal Int32 ExtensionPos;
    internal Int32 SubStartPos;
    internal Int32 SubLengthPos;

    /// <summary>
    /// Indicator ordinals, reset by PrimeIndicatorOrdinals each time an indicator reader opens;
    /// fillIndicatorStruc reads them.
    /// </summary>
    internal Int32 IndicatorIdPos;
    internal Int32 IndicatorLabelPos;
    internal Int32 IndicatorRuleSetIdPos;

    /// <summary>
    /// Rules ordinals, reset by PrimeRulesOrdinals for each rules reader and used by
    /// fillRulesStruc.
    /// </summary>
    internal Int32 RulesIdPos;
    internal Int32 RulesIndicatorIdPos;
    internal Int32 RulesActionItemIdPos;
    internal Int32 RulesActionSequencePos;
    internal Int32 RulesLinePositionPos;
    internal Int32 RulesActionItemLabelPos;
    internal Int32 RulesAppendPos;

    /// <summary>
    /// Serializes setAll and setById on this instance; a separate instance from
    /// RuleSetClassNewInstance has its own lock.
    /// </summary>
    object lockObj;

    public SequenceGenerator seqGenerator;
    #endregion


    #region Constructors
    public static RuleSetClass RuleSetClassInstance {
      get {
        return instance;
      }
    }
    /// <summary>
    /// Unlike the shared instance, each call builds a new object on the connection chosen by
    /// dalLabel, with its own list, lock and ordinals.
    /// </summary>
    public static RuleSetClass RuleSetClassNewInstance(string dalLabel) {
      return new RuleSetClass(dalLabel);
    }
    internal RuleSetClass() {
      setupSqlStatements();
      lockObj = new object();
    }
    internal RuleSetClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion

    #region IPhdSqlTable Interface Methods
    /// <summary>
    /// Replaces the list contents with every rule set, each loaded with its indicators and their
    /// rules. Any failure is wrapped with a table-specific message, and a connection opened here is
    /// closed.
    /// </summary>
    public override phdBaseListCl<RuleSetStruc> getAll() {
      bool isOpen = false;

      PrepRead();
      Clear();

      try {
        isOpen = OpenConn();
        ReadRows();
      }
      catch (Exception ex) {
        throw new Exception("Unable to read the Imp.RuleSet table.", ex);
      }
      finally {
        CloseConn(isOpen);
      }

      return workList;
    }
    /// <summary>
    /// Builds its own list from the extensions procedure and never touches workList. Column 0
    /// becomes Extension and column 1 Label, both trimmed; other fields keep their defaults.
    /// </summary>
    public phdBaseListCl<RuleSetStruc> ReadExtensionList() {
      phdBaseListCl<RuleSetStruc> workExtList = new phdBaseListCl<RuleSetStruc>();
      RuleSetStruc workExt;
      bool isOpen = false;

      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdText = "PhdRules.Imp.ReadExtensions";
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      try {
        isOpen = OpenConn();
        PhdAdoClass.ExecuteReader();
        while(PhdAdoClass.Read()) {
          workExt = new RuleSetStruc();
          workExt.Extension = PhdAdoClass.GetString(0).Trim();
          workExt.Label = PhdAdoClass.GetString(1).Trim();
          workExtList.AddFromRead(workExt);
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to read the Imp.RuleSet table.", ex);
      }
      finally {
        CloseConn(isOpen);
      }

      return workExtList;
    }
    public override phdBaseListCl<RuleSetStruc> getByLabel(RuleSetStruc struc) {
      return getByLabel(struc.Label);
    }
    /// <summary>
    /// Always returns workList. If a rule set with this label is already in the sorted list, no
    /// database call is made. Otherwise the matching rows are read and appended to whatever the
    /// list already holds, since Clear is not called.
    /// </summary>
    public phdBaseListCl<RuleSetStruc> getByLabel(string inLabel) {
      RuleSetStruc workStruc = new RuleSetStruc();
      bool isOpen = false;

      workStruc.Label = inLabel;
      // BinarySearch needs a sorted list. The probe carries only Label, so a match relies on the
      // struc's comparison using that field.
      workList.Sort();
      var foundPos = workList.BinarySearch(workStruc);
      if (foundPos >= 0) {
        workStruc = workList[foundPos];
        return workList;
      }

      // A non-empty label selects the by-label procedure in PrepRead.
      PrepRead(inLabel);
      try {
          isOpen = OpenConn();
          ReadRows();
      } catch (Exception ex) {
        throw new Exception("Unable to read the RuleSet table.", ex);
      } finally {
        CloseConn(isOpen);
      }

      // Sorting again places the newly appended rows in order, so later binary searches, including
      // findByLabel, stay valid.
      workList.Sort();
      workStruc.Label = inLabel;
      foundPos = workList.BinarySearch(workStruc);
      if (foundPos >= 0) {
        workStruc = workList[foundPos];
      } else {
        workStruc.Clear();
      }

      return workList;
    }
    public override void setAll() {
      RuleSetStruc workStruc = new RuleSetStruc();
      bool isOpen = false;

      lock (lockObj) {
        try {
          isOpen = OpenConn();

          // Deletes run first and remove Delete-status records from workList, so the loops below
          // only see records that still exist.
          DeleteByPk();
          for (int i = 0; i < workList.Count; i++) {
            workStruc = workList[i];
            if (workStruc.Status == RecordStatus.Change) {
              UpsertTable(ref workStruc, PhdAdoClass);
              writeIndicators(workStruc);
            }
          }
          // Inserts run after changes. Each insert's new RuleSetId is stored before
          // writeIndicators, which copies it into newly inserted indicators.
          for (int i = 0; i < workList.Count; i++) {
            workStruc = workList[i];
            if (workStruc.Status == RecordStatus.Insert) {
              workStruc.RuleSetId = UpsertTable(ref workStruc, PhdAdoClass);
              writeIndicators(workStruc);
            }
          }
          // Records already Clean are not rewritten themselves, but their indicators and rules may
          // still hold pending changes, so those are written here.
          for (int i = 0; i < workList.Count; i++) {
            workStruc = workList[i];
            if (workStruc.Status == RecordStatus.Clean) {
              writeIndicators(workStruc);
            }
          }
        } catch (Exception e) {
          // Any failure marks the shared transaction as failed and is rethrown with only its
          // message.
          PhdAdoClass.TransactionError = true;
          throw new Exception(e.Message);
        } finally {
          CloseConn(isOpen);
        }
      }
    }

    #region Grouped Data Methods - SetAll Helpers
    /// <summary>
    /// Gathers ids from both DeletedList and records still in the list with Delete status into one
    /// comma-separated string, e.g. "4, 7, 9". That string is deleted in one statement through
    /// DelimitedSplit.
    /// </summary>
    void DeleteByPk() {
      StringBuilder sb = new StringBuilder();

      for (int i = 0; i < workList.DeletedList.Count; i++) {
        if (sb.Length > 0) {
          sb.Append(", ");
        }
        sb.Append(workList.DeletedList[i].RuleSetId.ToString());
      }
      // Walks backwards so RemoveAt does not shift the next unvisited record into the current
      // slot.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (sb.Length > 0) {
            sb.Append(", ");
          }
          sb.Append(workList[i].RuleSetId.ToString());
          workList.RemoveAt(i);
        }
      }

      if (sb.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
        PhdAdoClass.CmdText = "delete from PhdRules.Imp.RuleSet" + Environment.NewLine +
          "          from PhdRules.Imp.RuleSet t " + Environment.NewLine +
          "          inner join PhdRules.dbo.DelimitedSplit(@idStr, ',') ds on " + Environment.NewLine +
          "            ds.Item = t.RuleSetId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
      // Cleared even when nothing was deleted, so the same ids are not sent again by a later
      // setAll.
      workList.DeletedList.Clear();
    }
    #endregion
    #endregion


    #region IPhdSqlOneTable Interface Methods
    /// <summary>
    /// This method acts as the entry point to the actions that cause the PhdRules
    /// and PhdRules.Imp tables to be updated. We use this to maintain transactional
    /// encapsulation.
    /// </summary>
    /// <param name="struc">
    /// Pointer to the poco to process. Also used to vet return value.
    /// </param>
    public RuleSetStruc setById(RuleSetStruc struc) {
      bool isOpen = false;

      lock (lockObj) {
        try {
          isOpen = OpenConn();
          switch (struc.Status) {
            case RecordStatus.Clean:
              writeIndicators(struc);
              break;
            case RecordStatus.Insert:
              struc.RuleSetId = UpsertTable(ref struc, PhdAdoClass);
              writeIndicators(struc);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              writeIndicators(struc);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }
        } catch (Exception e) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(e.Message);
        } finally {
          CloseConn(isOpen);
        }
      }
        
      return struc;
    }
    /// <summary>
    /// Handles one rule set's indicators. Ids from DeletedList and Delete-status indicators go into
    /// one batched delete after the loop. Inserted or changed indicators are upserted, and every
    /// surviving indicator has its rules written.
    /// </summary>
    private void writeIndicators(RuleSetStruc struc) {
      StringBuilder sb = new StringBuilder();
      IndicatorStruc indStruc;
      phdBaseListCl<IndicatorStruc> indList = struc.Indicators;

      for (int i = 0; i < indList.DeletedList.Count; i++) {
        if (sb.Length > 0) {
          sb.Append(", ");
        }
        sb.Append(indList.DeletedList[i].IndicatorId.ToString());
      }
      for (int i = 0; i < indList.Count; i++) {
        indStruc = indList[i];
        switch (indStruc.Status) {
          case RecordStatus.Clean:
            writeRules(indStruc);
            break;
          case RecordStatus.Insert:
            // New indicators take their parent's id, which an insert has already filled in, so the
            // foreign key points at the right rule set.
            indStruc.RuleSetId = struc.RuleSetId;
            indStruc.IndicatorId = UpsertIndicator(indStruc);
            writeRules(indStruc);
            break;
          case RecordStatus.Change:
            UpsertIndicator(indStruc);
            writeRules(indStruc);
            break;
          case RecordStatus.Delete:
            if (sb.Length > 0) {
              sb.Append(", ");
            }
            sb.Append(indStruc.IndicatorId.ToString());
            // The removed indicator's rules list is emptied in memory; only the indicator row
            // itself is deleted in the database.
            indStruc.rules.Clear();
            indList.RemoveAt(i);
            // Stepping i back after RemoveAt makes the next pass read the indicator that moved
            // into this slot.
            i--;
            break;
        }
      } 
      if (sb.Length > 0) {
        DeleteIndicators(sb);
      }
    }
    /// <summary>
    /// outAutoId is added last, so Parameters.Count - 1 is its position. The returned id is used
    /// only for inserts.
    /// </summary>
    private int UpsertIndicator(IndicatorStruc struc) {

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inIndicatorId", struc.IndicatorId);
      PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
      PhdAdoClass.AddInputParameter<int>("inRuleSetId", struc.RuleSetId);
      PhdAdoClass.AddOutputParameter<int>("outAutoId");

      var retVal = PhdAdoClass.ExecuteNonQueryOut("PhdRules.Imp.Upsert_Indicator", 
        CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;

      return retVal;
    }
    /// <summary>
    /// Takes the comma-separated id string built in writeIndicators and deletes all matching
    /// indicator rows in one statement, returning the affected row count.
    /// </summary>
    private int DeleteIndicators(StringBuilder sb) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
      PhdAdoClass.CmdText = "delete from PhdRules.Imp.Indicator" + Environment.NewLine +
        "          from PhdRules.Imp.Indicator t " + Environment.NewLine +
        "          inner join PhdRules.dbo.DelimitedSplit(@idStr, ',') ds on " + Environment.NewLine +
        "            ds.Item = t.IndicatorId; ";

      return PhdAdoClass.ExecuteNonQuery();
    }
    /// <summary>
    /// Deletes rules in DeletedList one at a time, then walks the current rules. Inserts take the
    /// indicator's id and get a new RulesId, changes are upserted, and Delete-status rules are
    /// deleted and removed. Clean rules are left as they are.
    /// </summary>
    private void writeRules(IndicatorStruc indStruc) {
      RulesStruc rStruc;

      for (int i = 0; i < indStruc.rules.DeletedList.Count; i++) {
        DeleteRules(indStruc.rules.DeletedList[i]);
      }
      for (int i = 0; i < indStruc.rules.Count; i++) {
        rStruc = indStruc.rules[i];
        switch (rStruc.Status) {
          case RecordStatus.Insert:
            rStruc.IndicatorId = indStruc.IndicatorId;
            rStruc.RulesId = UpsertRules(rStruc);
            break;
          case RecordStatus.Change:
            UpsertRules(rStruc);
            break;
          case RecordStatus.Delete:
            DeleteRules(rStruc);
            indStruc.rules.Remove(rStruc);
            // Remove shortens the list, so i is moved back to avoid skipping the rule that shifted
            // into this position.
            i--;
            break;
        }
      }
      // Cleared after its entries have been deleted, so a later write does not repeat those
      // deletes.
      indStruc.rules.DeletedList.Clear();
    }
    /// <summary>
    /// ActionLabel, which is filled when reading, is not among the parameters; only its id,
    /// ActionItemId, is written.
    /// </summary>
    private int UpsertRules(RulesStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inRulesId", struc.RulesId);
      PhdAdoClass.AddInputParameter<int>("inIndicatorId", struc.IndicatorId);
      PhdAdoClass.AddInputParameter<int>("inActionSequence", struc.ActionSequence);
      PhdAdoClass.AddInputParameter<int>("inLinePosition", struc.LinePosition);
      PhdAdoClass.AddInputParameter<int>("inActionItemId", struc.ActionItemId);
      PhdAdoClass.AddInputParameter<string>("inAppend", struc.Append);
      PhdAdoClass.AddOutputParameter<int>("outAutoId");

      var retVal = PhdAdoClass.ExecuteNonQueryOut("PhdRules.Imp.upsert_Rules",
        CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;

      return retVal;
    }
    private int DeleteRules(RulesStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inRulesId", struc.RulesId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from PhdRules.Imp.Rules where (RulesId = @inRulesId);";

      return PhdAdoClass.ExecuteNonQuery();
    }
    /// <summary>
    /// Removes the RuleSet row by its id only. Indicators and rules are not touched by this
    /// statement.
    /// </summary>
    private void deleteByPk(RuleSetStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inRuleSetId", struc.RuleSetId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from PhdRules.Imp.RuleSet where (RuleSetId = @inRuleSetId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (Exception e) {
        throw new Exception(e.Message);
      }

    }
    #endregion


    #region Private Methods
    /// <summary>
    /// The parameter names must match those of upsert_RuleSet. outAutoId is added last so
    /// UpsertTable can find it at Parameters.Count - 1.
    /// </summary>
    private void SetupUpdate(RuleSetStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inRuleSetId", struc.RuleSetId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<string>("inSignature", struc.Signature);
      phdAdo.AddInputParameter<string>("inStringDelimiter", struc.StringDelimiter); 
      phdAdo.AddInputParameter<string>("inSeparator", struc.Separator);
      phdAdo.AddInputParameter<string>("inExtension", struc.Extension);
      phdAdo.AddInputParameter<int>("inSubStart", struc.SubStart);
      phdAdo.AddInputParameter<int>("inSubLength", struc.SubLength);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }
    private Int32 UpsertTable(ref RuleSetStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(struc, phdAdo);

      var retVal = phdAdo.ExecuteNonQueryOut("PhdRules.Imp.upsert_RuleSet",
          CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;

      return retVal;
    }
    #region getAll Helpers
    /// <summary>
    /// An empty label, the default used by getAll, reads every rule set. Any other value passes it
    /// as inLabel to the by-label procedure.
    /// </summary>
    void PrepRead(string inLabel = "") {
      PhdAdoClass.clearParameters();
      if (inLabel != string.Empty) {
        PhdAdoClass.CmdText = "PhdRules.Imp.Read_RuleSetByLabel";
        PhdAdoClass.CmdType = CommandType.StoredProcedure;
        PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      } else {
        PhdAdoClass.CmdText = "PhdRules.Imp.Read_RuleSet";
        PhdAdoClass.CmdType = CommandType.StoredProcedure;
      } 
    }

    /// <summary>
    /// The header reader stays open while indicators are read for each row, so a separate command
    /// is needed. marsCmd is created once and reused for every header.
    /// </summary>
    void ReadRows() {

      // Set up readers, then read rule set headers
      System.Data.IDbCommand marsCmd = this.PhdAdoClass.MarsCmd();
      this.PhdAdoClass.ExecuteReader();
      // Header ordinals are primed after ExecuteReader because they are looked up on the open
      // result set.
      PrimeOrdinals();

      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
        readIndicators(workStruct, marsCmd);                // Get Indicators and their rules
      }
    }
    /// <summary>
    /// Runs the indicator procedure for one rule set on the reused command. For each indicator it
    /// reads the rules on a third command, because marsReader is still open at that point. Each
    /// indicator is added to the rule set's Indicators list, and failures are wrapped with a
    /// loading message.
    /// </summary>
    void readIndicators(RuleSetStruc rsStruc, IDbCommand marsCmd) {
      IDataReader marsReader;
      IndicatorStruc indStruc;
      IDbCommand marsSubCmd = PhdAdoClass.MarsCmd();

      SetupIndicatorParams(rsStruc.RuleSetId, marsCmd);
      marsCmd.CommandText = "phdRules.imp.readIndicators";
      marsCmd.CommandType = System.Data.CommandType.StoredProcedure;
      try {
        marsReader = marsCmd.ExecuteReader();
        // Primed per execution, since the ordinal fields are shared and the rules reader below
        // reprimes its own set.
        PrimeIndicatorOrdinals(marsReader);
        while (marsReader.Read()) {
          indStruc = fillIndicatorStruc(marsReader);
          rsStruc.Indicators.Add(indStruc);
          readRules(indStruc, marsSubCmd);
        }
        marsReader.Close();
      } catch (Exception e) {
        throw new Exception("Unable to load Rule Set Indicators.", e);
      }
    }
    void readRules(IndicatorStruc indStruc, IDbCommand marsCmd) {
      RulesStruc rulesStruc;
      IDataReader marsRulesReader;

      // The command is reused across indicators, so its parameters are cleared and rebuilt each
      // time before it runs.
      SetupRulesParams(indStruc.IndicatorId, marsCmd);
      marsCmd.CommandText = "phdRules.Imp.ReadRules";
      marsCmd.CommandType = System.Data.CommandType.StoredProcedure;
      try {
        marsRulesReader = marsCmd.ExecuteReader();
        PrimeRulesOrdinals(marsRulesReader);
        while (marsRulesReader.Read()) {
          rulesStruc = fillRulesStruc(marsRulesReader);
          indStruc.rules.Add(rulesStruc);
        }
        marsRulesReader.Close();
      } catch (Exception e) {
        throw new Exception("Unable to load Rule Set Indicators.", e);
      }
    }
    /// <summary>
    /// A fresh object per row, with a new empty Indicators list for readIndicators to fill. String
    /// columns are trimmed.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new RuleSetStruc();
      workStruct.RuleSetId = PhdAdoClass.GetInt32(RuleSetIdPos);
      workStruct.Label = PhdAdoClass.GetString(LabelPos).Trim();
      workStruct.Signature = PhdAdoClass.GetString(SignaturePos).Trim();
      workStruct.StringDelimiter = PhdAdoClass.GetString(StringDelimiterPos).Trim();
      workStruct.Separator = PhdAdoClass.GetString(SeparatorPos).Trim();
      workStruct.Extension = PhdAdoClass.GetString(ExtensionPos).Trim();
      workStruct.SubStart = PhdAdoClass.GetInt32(SubStartPos);
      workStruct.SubLength = PhdAdoClass.GetInt32(SubLengthPos);
      workStruct.Indicators = new phdBaseListCl<IndicatorStruc>();
    }
    private IndicatorStruc fillIndicatorStruc(IDataReader marsReader) {
      IndicatorStruc retStruc = new IndicatorStruc();
      retStruc.IndicatorId = marsReader.GetInt32(IndicatorIdPos);
      retStruc.Label = marsReader.GetString(IndicatorLabelPos).Trim();
      retStruc.RuleSetId = marsReader.GetInt32(IndicatorRuleSetIdPos);
      // Each indicator gets its own empty rules list, which readRules then fills.
      retStruc.rules = new phdBaseListCl<RulesStruc>();

      return retStruc;
    }
    private RulesStruc fillRulesStruc(IDataReader marsReader) {
      RulesStruc retStruc = new RulesStruc();

      retStruc.RulesId = marsReader.GetInt32(RulesIdPos);
      retStruc.IndicatorId = marsReader.GetInt32(RulesIndicatorIdPos);
      retStruc.ActionItemId = marsReader.GetInt32(RulesActionItemIdPos);
      retStruc.ActionSequence = marsReader.GetInt32(RulesActionSequencePos);
      retStruc.LinePosition = marsReader.GetInt32(RulesLinePositionPos);
      retStruc.ActionLabel = marsReader.GetString(RulesActionItemLabelPos).Trim();
      retStruc.Append = marsReader.GetString(RulesAppendPos).Trim();
      return retStruc;
    }

    /// <summary>
    /// Builds the parameter before clearing the command's list; SetupRulesParams clears first. Both
    /// leave the command holding one Int32 input parameter.
    /// </summary>
    private void SetupIndicatorParams(int rsId, IDbCommand marsCmd) {
      IDbDataParameter param = FillParameter(rsId, "@inRuleSetId", marsCmd);
      marsCmd.Parameters.Clear();
      marsCmd.Parameters.Add(param);
    }

    private void SetupRulesParams(int indId, IDbCommand marsCmd) {
      marsCmd.Parameters.Clear();
      IDbDataParameter param = FillParameter(indId, "@inIndicatorId", marsCmd);
      marsCmd.Parameters.Add(param);
    }

    /// <summary>
    /// Creates a parameter from the command's own provider, so it fits the connection that command
    /// uses.
    /// </summary>
    private IDbDataParameter FillParameter(int v, string label, IDbCommand marsCmd) {
      IDbDataParameter param = marsCmd.CreateParameter();
      param.DbType = DbType.Int32;
      param.Direction = System.Data.ParameterDirection.Input;
      param.Value = v;
      param.ParameterName = label;
      return param;
    }
    #endregion

    /// <summary>
    /// Returns true only when this call opened the connection, so nested calls inside an open
    /// connection leave it open.
    /// </summary>
    bool OpenConn() {
      bool isOpen = false;
      if(PhdAdoClass.State != System.Data.ConnectionState.Open) {
        PhdAdoClass.openConnection();
        isOpen = true;
      }
      return isOpen;
    }
    void CloseConn(bool opened) {
      if(opened && PhdAdoClass.State == System.Data.ConnectionState.Open) {
        PhdAdoClass.closeConnection();
      }
    }

    private void setupSqlStatements() {
      TableName = "RuleSet";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }
    /// <summary>
    /// Expects workList to be sorted by the same comparison, as getByLabel leaves it, and throws if
    /// the list is empty. A miss returns a new cleared struc, never null.
    /// </summary>
    public override RuleSetStruc findByLabel(RuleSetStruc idToFind) {
      Int32 posFound;
      RuleSetStruc workStruct = null;

      if (workList.Count <= 0) {  //error condition
        throw new Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
      }

      posFound = workList.BinarySearch(idToFind);
      if (posFound >= 0) {
        workStruct = workList[posFound];
      } else {
        workStruct = new RuleSetStruc();
        workStruct.Clear();
      }
      return workStruct;
    }
    private void PrimeOrdinals() {

      RuleSetIdPos = PhdAdoClass.GetOrdinal("RuleSetId");
      LabelPos = PhdAdoClass.GetOrdinal("Label");
      SignaturePos = PhdAdoClass.GetOrdinal("Signature");
      StringDelimiterPos = PhdAdoClass.GetOrdinal("StringDelimiter");
      SeparatorPos = PhdAdoClass.GetOrdinal("Separator");
      ExtensionPos = PhdAdoClass.GetOrdinal("Extension");
      SubStartPos = PhdAdoClass.GetOrdinal("SubStart");
      SubLengthPos = PhdAdoClass.GetOrdinal("SubLength");
    }
    private void PrimeIndicatorOrdinals(IDataReader marsReader) {
      IndicatorIdPos = marsReader.GetOrdinal("IndicatorId");
      IndicatorLabelPos = marsReader.GetOrdinal("Label");
      IndicatorRuleSetIdPos = marsReader.GetOrdinal("RuleSetId");
    }
    private void PrimeRulesOrdinals(IDataReader marsReader) {
      RulesIdPos = marsReader.GetOrdinal("RulesId");
      RulesIndicatorIdPos = marsReader.GetOrdinal("IndicatorId");
      RulesActionItemIdPos = marsReader.GetOrdinal("ActionItemId");
      RulesActionSequencePos = marsReader.GetOrdinal("ActionSequence");
      RulesLinePositionPos = marsReader.GetOrdinal("LinePosition");
      RulesActionItemLabelPos = marsReader.GetOrdinal("ActionItemLabel");
      RulesAppendPos = marsReader.GetOrdinal("Append");
    }
    #endregion

    /// <summary>
    /// Each list handler fires the matching RuleSet event tagged "RuleSetList" and marks the list
    /// dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, RuleSetStruc data) {
      PhdDbEventArgs<RuleSetStruc> wrkData = new PhdDbEventArgs<RuleSetStruc>(data, "RuleSetList");
      evMgr.Fire(RuleSetEvEnum.RuleSetListAdded, this, wrkData);
      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(object sender, RuleSetStruc data) {
      PhdDbEventArgs<RuleSetStruc> wrkData = new PhdDbEventArgs<RuleSetStruc>(data, "RuleSetList");
      evMgr.Fire(RuleSetEvEnum.RuleSetListChanged, this, wrkData);
      // A record changed to Delete status is also saved to the deleted list, where DeleteByPk
      // picks up its id on the next setAll.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }
    protected override void ListDeleteEventHandler(object sender, RuleSetStruc data) {
      PhdDbEventArgs<RuleSetStruc> wrkData = new PhdDbEventArgs<RuleSetStruc>(data, "RuleSetList");
      evMgr.Fire(RuleSetEvEnum.RuleSetListDeleted, this, wrkData);
      workList.ListDirty = true;
    }
    /// <summary>
    /// Describes the in-memory table for RuleSet with a trailing RowAction column; its column set
    /// differs from the fields read in fillWorkStruct.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("RuleSet");
      buildTableSchema("RuleSetId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("Signature", "string");
      buildTableSchema("Indicator", "string");
      buildTableSchema("Separator", "string");
      buildTableSchema("Extension", "string");
      buildTableSchema("SubStart", "int");
      buildTableSchema("SubLength", "int");
      buildTableSchema("RowAction", "int");
    }
  }
}
