/*
 * Keeps an in-memory list of CustomView rows for the PhdRules imp.CustomView table, loads it
 * through a stored procedure and writes pending changes back. Reads go through PrepRead, which
 * sets up the procedure call, and then ReadRows, which turns each reader row into a struc through
 * fillWorkStruct and appends it to workList. Writes go through setAll for the whole list or
 * setById for one record. Both run under lockObj and upsert each Insert or Change record through
 * the same procedure. List events mark the list dirty, and a record changed to Delete status moves
 * into the deleted list that DeleteByPk reads on the next setAll.
 */
using System;
using System.Data;
using System.Text;

using PRIVARA.EventManager;
using PRIVARA.Common;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables {
  //  ===============================  ImpCustomView  ============================================

  public class CustomViewClass : phdSqlBaseTable<CustomViewStruc> {
    /// <summary>
    /// Shared instance built on the default data-access setup; CustomViewClassNewInstance builds a
    /// separate instance bound to the given dal label.
    /// </summary>
    public static CustomViewClass CustomViewClassInstance {
      get {
        return instance;
      }
    }

    public static CustomViewClass CustomViewClassNewInstance(string dalLabel) {
      return new CustomViewClass(dalLabel);
    }
    private static readonly CustomViewClass instance = new CustomViewClass();

    /// <summary>
    /// Per-instance lock taken by setAll and setById, so two writers on the same instance cannot
    /// interleave their deletes and upserts on the shared PhdAdoClass parameters and connection.
    /// </summary>
    private object lockObj;

    public SequenceGenerator seqGenerator;

    internal CustomViewClass() {
      setupSqlStatements();

      lockObj = new object();
    }

    internal CustomViewClass(string dalLabel)
      : base(dalLabel) {

      setupSqlStatements();

      lockObj = new object();
    }


    /// <summary>
    /// Clears the cached list before reading, so the result holds only the rows the procedure
    /// returns. A PhdDbException is wrapped with the table name, and the connection is closed only
    /// if this call opened it.
    /// </summary>
    public override phdBaseListCl<CustomViewStruc> getAll() {
      bool opened = false;

      PrepRead();
      Clear();

      try {
        opened = OpenConn();

        ReadRows();
      }
      catch (PhdDbException ex) {
        throw new Exception("Unable to read the Imp.CustomView table.", ex);
      }
      finally {
        CloseConn(opened);
      }

      return workList;
    }

    public CustomViewStruc getByLabel(CustomViewStruc struc) {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Looks in the cached list first, using a probe struc that carries only the label. On a miss
    /// it asks the procedure for that label, appends the returned rows, sorts the list and searches
    /// again. If the second search also misses, the probe is cleared and returned, so callers get
    /// an empty struc rather than null.
    /// </summary>
    public CustomViewStruc getByLabel(string inLabel) {
      //  check for the data first.
      CustomViewStruc compStruc = new CustomViewStruc();
      bool openConn = false;

      compStruc.Label = inLabel;
      // BinarySearch only finds an entry when workList is sorted by the comparer it uses; a
      // negative index sends the call to the database read below.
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
          throw new Exception("Unable to read the CustomView table.", ex);
        }
        finally {
          CloseConn(openConn);
        }

        // Sorting after the append keeps this and later binary searches valid.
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

    public CustomViewStruc getByLayout(CustomViewStruc struc) {
      return getByLayout(struc.LayoutId);
    }

    /// <summary>
    /// Runs a direct text query instead of the read procedure and uses only the first row; with no
    /// row, workStruct is cleared. The result is the workStruct field itself, and it is not added
    /// to workList. The finally block closes the connection whenever it is open, not only when this
    /// call opened it.
    /// </summary>
    public CustomViewStruc getByLayout(int layoutId) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("InLayoutId", layoutId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        @"select cv.CustomViewId, cv.LayoutId, cv.Label, cv.QueryStr, cv.EditorXml
          from PhdRules.imp.CustomView cv 
          where cv.LayoutId = @inLayoutId;";

      try {
        PhdAdoClass.openConnection();
        PhdAdoClass.ExecuteReader();

        if (PhdAdoClass.Read())
          fillWorkStruct();
        else
          workStruct.Clear();
      }
      catch (Exception ex) {
        throw new Exception("Loading of Custom View Record failed.", ex);
      }
      finally {
        if (PhdAdoClass.State == ConnectionState.Open)
          PhdAdoClass.closeConnection();
      }

      return workStruct;
    }

    /// <summary>
    /// DeleteByPk runs first and removes Delete rows from workList, so the loop below meets only
    /// Clean, Insert and Change records, and Clean ones fall through the switch. Each upserted
    /// struc is written back into its slot, so the list keeps the Clean status and, for inserts,
    /// the id the procedure returned.
    /// </summary>
    public override void setAll() {
      CustomViewStruc struc = new CustomViewStruc();

      //  Lock this portion for any changes.
      lock (lockObj) {
        bool opened = false;

        try {

          opened = OpenConn();

          DeleteByPk();

          for (int indx = 0; indx < workList.Count; indx++) {
            struc = workList[indx];

            switch (struc.Status) {
              case RecordStatus.Insert: {
                  struc.CustomViewId = UpsertTable(ref struc, PhdAdoClass);
                  workList[indx] = struc;
                  break;
                }
              case RecordStatus.Change: {
                  UpsertTable(ref struc, PhdAdoClass);
                  workList[indx] = struc;
                  break;
                }
            } // switch (struc.Status) {
          } // for (int indx = 0; indx < workList.Count; indx++) {
        } // try {
        catch (PhdDbException ex) {
          // Flags the failure on the shared data-access object before rethrowing; only the
          // original message is carried into the new exception.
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
      // Example: DeletedList holds ids 4 and 7, and workList has id 9 marked Delete. The string
      // becomes "4, 7, 9" and is sent as one parameter, which DelimitedSplit splits on commas, so
      // a single statement deletes all three rows.
      StringBuilder sb = new StringBuilder();
      for (int curr = 0; curr < workList.DeletedList.Count; curr++) {
        if (sb.Length > 0)
          sb.Append(", ");

        sb.Append(workList.DeletedList[curr].CustomViewId.ToString());
      }

      // Walks backwards so RemoveAt does not shift the entries still to be visited.
      for (int indx = workList.Count - 1; indx >= 0; indx--) {
        if (workList[indx].Status == RecordStatus.Delete) {
          if (sb.Length > 0)
            sb.Append(", ");

          sb.Append(workList[indx].CustomViewId.ToString());
          workList.RemoveAt(indx);
        } // if (workList[indx].Status == RecordStatus.Delete) {
      } // for (int indx = workList.Count - 1; indx >= 0; indx--) {

      // With no ids collected, no statement is sent.
      if (sb.Length > 0) {
        PhdAdoClass.clearParameters();

        PhdAdoClass.CmdType = CommandType.Text;

        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());

        PhdAdoClass.CmdText =
          @"delete from PhdRules.Imp.CustomView
          from PhdRules.Imp.CustomView t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CustomViewId; ";

        PhdAdoClass.ExecuteNonQuery();

      } // if (sb.Length > 0) {
    }

    /// <summary>
    /// Saves one record outside the list and, unlike setAll, handles Delete itself through
    /// deleteByPk. The returned struc carries the new id after an insert and Clean status after any
    /// upsert.
    /// </summary>
    public CustomViewStruc setById(CustomViewStruc struc) {
      bool opened = false;

      //  Lock this portion for any changes.
      lock (lockObj) {

        try {
          opened = OpenConn();

          switch (struc.Status) {
            case RecordStatus.Insert: {
                struc.CustomViewId = UpsertTable(ref struc, PhdAdoClass);
                break;
              }
            case RecordStatus.Change: {
                UpsertTable(ref struc, PhdAdoClass);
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

    private void deleteByPk(CustomViewStruc struc) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inCustomViewId", struc.CustomViewId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"delete from phdRules.Imp.CustomView where (CustomViewId = @inCustomViewId);";

      try {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException ex) {
        throw new PhdDbException(ex.Message);
      }
    }

    /// <summary>
    /// A null EditorXml is sent as an empty string. outAutoId is added last, which UpsertTable
    /// relies on to find it.
    /// </summary>
    private void SetupUpdate(CustomViewStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inCustomViewId", struc.CustomViewId);
      phdAdo.AddInputParameter<int>("inLayoutId", struc.LayoutId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<string>("inQueryStr", struc.QueryStr);
      if ((struc.EditorXml == null))
        phdAdo.AddInputParameter<string>("inEditorXml", "");
      else
        phdAdo.AddInputParameter<string>("inEditorXml", struc.EditorXml);

      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    private int UpsertTable(ref CustomViewStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(struc, phdAdo);
      // Count - 1 is the position of outAutoId, the last parameter SetupUpdate adds; outId is what
      // the call returns for it.
      int outId = phdAdo.ExecuteNonQueryOut("phdRules.imp.upsert_customView",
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

      PhdAdoClass.CmdText = @"PhdRules.imp.readCustomView";
    }

    /// <summary>
    /// fillWorkStruct builds a fresh struc for every row before it is added, so list entries are
    /// separate objects.
    /// </summary>
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      } // while (PhdAdoClass.Read()) {
    }

    /// <summary>
    /// Reads columns by fixed position, so the procedure must return CustomViewId, LayoutId, Label,
    /// QueryStr and EditorXml in that order, as getByLayout's select does; text fields are trimmed.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new CustomViewStruc();

      workStruct.CustomViewId = PhdAdoClass.GetInt32(0);
      workStruct.LayoutId = PhdAdoClass.GetInt32(1);
      workStruct.Label = PhdAdoClass.GetString(2).Trim();
      workStruct.QueryStr = PhdAdoClass.GetString(3).Trim();
      workStruct.EditorXml = PhdAdoClass.GetString(4).Trim();
    }

    /// <summary>
    /// Returns true only when this call opened the connection, so CloseConn closes only what it
    /// opened and leaves a connection that a caller opened earlier open.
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
    /// Both constructors call this before lockObj is set.
    /// </summary>
    private void setupSqlStatements() {
      TableName = "CustomView";

      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// All three list handlers publish the change through evMgr and then mark the list dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, CustomViewStruc data) {
      PhdDbEventArgs<CustomViewStruc> ev = new PhdDbEventArgs<CustomViewStruc>(data, "CustomViewList");
      evMgr.Fire(CustomViewEvEnum.CustomViewListAdded, this, ev);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, CustomViewStruc data) {
      PhdDbEventArgs<CustomViewStruc> ev = new PhdDbEventArgs<CustomViewStruc>(data, "CustomViewList");
      evMgr.Fire(CustomViewEvEnum.CustomViewListChanged, this, ev);

      // Moving a record marked Delete into the deleted list is what lets DeleteByPk find its id in
      // DeletedList on the next setAll.
      if (data.Status == RecordStatus.Delete)
        WorkList.saveToDeleted(data);

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, CustomViewStruc data) {
      PhdDbEventArgs<CustomViewStruc> ev = new PhdDbEventArgs<CustomViewStruc>(data, "CustomViewList");
      evMgr.Fire(CustomViewEvEnum.CustomViewListDeleted, this, ev);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Defines the columns of the CustomView DataTable; the third argument is set only for
    /// CustomViewId.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("CustomView");

      buildTableSchema("CustomViewId", "int", true);
      buildTableSchema("LayoutId", "int");
      buildTableSchema("Label", "string");
      buildTableSchema("QueryStr", "string");
      buildTableSchema("RowAction", "int");
    }
  }
}
