/*
 * Reads and writes rows of the Cases.Qualifier table through a shared ado object and keeps them in
 * the base class's work list. Reads by primary key or by the three cluster fields build a select,
 * fill a new list row by row through fillWorkStruct and merge it into the work list. Single rows
 * are saved with setById, which routes on the row's status to insertRow, updateRow or deleteRow.
 * setAll saves the whole work list as table batches in the order delete, update, insert. List
 * event handlers raise CaseQualifier events, mark the list dirty and queue rows with Delete status
 * into the deleted list that setAll later empties. lockObj serializes use of the ado, and the
 * methods that take an IPhdAdo swap it in only for the duration of one call.
 */
#region using

using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;
using System.Data;
using PRIVARA.Constants;
#endregion

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// dbo.CaseQualifier caseQualifier Dal for Create 
  /// </summary>
  public class CaseQualifierClass : phdSqlBaseTable<CaseQualifierStruc>
  {
    #region Publics

    #region Constructors

    /// <summary>
    /// Return the singleton instance of the class.
    /// </summary>
    public static CaseQualifierClass CaseQualifierClassInstance
    {
      get
      {
        // The singleton is built once, with the parameterless constructor, when the type is first
        // used.
        return instance;
      }
    }

    /// <summary>
    /// Return a new instance of the class
    /// </summary>
    /// <returns></returns>
    public static CaseQualifierClass CaseQualifierClassNewInstance(string dalLabel)
    {
      // Each new instance has its own lockObj, so it does not share a lock with the singleton.
      return new CaseQualifierClass(dalLabel);
    }

    #endregion

    #region Properties

    /// <summary>
    /// gets the NextInsertedId field.
    /// </summary>
    public int NextInsertedId
    {
      get
      {
        return base.WorkList.NextInsertedId;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// constructor
    /// </summary>
    internal CaseQualifierClass()
    {
      // The SQL text, table metadata and in-memory table schema must be in place before any read
      // or batch save runs.
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="dalLabel"></param>
    internal CaseQualifierClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// gets all from CaseQualifier
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<CaseQualifierStruc> getAll()
    {
      // A cleared struc is passed to getByPk; buildPkWhereClause adds a CaseQualifierId condition
      // only when that id is zero or more, so with a negative cleared id the select has no
      // condition and returns every row.
      CaseQualifierStruc struc = new CaseQualifierStruc();
      struc.Clear();

      return getByPk(struc);
    }

    /// <summary>
    /// gets by id in CaseQualifier
    /// </summary>
    /// <returns></returns>
    public virtual phdBaseListCl<CaseQualifierStruc> getById(CaseQualifierStruc struc)
    {
      return getByPk(struc);
    }

    /// <summary>
    /// CaseQualifier phdBaseTable.getByPk implementation
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override phdBaseListCl<CaseQualifierStruc> getByPk(CaseQualifierStruc struc)
    {
      phdBaseListCl<CaseQualifierStruc> newList = new phdBaseListCl<CaseQualifierStruc>();
      lock (lockObj)
      {
        // Clearing first keeps parameters left on the shared ado by an earlier call from being
        // sent with this select.
        base.PhdAdoClass.clearParameters();

        base.buildPkSelectStatement(buildPkWhereClause(struc));

        try
        {
          BaseExecuteReader(newList);
          // The rows are returned in newList and also merged into the base work list, so callers
          // see them in both places.
          base.MergeLists(newList);
        }
        catch (PhdDbException e)
        {
          // The caller receives a new exception that carries only the message of the original.
          throw new PhdDbException(e.Message);
        }
      }

      return newList;
    }


    /// <summary>
    /// gets by id in CaseQualifier
    /// </summary>
    /// <returns></returns>
    public virtual phdBaseListCl<CaseQualifierStruc> getByPk(CaseQualifierStruc struc, string orderBy)
    {
      phdBaseListCl<CaseQualifierStruc> newList;

      lock (lockObj)
      {
        // The lock is re-entered by the nested getByPk, which C# allows on the same thread; the
        // order-by is held only for that call and then reset to empty.
        base.TempOrderBy = orderBy;
        newList = getByPk(struc);
        base.TempOrderBy = string.Empty;
      }

      return newList;
    }


    /// <summary>
    /// Return a CaseQualifierStruc filled with the generated primary key fields 
    /// for this table
    /// </summary>
    /// <returns></returns>
    public virtual CaseQualifierStruc primePkFields(Int32 inCaseQualifierId)
    {
      CaseQualifierStruc struc = new CaseQualifierStruc();
      struc.Clear();

      // Only the key field is set; the cluster fields keep whatever Clear left in them.
      struc.CaseQualifierId = inCaseQualifierId;
      return struc;
    }

    /// <summary>
    /// gets by cluster in CaseQualifier
    /// </summary>
    public override phdBaseListCl<CaseQualifierStruc> getByCluster(CaseQualifierStruc struc)
    {
      phdBaseListCl<CaseQualifierStruc> newList = new phdBaseListCl<CaseQualifierStruc>();
      lock (lockObj)
      {
        base.PhdAdoClass.clearParameters();

        // Each cluster field adds a condition only when it is positive, so zero means any value:
        // primeClusterFields(5, 0, 0) selects rows with CorpScenarioId = 5 only.
        base.buildClusterSelectStatement(buildClusterWhereClause(struc));
        try
        {
          BaseExecuteReader(newList);
          base.MergeLists(newList);
        }
        catch (PhdDbException e)
        {
          throw new PhdDbException(e.Message);
        }
      }

      return newList;
    }

    /// <summary>
    /// Runs the same cluster select on a connection supplied by the caller rather than on this
    /// object's own ado.
    /// </summary>
    internal virtual phdBaseListCl<CaseQualifierStruc> getByCluster(IPhdAdo ado, CaseQualifierStruc struc)
    {
      phdBaseListCl<CaseQualifierStruc> list;
      lock (lockObj)
      {
        IPhdAdo saveAdo = base.PhdAdoClass;
        // The connection is swapped in under the lock and put back in a finally block, so an
        // exception in the read still restores the saved ado.
        base.PhdAdoClass = ado;
        try
        {
          list = getByCluster(struc);
        }
        finally
        {
          base.PhdAdoClass = saveAdo;
        }
      }
      return list;
    }

    /// <summary>
    /// Only Read is called here, so the supplied ado must already hold an executed result set; no
    /// query is run.
    /// </summary>
    internal phdBaseListCl<CaseQualifierStruc> readRows(IPhdAdo ado)
    {
      phdBaseListCl<CaseQualifierStruc> newList = new phdBaseListCl<CaseQualifierStruc>();
      lock (lockObj)
      {
        IPhdAdo saveAdo = base.PhdAdoClass;
        base.PhdAdoClass = ado;

        try
        {
          while (base.PhdAdoClass.Read())
          {
            // workStruct is a shared field that is overwritten on each read, which is one reason
            // this loop runs under the lock.
            fillWorkStruct();
            newList.AddFromRead(workStruct);
          }

          base.MergeLists(newList);
        }
        finally
        {
          // The saved ado is put back whether or not the rows are read without error.
          base.PhdAdoClass = saveAdo;
        }
      }
      return newList;
    }


    /// <summary>
    /// gets by cluster in CaseQualifier
    /// </summary>
    /// <returns></returns>
    public virtual phdBaseListCl<CaseQualifierStruc> getByCluster(CaseQualifierStruc struc, string orderBy)
    {
      phdBaseListCl<CaseQualifierStruc> newList;
      lock (lockObj)
      {
        base.TempOrderBy = orderBy;
        newList = getByCluster(struc);
        base.TempOrderBy = string.Empty;
      }

      return newList;
    }

    /// <summary>
    /// Return a CaseQualifierStruc filled with the generated cluster index fields 
    /// for this table
    /// </summary>
    /// <returns></returns>
    public virtual CaseQualifierStruc primeClusterFields(Int32 inCorpScenarioId, Int32 inCaseCaseId, Int32 inCorpQualifierTypeId)
    {
      CaseQualifierStruc struc = new CaseQualifierStruc();
      struc.Clear();

      struc.CorpScenarioId = inCorpScenarioId;
      struc.CaseCaseId = inCaseCaseId;
      struc.CorpQualifierTypeId = inCorpQualifierTypeId;
      return struc;
    }

    /// <summary>
    /// deprecated note: this function is to update a single occurrence
    /// use this method liberally.  it is the primary key set method.
    /// set caseQualifier in CaseQualifier by Id
    /// </summary>
    public override CaseQualifierStruc setById(CaseQualifierStruc struc)
    {
      //set the database up for transactions if we are starting a new one
      bool doCloseConnection = false;
      // Only the Change and Delete paths set this flag; an insert runs without a transaction
      // opened here.
      bool doEndTransaction = false;

      //early exit if status is clean
      CaseQualifierStruc retStruc = new CaseQualifierStruc();

      if (struc.Status == RecordStatus.Clean)
      {
        // A clean row is returned as given, without touching the connection.
        return struc;
      }

      // A connection opened here is closed in the finally block; if one is already open, it is
      // left open for the caller.
      if (base.PhdAdoClass.State != ConnectionState.Open)
      {
        base.PhdAdoClass.openConnection();
        doCloseConnection = true;
      }


      try
      {
        switch (struc.Status)
        {
          case RecordStatus.Insert:
            retStruc = insertRow(struc);
            break;
          case RecordStatus.Change:
            base.PhdAdoClass.BeginTransaction();
            doEndTransaction = true;
            retStruc = updateRow(struc);
            break;
          case RecordStatus.Delete:
            base.PhdAdoClass.BeginTransaction();
            doEndTransaction = true;
            // After a delete, retStruc is still the empty struc created above.
            deleteRow(struc);
            break;
          default:
            // Any status other than Insert, Change or Delete, and so not Clean either, is
            // rejected.
            throw new PhdDbException("Invalid value for the RecordStatus field during an update of the " +
                            "Convention table.");
        }
      }
      catch (PhdDbException e)
      {
        throw new PhdDbException(e.Message);
      }
      finally
      {
        if (doEndTransaction)
        {
          base.PhdAdoClass.EndTransaction();
        }

        if (doCloseConnection)
        {
          base.PhdAdoClass.closeConnection();
        }
      }

      return retStruc;
    }

    /// <summary>
    /// replaces the entire contents of the CASEQUALIFIER table
    /// inserting or updating rows per the status element of each element of this class' list.
    /// reading rows from the CASEQUALIFIER table first if none are in the list.
    /// </summary>
    public override void setAll()
    {
      //set the database up for transactions
      bool doEndTransaction = false;

      lock (lockObj)
      {
        // A connection and transaction are opened and ended here only when none is already open;
        // otherwise the batches run inside the caller's connection and transaction.
        if (base.PhdAdoClass.State != ConnectionState.Open)
        {
          base.PhdAdoClass.openConnection();
          base.PhdAdoClass.BeginTransaction();
          doEndTransaction = true;
        }

        try
        {
          // Deletes go first, then updates, then inserts, each as one table batch built from the
          // work list.
          deleteAllFromList();
          updateAllFromList();
          insertAllFromList();
        }
        catch (PhdDbException e)
        {
          // TransactionError is set before the finally block calls EndTransaction.
          base.PhdAdoClass.TransactionError = true;
          throw new PhdDbException(e.Message);
        }
        finally
        {
          if (doEndTransaction)
          {
            base.PhdAdoClass.EndTransaction();
            base.PhdAdoClass.closeConnection();
          }
        }
      }
    }

    #endregion

    #region Privates


    private string buildPkWhereClause(CaseQualifierStruc struc)
    {
      StringBuilder sb = new StringBuilder();

      // A key of zero is still used as a filter; only negative ids leave the clause empty.
      if (struc.CaseQualifierId >= 0)
      {
        addFieldToWhereClause<Int32>("CaseQualifierId", sb, struc.CaseQualifierId);
      }

      // An empty builder gives an empty string, so the caller's select then has no condition.
      if (sb.Length > 0)
      {
        return " (" + sb.ToString() + ") ";
      }

      return string.Empty;
    }

    private string buildClusterWhereClause(CaseQualifierStruc struc)
    {
      StringBuilder sb = new StringBuilder();

      if (struc.CorpScenarioId > 0)
      {
        addFieldToWhereClause<Int32>("CorpScenarioId", sb, struc.CorpScenarioId);
      }

      if (struc.CaseCaseId > 0)
      {
        addFieldToWhereClause<Int32>("CaseCaseId", sb, struc.CaseCaseId);
      }

      if (struc.CorpQualifierTypeId > 0)
      {
        addFieldToWhereClause<Int32>("CorpQualifierTypeId", sb, struc.CorpQualifierTypeId);
      }

      if (sb.Length > 0)
      {
        return " (" + sb.ToString() + ") ";
      }

      return string.Empty;
    }

    private void buildFkSelect(StringBuilder sb)
    {
      // The where clause is added only when the builder holds more than one character; otherwise
      // the base select is used with the default cluster order.
      if (sb.Length > 1)
      {
        base.SqlStr = base.baseSelect + " where (" + sb.ToString() + ")" + base.DefaultOrderBy;
      }
      else
      {
        base.SqlStr = base.baseSelect + base.DefaultOrderBy;
      }

    }


    protected virtual void addFkToWhereClause(StringBuilder sb, CaseQualifierStruc struc)
    {
    }



    private void setupSqlStatements()
    {
      base.TableId = TableIdCl.TableId("CaseQualifier");
      base.TableName = "CaseQualifier";

      currentCaseId = -1;
      currentScenId = -1;
      ProjectionWithDataId = -1;

      // The column order of this select must match the ordinals 0 to 4 read in fillWorkStruct.
      base.baseSelect =
      #region Select Statement
 @"select CaseQualifierId, CorpScenarioId, CaseCaseId,
 CorpQualifierTypeId, QualifierHasData
  from Cases.Qualifier";
      #endregion

      base.DefaultOrderBy = " order by CorpScenarioId, CaseCaseId, CorpQualifierTypeId";
      base.PkDefaultOrderBy = " order by CaseQualifierId";

      base.defaultWhere = "  where (CaseQualifierId = @InCaseQualifierId)";
      
      base.defaultRange = " where (CaseQualifierId >= @StartCaseQualifierId and CaseQualifierId <= @EndCaseQualifierId)";

      // CaseQualifierId is not inserted, so the database supplies the key; the insert reads the
      // other four columns from the @InTable parameter.
      base.InsertRowsSql =
      #region Insert Statement
 @"insert into Cases.Qualifier(CorpScenarioId, CaseCaseId, CorpQualifierTypeId, 
QualifierHasData) 
select inTbl.CorpScenarioId, inTbl.CaseCaseId, inTbl.CorpQualifierTypeId, 
inTbl.QualifierHasData from @InTable as inTbl";
      #endregion

      // Rows are matched on CaseQualifierId, so each row queued for update must carry its real
      // key.
      base.UpdateRowsSql =
      #region Update Statement
 @"update Cases.Qualifier
 set CorpScenarioId = inTbl.CorpScenarioId, CaseCaseId = inTbl.CaseCaseId, 
CorpQualifierTypeId = inTbl.CorpQualifierTypeId, QualifierHasData = inTbl.QualifierHasData
 from Cases.Qualifier
 inner join @inTable inTbl on 
Cases.Qualifier.CaseQualifierId = inTbl.CaseQualifierId";
      #endregion

      base.DeleteRowsSql =
      #region Delete Statement
 @"delete Cases.Qualifier
 from Cases.Qualifier
 inner join @inTable inTbl on 
Cases.Qualifier.CaseQualifierId = inTbl.CaseQualifierId";
      #endregion

      // The schema is built last and defines the column layout that the row arrays added by
      // addRowToTable and addInsertRowToTable must follow.
      buildTableSchema();
    }


    private void insertAllFromList()
    {
      // Rows from an earlier batch are cleared so they are not sent again with this one.
      base.PhdAdoClass.ClearRows();

      // Only work-list rows whose status is Insert are added, each with an autoColNumber of 0.
      addListToTable(RecordStatus.Insert, 0);

      base.PhdAdoClass.UpdateRows(base.TableTypeName, base.InsertRowsSql);
    }

    private void updateAllFromList()
    {
      base.PhdAdoClass.ClearRows();

      // Only rows whose status is Change are added, through the overload that uses the plain row
      // layout.
      addListToTable(RecordStatus.Change);

      base.PhdAdoClass.UpdateRows(base.TableTypeName, base.UpdateRowsSql);
    }

    /// <summary>
    /// This overload fills rows through addInsertRowToTable and passes autoColNumber along; the
    /// overload below uses addRowToTable.
    /// </summary>
    private void addListToTable(RecordStatus stat, int autoColNumber)
    {
      for (int i = 0; i < workList.Count; ++i)
      {
        if (workList[i].Status == stat)
        {
          addInsertRowToTable(workList[i], autoColNumber);
        }
      }
    }

    private void addListToTable(RecordStatus stat)
    {
      for (int i = 0; i < workList.Count; ++i)
      {
        if (workList[i].Status == stat)
        {
          addRowToTable(workList[i]);
        }
      }
    }

    private void deleteAllFromList()
    {
      int count = 0;

      base.PhdAdoClass.ClearRows();

      // The expected count is taken before the rows are added, and it is then compared with the
      // number of rows the delete reports. For example, with three rows queued and two removed,
      // the save throws.
      count = count + base.WorkList.DeletedList.Count;

      for (int i = 0; i <  base.WorkList.DeletedList.Count; ++i)
      {
        addDeleteToRowTable(base.WorkList.DeletedList[i]);
      }

      // Any mismatch, including rows already removed elsewhere, fails the whole save; since this
      // is a plain Exception and not PhdDbException, TransactionError is set here before throwing.
      if (base.PhdAdoClass.DeleteRows(base.TableTypeName, base.DeleteRowsSql) != count)
      {
        base.PhdAdoClass.TransactionError = true;
        throw ( new Exception ( "Number of rows do not match" ) );
      }

      // The deleted list is cleared only after the counts match, so a failed save leaves the
      // queued deletes in place.
      base.WorkList.DeletedList.Clear();
    }



    protected override void fillWorkStruct()
    {
      // The ordinals follow the select column order: 0 is the key, then scenario, case, qualifier
      // type and the has-data flag.
      workStruct.CaseQualifierId = base.PhdAdoClass.GetInt32(0);
      workStruct.CorpScenarioId = base.PhdAdoClass.GetInt32(1);
      workStruct.CaseCaseId = base.PhdAdoClass.GetInt32(2);
      workStruct.CorpQualifierTypeId = base.PhdAdoClass.GetInt32(3);
      workStruct.QualifierHasData = base.PhdAdoClass.GetInt32(4);
    }

    public CaseQualifierStruc insertRow(CaseQualifierStruc struc)
    {
      CaseQualifierStruc retStruc = new CaseQualifierStruc();
      lock (lockObj)
      {
        // The two-argument overload does the work, using this object's own ado under its lock.
        retStruc = insertRow(struc, base.PhdAdoClass);
      }

      return retStruc;
    }


    public CaseQualifierStruc updateRow(CaseQualifierStruc struc)
    {
      CaseQualifierStruc retStruc = new CaseQualifierStruc();
      lock (lockObj)
      {
        retStruc = updateRow(struc, base.PhdAdoClass);
      }

      return retStruc;
    }

    public void deleteRow(CaseQualifierStruc struc)
    {
      lock (lockObj)
      {
        deleteRow(struc, base.PhdAdoClass);
      }
    }


    public CaseQualifierStruc insertRow(CaseQualifierStruc struc, IPhdAdo ado)
    {
      Int32 newId = 0;
      CaseQualifierStruc retStruc = new CaseQualifierStruc();

      try
      {
        // The last element of the argument array, at index 4, is the output slot that carries the
        // new id back from Ins_CaseQualifier.
        newId = ado.callSpOut<Int32>("Ins_CaseQualifier",
            new object[] { struc.CorpScenarioId, struc.CaseCaseId, struc.CorpQualifierTypeId, struc.QualifierHasData, newId }, 4);

        // A positive id counts as success; the struc is marked Clean, given the new key, and the
        // key is recorded as LastAutoInc.
        if (newId > 0)
        {
          retStruc = struc;
          retStruc.Status = RecordStatus.Clean;
          retStruc.CaseQualifierId = newId;
          base.LastAutoInc = newId;
        }
        else
        {
          ado.TransactionError = true;
          // This exception is thrown inside the try, so the catch below also handles it, sets
          // TransactionError again and rethrows it with only its message.
          throw new PhdDbException("Insert failed");
        }
      }
      catch (PhdDbException e)
      {
        ado.TransactionError = true;
        throw new PhdDbException(e.Message);
      }

      return retStruc;
    }


    public CaseQualifierStruc updateRow(CaseQualifierStruc struc, IPhdAdo ado)
    {
      #region SQL
      string sqlString =
 @"update Cases.Qualifier set corpScenarioId = @InCorpScenarioId, 
caseCaseId = @InCaseCaseId, 
corpQualifierTypeId = @InCorpQualifierTypeId, 
qualifierHasData = @InQualifierHasData
 where(caseQualifierId = @InCaseQualifierId)";
      #endregion

      CaseQualifierStruc retStruc = new CaseQualifierStruc();

      try
      {
        ado.clearParameters();

        ado.AddInputParameter<Int32>("InCorpScenarioId", struc.CorpScenarioId);
        ado.AddInputParameter<Int32>("InCaseCaseId", struc.CaseCaseId);
        ado.AddInputParameter<Int32>("InCorpQualifierTypeId", struc.CorpQualifierTypeId);
        ado.AddInputParameter<Int32>("InQualifierHasData", struc.QualifierHasData);
        ado.AddInputParameter<Int32>("IncaseQualifierId", struc.CaseQualifierId);
        // A result of zero affected rows means no row had this key; it is treated as a failure and
        // the transaction is flagged.
        if (ado.ExecuteNonQuery(sqlString) <= 0)
        {
          ado.TransactionError = true;
          throw new PhdDbException("No rows updated");
        }

        retStruc = struc;
        retStruc.Status = RecordStatus.Clean;
        // On success, the work-list entry for this row is replaced with the clean copy.
        workList[struc] = retStruc;
      }
      catch (PhdDbException e)
      {
        ado.TransactionError = true;
        throw new PhdDbException(e.Message);
      }

      return retStruc;
    }

    private void deleteRow(CaseQualifierStruc struc, IPhdAdo ado)
    {
      #region SQL
      string sqlString =
 @"delete from Cases.Qualifier
 where(caseQualifierId = @InCaseQualifierId)";
      #endregion

      try
      {
        ado.clearParameters();

        ado.AddInputParameter<Int32>("InCaseQualifierId", struc.CaseQualifierId);
        // The row is removed from the work list only after the database reports that at least one
        // row was deleted.
        if (ado.ExecuteNonQuery(sqlString) <= 0)
        {
          ado.TransactionError = true;
          throw new PhdDbException("No rows deleted");
        }

        base.WorkList.Remove(struc);
      }
      catch (PhdDbException e)
      {
        ado.TransactionError = true;
        throw new PhdDbException(e.Message);
      }
    }

    public Int32 ProjectionWithData(Int32 scenId, Int32 caseId, string msg = "")
    {
      Int32 retv = 0;
      // A non-positive scenario or case id returns 0 without a database call.
      if (scenId <= 0 || caseId <= 0) return retv;

      //if no change then don't recalc
      if (scenId == currentScenId && caseId == currentCaseId)
      {
        return ProjectionWithDataId;  //just return previous result, no need to redo it.
      }

      base.PhdAdoClass.clearParameters();

      //return value
      try
      {
        // The procedure's return value is registered together with three inputs, and the qualifier
        // type is fixed to Projections.
        base.PhdAdoClass.AddReturnValue("retv", retv);
        base.PhdAdoClass.AddInputParameter("inScenId", scenId);
        base.PhdAdoClass.AddInputParameter("inCaseId", caseId);
        base.PhdAdoClass.AddInputParameter("QualType", "Projections");

        retv = base.PhdAdoClass.callScalar<Int32>(@"get_QualifierWD");

        // The result is saved in ProjectionWithDataId, which is what the early return above hands
        // back.
        ProjectionWithDataId = retv; //save it
      }
      catch (Exception e)
      {
        // Any failure, not only PhdDbException, is wrapped with the caller's message added and the
        // original kept as the inner exception.
        throw new Exception("Unable to determine which Projection Qualifier has data. " + msg, e);
      }

      return retv;
    }


    public Int32 ProjectionWithData(Int32 scenId)
    {
      // The case id is taken from the current user's session and a fixed message is passed in.
      return ProjectionWithData(scenId, CurrentUserClass.Instance.CurrentCaseId, "from case qualifier class");
    }

    #region event handlers

    protected override void ListAddEventHandler(object sender, CaseQualifierStruc data)
    {
      #region Template
      //the function was added to the list at this point.
      PhdDbEventArgs<CaseQualifierStruc> eventData = new PhdDbEventArgs<CaseQualifierStruc>(data,"CaseQualifierList");

      // An added row raises the same ListChanged event as an edited row.
      evMgr.Fire<CaseQualifierEvEnum, PhdDbEventArgs<CaseQualifierStruc>>(CaseQualifierEvEnum.CaseQualifierListChanged, this, eventData);

      workList.ListDirty = true;
      #endregion
    }

    protected override void ListChangeEventHandler(object sender, CaseQualifierStruc data)
    {
      PhdDbEventArgs<CaseQualifierStruc> eventData = new PhdDbEventArgs<CaseQualifierStruc>(data, "CaseQualifierList");

      evMgr.Fire<CaseQualifierEvEnum, PhdDbEventArgs<CaseQualifierStruc>>(CaseQualifierEvEnum.CaseQualifierListChanged, this, eventData);

      // Rows whose status changes to Delete are copied into the deleted list, which
      // deleteAllFromList sends and then clears in setAll.
      if (data.Status == RecordStatus.Delete)
        base.WorkList.saveToDeleted(data);

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, CaseQualifierStruc data)
    {
      PhdDbEventArgs<CaseQualifierStruc> eventData = new PhdDbEventArgs<CaseQualifierStruc>(data, "CaseQualifierList");

      // A row removed from the list raises a separate Deleted event rather than ListChanged.
      evMgr.Fire<CaseQualifierEvEnum, PhdDbEventArgs<CaseQualifierStruc>>(CaseQualifierEvEnum.CaseQualifierListDeleted, this, eventData);

      workList.ListDirty = true;
    }
    #endregion


    #region ado table override functions
    protected void addDeleteToRowTable(CaseQualifierStruc struc)
    {
      // Only the key is sent because DeleteRowsSql joins on CaseQualifierId alone.
      addRowToTable(new object[] {  
                                      struc.CaseQualifierId   
                                  });
    }

    protected void addInsertRowToTable(CaseQualifierStruc struc, int autoColNumber)
    {
      // The values must stay in the column order that buildTableSchema defines.
      addRowToTable(new object[] {  
                                      struc.CaseQualifierId,  
                                      struc.CorpScenarioId,  
                                      struc.CaseCaseId,  
                                      struc.CorpQualifierTypeId,  
                                      struc.QualifierHasData
                                  }, autoColNumber);

    }

    protected void addRowToTable(CaseQualifierStruc struc)
    {
      addRowToTable(new object[] { 
                                      struc.CaseQualifierId,  
                                      struc.CorpScenarioId,  
                                      struc.CaseCaseId,  
                                      struc.CorpQualifierTypeId,  
                                      struc.QualifierHasData
                                 });
    }


    protected void buildTableSchema()
    {
      base.createDataTable("CaseQualifier");

      // The key column comes first and is the only one passed true.
      base.buildTableSchema("CaseQualifierId", "int", true);
      base.buildTableSchema("CorpScenarioId", "int");
      base.buildTableSchema("CaseCaseId", "int");
      base.buildTableSchema("CorpQualifierTypeId", "int");
      base.buildTableSchema("QualifierHasData", "int");
    }

    #endregion


    public void ImportData()
    {
      try
      {
        // The connection is opened here and always closed in finally, even when the import fails.
        base.PhdAdoClass.openConnection();
        base.PhdAdoClass.ImportTable(base.TableName, "dbo.import_CaseQualifier");

      }
      catch (PhdDbException e)
      {
        throw new PhdDbException(e.Message);
      }
      finally
      {
        base.PhdAdoClass.closeConnection();
      }
    }
    

    #endregion

    #endregion
    #region Privates and Internals

    /// <summary>
    /// This lock is per instance and guards the shared ado, workStruct and TempOrderBy.
    /// </summary>
    private object lockObj;
    int currentScenId;
    int currentCaseId;
    int ProjectionWithDataId;

    /// <summary>
    /// The singleton is created through the parameterless constructor, so it uses the base class's
    /// default label.
    /// </summary>
    static readonly CaseQualifierClass instance = new CaseQualifierClass();

    #endregion

  }
}
