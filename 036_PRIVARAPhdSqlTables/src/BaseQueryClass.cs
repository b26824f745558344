/*
 * Loads the column definitions of base queries; each row describes one column with its table,
 * display, edit and default settings. getAll, getByPk and getByLabel each prepare a command, then
 * read under lockObj. ReadRows records reader ordinals into GridOptionTypesConst, and
 * fillWorkStruct maps each row into workList. getByPk can also read a second result set of option
 * rows, which are forced to hidden edit. The list event handlers fire BaseQueryEvEnum events and
 * mark workList dirty.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
  public class BaseQueryClass : phdSqlBaseTable<BaseQueryStruc>
  {
    private object lockObj;
    public SequenceGenerator seqGenerator;
    /// <summary>
    /// Text query used only by getByLabel. The order bt_Alias, EditControlType, bc_IdCodeId,
    /// ControlSource, DefaultValue matters, because fillWorkStruct reads three of these columns by
    /// offset from other ordinals.
    /// </summary>
    private string selectStatement = "select bq.BaseQueryId, bc.BaseColumnId, bc.BaseTableId, \r\n               bc.Sequence [bc_Sequence], bc.Label [bc_Label], bc.DisplayLabel [bc_DisplayLabel], \r\n               bc.DataType [bc_DataType], bc.editStatus [bc_EditStatus], \r\n               bt.Label [bt_Label], bt.Alias [bt_Alias], bc.EditControlType, \r\n               bc.IdCodeId [bc_IdCodeId], bc.ControlSource, bc.DefaultValue\r\n        from phdDefaults.PhdQuery.BaseQuery bq\r\n        inner join phdDefaults.PhdQuery.BaseColumns bc on \r\n          bc.BaseQueryId = bq.BaseQueryId\r\n        inner join phdDefaults.PhdQuery.BaseTables bt on \r\n          bt.BaseTableId = bc.BaseTableId ";

    public BaseQueryClass()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    public BaseQueryClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    public override phdBaseListCl<BaseQueryStruc> getAll()
    {
      PrepRead();
      doTheRead();
      return (workList);
    }

    /// <summary>
    /// optionId goes to the procedure as inOptType. When it is above zero, ReadRows also reads a
    /// second result set. Returns the shared workList.
    /// </summary>
    public virtual phdBaseListCl<BaseQueryStruc> getByPk(ref BaseQueryStruc struc, int optionId = 0)
    {
      PrepRead(struc.BaseQueryId, optionId);
      doTheRead(optionId);
      return (workList);
    }

    /// <summary>
    /// Builds a key struc for getByPk. Clear runs before BaseQueryId is set, so the id is not
    /// reset.
    /// </summary>
    public BaseQueryStruc primePkFields(int inBaseQueryId)
    {
      BaseQueryStruc struc = new BaseQueryStruc();
      struc.Clear();
      struc.BaseQueryId = inBaseQueryId;

      return (struc);
    }

    public virtual phdBaseListCl<BaseQueryStruc> getByLabel(ref BaseQueryStruc struc)
    {
      return (getByLabel(struc.Label));
    }

    /// <summary>
    /// Reads through ReadRows with optionId 0, so only the first result set is used, and returns
    /// WorkList.
    /// </summary>
    public virtual phdBaseListCl<BaseQueryStruc> getByLabel(string inLabel)
    {
      bool CloseStatus = false;

      PrepRead(inLabel);
      WorkList.Clear();
      lock (lockObj)
      {
        try
        {
          CloseStatus = OpenConn(false);
          ReadRows();
        }
        catch (Exception ex)
        {
          Exception excep = new Exception("Unable to read the PhdQuery BaseQuery table.", ex);
          throw excep;
        }
        finally
        {
          CloseConn(CloseStatus, false);
        }
      }

      return (WorkList);
    }

    private void PrepRead()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "PhdDefaults.phdQuery.ReadbaseColumns";
    }

    private void PrepRead(string inLabel)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = selectStatement + " where (bq.Label = @inLabel);";
    }
    private void PrepRead(int inId, int optionId = 0)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);
      PhdAdoClass.AddInputParameter<int>("inOptType", optionId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.LoadBaseQueryColsByPk";
    }

    /// <summary>
    /// Ordinals are primed once from the first result set and reused for the second, so option rows
    /// must carry the same columns in the same positions. Rows of the first set are always filled
    /// with optionId 0, even when optionId is above zero.
    /// </summary>
    private void ReadRows(int optionId = 0)
    {
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();
      while (PhdAdoClass.Read())
      {
        fillWorkStruct(0);
        workList.Add(workStruct);
      }
      if (optionId > 0)
      {
        if (PhdAdoClass.NextResultSet())
        {
          while (PhdAdoClass.Read())
          {
            fillWorkStruct(optionId);
            workList.Add(workStruct);
          }
        }
      }

    }

    /// <summary>
    /// An optionId above zero marks a row from the second result set. Its edit status is forced to
    /// HiddenEdit instead of being read, and its EditControlType and ControlSource are read as
    /// Int32 and cast to byte, where the first set reads them as bytes.
    /// </summary>
    protected void fillWorkStruct(int optionId)
    {
      workStruct = new BaseQueryStruc();
      workStruct.BaseQueryId = PhdAdoClass.GetInt32(GridOptionTypesConst.BaseQueryIdPos);
      workStruct.BaseColumnId = PhdAdoClass.GetInt32(GridOptionTypesConst.BaseColumnIdPos);
      workStruct.BaseTableId = PhdAdoClass.GetInt32(GridOptionTypesConst.BaseTableIdPos);
      workStruct.Sequence = PhdAdoClass.GetInt32(GridOptionTypesConst.bc_SequencePos);
      workStruct.bc_Label = PhdAdoClass.GetString(GridOptionTypesConst.bc_LabelPos).Trim();
      workStruct.bc_DisplayLabel = PhdAdoClass.GetString(GridOptionTypesConst.bc_DisplayLabelPos).Trim();
      workStruct.bc_DataType = PhdAdoClass.GetString(GridOptionTypesConst.bc_DataTypePos).Trim();
      if (optionId > 0)
      {
        workStruct.bc_editStatus = (int)GridEditStatusEnum.HiddenEdit;
      }
      else
      {
        workStruct.bc_editStatus = PhdAdoClass.GetInt32(GridOptionTypesConst.bc_editStatusPos);
      }
      workStruct.bt_Label = PhdAdoClass.GetString(GridOptionTypesConst.bt_LabelPos).Trim();
      workStruct.bt_Alias = PhdAdoClass.GetString(GridOptionTypesConst.bt_AliasPos).Trim();
      // EditControlType and IdCodeId come from bt_AliasPos + 1 and + 2, and DefaultValue from
      // ControlSourcePos + 1, so those columns must follow directly. In selectStatement bt_Alias
      // is column 9, giving 10 and 11, and ControlSource is 12, giving DefaultValue at 13.
      if (optionId > 0)
      {
        workStruct.bc_EditControlType = (byte)PhdAdoClass.GetInt32(GridOptionTypesConst.bt_AliasPos+1);
      }
      else
      {
        workStruct.bc_EditControlType = PhdAdoClass.GetByte(GridOptionTypesConst.bt_AliasPos+1);
      }
      workStruct.bc_IdCodeId = PhdAdoClass.GetInt32(GridOptionTypesConst.bt_AliasPos+2);
      if (optionId > 0)
      {
        workStruct.bc_ControlSource = (byte)PhdAdoClass.GetInt32(GridOptionTypesConst.bc_ControlSourcePos);
      }
      else
      {
        workStruct.bc_ControlSource = PhdAdoClass.GetByte(GridOptionTypesConst.bc_ControlSourcePos);
      }

      workStruct.bc_DefaultValue = PhdAdoClass.GetString(GridOptionTypesConst.bc_ControlSourcePos+1).Trim();
    }

    /// <summary>
    /// Looks columns up by name on the current reader and stores their positions on
    /// GridOptionTypesConst, which is shared type state rather than per instance. Must run after
    /// ExecuteReader and before any fillWorkStruct call.
    /// </summary>
    private void PrimeOrdinals()
    {
      GridOptionTypesConst.BaseQueryIdPos = PhdAdoClass.GetOrdinal("BaseQueryId");
      GridOptionTypesConst.BaseColumnIdPos = PhdAdoClass.GetOrdinal("BaseColumnId");
      GridOptionTypesConst.BaseTableIdPos = PhdAdoClass.GetOrdinal("BaseTableId");

      GridOptionTypesConst.bc_SequencePos = PhdAdoClass.GetOrdinal("bc_Sequence");
      GridOptionTypesConst.bc_LabelPos = PhdAdoClass.GetOrdinal("bc_Label");
      GridOptionTypesConst.bc_DisplayLabelPos = PhdAdoClass.GetOrdinal("bc_DisplayLabel");
      GridOptionTypesConst.bc_DataTypePos = PhdAdoClass.GetOrdinal("bc_DataType");
      GridOptionTypesConst.bc_editStatusPos = PhdAdoClass.GetOrdinal("bc_editStatus");

      GridOptionTypesConst.bt_LabelPos = PhdAdoClass.GetOrdinal("bt_Label");
      GridOptionTypesConst.bt_AliasPos = PhdAdoClass.GetOrdinal("bt_Alias");

      GridOptionTypesConst.bc_ControlSourcePos = PhdAdoClass.GetOrdinal("ControlSource");
    }

    /// <summary>
    /// Holds lockObj across the clear and the whole read, so concurrent reads on one instance do
    /// not interleave their rows. Errors are rethrown wrapped, and the connection is closed in
    /// finally.
    /// </summary>
    private void doTheRead(int optionId = 0)
    {
      bool CloseStatus = false;

      lock (lockObj)
      {
        WorkList.Clear();

        try
        {
          CloseStatus = OpenConn(false);
          ReadRows(optionId);
        }
        catch (Exception ex)
        {
          Exception excep = new Exception("Unable to read the BaseQuery table.", ex);
          throw excep;
        }
        finally
        {
          CloseConn(CloseStatus, false);
        }
      }
    }

    /// <summary>
    /// Sets TableName before BuildUpsertStatment, then defines the DataTable columns and creates a
    /// fresh seqGenerator. A failure in the upsert build is rethrown carrying only its message.
    /// </summary>
    private void setupSqlStatements()
    {
      TableName = "BaseQuery";
      try
      {
        PhdSqlCode.BuildUpsertStatment(TableName, "PhdQuery", "bq");
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message);
      }
      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Each list handler fires the matching BaseQueryEvEnum event with the row tagged
    /// BaseQueryList, then sets ListDirty. Only the change handler also saves Delete rows to the
    /// deleted list.
    /// </summary>
    protected override void ListAddEventHandler(object sender, BaseQueryStruc data)
    {
      PhdDbEventArgs<BaseQueryStruc> evArg = new PhdDbEventArgs<BaseQueryStruc>(data, "BaseQueryList");
      evMgr.Fire<BaseQueryEvEnum, PhdDbEventArgs<BaseQueryStruc>>(BaseQueryEvEnum.BaseQueryListAdded, this, evArg);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, BaseQueryStruc data)
    {
      PhdDbEventArgs<BaseQueryStruc> evArg = new PhdDbEventArgs<BaseQueryStruc>(data, "BaseQueryList");
      evMgr.Fire<BaseQueryEvEnum, PhdDbEventArgs<BaseQueryStruc>>(BaseQueryEvEnum.BaseQueryListChanged, this, evArg);
      if (data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, BaseQueryStruc data)
    {
      PhdDbEventArgs<BaseQueryStruc> evArg = new PhdDbEventArgs<BaseQueryStruc>(data, "BaseQueryList");
      evMgr.Fire<BaseQueryEvEnum, PhdDbEventArgs<BaseQueryStruc>>(BaseQueryEvEnum.BaseQueryListDeleted, this, evArg);
      workList.ListDirty = true;
    }

    /// <summary>
    /// Columns are added in this order after createDataTable; BaseQueryId is the only one passed
    /// the extra true flag.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("BaseQuery");
      buildTableSchema("BaseQueryId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");
      buildTableSchema("RowAction", "int");
    }
  }
}
