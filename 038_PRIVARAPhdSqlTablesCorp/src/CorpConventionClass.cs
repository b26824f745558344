/*
 * Caches the Corp.Convention table, with each convention's unit rows, in an in-memory work list
 * and writes the list's changes back through stored procedures. getAll and getByLabel read a
 * result set in which each row carries one unit. Consecutive rows with the same convention id are
 * folded into one convention whose ConventionUnits list holds those units. After the reader
 * closes, two further lookups set InUse flags: one on conventions, and one on units when
 * MarkUnitsInUse is on. setAll and setById run under a shared lock: deletions are sent first, then
 * changed conventions and units are sent as two DataTable parameters in one upsert call.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using System.Text;
  using PRIVARA.EventManager;
  using Dal = PRIVARA.PhdSql.Framework.Dal;
  using CreateDal = PRIVARA.PhdSql.CreateDal;
  using Base = PRIVARA.PhdSql.Tables.Base;
  using PRIVARA.Common;

  public class CorpConventionClass : Base.phdSqlBaseTable<CorpConventionStruc>
  {

    /// <summary>
    /// Shared instance built with the parameterless constructor; CorpConventionClassNewInstance
    /// instead gives a separate object bound to a named data-access label, with its own work list
    /// and lock.
    /// </summary>
    private static readonly CorpConventionClass instance = new CorpConventionClass();
    public static CorpConventionClass CorpConventionClassInstance { get { return instance; } }

    public static CorpConventionClass CorpConventionClassNewInstance(string dalLabel)
    { return (new CorpConventionClass(dalLabel)); }

    /// <summary>
    /// Rows from corp.Read_UnitsInUse, refilled at the start of each getAll. fillUnitWorkStruct
    /// binary-searches it, so it must already be in the order UnitsInUse compares by; nothing here
    /// sorts it.
    /// </summary>
    private List<UnitsInUse> unitsInUse;
    public bool MarkUnitsInUse { get; set; }
    /// <summary>
    /// Reused probe for the unitsInUse search; only ConventionId and ProductId are set on it for
    /// each row.
    /// </summary>
    private UnitsInUse unitUsed;

    #region Local private data

    /// <summary>
    /// Column ordinals for the read result set, filled by primeOrdinals once per executed reader
    /// and then used by the fill methods.
    /// </summary>
    private int CorpConventionIdPos;
    private int LabelPos;
    private int DoNotDeletePos;
    private int CorpDefaultPos;
    private int CorpConventionUnitIdPos;
    private int CorpUNitConventionIdPos;
    private int CorpProductIdPos;
    private int NUnitIdPos;
    private int DUnitIdPos;
    private int DisplayDecPlacesPos;
    private int ProductLabelPos;
    private int UnitLabelPos;
    private int DUnitlabelPos;
    private int CorpBaseUnitIdPos;
    private int DCorpBaseUnitIdPos;
    private int baseUnitLabelPos;
    private int ScalePos;

    /// <summary>
    /// Column names in the Corp.Read_Conventions result set; note the space in the product label
    /// column name.
    /// </summary>
    private const string CorpConventionIdLbl = "CorpConventionId";
    private const string LabelLbl = "Label";
    private const string DoNotDeleteLbl = "DoNotDelete";
    private const string CorpDefaultLbl = "CorpDefault";
    private const string CorpConventionUnitIdLbl = "CorpConventionUnitId";
    private const string ConvUnitIdLbl = "ConvUnitId";
    private const string CorpProductIdLbl = "CorpProductId";
    private const string NUnitIdLbl = "NUnitId";
    private const string DUnitIdLbl = "DUnitId";
    private const string DisplayDecPlacesLbl = "DisplayDecPlaces";
    private const string ProductLabelLbl = "Product Label";
    private const string NUnitLabelLbl = "NUnitLabel";
    private const string DUnitlabelLbl = "DUnitLabel";
    private const string CorpBaseUnitIdLbl = "CorpBaseUnitId";
    private const string DCorpBaseUnitIdLbl = "DCorpBaseUnitId";
    private const string BaseUnitLabelLbl = "BaseUnitLabel";
    private const string ScaleLbl = "Scale";

    /// <summary>
    /// Serialises setAll and setById on one instance, because both share conventionTable, unitTable
    /// and seqGenerator.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;
    /// <summary>
    /// Built lazily by createConventionTable and only cleared on later writes; its column order is
    /// the one AddConventionRow fills by index.
    /// </summary>
    private DataTable conventionTable;
    /// <summary>
    /// Built once by buildTableSchema; AddConventionUnitRow fills its eight columns by position, in
    /// the order declared there.
    /// </summary>
    private DataTable unitTable;

    #endregion


    # region Construstors and Finalizers

    /// <summary>
    /// Both constructors must run setupSqlStatements, which builds unitTable and seqGenerator; the
    /// write path depends on both.
    /// </summary>
    internal CorpConventionClass()
    {
      setupSqlStatements();
      lockObj = new Object();
    }

    internal CorpConventionClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new Object();
    }

    #endregion

    #region phdSqlBaseTable virtual and abstract implementations

    /// <summary>
    /// The cache counts as current only if the update-GUID check for corp/Convention passes and the
    /// work list is non-empty. An empty list forces a reread even when the GUID matches.
    /// </summary>
    public bool hasBeenLoaded()
    {
      bool aMatch = UpdateGuidList.readIsCurrent("corp", "Convention");

      if (aMatch)
      {
        if (this.workList == null || this.workList.Count < 1)
        { aMatch = false; }
      }

      return aMatch;
    }

    /// <summary>
    /// Simply reads the entire table to the local work list. It does not re-read the
    /// if the local list has data in it. You need need to call clear so that the getall ....
    /// will refetch the enire table
    /// </summary>
    public override Base.phdBaseListCl<CorpConventionStruc> getAll()
    {
      bool openedHere = false;

      // Returns the cached list without touching the database when it is still current.
      if (hasBeenLoaded()) { return workList; }

      // FillUnitsInUse runs its own command, so it has to come before PrepRead. Otherwise it would
      // replace the parameters and text that PrepRead set up.
      FillUnitsInUse();
      PrepRead();
      // Clears the list so the full read doesn't append onto stale rows.
      Clear();

      try
      {
        openedHere = OpenConn();
        ReadRows();
        // The reader is closed before SetDoNotDeleteFlag, which executes another command on the
        // same connection.
        PhdAdoClass.CloseReader();

        SetDoNotDeleteFlag();
      }
      catch (Exception exc)
      { throw new Exception("Unable to read the Corp.Convention table.", exc); }
      finally
      { CloseConn(openedHere); }

      return workList;
    }

    /// <summary>
    /// Opens the connection only if it is not already open, and closes it in finally only when it
    /// opened it here. The reader is always closed so later commands can run.
    /// </summary>
    private void FillUnitsInUse()
    {
      bool connOpenedHere = false;

      // Emptied on every call, so when MarkUnitsInUse is off the list stays empty and every unit's
      // InUse ends up false.
      if (unitsInUse == null)
      { unitsInUse = new List<UnitsInUse>(); }
      else
      { unitsInUse.Clear(); }

      if (!(MarkUnitsInUse)) { return; }

      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.Read_UnitsInUse";

      try
      {
        if (PhdAdoClass.State != ConnectionState.Open)
        { PhdAdoClass.openConnection(); connOpenedHere = true; }

        PhdAdoClass.ExecuteReader();

        while (PhdAdoClass.Read())
        {
          UnitsInUse entry = new UnitsInUse();
          entry.ConventionId = PhdAdoClass.GetInt32(0);
          entry.ProductId = PhdAdoClass.GetInt32(1);
          entry.UnitId = PhdAdoClass.GetInt32(2);
          unitsInUse.Add(entry);
        }
      }
      catch (Exception exc) { throw new Exception("Unable to load the units in use list.", exc); }
      finally
      {
        PhdAdoClass.CloseReader();
        // The connection is closed only if it was opened here, so a caller's open connection
        // survives.
        if (connOpenedHere && PhdAdoClass.State != ConnectionState.Closed) { PhdAdoClass.closeConnection(); }
      }

    }

    /// <summary>
    /// Expects an open connection from the caller, because it never opens one. getAll and
    /// getByLabel call it inside their open/close block.
    /// </summary>
    private void SetDoNotDeleteFlag()
    {

      List<int> doNotDeleteFlags = new List<int>();

      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.Read_ConventionsOnCases";


      try
      {

        PhdAdoClass.ExecuteReader();

        while (PhdAdoClass.Read())
        {
          // Collects the ids of conventions returned by corp.Read_ConventionsOnCases.
          doNotDeleteFlags.Add(PhdAdoClass.GetInt32(0));
        }

        for (int i = 0; i < this.workList.Count; i++)
        {
          // BinarySearch needs the ids in ascending order, as returned by the procedure. For
          // example, with ids [3, 8, 15], a convention with id 8 gets InUse = true and one with id
          // 9 stays false.
          if (doNotDeleteFlags.BinarySearch(this.workList[i].CorpConventionId) >= 0)
          { this.workList[i].InUse = true; }
        }
      }
      catch (Exception exc)
      { throw new Exception("Error setting InUse in CorpConvention.", exc); }
      finally
      { PhdAdoClass.CloseReader(); }

    }

    public CorpConventionStruc getByLabel(CorpConventionStruc struc)
    {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Looks the label up in the cached list first. On a miss it reads just that label from the
    /// database, appends the result to the list and searches again. It returns a cleared struct
    /// when the label still isn't found.
    /// </summary>
    public CorpConventionStruc getByLabel(string inLabel)
    {
      CorpConventionStruc tempStruc = new CorpConventionStruc();
      Boolean openedHere = false;
      if (!(this.hasBeenLoaded()))
      {
        this.getAll();
      }

      tempStruc.Label = inLabel;
      // Only Label is set on the probe, so this search depends on the work list being ordered and
      // compared by label.
      int pos = workList.BinarySearch(tempStruc);

      if (pos >= 0)
      { tempStruc = workList[pos]; }
      else
      {
        // The miss path doesn't call Clear, so the rows read for this label are added to the
        // existing list. It also skips FillUnitsInUse, so unit InUse flags use the list left by
        // the last getAll.
        PrepRead(inLabel);

        try
        {
          openedHere = OpenConn();
          ReadRows();
          PhdAdoClass.CloseReader();
          // Re-marks InUse across the whole list, not only the row just read.
          SetDoNotDeleteFlag();

        }
        catch (Exception exc)
        {
          throw new Exception("Unable to read the CorpConvention table.", exc);
        }
        finally
        {
          CloseConn(openedHere);
        }
        tempStruc.Label = inLabel;
        pos = workList.BinarySearch(tempStruc);

        if (pos >= 0)
        { tempStruc = workList[pos]; }
        else
        { tempStruc.Clear(); }

      }
      return tempStruc;
    }

    /// <summary>
    /// Writes every pending change in the work list. Deletions go first, then one upsert call
    /// carries all inserted or changed conventions together with their non-clean units.
    /// </summary>
    public override void setAll()
    {
      CorpConventionStruc workStruct = new CorpConventionStruc();
      Boolean openedHere = false;

      lock (lockObj)
      {
        try
        {
          openedHere = OpenConn(true);
          DeleteByPk();

          // The upsert runs only when some convention row was produced. Unit-only changes still
          // add their parent convention row, so they are written too.
          FillConventionTable();
          if (conventionTable.Rows.Count > 0)
          {
            WriteRows();
          }

        }
        catch (Exception exc)
        {
          // TransactionError is set before the exception leaves, so it is already set when
          // CloseConn(openedHere, true) runs in the finally block.
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          CloseConn(openedHere, true);
        }
      }
    }

    /// <summary>
    /// Remove all rows that are marked in the deletedList or status is deleted.
    /// Note that I do this first just in case the data was modified and then 
    /// deleted. In this case we still want to ignore the changes.
    /// </summary>
    private void DeleteByPk()
    {
      // Builds one comma-separated id list and sends it in a single procedure call. For example,
      // deleted-list ids 4 and 9 plus a work-list row 12 in Delete status give "4, 9, 12".
      StringBuilder inIdStr = new StringBuilder();

      for (int i = 0; i < workList.DeletedList.Count; i++)
      {
        if (inIdStr.Length > 0)
        { inIdStr.Append(", "); }

        inIdStr.Append(workList.DeletedList[i].CorpConventionId.ToString());
      }

      // Walks backwards so RemoveAt doesn't shift rows that haven't been visited yet. Removing the
      // rows here also keeps them out of the upsert that setAll runs next.
      for (int i = this.workList.Count - 1; i >= 0; i--)
      {
        if (this.workList[i].Status == RecordStatus.Delete)
        {
          if (inIdStr.Length > 0)
          { inIdStr.Append(", "); }

          inIdStr.Append(this.workList[i].CorpConventionId.ToString());
          this.workList.RemoveAt(i);
        }
      }

      // Nothing is executed when there are no ids.
      if (inIdStr.Length > 0)
      {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
        PhdAdoClass.AddInputParameter<string>("inIdStr", inIdStr.ToString());
        PhdAdoClass.CmdText = "corp.Delete_Conventions";
        PhdAdoClass.ExecuteNonQuery();
      }
    }


    /// <summary>
    /// Single-record form of DeleteByPk; any status other than Delete is ignored. The struct itself
    /// is not removed from the work list.
    /// </summary>
    private void deleteByPk(CorpConventionStruc struc)
    {
      if (struc.Status != RecordStatus.Delete)
      { return; }

      StringBuilder inIdStr = new StringBuilder();
      inIdStr.Append(struc.CorpConventionId.ToString());

      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      PhdAdoClass.AddInputParameter<string>("inIdStr", inIdStr.ToString());
      PhdAdoClass.CmdText = "corp.Delete_Conventions";
      PhdAdoClass.ExecuteNonQuery();
    }



    public override CorpConventionStruc setById(CorpConventionStruc struc)
    {
      Boolean openedHere = false;

      lock (lockObj)
      {
        try
        {
          openedHere = OpenConn(true);
          deleteByPk(struc);

          // A deleted record is not upserted. Returning inside the try still runs the finally
          // block, so the connection is closed.
          if (struc.Status == RecordStatus.Delete)
          { return struc; }

          FillConventionTable(ref struc);
          if (conventionTable.Rows.Count > 0)
          {
            WriteRows();
          }

        }
        catch (Exception exc)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          CloseConn(openedHere, true);
        }
      }


      return struc;
    }



    /// <summary>
    /// Sends both tables in one call. Table-valued parameters map columns by position, so the
    /// DataTable column order must match the named table types.
    /// </summary>
    private void WriteRows()
    {

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddTableParameterByType("@inConventionTable", "dbo.CorpConventionType", conventionTable);
      PhdAdoClass.AddTableParameterByType("@inConventionUnitTable", "dbo.CorpConventionUnitType", unitTable);
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.Upsert_Conventions";
      PhdAdoClass.ExecuteNonQuery();

    }

    private void FillConventionTable()
    {
      CorpConventionStruc localStruc;

      createConventionTable();
      // unitTable is emptied, so prevRowCount starts at zero and grows only as units are added.
      unitTable.Rows.Clear();
      int prevRowCount = unitTable.Rows.Count;

      for (int i = 0; i < this.workList.Count; i++)
      {
        localStruc = this.workList[i];
        FillConventionUnitsTable(localStruc.ConventionUnits, localStruc.CorpConventionId, localStruc.Label);
        // A convention row is added when the convention is new or changed, or when its units added
        // rows. For example, with a Clean convention and 2 changed units, the count moves from 0
        // to 2, so the parent row is sent as well.
        if (this.workList[i].Status == RecordStatus.Insert
            || this.workList[i].Status == RecordStatus.Change
            || prevRowCount != unitTable.Rows.Count
            )
        { AddConventionRow(ref localStruc); prevRowCount = unitTable.Rows.Count; }
      }
    }

    private void FillConventionTable(ref CorpConventionStruc struc)
    {
      createConventionTable();
      unitTable.Rows.Clear();
      int prevRowCount = unitTable.Rows.Count;


      FillConventionUnitsTable(struc.ConventionUnits, struc.CorpConventionId, struc.Label);

      // Same rule for one record: any status other than Clean, or any unit row added, produces a
      // convention row.
      if (struc.Status != RecordStatus.Clean || prevRowCount != unitTable.Rows.Count)
      { AddConventionRow(ref struc); }
    }

    private void AddConventionRow(ref CorpConventionStruc struc)
    {
      System.Data.DataRow newRow = conventionTable.NewRow();

      // A new record gets the next value from seqGenerator in place of its own id. The struct's
      // CorpConventionId is not updated with that value.
      if (struc.Status == RecordStatus.Insert)
      {
        newRow[0] = seqGenerator.NextValue;
      }
      else
      { newRow[0] = struc.CorpConventionId; }

      newRow[1] = struc.Label;
      newRow[2] = struc.DoNotDelete;
      newRow[3] = struc.CorpDefault;

      conventionTable.Rows.Add(newRow);
    }


    /// <summary>
    /// Adds one row per unit whose status is not Clean. Returns true if at least one was added; the
    /// callers use the row count instead.
    /// </summary>
    private bool FillConventionUnitsTable(Base.phdBaseListCl<CorpConventionUnitStruc> units, int id, string label)
    {
      bool hasRows = false;
      CorpConventionUnitStruc localUnitStruc;

      for (int i = 0; i < units.Count; i++)
      {
        localUnitStruc = units[i];
        if (AddConventionUnitRow(ref localUnitStruc, id, label))
        { hasRows = true; }
      }

      return hasRows;
    }


    private bool AddConventionUnitRow(ref CorpConventionUnitStruc struc, int id, string label)
    {
      bool hasRows = false;

      if (struc.Status != RecordStatus.Clean)
      {
        System.Data.DataRow newRow = unitTable.NewRow();

        if (struc.Status == RecordStatus.Insert)
        {
          newRow[0] = seqGenerator.NextValue;
        }
        else
        { newRow[0] = struc.CorpConventionUnitId; }

        newRow[1] = label;
        newRow[2] = id;
        newRow[3] = struc.CorpProductId;
        newRow[4] = struc.NUnitId;
        newRow[5] = struc.DUnitId;
        newRow[6] = struc.DisplayDecPlaces;
        // The unit's RecordStatus goes into the RowAction column as its integer value, which tells
        // the procedure what to do with that row.
        newRow[7] = (int)struc.Status;


        unitTable.Rows.Add(newRow);
        hasRows = true;
      }

      return hasRows;
    }


    /// <summary>
    /// The first call builds the four columns: id, label, do-not-delete and default, in the order
    /// AddConventionRow writes by index. Later calls only drop the old rows.
    /// </summary>
    private void createConventionTable()
    {
      if (conventionTable == null)
      {
        conventionTable = new DataTable();

        System.Data.DataColumn newTableCol;
        newTableCol = new System.Data.DataColumn(CorpConventionIdLbl, System.Type.GetType("System.Int32"));
        conventionTable.Columns.Add(newTableCol);

        newTableCol = new System.Data.DataColumn(LabelLbl, System.Type.GetType("System.String"));
        conventionTable.Columns.Add(newTableCol);

        newTableCol = new System.Data.DataColumn("DonotDelete", System.Type.GetType("System.Int32"));
        conventionTable.Columns.Add(newTableCol);

        newTableCol = new System.Data.DataColumn(CorpDefaultLbl, System.Type.GetType("System.Int32"));
        conventionTable.Columns.Add(newTableCol);

      }
      else
      {
        conventionTable.Rows.Clear();
      }
    }


    /// <summary>
    /// getAll uses the default argument and getByLabel passes the label it is looking for. The
    /// procedure name and parameter are set here, but nothing is executed.
    /// </summary>
    private void PrepRead(string inLabel = "")
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
      PhdAdoClass.CmdText = "Corp.Read_Conventions";
    }


    /// <summary>
    /// Rows must arrive grouped by convention id in column 0: a new convention is started each time
    /// that id differs from the previous row's. For example, ids 5, 5, 7 give two conventions, the
    /// first with two units. Every row also yields one unit, which is appended to the current
    /// convention.
    /// </summary>
    private void ReadRows()
    {
      CorpConventionUnitStruc locUnitStruct;
      Boolean readrc = false;
      int tempID;
      int tempPos = 0;

      PhdAdoClass.ExecuteReader();
      // Ordinals are looked up after ExecuteReader because they come from the open result set.
      primeOrdinals();
      readrc = PhdAdoClass.Read();

      while (readrc)
      {
        tempID = PhdAdoClass.GetInt32(0);

        if (tempID != tempPos)
        {
          fillWorkStruct();
          this.workList.AddFromRead(this.workStruct);
          tempPos = tempID;
        }


        locUnitStruct = fillUnitWorkStruct();

        workStruct.ConventionUnits.AddFromRead(locUnitStruct);

        readrc = PhdAdoClass.Read();
      }
    }

    protected override void fillWorkStruct()
    {
      // A new struct is made for every convention, so the one already added to the list isn't
      // overwritten by the next. InUse starts false until SetDoNotDeleteFlag marks it.
      workStruct = new CorpConventionStruc();


      workStruct.CorpConventionId = PhdAdoClass.GetInt32(CorpConventionIdPos);
      workStruct.Label = PhdAdoClass.GetString(LabelPos).Trim();
      workStruct.DoNotDelete = PhdAdoClass.GetInt32(DoNotDeletePos);
      workStruct.CorpDefault = PhdAdoClass.GetInt32(CorpDefaultPos);
      workStruct.ConventionUnits = new Base.phdBaseListCl<CorpConventionUnitStruc>();
      workStruct.InUse = false;


    }

    protected CorpConventionUnitStruc fillUnitWorkStruct()
    {
      CorpConventionUnitStruc tempStruc = new CorpConventionUnitStruc();

      if (unitUsed == null) { unitUsed = new UnitsInUse(); }

      tempStruc.CorpConventionUnitId = PhdAdoClass.GetInt32(CorpConventionUnitIdPos);
      tempStruc.CorpConventionId = PhdAdoClass.GetInt32(CorpUNitConventionIdPos);
      tempStruc.CorpProductId = PhdAdoClass.GetInt32(CorpProductIdPos);
      tempStruc.NUnitId = PhdAdoClass.GetInt32(NUnitIdPos);
      tempStruc.DUnitId = PhdAdoClass.GetInt32(DUnitIdPos);
      tempStruc.DisplayDecPlaces = PhdAdoClass.GetInt32(DisplayDecPlacesPos);
      tempStruc.ProductLabel = PhdAdoClass.GetString(ProductLabelPos).Trim();
      tempStruc.NUnitLabel = PhdAdoClass.GetString(UnitLabelPos).Trim();
      tempStruc.DUnitLabel = PhdAdoClass.GetString(DUnitlabelPos).Trim();
      tempStruc.NBaseUnitId = PhdAdoClass.GetInt32(CorpBaseUnitIdPos);
      tempStruc.DBaseUnitId = PhdAdoClass.GetInt32(DCorpBaseUnitIdPos);
      tempStruc.BaseUnitLabel = PhdAdoClass.GetString(baseUnitLabelPos).Trim();
      tempStruc.Scale = PhdAdoClass.GetFloat(ScalePos);

      // The probe's UnitId is not set for each row, so the match for InUse rests on the convention
      // and product ids, as the UnitsInUse comparison uses them.
      unitUsed.ConventionId = tempStruc.CorpConventionId;
      unitUsed.ProductId = tempStruc.CorpProductId;

      if (!MarkUnitsInUse)
      { tempStruc.InUse = false; }

      else if (unitsInUse.BinarySearch(unitUsed) >= 0)
      { tempStruc.InUse = true; }

      else
      { tempStruc.InUse = false; }

      return tempStruc;
    }



    private void primeOrdinals()
    {
      CorpConventionIdPos = this.PhdAdoClass.GetOrdinal(CorpConventionIdLbl);
      LabelPos = this.PhdAdoClass.GetOrdinal(LabelLbl);
      DoNotDeletePos = this.PhdAdoClass.GetOrdinal(DoNotDeleteLbl);
      CorpDefaultPos = this.PhdAdoClass.GetOrdinal(CorpDefaultLbl);
      CorpConventionUnitIdPos = this.PhdAdoClass.GetOrdinal(CorpConventionUnitIdLbl);
      CorpUNitConventionIdPos = this.PhdAdoClass.GetOrdinal(ConvUnitIdLbl);
      CorpProductIdPos = this.PhdAdoClass.GetOrdinal(CorpProductIdLbl);
      NUnitIdPos = this.PhdAdoClass.GetOrdinal(NUnitIdLbl);
      DUnitIdPos = this.PhdAdoClass.GetOrdinal(DUnitIdLbl);
      DisplayDecPlacesPos = this.PhdAdoClass.GetOrdinal(DisplayDecPlacesLbl);
      ProductLabelPos = this.PhdAdoClass.GetOrdinal(ProductLabelLbl);
      UnitLabelPos = this.PhdAdoClass.GetOrdinal(NUnitLabelLbl);
      DUnitlabelPos = this.PhdAdoClass.GetOrdinal(DUnitlabelLbl);
      CorpBaseUnitIdPos = this.PhdAdoClass.GetOrdinal(CorpBaseUnitIdLbl);
      DCorpBaseUnitIdPos = this.PhdAdoClass.GetOrdinal(DCorpBaseUnitIdLbl);
      baseUnitLabelPos = this.PhdAdoClass.GetOrdinal(BaseUnitLabelLbl);
      ScalePos = this.PhdAdoClass.GetOrdinal(ScaleLbl);
    }

    private void setupSqlStatements()
    {
      this.TableName = "Corp.Convention";
      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Case-insensitive linear scan that throws on an empty list. It returns a new, empty struct
    /// when no label matches.
    /// </summary>
    public override CorpConventionStruc findByLabel(CorpConventionStruc idToFind)
    {
      CorpConventionStruc foundStruc = new CorpConventionStruc();

      // The throw separates an unloaded list from a label that is simply absent.
      if (this.workList.Count > 0)
      {
        for (int i = 0; i < this.workList.Count; i++)
        {

          if (this.workList[i].Label.ToLower() == idToFind.Label.ToLower())
          {
            foundStruc = this.workList[i];
            break;
          }
        }
      }
      else
      {
        throw new Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
      }

      return foundStruc;

    }

    protected override void ListAddEventHandler(object sender, CorpConventionStruc data)
    {
      PhdDbEventArgs<CorpConventionStruc> dbArgs;
      dbArgs = new PhdDbEventArgs<CorpConventionStruc>(data, "CorpConventionList");
      evMgr.Fire(CorpConventionEvEnum.CorpConventionListAdded, this, dbArgs);
      this.workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, CorpConventionStruc data)
    {
      PhdDbEventArgs<CorpConventionStruc> dbArgs;
      dbArgs = new PhdDbEventArgs<CorpConventionStruc>(data, "CorpConventionList");
      evMgr.Fire(CorpConventionEvEnum.CorpConventionListChanged, this, dbArgs);

      // A record whose status became Delete is handed to saveToDeleted as it changes.
      if (data.Status == RecordStatus.Delete)
      { this.WorkList.saveToDeleted(data); }

      this.workList.ListDirty = true;

    }

    protected override void ListDeleteEventHandler(object sender, CorpConventionStruc data)
    {
      PhdDbEventArgs<CorpConventionStruc> dbArgs;
      dbArgs = new PhdDbEventArgs<CorpConventionStruc>(data, "CorpConventionList");
      evMgr.Fire(CorpConventionEvEnum.CorpConventionListDeleted, this, dbArgs);
      this.workList.ListDirty = true;
    }

    /// <summary>
    /// Builds the base table schema and also creates unitTable. The unit column order set here is
    /// the one AddConventionUnitRow fills by position.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("CorpConvention");
      buildTableSchema(CorpConventionIdLbl, "int", true);
      buildTableSchema(LabelLbl, "string");
      buildTableSchema(DoNotDeleteLbl, "int");
      buildTableSchema(CorpDefaultLbl, "int");

      unitTable = new DataTable("CorpConventionUnit");

      buildTableSchema(CorpConventionUnitIdLbl, "int", ref unitTable);
      buildTableSchema("ConventionLabel", "string", ref unitTable);
      buildTableSchema(CorpConventionIdLbl, "int", ref unitTable);
      buildTableSchema(CorpProductIdLbl, "int", ref unitTable);
      buildTableSchema(NUnitIdLbl, "int", ref unitTable);
      buildTableSchema(DUnitIdLbl, "int", ref unitTable);
      buildTableSchema("DisplayDecimalPlaces", "int", ref unitTable);
      buildTableSchema("RowAction", "int", ref unitTable);

    }

    /// <summary>
    /// Runs corp.updateDefaultConvention for the given id on its own connection. It doesn't change
    /// CorpDefault in the work list, so the cached values stay as they were read until the list is
    /// reloaded.
    /// </summary>
    public void updateCorpDefault(CorpConventionStruc currStruct)
    {
      Boolean openedHere = false;

      #region add local parameters
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inConventionId", currStruct.CorpConventionId);
      #endregion

      #region Set driver properties(SQL, cmd type)

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.updateDefaultConvention";
      #endregion

      #region Set up try block: execute query

      try
      {
        openedHere = OpenConn();
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception exc)
      {
        CloseConn(openedHere);
        throw (new Exception(exc.Message));
      }
      finally
      {
        CloseConn(openedHere);
      }

      #endregion
    }

    #endregion private virtual and abstarct implementations
  }
}
