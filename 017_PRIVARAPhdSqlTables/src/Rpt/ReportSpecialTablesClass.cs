/*
 * Loads and saves special-table rows (an id, a report names id and a label) through the inherited
 * PhdAdoClass and keeps them in workList. The reads call stored procedures by label or by report
 * names id. getByLabel first searches the loaded list and goes to the database only on a miss,
 * after which it sorts the list and searches again. setAll and setById write inserts, changes and
 * deletes under lockObj on one connection; unlike ReportControlClass, OpenConn here begins no
 * transaction. The list event handlers fire events, mark the list dirty and pass Delete-status
 * rows to saveToDeleted.
 */
using System;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
  public class ReportSpecialTablesClass : phdSqlBaseTable<ReportSpecialTablesStruc>
  {
    /// <summary>
    /// This one shared instance is built with the parameterless constructor, while
    /// ReportSpecialTablesClassNewInstance returns a fresh object bound to the given dal label.
    /// </summary>
    private static readonly ReportSpecialTablesClass instance = new ReportSpecialTablesClass();

    private object lockObj;

    public SequenceGenerator seqGenerator;

    public static ReportSpecialTablesClass ReportSpecialTablesClassInstance
    {
      get { return instance; }
    }

    public static ReportSpecialTablesClass ReportSpecialTablesClassNewInstance(string dalLabel)
    {
      return new ReportSpecialTablesClass(dalLabel);
    }

    #region Constructors
    internal ReportSpecialTablesClass() : base()
    {
      setupSqlStatements();
      lockObj = new object();
    }
    internal ReportSpecialTablesClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion

    #region BaseClass overrides
    public override phdBaseListCl<ReportSpecialTablesStruc> getAll()
    {
      bool opened = false;
      // With no argument, PrepRead calls the by-label procedure with an empty label.
      PrepRead();
      Clear();
      try
      {
        opened = OpenConn();
        ReadRows();
        return workList;
      }
      catch (Exception ex) 
      { 
        // Every exception type is wrapped here, not only PhdDbException.
        throw new Exception("Unable to read the Report Special Tables.", ex); 
      }
      finally
      {
        CloseConn(opened);
      }
    }

    public virtual phdBaseListCl<ReportSpecialTablesStruc> getByReportNamesId(int reportNamesId)
    {
      bool opened = false;
      PrepRead(reportNamesId);
      Clear();
      try
      {
        opened = OpenConn();
        ReadRows();
        return workList;
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to read the Report Special Tables.", ex);
      }
      finally
      {
        CloseConn(opened);
      }
    }
    #endregion

    #region Helper Methods
    public ReportSpecialTablesStruc getByLabel(ReportSpecialTablesStruc struc)
    {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// workList is searched first, and the database is queried only when the label is missing.
    /// Either way the caller gets a record: the matching one, or a new record that has been
    /// cleared.
    /// </summary>
    public ReportSpecialTablesStruc getByLabel(string inLabel)
    {
      ReportSpecialTablesStruc outStruc = new ReportSpecialTablesStruc();
      bool opened = false;
      outStruc.Label = inLabel;
      int rtnPos = workList.BinarySearch(outStruc);
      if (0 <= rtnPos)
      {
        outStruc = workList[rtnPos];
      }
      else
      {
        // No Clear is called before this read, so the rows it returns are appended to those
        // already in workList.
        PrepRead(inLabel);
        try
        {
          opened = OpenConn();
          ReadRows();
        }
        catch (PhdDbException ex)
        {
          throw new Exception("Unable to read the ReportSpecialTables table.", ex);
        }
        finally
        {
          CloseConn(opened);
        }
        // The list is sorted before the second binary search so the search runs over ordered rows,
        // including the ones just appended.
        workList.Sort();
        outStruc.Label = inLabel;
        rtnPos = workList.BinarySearch(outStruc);
        if (0 <= rtnPos)
        {
          outStruc = workList[rtnPos];
        }
        else
        {
          // A label that is still not found yields a cleared record rather than null.
          outStruc.Clear();
        }
      }
      return outStruc;
    }

    public override void setAll()
    {
      ReportSpecialTablesStruc workStruc = new ReportSpecialTablesStruc();
      bool opened = false;
      lock (lockObj)
      {
        try
        {
          opened = OpenConn();
          // Pending deletes run before the workList pass, and both loops walk forward.
          for (int inx = 0; inx < workList.DeletedList.Count; inx++)
          {
            workStruc = workList.DeletedList[inx];
            deleteByPk(workStruc);
          }
          for (int inx = 0; inx < workList.Count; inx++)
          {
            workStruc = workList[inx];
            switch (workStruc.Status)
            {
              case RecordStatus.Insert:
                // The id returned by the upsert procedure becomes the record's id; for Change rows
                // below, the returned id is dropped.
                workStruc.ReportSpecialTablesId = UpsertTable(ref workStruc, PhdAdoClass);
                workList[inx] = workStruc;
                break;
              case RecordStatus.Change:
                UpsertTable(ref workStruc, PhdAdoClass);
                workList[inx] = workStruc;
                break;
              case RecordStatus.Delete:
                deleteByPk(workStruc);
                break;
            }
          }
          // DeletedList is cleared only after every write has succeeded, so a failed run keeps its
          // pending deletes.
          workList.DeletedList.Clear();
        }
        catch (PhdDbException ex)
        {
          // The rethrown PhdDbException carries only the message of the original.
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(opened);
        }
      }
    }

    /// <summary>
    /// Saves a single record by its Status and returns the same object, with its new id after an
    /// insert. A Delete removes the row from the database but does not touch workList.
    /// </summary>
    public ReportSpecialTablesStruc setById(ReportSpecialTablesStruc struc)
    {
      bool opened = false;
      lock (lockObj)
      {
        try
        {
          opened = OpenConn();
          switch (struc.Status)
          {
            case RecordStatus.Insert:
              struc.ReportSpecialTablesId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }
        }
        catch (PhdDbException ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(opened);
        }
      }
      return struc;
    }

    /// <summary>
    /// This method does not open a connection, so the caller must already have one open, as setAll
    /// and setById do. A failure is rethrown with only its message.
    /// </summary>
    private void deleteByPk (ReportSpecialTablesStruc struc)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inReportSpecialTablesId", struc.ReportSpecialTablesId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
          @"delete from RptMeta.ReportSpecialTables where (ReportSpecialTablesId = @inReportSpecialTablesId);";
      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException ex)
      {
        throw new PhdDbException(ex.Message);
      }
    }

    private void SetupUpdate(ReportSpecialTablesStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inReportSpecialTablesId", struc.ReportSpecialTablesId);
      phdAdo.AddInputParameter<int>("inReportNamesId", struc.ReportNamesId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      // Three inputs come first, so the output parameter sits at index 3, which is the index
      // UpsertTable passes.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    private int UpsertTable(ref ReportSpecialTablesStruc struc, IPhdAdo phdAdo)
    {
      SetupUpdate(struc, phdAdo);
      int autoId = phdAdo.ExecuteNonQueryOut("PhdReports.rptMeta.Upsert_ReportSpecialTables",
                                         CommandType.StoredProcedure, 3);
      // Status becomes Clean only if the procedure call returns without throwing.
      struc.Status = RecordStatus.Clean;
      return autoId;
    }

    /// <summary>
    /// An empty label is the default when no argument is given.
    /// </summary>
    private void PrepRead(string inLabel = "")
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "PhdReports.rptMeta.LoadRptSpecTablesByLabel";
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
    }

    private void PrepRead(int reportNamesId)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "PhdReports.rptMeta.LoadRptSpecTables";
      PhdAdoClass.AddInputParameter<int>("inRptNameId", reportNamesId);
    }

    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// Columns are read by the fixed positions 0, 1 and 2, not by the ordinals PrimeOrdinals
    /// stores, so the procedures must return id, names id and label in that order. The label is
    /// trimmed.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new ReportSpecialTablesStruc();
      workStruct.ReportSpecialTablesId = PhdAdoClass.GetInt32(0);
      workStruct.ReportNamesId = PhdAdoClass.GetInt32(1);
      workStruct.Label = PhdAdoClass.GetString(2).Trim();
    }

    private void PrimeOrdinals()
    {
      // These ordinals are stored in static ReportsConst fields shared across instances, and the
      // label column is looked up under the name RptSpecialLabel.
      ReportsConst.ReportSpecialNamesIdPos = PhdAdoClass.GetOrdinal("ReportSpecialTablesId");
      ReportsConst.RptSpecialNamesIdPos = PhdAdoClass.GetOrdinal("ReportNamesId");
      ReportsConst.RptSpecialLabelPos = PhdAdoClass.GetOrdinal("RptSpecialLabel");
    }

    /// <summary>
    /// Only opens the connection; no transaction is begun, so each statement stands on its own.
    /// </summary>
    private bool OpenConn()
    {
      bool tmpOpened = false;
      if (PhdAdoClass.State != ConnectionState.Open)
      {
        PhdAdoClass.openConnection();
        tmpOpened = true;
      }
      return tmpOpened;
    }

    private void CloseConn(bool opened)
    {
      if (opened && PhdAdoClass.State == ConnectionState.Open)
      {
        PhdAdoClass.closeConnection();
      }
    }
    #endregion

    #region Setup per class Table

    private void setupSqlStatements()
    {
      // TableId is looked up by the same schema-qualified name that TableName is then given.
      TableId = TableIdCl.TableId("RptMeta.ReportSpecialTables");
      TableName = "RptMeta.ReportSpecialTables";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    #endregion

    #region EventsProcessor - fire/setup/get/process - add Events as needed

    protected override void ListAddEventHandler(object sender, ReportSpecialTablesStruc data)
    {
      PhdDbEventArgs<ReportSpecialTablesStruc> dbArgs =
        new PhdDbEventArgs<ReportSpecialTablesStruc>(data, "ReportSpecialTablesList");
      evMgr.Fire(ReportSpecialTablesEvEnum.ReportSpecialTablesListAdded, this, dbArgs);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ReportSpecialTablesStruc data)
    {
      PhdDbEventArgs<ReportSpecialTablesStruc> dbArgs =
        new PhdDbEventArgs<ReportSpecialTablesStruc>(data, "ReportSpecialTablesList");
      evMgr.Fire(ReportSpecialTablesEvEnum.ReportSpecialTablesListChanged, this, dbArgs);
      // A record whose status turns to Delete goes to saveToDeleted, which feeds the delete pass
      // at the start of setAll.
      if (data.Status == RecordStatus.Delete) WorkList.saveToDeleted(data);
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ReportSpecialTablesStruc data)
    {
      PhdDbEventArgs<ReportSpecialTablesStruc> dbArgs =
        new PhdDbEventArgs<ReportSpecialTablesStruc>(data, "ReportSpecialTablesList");
      evMgr.Fire(ReportSpecialTablesEvEnum.ReportSpecialTablesListDeleted, this, dbArgs);
      workList.ListDirty = true;
    }
    #endregion

    #region DataTable Schema

    protected void buildTableSchema()
    {
      // The DataTable holds the id, the names id, the label and a RowAction column.
      createDataTable("ReportSpecialTables");
      buildTableSchema("ReportSpecialTablesId", "int", true);
      buildTableSchema("ReportNamesId", "int");
      buildTableSchema("Label", "string");
      buildTableSchema("RowAction", "int");
    }
    #endregion
  }
}
