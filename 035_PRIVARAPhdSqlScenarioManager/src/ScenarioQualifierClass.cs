/*
 * Loads each scenario's qualifier links from the Corp tables into a cached list of scenarios, each
 * holding qualifier types that each hold ordered qualifiers, and writes edits to those links back.
 * The read path is PrepRead to build the query, then ReadRows to group the ordered result rows
 * into that three-level tree. Edits go either row by row through setById and SetLinks, or in bulk
 * through SetAllLinks and DeleteAll, which pack rows into a table-valued parameter for one stored
 * procedure call. InsertLinkAt, RemoveLinkAt and MoveFromTo change only the in-memory lists and
 * set statuses that the save paths then act on. Event handlers keep cached labels in step with
 * renames made elsewhere.
 */
#region Imports
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;
#endregion

namespace PRIVARA.PhdSql.ScenarioManager {
  /// <summary>
  /// Each ScenarioQualifierStruc in workList is one scenario; its QualifierTypes list holds one
  /// CorpQualifierTypeStruc per type, and each type's Qualifiers list holds the linked qualifiers
  /// in sequence order.
  /// </summary>
  public class ScenarioQualifierClass : phdSqlBaseTable<ScenarioQualifierStruc> {
     #region local members
    // We save the scenario id also to act as a key breaker. 1:N from
    // CorpScenario to CorpScenarioQualifierLink.
    private int CorpScenarioIdPos;
    /// <summary>
    /// Column ordinals are set by PrimeOrdinals after each ExecuteReader and used by the fill
    /// methods for the current reader row.
    /// </summary>
    private int LabelPos;
    private int AbbrPos;
    private int DoNotDeletePos;
    private int QualLinkScenarioIdPos;
    private int CorpQualifierIdPos;
    private int CorpQualifierTypeIdPos;
    private int QualifierSequencePos;
    private int QualifierLabelPos;
    private int QualifierTypeLabelPos;
    private int QualifierAbbrPos;
    private int SysIdPos;

    private const string CorpScenarioIdLbl     = "CorpScenarioId";
    private const string LabelLbl              = "Label";
    private const string AbbrLbl               = "Abbr";
    private const string DoNotDeleteLbl        = "DoNotDelete";
    private const string QualLinkScenarioIdLbl = "QualLinkScenarioId";
    private const string CorpQualifierIdLbl    = "CorpQualifierId";
    private const string CorpQualifierTypeIdLbl= "CorpQualifierTypeId";
    private const string QualifierSequenceLbl  = "QualifierSequence";
    private const string QualifierLabelLbl     = "QualifierLabel";
    private const string QualifierTypeLabelLbl = "QualifierTypeLabel";
    private const string QualifierAbbrLbl      = "QualifierAbbr";
    private const string SysIdLbl = "SysId";

    /// <summary>
    /// Shared instance built with default data access; ScenarioQualifierClassNewInstance gives a
    /// separate instance with its own list.
    /// </summary>
    private static readonly ScenarioQualifierClass instance = new ScenarioQualifierClass();
    /// <summary>
    /// Held by setById so that only one save of links runs at a time on this instance.
    /// </summary>
    private object lockObj;
    #endregion
    #region constructors
    public static ScenarioQualifierClass ScenarioQualifierClassInstance {
      get { return instance; }
    }
    /// <summary>
    /// Constructor for new instance with default data access.
    /// </summary>
    public static ScenarioQualifierClass ScenarioQualifierClassNewInstance(string dalLabel) {
      return new ScenarioQualifierClass(dalLabel);
    }
    /// <summary>
    /// Constructor for singleton instance with default data access.
    /// </summary>
    internal ScenarioQualifierClass() {
      setupSqlStatements();
      lockObj = new object();
    }
    /// <summary>
    /// Constructor for new instance with injected data access.
    /// </summary>
    internal ScenarioQualifierClass(IPhdAdo ado) {
      setupSqlStatements();
      lockObj = new object();
      this.PhdAdoClass = ado;
    }
    internal ScenarioQualifierClass(string dalLabel) : base(dalLabel) { setupSqlStatements(); lockObj = new object(); }
    #endregion
    #region table properties

    #endregion
    #region table methods
    public SequenceGenerator seqGenerator;
    #region Get and Set functions
    /// <summary>
    /// Clears the cached list and reloads every scenario's links, so any unsaved in-memory edits
    /// are dropped; the connection is closed in finally even when the read fails.
    /// </summary>
    public override phdBaseListCl<ScenarioQualifierStruc> getAll() {
      bool open = false;
      PrepRead();
      Clear();
      try {
        open = OpenConn(false);
        ReadRows();
      } catch (Exception e) {
        throw new Exception("Unable to read the Corp. Scenario and Qualifiers table.", e);
      } finally {
        CloseConn(open);
      }
      return WorkList;
    }
    public ScenarioQualifierStruc getByLabel(ScenarioQualifierStruc struc) {
      return this.getByLabel(struc.Label);
    }
    /// <summary>
    /// Looks in the cached list first and only queries the database on a miss; the probe struct
    /// sets only Label, so the match relies on the list order and the struct's comparison.
    /// </summary>
    public ScenarioQualifierStruc getByLabel(string inLabel) {
      ScenarioQualifierStruc cond = new ScenarioQualifierStruc();
      bool open = false;
      cond.Label = inLabel;
      // BinarySearch returns a negative value when no item matches, which sends the call to the
      // database fetch below.
      int pos = workList.BinarySearch(cond);
      if (pos >= 0) {
        cond = workList[pos];
        return cond;
      } else {
        //try to fetch
        PrepRead(inLabel);
        try {
          open = OpenConn(false);
          ReadRows();
        } catch (Exception e) {
          throw new Exception("Unable to read the CorpScenario table.", e);
        } finally {
          CloseConn(open);
        }
        // resort
        workList.Sort();
        cond.Label = inLabel;
        pos = workList.BinarySearch(cond);
        if (pos < 0) {
          // When the label does not exist in the database either, the caller gets a cleared struct
          // instead of null.
          cond.Clear();
        } else {
          cond = workList[pos];
        }        
        return cond;
      }
    }
    /// <summary>
    /// Saves only the qualifier types whose Status is not Clean, each through SetLinks, inside one
    /// connection opened with true and closed with CloseConn(opened, true). On any failure
    /// TransactionError is set before the exception is rethrown with the same message.
    /// </summary>
    public ScenarioQualifierStruc setById(ScenarioQualifierStruc struc) {
      bool opened = false;
      lock (lockObj) {
        try {
          opened = OpenConn(true);
          for (int i1 = 0; i1 < struc.QualifierTypes.Count; i1++) {
            var typeStruc = struc.QualifierTypes[i1];
            if (typeStruc.Status != RecordStatus.Clean) {
              this.SetLinks(typeStruc, struc.CorpScenarioId);
            }
          }
          return struc;
        }
        catch (Exception e) {
          this.PhdAdoClass.TransactionError = true;
          throw new Exception(e.Message);
        }
        finally {
          CloseConn(opened, true);
        }
      }
    }
    /// <summary>
    /// Deletes every link in DeletedList first, then walks the remaining qualifiers so that each
    /// one's stored QualifierSequence becomes its 1-based list position; for example the third item
    /// is written with sequence 3. DeletedList is cleared at the end so a later save does not
    /// delete again.
    /// </summary>
    private void SetLinks(CorpQualifierTypeStruc struc, int scenId) {
      CorpQualifierStruc qualStruc;
      for (int i1 = 0; i1 < struc.Qualifiers.DeletedList.Count; i1++) {
        this.DeleteLinkbyPk(struc.Qualifiers.DeletedList[i1].SysId);
      }
      for (int i1 = 0; i1 < struc.Qualifiers.Count; i1++) {
        qualStruc = struc.Qualifiers[i1];
        if (qualStruc.Status == RecordStatus.Clean) { qualStruc.Status = RecordStatus.Clean; }
        switch (qualStruc.Status) {
          case RecordStatus.Insert:
            // A new link goes in with a non-positive SysId, so the merge inserts, and the
            // generated key returned is stored so later saves update this row.
            qualStruc.SysId = this.UpsertScenarioQualifierLink(scenId, qualStruc.CorpQualifierId,
              struc.CorpQualifierTypeId, i1 + 1, qualStruc.SysId, RecordStatus.Insert);
            qualStruc.Status = RecordStatus.Clean;
            break;

          case RecordStatus.Clean:
            // For an existing link the merge matches on SysId and only rewrites QualifierSequence;
            // the returned value is 0 here and is ignored.
            this.UpsertScenarioQualifierLink(scenId, qualStruc.CorpQualifierId, struc.CorpQualifierTypeId,
              i1 + 1, qualStruc.SysId, RecordStatus.Clean);
            qualStruc.Status = RecordStatus.Clean;
            break;

          case RecordStatus.Delete:
            this.DeleteLinkbyPk(qualStruc.SysId);
            break;
        }
      }
      struc.Qualifiers.DeletedList.Clear();
    }
    /// <summary>
    /// Collects every qualifier not marked Delete, across all cached scenarios, into one table and
    /// sends it in a single stored procedure call. A qualifier marked Delete with no positive SysId
    /// was never stored, so it is skipped entirely.
    /// </summary>
    internal void SetAllLinks() {
      DataTable dt = this.PrepTable();
      ScenarioQualifierStruc scenStruc;
      CorpQualifierTypeStruc typeStruc;
      CorpQualifierStruc qualStruc;
      for (int i1 = 0; i1 < workList.Count; i1++) {
        scenStruc = workList[i1];
        for (int i2 = 0; i2 < scenStruc.QualifierTypes.Count; i2++) {
          typeStruc = workList[i1].QualifierTypes[i2];
          for (int i3 = 0; i3 < typeStruc.Qualifiers.Count; i3++) {
            qualStruc = typeStruc.Qualifiers[i3];
            if (qualStruc.SysId > 0 || qualStruc.Status != RecordStatus.Delete) {
              // A missing type id on a qualifier is taken from its parent type, so each row
              // carries a valid QualifierTypeId.
              if (qualStruc.QualTypeId <= 0) {
                qualStruc.QualTypeId = typeStruc.CorpQualifierTypeId;
              }
              if (qualStruc.Status != RecordStatus.Delete) {
                // i3 is the 0-based position within the type; AddTableRow turns it into a 1-based
                // sequence.
                this.AddTableRow(scenStruc.CorpScenarioId, scenStruc.Label, qualStruc, i3,
                  dt);
              }
            }
          }
        }
      }
      if (dt.Rows.Count > 0) {
        this.WriteAllLinks(dt);
      }
    }
    /// <summary>
    /// Same walk as SetAllLinks but keeps only qualifiers marked Delete that have a positive SysId,
    /// passing the Delete status as the RowAction so the stored procedure can act on it.
    /// </summary>
    internal void DeleteAll() {
      DataTable dt = this.PrepTable();
      ScenarioQualifierStruc scenStruc;
      CorpQualifierTypeStruc typeStruc;
      CorpQualifierStruc qualStruc;
      for (int i1 = 0; i1 < workList.Count; i1++) {
        scenStruc = workList[i1];
        for (int i2 = 0; i2 < scenStruc.QualifierTypes.Count; i2++) {
          typeStruc = workList[i1].QualifierTypes[i2];
          for (int i3 = 0; i3 < typeStruc.Qualifiers.Count; i3++) {
            qualStruc = typeStruc.Qualifiers[i3];
            if (qualStruc.SysId > 0 || qualStruc.Status != RecordStatus.Delete) {
              if (qualStruc.QualTypeId <= 0) {
                qualStruc.QualTypeId = typeStruc.CorpQualifierTypeId;
              }
              if (qualStruc.Status == RecordStatus.Delete) {
                this.AddTableRow(scenStruc.CorpScenarioId, scenStruc.Label, qualStruc, i3,
                  dt);
              }
            }
          }
        }
      }
      if (dt.Rows.Count > 0) {
        this.WriteAllLinks(dt);
      }
    }
    /// <summary>
    /// The scenario id sent is the current user's ScenarioId, not one taken from the rows. The
    /// table-valued parameter is matched to its type by column position, so PrepTable's column
    /// order must agree with corp.ScenarioQualifierLinkType.
    /// </summary>
    private void WriteAllLinks(DataTable dt) {
      this.PhdAdoClass.clearParameters();
      try {
        this.PhdAdoClass.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
        this.PhdAdoClass.AddTableParameterByType("inTable", "corp.ScenarioQualifierLinkType", dt);
        this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
        this.PhdAdoClass.CmdText = "Corp.Upsert_ScenarioQualLink";
        this.PhdAdoClass.ExecuteNonQuery();
        this.PhdAdoClass.CloseReader();
      }
      catch (Exception e) {
        this.PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to save the Scenario Qualifier links.", e);
      }
    }
    /// <summary>
    /// Fills columns by index in the order PrepTable creates them; RowAction holds the integer
    /// value of the qualifier's RecordStatus.
    /// </summary>
    private void AddTableRow(int scenId, string scenLabel, CorpQualifierStruc qualStruc, int seq,
      DataTable dt) {
      DataRow dr = dt.NewRow();
      dr[0] = scenId;
      dr[1] = qualStruc.QualTypeId;
      // Sequence is stored 1-based, so position 0 is written as 1.
      dr[2] = seq + 1;
      dr[3] = qualStruc.CorpQualifierId;
      dr[4] = scenLabel;
      dr[5] = qualStruc.Label;
      if (qualStruc.Status == RecordStatus.Clean) {
        dr[6] = (int)RecordStatus.Clean;
      } else {
        dr[6] = (int)qualStruc.Status;
      }
      dr[7] = qualStruc.SysId;
      dt.Rows.Add(dr);
    }
    /// <summary>
    /// Builds the column layout used for the bulk table parameter; the column order here fixes the
    /// indexes that AddTableRow writes to.
    /// </summary>
    private DataTable PrepTable() {
      DataTable dt = new DataTable();
      buildTableSchema(CorpScenarioIdLbl, "int", ref dt);
      buildTableSchema("QualifierTypeId", "int", ref dt);
      buildTableSchema(QualifierSequenceLbl, "int", ref dt);
      buildTableSchema("QualifierId", "int", ref dt);
      buildTableSchema("ScenarioLabel", "string", ref dt);
      buildTableSchema(QualifierLabelLbl, "string", ref dt);
      buildTableSchema("RowAction", "int", ref dt);
      buildTableSchema(SysIdLbl, "int", ref dt);
      return dt;
    }
    /// <summary>
    /// Adds a new unsaved link, with SysId -1 and Status Insert, and marks the type as Insert so
    /// setById will save it. The target position is clamped to the current list: with three items
    /// and pos 5, pos becomes 2, so the new link goes before the last item.
    /// </summary>
    public void InsertLinkAt(int pos, int scenId, ref CorpQualifierTypeStruc qualTypes, 
      CorpQualifierStruc qualStruc) {
      CorpQualifierStruc insertStruc = new CorpQualifierStruc();
      insertStruc.Abbr = qualStruc.Abbr;
      insertStruc.Label = qualStruc.Label;
      insertStruc.ScenarioId = scenId;
      insertStruc.CorpQualifierId = qualStruc.CorpQualifierId;
      insertStruc.QualTypeId = qualTypes.CorpQualifierTypeId;
      insertStruc.Sequence = pos;
      insertStruc.Status = RecordStatus.Insert;
      insertStruc.SysId = -1;
      qualTypes.Status = RecordStatus.Insert;
      // With zero or one existing item every insert goes to the front.
      if (qualTypes.Qualifiers.Count <= 1) {
        pos = 0;
      } else if (pos >= qualTypes.Qualifiers.Count) {
        pos = qualTypes.Qualifiers.Count - 1;
      }
      qualTypes.Qualifiers.Insert(pos, insertStruc);
    }
    /// <summary>
    /// Does nothing when the list has a single item or pos is out of range, so a type always keeps
    /// at least one qualifier.
    /// </summary>
    public void RemoveLinkAt(int pos, CorpQualifierTypeStruc qualTypes) {
      if (qualTypes.Qualifiers.Count == 1) { return; }
      if (pos < 0 || pos > qualTypes.Qualifiers.Count - 1) { return; }
      qualTypes.Status = RecordStatus.Clean;
      qualTypes.Qualifiers.RemoveAt(pos);
    }
    /// <summary>
    /// Moves a link by copying it, removing the original and inserting the copy at toPos. The copy
    /// keeps the original SysId and is marked Clean, so SetLinks updates its sequence instead of
    /// inserting a new row; out-of-range positions or a single-item list leave everything
    /// unchanged.
    /// </summary>
    public void MoveFromTo(int fromPos, int toPos, CorpQualifierTypeStruc qualTypes) {
      CorpQualifierStruc workStruc = new CorpQualifierStruc();
      if (qualTypes.Qualifiers.Count == 1) { return; }
      if (fromPos < 0 || fromPos > qualTypes.Qualifiers.Count - 1) { return; }
      if (toPos < 0 || toPos > qualTypes.Qualifiers.Count - 1) { return; }
      qualTypes.Status = RecordStatus.Clean;
      workStruc.Abbr = qualTypes.Qualifiers[fromPos].Abbr;
      workStruc.CorpQualifierId = qualTypes.Qualifiers[fromPos].CorpQualifierId;
      workStruc.DoNotDelete = false;
      workStruc.InUse = false;
      workStruc.Label = qualTypes.Qualifiers[fromPos].Label;
      workStruc.QualTypeId = qualTypes.Qualifiers[fromPos].QualTypeId;
      workStruc.ScenarioId = qualTypes.Qualifiers[fromPos].ScenarioId;
      workStruc.Sequence = toPos;
      workStruc.SysId = qualTypes.Qualifiers[fromPos].SysId;
      workStruc.Status = RecordStatus.Clean;

      qualTypes.Qualifiers.RemoveAt(fromPos);
      // SetLinks deletes every entry in DeletedList, so the newest entry is dropped here to keep
      // the moved link from being deleted when saved.
      qualTypes.Qualifiers.DeletedList.RemoveAt(qualTypes.Qualifiers.DeletedList.Count - 1);
      qualTypes.Qualifiers.Insert(toPos, workStruc);
    }
    /// <summary>
    /// listen to Label change and update the corresponding property in this class.
    /// </summary>
    internal void UpdateScenarioLinkLabels(object sender, PhdDbEventArgs<ScenarioStruc> args) {
      ScenarioStruc tplStruc = args.DbData;
      ScenarioQualifierStruc linkStruc;
      for (int i1 = 0; i1 < workList.Count; i1++) {
        linkStruc = workList[i1];
        if (string.Compare(linkStruc.Label, tplStruc.OriginalLabel, true) == 0) {
          linkStruc.Label = tplStruc.Label;
        }
      }
    }
    /// <summary>
    /// Event handler for qualifier renames: walks every scenario, type and qualifier and replaces
    /// any label equal to the old label, ignoring case, with the new one.
    /// </summary>
    internal void UpdateLinkLabels(object sender, PhdDbEventArgs<CorpQualifierStruc> args) {
      CorpQualifierStruc inStruc = args.DbData;
      ScenarioQualifierStruc linkStruc;
      CorpQualifierTypeStruc typeStruc;
      CorpQualifierStruc qualStruc;
      for (int i1 = 0; i1 < workList.Count; i1++) {
        linkStruc = workList[i1];
        for (int i2 = 0; i2 < linkStruc.QualifierTypes.Count; i2++) {
          typeStruc = linkStruc.QualifierTypes[i2];
          for (int i3 = 0; i3 < typeStruc.Qualifiers.Count; i3++) {
            qualStruc = typeStruc.Qualifiers[i3];
            if (string.Compare(qualStruc.Label, inStruc.OriginalLabel, true) == 0) {
              qualStruc.Label = inStruc.Label;
            }
          }
        }
      }
    }
    /// <summary>
    /// Deletes one link row by its key; the exception is rethrown with only the message, without
    /// the inner exception.
    /// </summary>
    private void DeleteLinkbyPk(int SysId) {
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter<int>("inSysId", SysId);
      this.PhdAdoClass.CmdType = CommandType.Text;
      this.PhdAdoClass.CmdText =
          @"delete from Corp.ScenarioQualifierLink
           where (SysId = @inSysId);";
      try {
        this.PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception e) {
        throw new Exception(e.Message);
      }
    }
    /// <summary>
    /// Runs a merge keyed on SysId: an existing row only gets its QualifierSequence changed, while
    /// an unknown SysId inserts a new row. For inserts the new identity comes back through
    /// outAutoId, with -1 when none is available.
    /// </summary>
    private int UpsertScenarioQualifierLink(int scenId, int qualId, int typeId,
      int seq, int SysId, RecordStatus stat) {
      int outValue = 0;
      string SQL =
          @"merge Corp.ScenarioQualifierLink as target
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
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter<int>("inCorpScenarioId", scenId);
      this.PhdAdoClass.AddInputParameter<int>("inCorpQualifierId", qualId);
      this.PhdAdoClass.AddInputParameter<int>("inCorpQualifierTypeId", typeId);
      this.PhdAdoClass.AddInputParameter<int>("inQualifierSequence", seq);
      this.PhdAdoClass.AddInputParameter<int>("inSysId", SysId);
      // The output parameter is added last, which is why Count - 1 below is its index.
      this.PhdAdoClass.AddOutputParameter<int>("outAutoId");
      if (stat == RecordStatus.Insert) {
        outValue = this.PhdAdoClass.ExecuteNonQueryOut(SQL, CommandType.Text, 
          this.PhdAdoClass.Command.Parameters.Count - 1);
      } else {
        this.PhdAdoClass.CmdType = CommandType.Text;
        this.PhdAdoClass.CmdText = SQL;
        this.PhdAdoClass.ExecuteNonQuery();
      }
      return outValue;
    }
    /// <summary>
    /// Builds the read query for one scenario label or, when the label is empty, for all scenarios.
    /// Both forms use inner joins, so scenarios with no links are not returned, and both leave out
    /// qualifier types labelled Multiplier.
    /// </summary>
    private void PrepRead(string inLabel="") {
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.CmdType = CommandType.Text;
      if (inLabel != string.Empty) {
        this.PhdAdoClass.CmdText =
            @"select cs.CorpScenarioId, cs.Label, cs.Abbr, cs.DoNotDelete,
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
        this.PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      } else {
        this.PhdAdoClass.CmdText =
            @"select cs.CorpScenarioId, cs.Label, cs.Abbr, cs.DoNotDelete,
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
    /// Walks the ordered rows once, starting a new scenario struct whenever CorpScenarioId changes
    /// and a new type whenever CorpQualifierTypeId changes. Every row adds one qualifier to the
    /// current type's list.
    /// </summary>
    private void ReadRows() {
      bool moreData = false;
      int tempScenId;
      int inScenId = 0;
      int tempTypeId;
      int inTypeId = 0;

      CorpQualifierStruc qualStruc;
      CorpQualifierTypeStruc typeStruc = null;
        phdBaseListCl<CorpQualifierStruc> qualList = null;

      this.PhdAdoClass.ExecuteReader();
      PrimeOrdinals();
      moreData = this.PhdAdoClass.Read();
      while (moreData) {
        tempScenId = this.PhdAdoClass.GetInt32(CorpScenarioIdPos);
        if (tempScenId != inScenId) {
          fillWorkStruct();
          workList.AddFromRead(workStruct);
          inScenId = tempScenId;
          // Resetting the type id makes the first row of each scenario always begin a new type,
          // even when the type id matches the previous scenario's last type.
          inTypeId = 0;
        }
        tempTypeId = this.PhdAdoClass.GetInt32(CorpQualifierTypeIdPos);
        if (tempTypeId != inTypeId) {
          typeStruc = FillTypeStruc();
          workStruct.QualifierTypes.Add(typeStruc);
          qualList = typeStruc.Qualifiers;
          inTypeId = tempTypeId;
        }
        qualStruc = FillLinkStruc();
        qualList.Add(qualStruc);
        moreData = this.PhdAdoClass.Read();
      }
    }
    /// <summary>
    /// Strings are trimmed, so fixed-width padding from the database does not reach label
    /// comparisons or lookups.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new ScenarioQualifierStruc();
      workStruct.CorpScenarioId = this.PhdAdoClass.GetInt32(CorpScenarioIdPos);
      workStruct.Label = this.PhdAdoClass.GetString(LabelPos).Trim();
      workStruct.Abbr = this.PhdAdoClass.GetString(AbbrPos).Trim();
      workStruct.DoNotDelete = this.PhdAdoClass.GetBoolean(DoNotDeletePos);
      workStruct.QualifierTypes = new phdBaseListCl<CorpQualifierTypeStruc>();
    }
    /// <summary>
    /// Each new type starts with an empty Qualifiers list, which ReadRows then fills from the
    /// following rows of that type.
    /// </summary>
    private CorpQualifierTypeStruc FillTypeStruc() {
      return new CorpQualifierTypeStruc() {
        CorpQualifierTypeId = this.PhdAdoClass.GetInt32(CorpQualifierTypeIdPos),
        DisplayLabel = this.PhdAdoClass.GetString(QualifierTypeLabelPos).Trim(),
        Qualifiers = new phdBaseListCl<CorpQualifierStruc>() };
    }
    /// <summary>
    /// Rows read from the database are marked Clean because they match what is stored.
    /// </summary>
    private CorpQualifierStruc FillLinkStruc() {
      return new CorpQualifierStruc() {
        CorpQualifierId = this.PhdAdoClass.GetInt32(CorpQualifierIdPos),
        Label = this.PhdAdoClass.GetString(QualifierLabelPos).Trim(),
        Abbr = this.PhdAdoClass.GetString(QualifierAbbrPos).Trim(),
        QualTypeId = this.PhdAdoClass.GetInt32(CorpQualifierTypeIdPos),
        ScenarioId = this.PhdAdoClass.GetInt32(CorpScenarioIdPos),
        Sequence = this.PhdAdoClass.GetInt32(QualifierSequencePos),
        SysId = this.PhdAdoClass.GetInt32(SysIdPos),
        Status = RecordStatus.Clean };
    }
    /// <summary>
    /// Ordinals are looked up by column name, so the aliases in the PrepRead queries must keep
    /// these names.
    /// </summary>
    private void PrimeOrdinals() {
      CorpScenarioIdPos = this.PhdAdoClass.GetOrdinal(CorpScenarioIdLbl);
      LabelPos = this.PhdAdoClass.GetOrdinal(LabelLbl);
      AbbrPos = this.PhdAdoClass.GetOrdinal(AbbrLbl);
      DoNotDeletePos = this.PhdAdoClass.GetOrdinal(DoNotDeleteLbl);
      QualLinkScenarioIdPos = this.PhdAdoClass.GetOrdinal(QualLinkScenarioIdLbl);
      CorpQualifierIdPos = this.PhdAdoClass.GetOrdinal(CorpQualifierIdLbl);
      CorpQualifierTypeIdPos = this.PhdAdoClass.GetOrdinal(CorpQualifierTypeIdLbl);
      QualifierSequencePos = this.PhdAdoClass.GetOrdinal(QualifierSequenceLbl);
      QualifierLabelPos = this.PhdAdoClass.GetOrdinal(QualifierLabelLbl);
      QualifierTypeLabelPos = this.PhdAdoClass.GetOrdinal(QualifierTypeLabelLbl);
      QualifierAbbrPos = this.PhdAdoClass.GetOrdinal(QualifierAbbrLbl);
      SysIdPos = this.PhdAdoClass.GetOrdinal(SysIdLbl);
    }
    #endregion
    #region event handlers
    private void setupSqlStatements() {
      TableName = "ScenarioQualifier";
      // Created with -1, -1 for both arguments; no shown method uses seqGenerator.
      seqGenerator = new SequenceGenerator(-1, -1);
    }
    /// <summary>
    /// Fires the added event for the scenario list and flags the list as dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, ScenarioQualifierStruc data) {
      var args = new PhdDbEventArgs<ScenarioQualifierStruc>(data, "CorpScenarioList");
      this.evMgr.Fire<ScenarioQEvEnum, PhdDbEventArgs<ScenarioQualifierStruc>>(ScenarioQEvEnum.CorpScenarioListAdded, this, args);
      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(object sender, ScenarioQualifierStruc data) {
      var args = new PhdDbEventArgs<ScenarioQualifierStruc>(data, "CorpScenarioList");
      this.evMgr.Fire<ScenarioQEvEnum, PhdDbEventArgs<ScenarioQualifierStruc>>(ScenarioQEvEnum.CorpScenarioListChanged, this, args);
      // A change that marks a scenario as Delete also records it in the list's deleted items.
      if (data.Status == RecordStatus.Delete) { this.WorkList.saveToDeleted(data); }
      workList.ListDirty = true;
    }
    protected override void ListDeleteEventHandler(object sender, ScenarioQualifierStruc data) {
      var args = new PhdDbEventArgs<ScenarioQualifierStruc>(data, "CorpScenarioList");
      this.evMgr.Fire<ScenarioQEvEnum, PhdDbEventArgs<ScenarioQualifierStruc>>(ScenarioQEvEnum.CorpScenarioListDeleted, this, args);
      workList.ListDirty = true;
    }
    /// <summary>
    /// Defines a schema for the base class's own data table, naming the same columns as PrepTable
    /// but in a different order; only the scenario id column is given true as the third argument.
    /// </summary>
    protected void buildTableSchema() {
      this.createDataTable("CorpScenarioQualifierLink");
      this.buildTableSchema(CorpScenarioIdLbl, "int", true);
      this.buildTableSchema("QualifierId", "int");
      this.buildTableSchema("QualifierTypeId", "int");
      this.buildTableSchema(QualifierSequenceLbl, "int");
      this.buildTableSchema("ScenarioLabel", "string");
      this.buildTableSchema(QualifierLabelLbl, "string");
      this.buildTableSchema(SysIdLbl, "int");
      this.buildTableSchema("RowAction", "int");
    }
    #endregion
    #endregion
  }
}
