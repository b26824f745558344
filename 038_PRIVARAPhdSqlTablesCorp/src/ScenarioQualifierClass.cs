/*
 * Loads corporate scenarios from the database, each with its qualifier links grouped by qualifier
 * type, and keeps them in the inherited workList as a three-level tree: scenario, then qualifier
 * types, then qualifier links. Reads always run PrepRead to build the query and then ReadRows,
 * which primes the column ordinals and folds the flat joined rows into that tree. InsertLinkAt,
 * RemoveLinkAt and MoveFromTo edit the in-memory link lists and set record statuses. setById then
 * saves one scenario with one statement per link, while SetAllLinks sends every cached link to a
 * stored procedure as a single table parameter. The two label handlers keep cached labels in step
 * with renames raised elsewhere.
 */
using System;
using System.Data;
using System.Collections.Generic;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class ScenarioQualifierClass : phdSqlBaseTable<ScenarioQualifierStruc> {
    /// <summary>
    /// Shared instance built with the parameterless constructor; ScenarioQualifierClassNewInstance
    /// instead returns a separate instance bound to the given DAL label, with its own cache and
    /// lock.
    /// </summary>
    private static readonly ScenarioQualifierClass instance = new ScenarioQualifierClass();
    public static ScenarioQualifierClass ScenarioQualifierClassInstance { get { return instance; } }
    public static ScenarioQualifierClass ScenarioQualifierClassNewInstance(string dalLabel) { return new ScenarioQualifierClass(dalLabel); }

    /// <summary>
    /// Reader column ordinals, refilled by PrimeOrdinals on every read; they are only valid for the
    /// reader that ReadRows has just opened.
    /// </summary>
    int CorpScenarioIdPos;
    int LabelPos;
    int AbbrPos;
    int DoNotDeletePos;
    int QualLinkScenarioIdPos;
    int CorpQualifierIdPos;
    int CorpQualifierTypeIdPos;
    int QualifierSequencePos;
    int QualifierLabelPos;
    int QualifierTypeLabelPos;
    int QualifierAbbrPos;
    int SysIdPos;

    /// <summary>
    /// These names must match the column aliases in PrepRead's select, because PrimeOrdinals looks
    /// the columns up by name.
    /// </summary>
    const string CorpScenarioIdLbl = "CorpScenarioId";
    const string LabelLbl = "Label";
    const string AbbrLbl = "Abbr";
    const string DoNotDeleteLbl = "DoNotDelete";

    const string QualLinkScenarioIdLbl = "QualLinkScenarioId";
    const string CorpQualifierIdLbl = "CorpQualifierId";
    const string CorpQualifierTypeIdLbl = "CorpQualifierTypeId";
    const string QualifierSequenceLbl = "QualifierSequence";
    const string QualifierLabelLbl = "QualifierLabel";
    const string QualifierTypeLabelLbl = "QualifierTypeLabel";
    const string QualifierAbbrLbl = "QualifierAbbr";
    const string SysIdLbl = "SysId";

    /// <summary>
    /// Per-instance lock; only setById takes it, so saves through one instance run one at a time.
    /// </summary>
    object lockObj;

    public SequenceGenerator seqGenerator;

    internal ScenarioQualifierClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Uses the given data-access object in place of the one the base constructor would supply.
    /// </summary>
    internal ScenarioQualifierClass(IPhdAdo ado) {
      setupSqlStatements();
      lockObj = new object();
      PhdAdoClass = ado;
    }

    internal ScenarioQualifierClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Clear empties the cache before the read, so the result reflects only the database. PrepRead
    /// is called with no label, which selects every scenario. Any read failure is wrapped with a
    /// table-specific message, and the connection is closed with the flag OpenConn returned.
    /// </summary>
    public override phdBaseListCl<ScenarioQualifierStruc> getAll() {
      bool connOpenedLocally = false;

      PrepRead();
      Clear();

      try {
        connOpenedLocally = OpenConn(false);

        ReadRows();
      } catch(Exception e) {
        throw new Exception("Unable to read the Corp. Scenario and Qualifiers table.", e);
      } finally {
        CloseConn(connOpenedLocally , false);
      }

      return workList;
    }

    public ScenarioQualifierStruc getByLabel(ScenarioQualifierStruc struc) {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Searches the cache first; BinarySearch only finds the label if workList is in the order its
    /// comparison defines. On a miss, the scenario's rows are appended to workList by ReadRows
    /// without clearing it. The list is then re-sorted and searched again, and a cleared struc is
    /// returned if the label is still absent.
    /// </summary>
    public ScenarioQualifierStruc getByLabel(string inLabel) {
      ScenarioQualifierStruc findStruc = new ScenarioQualifierStruc();
      bool connOpenedLocally = false;

      findStruc.Label = inLabel;
      int pos = workList.BinarySearch(findStruc);
      if(pos >= 0) {
        findStruc = workList[pos];
      } else {
        // An empty label makes PrepRead fall back to the all-scenarios query, so every scenario
        // would be appended to the cache here.
        PrepRead(inLabel);

        try {
          connOpenedLocally = OpenConn(false);

          ReadRows();
        } catch(Exception e) {
          throw new Exception("Unable to read the CorpScenario table.", e);
        } finally {
          CloseConn(connOpenedLocally , false);
        }

        // Re-sorting is needed because AddFromRead appends the newly read scenario at the end,
        // which would break the next BinarySearch.
        workList.Sort();
        findStruc.Label = inLabel;
        pos = workList.BinarySearch(findStruc);
        if(pos >= 0) {
          findStruc = workList[pos];
        } else {
          findStruc.Clear();
        }
      }

      return findStruc;
    }

    /// <summary>
    /// Saves the links of one scenario while holding lockObj. Qualifier types left Clean are
    /// skipped, so an edit only reaches the database if its type's status was changed, as
    /// InsertLinkAt, RemoveLinkAt and MoveFromTo do. On failure TransactionError is set and a new
    /// exception carrying only the message is thrown. The same struc is returned, with its link
    /// entries updated by SetLinks.
    /// </summary>
    public ScenarioQualifierStruc setById(ScenarioQualifierStruc struc) {
      bool connOpenedLocally = false;

      lock(lockObj) {
        try {
          connOpenedLocally = OpenConn(true);

          for(int i = 0; i < struc.QualifierTypes.Count; i++) {
            CorpQualifierTypeStruc typeStruc = struc.QualifierTypes[i];

            if(typeStruc.Status != RecordStatus.Clean) {
              SetLinks(typeStruc, struc.CorpScenarioId);
            }
          }
        } catch(Exception e) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(e.Message);
        } finally {
          CloseConn(connOpenedLocally , true);
        }
      }

      return struc;
    }

    /// <summary>
    /// Deletes every link in DeletedList first, then rewrites each remaining link. Clean links are
    /// forced to Change, so every remaining row gets its sequence reset to its list index plus one.
    /// For example, after a move to [B, C, A], the links B, C and A are written with sequences 1, 2
    /// and 3.
    /// </summary>
    private void SetLinks(CorpQualifierTypeStruc struc, int scenId) {
      CorpQualifierStruc qualStruc;

      // Delete links
      for(int i = 0; i < struc.Qualifiers.DeletedList.Count; i++) {
        DeleteLinkbyPk(struc.Qualifiers.DeletedList[i].SysId);
      }

      for(int i = 0; i < struc.Qualifiers.Count; i++) {
        qualStruc = struc.Qualifiers[i];

        if(qualStruc.Status == RecordStatus.Clean) {
          qualStruc.Status = RecordStatus.Change;
        }

        switch(qualStruc.Status) {
          case RecordStatus.Insert:
            // The merge returns the new identity for an insert, which becomes the link's SysId so
            // later saves match it as an update.
            qualStruc.SysId = UpsertScenarioQualifierLink(scenId, qualStruc.CorpQualifierId, struc.CorpQualifierTypeId, i + 1, qualStruc.SysId, RecordStatus.Insert);
            qualStruc.Status = RecordStatus.Clean;

            break;
          case RecordStatus.Change:
            UpsertScenarioQualifierLink(scenId, qualStruc.CorpQualifierId, struc.CorpQualifierTypeId, i + 1, qualStruc.SysId, RecordStatus.Change);
            qualStruc.Status = RecordStatus.Clean;

            break;
          case RecordStatus.Delete:
            DeleteLinkbyPk(qualStruc.SysId);

            break;
        }
      }

      // Emptied after the deletes run, so a later save does not delete the same rows again.
      struc.Qualifiers.DeletedList.Clear();
    }

    /// <summary>
    /// Gathers every link of every cached scenario into one table and sends it in a single
    /// stored-procedure call. Only items still in each Qualifiers list are included; DeletedList
    /// entries are not read here. The method opens no connection itself, and it leaves statuses and
    /// DeletedList unchanged.
    /// </summary>
    internal void SetAllLinks() {
      DataTable finalTable = PrepTable();

      for(int scenIdx = 0; scenIdx < workList.Count; scenIdx++) {
        ScenarioQualifierStruc scenStruc = workList[scenIdx];

        for(int typeIdx = 0; typeIdx < scenStruc.QualifierTypes.Count; typeIdx++) {
          CorpQualifierTypeStruc typStruc = workList[scenIdx].QualifierTypes[typeIdx];

          for(int j = 0; j < typStruc.Qualifiers.Count; j++) {
            CorpQualifierStruc qualStruc = typStruc.Qualifiers[j];

            // A link is skipped only when it was never saved and is marked for deletion. SysId 7
            // with status Delete is sent so the row can be removed, SysId -1 with status Delete is
            // dropped, and SysId -1 with status Insert is sent.
            if(qualStruc.SysId > 0 || qualStruc.Status != RecordStatus.Delete) {
              if(qualStruc.QualTypeId <= 0) {
                qualStruc.QualTypeId = typStruc.CorpQualifierTypeId;
              }

              // j is zero-based; AddTableRow adds one, so the first link of each type gets
              // sequence 1.
              AddTableRow(scenStruc.CorpScenarioId, scenStruc.Label, qualStruc, j, finalTable);
            }
          }
        }
      }

      if(finalTable.Rows.Count > 0) {
        WriteAllLinks(finalTable);
      }
    }

    /// <summary>
    /// Sends the table as the "inTable" parameter of Corp.Upsert_ScenarioQualLink, then closes the
    /// reader and clears parameters so the next command starts clean. A failure sets
    /// TransactionError and wraps the exception.
    /// </summary>
    private void WriteAllLinks(DataTable dt) {
      try {
        PhdAdoClass.IUD_Table("Corp.Upsert_ScenarioQualLink", "inTable", dt, false);
        PhdAdoClass.CloseReader();
        PhdAdoClass.clearParameters();
      } catch(Exception e) {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to save the Scenario Qualifier links.", e);
      }
    }

    /// <summary>
    /// Columns are filled by index, so their order must match PrepTable. RowAction holds the
    /// numeric RecordStatus, and Clean rows are sent as Change so unchanged links are still
    /// rewritten with their current sequence.
    /// </summary>
    private void AddTableRow(int scenId, string scenLabel, CorpQualifierStruc qualStruc, int seq, DataTable dt) {
      DataRow dr = dt.NewRow();

      dr[0] = scenId;
      dr[1] = qualStruc.QualTypeId;
      dr[2] = seq + 1;
      dr[3] = qualStruc.CorpQualifierId;
      dr[4] = scenLabel;
      dr[5] = qualStruc.label;

      if(qualStruc.Status == RecordStatus.Clean) {
        dr[6] = (int) RecordStatus.Change;
      } else {
        dr[6] = (int) qualStruc.Status;
      }

      dr[7] = qualStruc.SysId;

      dt.Rows.Add(dr);
    }

    /// <summary>
    /// Column order here must match the indexes AddTableRow writes. It differs from the
    /// parameterless buildTableSchema, which puts QualifierId before QualifierTypeId and SysId
    /// before RowAction.
    /// </summary>
    private DataTable PrepTable() {
      DataTable retDt = new DataTable();

      buildTableSchema(CorpScenarioIdLbl, "int", ref retDt);
      buildTableSchema("QualifierTypeId", "int", ref retDt);
      buildTableSchema(QualifierSequenceLbl, "int", ref retDt);
      buildTableSchema("QualifierId", "int", ref retDt);
      buildTableSchema("ScenarioLabel", "string", ref retDt);
      buildTableSchema(QualifierLabelLbl, "string", ref retDt);
      buildTableSchema("RowAction", "int", ref retDt);
      buildTableSchema(SysIdLbl, "int", ref retDt);

      return retDt;
    }

    /// <summary>
    /// Marking the type Insert makes setById's status check pick it up. Positions are clamped: with
    /// at most one existing link the new one goes first, and a pos at or past the end becomes Count
    /// - 1. For example, with three links and pos 5, the new link is inserted at index 2, before
    /// the current last link. Sequence keeps the requested pos, but SetLinks rewrites sequences
    /// from list order on save.
    /// </summary>
    public void InsertLinkAt(int pos, int scenId, ref CorpQualifierTypeStruc qualTypes, CorpQualifierStruc qualStruc) {
      CorpQualifierStruc linkStruc = new CorpQualifierStruc();

      // Assign and mark the new link as 'Added' so the empty SysId will trigger an insert
      linkStruc.Abbr = qualStruc.Abbr;
      linkStruc.Label = qualStruc.Label;
      linkStruc.ScenarioId = scenId;
      linkStruc.CorpQualifierId = qualStruc.CorpQualifierId;
      linkStruc.QualTypeId = qualTypes.CorpQualifierTypeId;
      linkStruc.Sequence = pos;
      linkStruc.Status = RecordStatus.Insert;
      linkStruc.SysId = -1;

      qualTypes.Status = RecordStatus.Insert;

      if(qualTypes.Qualifiers.Count <= 1) {
        pos = 0;
      } else if(pos >= qualTypes.Qualifiers.Count) {
        pos = (qualTypes.Qualifiers.Count - 1);
      }

      qualTypes.Qualifiers.Insert(pos, linkStruc);
    }

    /// <summary>
    /// Returns without change if the list holds exactly one link or pos is not a valid index, so a
    /// type always keeps at least one link through this method.
    /// </summary>
    public void RemoveLinkAt(int pos, CorpQualifierTypeStruc qualTypes) {
      if(qualTypes.Qualifiers.Count == 1) { return; }
      if(pos < 0 || pos > (qualTypes.Qualifiers.Count - 1)) { return; }

      // QualTypes struc is UpdateOnly so that it doesn't insert
      qualTypes.Status = RecordStatus.Change;

      // The next call to delete will mark the CorpQualifierStruc as deleted and the firing off the delete event which will set the DeleteLinks list
      //   and do the actual delete
      qualTypes.Qualifiers.RemoveAt(pos);
    }

    /// <summary>
    /// Moves a link by removing it and inserting a copy that keeps its SysId with status Change, so
    /// it is saved as an update and not as an insert. toPos is applied to the list after removal:
    /// [A, B, C] moved from 0 to 2 becomes [B, C] and then [B, C, A]. The copy resets DoNotDelete
    /// and InUse to false, and does nothing when the list has one link or either index is out of
    /// range.
    /// </summary>
    public void MoveFromTo(int fromPos, int toPos, CorpQualifierTypeStruc qualTypes) {
      CorpQualifierStruc linkStruc = new CorpQualifierStruc();

      if(qualTypes.Qualifiers.Count == 1) { return; }
      if(fromPos < 0 || fromPos > qualTypes.Qualifiers.Count - 1) { return; }
      if(toPos < 0 || toPos > qualTypes.Qualifiers.Count - 1) { return; }

      // QualTypes struc is UpdateOnly so that it doesn't insert
      qualTypes.Status = RecordStatus.Change;

      linkStruc.Abbr = qualTypes.Qualifiers[fromPos].Abbr;
      linkStruc.CorpQualifierId = qualTypes.Qualifiers[fromPos].CorpQualifierId;
      linkStruc.DoNotDelete = false;
      linkStruc.InUse = false;
      linkStruc.Label = qualTypes.Qualifiers[fromPos].Label;
      linkStruc.QualTypeId = qualTypes.Qualifiers[fromPos].QualTypeId;
      linkStruc.ScenarioId = qualTypes.Qualifiers[fromPos].ScenarioId;
      linkStruc.Sequence = toPos;
      linkStruc.SysId = qualTypes.Qualifiers[fromPos].SysId;
      linkStruc.Status = RecordStatus.Change;

      qualTypes.Qualifiers.RemoveAt(fromPos);

      // Compensate for the delete that was marked as still existing in Delete List
      qualTypes.Qualifiers.DeletedList.RemoveAt(qualTypes.Qualifiers.DeletedList.Count - 1);

      qualTypes.Qualifiers.Insert(toPos, linkStruc);
    }

    /// <summary>
    /// Handler for a scenario rename: every cached scenario whose label matches OriginalLabel,
    /// ignoring case, takes the new label. workList is not re-sorted afterwards.
    /// </summary>
    internal void UpdateScenarioLinkLabels(object sender, PhdDbEventArgs<ScenarioStruc> args) {
      ScenarioStruc updatedStruc = args.DbData;

      for(int i = 0; i < workList.Count; i++) {
        ScenarioQualifierStruc struc = workList[i];

        if(String.Compare(struc.Label, updatedStruc.OriginalLabel, true) == 0) {
          struc.Label = updatedStruc.Label;
        }
      }
    }

    /// <summary>
    /// Handler for a qualifier rename: walks every link under every type of every cached scenario
    /// and replaces labels that match OriginalLabel, ignoring case.
    /// </summary>
    internal void UpdateLinkLabels(object sender, PhdDbEventArgs<CorpQualifierStruc> args) {
      CorpQualifierStruc updatedStruc = args.DbData;

      for(int outer = 0; outer < workList.Count; outer++) {
        ScenarioQualifierStruc struc = workList[outer];

        for(int middle = 0; middle < struc.QualifierTypes.Count; middle++) {
          CorpQualifierTypeStruc qTypStruc = struc.QualifierTypes[middle];

          for(int inner = 0; inner < qTypStruc.Qualifiers.Count; inner++) {
            CorpQualifierStruc qualStruc = qTypStruc.Qualifiers[inner];

            if(String.Compare(qualStruc.Label, updatedStruc.OriginalLabel, true) == 0) {
              qualStruc.Label = updatedStruc.Label;
            }
          }
        }
      }
    }

    /// <summary>
    /// Deletes one link row by its key through a parameterized statement; a failure is rethrown as
    /// a new exception with only the message.
    /// </summary>
    private void DeleteLinkbyPk(int SysId) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inSysId", SysId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Corp.ScenarioQualifierLink
           where (SysId = @inSysId);";

      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch(Exception e) {
        throw new Exception(e.Message);
      }
    }

    /// <summary>
    /// Merges on SysId. A match updates only QualifierSequence, leaving scenario, qualifier and
    /// type unchanged, while no match inserts a new row. When the incoming SysId is zero or less,
    /// the script also returns the new identity in outAutoId, or -1 if none was produced. For
    /// example, SysId -1 matches nothing, the row is inserted, and an identity of 42 is returned.
    /// For Change the method returns 0, which SetLinks ignores.
    /// </summary>
    private int UpsertScenarioQualifierLink(int scenId, int qualId, int typeId, int seq, int SysId, RecordStatus stat) {
      int autoId = 0;

      string updateStr = @"merge Corp.ScenarioQualifierLink as target
          using (select @inCorpScenarioId, @inCorpQualifierId, @inCorpQualifierTypeId, @inQualifierSequence, @inSysId)  
          as source (CorpScenarioId, CorpQualifierId, CorpQualifierTypeId, QualifierSequence, SysId)
          on target.SysId = source.SysId
          when matched then 
            update set
              target.QualifierSequence = source.QualifierSequence
          when not matched then 
            insert (CorpScenarioId, CorpQualifierId, CorpQualifierTypeId, QualifierSequence)
            values (source.CorpScenarioId, source.CorpQualifierId, source.CorpQualifierTypeId, source.QualifierSequence);
          
          if (@inSysId <= 0) begin 
            select @outAutoId = scope_identity();
            if (@outAutoId is null) or (@outAutoId < 0) begin 
              set @outAutoId = -1;
            end 
          end; ";

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inCorpScenarioId", scenId);
      PhdAdoClass.AddInputParameter("inCorpQualifierId", qualId);
      PhdAdoClass.AddInputParameter("inCorpQualifierTypeId", typeId);
      PhdAdoClass.AddInputParameter("inQualifierSequence", seq);
      PhdAdoClass.AddInputParameter("inSysId", SysId);
      // The output parameter must be added last, because ExecuteNonQueryOut below is given index
      // Count - 1 to read it.
      PhdAdoClass.AddOutputParameter<int>("outAutoId");

      if(stat == RecordStatus.Insert) {
        autoId = PhdAdoClass.ExecuteNonQueryOut(updateStr, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      } else {
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.CmdText = updateStr;

        PhdAdoClass.ExecuteNonQuery();
      }

      return autoId;
    }

    /// <summary>
    /// An empty label selects all scenarios; any other value selects exactly that label. Both
    /// queries use inner joins, so a scenario without links is not returned, and both exclude the
    /// 'Multiplier' qualifier type. The ordering keeps each scenario's rows together and, within
    /// it, each type's rows together in sequence order, which ReadRows' grouping depends on.
    /// </summary>
    private void PrepRead(string inLabel = "") {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;

      if(inLabel != string.Empty) {
        PhdAdoClass.CmdText = @"select cs.CorpScenarioId, cs.Label, cs.Abbr, cs.DoNotDelete,
                   sql.CorpScenarioId [QualLinkScenarioId], sql.CorpQualifierId, sql.CorpQualifierTypeId, sql.QualifierSequence,
                   cq.Label [QualifierLabel], qt.Label [QualifierTypeLabel], cq.Abbr [QualifierAbbr], sql.Sysid
            from Corp.Scenario cs 
            inner join Corp.ScenarioQualifierLink sql on 
              sql.CorpScenarioId = cs.CorpScenarioId
            inner join Corp.Qualifier cq on 
              cq.CorpQualifierId = sql.CorpQualifierId  
            inner join Corp.QualifierType qt on 
              qt.CorpQualifierTypeId = sql.CorpQualifierTypeId and 
              qt.Label <> 'Multiplier'
            where (cs.Label = @inLabel)
            order by cs.Label, sql.CorpQualifierTypeId, sql.QualifierSequence; ";

        PhdAdoClass.AddInputParameter("inLabel", inLabel);
      } else {
        PhdAdoClass.CmdText = @"select cs.CorpScenarioId, cs.Label, cs.Abbr, cs.DoNotDelete,
                   sql.CorpScenarioId [QualLinkScenarioId], sql.CorpQualifierId, sql.CorpQualifierTypeId, sql.QualifierSequence,
                   cq.Label [QualifierLabel], qt.Label [QualifierTypeLabel], cq.Abbr [QualifierAbbr], sql.Sysid
            from Corp.Scenario cs 
            inner join Corp.ScenarioQualifierLink sql on 
              sql.CorpScenarioId = cs.CorpScenarioId
            inner join Corp.Qualifier cq on 
              cq.CorpQualifierId = sql.CorpQualifierId  
            inner join Corp.QualifierType qt on 
              qt.CorpQualifierTypeId = sql.CorpQualifierTypeId and 
              qt.Label <> 'Multiplier'
            where qt.CorpQualifierTypeId > 0
            order by cs.Label, sql.CorpQualifierTypeId, sql.QualifierSequence; ";
      }
    }

    /// <summary>
    /// Folds the flat rows into the tree: a new scenario starts when CorpScenarioId changes, and a
    /// new type group starts when CorpQualifierTypeId changes. For example, rows (S1,T1), (S1,T1),
    /// (S1,T2), (S2,T1) give S1 with T1 holding two links and T2 one, then S2 with T1 holding one.
    /// </summary>
    private void ReadRows() {
      CorpQualifierStruc linkStruc;

      bool bLastRead = false;
      int scenId = 0;
      int lastScenId = 0;

      int qualTypeId;
      int lastQualTypeId = 0;
      CorpQualifierTypeStruc typeStruc;

      phdBaseListCl<CorpQualifierStruc> qualifiersList = null;

      PhdAdoClass.ExecuteReader();
      // Ordinals can only be looked up once the reader is open, so this must follow ExecuteReader.
      PrimeOrdinals();
      bLastRead = PhdAdoClass.Read();

      while(bLastRead == true) {
        scenId = PhdAdoClass.GetInt32(CorpScenarioIdPos);

        if(scenId != lastScenId) {
          fillWorkStruct();
          workList.AddFromRead(workStruct);

          // Save CorpScenarioId to detect scenario change
          lastScenId = scenId;
          // Reset so the first type of each new scenario always opens a fresh type group, even if
          // it has the same id as the previous scenario's last type.
          lastQualTypeId = 0;
        }

        qualTypeId = PhdAdoClass.GetInt32(CorpQualifierTypeIdPos);

        if(qualTypeId != lastQualTypeId) {
          typeStruc = FillTypeStruc();
          workStruct.QualifierTypes.Add(typeStruc);

          qualifiersList = typeStruc.Qualifiers;

          lastQualTypeId = qualTypeId;
        }

        linkStruc = FillLinkStruc();
        qualifiersList.Add(linkStruc);

        bLastRead = PhdAdoClass.Read();
      }
    }

    /// <summary>
    /// Builds a fresh scenario from the current row with trimmed text and an empty type list, which
    /// ReadRows then fills.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new ScenarioQualifierStruc();

      workStruct.CorpScenarioId = PhdAdoClass.GetInt32(CorpScenarioIdPos);
      workStruct.Label = PhdAdoClass.GetString(LabelPos).Trim();
      workStruct.Abbr = PhdAdoClass.GetString(AbbrPos).Trim();
      workStruct.DoNotDelete = PhdAdoClass.GetBoolean(DoNotDeletePos);
      workStruct.QualifierTypes = new phdBaseListCl<CorpQualifierTypeStruc>();
    }

    private CorpQualifierTypeStruc FillTypeStruc() {
      CorpQualifierTypeStruc workStruct = new CorpQualifierTypeStruc();

      workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(CorpQualifierTypeIdPos);
      workStruct.DisplayLabel = PhdAdoClass.GetString(QualifierTypeLabelPos).Trim();
      workStruct.Qualifiers = new phdBaseListCl<CorpQualifierStruc>();

      return workStruct;
    }

    /// <summary>
    /// Loaded links start Clean so they are not treated as edits; only later changes alter the
    /// status that the save methods act on.
    /// </summary>
    private CorpQualifierStruc FillLinkStruc() {
      CorpQualifierStruc workStruct = new CorpQualifierStruc();

      workStruct.CorpQualifierId = PhdAdoClass.GetInt32(CorpQualifierIdPos);
      workStruct.Label = PhdAdoClass.GetString(QualifierLabelPos).Trim();
      workStruct.Abbr = PhdAdoClass.GetString(QualifierAbbrPos).Trim();
      workStruct.QualTypeId = PhdAdoClass.GetInt32(CorpQualifierTypeIdPos);
      workStruct.ScenarioId = PhdAdoClass.GetInt32(CorpScenarioIdPos);
      workStruct.Sequence = PhdAdoClass.GetInt32(QualifierSequencePos);
      workStruct.SysId = PhdAdoClass.GetInt32(SysIdPos);
      workStruct.Status = RecordStatus.Clean;

      return workStruct;
    }

    private void PrimeOrdinals() {
      CorpScenarioIdPos = PhdAdoClass.GetOrdinal(CorpScenarioIdLbl);
      LabelPos = PhdAdoClass.GetOrdinal(LabelLbl);
      AbbrPos = PhdAdoClass.GetOrdinal(AbbrLbl);
      DoNotDeletePos = PhdAdoClass.GetOrdinal(DoNotDeleteLbl);
      QualLinkScenarioIdPos = PhdAdoClass.GetOrdinal(QualLinkScenarioIdLbl);
      CorpQualifierIdPos = PhdAdoClass.GetOrdinal(CorpQualifierIdLbl);
      CorpQualifierTypeIdPos = PhdAdoClass.GetOrdinal(CorpQualifierTypeIdLbl);
      QualifierSequencePos = PhdAdoClass.GetOrdinal(QualifierSequenceLbl);
      QualifierLabelPos = PhdAdoClass.GetOrdinal(QualifierLabelLbl);
      QualifierTypeLabelPos = PhdAdoClass.GetOrdinal(QualifierTypeLabelLbl);
      QualifierAbbrPos = PhdAdoClass.GetOrdinal(QualifierAbbrLbl);
      SysIdPos = PhdAdoClass.GetOrdinal(SysIdLbl);
    }

    private void setupSqlStatements() {
      // TableName and the sequence generator are set here, so every constructor gets the same
      // setup.
      TableName = "ScenarioQualifier";
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    // Event Handling Methods
    protected override void ListAddEventHandler(object sender, ScenarioQualifierStruc data) {
      // Forwards the add as a CorpScenarioListAdded event and flags the list as dirty.
      PhdDbEventArgs<ScenarioQualifierStruc> args = new PhdDbEventArgs<ScenarioQualifierStruc>(data, "CorpScenarioList");
      evMgr.Fire<ScenarioQEvEnum, PhdDbEventArgs<ScenarioQualifierStruc>>(ScenarioQEvEnum.CorpScenarioListAdded, this, args);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Besides raising CorpScenarioListChanged, moves an entry whose status is Delete to the base
    /// list's deleted set.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, ScenarioQualifierStruc data) {
      PhdDbEventArgs<ScenarioQualifierStruc> args = new PhdDbEventArgs<ScenarioQualifierStruc>(data, "CorpScenarioList");
      evMgr.Fire<ScenarioQEvEnum, PhdDbEventArgs<ScenarioQualifierStruc>>(ScenarioQEvEnum.CorpScenarioListChanged, this, args);

      if(data.Status == RecordStatus.Delete) {
        base.WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ScenarioQualifierStruc data) {
      PhdDbEventArgs<ScenarioQualifierStruc> args = new PhdDbEventArgs<ScenarioQualifierStruc>(data, "CorpScenarioList");
      evMgr.Fire<ScenarioQEvEnum, PhdDbEventArgs<ScenarioQualifierStruc>>(ScenarioQEvEnum.CorpScenarioListDeleted, this, args);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Builds the named link table through the base helpers; its column order differs from
    /// PrepTable, so rows from AddTableRow do not fit it by index.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("CorpScenarioQualifierLink");

      buildTableSchema(CorpScenarioIdLbl, "int", true);
      buildTableSchema("QualifierId", "int");
      buildTableSchema("QualifierTypeId", "int");
      buildTableSchema(QualifierSequenceLbl, "int");
      buildTableSchema("ScenarioLabel", "string");
      buildTableSchema(QualifierLabelLbl, "string");
      buildTableSchema(SysIdLbl, "int");
      buildTableSchema("RowAction", "int");
    }
  }
}
