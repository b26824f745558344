/*
 * Loads, saves and deletes graph title rows in the phdGrp.Titles table through a shared
 * data-access object, PhdAdoClass, and keeps a working list of them. getAll fills that list from
 * the database. setAll writes the list's pending deletes, inserts and changes back, and setById
 * does the same for a single record. The list's add, change and delete handlers fire events and
 * mark the list dirty, and a changed row flagged Delete is moved to the deleted list that setAll
 * later reads. getDisplayTitles groups title strings for display, and pulls its "ID Codes" group
 * from Corp.IdCodes instead.
 */
namespace PRIVARA.PhdSql.Tables {
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Text;

  using PRIVARA.Common;
  using PRIVARA.EventManager;
  using PRIVARA.PhdSql.Framework.Dal;
  using PRIVARA.PhdSql.Tables.Base;

  public class xGraphTitleClass : phdSqlBaseTable<GraphTitleStruc> {
    /// <summary>
    /// Shared instance built with the parameterless constructor; GraphTitleClassNewInstance gives a
    /// separate object bound to a named DAL label.
    /// </summary>
    private static readonly xGraphTitleClass instance = new xGraphTitleClass();

    public static xGraphTitleClass GraphTitleClassInstance {
      get {
        return instance;
      }
    }

    public static xGraphTitleClass GraphTitleClassNewInstance(string dalLabel) {
      return new xGraphTitleClass(dalLabel);
    }

    /// <summary>
    /// Serializes setAll and setById on this object so two writes never interleave their statements
    /// on PhdAdoClass.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;
    private bool graphTitlesActive;

    private string titlesSelect =
        @"select gt.TitleGroup, gt.TitleStr, gt.TitleCode
          from phdGrp.Titles gt
          order by gt.TitleGroup, gt.TitleStr;";


    internal xGraphTitleClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal xGraphTitleClass(string dalLabel)
      : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// PrepRead must set the command before ReadRows executes it. Clear empties the list first, so
    /// repeated calls do not pile up rows. A database failure is rethrown as a general Exception,
    /// and the connection is closed only if this call opened it.
    /// </summary>
    public override phdBaseListCl<GraphTitleStruc> getAll() {
      bool opened = false;

      PrepRead();
      Clear();
      try {
        opened = OpenConn();
        ReadRows();
      } catch (PhdDbException ex) {
        throw new Exception("Unable to read the Graph Titles table.", ex);
      } finally {
        CloseConn(opened);
      }

      return workList;
    }

    /// <summary>
    /// Deletes run first, and only then are inserts and changes upserted, row by row. Each upserted
    /// record is written back into workList so the list holds its Clean status, and for inserts the
    /// value UpsertTable returns. On a database error TransactionError is set before the exception
    /// is rethrown with only its message.
    /// </summary>
    public override void setAll() {
      GraphTitleStruc savedData = new GraphTitleStruc();

      bool opened = false;

      lock (lockObj) {
        try {
          opened = OpenConn();

          DeleteByPk();
          for (int i = 0; i < workList.Count; i++) {
            savedData = workList[i];

            switch (savedData.Status) {
            case RecordStatus.Insert:
              savedData.GraphTitleId = UpsertTable(ref savedData, PhdAdoClass);
              workList[i] = savedData;
              break;
            case RecordStatus.Change:
              UpsertTable(ref savedData, PhdAdoClass);
              workList[i] = savedData;
              break;
            }
          }

        } catch (PhdDbException ex) {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        } finally {
          CloseConn(opened);
        }
      }
    }


    /// <summary>
    /// Gathers ids from DeletedList and from rows still in workList with Delete status into one
    /// comma-separated string, then removes them all with a single statement. For example,
    /// DeletedList ids 4 and 9 plus a Delete row with id 12 give "4, 9, 12".
    /// </summary>
    private void DeleteByPk() {
      StringBuilder sbDels = new StringBuilder();

      for (int i = 0; i < workList.DeletedList.Count; i++) {
        if (sbDels.Length > 0) { sbDels.Append(", "); }
        sbDels.Append(workList.DeletedList[i].GraphTitleId.ToString());
      }

      // Walks backwards so RemoveAt does not shift the indexes still to be visited.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (sbDels.Length > 0) { sbDels.Append(", "); }
          sbDels.Append(workList[i].GraphTitleId.ToString());
          workList.RemoveAt(i);
        }
      }

      // When nothing is marked for deletion, no statement is sent.
      if (sbDels.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", sbDels.ToString());
        PhdAdoClass.CmdText = @"delete from phdGrp.Titles
          from phdGrp.Titles t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.GraphTitleId; ";
        PhdAdoClass.ExecuteNonQuery();

      }

    }


    /// <summary>
    /// Handles one record outside the list. It returns the upserted record for Insert or Change,
    /// and a new empty GraphTitleStruc for Delete or any other status.
    /// </summary>
    public GraphTitleStruc setById(GraphTitleStruc struc) {
      bool opened = false;
      GraphTitleStruc returnData = new GraphTitleStruc();

      lock (lockObj) {
        try {
          opened = OpenConn();
          switch (struc.Status) {
          case RecordStatus.Insert:
            struc.GraphTitleId = UpsertTable(ref struc, PhdAdoClass);
            returnData = struc;
            break;
          case RecordStatus.Change:
            UpsertTable(ref struc, PhdAdoClass);
            returnData = struc;
            break;
          case RecordStatus.Delete:
            deleteByPk(struc);
            break;
          }

        } catch (PhdDbException ex) {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        } finally {
          CloseConn(opened);
        }
      }

      return returnData;
    }

    /// <summary>
    /// Errors are rethrown as a new PhdDbException that carries only the message; setById then
    /// flags TransactionError.
    /// </summary>
    private void deleteByPk(GraphTitleStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inGraphTitleId", struc.GraphTitleId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from phdGrp.Titles where (GraphTitleId = @inGraphTitleId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (PhdDbException ex) {
        throw new PhdDbException(ex.Message);
      }
    }

    /// <summary>
    /// Parameter names must match those of the phdGrp.Upsert_GraphTitle procedure. FontColor is
    /// stored as an int through ColorConvert, the reverse of the conversion in fillWorkStruct.
    /// </summary>
    private void SetupUpdate(GraphTitleStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inGraphTitleId", struc.GraphTitleId);
      phdAdo.AddInputParameter<int>("inGraphId", struc.GraphId);
      phdAdo.AddInputParameter<int>("inTitlesConfig", struc.TitlesConfig);
      phdAdo.AddInputParameter<byte>("inTitleType", struc.TitleType);
      phdAdo.AddInputParameter<string>("inTitlesTopFreeText", struc.TitlesTopFreeText);
      phdAdo.AddInputParameter<string>("inTitlesBottomFreeText", struc.TitlesBottomFreeText);
      phdAdo.AddInputParameter<string>("inFontFamily", struc.FontFamily);
      phdAdo.AddInputParameter<double>("inFonstSize", struc.FonstSize);
      phdAdo.AddInputParameter<int>("inFontColor", ColorConvert.ColorToRBG(struc.FontColor));
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// The record is passed by ref so its status change to Clean reaches the caller. The returned
    /// value is whatever ExecuteNonQueryOut reports.
    /// </summary>
    private int UpsertTable(ref GraphTitleStruc struc, IPhdAdo phdAdo) {
      Int32 rowsAffected;

      SetupUpdate(struc, phdAdo);
      rowsAffected = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_GraphTitle",
                                               CommandType.StoredProcedure,
                                               11);
      struc.Status = RecordStatus.Clean;

      return rowsAffected;
    }

    /// <summary>
    /// The select's column order fixes the ordinals that fillWorkStruct reads.
    /// </summary>
    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"select gt.GraphTitleId, gt.GraphId,
                 gt.TitlesConfig, gt.TitleType,
                 gt.TitlesTopFreeText, gt.TitlesBottomFreeText,
                 gt.FontFamily, gt.FonstSize, gt.FontColor
        from phdGrp.Titles gt 
        order by gt.GraphTitleId;";
    }

    /// <summary>
    /// Assumes PrepRead has set the command and OpenConn has opened the connection.
    /// </summary>
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }


    /// <summary>
    /// Each row gets a fresh struct. The string columns are trimmed, and ordinal 8 is turned back
    /// into a color.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new GraphTitleStruc();

      workStruct.GraphTitleId = PhdAdoClass.GetInt32(0);
      workStruct.GraphId = PhdAdoClass.GetInt32(1);
      workStruct.TitlesConfig = PhdAdoClass.GetInt32(2);
      workStruct.TitleType = PhdAdoClass.GetByte(3);
      workStruct.TitlesTopFreeText = PhdAdoClass.GetString(4).Trim();
      workStruct.TitlesBottomFreeText = PhdAdoClass.GetString(5).Trim();
      workStruct.FontFamily = PhdAdoClass.GetString(6).Trim();
      workStruct.FonstSize = PhdAdoClass.GetDouble(7);
      workStruct.FontColor = ColorConvert. RBGToColor(PhdAdoClass.GetInt32(8));
    }


    /// <summary>
    /// Returns true only when it opened the connection itself, so a caller that shares an already
    /// open connection does not have it closed underneath.
    /// </summary>
    private bool OpenConn() {
      bool opened = false;

      if (PhdAdoClass.State != ConnectionState.Open) {
        PhdAdoClass.openConnection();
        opened = true;
      }
      return opened;
    }

    /// <summary>
    /// Closes only when the matching OpenConn opened the connection and it is still open.
    /// </summary>
    private void CloseConn(bool opened) {
      if (opened) {
        if (PhdAdoClass.State == ConnectionState.Open) {
          PhdAdoClass.closeConnection();
        }
      }
    }

    /// <summary>
    /// Both constructors call this. It sets the table id and name, builds the DataTable schema, and
    /// creates seqGenerator.
    /// </summary>
    private void setupSqlStatements() {
      TableId = TableIdCl.TableId("phdGrp.Titles");
      TableName = "phdGrp.Titles";
      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    protected override void ListAddEventHandler(object sender, GraphTitleStruc data) {
      PhdDbEventArgs<GraphTitleStruc> ev =
              new PhdDbEventArgs<GraphTitleStruc>(data, "GraphTitleList");
      evMgr.Fire<GraphTitleEvEnum, PhdDbEventArgs<GraphTitleStruc>>(GraphTitleEvEnum.GraphTitleListAdded,
                                                             this, ev);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, GraphTitleStruc data) {
      PhdDbEventArgs<GraphTitleStruc> ev =
              new PhdDbEventArgs<GraphTitleStruc>(data, "GraphTitleList");
      evMgr.Fire<GraphTitleEvEnum, PhdDbEventArgs<GraphTitleStruc>>(GraphTitleEvEnum.GraphTitleListChanged,
                                                             this, ev);
      // A change that marks a row Delete copies it into the deleted list, where DeleteByPk will
      // pick it up.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, GraphTitleStruc data) {
      PhdDbEventArgs<GraphTitleStruc> ev =
              new PhdDbEventArgs<GraphTitleStruc>(data, "GraphTitleList");
      evMgr.Fire<GraphTitleEvEnum, PhdDbEventArgs<GraphTitleStruc>>(GraphTitleEvEnum.GraphTitleListDeleted,
                                                             this, ev);
      workList.ListDirty = true;
    }


    /// <summary>
    /// Describes the DataTable columns. GraphTitleId is passed true as the third argument, which no
    /// other column gets.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("GraphTitle");
      buildTableSchema("GraphTitleId", "int", true);
      buildTableSchema("ProjectId", "int");
      buildTableSchema("UserId", "int");
      buildTableSchema("GraphTemplateId", "int");
      buildTableSchema("TitlesConfig", "int");
      buildTableSchema("TitleType", "byte");
      buildTableSchema("TitlesTopFreeText", "string");
      buildTableSchema("TitlesBottomFreeText", "string");
      buildTableSchema("FontFamily", "string");
      buildTableSchema("FonstSize", "double");
      buildTableSchema("FontColor", "int");
      buildTableSchema("RowAction", "int");
    }


    public bool GraphTitlesActive {
      get { return graphTitlesActive; }
      set { graphTitlesActive = value; }
    }



    /// <summary>
    /// Returns titles keyed by TitleGroup, each key holding its list of TitleStr and TitleCode
    /// pairs. It relies on the select ordering rows by group: a new list is created only when the
    /// group text changes, so each group must arrive as one unbroken run, or Add would throw on the
    /// repeated key.
    /// </summary>
    public SortedList<string, phdBaseListCl<graphTitleDisplayStruc>> getDisplayTitles() {
      string group = string.Empty;
      string tempGroup = string.Empty;
      bool moreData = false;
      graphTitleDisplayStruc currRecord = new graphTitleDisplayStruc();

      phdBaseListCl<graphTitleDisplayStruc> currList = null;
      int groupIndex = 0;

      SortedList<string, phdBaseListCl<graphTitleDisplayStruc>> rList =
                                new SortedList<string, phdBaseListCl<graphTitleDisplayStruc>>();

      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdText = titlesSelect;
      PhdAdoClass.CmdType = CommandType.Text;

      try {
        PhdAdoClass.openConnection();
        PhdAdoClass.ExecuteReader();

        moreData = PhdAdoClass.Read();
        while (moreData) {
          group = PhdAdoClass.GetString(0).Trim();
          // On the first row of a new group, currList is switched to that group's freshly added
          // list.
          if (group != tempGroup) {
            rList.Add(group, new phdBaseListCl<graphTitleDisplayStruc>());
            groupIndex = rList.IndexOfKey(group);
            currList = rList.Values[groupIndex];

            tempGroup = group;
            // The first Titles row of the "ID Codes" group is not added to the list;
            // fillIdCodeList fills that group afterwards.
            if (group == "ID Codes") {
              moreData = PhdAdoClass.Read();
              continue;
            }
          }

          currRecord.TitleStr = PhdAdoClass.GetString(1).Trim();
          currRecord.TitleCode = PhdAdoClass.GetInt32(2);
          currList.AddFromRead(currRecord);

          moreData = PhdAdoClass.Read();
        }

        // The reader is closed before fillIdCodeList runs its own query on the same PhdAdoClass.
        PhdAdoClass.CloseReader();

        fillIdCodeList(ref rList);

      } catch (Exception ex) {
        throw new Exception("Load all graph titles failed", ex);

      } finally {
        // The connection is always closed here, even if a caller had opened it earlier.
        PhdAdoClass.closeConnection();
      }

      return rList;
    }


    /// <summary>
    /// Adds every CaseId-level entry from Corp.IdCodes, ordered by label, to the existing "ID
    /// Codes" list. CmdType is not set here, so it keeps Text from getDisplayTitles. If no "ID
    /// Codes" group was read, IndexOfKey returns -1 and the Values lookup throws, which
    /// getDisplayTitles wraps.
    /// </summary>
    private void fillIdCodeList(ref SortedList<string, phdBaseListCl<graphTitleDisplayStruc>> rList) {
      graphTitleDisplayStruc row = new graphTitleDisplayStruc();
      phdBaseListCl<graphTitleDisplayStruc> workList = null;

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("InIdCodeType", (int)IdCodeLevelEnum.CaseId);
      PhdAdoClass.CmdText =
          @"select cic.CorpIdCodeId, cic.Label 
          from Corp.IdCodes cic
          where cic.IdCodeLevel = @InIdCodeType
          order by cic.Label;";

      int groupIndex = rList.IndexOfKey("ID Codes");
      workList = rList.Values[groupIndex];

      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        row.TitleCode = PhdAdoClass.GetInt32(0);
        row.TitleStr = PhdAdoClass.GetString(1).Trim();
        workList.AddFromRead(row);
      }
    }

    public string Evaluate(int id) {
      return string.Empty;
    }

    /// <summary>
    /// Runs the volumetric and then the fluids evaluation queries on one connection. The reader is
    /// closed between them so the second ExecuteReader can start. The connection is closed
    /// afterwards only if it is still open.
    /// </summary>
    public void loadTitleEvaluations() {
      try {
        PhdAdoClass.openConnection();
        loadVolumetricsEvals();
        PhdAdoClass.CloseReader();
        loadFluidsEval();


      } catch (Exception ex) {
        throw new Exception("Unable to load Graph Title Evaluations.", ex);
      } finally {
        if (PhdAdoClass.State == ConnectionState.Open) {
          PhdAdoClass.closeConnection();
        }
      }

    }


    CaseVolumetricsStruc volumetricStruc;

    /// <summary>
    /// Keeps the caller's volumetric struct in volumetricStruc, then calls mapVolumetricValues.
    /// </summary>
    public void storeVolumetricValues(ref CaseVolumetricsStruc struc) {
      volumetricStruc = struc;
      mapVolumetricValues();
    }


    private void loadFluidsEval() {
      mapFluidsValues();
      readValues((int)GraphTitleTitleTypeEnum.Fluids);
    }
 

    private void loadVolumetricsEvals() {
      mapVolumetricValues();
      readValues((int)GraphTitleTitleTypeEnum.Volumetric);
    }

    /// <summary>
    /// For each Titles row of the given type, builds text of the form EvalLabel(Param1, Param2,
    /// Param3), leaving out blank parameters. For example, "Sum" with params "A", "" and "C" gives
    /// "Sum(A, C)". The builder is reset at the end of each row.
    /// </summary>
    private void readValues(int titleType){
      StringBuilder sb = new StringBuilder();

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inTitleType", titleType);
      PhdAdoClass.CmdText =
        @"select gt.TitleCode, gt.EvalLabel, gt.Param1, gt.param2, gt.Param3
          from phdGrp.Titles gt
          where (gt.TitleType = @inTitleType);";
      PhdAdoClass.CmdType = CommandType.Text;

      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        PhdAdoClass.GetInt32(0);
        sb.Append(PhdAdoClass.GetString(1).Trim() + "(");
        if (PhdAdoClass.GetString(2).Trim() != string.Empty) {
          sb.Append(PhdAdoClass.GetString(2).Trim());
        }
        // The ", " separator is added before the second and third parameters even when Param1 was
        // blank.
        if (PhdAdoClass.GetString(3).Trim() != string.Empty) {
          sb.Append(", " + PhdAdoClass.GetString(3).Trim());
        }
        if (PhdAdoClass.GetString(4).Trim() != string.Empty) {
          sb.Append(", " + PhdAdoClass.GetString(4).Trim());
        }
        sb.Append(")");
        sb.Length = 0;
      }
    }

    private void mapVolumetricValues() {

    }

    private void mapFluidsValues() {

    }
  }
}
