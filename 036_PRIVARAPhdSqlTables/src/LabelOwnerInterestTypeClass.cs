using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  // class to access the LabelDefaults.OwnerInterestType
  //
  public class LabelOwnerInterestTypeClass :
        phdSqlBaseTable<LabelOwnerInterestTypeStruc>
  {
    /// <summary>
    /// The shared instance runs setupSqlStatements during type initialisation, so the schema and
    /// the seqGenerator exist before first use.
    /// </summary>
    private static readonly LabelOwnerInterestTypeClass instance =
        new LabelOwnerInterestTypeClass();

    private object lockObj;

    /// <summary>
    /// Singelton pattern to gain access to the constructor
    /// without a current intance.
    /// </summary>
    public static LabelOwnerInterestTypeClass LabelOwnerInterestTypeClassInstance
    {
      get { return instance; }
    }

    public static LabelOwnerInterestTypeClass LabelOwnerInterestTypeClassNewInstance(string dalLabel)
    {
      return new LabelOwnerInterestTypeClass(dalLabel);
    }

    // a sequence generator
    public SequenceGenerator seqGenerator;

    #region == constructors, other public methods ===========================
    internal LabelOwnerInterestTypeClass()
    {
      setupSqlStatements();

      // a lock object is a cheap object that provides the lock mechanism 
      // needed for lock and/or multithread applications.
      lockObj = new object();
    }

    internal LabelOwnerInterestTypeClass(string dalLabel)
        : base(dalLabel)
    {
      setupSqlStatements();

      // a lock object is a cheap object that provides the lock mechanism 
      // needed for lock and/or multithread applications.
      lockObj = new object();
    }

    /// <summary>
    /// Read all the rows in the LabelDefaults.OwnerInterestType table. This 
    /// may be many rows. May be one block of
    /// many rows if RowRange.rowRangeActive is true. Care should be taken
    /// not to overwrite or replace the workList with the results.
    /// </summary>
    ///
    public override phdBaseListCl<LabelOwnerInterestTypeStruc> getAll()
    {
      // With no label, PrepRead selects every row ordered by Label, which leaves workList sorted
      // for the BinarySearch in getByLabel.
      PrepRead();

      // The list is emptied first so it holds only this read. Anything a caller held in workList
      // is lost.
      Clear(); // clear the list of all elements

      bool opened = false;
      try
      {
        opened = OpenConn(false);

        ReadRows();

      }
      catch (Exception exc)
      {
        throw new
            Exception("Unable to read the dbo.LabelOwnerInterestType table.", exc);
      }
      finally
      {
        CloseConn(opened, false);
      }

      // The live workList is returned, not a copy; later reads and Clear calls change what the
      // caller holds.
      return workList;
    }

    /// <summary>
    /// Retrieves around 170 current and upgrades labels
    /// </summary>
    public LabelOwnerInterestTypeStruc getByLabel(LabelOwnerInterestTypeStruc struc)
    {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Retrieves around 170 current and upgrades labels
    /// </summary>
    public LabelOwnerInterestTypeStruc getByLabel(string inLabel)
    {
      LabelOwnerInterestTypeStruc labelStruc = new LabelOwnerInterestTypeStruc();
      bool opened = false;

      // find the label if already stored in memory
      labelStruc.Label = inLabel;
      // BinarySearch is valid only while workList stays sorted in the struc's comparison order.
      // getAll's order by Label and the Sort after a miss are what keep it sorted.
      int pos = workList.BinarySearch(labelStruc);
      if (pos >= 0)
      {
        labelStruc = workList[pos];
      }
      else
      {
        // On a miss the matching rows are appended to the existing list without clearing it, so
        // the list grows as labels are looked up.
        PrepRead(inLabel);
        try
        {
          opened = OpenConn(false);

          ReadRows();
        }
        catch (Exception exc)
        {
          throw new
              Exception("Unable to read the LabelOwnerInterestType table.", exc);
        }
        finally
        {
          CloseConn(opened, false);
        }

        // return a sorted list - facilitates a serial search with a SortedList BinarySearch.
        workList.Sort();

        // labelStruc is reused as the search key, so its Label is set again before the second
        // search.
        labelStruc.Label = inLabel;
        pos = workList.BinarySearch(labelStruc);
        if (pos >= 0)
        {
          labelStruc = workList[pos];
        }
        else
        {
          // so the user can check for empty list
          labelStruc.Clear();
        }
      }

      return labelStruc;
    }
    #endregion
    #region == set methods ==================================================
    /// <summary>
    /// Sets or saves all the records in the worklist. New, Modified and Deleted records are sent 
    /// to the SQL database in a InTable. The in-memory worklist is then updated to
    /// reflect the new status of the records; Deleted records are removed from 
    /// the list and the others are marked as InList.
    /// </summary>
    public override void setAll()
    {
      LabelOwnerInterestTypeStruc localStruc = new LabelOwnerInterestTypeStruc();
      bool opened = false;

      // Lock list, insures only methods within his class can access the list.
      lock (lockObj)
      {

        try
        {
          // Saves pass true here, where reads pass false; the same flag goes to CloseConn.
          opened = OpenConn(true);

          // remove matches to the deleted list
          // otherwise assume assume that all 
          // modifications were accomplished at the BO level.
          DeleteByPk();

          // Modified rows are saved before New rows. The returned id is discarded for updates
          // because the key already exists.
          for (int i = 0; i < workList.Count; i++)
          {
            if (workList[i].Status == RecordStatus.Change)
            {
              localStruc = workList[i];
              UpsertTable(ref localStruc, PhdAdoClass);
              // Written back so that the InList status set by UpsertTable reaches the list entry.
              workList[i] = localStruc;
            }
          }

          for (int i = 0; i < workList.Count; i++)
          {
            if (workList[i].Status == RecordStatus.Insert)
            {
              localStruc = workList[i];
              // When scope_identity gives null or a negative value the statement returns -1, and
              // that -1 becomes the stored InterestTypeId.
              localStruc.InterestTypeId = UpsertTable(ref localStruc, PhdAdoClass);
              workList[i] = localStruc;
            }
          }
        }
        catch (Exception exc)
        {
          PhdAdoClass.TransactionError = true; // insure rollback
          throw new Exception(exc.Message);
        }
        finally
        {
          CloseConn(opened, true);
        }

      }// FreeUpThreadLock

    } // Save

    /// <summary>
    /// Delete rows in the LabelDefaults.OwnerInterestType that match
    /// the items in the DelereteList and by their PK fields.
    /// </summary>
    private void DeleteByPk()
    {
      // build a pk list from the delete
      // list
      StringBuilder sb = new StringBuilder();

      // these were tagged at the BO level for deletion
      for (int i = 0; i < workList.DeletedList.Count; i++)
      {

        if (sb.Length > 0)
        {
          sb.Append(", ");
        }
        // Ids are joined with ", ", so ids 3 and 7 give "3, 7" for DelimitedSplit to split on the
        // comma.
        sb.Append(workList.DeletedList[i].InterestTypeId.ToString());
      }

      // it is possible to have a tagged-to-delete piece in the List
      // that have not yet been copied/saved to the DeleteList. Throw
      // them into the string and delete from the List.
      for (int i = workList.Count - 1; i >= 0; i--)
      {
        if (workList[i].Status == RecordStatus.Delete)
        {
          if (sb.Length > 0)
          {
            sb.Append(", ");
          }
          sb.Append(workList[i].InterestTypeId.ToString());
          workList.RemoveAt(i);
        }
      }

      // With no ids collected no statement is sent, so an empty id string never reaches the
      // delete.
      if (sb.Length > 0)
      {
        // set and execute the delete sql statements
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter("idStr", sb.ToString());
        PhdAdoClass.CmdText =
            @"delete from PhdDefaults.Labels.OwnerInterestType
          from PhdDefaults.Labels.OwnerInterestType t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.InterestTypeId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Set up the parameters used to save the struc to the database.
    /// </summary>
    private void SetupUpdate(LabelOwnerInterestTypeStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inInterestTypeId", struc.InterestTypeId);
      phdAdo.AddInputParameter("inLabel", struc.Label);
      phdAdo.AddInputParameter("inDescription", struc.Description);
      // The output parameter is added last, which the Count - 1 index in UpsertTable relies on.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Update/Insert the data in the database and
    /// get the currently assigned PK.
    /// </summary>
    private int UpsertTable(ref LabelOwnerInterestTypeStruc struc, IPhdAdo phdAdo)
    {
      string sql =
          @"merge PhdDefaults.Labels.OwnerInterestType as target
          using (select @inInterestTypeId, @inLabel, @inDescription)  
          as source (InterestTypeId, Label, Description)
          on target.InterestTypeId = source.InterestTypeId
          when matched then 
            update set
              target.Label = source.Label,
              target.Description = source.Description
          when not matched then 
            insert (Label, Description)
            values (source.Label, source.Description);
          set @outAutoId = scope_identity();
          if (@outAutoId is null) or (@outAutoId < 0) begin 
            set @outAutoId = -1;
          end ";

      SetupUpdate(struc, phdAdo);

      // Count - 1 selects the last parameter added, outAutoId, as the value to return.
      int results =
        phdAdo.ExecuteNonQueryOut(sql, CommandType.Text,
          phdAdo.Command.Parameters.Count - 1);

      // Marking the struc InList keeps it from being saved again on the next setAll.
      struc.Status = RecordStatus.Clean;

      return results;
    }
    #endregion
    #region == Read rows methods  ===============================================

    // prepare the read sql statement.
    private void PrepRead(string inLabel = "")
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // An empty label selects the whole table, so getByLabel("") reads every row on a miss.
      if (inLabel != String.Empty)
      {
        PhdAdoClass.CmdText =
            @"select oit.InterestTypeId, oit.Label, oit.Description
           from PhdDefaults.Labels.OwnerInterestType oit
           where oit.Label = @inLabel;";

        PhdAdoClass.AddInputParameter("inLabel", inLabel);
      }
      else
      {
        PhdAdoClass.CmdText =
            @"select oit.InterestTypeId, oit.Label, oit.Description
           from PhdDefaults.Labels.OwnerInterestType oit
           order by oit.Label";
      }
    }

    /// <summary>
    /// This method reads the rows from the LabelDefaults.OwnerInterestType table 
    /// and adds the rows of the read to the worklist. Care should be taken if
    /// a previous list/structWrapper is not to be lost. Preserve/copy the LabelOwnerInterestTypeListClass
    /// and then build the sql, and read the rows.
    /// </summary>
    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
      }
    }

    #endregion
    #region == impelemnted abstract methods =================================

    /// <summary>
    /// Fill the workStruct field variables. 
    /// </summary>
    protected override void fillWorkStruct()
    {
      // A new struc for every row keeps list entries from sharing one object.
      workStruct = new LabelOwnerInterestTypeStruc();
      workStruct.InterestTypeId = PhdAdoClass.GetInt32(0); // InterestTypeId
      workStruct.Label = PhdAdoClass.GetString(1).Trim(); // Label
      workStruct.Description = PhdAdoClass.GetString(2).Trim(); // Description
    }

    #endregion
    #region == private method ===============================================
    // formating a new table and columns
    //
    private void setupSqlStatements()
    {
      TableId =
          TableIdCl.TableId("OwnerInterestType");
      TableName = "OwnerInterestType";

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Event handling routine is called when the list in the structWrapper object
    /// is changed.  That is the .Clear method is called or 
    /// the list is recreated because a new list is read.
    /// </summary>
    protected override void ListAddEventHandler(object sender, LabelOwnerInterestTypeStruc data)
    {
      PhdDbEventArgs<LabelOwnerInterestTypeStruc> evDbArgs = new
          PhdDbEventArgs<LabelOwnerInterestTypeStruc>(data, "LabelOwnerInterestTypeList");

      evMgr.Fire(LabelOwnerInterestTypeEvEnum.LabelOwnerInterestTypeListAdded, this,
         evDbArgs);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Event handling routine is called when the list in the structWrapper object
    /// is changed.  That is the .Clear method is called or 
    /// the list is recreated because a new list is read.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, LabelOwnerInterestTypeStruc data)
    {
      PhdDbEventArgs<LabelOwnerInterestTypeStruc> evDbArgs = new
          PhdDbEventArgs<LabelOwnerInterestTypeStruc>(data, "LabelOwnerInterestTypeList");

      evMgr.Fire(LabelOwnerInterestTypeEvEnum.LabelOwnerInterestTypeListChanged, this,
         evDbArgs);

      // If the struc status is .Deleted, this indicates that the struc was marked 
      // for delete rather than actually deleted. In this case the struct should be 
      // added to the workStruct.DeletedList. Only those structs with a 
      // status of .Deleted is added to the DeletedList list to insure that
      // we only delete rows with a PK. This prevents the inadvertant delete of 
      // unmatched rows that have default values PK fields.
      if (data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    /// <summary>
    /// Event handling routine is called when the list in the structWrapper object
    /// is changed.  That is the .Clear method is called or 
    /// the list is recreated because a new list is read.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, LabelOwnerInterestTypeStruc data)
    {
      PhdDbEventArgs<LabelOwnerInterestTypeStruc> evDbArgs = new PhdDbEventArgs<LabelOwnerInterestTypeStruc>(data,
      "LabelOwnerInterestTypeList");

      evMgr.Fire(LabelOwnerInterestTypeEvEnum.LabelOwnerInterestTypeListDeleted, this, evDbArgs);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Build/format a table object.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("LabelOwnerInterestType");

      // columns are added in the same order as the SQL schema.
      buildTableSchema("InterestTypeId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");

      buildTableSchema("RowAction", "int");
    }

    #endregion

  } // LabelOwnerInterestTypeClass
}
