/*
 * Loads and saves rows of the Model.DepreciationSegment table, each a year and a value for a
 * depreciation id, keeping them in the inherited workList. getAll runs a literal select ordered by
 * year, and fillWorkStruct maps its four columns into each row. setAll first deletes the rows held
 * in the deleted list, then sends every list row through SetRow, which upserts or deletes by
 * Status. The setAll overload lets a caller save a separate list, optionally over its own
 * connection, by swapping both in for one call. Writes are serialized per instance by lockObj.
 */
using System;
using System.Data;

using PRIVARA.Common;
using PRIVARA.EventManager;

using PRIVARA.PhdSql.Framework.Dal;
using Base = PRIVARA.PhdSql.Tables.Base;
using Tbm = PRIVARA.PhdSql.Tables.Tbm;
using Corp = PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.Tbm
  {
  //---------------------------->> ModelDepreciationSegmentClass <<--------------------------

  /////////////////////// ModelDepreciationSegmentClass Class //////////////////////

  public class ModelDepreciationSegmentClass : Base.phdSqlBaseTable<ModelDepreciationSegmentStruc>
    {
    //-(SC)--------------------------------------------------------------------
    /// <summary>
    /// Stores an instance of itself to implement the singleton pattern.
    /// </summary>
    private static readonly ModelDepreciationSegmentClass instance = new ModelDepreciationSegmentClass();

    /// <summary>
    /// Taken by both setAll overloads and by setById, so one instance runs at most one write at a
    /// time.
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
    public static ModelDepreciationSegmentClass ModelDepreciationSegmentClassInstance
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
    public static ModelDepreciationSegmentClass ModelDepreciationSegmentClassNewInstance(string dalLabel)
      {
      // Each call builds a separate instance whose base is constructed with dalLabel.
      return new ModelDepreciationSegmentClass(dalLabel);
      }
    #endregion Properties
    //****************************************************************************
    //****************** ModelDepreciationSegmentClass *********************
    //****************************************************************************
    #region ModelDepreciationSegmentClass

    //-(OC)-----------------------------------------------------------------------
    internal ModelDepreciationSegmentClass()
      {
      // The upsert statement and the table schema are set up before any write can need them.
      setupSqlStatements();
      lockObj = new Object();
      }
    //-(OC)-----------------------------------------------------------------------
    internal ModelDepreciationSegmentClass(string dalLabel)
      : base (dalLabel)
      {
      setupSqlStatements();
      lockObj = new Object();
      }
    //****************************************************************************
    //-(Method)-(P)-------------------------------------------------
    /// <summary>
    /// Unloads and reloads all rows of data from the Model.DepreciationSegment
    /// table.
    /// </summary>
    /// <exception cref="Base.PhdDbCodeException">
    /// An exception class unique to this data table's class.
    /// <para />It is sent when in unable to read data.</exception>
    public override Base.phdBaseListCl<ModelDepreciationSegmentStruc> getAll()
      {
      // Records whether this call opened the connection, so only a connection opened here is
      // closed in finally.
      bool opened = false;

      PrepRead();
      Clear();
      try
        {
        // Failures of any exception type are wrapped in an Exception naming the table, with the
        // original kept as the inner exception.
        opened = OpenConn(false);
        ReadRows();
        }
      catch (Exception excp)
        {
        throw new Exception(
          "Unable to read the Model.DepreciationSegment table.", excp);
        }
      finally
        {
        CloseConn(opened, false);
        }
      return (workList);
      }

    public void setAll(Base.phdBaseListCl<ModelDepreciationSegmentStruc> segList,
      IPhdAdo ado = null)
      {
      IPhdAdo phdAdo = null;
      lock (lockObj)
        {
        // Keeps the instance's own list so it can be put back once the caller's list has been
        // written.
        Base.phdBaseListCl<ModelDepreciationSegmentStruc> holdList = this.workList;

        // setAll() always works on workList, so the caller's list stands in as workList for this
        // call. Its rows receive their new ids and Clean status on the same objects.
        this.workList = segList;
        // With no ado given, the instance's current connection is used unchanged.
        if (ado != null)
          {
          // The current connection is saved in phdAdo before ado replaces it.
          phdAdo = PhdAdoClass;
          PhdAdoClass = ado;
          }
        // The swapped workList and connection are restored even if setAll throws.
        try
          {
          // setAll() takes lockObj again on the same thread, and C# monitor locks allow this
          // re-entry.
          setAll();
          }
        finally
          {
          this.workList = holdList;
          if (ado != null)
            {
            PhdAdoClass = phdAdo;
            }
          }
        }
      }

    /// <summary>
    /// Writes any records marked field RowAction flagged as New, Modified,
    /// or Deleted to the Model.DepreciationSegment table.
    /// <para />New records are inserted.
    /// Modified records are updated using a where clause primary key.
    /// Deleted records are deleted using a where clause primary key.
    /// </summary>
    /// <exception cref="Base.PhdDbCodeException">
    /// An exception class unique to this data table's class.
    /// <para />It is sent when in unable to write data or when attempting
    /// to retuns the next primary key. </exception>
    public override void setAll()
      {
      ModelDepreciationSegmentStruc struc = new ModelDepreciationSegmentStruc();
      bool opened = false;
      lock (lockObj)
        {
        try
          {
          opened = OpenConn(false);
          // Rows removed through the list are deleted first, by primary key, one statement each.
          // The deleted list is cleared only after every row has been written, so a failure leaves
          // it in place.
          for (int indx = workList.DeletedList.Count - 1; indx >= 0; --indx)
            {
            deleteByPk(workList.DeletedList[indx]);
            }

          // Every row goes through SetRow: Insert and Change rows are upserted, Delete rows still
          // in the list are deleted, and Clean rows are skipped.
          for (int idx = workList.Count - 1; idx >= 0; --idx)
            {
            struc = workList[idx];
            SetRow(ref struc);
            }
          //################## end list loop ##################
          workList.DeletedList.Clear();
          }
        catch (Exception excp)
          {
          // Sets TransactionError on the connection, then rethrows a new Exception that carries
          // only the message.
          PhdAdoClass.TransactionError = true;
          throw new Exception(excp.Message);
          }
        finally
          {
          CloseConn(opened, false);
          }

        }
      }
    //#################################################################################
    //####################### START Specific Write Methods ############################

    //-(Write)-(P)---------------------------------------
    public ModelDepreciationSegmentStruc setById(ModelDepreciationSegmentStruc struc)
      {
      bool opened = false;
      lock (lockObj)
        {
        try
          {
          opened = OpenConn(false);
          // Writes the single row by its Status without touching workList or the deleted list. A
          // Clean row comes back unchanged.
          SetRow(ref struc);
          }
        catch (Exception excp)
          {
          PhdAdoClass.TransactionError = true;
          throw new Exception(excp.Message);
          }
        finally
          {
          CloseConn(opened, false);
          }

        }
      return (struc);
      }
    //-(Write)-(P)----------------------------------
    private void SetRow(ref ModelDepreciationSegmentStruc struc)
      {
      switch (struc.Status)
        {
        case RecordStatus.Insert:
          // Only an insert takes the id returned through the upsert's outAutoId output.
          struc.ModelDepreciationSegmentId = UpsertTable(ref struc, PhdAdoClass);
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
    //ModelDepreciationSegmentClass
    private void deleteByPk(ModelDepreciationSegmentStruc struc)
      {
      // Removes one row by its id. The row object and the lists are not changed.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inModelDepreciationSegmentId", struc.ModelDepreciationSegmentId);

      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Model.DepreciationSegment where (ModelDepreciationSegmentId = @inModelDepreciationSegmentId);";
      try
        {
        PhdAdoClass.ExecuteNonQuery();
        }
      catch (Exception excp)
        {
        throw new Exception(excp.Message);
        }
      }
    //#################################################################################
    //######################### END Table Write Methods ###############################
    //#################################################################################
    //-(Write)-(private)-(P)-------------------
    private void SetupUpdate(ModelDepreciationSegmentStruc struc, IPhdAdo phdAdo)
      {
      phdAdo.clearParameters();
      // Four inputs are followed by the outAutoId output. The output must stay last, because
      // UpsertTable finds it at Count - 1, which is index 4 here.
      phdAdo.AddInputParameter<Int32>("inModelDepreciationSegmentId", struc.ModelDepreciationSegmentId);

      phdAdo.AddInputParameter<Int32>("inModelDepreciationId", struc.ModelDepreciationId);
      phdAdo.AddInputParameter<Int32>("inYear", struc.Year);
      phdAdo.AddInputParameter<Double>("inValue", struc.Value);
      phdAdo.AddOutputParameter<Int32>("outAutoId");
      }
    //-(Write)-(private)-(P)-------------------
    private int UpsertTable(ref ModelDepreciationSegmentStruc struc, IPhdAdo phdAdo)
      {
      int autoId;

      SetupUpdate(struc, phdAdo);
      autoId =
        phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement,
          CommandType.Text, phdAdo.Command.Parameters.Count - 1);
      // Status becomes Clean only after the upsert succeeds. A failure leaves the row's Insert or
      // Change status in place.
      struc.Status = RecordStatus.Clean;
      return (autoId);
      }
    //#################################################################
    //########## START Prep Read and Set Rows methods #################
    //#################################################################
    //-(Private)-(Read)------------------------
    private void PrepRead()
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // getAll reads every segment, so the select takes no parameter.
      PhdAdoClass.CmdText = @"select mdepseg.ModelDepreciationSegmentId, mdepseg.ModelDepreciationId,
                 mdepseg.Year, mdepseg.Value
          from Model.DepreciationSegment mdepseg
          order by mdepseg.Year;";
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
      workStruct = new ModelDepreciationSegmentStruc();
      // Columns are read by position, matching the order of the select in PrepRead: id,
      // depreciation id, year, value.
      workStruct.ModelDepreciationSegmentId = PhdAdoClass.GetInt32(0);
      workStruct.ModelDepreciationId = PhdAdoClass.GetInt32(1);
      workStruct.Year = PhdAdoClass.GetInt32(2);
      workStruct.Value = PhdAdoClass.GetDouble(3);
      }

    //#################################################################
    //########################## Setup #################################
    //#################################################################
    //-(Setup)-(P)-----------------------
    private void setupSqlStatements()
      {
      // Only the upsert statement is generated here. Reads use the literal select in PrepRead,
      // whose alias and columns must be kept in step with fillWorkStruct.
      TableName = "DepreciationSegment";
      try
        {
        PhdSqlCode.BuildUpsertStatment(TableName, "Model", "mdepseg");
        }
      catch (Exception excp)
        {
        throw new Exception(excp.Message);
        }
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
      }

    #endregion ModelDepreciationSegmentClass
    //****************************************************************************
    //********************** Event Manger list fire support **********************
    //****************************************************************************
    #region Eventmanager list fire support

    //-(Event)-(O)-(P)-----------------------------------------------
    protected override void ListAddEventHandler(object sender, ModelDepreciationSegmentStruc data)
      {
      // Each handler fires its own event with the list name "ModelDepreciationSegmentList", then
      // marks the list dirty.
      PhdDbEventArgs<ModelDepreciationSegmentStruc> args = new PhdDbEventArgs<ModelDepreciationSegmentStruc>(data, "ModelDepreciationSegmentList");
      evMgr.Fire(ModelDepreciationSegmentEvEnum.ModelDepreciationSegmentListAdded, this, args);
      workList.ListDirty = true;
      }
    //-(Event)-(O)-(P)-----------------------------------------------
    protected override void ListChangeEventHandler(object sender, ModelDepreciationSegmentStruc data)
      {
      PhdDbEventArgs<ModelDepreciationSegmentStruc> args = new PhdDbEventArgs<ModelDepreciationSegmentStruc>(data, "ModelDepreciationSegmentList");
      evMgr.Fire(ModelDepreciationSegmentEvEnum.ModelDepreciationSegmentListChanged, this, args);

      if (data.Status == RecordStatus.Delete)
        {
        // A row changed to Delete is copied to the deleted list, whose rows setAll deletes first.
        WorkList.saveToDeleted(data);
        }
      workList.ListDirty = true;
      }
    //-(Event)-(O)-(P)-----------------------------------------------
    protected override void ListDeleteEventHandler(object sender, ModelDepreciationSegmentStruc data)
      {
      PhdDbEventArgs<ModelDepreciationSegmentStruc> args = new PhdDbEventArgs<ModelDepreciationSegmentStruc>(data, "ModelDepreciationSegmentList");
      evMgr.Fire(ModelDepreciationSegmentEvEnum.ModelDepreciationSegmentListDeleted, this, args);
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
      createDataTable("ModelDepreciationSegment");
      // Only the id column passes the true flag.
      buildTableSchema("ModelDepreciationSegmentId", "int", true);
      buildTableSchema("ModelDepreciationId", "int");
      buildTableSchema("Year", "int");
      buildTableSchema("Quarter", "byte");
      buildTableSchema("Value", "double");
      buildTableSchema("RowAction", "int");
      }

    #endregion Helper classes and methods
    }
  //########################### End ModelDepreciationSegmentClass Class ########################################

  }
