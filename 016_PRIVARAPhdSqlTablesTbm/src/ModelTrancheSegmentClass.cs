/*
 * Reads and writes rows of the Model.TrancheSegment table through a work list inherited from the
 * base table class. getAll sets up a select, clears the list and fills it row by row through
 * fillWorkStruct. setAll first deletes every pending row in one statement, then upserts each
 * Insert or Change row. setById applies the same actions to a single record. The list event
 * handlers fire matching ModelTrancheSegmentEvEnum events and mark the list dirty, and the change
 * handler also records rows whose status is Delete for later deletion.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public class ModelTrancheSegmentClass : phdSqlBaseTable<ModelTrancheSegmentStruc>
  {
    /// <summary>
    /// Shared instance built with the parameterless constructor; instances with their own
    /// data-access label come from ModelTrancheSegmentClassNewInstance instead.
    /// </summary>
    private static readonly ModelTrancheSegmentClass instance =
      new ModelTrancheSegmentClass();
    /// <summary>
    /// Each instance has its own lock object, so the locks in setAll and setById serialize writes
    /// only within one instance.
    /// </summary>
    private Object lockObj;

    public SequenceGenerator seqGenerator;

    #region creators
    public static ModelTrancheSegmentClass ModelTrancheSegmentClassInstance
    { 
      get { return instance; }
    }
    public static ModelTrancheSegmentClass ModelTrancheSegmentClassNewInstance(
      string dalLabel)
    {
      return new ModelTrancheSegmentClass(dalLabel);
    }
    internal ModelTrancheSegmentClass()
    {
      setupSqlStatements();
      lockObj = new Object();
    }
    internal ModelTrancheSegmentClass(string dalLabel) : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new Object();
    }
    #endregion creators

    #region read
    public override phdBaseListCl<ModelTrancheSegmentStruc> getAll()
    {
      bool opened = false;

      // The select text must be set before the connection is opened and the rows are read, and
      // Clear empties the work list so that rows are not appended to an earlier read.
      PrepRead();
      Clear();

      try
      {
        opened = OpenConn();

        ReadRows();
      }
      catch (PhdDbException ex)
      {
        // A database failure is wrapped in a general Exception with the original kept as the inner
        // exception, unlike the write paths, which rethrow PhdDbException.
        throw new Exception("Unable to read the Model.TrancheSegment "
          + "table.", ex);
      }
      finally
      {
        // CloseConn closes only a connection that this call opened, so a connection that was
        // already open stays open for the caller.
        CloseConn(opened);
      }

      return workList;
    }
    #endregion read

    #region write
    public override void setAll()
    {
      ModelTrancheSegmentStruc thisRow = new ModelTrancheSegmentStruc();
      bool opened = false;
      lock (lockObj)
      {
        try
        {
          opened = OpenConn();
          // Deletions run before the loop. Delete-status rows are removed from workList during
          // this step, so the loop only sees the remaining rows, and Clean rows fall through the
          // switch untouched.
          DeleteByPk();
          for (int i = 0; i < workList.Count; i++)
          {
            thisRow = workList[i];
            switch (thisRow.Status)
            {
              // An Insert row is new, so the id returned by the upsert is stored back on it.
              case RecordStatus.Insert:
                {
                  thisRow.ModelTrancheSegmentId =
                    UpsertTable(ref thisRow, base.PhdAdoClass);
                  workList[i] = thisRow;
                  break;
                }
              case RecordStatus.Change:
                {
                  // A changed row keeps its id. UpsertTable sets the Status to Clean before the
                  // row is stored back.
                  UpsertTable(ref thisRow, base.PhdAdoClass);
                  workList[i] = thisRow;
                  break;
                }
            }
          }
        }
        catch (PhdDbException ex)
        {
          // The flag is set on the shared data-access object before rethrowing. The new exception
          // carries only the message, not the original stack.
          base.PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(opened);
        }
      }
    }
    /// <summary>
    /// Builds one comma-separated id string and deletes all the matching rows in a single
    /// statement. For example, deleted ids 5 and 9 plus a work row with id 12 whose status is
    /// Delete give "5, 9, 12".
    /// </summary>
    void DeleteByPk()
    {
      StringBuilder ids = new StringBuilder();
      for (int i = 0; i < workList.DeletedList.Count; i++)
      {
        if (ids.Length > 0)
          ids.Append(", ");
        ids.Append(workList.DeletedList[i].ModelTrancheSegmentId.ToString());
      }
      // The loop walks backwards so that RemoveAt does not shift the indices of rows that have not
      // been visited yet.
      for (int i = workList.Count - 1; i >= 0; i--)
      {
        if (workList[i].Status == RecordStatus.Delete)
        {
          if (ids.Length > 0)
            ids.Append(", ");
          ids.Append(workList[i].ModelTrancheSegmentId.ToString());
          workList.RemoveAt(i);
        }
      }
      // When there is nothing to delete, no statement is sent.
      if (ids.Length > 0)
      {
        base.PhdAdoClass.clearParameters();
        base.PhdAdoClass.CmdType = CommandType.Text;
        base.PhdAdoClass.AddInputParameter<string>("idStr", ids.ToString());
        // The id string is passed as one parameter and split on commas by dbo.DelimitedSplit, and
        // the join limits the delete to rows whose id matches an item.
        base.PhdAdoClass.CmdText =
          "delete from Model.TrancheSegment" +
          @"
          from Model.TrancheSegment t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelTrancheSegmentId; ";
        base.PhdAdoClass.ExecuteNonQuery();
      }
    }
    /// <summary>
    /// Applies one record's Status to the table: an insert stores the returned id, a change
    /// upserts, and a delete runs by primary key. Any other status does nothing. The record is
    /// returned with its possibly updated id and status.
    /// </summary>
    public ModelTrancheSegmentStruc setById(
      ModelTrancheSegmentStruc struc)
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
              {
                struc.ModelTrancheSegmentId =
                  UpsertTable(ref struc, base.PhdAdoClass);
                break;
              }
            case RecordStatus.Change:
              {
                UpsertTable(ref struc, base.PhdAdoClass);
                break;
              }
            case RecordStatus.Delete:
              {
                deleteByPk(struc);
                break;
              }
          }
        }
        catch (PhdDbException ex)
        {
          base.PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(opened);
        }
      }

      return struc;
    }
    private void deleteByPk(ModelTrancheSegmentStruc struc)
    {
      base.PhdAdoClass.clearParameters();
      base.PhdAdoClass.AddInputParameter<int>("inModelTrancheSegmentId",
        struc.ModelTrancheSegmentId);
      base.PhdAdoClass.CmdType = CommandType.Text;
      base.PhdAdoClass.CmdText =
        "delete from Model.TrancheSegment" +
        @" where (ModelTrancheSegmentId = @inModelTrancheSegmentId);";

      try
      {
        base.PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException ex)
      {
        throw new PhdDbException(ex.Message);
      }
    }
    #endregion write

    #region sql_statements
    /// <summary>
    /// Adds the five input parameters and then the output parameter. The output parameter must come
    /// last because UpsertTable finds it at index Count - 1.
    /// </summary>
    private void SetupUpdate(ModelTrancheSegmentStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inModelTrancheSegmentId",
        struc.ModelTrancheSegmentId);
      phdAdo.AddInputParameter<int>("inModelTrancheId",
        struc.ModelTrancheId);
      phdAdo.AddInputParameter<int>("inSequence",
        struc.Sequence);
      phdAdo.AddInputParameter<double>("inThreshold",
        struc.Threshold);
      phdAdo.AddInputParameter<double>("inValue",
        struc.Value);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }
    private int UpsertTable(ref ModelTrancheSegmentStruc struc, IPhdAdo phdAdo)
    {
      int retVal = 0;

      SetupUpdate(struc, phdAdo);
      // Runs the upsert statement built in setupSqlStatements and returns the value of the final
      // parameter, outAutoId, which setAll and setById keep as the id of inserted rows.
      retVal = phdAdo.ExecuteNonQueryOut(base.PhdSqlCode.UpsertStatement,
        CommandType.Text, phdAdo.Command.Parameters.Count - 1);

      struc.Status = RecordStatus.Clean;
      return retVal;
    }
    #endregion sql_statements

    #region read_methods
    private void PrepRead()
    {
      base.PhdAdoClass.clearParameters();
      base.PhdAdoClass.CmdType = CommandType.Text;
      // Rows come sorted by tranche and then by sequence, so each tranche's segments are read in
      // sequence order.
      base.PhdAdoClass.CmdText =
        @"select mts.ModelTrancheSegmentId, mts.ModelTrancheId,
                 mts.Sequence, mts.Threshold, mts.Value
          from Model.TrancheSegment mts 
          order by mts.ModelTrancheId, mts.Sequence;";
    }
    private void ReadRows()
    {
      base.PhdAdoClass.ExecuteReader();

      while (base.PhdAdoClass.Read())
      {
        fillWorkStruct();

        workList.AddFromRead(workStruct);
      }
    }
    #endregion read_methods

    protected override void fillWorkStruct()
    {
      workStruct = new ModelTrancheSegmentStruc();

      // The ordinals follow the column order of the select in PrepRead: 0 is the segment id, 1 the
      // tranche id, 2 the Sequence, 3 the Threshold and 4 the Value. Changing the select means
      // changing these ordinals too.
      workStruct.ModelTrancheSegmentId = base.PhdAdoClass.GetInt32(0);
      workStruct.ModelTrancheId = base.PhdAdoClass.GetInt32(1);
      workStruct.Threshold = base.PhdAdoClass.GetDouble(3);
      workStruct.Value = base.PhdAdoClass.GetDouble(4);
      workStruct.Sequence = base.PhdAdoClass.GetInt32(2);
    }
    #region helpers
    private bool OpenConn()
    {
      bool opened = false;

      // The returned flag is true only when this call opened the connection, which lets CloseConn
      // leave a caller's open connection alone.
      if (base.PhdAdoClass.State != ConnectionState.Open)
      {
        base.PhdAdoClass.openConnection();
        opened = true;
      }

      return opened;
    }
    private void CloseConn(bool opened)
    {
      if (opened)
      {
        if (base.PhdAdoClass.State == ConnectionState.Open)
        {
          base.PhdAdoClass.closeConnection();
        }
      }
    }
    private void setupSqlStatements()
    {
      // TableName has to be set before buildTableSchema runs, because that method creates the data
      // table from base.TableName.
      base.TableId = TableIdCl.TableId("ModelTrancheSegment");
      base.TableName = "ModelTrancheSegment";
      try
      {
        base.PhdSqlCode.BuildUpsertStatment(
          "TrancheSegment", "model", "mts");
      }
      catch (PhdDbException ex)
      {
        throw new PhdDbException(ex.Message);
      }
      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }
    #endregion helpers

    #region event_handlers
    protected override void ListAddEventHandler(Object sender,
      ModelTrancheSegmentStruc data)
    {
      PhdDbEventArgs<ModelTrancheSegmentStruc> ev =
        new PhdDbEventArgs<ModelTrancheSegmentStruc>(data,
          "ModelTrancheSegmentList");
      evMgr.Fire<ModelTrancheSegmentEvEnum, 
        PhdDbEventArgs<ModelTrancheSegmentStruc>>(
        ModelTrancheSegmentEvEnum.ModelTrancheSegmentListAdded,
        this, ev);
      workList.ListDirty = true;
    }
    protected override void ListChangeEventHandler(Object sender,
      ModelTrancheSegmentStruc data)
    {
      PhdDbEventArgs<ModelTrancheSegmentStruc> ev =
        new PhdDbEventArgs<ModelTrancheSegmentStruc>(data,
          "ModelTrancheSegmentList");
      evMgr.Fire<ModelTrancheSegmentEvEnum, 
        PhdDbEventArgs<ModelTrancheSegmentStruc>>(
        ModelTrancheSegmentEvEnum.ModelTrancheSegmentListChanged, 
        this, ev);
      // A row whose status changes to Delete is handed to saveToDeleted so that it can be recorded
      // for deletion.
      if (data.Status == RecordStatus.Delete)
        base.WorkList.saveToDeleted(data);
      workList.ListDirty = true;
    }
    protected override void ListDeleteEventHandler(Object sender,
      ModelTrancheSegmentStruc data)
    {
      PhdDbEventArgs<ModelTrancheSegmentStruc> ev =
        new PhdDbEventArgs<ModelTrancheSegmentStruc>(data,
          "ModelTrancheSegmentList");
      evMgr.Fire<ModelTrancheSegmentEvEnum, 
        PhdDbEventArgs<ModelTrancheSegmentStruc>>(
        ModelTrancheSegmentEvEnum.ModelTrancheSegmentListDeleted, 
        this, ev);
      workList.ListDirty = true;
    }
    #endregion event_handlers

    #region structure
    protected void buildTableSchema()
    {
      // Each buildTableSchema call adds a column with its SQL type to the data table created under
      // TableName.
      createDataTable(base.TableName);
      buildTableSchema("ModelTrancheSegmentId", "int", true);
      buildTableSchema("ModelTrancheId", "int");
      buildTableSchema("Threshold", "float");
      buildTableSchema("Value", "float");
      buildTableSchema("RowAction", "int");
    }
    #endregion structure
  }
}
