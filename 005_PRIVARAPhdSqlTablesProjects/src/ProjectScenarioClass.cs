/*
 * Reads and writes rows of dbo.ProjectScenario through a shared ADO wrapper (PhdAdoClass) and a
 * work list (workList). Each read first calls a Prep method that sets the parameters and SQL text
 * on the wrapper. It then opens the connection and lets ReadRows turn every result row into a
 * struct appended to workList. Writes go through setAll or setById under a per-instance lock:
 * deletions run first, then inserted or changed rows go to the stored procedure
 * dbo.Upsert_ProjectScenario and are marked Clean. The list event handlers fire add, change and
 * delete events and mark the list dirty, and a changed row whose status is Delete is handed to
 * saveToDeleted for a later setAll.
 */
using System;
using System.Data;
using System.Text;
using System.Runtime.CompilerServices;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects
{
  /// <summary>
  /// Provides methods for table edits.
  /// </summary>
  public class ProjectScenarioClass : phdSqlBaseTable<ProjectScenarioStruc>
  {
    /// <summary>
    /// Lock used by setAll and setById; each object has its own, so the singleton and objects from
    /// ProjectScenarioClassNewInstance do not block one another.
    /// </summary>
    private object lockObj;

    /// <summary>
    /// Built once with the parameterless constructor, so it uses the base class's default setup
    /// rather than a dalLabel.
    /// </summary>
    private static readonly ProjectScenarioClass instance =
      new ProjectScenarioClass();

    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Provides access to Singleton instance of this class.
    /// </summary>
    public static ProjectScenarioClass ProjectScenarioClassInstance
    {
      get { return ProjectScenarioClass.instance; }
    }

    /// <summary>
    /// Provides access to a new instance of this class, not as a Singleton.
    /// </summary>
    public static ProjectScenarioClass ProjectScenarioClassNewInstance(
      string dalLabel)
    {
      // Each call returns a separate object with its own lock and work list, bound to dalLabel
      // through the base constructor.
      ProjectScenarioClass instance;
      instance = new ProjectScenarioClass(dalLabel);
      return instance;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    internal ProjectScenarioClass()
    {
      // Must run before any read, since it builds the base select every Prep method appends to,
      // and the app-side schema.
      this.setupSqlStatements();
      this.lockObj = new Object();
    }

    internal ProjectScenarioClass(string dalLabel) : base(dalLabel)
    {
      this.setupSqlStatements();
      this.lockObj = new Object();
    }

    /// <summary>
    /// Reads Every row in the dbo.ProjectScenario table.
    /// </summary>
    public override phdBaseListCl<ProjectScenarioStruc> getAll()
    {
      // Holds OpenConn's return value for CloseConn in finally; it stays false if OpenConn throws.
      bool result = false;
      // With no argument scenId is 0, so PrepRead takes its unfiltered branch and selects the
      // whole table ordered by project, then scenario.
      this.PrepRead();
      this.Clear();   
      try
      {
        result = this.OpenConn(false);
        this.ReadRows();
      }
      catch (Exception exc)
      {
        // Wraps the failure with the table name and keeps the original as the inner exception.
        throw new Exception("Unable to read the dbo.ProjectScenario table.", exc);
      }
      finally
      {
        CloseConn(result);
      }
      // Returns the workList field itself, so the caller holds the same list that setAll later
      // writes back.
      return this.workList;
    }

    public virtual phdBaseListCl<ProjectScenarioStruc>
      getByFk(ProjectScenarioStruc struc)
    {
      bool result = false;
      // Filters on CorpScenarioId only; for example 5 gives "where ps.CorpScenarioId = 5", while 0
      // or a negative id falls into PrepRead's unfiltered branch and returns every row.
      this.PrepRead(struc.CorpScenarioId);
      this.Clear();
      try
      {
        result = this.OpenConn(false);
        this.ReadRows();
      }
      catch (Exception exc)
      {
        throw new Exception("Unable to read the dbo.ProjectScenario table.", exc);
      }
      finally
      {
        CloseConn(result);
      }
      return this.workList;
    }

    /// <summary>
    /// Reads a single row by primary key.
    /// </summary>
    public override phdBaseListCl<ProjectScenarioStruc> getByPk(ProjectScenarioStruc struc)
    {
      bool result = false;
      // An id with no matching row leaves workList without rows from this query rather than
      // raising an error.
      this.PrepReadPk(struc.ProjectScenarioId);
      this.Clear();
      try
      {
        result = this.OpenConn(false);
        this.ReadRows();
      }
      catch (Exception exc)
      {
        throw new Exception("Unable to read the dbo.ProjectScenario table.", exc);
      }
      finally
      {
        CloseConn(result);
      }
      return this.workList;
    }

    /// <summary>
    /// Reads the rows of the ProjectScenario table for a project and scenario.
    /// </summary>
    public override phdBaseListCl<ProjectScenarioStruc>
      getByCluster(ProjectScenarioStruc struc)
    {
      bool result = false;
      // Both the project id and the scenario id must match for a row to be returned.
      this.PrepReadCluster(struc.ProjProjectId, struc.CorpScenarioId);
      this.Clear();
      try
      {
        result = this.OpenConn(false);
        this.ReadRows();
      }
      catch (Exception exc)
      {
        throw new Exception("Unable to read the Project Scenario table.", exc);
      }
      finally
      {
        CloseConn(result);
      }
      return this.workList;
    }

    /// <summary>
    /// Updates the database table with the contents of the object list.
    /// This function calls the most appropriate atuomatic code related
    /// to the individual row modification status.
    /// </summary>
    public override void setAll()
    {
      // Rows are copied out, updated through ref, then stored back at index i so the list sees the
      // new id and Clean status.
      ProjectScenarioStruc workStruct; 

      workStruct = new ProjectScenarioStruc();
      bool result = false;

      lock(this.lockObj)
      {
        try
        {
          // Opened with true and closed in finally with CloseConn(result, true), whether or not a
          // step below throws.
          result = OpenConn(true);

          // Deletes run before the upsert loop, and DeleteByPk removes Delete-status rows from
          // workList, so the loop below walks only the remaining rows.
          this.DeleteByPk();

          for (int i=0; i<this.workList.Count; i++)
          {
            workStruct = this.workList[i];
            // Rows with any other status, such as Clean, are left untouched.
            switch (workStruct.Status)
            {
              case RecordStatus.Insert:
                // For an insert, the value returned from the procedure's output parameter becomes
                // the row's id.
                workStruct.ProjectScenarioId =
                    this.UpsertTable(ref workStruct, this.PhdAdoClass);
                this.workList[i] = workStruct;
                break;
              case RecordStatus.Change:
                 // A change keeps its existing id, so the returned value is not used.
                 this.UpsertTable(ref workStruct, this.PhdAdoClass);
                 this.workList[i] = workStruct;
                 break;
            }
          }
        }
        catch (Exception e)
        {
          // Flags the error on the wrapper before finally calls CloseConn.
          this.PhdAdoClass.TransactionError = true;
          throw new Exception(e.Message);
        }
        finally
        {
          CloseConn(result, true);
        }
      }
    }

    /// <summary>
    /// Collects every id to delete into one comma-separated string and removes them with a single
    /// statement.
    /// </summary>
    private void DeleteByPk()
    {
      StringBuilder sb = new StringBuilder();

      for (int i=0; i<this.workList.DeletedList.Count; i++)
      {
        if (sb.Length > 0) sb.Append(", ");
        sb.Append(this.workList.DeletedList[i].ProjectScenarioId.ToString());
      }

      // Walks backwards so RemoveAt does not shift entries not yet visited; with Delete rows at 1
      // and 2, index 2 is removed, then 1.
      for(int i=workList.Count-1; i>=0; i--)
      {
        if (this.workList[i].Status == RecordStatus.Delete)
        {
          if (sb.Length > 0) sb.Append(", ");
          sb.Append(this.workList[i].ProjectScenarioId.ToString());
          this.workList.RemoveAt(i);
        }
      }
      // When nothing is marked for deletion, no statement is sent.
      if (sb.Length > 0)
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        // The whole list travels as one string parameter; dbo.DelimitedSplit splits it on commas
        // and the join selects the matching rows, e.g. ids 7 and 12 give "7, 12".
        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
        PhdAdoClass.CmdText =
              "delete from dbo.ProjectScenario" +
              "\r\n          from dbo.ProjectScenario t " +
              "\r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on " +
              "\r\n            ds.Item = t.ProjectScenarioId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// This function adjusts the content of a particular table entry
    /// in accordance with its modification status.
    /// </summary>
    public override ProjectScenarioStruc setById(ProjectScenarioStruc struc)
    {
      bool result = false;

      lock(this.lockObj)
      {
        try
        {
          result = this.OpenConn(true);
          // Only Insert, Change and Delete do work; any other status still opens and closes the
          // connection and returns struc unchanged.
          switch (struc.Status)
          {
            case RecordStatus.Insert:
              // The returned struc carries the new id and, through UpsertTable, Clean status; a
              // deleted struc keeps its Delete status.
              struc.ProjectScenarioId =
                    this.UpsertTable(ref struc, this.PhdAdoClass);
              break;
            case RecordStatus.Change:
              this.UpsertTable(ref struc, this.PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }
        }
        catch (Exception exc)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          CloseConn(result, true);
        }
      }
      return struc;
    }

    public DateTime GetReportDate()
    {
      // Uses the current user's project and scenario ids.
      return GetReportDate(CurrentUserClass.Instance.ProjectId,
                           CurrentUserClass.Instance.ScenarioId);
    }

    public DateTime GetReportDate(int projId, int scenId)
    {
      Boolean CloseCnx;
      CloseCnx = false;

      this.SetupReadReportDate(projId, scenId);
      DateTime repDate;
      try
      {
        // Opens only a closed connection and records that it did, so a connection the caller
        // already opened is left open.
        if (this.PhdAdoClass.State != ConnectionState.Open)
        {
          this.PhdAdoClass.openConnection();
          CloseCnx = true;
        }
        this.PhdAdoClass.ExecuteReader();
        // Only the first row is read; when no row matches, CurrentUser.DefaultDate is returned
        // instead.
        if (this.PhdAdoClass.Read())
        {
          repDate = this.PhdAdoClass.GetDateTime(0);
        }
        else
        {
          repDate = CurrentUser.DefaultDate;
        }
      }
      catch (Exception exc) 
      {
        throw new Exception("Attempt to read the report date failed.", exc);
      }
      // Closes only when this method opened the connection and it is not already closed.
      if (CloseCnx && PhdAdoClass.State != ConnectionState.Closed)
      {
        PhdAdoClass.closeConnection();
      }
      return repDate;
    }

    private void SetupReadReportDate(int projId, int scenId)
    {
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter<int>("inProjId", projId);
      this.PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
      this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
      // Looks up the report date by project and scenario, the same pair getByCluster filters on.
      this.PhdAdoClass.CmdText = "select ps.ReportDate" +
          "\r\n          from dbo.ProjectScenario ps" +
          "\r\n          where ps.ProjProjectId = @inProjId and " +
          "\r\n                ps.CorpScenarioId = @inScenId";
    }

    private void deleteByPk(ProjectScenarioStruc struc)
    {
      this.PhdAdoClass.clearParameters();
      // Deletes a single row by id, inside the connection that setById opened.
      PhdAdoClass.AddInputParameter<int>("inProjectScenarioId",
                         struc.ProjectScenarioId);
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText =
        "delete from dbo.ProjectScenario " + 
        "where (ProjectScenarioId = @inProjectScenarioId);";
      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception e)
      {
        throw new Exception(e.Message);
      }
    } 

    /// <summary>
    /// Parameter order matters: outAutoId is added last, so its index equals the parameter count
    /// minus one, e.g. five inputs plus the output gives index 5.
    /// </summary>
    private void SetupUpdate(ProjectScenarioStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inProjectScenarioId",
                        struc.ProjectScenarioId);
      phdAdo.AddInputParameter<int>("inProjProjectId", struc.ProjProjectId);
      phdAdo.AddInputParameter<int>("inCorpScenarioId", struc.CorpScenarioId);
      phdAdo.AddInputParameter<DateTime>("inReportDate", struc.ReportDate);
      // AllCases is always sent as false, matching fillWorkStruct, which never reads it from the
      // database.
      phdAdo.AddInputParameter<Boolean>("inAllCases", false);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    private int UpsertTable(ref ProjectScenarioStruc struc, IPhdAdo phdAdo)
    {
      this.SetupUpdate(struc, phdAdo);
      // Runs the upsert procedure and returns, as an int, the output parameter found at the given
      // index.
      int Result = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ProjectScenario",
                                              System.Data.CommandType.StoredProcedure,
                                              this.PhdAdoClass.Command.Parameters.Count - 1);
      // Reached only when the procedure call did not throw, so a failed row keeps its Insert or
      // Change status.
      struc.Status = RecordStatus.Clean;
      return Result;
    }

    private void PrepReadPk(int id)
    {
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter<int>("inProjectScenarioId", id);
      this.PhdAdoClass.CmdType = CommandType.Text;
      // BaseSelect uses the alias ps given in setupSqlStatements, which the where clause depends
      // on.
      this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
        " where ps.ProjectScenarioId = @inProjectScenarioId;";
    }

    private void PrepReadCluster(int projId, int scenId)
    {
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter<int>("inProjectId", projId);
      this.PhdAdoClass.AddInputParameter<int>("inScenarioId", scenId);
      this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
      this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
        " where ps.ProjProjectId = @inProjectId and ps.CorpScenarioId = @inScenarioId;";
    }
    private void PrepRead(int scenId = 0)
    {
      this.PhdAdoClass.clearParameters();
      // Only a positive id adds the filter; 0, the default, reads every row.
      if (scenId > 0)
      {
        this.PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
        this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + 
          " where (ps.CorpScenarioId = @inScenId) " +
          "order by ps.ProjProjectId, ps.CorpScenarioId;";
      }
      else
      {
        this.PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect +
          " order by ps.ProjProjectId, ps.CorpScenarioId;";
      }
      this.PhdAdoClass.CmdType = CommandType.Text;
    }

    private void ReadRows()
    {
      // Runs whatever command the last Prep method set, so a Prep call must come first.
      this.PhdAdoClass.ExecuteReader();
      while (this.PhdAdoClass.Read())
      {
        this.fillWorkStruct();
        workList.Add(this.workStruct);
      }
    }

    protected override void fillWorkStruct()
    {
      // A new struct per row; the ordinal reads assume BaseSelect returns ProjectScenarioId,
      // ProjProjectId, CorpScenarioId and ReportDate as columns 0 to 3.
      this.workStruct = new ProjectScenarioStruc();

      this.workStruct.ProjectScenarioId = this.PhdAdoClass.GetInt32(0);
      this.workStruct.ProjProjectId = this.PhdAdoClass.GetInt32(1);
      this.workStruct.CorpScenarioId = this.PhdAdoClass.GetInt32(2);
      this.workStruct.ReportDate = this.PhdAdoClass.GetDateTime(3);
      this.workStruct.AllCases = false;
    }

    private void setupSqlStatements()
    {
      // TableName is set first because BuildSelectStatment is passed it along with schema dbo and
      // alias ps.
      this.TableName = "ProjectScenario";
      try
      {
        this.PhdSqlCode.BuildSelectStatment(TableName, "dbo", "ps");
      }
      catch (Exception e)
      {
        throw new Exception(e.Message);
      }
      this.buildTableSchema();
      // Created with both arguments -1 and exposed through the public field.
      this.seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Event handler for adding the item to the list.
    ///  Fires an event to notify any client modules.
    /// </summary>
    /// <param name="data"></param>
    protected override void ListAddEventHandler(object sender,
      ProjectScenarioStruc data)
    {
      PhdDbEventArgs<ProjectScenarioStruc> eventObject =
        new PhdDbEventArgs<ProjectScenarioStruc>(data,
        "ProjectScenarioList");
      // Tells listeners a row was added, passing the row and the list name "ProjectScenarioList".
      this.evMgr.Fire<ProjectScenarioEvEnum,
        PhdDbEventArgs<ProjectScenarioStruc>>(
        ProjectScenarioEvEnum.ProjectScenarioListAdded, this, eventObject);
      this.workList.ListDirty = true;
    }

    /// <summary>
    /// Event handler for changing the item in the list.
    /// Fires an event to notify any client modules.
    /// </summary>
    /// <param name="data"></param>
    protected override void ListChangeEventHandler(object sender,
      ProjectScenarioStruc data)
    {
      PhdDbEventArgs<ProjectScenarioStruc> eventObject =
        new PhdDbEventArgs<ProjectScenarioStruc>(data,
        "ProjectScenarioList");
      this.evMgr.Fire<ProjectScenarioEvEnum,
        PhdDbEventArgs<ProjectScenarioStruc>>(
        ProjectScenarioEvEnum.ProjectScenarioListChanged, this, eventObject);
      // A change that sets Delete status is handed to saveToDeleted so a later setAll can remove
      // it from the database.
      if (data.Status == RecordStatus.Delete)
      {
        this.WorkList.saveToDeleted(data);
      }
      this.workList.ListDirty = true;
    }

    /// <summary>
    /// Event handler for deleting the item in the list.
    /// Fires an event to notify any client modules.
    /// </summary>
    /// <param name="data"></param>
    protected override void ListDeleteEventHandler(object sender,
      ProjectScenarioStruc data)
    {
      PhdDbEventArgs<ProjectScenarioStruc> eventObject =
        new PhdDbEventArgs<ProjectScenarioStruc>(data,
        "ProjectScenarioList");
      this.evMgr.Fire<ProjectScenarioEvEnum,
        PhdDbEventArgs<ProjectScenarioStruc>>(
        ProjectScenarioEvEnum.ProjectScenarioListDeleted, this, eventObject);
      // Marks the list dirty after firing the delete event, as the add and change handlers do.
      this.workList.ListDirty = true;
    }

    /// <summary>
    /// Sets up the data structures for the app-side table.
    /// </summary>
    protected void buildTableSchema()
    {
      // Declares the app-side columns; RowAction is part of the schema, though fillWorkStruct does
      // not set it.
      this.createDataTable("ProjectScenario");
      this.buildTableSchema("ProjectScenarioId", "int", true);
      this.buildTableSchema("ProjProjectId", "int");
      this.buildTableSchema("CorpScenarioId", "int");
      this.buildTableSchema("ReportDate", "DateTime");
      this.buildTableSchema("AllCases", "bool");
      this.buildTableSchema("RowAction", "int");
    }
  }
}
