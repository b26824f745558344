/*
 * Reads and writes report-control rows through the PhdAdoClass data-access object it inherits from
 * phdSqlBaseTable, and keeps loaded rows in workList. The readers, getAll and getAllByUser, set up
 * a command and call Clear. They then open a connection and transaction through OpenConn, stream
 * rows through ReadRows into fillWorkStruct, and release the connection through CloseConn. setAll
 * saves pending edits under lockObj on one connection. It deletes the rows in DeletedList first,
 * then inserts, updates or deletes each workList row according to its Status. The list event
 * handlers fire events and mark the list dirty.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
  public class ReportControlClass : phdSqlBaseTable<ReportControlStruc>
  {
    /// <summary>
    /// This instance is built up front with the parameterless constructor and is shared by everyone
    /// who reads ReportsRunningClassInstance; ReportsRunningClassNewInstance instead returns a
    /// separate object bound to the given dal label each time it is called.
    /// </summary>
    private static readonly ReportControlClass instance = new ReportControlClass();

    /// <summary>
    /// Each instance has its own lock, so setAll calls are serialized per object; two separate
    /// instances do not block each other.
    /// </summary>
    private object lockObj;

    public SequenceGenerator seqGenerator;

    public static ReportControlClass ReportsRunningClassInstance
    {
      get { return instance; }
    }

    public static ReportControlClass ReportsRunningClassNewInstance(string dalLabel)
    {
      return new ReportControlClass(dalLabel);
    }
    #region Constructors
    internal ReportControlClass() : base()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    internal ReportControlClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    public ReportControlClass(string dalLabel, string dbLabel)
      : base(dalLabel, dbLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion

    #region BaseClass overrides
    /// <summary>
    /// Loads the list based on the given user
    /// </summary>
    public phdBaseListCl<ReportControlStruc> getAllByUser(int userId)
    {
      // opened is true only when this call opened the connection, so finally closes only what it
      // opened and leaves a caller's open connection alone.
      bool opened = false;
      PhdAdoClass.clearParameters();
      // The user id is the only parameter the stored procedure receives; the rows come back
      // through the same ReadRows path as getAll.
      PhdAdoClass.AddInputParameter<int>("inUserId", userId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "phdReports.RptMeta.ReadRptControl";
      Clear();
      try
      {
        opened = OpenConn();
        ReadRows();
        return workList;
      }
      catch (PhdDbException ex)
      {
        // A PhdDbException is wrapped with the inner exception kept; any other exception type
        // passes through unwrapped.
        throw new Exception("Unable to read the RptMeta.ReportsRunning table.", ex);
      }
      finally
      {
        CloseConn(opened);
      }
    }

    public override phdBaseListCl<ReportControlStruc> getAll()
    {
      bool opened = false;
      PrepRead();
      Clear();
      try
      {
        opened = OpenConn();
        ReadRows();
        return workList;
      }
      catch (PhdDbException ex)
      {
        throw new Exception("Unable to read the RptMeta.ReportsRunning table.", ex);
      }
      finally
      {
        CloseConn(opened);
      }
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// Returns false when no row matches and also when any exception occurs, because the catch
    /// swallows everything. Unlike OpenConn, it opens the connection without a transaction, and
    /// finally closes it whenever it is not closed.
    /// </summary>
    public bool IsSingleCaseReport(int reportControlId)
    {
      bool rtnbool = false;
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inReportControlId", reportControlId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"select singleCase 
          from PhdReports.phdRpt.ReportControl 
          where (reportControlId = @InReportCOntrolId);";
      try
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.ExecuteReader();
        if (PhdAdoClass.Read())
        {
          rtnbool = PhdAdoClass.GetBoolean(0);
        }
      }
      catch (Exception)
      {
        // ignored
      }
      finally
      {
        if (PhdAdoClass.State != ConnectionState.Closed) PhdAdoClass.closeConnection();
      }
      return rtnbool;
    }

    public override void setAll()
    {
      ReportControlStruc tmpInst = new ReportControlStruc();
      bool opened = false;
      lock (lockObj)
      {
        try
        {
          // OpenConn begins a transaction only if it opened the connection; DeleteReport and
          // AddReport then see the state as Open and run inside this transaction instead of
          // opening their own.
          opened = OpenConn();
          //For Deleted ones
          for (int inx = workList.DeletedList.Count - 1; inx >= 0; inx--)
          {
            DeleteReport(workList.DeletedList[inx].ReportControlId);
          }
          //For the workList
          for (int inx = workList.Count - 1; inx >= 0; inx--)
          {
            tmpInst = workList[inx];
            switch (tmpInst.Status)
            {
              case RecordStatus.Insert:
                // AddReport returns the id from the procedure's output parameter, and that id
                // replaces the record's own.
                tmpInst.ReportControlId = AddReport(tmpInst);
                workList[inx] = tmpInst;
                break;
              case RecordStatus.Change:
                // Modified rows go through the update procedure, and the id it returns is dropped.
                UpsertTable(ref tmpInst, PhdAdoClass);
                workList[inx] = tmpInst;
                break;
              case RecordStatus.Delete:
                DeleteReport(tmpInst.ReportControlId);
                break;
            }
          }
          // DeletedList is cleared only after every write has succeeded; if an exception escapes,
          // the list is kept and a later setAll sends those deletes again.
          workList.DeletedList.Clear();
        }
        catch (PhdDbException ex)
        {
          // The transaction is flagged as failed before finally calls CloseConn. The rethrown
          // PhdDbException carries only the message, not the original exception.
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
    /// When no connection is open, this method opens one, begins its own transaction and sets doIt,
    /// so finally ends and closes only what it started. Called from setAll, it joins that open
    /// transaction instead. Any exception flags the transaction as failed and is wrapped.
    /// </summary>
    public void DeleteReport(int reportId)
    {
      bool doIt = false;
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inReportControlId", reportId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "PhdReports.phdRpt.DeleteReportContorl";
      try
      {
        if (PhdAdoClass.State != ConnectionState.Open)
        {
          PhdAdoClass.openConnection();
          PhdAdoClass.BeginTransaction();
          doIt = true;
        }
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to delete Report Control record.", ex);
      }
      finally
      {
        if (doIt && PhdAdoClass.State != ConnectionState.Closed)
        {
          if (PhdAdoClass.TransactionActive) PhdAdoClass.EndTransaction();
          PhdAdoClass.closeConnection();
        }
      }
    }

    public int AddReport(ReportControlStruc struc)
    {
            string cmdText;
            int autoId;
            bool doIt = false;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inReportId", struc.ReportNamesId);
            PhdAdoClass.AddInputParameter<int>("inUserId", struc.UserId);
            PhdAdoClass.AddInputParameter<string>("inReportName", struc.ReportName);
            PhdAdoClass.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
            PhdAdoClass.AddInputParameter<bool>("inSingleCase", struc.SingleCase);
            PhdAdoClass.AddInputParameter<string>("inOrigDatabase", struc.OriginalDatabase);
            PhdAdoClass.AddInputParameter<int>("inCurrencyId", struc.CurrencyId);
            PhdAdoClass.AddInputParameter<int>("inConventionId", struc.ConventionId);
            PhdAdoClass.AddInputParameter<string>("inCurrencyPrefix", struc.CurrencyPrefix);
            PhdAdoClass.AddInputParameter<int>("inReportType", struc.ReportType);
            // The output parameter is added last, so Parameters.Count - 1 below is its index: ten
            // inputs sit at 0 to 9 and the output at 10.
            PhdAdoClass.AddOutputParameter<int>("outAutoId");
            cmdText = "PhdReports.rptMeta.InsertReportControl";
      
      try
      {
        if (PhdAdoClass.State != ConnectionState.Open)
        {
          PhdAdoClass.openConnection();
          PhdAdoClass.BeginTransaction();
          doIt = true;
        }
        autoId = PhdAdoClass.ExecuteNonQueryOut(cmdText, System.Data.CommandType.StoredProcedure, (PhdAdoClass.Command.Parameters.Count - 1));
        return autoId;
      }
      catch (Exception ex)
      {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to Add Report Control record.", ex);
      }
      finally
      {
        if (doIt && PhdAdoClass.State != ConnectionState.Closed)
        {
          if (PhdAdoClass.TransactionActive) PhdAdoClass.EndTransaction();
          PhdAdoClass.closeConnection();
        }
      }
    }

    /// <summary>
    /// Four inputs come first, so the output parameter lands at index 4, which is the index
    /// UpsertTable passes.
    /// </summary>
    private void SetupUpdate(ReportControlStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inReportControlId", struc.ReportControlId);
      phdAdo.AddInputParameter<int>("inReportNamesId", struc.ReportNamesId);
      phdAdo.AddInputParameter<int>("inUserId", struc.UserId);
      phdAdo.AddInputParameter<string>("inReportName", struc.ReportName);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// This method does not open a connection, so the caller must already have phdAdo open. Status
    /// becomes Clean only when the call returns without throwing.
    /// </summary>
    private int UpsertTable(ref ReportControlStruc struc, IPhdAdo phdAdo)
    {
      SetupUpdate(struc, phdAdo);
      int autoId = phdAdo.ExecuteNonQueryOut("rptMeta.Upsert_ReportControl",
                                         CommandType.StoredProcedure, 4);
      struc.Status = RecordStatus.Clean;
      return autoId;
    }

    /// <summary>
    /// Rows are ordered by ReportControlId; ProjectId and OrigDatabase are selected so that
    /// PrimeOrdinals can find them.
    /// </summary>
    private void PrepRead()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        @"select rc.ReportControlId, rc.ReportNamesId, rc.UserId, rc.ReportName, 
                 rc.ProjectId, rc.CorpScenarioId, rc.OrigDatabase
          from PhdReports.phdRpt.ReportControl rc
          order by rc.ReportControlId";
    }

    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();
      // Ordinals are looked up after ExecuteReader because GetOrdinal needs the open result set.
      // They are stored in static ReportControlConst fields that every instance shares.
      PrimeOrdinals();
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
      }
    }

    /// <summary>
    /// The ProjectId column is read into ReportType, and ReportName is trimmed. SingleCase,
    /// OriginalDatabase and the currency fields are not read, so they keep their defaults.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new ReportControlStruc();
      workStruct.ReportControlId = PhdAdoClass.GetInt32(ReportControlConst.ReportControlIdPos);
      workStruct.ReportNamesId = PhdAdoClass.GetInt32(ReportControlConst.ReportNamesIdPos);
      workStruct.UserId = PhdAdoClass.GetInt32(ReportControlConst.UserIdPos);
      workStruct.ReportName = PhdAdoClass.GetString(ReportControlConst.ReportNamePos).Trim();
      workStruct.ReportType = PhdAdoClass.GetInt32(ReportControlConst.ProjectIdPos);
      workStruct.CorpScenarioId = PhdAdoClass.GetInt32(ReportControlConst.CorpScenarioIdPos);
    }

    private void PrimeOrdinals()
    {
      // All seven column names must be present in whatever result set is read, including the one
      // returned by the procedure in getAllByUser.
      ReportControlConst.ReportControlIdPos = PhdAdoClass.GetOrdinal("ReportControlId");
      ReportControlConst.ReportNamesIdPos = PhdAdoClass.GetOrdinal("ReportNamesId");
      ReportControlConst.UserIdPos = PhdAdoClass.GetOrdinal("UserId");
      ReportControlConst.ReportNamePos = PhdAdoClass.GetOrdinal("ReportName");
      ReportControlConst.ProjectIdPos = PhdAdoClass.GetOrdinal("ProjectId");
      ReportControlConst.CorpScenarioIdPos = PhdAdoClass.GetOrdinal("CorpScenarioId");
      ReportControlConst.OrigDatabasePos = PhdAdoClass.GetOrdinal("OrigDatabase");
    }

    /// <summary>
    /// Returns true only when this call opened the connection, and a transaction is begun together
    /// with it.
    /// </summary>
    private bool OpenConn()
    {
      bool tmpOpened = false;
      if (PhdAdoClass.State != ConnectionState.Open)
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.BeginTransaction();
        tmpOpened = true;
      }
      return tmpOpened;
    }

    /// <summary>
    /// The transaction is ended and the connection closed only if this caller opened it and it is
    /// still open.
    /// </summary>
    private void CloseConn(bool opened)
    {
      if (opened && PhdAdoClass.State == ConnectionState.Open)
      {
        if (PhdAdoClass.TransactionActive) PhdAdoClass.EndTransaction();
        PhdAdoClass.closeConnection();
      }
    }
    #endregion

    #region Setup per class Table
    private void setupSqlStatements()
    {
      // TableName is set before buildTableSchema runs, and the sequence generator is created last.
      TableName = "ReportControl";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }
    #endregion

    #region EventsProcessor - fire/setup/get/process - add Events as needed
    protected override void ListAddEventHandler(object sender, ReportControlStruc data)
    {
      PhdDbEventArgs<ReportControlStruc> dbArgs =
        new PhdDbEventArgs<ReportControlStruc>(data, "ReportsRunningList");
      // Add events are fired by a string name, while the change and delete handlers below use
      // ReportsRunningEvEnum values.
      this.evMgr.Fire("ReportsRunningListAdded", this, dbArgs);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ReportControlStruc data)
    {
      PhdDbEventArgs<ReportControlStruc> dbArgs =
        new PhdDbEventArgs<ReportControlStruc>(data, "ReportsRunningList");
      this.evMgr.Fire(ReportsRunningEvEnum.ReportsRunningListChanged, this, dbArgs);
      // A record whose status turns to Delete is handed to saveToDeleted; setAll deletes the rows
      // in DeletedList before it walks workList.
      if (data.Status == RecordStatus.Delete)
      {
        this.WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ReportControlStruc data)
    {
      PhdDbEventArgs<ReportControlStruc> dbArgs =
        new PhdDbEventArgs<ReportControlStruc>(data, "ReportsRunningList");
      this.evMgr.Fire(ReportsRunningEvEnum.ReportsRunningListDeleted, this, dbArgs);
      workList.ListDirty = true;
    }
    #endregion

    #region DataTable Schema
    protected void buildTableSchema()
    {
      // The DataTable lists only the id, the names id, the user id, the name and a RowAction
      // column, not every field of the record.
      createDataTable("ReportControl");
      buildTableSchema("ReportControlId", "int", true);
      buildTableSchema("ReportNamesId", "int");
      buildTableSchema("UserId", "int");
      buildTableSchema("ReportName", "string");
      buildTableSchema("RowAction", "int");
    }
    #endregion
  }
}
