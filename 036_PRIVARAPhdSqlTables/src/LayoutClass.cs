/*
 * Keeps an in-memory list of Layout records, each with its own list of CustomMap rows, and saves
 * both back to the PhdRules Imp.Layout and imp.CustomMap tables. On a read, every row pairs a
 * layout with one custom map. ReadRows groups consecutive rows that share a LayoutId into one
 * layout and fills that layout's map list. Saving through setAll or setById runs under lockObj and
 * upserts the layout first, so a new layout's id is known before SetCustomMap applies each map's
 * Insert, Change or Delete. List events mark the list dirty, and a record set to Delete moves into
 * the deleted list that DeleteByPk reads.
 */
using System;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.EventManager;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables {
  //  ===============================  Imp.LayoutClass  ============================================

  public class LayoutClass : phdSqlBaseTable<LayoutStruc> {
    /// <summary>
    /// Shared instance built on the default data-access setup; LayoutClassNewInstance builds one
    /// bound to the given dal label.
    /// </summary>
    public static LayoutClass LayoutClassInstance {
      get {
        return instance;
      }
    }

    // For other dals.
    public static LayoutClass LayoutClassNewInstance(string dalLabel) {
      return new LayoutClass(dalLabel);
    }
    private static readonly LayoutClass instance = new LayoutClass();

    /// <summary>
    /// Per-instance lock taken by setAll and setById, so concurrent saves on the same instance do
    /// not interleave commands on the shared PhdAdoClass.
    /// </summary>
    private object lockObj;

    public SequenceGenerator seqGenerator;

    internal LayoutClass() {
      setupSqlStatements();

      lockObj = new object();
    }

    internal LayoutClass(string dalLabel)
      : base(dalLabel) {

      setupSqlStatements();

      lockObj = new object();
    }

    /// <summary>
    /// Clears the cached list and reloads it. Unlike getByLabel, any exception here, not only a
    /// PhdDbException, is wrapped with the table name.
    /// </summary>
    public override phdBaseListCl<LayoutStruc> getAll() {
      bool opened = false;

      PrepRead();
      Clear();

      try {
        opened = OpenConn();

        ReadRows();
      }
      catch (Exception ex) {
        throw new Exception("Unable to read the Imp.Layout table.", ex);
      }
      finally {
        CloseConn(opened);
      }

      return workList;
    }


    public LayoutStruc getByLabel(LayoutStruc struc) {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Searches the cache with a label-only probe and falls back to reading that label from the
    /// database. It then sorts the list and searches again, and returns a cleared probe when the
    /// label is still not found.
    /// </summary>
    public LayoutStruc getByLabel(string inLabel) {
      //  check for the data first.
      LayoutStruc compStruc = new LayoutStruc();
      bool openConn = false;

      compStruc.Label = inLabel;
      int indx = workList.BinarySearch(compStruc);
      if (indx >= 0)
        compStruc = workList[indx];
      else {
        PrepRead(inLabel);

        try {
          openConn = OpenConn();

          ReadRows();
        }
        catch (PhdDbException ex) {
          throw new Exception("Unable to read the Layout table.", ex);
        }
        finally {
          CloseConn(openConn);
        }

        workList.Sort();
        compStruc.Label = inLabel;
        indx = workList.BinarySearch(compStruc);
        if (indx >= 0)
          compStruc = workList[indx];
        else
          compStruc.Clear();
      }

      return compStruc;
    }

    /// <summary>
    /// DeleteByPk runs first, so the loop never meets Delete records. Clean layouts are still
    /// visited because their maps can hold pending changes while the layout row has none. For an
    /// insert, UpsertTable must run before SetCustomMap so that LayoutId holds the new id for new
    /// maps to copy.
    /// </summary>
    public override void setAll() {
      LayoutStruc struc = new LayoutStruc();

      //  Lock this portion for any changes.
      lock (lockObj) {
        bool opened = false;

        try {

          opened = OpenConn();

          DeleteByPk();

          for (int indx = 0; indx < workList.Count; indx++) {
            struc = workList[indx];

            switch (struc.Status) {
              case RecordStatus.Clean: {
                  SetCustomMap(struc.CustomMaps, ref struc);

                  break;
                }
              case RecordStatus.Insert: {

                  struc.LayoutId = UpsertTable(ref struc, PhdAdoClass, "");

                  SetCustomMap(struc.CustomMaps, ref struc);

                  break;
                }
              case RecordStatus.Change: {
                  UpsertTable(ref struc, PhdAdoClass, "");

                  SetCustomMap(struc.CustomMaps, ref struc);

                  break;
                }
            } // switch (struc.Status) {
          } // for (int indx = 0; indx < workList.Count; indx++) {
        } // try {
        catch (PhdDbException ex) {
          // Flags the failure on the shared data-access object, then rethrows with only the
          // original message.
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally {
          CloseConn(opened);
        }
      } // lock (lockObj) {
    }

    /// <summary>
    /// Deletes records that are stored in the "deleted" list and then
    /// from the WorkList. Uses a stringbuilder to create a string of the
    /// ids for table deletion and a seperate syntax for removing the records
    /// from the Worklist.
    /// </summary>
    private void DeleteByPk() {
      // Example: DeletedList holds layouts 3 and 5, and workList has layout 8 marked Delete. The
      // string "3, 5, 8" goes to DelimitedSplit as one parameter, and one statement removes all
      // three Layout rows.
      StringBuilder sb = new StringBuilder();
      for (int curr = 0; curr < workList.DeletedList.Count; curr++) {
        if (sb.Length > 0)
          sb.Append(", ");

        sb.Append(workList.DeletedList[curr].LayoutId.ToString());
      }

      // Walks backwards so RemoveAt does not shift the entries still to be visited.
      for (int indx = workList.Count - 1; indx >= 0; indx--) {
        if (workList[indx].Status == RecordStatus.Delete) {
          if (sb.Length > 0)
            sb.Append(", ");

          sb.Append(workList[indx].LayoutId.ToString());
          workList.RemoveAt(indx);
        } // if (workList[indx].Status == RecordStatus.Delete) {
      } // for (int indx = workList.Count - 1; indx >= 0; indx--) {

      if (sb.Length > 0) {
        PhdAdoClass.clearParameters();

        PhdAdoClass.CmdType = CommandType.Text;

        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());

        PhdAdoClass.CmdText =
          @"delete from PhdRules.Imp.Layout
          from PhdRules.Imp.Layout t 
          inner join PhdRules.dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.LayoutId; ";

        PhdAdoClass.ExecuteNonQuery();
      } // if (sb.Length > 0) {
    }

    /// <summary>
    /// Saves one layout outside the list. Clean, Insert and Change also save its maps, while Delete
    /// removes only the Layout row by id and does not touch its maps.
    /// </summary>
    public LayoutStruc setById(LayoutStruc struc) {
      bool opened = false;

      //  Lock this portion for any changes.
      lock (lockObj) {

        try {
          opened = OpenConn();

          switch (struc.Status) {
            case RecordStatus.Clean: {
                SetCustomMap(struc.CustomMaps, ref struc);

                break;
              }
            case RecordStatus.Insert: {

                struc.LayoutId = UpsertTable(ref struc, PhdAdoClass, "");

                SetCustomMap(struc.CustomMaps, ref struc);

                break;
              }
            case RecordStatus.Change: {
                UpsertTable(ref struc, PhdAdoClass, "");

                SetCustomMap(struc.CustomMaps, ref struc);

                break;
              }
            case RecordStatus.Delete: {
                deleteByPk(struc);
                break;
              }
          } // switch (struc.Status) {
        }
        catch (PhdDbException ex) {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally {
          CloseConn(opened);
        }
      } // lock (lockObj) {
      return struc;
    }

    private void deleteByPk(LayoutStruc struc) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inLayoutId", struc.LayoutId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"delete from PhdRules.Imp.Layout where (LayoutId = @inLayoutId);";

      try {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException ex) {
        throw new PhdDbException(ex.Message);
      }
    }

    /// <summary>
    /// Only the id and label are sent for a layout; outAutoId is added last so UpsertTable can find
    /// it at Count - 1.
    /// </summary>
    private void SetupUpdate(LayoutStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inLayoutId", struc.LayoutId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);

      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Saves each map according to its own status. An Insert first copies the layout's LayoutId, so
    /// a map added under a just-inserted layout points at the id UpsertTable returned. Change
    /// upserts, Delete removes the row by CustomMapId, and Clean maps fall through the switch.
    /// </summary>
    private void SetCustomMap(phdBaseListCl<CustomMapStruc> mapList, ref LayoutStruc layout) {
      for (int indx = 0; indx < mapList.Count; indx++) {
        CustomMapStruc item = mapList[indx];

        switch (item.Status) {
          case RecordStatus.Insert: {
              item.LayoutId = layout.LayoutId;
              item.CustomMapId = Upsert_CustomMap(item, "");
              break;
            }
          case RecordStatus.Change: {
              Upsert_CustomMap(item, "");
              break;
            }
          case RecordStatus.Delete: {
              DeleteCustomMap(item);
              break;
            }
        } // switch (item.Status) {
      } // for (int indx = 0; indx < mapList.Count; indx++) {
    }

    /// <summary>
    /// No catch here: a failure rises to the catch in setAll or setById, which flags
    /// TransactionError.
    /// </summary>
    private void DeleteCustomMap(CustomMapStruc struc) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inCustomMapId", struc.CustomMapId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        @"delete from PhdRules.imp.CustomMap 
            where CustomMapId = @inCustomMapId";

      PhdAdoClass.ExecuteNonQuery();
    }

    /// <summary>
    /// Sends every map field to upsert_CustomMap, with outAutoId added last so Count - 1 points at
    /// it; SetCustomMap stores the returned id only for inserts.
    /// </summary>
    private int Upsert_CustomMap(CustomMapStruc struc, string cmMerge) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inCustomMapId", struc.CustomMapId);
      PhdAdoClass.AddInputParameter<int>("inLayoutId", struc.LayoutId);
      PhdAdoClass.AddInputParameter<int>("inSequence", struc.Sequence);
      PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
      PhdAdoClass.AddInputParameter<string>("inSrcTable", struc.SrcTable);
      PhdAdoClass.AddInputParameter<string>("inSrcColumn", struc.SrcColumn);
      PhdAdoClass.AddInputParameter<int>("inActionItemId", struc.ActionItemId);
      PhdAdoClass.AddInputParameter<bool>("inReplace", struc.Replace);
      PhdAdoClass.AddInputParameter<double>("inDefaultValue", struc.DefaultValue);

      PhdAdoClass.AddOutputParameter<int>("outAutoId");
      int outId = PhdAdoClass.ExecuteNonQueryOut("phdRules.Imp.upsert_CustomMap",
                                            System.Data.CommandType.StoredProcedure,
                                            PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;

      return outId;
    }

    /// <summary>
    /// Same output-parameter pattern as Upsert_CustomMap; the returned id matters only to the
    /// Insert branches, which store it in LayoutId.
    /// </summary>
    private int UpsertTable(ref LayoutStruc struc, IPhdAdo phdAdo, string layoutMerge) {
      SetupUpdate(struc, phdAdo);
      int outId = phdAdo.ExecuteNonQueryOut("phdRules.Imp.upsert_LayOut",
                                            System.Data.CommandType.StoredProcedure,
                                            phdAdo.Command.Parameters.Count - 1);

      struc.Status = RecordStatus.Clean;

      return outId;
    }

    /// <summary>
    /// getAll uses the empty default label, while getByLabel passes the label it is looking for.
    /// </summary>
    private void PrepRead(string inLabel = "") {
      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = CommandType.StoredProcedure;

      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);

      PhdAdoClass.CmdText = @"phdRules.imp.read_Layout";
    }

    /// <summary>
    /// Example: rows (LayoutId 1, map 10), (1, map 11) and (2, map 0) give layout 1 with maps 10
    /// and 11, and layout 2 with no maps, because a map is added only when its CustomMapId is above
    /// zero. The grouping needs each layout's rows to be adjacent, since a LayoutId that comes back
    /// later starts a second entry. lastId starts at 0, so the first row must carry a nonzero
    /// LayoutId for a layout and mapList to exist.
    /// </summary>
    private void ReadRows() {
      bool cont = false;
      int lastId = 0;
      int id;

      phdBaseListCl<CustomMapStruc> mapList = null;

      PhdAdoClass.ExecuteReader();
      // Must run after ExecuteReader and before any Get call, because every position read below
      // comes from it.
      PrimeOrdinals();

      cont = PhdAdoClass.Read();
      while (cont) {
        id = PhdAdoClass.GetInt32(ImportConst.LayoutIdPos);
        if (id != lastId) {
          fillWorkStruct();
          workList.AddFromRead(workStruct);
          lastId = id;
          // Map rows that follow for the same layout go into this layout's map list.
          mapList = workStruct.CustomMaps;
        }

        CustomMapStruc map = FillMapStruc();
        if (map.CustomMapId > 0)
          mapList.AddFromRead(map);

        cont = PhdAdoClass.Read();
      } // while (cont) {
    } // private void ReadRows() {

    /// <summary>
    /// Builds the layout with an empty map list, which ReadRows then fills from the current and
    /// following rows.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new LayoutStruc();

      workStruct.LayoutId = PhdAdoClass.GetInt32(ImportConst.LayoutIdPos);
      workStruct.Label = PhdAdoClass.GetString(ImportConst.LayoutLabelPos).Trim();
      workStruct.CustomMaps = new phdBaseListCl<CustomMapStruc>();
    }

    /// <summary>
    /// Reads the map columns of the current row by the positions PrimeOrdinals found; text fields
    /// are trimmed.
    /// </summary>
    private CustomMapStruc FillMapStruc() {
      CustomMapStruc struc = new CustomMapStruc() {
        CustomMapId = PhdAdoClass.GetInt32(ImportConst.CustomMapIdPos),
        LayoutId = PhdAdoClass.GetInt32(ImportConst.CustomMapLayoutIdPos),
        Sequence = PhdAdoClass.GetInt32(ImportConst.SequencePos),
        Label = PhdAdoClass.GetString(ImportConst.CustomMapLabelPos).Trim(),
        SrcTable = PhdAdoClass.GetString(ImportConst.SrcTablePos).Trim(),
        SrcColumn = PhdAdoClass.GetString(ImportConst.SrcColumnPos).Trim(),
        ActionItemId = PhdAdoClass.GetInt32(ImportConst.ActionItemIdPos),
        Replace = PhdAdoClass.GetBoolean(ImportConst.ReplacePos),
        DefaultValue = PhdAdoClass.GetDouble(ImportConst.DefaultValuePos)
      };

      return struc;
    }

    /// <summary>
    /// Looks up each column's position by name in the open reader and stores it in ImportConst, so
    /// the reads do not depend on the procedure's column order. Layout and map columns use distinct
    /// names such as LayoutLabel and CustomMapLabel because both arrive in the same row.
    /// </summary>
    private void PrimeOrdinals() {
      //  Layout ordinals first.
      ImportConst.LayoutIdPos = PhdAdoClass.GetOrdinal("LayoutId");
      ImportConst.LayoutLabelPos = PhdAdoClass.GetOrdinal("LayoutLabel");
      //  CustomMap ordinals.
      ImportConst.CustomMapIdPos = PhdAdoClass.GetOrdinal("CustomMapId");
      ImportConst.CustomMapLayoutIdPos = PhdAdoClass.GetOrdinal("CustomMapLayoutId");
      ImportConst.SequencePos = PhdAdoClass.GetOrdinal("Sequence");
      ImportConst.CustomMapLabelPos = PhdAdoClass.GetOrdinal("CustomMapLabel");
      ImportConst.SrcTablePos = PhdAdoClass.GetOrdinal("SrcTable");
      ImportConst.SrcColumnPos = PhdAdoClass.GetOrdinal("SrcColumn");
      ImportConst.ActionItemIdPos = PhdAdoClass.GetOrdinal("ActionItemId");
      ImportConst.ReplacePos = PhdAdoClass.GetOrdinal("Replace");
      ImportConst.DefaultValuePos = PhdAdoClass.GetOrdinal("DefaultValue");
    }

    /// <summary>
    /// Returns true only when this call opened the connection, so CloseConn leaves a connection
    /// that a caller opened earlier open.
    /// </summary>
    private bool OpenConn() {
      bool opened = false;

      if (PhdAdoClass.State != ConnectionState.Open) {
        PhdAdoClass.openConnection();
        opened = true;
      } // if (PhdAdoClass.State != ConnectionState.Open) {
      return opened;
    }

    private void CloseConn(bool opened) {
      if (opened)
        if (PhdAdoClass.State == ConnectionState.Open)
          PhdAdoClass.closeConnection();
    }

    /// <summary>
    /// Both constructors call this; TableId is looked up through TableIdCl under the same name that
    /// TableName gets.
    /// </summary>
    private void setupSqlStatements() {
      TableId = TableIdCl.TableId("Imp.Layout");
      TableName = "Imp.Layout";

      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// All three list handlers publish the change through evMgr and then mark the list dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, LayoutStruc data) {
      PhdDbEventArgs<LayoutStruc> ev = new PhdDbEventArgs<LayoutStruc>(data, "LayoutList");
      evMgr.Fire(LayoutEvEnum.LayoutListAdded, this, ev);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, LayoutStruc data) {
      PhdDbEventArgs<LayoutStruc> ev = new PhdDbEventArgs<LayoutStruc>(data, "LayoutList");
      evMgr.Fire(LayoutEvEnum.LayoutListChanged, this, ev);

      // Moving a record marked Delete into the deleted list is what lets DeleteByPk find its
      // LayoutId on the next setAll.
      if (data.Status == RecordStatus.Delete)
        WorkList.saveToDeleted(data);

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, LayoutStruc data) {
      PhdDbEventArgs<LayoutStruc> ev = new PhdDbEventArgs<LayoutStruc>(data, "LayoutList");
      evMgr.Fire(LayoutEvEnum.LayoutListDeleted, this, ev);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Defines the columns of the Layout DataTable; the third argument is set only for LayoutId.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("Layout");

      buildTableSchema("LayoutId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("RowAction", "int");
    }

  }
}
