/*
 * Gives cached, event-raising read and write access to the corp ConvertBase table, one row per
 * CorpConvertBaseStruc in workList. Reads build a text select, then run it into workList through
 * ReadRows. Writes push the list back in one setAll pass: deletes first, then changed rows, then
 * inserted rows. Both paths share one lockObj per instance and reuse the same PhdAdoClass command,
 * clearing its parameters each time. Column positions are resolved by name on every read into
 * static fields of CorpConvertBaseConst, which fillWorkStruct then uses.
 */
using System;
using System.Text;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
  {
  /// <summary>
  /// Description of CorpConvertBase.
  /// This is an auto-generated file on 2019-11-25 14:54:20
  /// </summary>
  public class CorpConvertBaseClass : phdSqlBaseTable<CorpConvertBaseStruc>
    {
    /// <summary>
    /// Shared instance on the default DAL connection, built when the class is first used.
    /// </summary>
    private static readonly CorpConvertBaseClass instance = new CorpConvertBaseClass();

    /// <summary>
    /// The public instance named Method
    ///   This allows this class to be a singleton.
    /// </summary>
    public static CorpConvertBaseClass CorpConvertBaseClassInstance
      {
      get { return instance; }
      }


    /// <summary>
    /// Call this if it is necessary to create more than one instance of the table at the same time in a thread.
    /// This will not use the local instance but a new instance, with it's own copies of all the tables results.
    ///  NOTE: This instance must be saved to a local instance by the user.
    /// </summary>
    /// <param name="dalLabel">The label of the new instance.</param>
    /// <returns>The new instance of this class.</returns>
    public static CorpConvertBaseClass CorpConvertBaseClassNewInstance(string dalLabel)
      {
      // Each call returns a separate object with its own workList and lockObj, so nothing is
      // shared with the singleton.
      return new CorpConvertBaseClass(dalLabel);
      }

    #region Public Members
    /// <summary>
    /// Guards workList and the shared command during doTheRead, setAll and setById; getByLabel does
    /// not take it.
    /// </summary>
    private object lockObj;

    public PRIVARA.Common.SequenceGenerator seqGenerator;
    #endregion

    #region Construction / Destruction
    /// <summary>
    /// Default Constructor
    /// </summary>
    internal CorpConvertBaseClass() : base()
      {
      // Table name, select and upsert text, schema and seqGenerator are set up before the lock
      // object exists.
      setupSqlStatements();
      lockObj = new object();
      }

    /// <summary>
    /// This instance uses a different base DAL connection
    /// </summary>
    /// <param name="dalLabel">The new DAL label connection</param>
    internal CorpConvertBaseClass(string dalLabel)
      : base(dalLabel)
      {
      setupSqlStatements();
      lockObj = new object();
      }

    /// <summary>
    /// Abstract method defining the structure to be used in this table.
    /// </summary>
    /// <param name="inCorpConvertId"></param>
    /// <param name="inFromUnit"></param>
    /// <returns>Work Struct for CorpConvertBase.</returns>
    virtual public CorpConvertBaseStruc primeClusterFields(int inCorpConvertId, int inFromUnit)
      {
      CorpConvertBaseStruc retStruc;

      retStruc = new CorpConvertBaseStruc();
      // Clear runs before the two cluster fields are set, so every other field holds its cleared
      // value.
      retStruc.Clear();
      retStruc.CorpConvertId = inCorpConvertId;
      retStruc.FromUnit = inFromUnit;
      return retStruc;
      }
    #endregion

    #region Read Table
    /// <summary>
    /// This will read in all of CorpConvertBase.
    /// </summary>
    /// <returns>Read the entire CorpConvertBase table.</returns>
    public override phdBaseListCl<CorpConvertBaseStruc> getAll()
      {
      // The select is ordered by ccb.DisplayLabel, and doTheRead empties workList first, so the
      // list ends up holding exactly the table's current rows.
      PrepRead();
      doTheRead();
      return workList;
      }

    public override phdBaseListCl<CorpConvertBaseStruc> getByPk(CorpConvertBaseStruc struc)
      {
      // Only CorpConvertBaseId from the argument is used, and doTheRead clears the list, so
      // afterwards workList holds just that row, or nothing if the id is absent.
      PrepRead(struc.CorpConvertBaseId);
      doTheRead();
      return workList;
      }

    public CorpConvertBaseStruc primePkFields(int inCorpConvertBaseId)
      {
      CorpConvertBaseStruc retStruc;

      retStruc = new CorpConvertBaseStruc();
      retStruc.Clear();
      retStruc.CorpConvertBaseId = inCorpConvertBaseId;
      return retStruc;
      }

    public CorpConvertBaseStruc getByLabel(CorpConvertBaseStruc struc)
      {
      return getByLabel(struc.Label);
      }

    /// <summary>
    /// Tries the cached list first and goes to the database only on a miss. A miss returns a
    /// cleared struc, not null.
    /// </summary>
    virtual public CorpConvertBaseStruc getByLabel(string inLabel)
      {
      CorpConvertBaseStruc retCluster;
      int bi;
      bool OpenedByMe = false;

      retCluster = new CorpConvertBaseStruc();
      retCluster.Label = inLabel;
      // BinarySearch uses the struc's own comparison, so this cached hit is found only if workList
      // is already sorted in that order.
      bi = workList.BinarySearch(retCluster);
      if (bi >= 0)
        {
        retCluster = workList[bi];
        return retCluster;
        }

      PrepRead(inLabel);
      try
        {
        OpenedByMe = OpenConn(false);
        // ReadRows appends to workList without clearing it, so rows found by this lookup are added
        // to whatever the list already holds.
        ReadRows();
        }
      catch (Exception ex)
        {
        throw new Exception("Unable to read the CorpConvertBase table.", ex);
        }
      finally
        {
        CloseConn(OpenedByMe, false);
        }

      // Sorting after the append is what makes the second BinarySearch valid.
      workList.Sort();
      retCluster.Label = inLabel;
      bi = workList.BinarySearch(retCluster);
      if (bi >= 0)
        {
        retCluster = workList[bi];
        }
      else
        {
        // If nothing is found, the caller gets a cleared struc rather than an exception.
        retCluster.Clear();
        }
      return retCluster;
      }
    #endregion

    #region Update Table
    /// <summary>
    /// Send the modified workList to the database.
    /// </summary>
    public override void setAll()
      {
      CorpConvertBaseStruc tempStruc;
      bool OpenedByMe = false;

      lock (lockObj)
        {
        try
          {
          // The write path passes true to OpenConn and CloseConn, while the read paths pass false.
          OpenedByMe = OpenConn(true);
          // Deletes run before updates and inserts, and they also remove the deleted entries from
          // workList, so the two loops below never see them.
          DeleteByPk();
          for (int i = 0; i < workList.Count; i++)
            {
            tempStruc = workList[i];
            if (tempStruc.Status == RecordStatus.Change)
              {
              SetRow(ref tempStruc);
              }
            }
          //Inserts
          for (int i = 0; i < workList.Count; i++)
            {
            tempStruc = workList[i];
            if (tempStruc.Status == RecordStatus.Insert)
              {
              SetRow(ref tempStruc);
              // Writes the variable back so the list entry holds the id UpsertTable returned and
              // the Clean status.
              workList[i] = tempStruc;
              }
            }
          }
        catch (Exception ex)
          {
          // Flags the failure on the shared DAL before rethrowing. Only the message is carried
          // into the new exception, not the inner one.
          this.PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
          }
        finally
          {
          CloseConn(OpenedByMe, true);
          }
        }
      }

    /// <summary>
    /// Writes one row in its own open/close cycle. The returned copy has the new id if it was an
    /// Insert, and is Clean if it was an Insert or Change; any other status passes through
    /// unwritten.
    /// </summary>
    public CorpConvertBaseStruc setById(CorpConvertBaseStruc struc)
      {
      bool OpenedByMe = false;

      lock (lockObj)
        {
        try
          {
          OpenedByMe = OpenConn(true);
          SetRow(ref struc);
          }
        catch (Exception ex)
          {
          this.PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
          }
        finally
          {
          CloseConn(OpenedByMe, true);
          }
        }
      return struc;
      }

    private void SetRow(ref CorpConvertBaseStruc struc)
      {
      // The switch has no default, so Clean and Delete rows are skipped without touching the
      // database.
      switch (struc.Status)
        {
        case RecordStatus.Insert:
          // Only inserts take the returned outAutoId as their key; for Change the value is
          // discarded.
          struc.CorpConvertBaseId = UpsertTable(ref struc, PhdAdoClass);
          break;

        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;
        }
      return;
      }

    /// <summary>
    /// Builds one IN list from ids already moved to DeletedList plus list entries marked Delete.
    /// For example, DeletedList ids 4 and 9 and a Delete entry 12 give "in (4, 9, 12)". The ids are
    /// ints, so the text holds only digits and separators.
    /// </summary>
    private void DeleteByPk()
      {
      StringBuilder buildIn = new StringBuilder();

      for (int i = 0; i < workList.DeletedList.Count; i++)
        {
        if (buildIn.Length > 0)
          {
          buildIn.Append(@", ");
          }
        buildIn.Append(workList.DeletedList[i].CorpConvertBaseId.ToString());
        }

      // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
      for (int i = workList.Count - 1; i >= 0; i--)
        {
        if (workList[i].Status == RecordStatus.Delete)
          {
          if (buildIn.Length > 0)
            {
            buildIn.Append(@", ");
            }
          buildIn.Append(workList[i].CorpConvertBaseId.ToString());
          workList.RemoveAt(i);
          }
        }

      if (buildIn.Length > 0)
        {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.CmdText = @"delete from Corp.ConvertBase where CorpConvertBaseId in (" + buildIn.ToString() + @");";
        PhdAdoClass.ExecuteNonQuery();
        }

      // DeletedList is emptied even when no statement ran.
      workList.DeletedList.Clear();
      }

    private void SetupUpdate(CorpConvertBaseStruc struc, IPhdAdo phdAdo)
      {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inCorpConvertBaseId", struc.CorpConvertBaseId);
      phdAdo.AddInputParameter<int>("inCorpConvertId", struc.CorpConvertId);
      phdAdo.AddInputParameter<int>("inFromUnit", struc.FromUnit);
      phdAdo.AddInputParameter<string>("inDisplayLabel", struc.DisplayLabel);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<int>("inDoNotDelete", struc.DoNotDelete);
      // The output parameter is added last, so it sits at index Count - 1, the index UpsertTable
      // passes in.
      phdAdo.AddOutputParameter<int>("outAutoId");
      }

    private int UpsertTable(ref CorpConvertBaseStruc struc, IPhdAdo phdAdo)
      {
      int outAutoId;

      SetupUpdate(struc, phdAdo);
      // The parameter count is read from base.PhdAdoClass, which matches phdAdo because SetRow
      // passes PhdAdoClass.
      outAutoId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, System.Data.CommandType.Text, base.PhdAdoClass.Command.Parameters.Count - 1);
      // Status becomes Clean only after the execute returns, so a throwing upsert leaves the row's
      // status unchanged.
      struc.Status = RecordStatus.Clean;

      return outAutoId;
      }

    #endregion

    #region Prepping and reading
    private void PrepRead()
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // Every BaseSelect filter refers to the alias ccb, which setupSqlStatements passes to
      // BuildSelectStatment.
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + @" order by ccb.DisplayLabel; ";

      }

    private void PrepRead(string inLabel)
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + @" where ccb.DisplayLabel = @inLabel; ";
      }

    private void PrepRead(int inId)
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + @" where ccb.CorpConvertBaseId = @inId; ";
      }

    private void ReadRows()
      {
      PhdAdoClass.ExecuteReader();
      // Must run after ExecuteReader and before the first fillWorkStruct, because the positions
      // come from the open result.
      PrimeOrdinals();
      while (PhdAdoClass.Read())
        {
        fillWorkStruct();
        workList.Add(workStruct);
        }
      return;
      }

    protected override void fillWorkStruct()
      {
      workStruct = new CorpConvertBaseStruc();
      workStruct.CorpConvertBaseId = PhdAdoClass.GetInt32(CorpConvertBaseConst.CorpConvertBaseIdPos);
      workStruct.CorpConvertId = PhdAdoClass.GetInt32(CorpConvertBaseConst.CorpConvertIdPos);
      workStruct.FromUnit = PhdAdoClass.GetInt32(CorpConvertBaseConst.FromUnitPos);
      // Both strings are trimmed, so label comparisons see values without padding.
      workStruct.DisplayLabel = PhdAdoClass.GetString(CorpConvertBaseConst.DisplayLabelPos).Trim();
      workStruct.Label = PhdAdoClass.GetString(CorpConvertBaseConst.LabelPos).Trim();
      workStruct.DoNotDelete = PhdAdoClass.GetInt32(CorpConvertBaseConst.DoNotDeletePos);
      return;
      }

    private void PrimeOrdinals()
      {
      CorpConvertBaseConst.CorpConvertBaseIdPos = PhdAdoClass.GetOrdinal("CorpConvertBaseId");
      CorpConvertBaseConst.CorpConvertIdPos = PhdAdoClass.GetOrdinal("CorpConvertId");
      CorpConvertBaseConst.FromUnitPos = PhdAdoClass.GetOrdinal("FromUnit");
      CorpConvertBaseConst.DisplayLabelPos = PhdAdoClass.GetOrdinal("DisplayLabel");
      CorpConvertBaseConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      CorpConvertBaseConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
      return;
      }

    private void doTheRead()
      {
      bool OpenedByMe = false;

      lock (lockObj)
        {
        // The list is cleared inside the lock before the query runs, so a failed read leaves
        // workList empty.
        WorkList.Clear();
        try
          {
          OpenedByMe = OpenConn(false);
          ReadRows();
          }
        catch (Exception ex)
          {
          throw new Exception("Unable to read the CorpConvertBase table.", ex);
          }
        finally
          {
          CloseConn(OpenedByMe, false);
          }
        }
      return;
      }
    #endregion

    #region Utility Methods
    private void setupSqlStatements()
      {
      // TableName must be set before the build calls, because they read this.TableName.
      base.TableName = "ConvertBase";
      try
        {
        // The schema "corp" and alias "ccb" here must match the ccb. column names used in the
        // PrepRead filters.
        this.PhdSqlCode.BuildSelectStatment(this.TableName, "corp", "ccb");
        this.PhdSqlCode.BuildUpsertStatment(this.TableName, "corp", "ccb");
        }
      catch (Exception ex)
        {
        throw new Exception(ex.Message);
        }

      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
      return;
      }

    protected override void ListAddEventHandler(object sender, CorpConvertBaseStruc data)
      {
      PhdDbEventArgs<CorpConvertBaseStruc> args = new PhdDbEventArgs<CorpConvertBaseStruc>(data, "CorpConvertBaseList");
      evMgr.Fire(CorpConvertBaseEvEnum.CorpConvertBaseListAdded, this, args);
      // Every add, change and delete marks the list dirty after its event fires.
      workList.ListDirty = true;
      }
    protected override void ListChangeEventHandler(object sender, CorpConvertBaseStruc data)
      {
      PhdDbEventArgs<CorpConvertBaseStruc> args = new PhdDbEventArgs<CorpConvertBaseStruc>(data, "CorpConvertBaseList");
      evMgr.Fire(CorpConvertBaseEvEnum.CorpConvertBaseListChanged, this, args);
      if (data.Status == RecordStatus.Delete)
        {
        // Rows set to Delete are saved to the deleted list, and DeleteByPk reads that list at the
        // next setAll.
        WorkList.saveToDeleted(data);
        }
      workList.ListDirty = true;
      }
    protected override void ListDeleteEventHandler(object sender, CorpConvertBaseStruc data)
      {
      PhdDbEventArgs<CorpConvertBaseStruc> args = new PhdDbEventArgs<CorpConvertBaseStruc>(data, "CorpConvertBaseList");
      evMgr.Fire(CorpConvertBaseEvEnum.CorpConvertBaseListDeleted, this, args);
      workList.ListDirty = true;
      }

    protected void buildTableSchema()
      {
      createDataTable("CorpConvertBase");
      // Columns mirror the fields fillWorkStruct reads, plus RowAction. Only the id column passes
      // true.
      buildTableSchema("CorpConvertBaseId", "int", true);
      buildTableSchema("CorpConvertId", "int");
      buildTableSchema("FromUnit", "int");
      buildTableSchema("DisplayLabel", "string");
      buildTableSchema("Label", "string");
      buildTableSchema("DoNotDelete", "int");
      buildTableSchema("RowAction", "int");
      }
    #endregion
    } // Class: CorpConvertBaseClass
  } // Namespace: PRIVARA.PhdSql.Tables.Corp
