/*
 * Maps rows of the Cases.Volumetrics table to CaseVolumetricsStruc records and writes changes
 * back. Reads build a select from baseSelect plus a primary-key, cluster (CaseCaseId) or
 * foreign-key where clause, run it through PhdAdoClass, fill workStruct column by column and merge
 * the rows into the work list. Writes copy changed records into an in-memory work table whose
 * column order is set by buildTableSchema, then hand that table to an IUD stored procedure in one
 * call. Overloads taking an IPhdAdo swap it in for PhdAdoClass for one call and restore the
 * previous one afterwards. List events mark the work list dirty and queue records whose status
 * becomes Delete for the next setAll.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  internal class CaseVolumetricsClass : phdSqlBaseTable<CaseVolumetricsStruc>
  {

    #region Variable Declarations   =========================================================
    /// <summary>
    /// Shared instance built through the base class's default constructor;
    /// CaseVolumetricsClassNewInstance instead creates a separate object with its own data-access
    /// label on each call.
    /// </summary>
    private static readonly CaseVolumetricsClass instance = new CaseVolumetricsClass();
    /// <summary>
    /// Each instance has its own lock, so the shared instance and any created instance serialize
    /// calls only among themselves. The lock is re-entrant, which lets the orderBy overloads call
    /// the plain overloads while already holding it.
    /// </summary>
    private object lockObj;

    #endregion Variable Declarations   ======================================================

    #region Public Properties   =============================================================

    public static CaseVolumetricsClass CaseVolumetricsClassInstance 
    {
      get { return instance; }
    }

    public static CaseVolumetricsClass CaseVolumetricsClassNewInstance(string dalLabel)
    {
      return new CaseVolumetricsClass(dalLabel);
    }

    /// <summary>
    /// Mirrors the work list's next insert id; ListAddEventHandler stamps the same value onto each
    /// record added to the list.
    /// </summary>
    public int NextInsertedId
    {
      get { return WorkList.NextInsertedId; }
    }

    /// <summary>
    /// -1 means not yet looked up; the LinksGroupId getter fills it on first use and keeps it for
    /// the life of the instance.
    /// </summary>
    private int linksGroupId = -1;
    /// <summary>
    /// Captured once at construction; its ScenarioId is read at each link insert.
    /// </summary>
    private CurrentUserClass currentUser = CurrentUserClass.Instance;

    #endregion Public Properties   ==========================================================

    #region public methods    ===============================================================

    internal CaseVolumetricsClass()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    internal CaseVolumetricsClass(string dalLabel) : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Runs a primary-key read and returns the field from workStruct, not from the returned list;
    /// gives null when no row matched. The read also merges any matched row into the work list.
    /// </summary>
    public PhdVariantClass getFieldValue(CaseVolumetricsStruc struc, string fldLabel)
    {
      PhdVariantClass retVal = null;

      if (getByPk(struc).Count > 0)
      {
        retVal = workStruct.returnValue(fldLabel);
      }
      return retVal;
    }

    /// <summary>
    /// Returns whatever getByPk yields for a cleared record; when Clear leaves the id below zero,
    /// buildPkWhereClause returns an empty string and no id filter is applied.
    /// </summary>
    public override phdBaseListCl<CaseVolumetricsStruc> getAll()
    {
      CaseVolumetricsStruc lStruc = new CaseVolumetricsStruc();
      lStruc.Clear();
      return getByPk(lStruc);
    }

    /// <summary>
    /// Parameters are cleared before the statement is built so values from a previous query are not
    /// sent with this one. Failures are rethrown as a new PhdDbException carrying only the message.
    /// </summary>
    public override phdBaseListCl<CaseVolumetricsStruc> getByPk(CaseVolumetricsStruc struc)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList = new phdBaseListCl<CaseVolumetricsStruc>();

      lock (lockObj)
      {
        PhdAdoClass.clearParameters();
        buildPkSelectStatement(buildPkWhereClause(struc));
        try
        {
          BaseExecuteReader(retList);
          MergeLists(retList);
        }
        catch (PhdDbException e)
        {
          throw (new PhdDbException(e.Message));
        }
      }
      return retList;
    }

    /// <summary>
    /// TempOrderBy is set only for the nested call and cleared afterwards; the re-entrant lock lets
    /// the inner getByPk take lockObj again on the same thread.
    /// </summary>
    public virtual phdBaseListCl<CaseVolumetricsStruc> getByPk(CaseVolumetricsStruc struc, string orderBy)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList;

      lock (lockObj)
      {
        TempOrderBy = orderBy;
        retList = getByPk(struc);
        TempOrderBy = string.Empty;
      }
      return retList;
    }

    /// <summary>
    /// Returns a cleared record with only the id set, ready for getByPk; for example
    /// primePkFields(42) followed by getByPk filters on CaseVolumetricsId 42.
    /// </summary>
    public virtual CaseVolumetricsStruc primePkFields(int inCaseVolumetricsId)
    {
      CaseVolumetricsStruc struc = new CaseVolumetricsStruc();
      struc.Clear();

      struc.CaseVolumetricsId = inCaseVolumetricsId;
      return struc;
    }


    /// <summary>
    /// Same flow as getByPk but filtered on CaseCaseId, so one case can return several rows.
    /// </summary>
    public override phdBaseListCl<CaseVolumetricsStruc> getByCluster(CaseVolumetricsStruc struc)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList = new phdBaseListCl<CaseVolumetricsStruc>();

      lock (lockObj)
      {
        PhdAdoClass.clearParameters();
        buildClusterSelectStatement(buildClusterWhereClause(struc));
        try
        {
          BaseExecuteReader(retList);
          MergeLists(retList);
        }
        catch (PhdDbException e)
        {
          throw (new PhdDbException(e.Message));
        }
      }
      return retList;
    }

    /// <summary>
    /// Runs getByCluster against the supplied connection; the finally block restores the previous
    /// PhdAdoClass even when the read throws, so later calls do not keep using the borrowed
    /// connection.
    /// </summary>
    internal virtual phdBaseListCl<CaseVolumetricsStruc> getByCluster(IPhdAdo ado, CaseVolumetricsStruc struc)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList;
      lock (lockObj)
      {
        IPhdAdo savAdo = PhdAdoClass;

        PhdAdoClass = ado;
        try
        {
          retList = getByCluster(struc);
        }
        finally
        {
          PhdAdoClass = savAdo;
        }
      }
      return retList;
    }

    /// <summary>
    /// Consumes a result set already open on the supplied connection instead of issuing a query:
    /// each Read fills workStruct by ordinal and the record is added to the list, then the rows are
    /// merged into the work list. The result set's columns must come in baseSelect order for
    /// fillWorkStruct to map them.
    /// </summary>
    internal phdBaseListCl<CaseVolumetricsStruc> readRows(IPhdAdo ado)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList = new phdBaseListCl<CaseVolumetricsStruc>();
      IPhdAdo savAdo ;

      lock (lockObj)
      {
        savAdo = PhdAdoClass;
        PhdAdoClass = ado;
        try
        {
          while (PhdAdoClass.Read())
          {
            fillWorkStruct();
            retList.AddFromRead(workStruct);
          }
          MergeLists(retList);
        }
        finally
        {
          PhdAdoClass = savAdo;
        }
      }
      return retList;
    }

    public virtual phdBaseListCl<CaseVolumetricsStruc> getByCluster(CaseVolumetricsStruc struc, string orderBy)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList;

      lock (lockObj)
      {
        TempOrderBy = orderBy;
        retList = getByCluster(struc);
        TempOrderBy = string.Empty;
      }
      return retList;
    }

    /// <summary>
    /// Cleared record keyed on CaseCaseId for getByCluster; a value of zero or less is ignored by
    /// buildClusterWhereClause, so no case filter is applied.
    /// </summary>
    public virtual CaseVolumetricsStruc primeClusterFields(int inCaseCaseId)
    {
      CaseVolumetricsStruc struc = new CaseVolumetricsStruc();
      struc.Clear();

      struc.CaseCaseId = inCaseCaseId;

      return struc;
    }


    /// <summary>
    /// addFkToWhereClause fills the where text and also appends CaseCaseId to TempOrderBy, then
    /// buildFkSelect forms SqlStr with DefaultOrderBy; TempOrderBy is cleared after a successful
    /// read.
    /// </summary>
    public virtual phdBaseListCl<CaseVolumetricsStruc> getByFk(CaseVolumetricsStruc struc)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList = new phdBaseListCl<CaseVolumetricsStruc>();

      lock (lockObj)
      {
        StringBuilder sb = new StringBuilder();

        PhdAdoClass.clearParameters();
        addFkToWhereClause(sb, struc);
        buildFkSelect(sb);

        try
        {
          BaseExecuteReader(retList);
          MergeLists(retList);
        }
        catch (PhdDbException e)
        {
          throw (new PhdDbException(e.Message));
        }
        TempOrderBy = string.Empty;
      }
      return retList;
    }

    public virtual phdBaseListCl<CaseVolumetricsStruc> getByFk(CaseVolumetricsStruc struc, string orderBy)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList;

      lock (lockObj)
      {
        TempOrderBy = orderBy;
        retList = getByFk(struc);
        TempOrderBy = string.Empty;
      }
      return retList;
    }

    /// <summary>
    /// Writes one record through the IUD procedure. The connection is opened only when it is not
    /// already open and closed only in that case, so a caller's open connection stays open. For an
    /// insert the id returned by IUD_TableWithId is kept in LastAutoInc and copied to the returned
    /// record, and a successful call marks the result Clean.
    /// </summary>
    public override CaseVolumetricsStruc setById(CaseVolumetricsStruc struc)
    {
      bool closeConnection = false;
      CaseVolumetricsStruc retStruc = new CaseVolumetricsStruc();

      string sprocLabel = "IUD_CaseVolumetricsTable";

      lock (lockObj)
      {
        try
        {
          if (PhdAdoClass.State != ConnectionState.Open)
          {
            PhdAdoClass.openConnection();
            closeConnection = true;
          }

          // Empties the work table so only this record is sent.
          PhdAdoClass.ClearRows();
          addRowToIUDTable(struc);

          if (struc.Status == RecordStatus.Insert)
          {
            LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CaseVolumetrics", sprocLabel);
          }
          else
          {
            PhdAdoClass.IUD_Table("IUD_CaseVolumetrics", sprocLabel);
          }

          retStruc = struc;
          if (struc.Status == RecordStatus.Insert)
          {
            retStruc.CaseVolumetricsId = LastAutoInc;
          }
          retStruc.Status = RecordStatus.Clean;
        }
        catch (PhdDbException e)
        {
          throw (new PhdDbException(e.Message));
        }
        finally
        {
          if (closeConnection)
          {
            PhdAdoClass.closeConnection();
          }
        }
      }
      return retStruc;
    }

    /// <summary>
    /// Builds the row in this instance's work table but sends it through the given connection under
    /// the InTable parameter; nothing here opens or closes a connection, that is left to whoever
    /// owns ado.
    /// </summary>
    internal virtual CaseVolumetricsStruc setById(IPhdAdo ado, CaseVolumetricsStruc struc)
    {
      CaseVolumetricsStruc retStruc = new CaseVolumetricsStruc();

      lock (lockObj)
      {
        try
        {
          PhdAdoClass.ClearRows();
          addRowToIUDTable(struc);
          if (struc.Status == RecordStatus.Insert)
          {
            LastAutoInc = ado.IUD_TableWithId("IUD_CaseVolumetrics", "InTable", PhdAdoClass.WorkTable);
          }
          else
          {
            ado.IUD_Table("IUD_CaseVolumetrics", "InTable", PhdAdoClass.WorkTable, true);
          }

          retStruc = struc;
          if (struc.Status == RecordStatus.Insert)
          {
            retStruc.CaseVolumetricsId = LastAutoInc;
          }
          retStruc.Status = RecordStatus.Clean;
        }
        catch (PhdDbException e)
        {
          throw (new PhdDbException(e.Message));
        }
      }

      return retStruc;
    }

    /// <summary>
    /// Sends all pending changes in one procedure call: non-Clean records from the work list plus
    /// the records in the deleted list. Example: a list holding Clean, Insert and Update records
    /// plus two records with Delete status in the deleted list gives four rows in the work table.
    /// On failure TransactionError is set on PhdAdoClass before the exception is rethrown.
    /// </summary>
    public override void setAll()
    {
      bool closeConnection = false;

      string sprocLabel = "IUD_CaseVolumetrics";

      lock (lockObj)
      {
        try
        {
          if (PhdAdoClass.State != ConnectionState.Open)
          {
            PhdAdoClass.openConnection();
            closeConnection = true;
          }
          PhdAdoClass.ClearRows();

          for (int x = 0; x < workList.Count; ++x)
          {
            if (workList[x].Status != RecordStatus.Clean)
            {
              addRowToIUDTable(workList[x]);
            }
          }
          // Deleted records are queued from their own list here; addRowToIUDTable still skips any
          // whose status is Clean.
          for (int x = 0; x < WorkList.DeletedList.Count; ++x)
          {
            addRowToIUDTable(WorkList.DeletedList[x]);
          }
          PhdAdoClass.IUD_Table("IUD_CaseVolumetrics", sprocLabel);
        }
        catch (PhdDbException e)
        {
          PhdAdoClass.TransactionError = true;
          throw (new PhdDbException(e.Message));
        }
        finally
        {
          if (closeConnection)
          {
            PhdAdoClass.closeConnection();
          }
        }
      }
    }

    /// <summary>
    /// Same collection as setAll, sent through the supplied connection; the error flag is still set
    /// on this instance's PhdAdoClass, not on ado.
    /// </summary>
    internal virtual void setAlla(IPhdAdo ado)
    {
      lock (lockObj)
      {
        try
        {
          PhdAdoClass.ClearRows();
          for (int x = 0; x < workList.Count; ++x)
          {
            if (workList[x].Status != RecordStatus.Clean)
            {
              addRowToIUDTable(workList[x]);
            }
          }
          for (int x = 0; x < WorkList.DeletedList.Count; ++x)
          {
            addRowToIUDTable(workList.DeletedList[x]);
          }
          ado.IUD_Table("IUD_CaseVolumetrics", "InTable", PhdAdoClass.WorkTable, true);
        }
        catch (PhdDbException e)
        {
          PhdAdoClass.TransactionError = true;
          throw (new PhdDbException(e.Message));
        }
      }
    }

    /// <summary>
    /// Clean records are skipped, so callers may pass any record. The value order must match the
    /// columns made by buildTableSchema, with the 21st value, Status, in the position of the
    /// RowAction column; inserts use the addRowToTable overload with a trailing 0.
    /// </summary>
    protected void addRowToIUDTable(CaseVolumetricsStruc struc)
    {
      if (struc.Status == RecordStatus.Clean)
      {
        return;
      }
      if (struc.Status == RecordStatus.Insert)
      {
        base.addRowToTable(new object[] {
				struc.CaseVolumetricsId,
				struc.CaseCaseId,
				struc.Sg,
				struc.So,
				struc.Sw,
				struc.Bg,
				struc.Bo,
				struc.Rsi,
				struc.Zi,
				struc.Porosity,
				struc.DrainArea,
				struc.Thickness,
				struc.ReservoirPressure,
				struc.ReservoirTemp,
				struc.GasRecovery,
				struc.OilRecovery,
				struc.GasUlt,
				struc.OilUlt,
				struc.GasInPlace,
				struc.OilInPlace,
				struc.Status}
                    , 0);

      }
      else
      {
        base.addRowToTable(new object[] {
				struc.CaseVolumetricsId,
				struc.CaseCaseId,
				struc.Sg,
				struc.So,
				struc.Sw,
				struc.Bg,
				struc.Bo,
				struc.Rsi,
				struc.Zi,
				struc.Porosity,
				struc.DrainArea,
				struc.Thickness,
				struc.ReservoirPressure,
				struc.ReservoirTemp,
				struc.GasRecovery,
				struc.OilRecovery,
				struc.GasUlt,
				struc.OilUlt,
				struc.GasInPlace,
				struc.OilInPlace,
				struc.Status
                        });
      }
    }

    /// <summary>
    /// The id is used when it is zero or more, so 0 is a real filter while a negative id yields an
    /// empty string; the clause is wrapped in parentheses for the caller to join.
    /// </summary>
    private string buildPkWhereClause(CaseVolumetricsStruc struc)
    {
      StringBuilder lsb = new StringBuilder();

      if (struc.CaseVolumetricsId >= 0) { addFieldToWhereClause<int>("CaseVolumetricsId", lsb, struc.CaseVolumetricsId); }
      if (lsb.Length <= 0) return (string.Empty);
      return (" (" + lsb.ToString() + ") ");
    }

    /// <summary>
    /// Unlike the primary key, CaseCaseId must be above zero to be used: CaseCaseId 7 filters on 7,
    /// CaseCaseId 0 gives an empty string.
    /// </summary>
    private string buildClusterWhereClause(CaseVolumetricsStruc struc)
    {
      StringBuilder lsb = new StringBuilder();

      if (struc.CaseCaseId > 0) { addFieldToWhereClause<int>("CaseCaseId", lsb, struc.CaseCaseId); }
      if (lsb.Length <= 0) return (string.Empty);
      return (" (" + lsb.ToString() + ") ");
    }

    /// <summary>
    /// A builder of length 0 or 1 is treated as empty and yields the unfiltered select ordered by
    /// CaseCaseId.
    /// </summary>
    private void buildFkSelect(StringBuilder sb)
    {
      if (sb.Length > 1)
      {
        SqlStr = (baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy);
      }
      else
      {
        SqlStr = (baseSelect + DefaultOrderBy);
      }
    }

    /// <summary>
    /// Adds the CaseCaseId filter only for positive ids and records CaseCaseId in TempOrderBy after
    /// any ordering already set, so "GasUlt " becomes "GasUlt, CaseCaseId".
    /// </summary>
    protected virtual void addFkToWhereClause(StringBuilder sb, CaseVolumetricsStruc struc)
    {
      if (struc.CaseCaseId > 0)
      {
        addFieldToWhereClause<int>("CaseCaseId", sb, struc.CaseCaseId);
        if (TempOrderBy.Length > 0)
          TempOrderBy = TempOrderBy.Trim() + ", CaseCaseId";
        else
          TempOrderBy = "CaseCaseId";
      }
    }

    /// <summary>
    /// Sets the select, default orderings and where templates used by the base class; the select's
    /// column order is the ordinal order fillWorkStruct reads. The row SQL strings stay empty
    /// because writes in this class go through the IUD procedures.
    /// </summary>
    private void setupSqlStatements()
    {
      TableId = TableIdCl.TableId("Volumetrics");
      TableName = "Volumetrics";

      baseSelect =
        "select CaseVolumetricsId, CaseCaseId, Sg,"
        + "\r\n So, Sw, Bg,"
        + "\r\n Bo, Rsi, Zi,"
        + "\r\n Porosity, DrainArea, Thickness,"
        + "\r\n ReservoirPressure, ReservoirTemp, GasRecovery,"
        + "\r\n OilRecovery, GasUlt, OilUlt,"
        + "\r\n GasInPlace, OilInPlace"
        + "\r\n  from Cases.Volumetrics";

      DefaultOrderBy = " order by CaseCaseId";
      PkDefaultOrderBy = " order by CaseVolumetricsId";
      defaultWhere = "  where (CaseVolumetricsId = @InCaseVolumetricsId)";
      defaultRange = " where (CaseVolumetricsId >= @StartCaseVolumetricsId and CaseVolumetricsId <= @EndCaseVolumetricsId)";
      InsertRowsSql = string.Empty;
      UpdateRowsSql = string.Empty;
      DeleteRowsSql = string.Empty;
      buildTableSchema();
    }

    /// <summary>
    /// Ordinals 0 to 19 follow the baseSelect column list; adding or reordering a column means
    /// changing both together.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct.CaseVolumetricsId = PhdAdoClass.GetInt32(0);
      workStruct.CaseCaseId = PhdAdoClass.GetInt32(1);
      workStruct.Sg = PhdAdoClass.GetDouble(2);
      workStruct.So = PhdAdoClass.GetDouble(3);
      workStruct.Sw = PhdAdoClass.GetDouble(4);
      workStruct.Bg = PhdAdoClass.GetDouble(5);
      workStruct.Bo = PhdAdoClass.GetDouble(6);
      workStruct.Rsi = PhdAdoClass.GetDouble(7);
      workStruct.Zi = PhdAdoClass.GetDouble(8);
      workStruct.Porosity = PhdAdoClass.GetDouble(9);
      workStruct.DrainArea = PhdAdoClass.GetDouble(10);
      workStruct.Thickness = PhdAdoClass.GetDouble(11);
      workStruct.ReservoirPressure = PhdAdoClass.GetDouble(12);
      workStruct.ReservoirTemp = PhdAdoClass.GetDouble(13);
      workStruct.GasRecovery = PhdAdoClass.GetDouble(14);
      workStruct.OilRecovery = PhdAdoClass.GetDouble(15);
      workStruct.GasUlt = PhdAdoClass.GetDouble(16);
      workStruct.OilUlt = PhdAdoClass.GetDouble(17);
      workStruct.GasInPlace = PhdAdoClass.GetDouble(18);
      workStruct.OilInPlace = PhdAdoClass.GetDouble(19);
    }

    /// <summary>
    /// Stamps the list's next insert id on the new record before raising the ListChanged event,
    /// then marks the list dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, CaseVolumetricsStruc data)
    {
      data.NextInsertedId = workList.NextInsertedId;
      PhdDbEventArgs<CaseVolumetricsStruc> args = new PhdDbEventArgs<CaseVolumetricsStruc>(data, "CaseVolumetricsList");
      evMgr.Fire(CaseVolumetricsEvEnum.CaseVolumetricsListChanged, this, args);
      workList.ListDirty = true;
    }

    /// <summary>
    /// A record whose status became Delete is copied to the deleted list so setAll and setAlla
    /// include it when they walk DeletedList.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, CaseVolumetricsStruc data)
    {
      PhdDbEventArgs<CaseVolumetricsStruc> args = new PhdDbEventArgs<CaseVolumetricsStruc>(data, "CaseVolumetricsList");
      evMgr.Fire(CaseVolumetricsEvEnum.CaseVolumetricsListChanged, this, args);
      if (data.Status == RecordStatus.Delete)
      {
        WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    /// <summary>
    /// Raises the Deleted event rather than Changed; this handler does not touch the deleted list.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, CaseVolumetricsStruc data)
    {
      PhdDbEventArgs<CaseVolumetricsStruc> args = new PhdDbEventArgs<CaseVolumetricsStruc>(data, "CaseVolumetricsList");
      evMgr.Fire(CaseVolumetricsEvEnum.CaseVolumetricsListDeleted, this, args);
      workList.ListDirty = true;
    }

    /// <summary>
    /// Writes the 20 data fields without Status, one value fewer than addRowToIUDTable supplies.
    /// </summary>
    protected void addRowToTable(CaseVolumetricsStruc struc)
    {
      base.addRowToTable(new object[] {
				struc.CaseVolumetricsId,
				struc.CaseCaseId,
				struc.Sg,
				struc.So,
				struc.Sw,
				struc.Bg,
				struc.Bo,
				struc.Rsi,
				struc.Zi,
				struc.Porosity,
				struc.DrainArea,
				struc.Thickness,
				struc.ReservoirPressure,
				struc.ReservoirTemp,
				struc.GasRecovery,
				struc.OilRecovery,
				struc.GasUlt,
				struc.OilUlt,
				struc.GasInPlace,
				struc.OilInPlace}
        );
    }

    /// <summary>
    /// Column order here defines the positions addRowToIUDTable fills; only CaseVolumetricsId
    /// passes true as the third argument, and RowAction is the extra last column whose position
    /// receives the record status.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("CaseVolumetrics");

      buildTableSchema("CaseVolumetricsId", "int", true);
      buildTableSchema("CaseCaseId", "int");
      buildTableSchema("Sg", "double");
      buildTableSchema("So", "double");
      buildTableSchema("Sw", "double");
      buildTableSchema("Bg", "double");
      buildTableSchema("Bo", "double");
      buildTableSchema("Rsi", "double");
      buildTableSchema("Zi", "double");
      buildTableSchema("Porosity", "double");
      buildTableSchema("DrainArea", "double");
      buildTableSchema("Thickness", "double");
      buildTableSchema("ReservoirPressure", "double");
      buildTableSchema("ReservoirTemp", "double");
      buildTableSchema("GasRecovery", "double");
      buildTableSchema("OilRecovery", "double");
      buildTableSchema("GasUlt", "double");
      buildTableSchema("OilUlt", "double");
      buildTableSchema("GasInPlace", "double");
      buildTableSchema("OilInPlace", "double");
      buildTableSchema("RowAction", "int");
    }

    /// <summary>
    /// Opens the connection regardless of its current state and always closes it in finally,
    /// importing TableName through dbo.import_CaseVolumetrics; it takes no lock.
    /// </summary>
    public void ImportData()
    {

      try
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.ImportTable(TableName, "dbo.import_CaseVolumetrics");
      }
      catch (PhdDbException e)
      {
        throw (new PhdDbException(e.Message));
      }
      finally
      {
        PhdAdoClass.closeConnection();
      }
    }

    

    /// <summary>
    /// Looked up lazily through LinksGetGroupTypeId for the Volumetrics group and cached through
    /// the setter; a result still below zero raises PhdDbException, and later accesses return the
    /// cached value without a database call. The lookup clears PhdAdoClass parameters.
    /// </summary>
    private int LinksGroupId
    {
      get
      {
        if (linksGroupId < 0)
        {
          PhdAdoClass.clearParameters();
          PhdAdoClass.AddReturnValue("retv", linksGroupId);
          PhdAdoClass.AddInputParameter<string>("groupLabel", "Volumetrics");
          LinksGroupId = PhdAdoClass.callScalar<int>("LinksGetGroupTypeId");
        }
        if (linksGroupId < 0)
        {
          throw new PhdDbException("Invalid Group ID for Volumetrics Links");
        }
        return linksGroupId;
      }
      set
      {
        linksGroupId = value;
      }
    }

    /// <summary>
    /// Rejects a CaseCaseId of zero or less before touching the database, then calls
    /// LinksIns_BaseCase with the group id, the current user's scenario and the case id, opening
    /// and closing the connection only if it was closed.
    /// </summary>
    public void InsertBaseVolummetric(CaseVolumetricsStruc struc)
    {
      bool closeConnection = false;
      if (struc.CaseCaseId <= 0)
        throw new PhdDbException("Call to add a base volumetric case with an ID less than or equal to zero.");

      PhdAdoClass.clearParameters();

      try
      {
        if (PhdAdoClass.State != ConnectionState.Open)
        {
          PhdAdoClass.openConnection();
          closeConnection = true;
        }

        // LinksGroupId is read while the argument array is built, inside the try, so a first-time
        // lookup runs after the connection is opened and its failures pass through the same catch.
        PhdAdoClass.callSp("LinksIns_BaseCase",
          new object[] {
                        LinksGroupId,
                        currentUser.ScenarioId,
                        struc.CaseCaseId
          });

      }
      catch (PhdDbException e)
      {
        throw (new PhdDbException(e.Message));
      }
      finally
      {
        if (closeConnection)
        {
          PhdAdoClass.closeConnection();
        }
      }
    }

    /// <summary>
    /// Both the base and the child case ids must be above zero; baseId is passed ahead of the
    /// child's CaseCaseId to LinksIns_ChildCase.
    /// </summary>
    public void InsertChildVolummetric(int baseId, CaseVolumetricsStruc struc)
    {
      if ((struc.CaseCaseId <= 0) || (baseId <= 0))
        throw new PhdDbException("Call to add a child volumetric case with a Case (base or child) ID less than or equal to zero.");

      bool closeConnection = false;

      PhdAdoClass.clearParameters();

      try
      {
        if (PhdAdoClass.State != ConnectionState.Open)
        {
          PhdAdoClass.openConnection();
          closeConnection = true;
        }


        PhdAdoClass.callSp("LinksIns_ChildCase",
          new object[] {
                        LinksGroupId,
                        currentUser.ScenarioId,
                        baseId,
                        struc.CaseCaseId
          });
      }
      catch (PhdDbException e)
      {
        throw (new PhdDbException(e.Message));
      }
      finally
      {
        if (closeConnection)
        {
          PhdAdoClass.closeConnection();
        }
      }

    }

    /// <summary>
    /// Runs getByFk on the supplied connection and restores the previous PhdAdoClass in finally;
    /// the list allocated first is replaced by getByFk's result.
    /// </summary>
    internal virtual phdBaseListCl<CaseVolumetricsStruc> getByFk(IPhdAdo ado, CaseVolumetricsStruc struc)
    {
      phdBaseListCl<CaseVolumetricsStruc> retList;
      retList = new phdBaseListCl<CaseVolumetricsStruc>();


      lock (lockObj)
      {
        IPhdAdo savAdo = PhdAdoClass;

        PhdAdoClass = ado;
        try
        {
          retList = getByFk(struc);
        }
        finally
        {
          PhdAdoClass = savAdo;
        }
      }
      return retList;
    }

    #endregion properties / methods ==========================================================
  }
}
