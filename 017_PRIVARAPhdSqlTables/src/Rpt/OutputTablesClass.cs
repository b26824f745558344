using System;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Rpt
{
  /// <summary>
  /// Data-access class for RptMeta.OutputTables and its child rptMeta.OutputCols rows. A loaded
  /// table row carries its columns in Columns, and saves go through stored procedures under a
  /// per-instance lock.
  /// </summary>
  public class OutputTablesClass : phdSqlBaseTable<OutputTablesStruc>
  {
    /// <summary>
    /// This shared instance is built with the internal parameterless constructor, so it uses the
    /// base table's default labels rather than a caller-supplied DAL label.
    /// </summary>
    private static readonly OutputTablesClass instance = new OutputTablesClass();

    public static OutputTablesClass OutputTablesClassInstance
    {
      get
      {
        return instance;
      }
    }

    public SequenceGenerator seqGenerator;

    phdBaseListCl<CorpProductStruc> productList;
      /// <summary>
      /// Every read of this property queries the product source again and replaces the list, so
      /// callers should keep the returned list instead of reading the property in a loop.
      /// </summary>
      public phdBaseListCl<CorpProductStruc> ProductList
      {
        get
      {
        LoadProducts();
  
        return productList;
      }//termination of get
      }//termination of productList
    phdBaseListCl<CorpStreamStruc> streamList;
      /// <summary>
      /// Every read reloads the streams through CorpStreamClass.getAll and replaces the previous
      /// list.
      /// </summary>
      public phdBaseListCl<CorpStreamStruc> StreamList
      {
        get
      {
        LoadStreams();
  
        return streamList;
      }//termination of get
      }//termination of streamList

      phdBaseListCl<LabelStreamInterestTypeStruc> interestTypeList;
      /// <summary>
      /// Every read runs the interest-type query again, clearing and refilling the same list
      /// object.
      /// </summary>
      public phdBaseListCl<LabelStreamInterestTypeStruc> InterestTypeList
      {
        get
      {
        LoadInterestType();
    
        return interestTypeList;
      }//termination of get
      }//termination of interestTypeList

    CurrentUserClass currentUser;    //Used for getting data by the current user id
    /// <summary>
    /// The lock is per instance, so two separate OutputTablesClass objects can still save at the
    /// same time.
    /// </summary>
    object lockObj;  //Will keep two users from saving this table at the same time.

    #region Constructors
    //This class needs to have a static instance when it is locked. This will allow it to
    //access everything while allowing the public constructors to limit what a user can do.
    public static OutputTablesClass OutputTablesClassNewInstance(string dalLabel)
    {
      // Uses the internal single-label constructor, which is otherwise unreachable from outside
      // the assembly.
      return new OutputTablesClass(dalLabel);
    }

    internal OutputTablesClass()
    {
      setupSqlStatements();
      lockObj = new object();
      currentUser = CurrentUserClass.Instance;
    }

    internal OutputTablesClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
      currentUser = CurrentUserClass.Instance;
    }

    public OutputTablesClass(string dalLabel, string dbLabel)
      : base(dalLabel, dbLabel)
    {
      setupSqlStatements();
      lockObj = new object();
      currentUser = CurrentUserClass.Instance;
    }
    #endregion Constructors


    #region Getters
    // Get all methods.  This will return /fill the workList.
    //An override of the abstract methods in phdSqlBaseTable
    public override phdBaseListCl<OutputTablesStruc> getAll()
    {
      // Clear runs before the read, so the result holds only what this user's stored procedure
      // returns. PrepRead runs first and only sets the command, so clearing afterwards does not
      // disturb it.
      bool closeCn = false;

      PrepRead();
      Clear();

      try
      {
        closeCn = OpenConn(false);
        ReadRows();
      }
      catch (System.Exception ex)
      {
        throw new System.Exception("Unable to read the RptMeta.OutputTables table.", ex);
      }
      finally
      {
        CloseConn(closeCn);
      }

      return workList;
    }//termination of getAll

    public OutputTablesStruc getByLabel(OutputTablesStruc struc)
    {
      return getByLabel(struc.Label);
    }

    // Get methods
    public OutputTablesStruc getByLabel(string inLabel)
    {
      OutputTablesStruc workStruc = new OutputTablesStruc();
      bool closeCn = false;

      workStruc.Label = inLabel;

      // BinarySearch relies on workList staying sorted by Label with the case-insensitive compare
      // in OutputTablesStruc. A list that is out of order can miss a cached entry and fall through
      // to a database read.
      int rowIdx = workList.BinarySearch(workStruc);

      if (rowIdx >= 0)
      {
        workStruc = workList[rowIdx];
      }//termination of if found report
      else
      {
        // The by-label read adds rows to workList without clearing it first, and the search after
        // the read finds the row only if AddFromRead keeps the list sorted.
        PrepRead(inLabel);

        try
        {
          closeCn = OpenConn(false);
          ReadRows();
        }        
        catch (System.Exception ex)
        {
          throw new System.Exception("Unable to read the OutputTables table.", ex);
        }
        finally
        {
          CloseConn(closeCn);
        }

        workStruc.Label = inLabel;
        rowIdx = workList.BinarySearch(workStruc);
        if (rowIdx >= 0)
        {
          workStruc = workList[rowIdx];
        }//termination of workList had it
        else
        {
          // Clear resets the id to 0 and empties the label, so a caller sees an empty label rather
          // than null when the table is not found.
          workStruc.Clear();
        }//termination of workList did not have it
      }//termination of getting it from the database

      return workStruc;
    }//termination of getByLabel

    #endregion Getters
    #region Setters
    // Set methods
    public override void setAll()
    {
      OutputTablesStruc currentStruct = new OutputTablesStruc();
      bool closeCn = false;

      // OpenConn(true) starts a transaction, and CloseConn(closeCn, true) ends it.
      // TransactionError set in the catch marks the batch as failed.
      lock (lockObj)
      {
        try
        {
          closeCn = OpenConn(true);

          //Perform any deletes before making more to avoid primary key issues
          for (int i = workList.DeletedList.Count - 1; i >= 0; i--)
          {
            currentStruct = workList.DeletedList[i];

            if (ValidUpdate(ref currentStruct))
            {
              deleteByPk(currentStruct);
            }
          }

          for (int i = 0; i < workList.Count; i++)
          {
            currentStruct = workList[i];

            switch (currentStruct.Status)
            {
              case RecordStatus.Clean:
                {
                  // Unchanged tables the user may update still go through SetColumns, because
                  // their columns can have pending adds, changes or deletes even when the table
                  // row itself has not changed.
                  if (ValidUpdate(ref currentStruct))
                  {
                    SetColumns(currentStruct, currentStruct.OutputTablesId);
                  }
                  break;
                }
              case RecordStatus.Insert:
                {
                  // The new identity comes back from the upsert and must be set on the struct
                  // before SetColumns, because added columns take it as their OutputTablesId.
                  currentStruct.OutputTablesId = UpsertTable(ref currentStruct, PhdAdoClass);
                  SetColumns(currentStruct, currentStruct.OutputTablesId);
                  break;
                }
              case RecordStatus.Change:
                {
                  if (ValidUpdate(ref currentStruct))
                  {
                    UpsertTable(ref currentStruct, PhdAdoClass);
                    SetColumns(currentStruct, currentStruct.OutputTablesId);
                    // The struct is written back into the list, which may be needed when the
                    // element type is a value copy. For this class type the write-back is
                    // redundant but harmless.
                    workList[i] = currentStruct;
                  }
                  break;
                }
              case RecordStatus.Delete:
                {
                  if (ValidUpdate(ref currentStruct))
                  {
                    deleteByPk(currentStruct);
                  }
                  break;
                }
            }//termination of switch
          }//termination of for loop

        }
        catch (System.Exception ex)
        {
          PhdAdoClass.TransactionError = true;
          // Only the message is rethrown, so the original stack trace and exception type are lost
          // to the caller.
          throw new System.Exception(ex.Message);
        }
        finally
        {
          CloseConn(closeCn, true);
        }
      }//termination of lock obj
    }//termination of setAll

    /// <summary>
    /// Single-row form of setAll with the same status rules. It returns the struct so that an Added
    /// row's new OutputTablesId is visible to the caller.
    /// </summary>
    public OutputTablesStruc setById(OutputTablesStruc struc)
    {
      bool closeCn = false;

      lock (lockObj)
      {
        try
        {
          closeCn = OpenConn(true);

          switch (struc.Status)
          {
            case RecordStatus.Clean:
              {
                if (ValidUpdate(ref struc))
                {
                  SetColumns(struc, struc.OutputTablesId);
                }
                break;
              }
            case RecordStatus.Insert:
              {
                struc.OutputTablesId = UpsertTable(ref struc, PhdAdoClass);
                SetColumns(struc, struc.OutputTablesId);
                break;
              }
            case RecordStatus.Change:
              {
                if (ValidUpdate(ref struc))
                {
                  UpsertTable(ref struc, PhdAdoClass);
                  SetColumns(struc, struc.OutputTablesId);
                }
                break;
              }
            case RecordStatus.Delete:
              {
                if (ValidUpdate(ref struc))
                {
                  deleteByPk(struc);
                }
                break;
              }
          }//termination of switch

        }
        catch (PhdDbException ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally
        {
          CloseConn(closeCn, true);
        }
      }//termination of lock
      return struc;
    }//termination of setById

    /// <summary>
    /// A row is editable when it is unprotected or when the current user owns it. Any other
    /// protection level blocks changes from everyone else.
    /// </summary>
    public bool ValidUpdate(ref OutputTablesStruc struc)
    {
      bool result = false;
      //If not protected the user can update
      if (struc.Protection == ProtectionLevels.All)
        return true;

      //If you are the owner you can update
      if (struc.UserId == currentUser.CurrentUserId)
        return true;

      //If we haven't returned before now, the table is not currently editable.
      return result;
    }//termination of ValidUpdate

    /// <summary>
    /// Deleted columns from both DeletedList and the in-list Deleted status are merged into one
    /// comma-separated id list. For example, ids 4 and 9 give "4, 9", and they are then removed
    /// with one delete statement.
    /// </summary>
    void SetColumns(OutputTablesStruc tblStruc, int newId)
    {
      StringBuilder delIds = new StringBuilder();

      #region Saves the columns' deleted fields
      //Saves the columns' deleted fields
      for (int j = 0; j < tblStruc.Columns.DeletedList.Count; j++)
      {
        //Take these out right here.
        if (delIds.Length > 0)
        {
          delIds.Append(", ");
        }
        // The ids are ints, so the list that is concatenated into the IN clause holds only digits
        // and separators.
        delIds.Append(tblStruc.Columns.DeletedList[j].OutputColsId);
      }//termination of j loop
      #endregion Saves the columns deleted fields

      for (int j = 0; j < tblStruc.Columns.Count; j++)
      {
        switch (tblStruc.Columns[j].Status)
        {
          case RecordStatus.Insert:
            {
              tblStruc.Columns[j].OutputTablesId = newId;
              // Added columns get the parent id first. The stored procedure returns the new
              // OutputColsId, which replaces the placeholder id.
              tblStruc.Columns[j].OutputColsId = UpsertOutputCols(tblStruc.Columns[j]); //calls the upsert
              break;
            }
          case RecordStatus.Change:
            {
              // For a changed column the returned id is ignored, because the existing OutputColsId
              // stays the same.
              UpsertOutputCols(tblStruc.Columns[j]); //calls the upsert
              break;
            }
          case RecordStatus.Delete:
            {
              //OutputCol records are related to an output row. We should always have a valid it
              if (delIds.Length > 0)
              {
                delIds.Append(", ");
              }
              delIds.Append(tblStruc.Columns[j].OutputColsId);
              break;
            }
        }//termination of switch       
      }//termination of for j
        //Letting these get deleted outside the loop above. Hopefully better performance this way.
      #region Check if we have delIds
      if (delIds.Length > 0)
      {
        DeleteColumns(delIds);
      }
      #endregion Check if we have delIds
    }//termination of SetColumns

    int UpsertOutputCols(OutputColsStruc struc)
    {
      int autoId = 0;
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inOutputColsId", struc.OutputColsId);
      PhdAdoClass.AddInputParameter<string>("inCorpStreamLabel", struc.StreamLabel);
      // The product label is passed under the parameter name inCorpProductId, so the procedure's
      // parameter has to keep that name.
      PhdAdoClass.AddInputParameter<string>("inCorpProductId", struc.ProductLabel);
      PhdAdoClass.AddInputParameter<int>("inColumnOrder", struc.ColumnOrder);
      PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
      PhdAdoClass.AddInputParameter<int>("inInterestType", struc.InterestType);
      PhdAdoClass.AddInputParameter<bool>("inRunningTotal", struc.RunningTotal);
      PhdAdoClass.AddInputParameter<int>("inProtection", (int)struc.Protection);
      PhdAdoClass.AddInputParameter<int>("inOutputTablesId", struc.OutputTablesId);

      //Always an output variable (will have to be the last one always)
      PhdAdoClass.AddOutputParameter<int>("outAutoId");

      autoId = PhdAdoClass.ExecuteNonQueryOut("PhdReports.rptMeta.Upsert_OutputCols", CommandType.StoredProcedure,
        (PhdAdoClass.Command.Parameters.Count - 1));

      // The status is reset after the upsert so a later save does not write the column again. The
      // struct is a class, so the list element itself is updated.
      struc.Status = RecordStatus.Clean;

      return autoId;
    }//termination of UpsertOutputCols

    /// <summary>
    /// Called only when the StringBuilder is non-empty. An empty IN () list would be a SQL syntax
    /// error.
    /// </summary>
    void DeleteColumns(StringBuilder sb)
    {
      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.CmdText = "delete from rptMeta.OutputCols \r\n          " +
          "where (OutputColsId in (" + sb.ToString() + "));";
      PhdAdoClass.ExecuteNonQuery();
    }//termination of DeleteColumns

    void deleteByPk(OutputTablesStruc struc)
    {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inOutputTablesId", struc.OutputTablesId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "delete from RptMeta.OutputTables where (OutputTablesId = " +
        "@inOutputTablesId);";

      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException me)
      {
        throw new PhdDbException(me.Message);
      }
    }//termination of deleteByPk

    void SetupUpdate(OutputTablesStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();

      // Unprotected tables are saved with UserId 0, so they have no owner. Protected tables become
      // owned by whoever saves them.
      if (struc.Protection == ProtectionLevels.All)
        struc.UserId = 0;
      else
        struc.UserId = currentUser.CurrentUserId;

      phdAdo.AddInputParameter<int>("inOutputTablesId", struc.OutputTablesId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<int>("inProtection", (int)struc.Protection);
      phdAdo.AddInputParameter<int>("inUserId", struc.UserId);
      // The record status is sent as inRowAction, so the stored procedure can decide between
      // insert and update from it.
      phdAdo.AddInputParameter<int>("inRowAction", (int)struc.Status);

      //Always an output variable (will have to be the last one always)
      phdAdo.AddOutputParameter<int>("outAutoId");
    }//termination of SetupUpdate

    //It should always be called with setAll from the database.
    int UpsertTable(ref OutputTablesStruc struc, IPhdAdo phdAdo)
    {
      int autoId = 0;

      SetupUpdate(struc, phdAdo);
      // The output index again depends on outAutoId being the last parameter that SetupUpdate
      // adds.
      autoId = phdAdo.ExecuteNonQueryOut("PhdReports.rptMeta.Upsert_OutputTables", CommandType.StoredProcedure,
        (phdAdo.Command.Parameters.Count - 1));

      struc.Status = RecordStatus.Clean;

      return autoId;
    }//termination of UpsertOutputTables

    void PrepRead(string inLabel = "")
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);
      //Sets up the database name parameter. This will be loaded dynamically when we load the select form. 
      if (currentUser.DatabaseName == null || currentUser.DatabaseName == string.Empty)
      {
        currentUser.DatabaseName = @"ci_version_staticData";
      }
      PhdAdoClass.AddInputParameter<string>("inDatabaseLabel", currentUser.DatabaseName);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;

      // The default argument of empty string selects the load-all procedure. Any other label,
      // including whitespace, selects the by-label procedure.
      if (inLabel != string.Empty)
      {
        PhdAdoClass.CmdText = "PhdReports.rptMeta.LoadOutTablesColumnsByLabel";
        PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      }
      else
      {
        PhdAdoClass.CmdText = "PhdReports.rptMeta.LoadOutTablesColumns";
      }

    }//termination of Prep Read

      //Prepares for a TablesOnly read
    void PrepReadTableOnly()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      // Unlike PrepRead, this names the procedure without the PhdReports prefix and sends no
      // database label.
      PhdAdoClass.CmdText = "RptMeta.LoadOutTablesOnly";
    }//termination of PrepReadTableOnly

    /// <summary>
    /// The procedure returns one row per column joined to its table, ordered by table. A new table
    /// struct starts whenever OutputTablesId changes from the previous row.
    /// </summary>
    void ReadRows()
    {
      int inputValue;
      // The starting value of 0 assumes real table ids are never 0. A first row with id 0 would
      // have no struct yet, and currentCols would be null.
      int prevTableId = 0;
      bool found = false;
      OutputColsStruc col;
      phdBaseListCl<OutputColsStruc> currentCols = null;

      PhdAdoClass.ExecuteReader();
      PrimeOrdinals(false);

      found = PhdAdoClass.Read();

      while (found)
      {
        inputValue = PhdAdoClass.GetInt32(ReportsConst.OutputTablesIdPos);

        // Rows for the same table must be adjacent. If a table's rows are interleaved with others,
        // that table is added more than once.
        if (inputValue != prevTableId)
        {
          fillWorkStruct();
          workList.AddFromRead(workStruct);
          prevTableId = inputValue;
          currentCols = workStruct.Columns;
        }//termination of new report

        col = FillColsStruc();
        // A table with no columns still comes back as one row with OutputColsId 0 or less from the
        // join, so that row creates the table but adds no column.
        if (col.OutputColsId > 0)
        {
          currentCols.AddFromRead(col);
        }

        found = PhdAdoClass.Read();
      }//termination of reading
    }//termination of Read Rows

      //Same as readrows above but only gets Report Names
    void ReadRowsTablesOnly()
    {
      PhdAdoClass.ExecuteReader();
      // Only the table-level ordinals are refreshed here, so the column ordinals keep whatever
      // values an earlier full read set.
      PrimeOrdinals(true);

      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }//termination of reading
    }//termination of Read RowsTablesOnly

    //Doesn't fill to a list--manually replaces the list as it always gets one object back.
    protected override void fillWorkStruct()
    {
      workStruct = new OutputTablesStruc();

      workStruct.OutputTablesId = PhdAdoClass.GetInt32(ReportsConst.OutputTablesIdPos);
      workStruct.Label = PhdAdoClass.GetString(ReportsConst.OutputLabelPos).Trim();
      workStruct.Protection = (ProtectionLevels)PhdAdoClass.GetInt32(ReportsConst.OutputProtectionPos);
      workStruct.UserId = PhdAdoClass.GetInt32(ReportsConst.UserIdPos);

      // CanUpdate uses the same rule as ValidUpdate, worked out once at read time for the current
      // user.
      if (workStruct.Protection == ProtectionLevels.All)
        workStruct.CanUpdate = true;
      else if (workStruct.UserId == currentUser.CurrentUserId)
        workStruct.CanUpdate = true;
      else
        workStruct.CanUpdate = false;

      workStruct.Columns = new phdBaseListCl<OutputColsStruc>();

    }//termination of fillWorkStruct

    OutputColsStruc FillColsStruc()
    {
      // Protection is always NotProtected for columns. RunningTotal is not read even though its
      // ordinal is primed, so it stays false after a load.
      OutputColsStruc testStruc = new OutputColsStruc
      {
        OutputColsId = PhdAdoClass.GetInt32(ReportsConst.OutputColsIdPos),
        OutputTablesId = PhdAdoClass.GetInt32(ReportsConst.OutputTablesIdPos),
        ColumnOrder = PhdAdoClass.GetInt32(ReportsConst.ColumnOrderPos),
        Label = PhdAdoClass.GetString(ReportsConst.ColLabelPos).Trim(),
        InterestType = PhdAdoClass.GetInt32(ReportsConst.InterestTypePos),
        Protection = ProtectionLevels.All,
        ProductLabel = PhdAdoClass.GetString(ReportsConst.ProductLabelPos).Trim(),
        StreamLabel = PhdAdoClass.GetString(ReportsConst.StreamLabelPos).Trim()
      };

      return testStruc;
    }//termination of FillColsStruc

    void PrimeOrdinals(bool tablesOnly = false)
    {
      //Since all overloads are run from a common source we need to make sure we have the appropriate ordinal
      //if we return a table only.
      if (!tablesOnly)
      {
        // The ordinals are stored in static ReportsConst fields, so they are shared by every
        // instance and every concurrent reader.
        ReportsConst.OutputColsIdPos = PhdAdoClass.GetOrdinal("OutputColsId");
        ReportsConst.ColtOutputTablesIdPos = PhdAdoClass.GetOrdinal("ColTableId");
        ReportsConst.ColumnOrderPos = PhdAdoClass.GetOrdinal("ColumnOrder");
        ReportsConst.ColLabelPos = PhdAdoClass.GetOrdinal("ColumnLabel");
        ReportsConst.InterestTypePos = PhdAdoClass.GetOrdinal("InterestType");
        ReportsConst.ProtectionPos = PhdAdoClass.GetOrdinal("Protection");
        ReportsConst.RunningTotalPos = PhdAdoClass.GetOrdinal("RunningTotal");
        ReportsConst.ProductLabelPos = PhdAdoClass.GetOrdinal("ProductLabel");
        ReportsConst.StreamLabelPos = PhdAdoClass.GetOrdinal("StreamLabel");
      }

      ReportsConst.OutputTablesIdPos = PhdAdoClass.GetOrdinal("OutputTablesId");
      ReportsConst.OutputLabelPos = PhdAdoClass.GetOrdinal("Label");
      // This column name contains a space and must match the procedure's result set exactly.
      ReportsConst.OutputProtectionPos = PhdAdoClass.GetOrdinal("Table Protection");
      ReportsConst.UserIdPos = PhdAdoClass.GetOrdinal("UserId");
    }//termination of PrimeOrdinals

    #endregion Setters

    private void setupSqlStatements()
    {
      TableId = TableIdCl.TableId("RptMeta.OutputTables");
      TableName = "RptMeta.OutputTables";
      buildTableSchema();
      // New rows start with negative ids counting down from -1, so they never clash with database
      // identities.
      seqGenerator = new SequenceGenerator(-1, -1);
    }//termination of setupSqlStatements


    #region Table Creation


    /// <summary>
    /// Checks to see if a specific reference table has been created on the database yet.
    /// </summary>
    /// <param name="schema">Actually the database name. Ex: PhdData</param>
    /// <param name="tableName">The name of the table we are looking for. </param>
    public bool CheckForOutputTables(string schema, string tableName)
    {
      bool closeCn = false;
      bool returnValue = false;
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "PhdGp.DoesTableExist";

      // Dots are removed so that callers can pass "RptData." with the trailing dot, as
      // CreateOutputTables does.
      PhdAdoClass.AddInputParameter<string>("inSchemaLabel", schema.Replace(".", ""));
      PhdAdoClass.AddInputParameter<string>("inTableLabel", tableName);
      PhdAdoClass.AddOutputParameter<int>("@outFoundTable");
      try
      {
        closeCn = OpenConn(false);

        //So do this first, then execute the procedure. That way we will have the right connection properties and all.
        if (PhdAdoClass.ExecuteNonQueryOut("PhdGp.DoesTableExist", CommandType.StoredProcedure, 2) == 1)
        {
          returnValue = true;
        }//termination of if want to do the rest

      }//termination of try
      catch (System.Exception ex)
      {
        throw new System.Exception("Call to DoesTableExist failed.", ex);
      }
      finally
      {
        CloseConn(closeCn);
      }
      return returnValue;
    }//termination of CheckForOutputTables



    /// <summary>
    /// The result is always false. The return value does not tell the caller whether any table was
    /// created.
    /// </summary>
    public bool CreateOutputTables(phdBaseListCl<OutputTablesStruc> createList)
    {
      bool result = false;

      for (int i = 0; i < createList.Count; i++)
      {
        // Existing tables are left untouched, so columns added to a definition later are never
        // added to a data table that already exists.
        if (!CheckForOutputTables("RptData.", createList[i].Label))
        {
          BuildOutputTables(createList, i);
        }//Termination of if table does not exist
      }//Termination of looping through the create list

      return result;
    }//Termination of CreateOutputTables

    public bool BuildOutputTables(phdBaseListCl<OutputTablesStruc> createList, int k)
    {
      StringBuilder sbTable = new StringBuilder();
      StringBuilder sbConstraints = new StringBuilder();

      bool result = false;

      // The fixed id columns end with ", ". A table with no columns therefore yields a trailing
      // comma before ")", and the create statement fails.
      AddDefaultCreate(ref sbTable, createList[k].Label);
      
      //Add the columns to the string builder
      BuildCreateStatement(createList[k].Columns, createList[k].Label, ref sbTable, ref sbConstraints);

      // This check always passes, because AddDefaultCreate has already written text into the
      // builder.
      if (sbTable.Length > 0)
      {
        sbTable.Append(");");

        //This will also take in the contraint string builder
        MakeTables(sbTable, sbConstraints);
      }//Termination of if there were some columns to add

      return result;
    }//Termination of BuildOutputTables

    void MakeTables(StringBuilder tableSb, StringBuilder ContraintSb)
    {
      PhdAdoClass.clearParameters();
      //Argument, can't use SMO since it doesn't know what our Serializable type is...but we could change it I guess
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = tableSb.ToString();

      // The connection is opened and closed directly with no try/finally, so a failed statement
      // leaves the connection open.
      PhdAdoClass.openConnection();
      PhdAdoClass.ExecuteNonQuery();

      //Bulk of the default constrainst built into the creation statement
      PhdAdoClass.CmdText = ContraintSb.ToString();
      PhdAdoClass.ExecuteNonQuery();

      PhdAdoClass.closeConnection();
    }//Termination of MakeTables

    void BuildCreateStatement(phdBaseListCl<OutputColsStruc> cols, string tableLabel,
      ref StringBuilder sbTable, ref StringBuilder sbConstraints)
    {
      //We need to do the columns here, get the default clause up above, and the table 
      //along with the primary key will be done below
      for (int i = 0; i < cols.Count; i++)
      {
        // Every report column is created as float and gets a default of 0.0 through
        // AppendConstraints.
        sbTable.Append(QuoteName(cols[i].Label));
        sbTable.Append(" float");
        if(i < cols.Count - 1)
          sbTable.Append(",");

        AppendConstraints(ref sbConstraints, tableLabel, cols[i].Label, i);
      }//Termination of looping over all the columns
    }//Termination of BuildCreateStatement
    void AddDefaultCreate(ref StringBuilder sb, string tableLabel) 
    {
      sb.Append("create table PhdReports.");
      sb.Append("RptData.");
      sb.Append(QuoteName(tableLabel) + "(CurrentRptId int, CaseId int, ReportRunCaseId int, ");
    }

    void AppendConstraints(ref StringBuilder sb, string tLabel, string colLabel, int counter)
    {
      sb.Append("alter table PhdReports.RptData."  + QuoteName(tLabel)); 
      // Constraint names are the table label plus the column index. For example, table "Sales"
      // with three columns gives Sales0, Sales1 and Sales2, and they must be unique within the
      // schema.
      sb.Append(" add constraint " + QuoteName(tLabel + counter.ToString()));
      sb.Append(" default (0.0) for " + QuoteName(colLabel) + "; ");
    }

    //Delimits an identifier so it cannot break out of the statement
    static string QuoteName(string name)
    {
      // Closing brackets are doubled so that "a]b" becomes "[a]]b]". A null name becomes "[]".
      return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
    }
  
    #endregion Table Creation

    #region Event Handlers
    /// <summary>
    /// Adds and/or fires events for OutputTables List.
    /// </summary>
    protected override void ListAddEventHandler(object sender, OutputTablesStruc data)
    {
      PhdDbEventArgs<OutputTablesStruc> eventArgs =
        new PhdDbEventArgs<OutputTablesStruc>(data, "OutputTablesList");

      evMgr.Fire<OutputTablesEvEnum, PhdDbEventArgs<OutputTablesStruc>>
        (OutputTablesEvEnum.OutputTablesListAdded, this, eventArgs);

      //Set the working list as dirty. This reflects whether it needs to be saved to non-volatile store.
      workList.ListDirty = true;
    }//Termination of ListAddEventHandler

    /// <summary>
    /// Adds and/or fires events for OutputTables List.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, OutputTablesStruc data)
    {
      PhdDbEventArgs<OutputTablesStruc> eventArgs =
        new PhdDbEventArgs<OutputTablesStruc>(data, "OutputTablesList");

      evMgr.Fire<OutputTablesEvEnum, PhdDbEventArgs<OutputTablesStruc>>
        (OutputTablesEvEnum.OutputTablesListChanged, this, eventArgs);

      //The above don't save the object correctly. 
      //Search the current struct and see if it is marked for delete
      if (data.Status == RecordStatus.Delete)
        base.WorkList.saveToDeleted(data);

      //Set the working list as dirty. This reflects whether it needs to be saved to non-volatile store.
      workList.ListDirty = true;
    }//Termination of ListChangeEventHandler

    /// <summary>
    /// Adds and/or fires events for OutputTables List.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, OutputTablesStruc data)
    {
      PhdDbEventArgs<OutputTablesStruc> eventArgs =
        new PhdDbEventArgs<OutputTablesStruc>(data, "OutputTablesList");

      evMgr.Fire<OutputTablesEvEnum, PhdDbEventArgs<OutputTablesStruc>>
        (OutputTablesEvEnum.OutputTablesListDeleted, this, eventArgs);

      //Set the working list as dirty. This reflects whether it needs to be saved to non-volatile store.
      workList.ListDirty = true;
    }//Termination of ListDeleteEventHandler
    #endregion Event Handlers

    protected void buildTableSchema()
    {
      createDataTable("OutputTables");

      buildTableSchema("OutputTablesId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("RowAction", "int");
    }//termination of buildTableSchema

    #region Local Getters
    void LoadProducts()
    {
      CorpProductClass cProductClass = CorpProductClass.CorpProductClassInstance;

      if(productList == null)
      {
        productList = new phdBaseListCl<CorpProductStruc>();
      }
      else
      {
        productList.Clear();
      }

      // The list created or cleared above is discarded and replaced by the returned list.
      productList = cProductClass.readRptTablesStandardProducts(PhdAdoClass);
      
    }//termination of LoadProducts

    void LoadStreams()
    {
      CorpStreamClass corpStreamClass = CorpStreamClass.CorpStreamClassInstance;

      if (streamList == null)
      {
        streamList = new phdBaseListCl<CorpStreamStruc>();
      }
      else
      {
        streamList.Clear();
      }

      // The cleared list is replaced by the list that getAll returns, so the Clear call has no
      // effect on the result.
      streamList = corpStreamClass.getAll();

    }//termination of LoadStreams

    void LoadInterestType()
    {
      bool closeCn = false;

      if(interestTypeList == null)
      {
        interestTypeList = new phdBaseListCl<LabelStreamInterestTypeStruc>();
      }
      else
      {
        interestTypeList.Clear();
      }

      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = "select StreamInterestTypeId, Label, Description\r\n          " +
        "from phdDefaults.Labels.StreamInterestType\r\n          " +
        "order by StreamInterestTypeId";

      try
      {
        // The connection is opened only if it is not already open, and closeCn makes sure only a
        // connection opened here gets closed.
        if (PhdAdoClass.State != System.Data.ConnectionState.Open)
        {
          PhdAdoClass.openConnection();
          closeCn = true;
        }

        PhdAdoClass.ExecuteReader();

        while (PhdAdoClass.Read())
        {
          LabelStreamInterestTypeStruc struc = new LabelStreamInterestTypeStruc();

          struc.InterestTypeId = PhdAdoClass.GetInt32(0);
          struc.Label = PhdAdoClass.GetString(1).Trim();
          struc.Description = PhdAdoClass.GetString(2).Trim();

          interestTypeList.Add(struc);
        }//termination of looping through possible interes types
      }
      catch (System.Exception ex)
      {
        throw new System.Exception("Unable to load the Stream Interest Types.", ex);
      }
      finally
      {
        if (closeCn && (PhdAdoClass.State != System.Data.ConnectionState.Closed))
          PhdAdoClass.closeConnection();
      }
    }//termination of LoadInterestType
    #endregion Local Getters
  }//Termination of class OutputTables
}//Termination of namespace PRIVARA.PhdSql.Tables.Rpt
