/*
 * Loads and saves rows of the Model.DepreciationPool table through the inherited PhdAdoClass
 * connection, keeping them in the inherited workList. Each read prepares a command with a PrepRead
 * overload, opens the connection only if it is closed, and appends rows through ReadRows and
 * fillWorkStruct. Writes go through UpsertTable, which binds a row's fields and runs the upsert
 * built in setupSqlStatements. Bulk deletes gather ids from the deleted list and from rows marked
 * Delete. List events are forwarded to the event manager and mark the list dirty.
 */
using System;
using System.Text;
using System.Data;

using PRIVARA.Common;
using PRIVARA.EventManager;

using PRIVARA.PhdSql.Framework.Dal;
using Base = PRIVARA.PhdSql.Tables.Base;
using Tbm = PRIVARA.PhdSql.Tables.Tbm;
using Corp = PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.Tbm
  {
  //---------------------------->> ModelDepreciationPoolClass <<--------------------------

  public class ModelDepreciationPoolClass : Base.phdSqlBaseTable<ModelDepreciationPoolStruc>
    {

    //-(OC)--------------------------------------------------------------------
    /// <summary>
    /// Stores an instance of itself to implement the singleton pattern.
    /// </summary>
    private static readonly ModelDepreciationPoolClass instance = new ModelDepreciationPoolClass();

    /// <summary>
    /// Taken by setAll and setById, so one instance runs at most one write at a time. Reads do not
    /// take it.
    /// </summary>
    private object lockObj;
    public PRIVARA.Common.SequenceGenerator seqGenerator;

    //****************************************************************************
    //************************* Properties ***************************************
    //****************************************************************************
    #region Properties
    //-(Prop)---------------------------------------------------------------------
    /// <summary>
    /// Returns an instance of itself to implement the singleton pattern. 
    /// </summary>
    public static ModelDepreciationPoolClass ModelDepreciationPoolClassInstance
      {
      // Built once, when the class is first used, through the parameterless constructor.
      get { return instance; }
      }
    //-(Method)-------------------------------------------------------------------
    /// <summary>
    /// Returns a class new instance of itself. Call getAll to populate that new
    /// class instance.
    /// </summary>
    /// <returns></returns>
    public static ModelDepreciationPoolClass ModelDepreciationPoolClassNewInstance(string dalLabel)
      {
      // Each call builds a separate instance whose base is constructed with dalLabel, apart from
      // the shared static instance.
      return new ModelDepreciationPoolClass(dalLabel);
      }
    #endregion Properties
    //****************************************************************************
    //************************ ModelDepreciationPoolClass ******************************
    //****************************************************************************
    #region ModelDepreciationPoolClass
    //-(OC)-----------------------------------------------------------------------
    internal ModelDepreciationPoolClass()
      {
      // The SQL statements and the table schema are set up before any read or write can need them.
      setupSqlStatements();
      lockObj = new Object();
      }
    //-(OC)-----------------------------------------------------------------------
    internal ModelDepreciationPoolClass(string dalLabel)
      : base (dalLabel)
      {
      setupSqlStatements();
      lockObj = new Object();
      }
    //****************************************************************************
    //-(Method)-(P)---------------------------------------------------------------
    /// <summary>
    /// Unloads and reloads all rows of data from the Model.DepreciationPool
    /// table.
    /// </summary>
    /// <exception cref="Base.PhdDbCodeException">
    /// An exception class unique to this data table's class.
    /// <para />It is sent when in unable to read data.</exception>
    public override Base.phdBaseListCl<ModelDepreciationPoolStruc> getAll()
      {
      // Records whether this call opened the connection, so the finally block closes only a
      // connection that this call opened.
      bool opened = false;

      // The command is prepared before the list is cleared and filled. A PhdDbException during the
      // read is wrapped in an Exception naming the table, with the original kept as the inner
      // exception.
      PrepRead();
      Clear();
      try
        {
        opened = OpenConn();
        ReadRows();
        }
      catch (PhdDbException excp)
        {
        throw new Exception(
          "Unable to read the Model.DepreciationPool table.", excp);
        }
      finally
        {
        CloseConn(opened);
        }
      // The rows arrive ordered by label, because PrepRead adds an order by on mdp.Label.
      return (workList);
      }
    //-(Method)-(P)----------------------------------------------------------------------
    public virtual Base.phdBaseListCl<ModelDepreciationPoolStruc> getAll(int modelCashTemplateId)
      {
      bool opened = false;

      // Works like getAll but keeps only rows whose ModelCashTemplateId equals the argument, still
      // ordered by label. A template with no rows leaves the list empty.
      PrepRead(modelCashTemplateId);
      Clear();
      try
        {
        opened = OpenConn();
        ReadRows();
        }
      catch (PhdDbException excp)
        {
        throw new Exception(
          "Unable to read the Model.DepreciationPool table.", excp);
        }
      finally
        {
        CloseConn(opened);
        }
      return (workList);
      }
    //-(Method)-(P)------------------------
    /// <summary>
    /// Returns a ModelDepreciationPoolStruc from the workList where the Label of
    /// passed arguement matches a ModelDepreciationPoolStruc.Label. In the case the passing struc does not
    /// match a ModelDepreciationPoolStruc.Label in the workList the struc
    /// in the workList will be Cleared.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns>ModelDepreciationPoolStruc</returns>
    public ModelDepreciationPoolStruc getByLabel(ModelDepreciationPoolStruc struc)
      {
      return (getByLabel(struc.Label));
      }
    //-(Method)-(P)------------------------
    /// <summary>
    /// Returns a ModelDepreciationPoolStruc from the workList where inLabel
    /// matches ModelDepreciationPoolStruc.Label. In the case that inLabel
    /// is not found in workList, a Clear struc is returned.
    /// </summary>
    /// <param name="inLabel"></param>
    /// <returns>ModelDepreciationPoolStruc</returns>
    public ModelDepreciationPoolStruc getByLabel(string inLabel)
      {
      ModelDepreciationPoolStruc struc;
      int index;
      bool opened = false;

      struc = new ModelDepreciationPoolStruc();
      //_-_-_-_-_-_-_- Set Pk in struc _-_-_-_-_-_-_-_
      struc.Label = inLabel;
      // BinarySearch goes through the label-only Compare, so the probe needs nothing but its
      // label, and workList must already be in label order.
      index = workList.BinarySearch(struc);
      if (index >= 0)
        {
        struc = workList[index];
        }
      else
        {
        // On a miss, rows with this label are read and appended without clearing the list. The
        // list is then sorted so that the second search is valid.
        PrepRead(inLabel);
        try
          {
          opened = OpenConn();
          ReadRows();
          }
        catch (PhdDbException excp)
          {
          throw new Exception(
            "Unable to read the ModelDepreciationPool table.", excp);
          }
        finally
          {
          CloseConn(opened);
          }
        workList.Sort();

        struc.Label = inLabel;
        index = workList.BinarySearch(struc);
        if (index >= 0)
          {
          struc = workList[index];
          }
        else
          {
          // The label is not in the table either, so the probe is cleared and returned with id -1
          // and an empty label instead of null. Example: workList holds "A" and "C"; a search for
          // "B" misses, the query finds no row, and a cleared row comes back.
          struc.Clear();
          }
        }
      return (struc);
      }

    //_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-

    //#################################################################
    //###################### START Write Methods ######################
    //#################################################################
    //Table writing methods; delete, insert, update.
    //-(Write)-(O)-(P)-----------------------------------------------------
    //-(Write)-(public)-(P)------------------------------------

    public override void setAll()
      {
      // Runs the deletes first, then upserts every Change row, then every Insert row. All of this
      // happens on one connection and under lockObj.
      ModelDepreciationPoolStruc struc = new ModelDepreciationPoolStruc();
      bool opened = false;
      lock (lockObj)
        {
        try
          {
          opened = OpenConn();
          // This also removes rows marked Delete from workList, so the two loops below never see
          // them.
          DeleteByPk();
          for (int idx = 0; idx < workList.Count; ++idx)
            {
            struc = workList[idx];
            if (struc.Status == RecordStatus.Change)
              {
              // UpsertTable resets the row to Clean. The id it returns is not used for a changed
              // row.
              UpsertTable(ref struc, PhdAdoClass);
              workList[idx] = struc;
              }
            }

          for (int idx = 0; idx < workList.Count; ++idx)
            {
            struc = workList[idx];
            if (struc.Status == RecordStatus.Insert)
              {
              // An inserted row takes the id returned through the upsert's outAutoId output.
              struc.ModelDepreciationPoolId = UpsertTable(ref struc, PhdAdoClass);
              workList[idx] = struc;
              }
            }
          }
        catch (PhdDbException excp)
          {
          // Sets TransactionError on the shared connection, then rethrows a new PhdDbException
          // that carries only the message.
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(excp.Message);
          }
        finally
          {
          CloseConn(opened);
          }
        }
      }
    //-(Write)-(private)-(P)----------------------
    private void DeleteByPk()
      {
      // Builds one comma-separated id string so that all deletes go out in a single statement.
      // Example: DeletedList holds id 7, and workList rows 0 and 2 (ids 3 and 9) are marked
      // Delete; the string becomes "7, 9, 3".
      StringBuilder ids = new StringBuilder();

      for (int i = 0; i < workList.DeletedList.Count; ++i)
        {
        if (ids.Length > 0) ids.Append(", ");
        ids.Append(workList.DeletedList[i].ModelDepreciationPoolId.ToString());
        }
      // Walks backwards so that RemoveAt does not shift the rows still to be visited.
      for (int idx = workList.Count - 1; idx >= 0; --idx)
        {
        if (workList[idx].Status == RecordStatus.Delete)
          {
          if (ids.Length > 0) ids.Append(", ");
          ids.Append(workList[idx].ModelDepreciationPoolId.ToString());
          workList.RemoveAt(idx);
          }
        }
      // With no ids, nothing is sent to the database.
      if (ids.Length > 0)
        {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = System.Data.CommandType.Text;
        PhdAdoClass.AddInputParameter<String>("idStr", ids.ToString());
        // dbo.DelimitedSplit turns the id string into rows. The statement joins them to the table
        // and deletes every listed id at once.
        PhdAdoClass.CmdText = @"delete t
          from Model.DepreciationPool t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelDepreciationPoolId; ";

        PhdAdoClass.ExecuteNonQuery();
        }
      }

    //#################################################################################
    //####################### START Specific Write Methods ############################

    //-(Write)-(P)---------------------------------------
    public ModelDepreciationPoolStruc setById(ModelDepreciationPoolStruc struc)
      {
      // Writes one row by its Status without touching workList, and returns the same object with
      // its new id or Clean status. A row in any other status passes through unchanged.
      bool opened = false;
      lock (lockObj)
        {
        try
          {
          opened = OpenConn();
          switch (struc.Status)
            {
            case RecordStatus.Insert:
              struc.ModelDepreciationPoolId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              // Deletes by primary key only. No upsert runs, so the row keeps its Delete status.
              deleteByPk(struc);
              break;
            }
          }
        catch (PhdDbException excp)
          {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(excp.Message);
          }
        finally
          {
          CloseConn(opened);
          }
        }
      return (struc);
      }

    //-(Write)-(P)------------------------
    private void SetRow(ref ModelDepreciationPoolStruc struc)
      {
      switch (struc.Status)
        {
        case RecordStatus.Insert:
          struc.ModelDepreciationPoolId = UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Delete:
          deleteByPk(struc);
          break;
        }
      }

    //-(Write)-(private)-(P)----------------------

    private void deleteByPk(ModelDepreciationPoolStruc struc)
      {
      // Removes a single row by id and leaves workList and its deleted list alone.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inModelDepreciationPoolId", struc.ModelDepreciationPoolId);

      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Model.DepreciationPool where (ModelDepreciationPoolId = @inModelDepreciationPoolId);";
      try
        {
        PhdAdoClass.ExecuteNonQuery();
        }
      catch (PhdDbException excp)
        {
        throw new PhdDbException(excp.Message);
        }
      }
    //#################################################################################
    //######################### END Table Write Methods ###############################
    //#################################################################################
    //-(Write)-(private)-(P)-------------------
    private void SetupUpdate(ModelDepreciationPoolStruc struc, IPhdAdo phdAdo)
      {
      // Parameters are added in a fixed order that ends with the outAutoId output, and UpsertTable
      // relies on that output's position.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<Int32>("inModelDepreciationPoolId", struc.ModelDepreciationPoolId);
      phdAdo.AddInputParameter<Int32>("inModelDepreciationId", struc.ModelDepreciationId);
      phdAdo.AddInputParameter<String>("inLabel", struc.Label);
      phdAdo.AddInputParameter<Boolean>("inAllowCarryForward", struc.AllowCarryForward);
      phdAdo.AddInputParameter<Int32>("inModelCashTemplateId", struc.ModelCashTemplateId);
      phdAdo.AddOutputParameter<Int32>("outAutoId");
      }
    //-(Write)-(private)-(P)-------------------
    private int UpsertTable(ref ModelDepreciationPoolStruc struc, IPhdAdo phdAdo)
      {
      int autoId;

      SetupUpdate(struc, phdAdo);
      // Count - 1 is the index of outAutoId, the last of the six parameters SetupUpdate adds
      // (index 5). The returned value comes from that output.
      autoId =
         phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement,
                      CommandType.Text, phdAdo.Command.Parameters.Count - 1);
      // Status becomes Clean only after the statement succeeds. If it throws, the row keeps its
      // Insert or Change status.
      struc.Status = RecordStatus.Clean;
      return (autoId);
      }
    //#################################################################
    //########## START Prep Read and Set Rows methods #################
    //#################################################################
    //-(Private)-(Read)------------------------
    private void PrepRead(string inLabel)
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.AddInputParameter<String>("inLabel", inLabel);
      // The filter is appended to the generated select, which uses the alias mdp given in
      // setupSqlStatements.
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
        " where mdp.Label = @inLabel";
      }
    //-(Private)-(Read)------------------------
    private void PrepRead()
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
        " order by mdp.Label";
      }

    private void PrepRead(Int32 id)
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // Here the Int32 is a ModelCashTemplateId filter, not a row id.
      PhdAdoClass.AddInputParameter<Int32>("inId", id);
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
        " where mdp.ModelCashTemplateId = @inId order by mdp.Label";
      }

    //-(Private)-(Read)------------------------
    private void ReadRows()
      {
      //_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-_-
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read())
        {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
        }
      }
    //#################################################################
    //########### END Prep Read and Set Rows methods ##################
    //#################################################################
    //-(Private)-(Read)---------------------------------------------------
    protected override void fillWorkStruct()
      {
      workStruct = new ModelDepreciationPoolStruc();
      // Columns are read by position, so the generated select must return id, depreciation id,
      // label, flag and cash-template id in that order.
      workStruct.ModelDepreciationPoolId = PhdAdoClass.GetInt32(0);
      workStruct.ModelDepreciationId = PhdAdoClass.GetInt32(1);
      // The label is trimmed, so trailing padding from the column does not take part in label
      // comparisons and searches.
      workStruct.Label = PhdAdoClass.GetString(2).Trim();
      workStruct.AllowCarryForward = PhdAdoClass.GetBoolean(3);
      workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(4);
      }
    //-(Private)-(Read)--------------------
    private bool OpenConn()
      {
      //////////////////////////////
      bool opened = false;

      // Opens only a closed connection and reports whether it did, so a connection the caller
      // opened is left for the caller to close.
      if (PhdAdoClass.State != ConnectionState.Open)
        {
        PhdAdoClass.openConnection();
        opened = true;
        }
      return (opened);
      }
    //-(Private)-(Read)-------------------------------
    private void CloseConn(bool opened)
      {
      // Closes only when the matching OpenConn opened the connection and it is still open.
      if (opened == true && PhdAdoClass.State == ConnectionState.Open)
        {
        PhdAdoClass.closeConnection();
        }
      }

    //#################################################################
    //########################## Setup #################################
    //#################################################################
    //ModelDepreciationPoolClass.cs
    //-(Setup)-(P)-----------------------
    private void setupSqlStatements()
      {
      // TableName is set first because both statement builders receive it, together with the
      // schema Model and the alias mdp.
      TableName = "DepreciationPool";
      try
        {
        PhdSqlCode.BuildSelectStatment(TableName, "Model", "mdp");

        PhdSqlCode.BuildUpsertStatment(TableName, "Model", "mdp");
        }
      catch (PhdDbException excp)
        {
        throw new PhdDbException(excp.Message);
        }
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
      }

    #endregion ModelDepreciationPoolClass
    //****************************************************************************
    //********************** Event Manger list fire support **********************
    //****************************************************************************
    #region Eventmanager list fire support

    //-(Event)-(O)-(P)-----------------------------------------------
    protected override void ListAddEventHandler(object sender, ModelDepreciationPoolStruc data)
      {
      // Each handler fires its own event with the list name "ModelDepreciationPoolList", then
      // marks the list dirty.
      PhdDbEventArgs<ModelDepreciationPoolStruc> args = new PhdDbEventArgs<ModelDepreciationPoolStruc>(data, "ModelDepreciationPoolList");
      evMgr.Fire(ModelDepreciationPoolEvEnum.ModelDepreciationPoolListAdded, this, args);
      workList.ListDirty = true;
      }
    //-(Event)-(O)-(P)-----------------------------------------------
    protected override void ListChangeEventHandler(object sender, ModelDepreciationPoolStruc data)
      {
      PhdDbEventArgs<ModelDepreciationPoolStruc> args = new PhdDbEventArgs<ModelDepreciationPoolStruc>(data, "ModelDepreciationPoolList");
      evMgr.Fire(ModelDepreciationPoolEvEnum.ModelDepreciationPoolListChanged, this, args);

      // A row changed to Delete is copied to the deleted list, which DeleteByPk reads on the next
      // setAll.
      if (data.Status == RecordStatus.Delete)
        {
        WorkList.saveToDeleted(data);
        }
      workList.ListDirty = true;
      }
    //-(Event)-(O)-(P)-----------------------------------------------
    protected override void ListDeleteEventHandler(object sender, ModelDepreciationPoolStruc data)
      {
      PhdDbEventArgs<ModelDepreciationPoolStruc> args = new PhdDbEventArgs<ModelDepreciationPoolStruc>(data, "ModelDepreciationPoolList");
      evMgr.Fire(ModelDepreciationPoolEvEnum.ModelDepreciationPoolListDeleted, this, args);
      workList.ListDirty = true;
      }
    #endregion Eventmanager list fire support
    //****************************************************************************
    //*********************** Helper classes and methods *************************(H)
    //****************************************************************************
    #region Helper classes and methods
    //#################################################################
    //################# build Schema ###################################
    //#################################################################
    //-(Helper)-(P)------------------------
    protected void buildTableSchema()
      {
      createDataTable("ModelDepreciationPool");
      // Only the id column passes the true flag.
      buildTableSchema("ModelDepreciationPoolId", "int", true);
      buildTableSchema("ModelDepreciationId", "int");
      buildTableSchema("Label", "string");
      buildTableSchema("AllowCarryForward", "bool");
      buildTableSchema("RowAction", "int");
      }

    #endregion Helper classes and methods
    }
  //########################### End ModelDepreciationPoolClass Class ########################################

  }
