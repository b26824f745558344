/*
 * Reads and writes report categories, keeping them in workList with an InUse flag that is set when
 * InvestmentCat rows point at the category. A shared instance is built at type initialisation, and
 * more can be made with ReportCategoryClassNewInstance. getAll reloads everything, and getByLabel
 * serves from the sorted list, fetching a single label when it is missing. setAll and setById push
 * pending deletes, changes and inserts through SetRow, DeleteByPk and a merge in UpsertTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using System.Data;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  public class ReportCategoryClass : phdSqlBaseTable<ReportCategoryStruc>
  {
    private object lockObj;
    public SequenceGenerator seqGenerator;
    public const string defNewLabel = "New Report Category";

    /// <summary>
    /// Built with the internal parameterless constructor during type initialisation and returned by
    /// ReportCategoryClassInstance.
    /// </summary>
    private static readonly ReportCategoryClass instance = new ReportCategoryClass();

    public static ReportCategoryClass ReportCategoryClassInstance
    {
      get { return (instance); }
    }

    public static ReportCategoryClass ReportCategoryClassNewInstance(string dalLabel)
    {
      return (new ReportCategoryClass(dalLabel));
    }

    /// <summary>
    /// Does no setup: setupSqlStatements is not run and lockObj stays null, so baseSelect, the
    /// schema and seqGenerator are not set here.
    /// </summary>
    public ReportCategoryClass(int iVal) { }

    internal ReportCategoryClass() 
    {
      setupSqlStatements();
      lockObj = new object();
    }

    internal ReportCategoryClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    public override phdBaseListCl<ReportCategoryStruc> getAll()
    {
      PrepRead();
      doTheRead();
      return (workList);
    }

    public ReportCategoryStruc getByLabel(ReportCategoryStruc struc)
    {
      return (getByLabel(struc.Label));
    }

    /// <summary>
    /// Looks in workList first with BinarySearch, which needs the list sorted in
    /// ReportCategoryStruc's comparison order; getAll loads it ordered by Label. On a miss it
    /// queries that one label, appends the result without clearing, sorts and searches again. If
    /// the label is still absent, it returns the new struc after Clear.
    /// </summary>
    public virtual ReportCategoryStruc getByLabel(string inLabel)
    {
      ReportCategoryStruc struc = new ReportCategoryStruc();
      bool CloseStatus = false;

      struc.Label = inLabel;

      int index = workList.BinarySearch(struc);

      if (index >= 0)
      {
        struc = workList[index];
      }
      else
      {
        PrepRead(inLabel);

        try
        {
          CloseStatus = OpenConn(false);
          ReadRows(false);
        }
        catch (Exception ex)
        {
          Exception excep = new Exception("Unable to read the ReportCategory table.", ex);
          throw excep;
        }
        finally
        {
          CloseConn(CloseStatus, false);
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
          struc.Clear();
        }
      }

      return (struc);
    }

    /// <summary>
    /// Within one OpenConn(true) and CloseConn(true) scope, deletes run first through DeleteByPk,
    /// which also removes Delete rows from workList. Change rows are written next, then Insert
    /// rows. On failure TransactionError is set before the exception is rethrown with only its
    /// message.
    /// </summary>
    public override void setAll()
    {
      ReportCategoryStruc struc = new ReportCategoryStruc();
      bool CloseStatus = false;

      lock (lockObj)
      {
        try
        {
          CloseStatus = OpenConn(true);

          DeleteByPk();

          for (int i = 0; i < workList.Count; i++)
          {
            if (workList[i].Status == RecordStatus.Change)
            {
              struc = workList[i];
              SetRow(ref struc);
            }
          }

          for (int i = 0; i < workList.Count; i++)
          {
            if (workList[i].Status == RecordStatus.Insert)
            {
              struc = workList[i];
              SetRow(ref struc);
            }
          }
        }
        catch (Exception ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally
        {
          CloseConn(CloseStatus, true);
        }
      }
    }

    /// <summary>
    /// Runs the procedure with no parameters and returns ExecuteNonQuery's result. It takes no lock
    /// and lets exceptions pass, but closes the connection in finally.
    /// </summary>
    public int Add_CorpReportCategory()
    {
      bool CloseStatus = false;
      try
      {
        CloseStatus = OpenConn(false);
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdText = "PhdMerge.Corp_UpsertReportCategory";
        PhdAdoClass.CmdType = CommandType.StoredProcedure;
        return(PhdAdoClass.ExecuteNonQuery());
      }
      finally
      {
        CloseConn(CloseStatus, false);
      }
    }

    /// <summary>
    /// Writes a single row through SetRow in its own OpenConn(true) scope, with the same error
    /// handling as setAll.
    /// </summary>
    public override ReportCategoryStruc setById(ReportCategoryStruc struc)
    {
      bool CloseStatus = false;

      lock (lockObj)
      {
        try
        {
          CloseStatus = OpenConn(true);

          SetRow(ref struc);
        }
        catch (Exception ex)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally
        {
          CloseConn(CloseStatus, true);
        }
      }
      return (struc);
    }

    /// <summary>
    /// Insert stores UpsertTable's result as the new id, and Change ignores it. Delete runs the
    /// list-wide DeleteByPk, not just this row. Any other status writes nothing.
    /// </summary>
    private void SetRow(ref ReportCategoryStruc struc)
    {
      switch (struc.Status)
      {
        case RecordStatus.Insert:
          struc.ReportCategoryId = UpsertTable(ref struc, PhdAdoClass);
          break;

        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;

        case RecordStatus.Delete:
          DeleteByPk();
          break;
      }
    }

    /// <summary>
    /// Gathers ids from DeletedList and from Delete rows in workList into one comma-separated
    /// string. For example, DeletedList 4 and 7 plus a Delete row 9 give "4, 7, 9". One statement
    /// then deletes them all, splitting the string with dbo.DelimitedSplit. With no ids, no command
    /// runs.
    /// </summary>
    private void DeleteByPk()
    {
      StringBuilder sBuilder = new StringBuilder();

      for (int i = 0; i < workList.DeletedList.Count; i++)
      {
        if (sBuilder.Length > 0)
        {
          sBuilder.Append(", ");
        }
        sBuilder.Append(workList.DeletedList[i].ReportCategoryId.ToString());
      }

      // Walks backwards so that RemoveAt does not shift rows not yet visited.
      for (int i = workList.Count - 1; i >= 0; i--)
      {
        if (workList[i].Status == RecordStatus.Delete)
        {
          if (sBuilder.Length > 0)
          {
            sBuilder.Append(", ");
          }
          sBuilder.Append(workList[i].ReportCategoryId.ToString());
          workList.RemoveAt(i);
        }
      }

      if (sBuilder.Length > 0)
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", sBuilder.ToString());
        PhdAdoClass.CmdText = "delete from Corp.ReportCategory\r\n          from Corp.ReportCategory t \r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n            ds.Item = t.ReportCategoryId; ";
        PhdAdoClass.ExecuteNonQuery();
      }

    }

    /// <summary>
    /// outAutoId is added last, which is why UpsertTable passes Parameters.Count - 1 as its index.
    /// DoNotDelete is always sent as false.
    /// </summary>
    private void SetupUpdate(ReportCategoryStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inReportCategoryId", struc.ReportCategoryId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<bool>("inDoNotDelete", false);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    private int UpsertTable(ref ReportCategoryStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
    {
      string sCmd;
      int rc;

      sCmd = "merge Corp.ReportCategory as target using \r\n         (select @inReportCategoryId, @inLabel, @inDoNotDelete) as \r\n         source(ReportCategoryId, Label, DoNotDelete) on \r\n           target.ReportCategoryId = source.ReportCategoryId \r\n         when matched then \r\n           update set \r\n             target.Label = source.Label \r\n         when not matched then \r\n           insert(Label, DoNotDelete) \r\n           values(source.Label, source.DoNotDelete); \r\n         select @outAutoId = scope_identity();\r\n         if (@outAutoId <= 0) begin  \r\n           if (@outAutoId is null) or (@outAutoId <= 0) begin \r\n             set @outAutoId = -1;\r\n           end;\r\n         end; ";
      SetupUpdate(struc, phdAdo);
      rc = phdAdo.ExecuteNonQueryOut(sCmd, CommandType.Text, PhdAdoClass.Command.Parameters.Count-1);
      struc.Status = RecordStatus.Clean;
      return (rc);
    }

    private void PrepRead()
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = baseSelect;
    }

    private void PrepRead(string inLabel)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      PhdAdoClass.AddInputParameter<int>("inWorkId", 0);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "select rc.ReportCategoryId, rc.Label, rc.doNotDelete\r\n          from Corp.ReportCategory rc\r\n          where rc.Label = @inLabel;\r\n          \r\n          select @inWorkid = rc.ReportCategoryId\r\n          from Corp.ReportCategory rc\r\n          where rc.Label = @inLabel;\r\n          \r\n          select top 1 count(ic.InvestmentCatId) id\r\n          from Corp.InvestmentCat ic\r\n          where ic.ReportCategoryId = @inWorkid; ";
    }

    /// <summary>
    /// firstNew marks where this read's rows begin, since getByLabel appends without clearing. With
    /// AllRows, the second set is a list of ids searched with BinarySearch, which relies on
    /// baseSelect returning them in ascending order. Otherwise the second set is a single count,
    /// and only the first appended row is marked InUse when that count is above zero.
    /// </summary>
    private void ReadRows(bool AllRows=true)
    {
      List<int> useIdList = new List<int>();
      int firstNew = workList.Count;

      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
      }
      if (PhdAdoClass.NextResultSet())
      {
        while (PhdAdoClass.Read())
        {
          useIdList.Add(PhdAdoClass.GetInt32(0));
        }
        if (AllRows)
        {
          for (int i = 0; i < workList.Count; i++)
          {
            if (useIdList.BinarySearch(workList[i].ReportCategoryId) >= 0)
            {
              workList[i].InUse = true;
            }
          }
        }
        else
        {
          // In the single-label read only the first row read is flagged, from the count in the next
          // result set.
          if (workList.Count > firstNew)
          {
            if (useIdList.Count > 0)
            {
              if (useIdList[0] > 0)
              {
                workList[firstNew].InUse = true;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// InUse starts false; ReadRows sets it afterwards from the second result set.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct = new ReportCategoryStruc();
      workStruct.ReportCategoryId = PhdAdoClass.GetInt32(ReportCategoryConst.ReportCategoryIdPos);
      workStruct.Label = PhdAdoClass.GetString(ReportCategoryConst.LabelPos).Trim();
      workStruct.InUse = false;
    }

    /// <summary>
    /// Positions come from the first result set of the current reader and are stored on
    /// ReportCategoryConst, which is shared rather than per instance.
    /// </summary>
    private void PrimeOrdinals()
    {
      ReportCategoryConst.ReportCategoryIdPos = PhdAdoClass.GetOrdinal("ReportCategoryId");
      ReportCategoryConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
    }

    private void doTheRead()
    {
      bool CloseStatus = false;

      lock (lockObj)
      {
        WorkList.Clear();

        try
        {
          CloseStatus = OpenConn(false);
          ReadRows();
        }
        catch (Exception ex)
        {
          Exception excep = new Exception("Unable to read the ReportCategory table.", ex);
          throw excep;
        }
        finally
        {
          CloseConn(CloseStatus, false);
        }
      }
    }

    private void setupSqlStatements()
    {
      TableName = "ReportCategory";
      try
      {
        // Two result sets: every category ordered by Label, then the distinct ReportCategoryIds
        // used by InvestmentCat in ascending order, which ReadRows searches with BinarySearch.
        baseSelect = "select rc.ReportCategoryId, rc.Label, rc.doNotDelete\r\n            from Corp.ReportCategory rc \r\n            --where rc.ReportCategoryId > 0\r\n            order by rc.Label;            \r\n            select distinct ic1.ReportCategoryId\r\n            from Corp.InvestmentCat ic1\r\n            --where ic1.ReportCategoryId > 0\r\n            order by ic1.ReportCategoryId ";
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message);
      }
      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Each handler fires the matching ReportCategoryEvEnum event tagged ReportCategoryList and
    /// sets ListDirty. Only a change to Delete status also copies the row to the deleted list that
    /// DeleteByPk reads.
    /// </summary>
    protected override void ListAddEventHandler(object sender, ReportCategoryStruc data)
    {
      PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc> evArg = new PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc>(data, "ReportCategoryList");
      evMgr.Fire<ReportCategoryEvEnum, PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc>>(ReportCategoryEvEnum.ReportCategoryListAdded, this, evArg);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ReportCategoryStruc data)
    {
      PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc> evArg = new PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc>(data, "ReportCategoryList");
      evMgr.Fire<ReportCategoryEvEnum, PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc>>(ReportCategoryEvEnum.ReportCategoryListChanged, this, evArg);
      if (data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ReportCategoryStruc data)
    {
      PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc> evArg = new PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc>(data, "ReportCategoryList");
      evMgr.Fire<ReportCategoryEvEnum, PRIVARA.EventManager.PhdDbEventArgs<ReportCategoryStruc>>(ReportCategoryEvEnum.ReportCategoryListDeleted, this, evArg);
      workList.ListDirty = true;
    }

    protected void buildTableSchema()
    {
      createDataTable("ReportCategory");
      buildTableSchema("ReportCategoryId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("RowAction", "int");
    }

  }
}
