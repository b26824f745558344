using System.Collections.Generic;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.EventManager;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  //
  // class to access the Cases.PriorHistory
  //
  public class CasePriorHistoryClass : phdSqlBaseTable<CasePriorHistoryStruc>
  {

    #region == singelton instance, instance(), event handlers ===============
    /// <summary>
    /// Built once during type initialisation with the parameterless constructor, so every caller of
    /// the shared instance uses the same work list, connection object and lock.
    /// </summary>
    private static readonly CasePriorHistoryClass instance =
      new CasePriorHistoryClass();

    private object lockObj;

    /// <summary>
    /// Singelton pattern to gain access to the constructor
    /// without a current intance.
    /// </summary>
    public static CasePriorHistoryClass CasePriorHistoryClassInstance
    {
      get { return instance; }
    }

    /// <summary>
    /// Each call gives a separate object with its own lock and work list, bound to the given
    /// dalLabel through the base constructor; it shares nothing with the singleton.
    /// </summary>
    public static CasePriorHistoryClass CasePriorHistoryClassNewInstance(string dalLabel)
    {
      return new CasePriorHistoryClass(dalLabel);
    }
    #endregion

    #region == public properties ============================================
    /// <summary>
    /// Get the Primary Key (Identity) value from the last inserted row. Used
    /// when you add/insert a row with setById().  This will ensure the struct  
    /// and the structs in the List carry with them their PK values.
    /// </summary>
    public int NextInsertedId
    {
      get { return WorkList.NextInsertedId; }
    }
    #endregion
    #region == constructors, other public methods ===========================

    /// <summary>
    /// The SQL strings and the table schema are set before anything can read or save, so no read
    /// path needs to check for them.
    /// </summary>
    internal CasePriorHistoryClass()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    internal CasePriorHistoryClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    #endregion
    #region == read methods =================================================
    /// <summary>
    /// Read all the rows in the Cases.PriorHistory table. This 
    /// may be many rows. May be one block of
    /// many rows if RowRange.rowRangeActive is true. Care should be taken
    /// not to overwrite or replace the workList with the results.
    /// </summary>
    ///
    public override phdBaseListCl<CasePriorHistoryStruc> getAll()
    {
      // getAll reuses the primary-key read with a cleared struc. buildPkWhereClause adds the id
      // filter only when CasePriorHistoryId is zero or more, so the value Clear leaves in the id
      // decides whether the whole table is read.
      CasePriorHistoryStruc struc = new CasePriorHistoryStruc();
      struc.Clear();
      return getByPk(struc);
    }

    /// <summary>
    /// Read the row that matches the Primary Key (Identity)
    /// </summary>
    /// <param name="struc">Primary Key in this struc</param>
    /// <returns></returns>
    public virtual phdBaseListCl<CasePriorHistoryStruc> getById(CasePriorHistoryStruc struc)
    {
      return getByPk(struc);
    }

    /// <summary>
    /// An implementation of the OwnMgr.Tables.ReadMethods.
    /// A non-list read/retrieve based on a primary key. This will only return
    /// one row and puts it into the provided struc struct. 
    /// </summary>
    public override phdBaseListCl<CasePriorHistoryStruc> getByPk(CasePriorHistoryStruc struc)
    {
      phdBaseListCl<CasePriorHistoryStruc> returnList =
        new phdBaseListCl<CasePriorHistoryStruc>();

      // The parameters, SqlStr and the reader all live on the shared PhdAdoClass, so building and
      // running a statement has to happen under one lock.
      lock (lockObj)
      {
        PhdAdoClass.clearParameters();

        // build the PK selection details
        buildPkSelectStatement(buildPkWhereClause(struc));

        try
        {
          BaseExecuteReader(returnList);

          // The rows are merged into the work list and are also handed back as a separate list.
          MergeLists(returnList);

        }
        catch (PhdDbException dbe)
        {
          throw new PhdDbException(dbe.Message);
        }
      }

      return returnList;
    }

    /// <summary>
    /// A convenience method to allow the orderBy string to be set
    /// for a single read.
    /// </summary>
    public virtual phdBaseListCl<CasePriorHistoryStruc> getByPk(CasePriorHistoryStruc struc, string orderBy)
    {
      phdBaseListCl<CasePriorHistoryStruc> returnList;

      // Monitor locks are re-entrant, so the inner getByPk can take lockObj again on the same
      // thread. Holding it here keeps another thread's read from seeing this TempOrderBy.
      lock (lockObj)
      {
        // set the new order by
        TempOrderBy = orderBy;

        returnList = getByPk(struc);

        // set the order by back to the default value
        TempOrderBy = string.Empty;
      }

      return returnList;
    }

    /// <summary>
    /// A convenience method to fill the PK fields in a new struc
    /// and then return the struc intended to used to access a PK read.
    /// </summary>
    public virtual CasePriorHistoryStruc primePkFields(int inCasePriorHistoryId)
    {
      CasePriorHistoryStruc struc = new CasePriorHistoryStruc();
      struc.Clear();
      struc.CasePriorHistoryId = inCasePriorHistoryId;
      return struc;
    }

    /// <summary>
    /// An implementation of the OwnMgr.Tables.ReadMethods.
    /// Retrieves a list (multiple rows) of rows that match the struc unique fields. 
    /// The data is placed in the List ArrayList object. If there are no rows that
    /// match an empty ArrayList is returned. Over load that allows more parameters.
    /// </summary>
    public override phdBaseListCl<CasePriorHistoryStruc> getByCluster(CasePriorHistoryStruc struc)
    {
      phdBaseListCl<CasePriorHistoryStruc> returnList =
        new phdBaseListCl<CasePriorHistoryStruc>();

      lock (lockObj)
      {
        PhdAdoClass.clearParameters();

        // build the PK selection details
        buildClusterSelectStatement(buildClusterWhereClause(struc));

        try
        {
          BaseExecuteReader(returnList);

          MergeLists(returnList);
        }
        catch (PhdDbException dbe)
        {
          throw new PhdDbException(dbe.Message);
        }
      }

      return returnList;
    }

    /// <summary>
    /// An implementation of the PRIVARA.PhdSql.Tables.ReadMethods.
    /// Retrieves a list (multiple rows) of rows that match the struc unique fields.
    /// Data is placed in the List ArrayList object. If there are no rows that
    /// match an empty ArrayList is returned.
    /// </summary>
    internal virtual phdBaseListCl<CasePriorHistoryStruc> getByCluster(
       IPhdAdo ado, CasePriorHistoryStruc struc)
    {
      // The caller's ado is swapped in so the read runs on that connection and transaction, and
      // the object's own connection is put back afterwards.
      phdBaseListCl<CasePriorHistoryStruc> returnList;

      lock (lockObj)
      {
        IPhdAdo tempIPhdAdo = PhdAdoClass;
        PhdAdoClass = ado;

        try
        {
          returnList = getByCluster(struc);
        }
        finally
        {
          PhdAdoClass = tempIPhdAdo;
        }
      }

      return returnList;
    }

    /// <summary>
    /// Read one or more rows of the Cases.PriorHistory on th InAdo 
    /// connection.
    /// </summary>
    /// <param name="ado">Object to access the dal</param>
    /// <returns>rows read as a list</returns>
    internal phdBaseListCl<CasePriorHistoryStruc> readRows(IPhdAdo ado)
    {
      phdBaseListCl<CasePriorHistoryStruc> returnList =
        new phdBaseListCl<CasePriorHistoryStruc>();

      lock (lockObj)
      {

        // set the struc Ado object
        IPhdAdo tempAdo = PhdAdoClass;
        PhdAdoClass = ado;
        try
        {

        // The caller has already run the reader on ado; this only consumes its rows.
        while (PhdAdoClass.Read())
        {
          fillWorkStruct();
          returnList.AddFromRead(workStruct);
        }

        MergeLists(returnList);

        // restor state
        }
        finally
        {
            PhdAdoClass = tempAdo;
        }
      }

      return returnList;
    }

    /// <summary>
    /// A convenience method to allow the orderBy string to be set
    /// for a single read.
    /// </summary>
    public virtual phdBaseListCl<CasePriorHistoryStruc> getByCluster(
    CasePriorHistoryStruc struc, string orderBy)
    {
      phdBaseListCl<CasePriorHistoryStruc> returnList;

      lock (lockObj)
      {
        // set the new order by
        TempOrderBy = orderBy;

        returnList = getByCluster(struc);

        // set the order by back to the default value
        TempOrderBy = string.Empty;
      }

      return returnList;
    }

    /// <summary>
    /// A convenience method to fill the Cluster fields in a new struc
    /// and then return the struc intended to used to access a read.
    /// </summary>
    public virtual CasePriorHistoryStruc primeClusterFields()
    {
      CasePriorHistoryStruc struc = new CasePriorHistoryStruc();
      struc.Clear();
      return struc;
    }
    #endregion
    #region == set methods ==================================================
    /// <summary>
    /// Save the data to the database. Upon completion all the 
    /// standard work fields are reset.
    /// </summary>
    /// <returns></returns>
    public override CasePriorHistoryStruc setById(CasePriorHistoryStruc struc)
    {
      // True only when this call opened the connection, so only then is it closed. A connection
      // the caller opened stays open for its own transaction.
      bool opened = false;
      CasePriorHistoryStruc returnStruc = new CasePriorHistoryStruc();

      // The in-table name handed to IUD_TableWithId and IUD_Table along with the
      // IUD_CasePriorHistory name.
      string tempSql = "IUD_CasePriorHistoryTable";

      // lock the list
      lock (lockObj)
      {
        try
        {
          // open the connection if not open
          if (PhdAdoClass.State != ConnectionState.Open)
          {
            PhdAdoClass.openConnection();

            // indicte that this object opened the connection
            opened = true;
          }

          // insures that there is only one row in the table at a given time.
          PhdAdoClass.ClearRows();

          // Rows with status InList are skipped by addRowToIUDTable, so saving an unchanged struc
          // sends an empty work table.
          addRowToIUDTable(struc);

          // Only new rows go through IUD_TableWithId, because only an insert produces an identity
          // value to return.
          if (struc.Status == RecordStatus.Insert)
          {
            LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CasePriorHistory", tempSql);
          }
          else
          {
            PhdAdoClass.IUD_Table("IUD_CasePriorHistory", tempSql);
          }

          // sets up the struc to return
          returnStruc = struc;

          // now set the PK with the last auto increment if this is a new row.
          if (struc.Status == RecordStatus.Insert)
          {
            // The identity from the insert becomes the returned primary key, so later reads and
            // updates of this struc match the stored row.
            returnStruc.CasePriorHistoryId = LastAutoInc;
          }

          // Marking the struc InList means a later save will not send it again.
          returnStruc.Status = RecordStatus.Clean;
        }
        catch (PhdDbException dbe)
        {
          throw new PhdDbException(dbe.Message);
        }
        finally
        {
          if (opened)
          {
            PhdAdoClass.closeConnection();
          }
        }

      }// FreeUpThreadLock

      return returnStruc;
    }

    /// <summary>
    /// An implementation of the PRIVARA.PhdSql.Tables.UpsertMethods.
    /// Calling setById(IPhdAdo, struc) causes the struc to be added 
    /// to the IUD table within the ado supplied. The Cases.PriorHistory table
    /// insert trigger will insert the row for as part of the ado 
    /// connection transaction.
    /// </summary>
    /// <param name="ado"></param>
    /// <param name="struc"></param>
    /// <returns></returns>
    internal virtual CasePriorHistoryStruc setById(IPhdAdo ado, CasePriorHistoryStruc struc)
    {
      // Rows are staged in PhdAdoClass's work table but executed on the caller's ado. No
      // connection is opened or closed here because the caller owns the connection and its
      // transaction.
      CasePriorHistoryStruc returnStruc = new CasePriorHistoryStruc();

      // lock the list to insure that only one thread at a time is manipulating the list
      lock (lockObj)
      {
        try
        {
          // insures that there is only one row in the table at a given time.
          PhdAdoClass.ClearRows();

          addRowToIUDTable(struc);

          if (struc.Status == RecordStatus.Insert)
          {
            LastAutoInc = ado.IUD_TableWithId(
                  "IUD_CasePriorHistory", "InTable", PhdAdoClass.WorkTable);
          }
          else
          {
            ado.IUD_Table(
              "IUD_CasePriorHistory", "InTable", PhdAdoClass.WorkTable, true);
          }

          // sets up the struc to return
          returnStruc = struc;

          // now set the PK with the LastInsertedId if this is a new row.
          if (struc.Status == RecordStatus.Insert)
          {
            returnStruc.CasePriorHistoryId = LastAutoInc;
          }

          returnStruc.Status = RecordStatus.Clean;
        }
        catch (PhdDbException dbe)
        {
          throw new PhdDbException(dbe.Message);
        }
      }

      return returnStruc;
    }

    /// <summary>
    /// Sets or saves all the records in the worklist. New, Modified and Deleted records are sent 
    /// to the SQL database in a InTable. The in-memory worklist is then updated to
    /// reflect the new status of the records; Deleted records are removed from 
    /// the list and the others are marked as InList.
    /// </summary>
    public override void setAll()
    {
      bool opened = false;

      // used for the .InTable when running IUD_Table.
      string tempSql = "IUD_CasePriorHistory";

      lock (lockObj)
      {

        try
        {
          // open the connection if not open
          if (PhdAdoClass.State != ConnectionState.Open)
          {
            PhdAdoClass.openConnection();

            // indicte that this object opened the connection
            opened = true;
          }

          // insure the cachedRows table does not have any
          // rows lingering.
          PhdAdoClass.ClearRows();

          // add the rows from the List to the cachedRows
          for (int i = 0; i < workList.Count; i++)
          {
            // Only New and Modified rows are sent from the live list. InList rows are unchanged,
            // and deleted rows come from DeletedList instead.
            if (workList[i].Status != RecordStatus.Delete &&
                workList[i].Status != RecordStatus.Clean)
            {
              addRowToIUDTable(workList[i]);
            }
          }

          // add the rows from the List to the IUD_CachedRows
          for (int i = 0; i < WorkList.DeletedList.Count; i++)
          {
            // Deleted rows go into the same work table, so a single IUD_Table call applies the
            // inserts, updates and deletes together.
            addRowToIUDTable(workList.DeletedList[i]);
          }

          PhdAdoClass.IUD_Table("IUD_CasePriorHistory", tempSql);

          // The list now matches the database: deleted rows leave it, the rest are Clean and the
          // deleted list is emptied, so a later setAll does not send them again.
          for (int i = workList.Count - 1; i >= 0; i--)
          {
            CasePriorHistoryStruc struc = workList[i];
            if (struc.Status == RecordStatus.Delete)
            {
              workList.deleteElement(struc);
            }
            else if (struc.Status != RecordStatus.Clean)
            {
              struc.Status = RecordStatus.Clean;
              workList[i] = struc;
            }
          }
          WorkList.DeletedList.Clear();
        }
        catch (PhdDbException mdb)
        {
          // Flags the shared connection so whoever ends the transaction rolls it back rather than
          // committing part of the batch.
          PhdAdoClass.TransactionError = true; // insure rollback
          throw new PhdDbException(mdb.Message);
        }
        finally
        {
          if (opened)
          {
            PhdAdoClass.closeConnection();
          }
        }

      }// FreeUpThreadLock

    } // setAll

    /// <summary>
    /// Add a struc to the Cases.PriorHistory as
    /// part of or within the context of the PhdAdoClass defined
    /// transaction.
    /// </summary>
    /// <param name="struc"></param>
    protected void addRowToIUDTable(CasePriorHistoryStruc struc)
    {
      // row properly set by the user or program
      if (struc.Status == RecordStatus.Clean)
      {
        // InList means the row matches the database, so nothing is queued for it.
        return;
      }
      else if (struc.Status == RecordStatus.Insert)
      {
        // The fourth value fills the RowAction column with the record status. New rows use the
        // overload with the extra 0 argument, and every other status uses the plain one.
        addRowToTable(new object[]{struc.CasePriorHistoryId,
                           struc.CaseProductId,
                           struc.PriorValue,
                           struc.Status}, 0);
      }
      else
      {
        addRowToTable(new object[]{struc.CasePriorHistoryId,
                           struc.CaseProductId,
                           struc.PriorValue,
                           struc.Status});
      }

    }

    #endregion
    #region == utility methods ==============================================
    /// <summary>
    /// Build the PK Where clause sections that involve numeric fields.
    /// </summary>
    private string buildPkWhereClause(CasePriorHistoryStruc struc)
    {
      StringBuilder sb = new StringBuilder();

      // A negative id adds no filter, which leaves the where clause empty and selects every row.
      if (struc.CasePriorHistoryId >= 0)
      {
        addFieldToWhereClause("CasePriorHistoryId", sb,
          struc.CasePriorHistoryId);
      }

      // The field conditions are wrapped in parentheses so the caller can join them to other
      // conditions; with no fields the clause is empty.
      if (sb.Length > 0)
      {
        return " (" + sb + ") ";
      }

      return string.Empty;
    }

    /// <summary>
    /// Build the cluster Where clause sections that involve numeric fields. The fields
    /// are assumed to be declared equal.
    /// </summary>
    /// <param name="struc">The values used to build the where clause</param>
    private string buildClusterWhereClause(CasePriorHistoryStruc struc)
    {
      StringBuilder sb = new StringBuilder();

      if (sb.Length > 0)
      {
        return " (" + sb + ") ";
      }
      return string.Empty;
    }

    private void buildFkSelect(StringBuilder sb)
    {
      // Anything longer than one character is treated as a condition; otherwise the select runs
      // unfiltered with the default order.
      if (sb.Length > 1)
      {
        SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
      }
      else
      {
        SqlStr = baseSelect + DefaultOrderBy; // included for completeness
      }
    }

    protected virtual void addFkToWhereClause(StringBuilder sb, CasePriorHistoryStruc struc)
    {
    }

    /// <summary>
    /// A method used to create the sql statements.
    /// </summary>
    private void setupSqlStatements()
    {
      TableId =
          TableIdCl.TableId("CasePriorHistory");
      TableName = "CasePriorHistory";

      // default base select string with table alias
      baseSelect = "select CasePriorHistoryId, CaseProductId, PriorValue\r\n  from Cases.PriorHistory";

      // sql used when the list read is called.
      DefaultOrderBy = " order by CasePriorHistoryId";

      // sql used when the read by PK  methods are called.
      PkDefaultOrderBy = " order by CasePriorHistoryId";

      // default PK where clause - supports an equal condition
      defaultWhere = "  where (CasePriorHistoryId = @InCasePriorHistoryId)";

      // a where clause if a range of values are desired
      defaultRange = " where (CasePriorHistoryId >= @StartCasePriorHistoryId and CasePriorHistoryId <= @EndCasePriorHistoryId)";

      // for completeness
      InsertRowsSql = string.Empty;
      UpdateRowsSql = string.Empty;
      DeleteRowsSql = string.Empty;

      // build the table schema 
      buildTableSchema();
    }
    #endregion
    #region == impelemnted abstract methods =================================

    /// <summary>
    /// Fill the workStruct field variables. 
    /// </summary>
    protected override void fillWorkStruct()
    {
      // Ordinals must follow the column order of baseSelect; reordering that select without
      // changing these reads mismatches the fields.
      workStruct.CasePriorHistoryId = PhdAdoClass.GetInt32(0);
      workStruct.CaseProductId = PhdAdoClass.GetInt32(1);
      workStruct.PriorValue = PhdAdoClass.GetDouble(2);
    }

    /// <summary>
    /// Event handling routine is called when the list in the structWrapper object
    /// is changed.  That is the .Clear method is called or 
    /// the list is recreated because a new list is read.
    /// </summary>
    protected override void ListAddEventHandler(object sender, CasePriorHistoryStruc data)
    {
      // The added struc takes the list's NextInsertedId before listeners are notified, so handlers
      // see the value.
      data.NextInsertedId = workList.NextInsertedId;
      PhdDbEventArgs<CasePriorHistoryStruc> evDbArgs = new PhdDbEventArgs<CasePriorHistoryStruc>(data, "CasePriorHistoryList");

      evMgr.Fire(CasePriorHistoryEvEnum.CasePriorHistoryListChanged, this,
         evDbArgs);

      workList.ListDirty = true;
    }

    /// <summary>
    /// Event handling routine is called when the list in the structWrapper object
    /// is changed.  That is the .Clear method is called or 
    /// the list is recreated because a new list is read.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, CasePriorHistoryStruc data)
    {
      PhdDbEventArgs<CasePriorHistoryStruc> evDbArgs = new PhdDbEventArgs<CasePriorHistoryStruc>(data, "CasePriorHistoryList");

      evMgr.Fire(CasePriorHistoryEvEnum.CasePriorHistoryListChanged, this,
         evDbArgs);

      // If the struc status is .Deleted, this indicates that the struc was marked 
      // for delete rather than actually deleted. In this case the struct should be 
      // added to the workStruct.DeletedList. Only those structs with a 
      // status of .Deleted is added to the DeletedList list to insure that
      // we only delete rows with a PK. This prevents the inadvertant delete of 
      // unmatched rows that have default values PK fields.
      // 
      if (data.Status == RecordStatus.Delete)
      {
        // Only structs marked Deleted go to DeletedList, so setAll deletes only rows that carry a
        // primary key.
        WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    /// <summary>
    /// Event handling routine is called when the list in the structWrapper object
    /// is changed.  That is the .Clear method is called or 
    /// the list is recreated because a new list is read.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, CasePriorHistoryStruc data)
    {
      PhdDbEventArgs<CasePriorHistoryStruc> evDbArgs = new PhdDbEventArgs<CasePriorHistoryStruc>(data, "CasePriorHistoryList");

      evMgr.Fire(CasePriorHistoryEvEnum.CasePriorHistoryListDeleted, this,
         evDbArgs);

      workList.ListDirty = true;
    }

    #endregion
    #region == private method ===============================================
    /// <summary>
    /// Add a Object[] row to the table. 
    /// </summary>
    protected void addRowToTable(CasePriorHistoryStruc struc)
    {

      // Three values with no RowAction entry, unlike the four-value arrays built in
      // addRowToIUDTable.
      addRowToTable(new object[]{struc.CasePriorHistoryId,
                                 struc.CaseProductId,
                                 struc.PriorValue});
    }

    /// <summary>
    /// Build/format a table object.
    /// </summary>
    protected void buildTableSchema()
    {
      // Column order must match the object arrays passed to addRowToTable: id, CaseProductId,
      // PriorValue, then RowAction, which takes the status. For example {12, 5, 3.5, Status} fills
      // the columns in that order.
      createDataTable("CasePriorHistory");

      // columns are added in the same order as the SQL schema.
      buildTableSchema("CasePriorHistoryId", "int", true);
      buildTableSchema("CaseProductId", "int");
      buildTableSchema("PriorValue", "double");

      buildTableSchema("RowAction", "int");
    }
    #endregion
    #region == table import =================================================
    /// <summary>
    /// A method to import the data into the corresponding
    // SQL Server dbo.import_XXX table. The later is then used to create a 
    // new SQL Server table from.
    /// </summary>
    public void ImportData()
    {

      try
      {
        // Always opens and always closes its own connection, whatever state the connection was in
        // before.
        PhdAdoClass.openConnection();

        // only use the table name without the schema - used to find delimiting
        // chars of '.xxx_' 
        PhdAdoClass.ImportTable(TableName, "dbo.import_CasePriorHistory");
      }
      catch (PhdDbException mdb)
      {
        throw new PhdDbException(mdb.Message);
      }
      finally
      {
        PhdAdoClass.closeConnection();
      }

    }// ImportData()
    #endregion
  }
}
