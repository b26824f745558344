/*
 * Reads rows of the Corp.Fields table into the shared WorkList and writes that list's pending
 * deletes, changes and inserts back to the database. Each read builds its SQL into PhdAdoClass
 * with a PrepRead overload, then ReadRows fills WorkList through fillWorkStruct; each write runs
 * DeleteByPk, deleteByPk or UpsertTable on an open connection. WorkList and PhdAdoClass hold state
 * across calls, so public methods take lockObj before touching them. List events fire
 * notifications and mark the list dirty.
 */
#region using

using System;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

#endregion

namespace PRIVARA.PhdSql.Tables.Corp
{
  public partial class FieldsClass : phdSqlBaseTable<FieldsStruc>
  {
    #region data members

    /// <summary>
    /// to imitate the auto value increment when a record is inserted.
    /// </summary>
    public SequenceGenerator seqGenerator;
    /// <summary>
    /// Per-instance lock guarding WorkList and the command object; separate instances made by
    /// FieldsClassNewInstance do not share it.
    /// </summary>
    private object lockObj;

    #endregion

    #region singleton instances

    /// <summary>
    /// Built once when the type is initialised, using the parameterless constructor and so the base
    /// class's default data access label.
    /// </summary>
    private static readonly FieldsClass instance = new FieldsClass();

    /// <summary>
    /// default FieldsClass singleton
    /// </summary>
    public static FieldsClass FieldsClassInstance
    {
      get
      {
        return instance;
      }
    }

    /// <summary>
    /// Returns a fresh, unshared instance bound to the given DAL label, with its own WorkList and
    /// lock.
    /// </summary>
    public static FieldsClass FieldsClassNewInstance(string dalLabel)
    {
      return new FieldsClass(dalLabel);
    }

    #endregion

    #region constructors

    #region normal
    internal FieldsClass()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    internal FieldsClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion

    #endregion

    /// <summary>
    /// Returns the shared WorkList itself, not a copy, so a later read on this instance clears and
    /// refills the list the caller holds.
    /// </summary>
    public override phdBaseListCl<FieldsStruc> getAll()
    {
      lock(lockObj)
      {
        PrepRead();
        doTheRead();
      }
      return WorkList;
    }

    /// <summary>
    /// Only FieldId of the passed struc is used; primePkFields builds a struc with just that set.
    /// </summary>
    public override phdBaseListCl<FieldsStruc> getByPk(FieldsStruc struc)
    {
      lock(lockObj)
      {
        PrepRead(struc.FieldId);
        doTheRead();
      }
      return WorkList;
    }

    /// <summary>
    /// prime the "by PK" fields prior to a getByPk call
    /// </summary>
    /// <param name="inFieldId"></param>
    public FieldsStruc primePkFields(int inFieldId)
    {
      var retStruc = new FieldsStruc();
      retStruc.Clear();
      retStruc.FieldId = inFieldId;
      return retStruc;
    }

    public override phdBaseListCl<FieldsStruc> getByLabel(FieldsStruc struc)
    {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Oveerloaded version that accepts values instead of a structure
    /// </summary>
    /// <param name="inLabel"></param>
    /// <param name="clearList"></param>
    /// <returns></returns>
    public virtual phdBaseListCl<FieldsStruc> getByLabel(string inLabel, bool clearList = true)
    {
      bool isOpened = false;
      int locPos;
      FieldsStruc locStruc = new FieldsStruc();
      locStruc.Label = inLabel;
      // With clearList false the cached WorkList is searched first, and a hit returns a new
      // one-item list without touching the database. BinarySearch only gives a reliable answer if
      // WorkList is sorted by the same ordering FieldsStruc's comparison uses, and the probe struc
      // has only Label set.
      if(!clearList)
      {
        locPos = WorkList.BinarySearch(locStruc);
        if(locPos >= 0)
        {
          phdBaseListCl<FieldsStruc> aList = new phdBaseListCl<FieldsStruc>();
          locStruc = WorkList[locPos];
          aList.Add(locStruc);
          return aList;
        }
      }
      // On a cache miss, or when clearList is true, the list is emptied and replaced by the rows
      // whose label matches exactly.
      lock(lockObj)
      {
        PrepRead(inLabel);
        WorkList.Clear();
        try
        {
          isOpened = base.OpenConn(false);
          ReadRows();
        }
        catch(Exception ex)
        {
          throw(new Exception("Unable to read the Corp.Fields table.", ex));
        }
        finally
        {
          CloseConn(isOpened, false);
        }
      }

      return WorkList;
    }

    public override void setAll()
    {
      FieldsStruc locStruc = new FieldsStruc();
      bool isOpened = false;
      // Deletes run first, then updates, then inserts, all on one connection opened for writing;
      // any failure flags the transaction as failed before the error is rethrown with only its
      // message.
      lock(lockObj)
      {
        try
        {
          isOpened = base.OpenConn(true);
          //  delete everything in the delete list
          DeleteByPk();
          //  now do the edits
          for(int ptr = 0; ptr < WorkList.Count; ptr++)
          {
            locStruc = WorkList[ptr];
            if(locStruc.Status == RecordStatus.Change)
            {
              // UpsertTable sets the status to Clean; writing the struc back keeps the list entry
              // in step with that change. The returned id is ignored here because the record
              // already has its key.
              UpsertTable(ref locStruc, PhdAdoClass);
              WorkList[ptr] = locStruc;
            }
          }
          //  now do the new's
          for(int ptr = 0; ptr < WorkList.Count; ptr++)
          {
            locStruc = WorkList[ptr];
            if(locStruc.Status == RecordStatus.Insert)
            {
              // The merge reports the new identity for an inserted row, so the record takes its
              // database key here.
              locStruc.FieldId = UpsertTable(ref locStruc, PhdAdoClass);
              WorkList[ptr] = locStruc;
            }
          }

        }
        catch(Exception anEx)
        {
          PhdAdoClass.TransactionError = true;
          throw(new Exception(anEx.Message));
        }
        finally
        {
          CloseConn(isOpened, true);
        }
      }

    }

    /// <summary>
    /// Updates one specific structure. Used when records are inserted into the table when some
    /// records are forceably inserted from an enclosing record
    /// </summary>
    /// <param name="struc">The structure to update.</param>
    /// <returns>FieldsStruc.</returns>
    public override FieldsStruc setById(FieldsStruc struc)
    {
      bool isOpened = false;
      lock(lockObj)
      {
        try
        {
          // Handles a single record in its own open and close cycle; a Clean status falls through
          // the switch and nothing is written.
          isOpened = base.OpenConn(true);
          switch(struc.Status)
          {
            case RecordStatus.Insert:
              struc.FieldId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }

        }
        catch(Exception anEx)
        {
          PhdAdoClass.TransactionError = true;
          throw(new Exception(anEx.Message));
        }
        finally
        {
          CloseConn(isOpened, true);
        }
      }
      return struc;
    }

    private void DeleteByPk()
    {
      var idStr = new StringBuilder();
      // Collects ids from DeletedList and from list entries marked Delete into one comma-separated
      // string, e.g. DeletedList ids 4 and 7 plus a marked entry 9 give "4, 7, 9".
      for(int ptr = 0; ptr < WorkList.DeletedList.Count; ptr++)
      {
        if(idStr.Length > 0)
        {
          idStr.Append(", ");
        }
        idStr.Append(WorkList.DeletedList[ptr].FieldId.ToString());
      }
      // Walks backward so RemoveAt does not shift entries that have not yet been visited.
      for(int ptr = WorkList.Count - 1;ptr >= 0;ptr--)
      {
        if(WorkList[ptr].Status == RecordStatus.Delete)
        {
          if(idStr.Length > 0)
          {
            idStr.Append(", ");
          }
          idStr.Append(WorkList[ptr].FieldId.ToString());
          WorkList.RemoveAt(ptr); 
        }
      }
      // When there is nothing to delete no command is sent at all.
      if(idStr.Length>0)
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", idStr.ToString());
        // The id string is split server-side and joined to the table, so all listed rows go in one
        // statement.
        PhdAdoClass.CmdText = 
@"delete from Corp.Fields
          from Corp.Fields t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.FieldId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Single-row delete used by setById; failures are wrapped with a fixed message and the
    /// original as inner exception.
    /// </summary>
    private void deleteByPk(FieldsStruc struc)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inFieldId", struc.FieldId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from Corp.Fields where (FieldId = @inFieldId);";
      try
      {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch(Exception anEx)
      {
        throw(new Exception("Delete call failed.", anEx));
      }
    }

    private void SetupUpdate(FieldsStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inFieldId", struc.FieldId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      if(struc.Description == null)
      {
        phdAdo.AddInputParameter<string>("inDescription", string.Empty);
      }
      else
      {
        phdAdo.AddInputParameter<string>("inDescription", struc.Description);
      }
      // DefaultField is always sent as false, whether the row is inserted or updated.
      phdAdo.AddInputParameter<bool>("inDefaultField", false);

      // Added last, so UpsertTable can find it at index Count - 1.
      phdAdo.AddOutputParameter<int>("outAutoId");
 
      // Merge on FieldId: an existing id updates the row, an unknown id such as -1 from Clear
      // inserts one. scope_identity is null when no insert happened in this batch, so an update
      // yields -1 and an insert yields the new key.
      PhdSqlCode.UpsertStatement = 
@"merge corp.Fields as target using 
        (select @inFieldId, @inLabel, @inDescription, @inDefaultField) as 
        source(FieldId, Label, Description, DefaultField) on 
          target.FieldId = source.FieldId 
        when matched then 
          update set 
            target.Label = source.Label, 
        	target.Description = source.Description, 
        	target.DefaultField = source.DefaultField 
        when not matched then 
          insert(Label, Description, DefaultField) 
          values(source.Label, source.Description, source.DefaultField); 
        set @outAutoId = scope_identity();
        if (@outAutoId is null) or (@outAutoId <= 0) begin 
          set @outAutoId = -1;
        end; ";
    }

    private int UpsertTable(ref FieldsStruc struc, IPhdAdo phdAdo)
    {
      SetupUpdate(struc, phdAdo);
      // Reads back the output parameter at the last index, which SetupUpdate placed there; the
      // index is taken from PhdAdoClass's command, matching the phdAdo every caller passes.
      int locAutoId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement
        , CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return locAutoId;
    }

    /// <summary>
    /// Unfiltered read, ordered by label.
    /// </summary>
    private void PrepRead()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select fld.FieldId, fld.Label, fld.Description, fld.DefaultField " 
        + "from corp.[Fields] fld order by fld.Label;";
    }

    private void PrepRead(string inLabel)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdAdoClass.CmdText = 
        "select fld.FieldId, fld.Label, fld.Description, fld.DefaultField " 
        + "from corp.[Fields] fld where (fld.label = @inLabel);";
    }

    private void PrepRead(int inId)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdAdoClass.CmdText = 
        "select fld.FieldId, fld.Label, fld.Description, fld.DefaultField " 
        + "from corp.[Fields] fld where (fld.FieldId = @inId);";
    }

    /// <summary>
    /// Ordinals are looked up once per result set, then every row is built into a new struc and
    /// appended with AddFromRead.
    /// </summary>
    private void ReadRows()
    {
      bool moreRecords = false;
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();
      moreRecords = PhdAdoClass.Read();
      while(moreRecords)
      {
        fillWorkStruct();
        WorkList.AddFromRead(workStruct);
        moreRecords = PhdAdoClass.Read();
      }
    }

    /// <summary>
    /// Label and Description are trimmed; a fresh struc is made per row so list entries do not
    /// share one instance.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new FieldsStruc();
      workStruct.FieldId = PhdAdoClass.GetInt32(FieldsConst.FieldIdPos);
      workStruct.Label = PhdAdoClass.GetString(FieldsConst.LabelPos).Trim();
      workStruct.Description = PhdAdoClass.GetString(FieldsConst.DescriptionPos).Trim();
    }

    /// <summary>
    /// Resolves column positions by name so fillWorkStruct can read by ordinal regardless of select
    /// order.
    /// </summary>
    private void PrimeOrdinals()
    {
      FieldsConst.FieldIdPos = PhdAdoClass.GetOrdinal("FieldId");
      FieldsConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      FieldsConst.DescriptionPos = PhdAdoClass.GetOrdinal("Description");
    }

    /// <summary>
    /// Expects PrepRead to have set the command already. Taking lockObj again is allowed because C#
    /// locks are re-entrant for the thread that already holds them.
    /// </summary>
    private void doTheRead()
    {
      bool isOpened = false;
      lock(lockObj)
      {
        WorkList.Clear();
        try
        {
          isOpened = base.OpenConn(false);
          ReadRows();
        }
        catch(Exception ex)
        {
          throw(new Exception("Unable to read the Fields table.", ex));
        }
        finally
        {
          CloseConn(isOpened, false);
        }
      }

    }

    /// <summary>
    /// Called by both constructors before anything else, so the schema and sequence generator exist
    /// before any read or write.
    /// </summary>
    private void setupSqlStatements()
    {
      TableName = "Fields";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    #region event handlers

    /// <summary>
    /// Add, change and delete notifications all mark WorkList dirty after firing their event.
    /// </summary>
    protected override void ListAddEventHandler(object sender, FieldsStruc data)
    {
      PhdDbEventArgs<FieldsStruc> e =
        new PhdDbEventArgs<FieldsStruc>(data, "FieldsList");
      evMgr.Fire<FieldsEvEnum, PhdDbEventArgs<FieldsStruc>>(
        FieldsEvEnum.FieldsListAdded, this, e);
      WorkList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, FieldsStruc data)
    {
      PhdDbEventArgs<FieldsStruc> e =
        new PhdDbEventArgs<FieldsStruc>(data, "FieldsList");
      evMgr.Fire<FieldsEvEnum, PhdDbEventArgs<FieldsStruc>>(
        FieldsEvEnum.FieldsListChanged, this, e);
      // A record switched to Delete status is handed to saveToDeleted in addition to the change
      // event.
      if(data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }
      WorkList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, FieldsStruc data)
    {
      PhdDbEventArgs<FieldsStruc> e =
        new PhdDbEventArgs<FieldsStruc>(data, "FieldsList");
      evMgr.Fire<FieldsEvEnum, PhdDbEventArgs<FieldsStruc>>(
        FieldsEvEnum.FieldsListDeleted, this, e);
      WorkList.ListDirty = true;
    }
    #endregion
  }
}
