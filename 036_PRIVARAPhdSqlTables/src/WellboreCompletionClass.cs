/*
 * Loads and saves the wellbore and completion records of a case through one shared instance built
 * on phdSqlBaseTable. GetByCase calls a stored procedure for the current scenario and the given
 * case, caches the column positions once per read, and fills the inherited work list with one
 * record per row. setAll first deletes removed records. Then, for each changed record, it builds a
 * one-row wellbore table and a one-row completion table and passes both to an upsert procedure,
 * writing new ids back onto inserted records. The two DataTables are built once and reused, and
 * FillDataTables indexes into their column order.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// The constructor is internal, so code outside this assembly reaches the class only through
  /// WellboreCompletionClassInstance; the work list and data access object come from the base
  /// class.
  /// </summary>
  public class WellboreCompletionClass : phdSqlBaseTable<WellboreCompletionStruc> 
  {
    #region Public STATIC INSTANT variables

    /// <summary>
    /// Created when the type is first used; every caller shares this instance, its work list and
    /// its two DataTables.
    /// </summary>
    private static readonly WellboreCompletionClass instance = new WellboreCompletionClass();
    public static WellboreCompletionClass WellboreCompletionClassInstance
    {
      get { return instance; }
    }
    #endregion 

    #region Private Variables

    private object lockObj;
    /// <summary>
    /// Supplies temporary wellbore keys for inserted records, which link each new completion row to
    /// its new wellbore row within one upsert call.
    /// </summary>
    private SequenceGenerator sg;

    /// <summary>
    /// Created on the first save and only emptied on later saves, so the schema is built once.
    /// </summary>
    private DataTable wellboreTable;
    private DataTable completionTable;
    #endregion

    #region public methods

    internal WellboreCompletionClass()
    {
      lockObj = new object();
      sg = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Replaces the work list with the records of caseId and returns the base WorkList.
    /// </summary>
    public phdBaseListCl<WellboreCompletionStruc> GetByCase(int caseId)
    {
      WellboreCompletionStruc struc;
      bool multiConn = false;

      // Held records are cleared before the read, so changes not yet saved through setAll are
      // lost.
      workList.Clear();
      base.PhdAdoClass.clearParameters();
      // The scenario is not a parameter of this method; it is taken from
      // CurrentUserClass.Instance.
      base.PhdAdoClass.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      base.PhdAdoClass.AddInputParameter<int>("inCaseId", caseId);
      base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      base.PhdAdoClass.CmdText = "cases.loadWellBoreCompletions";
      try
      {
        // The value from OpenConn goes back to CloseConn in the finally block, so the connection
        // is released even when reading fails.
        multiConn = OpenConn(false);
        base.PhdAdoClass.ExecuteReader();
        // Must run after ExecuteReader and before the first fillStruct, because fillStruct reads
        // by the positions cached here.
        PrimeOrdinals();
        while (base.PhdAdoClass.Read())
        {
          struc = fillStruct();
          workList.AddFromRead(struc);
        }
      }
      catch (Exception ex)
      {
        // The original error is kept as the inner exception.
        throw new Exception("Unable to load the Wellbore Completions data.", ex);
      }
      finally
      {
        CloseConn(multiConn, false); 
      }

      return base.WorkList;
    }

    /// <summary>
    /// Runs the save on a caller's data access object when one is given, then restores our own. An
    /// empty work list with no pending deletions does nothing.
    /// </summary>
    public override void setAll(IPhdAdo ado)
    {
      if (workList.Count <= 0 && workList.DeletedList.Count <= 0)
        return;
      IPhdAdo saveAdo = base.PhdAdoClass; 
      if (ado != null)
        base.PhdAdoClass = ado;
      try
      {
        setAll(); 
      }
      finally
      {
        base.PhdAdoClass = saveAdo;
      }
    }

    /// <summary>
    /// Sends every pending delete, then every changed record, on one opened connection, and marks
    /// each sent record Clean.
    /// </summary>
    public override void setAll()
    {
      object[] outVals = new object[2];
      bool multiConn = false;
      // The tables are made once on the first save; later saves only empty them.
      if (wellboreTable == null)
        MakeWellboreTable();
      else
        wellboreTable.Rows.Clear();
      if (completionTable == null)
        MakeCompletionTable();
      else
        completionTable.Rows.Clear();

      try
      {
        multiConn = base.OpenConn(true);
        //Lets remove any rows that was added and marked to be deleted
        for (int i = workList.Count - 1; i >= 0; i--)
        {
          // Walking from the end stops RemoveAt from shifting rows that have not been checked yet;
          // records marked Delete that are still in the work list are dropped without a database
          // call.
          if (workList[i].Status == RecordStatus.Delete)
            workList.RemoveAt(i);
        }

        for (int i = 0; i < workList.DeletedList.Count; i++)
        {
          // Only records holding positive wellbore and completion ids get a delete call; the
          // others are just dropped when the list is cleared.
          if ((workList.DeletedList[i].WellboreId > 0) && (workList.DeletedList[i].CompletionId > 0))
            DeleteWellboreCompletion(workList.DeletedList[i]); 
        }
        // Emptied before the upserts run, so a failing upsert does not repeat these deletes on the
        // next save.
        workList.DeletedList.Clear();

        for (int i = 0; i < workList.Count; i++)
        {
          // Clean records are skipped. Example: a list of Clean, Update and Insert records makes
          // two upsert calls, and only the Insert record receives new ids.
          if (workList[i].Status == RecordStatus.Clean)
            continue;
          
          FillDataTables(workList[i]);
          // Guards against a record that put no wellbore row into the table.
          if (wellboreTable.Rows.Count <= 0)
            continue;
          base.PhdAdoClass.clearParameters();
          base.PhdAdoClass.AddTableParameterByType("inWellboreTable", "cases.WellboreType", wellboreTable);
          base.PhdAdoClass.AddTableParameterByType("inCompletionTable", "cases.CompletionType", completionTable);
          // Output order matters: outVals[0] receives the wellbore id and outVals[1] the
          // completion id.
          base.PhdAdoClass.AddOutputParameter<int>("outWellId");
          base.PhdAdoClass.AddOutputParameter<int>("outCompletionId"); 
          base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
          base.PhdAdoClass.CmdText = "cases.upsert_wellboreCompletion";
          // Fills outVals with the two output values; the same array is reused for every record.
          base.PhdAdoClass.ExecuteNonQueryOut(2, outVals); 
          // Only inserts take the returned ids; updates keep the ids they hold, and both end up
          // Clean.
          if (workList[i].Status == RecordStatus.Insert)
          {
            workList[i].Status = RecordStatus.Clean;
            workList[i].WellboreId = (int) outVals[0];
            workList[i].CompletionId = (int) outVals[1]; 
          }
          else
            workList[i].Status = RecordStatus.Clean;
        }
      }
      catch (Exception ex)
      {
        // Records upserted before a failure are already marked Clean when this exception is
        // thrown.
        throw new Exception("Update of Wellbore and Completion data failed.", ex);
      }
      finally
      {
        base.CloseConn(multiConn, true);
      }

    }

    /// <summary>
    /// Calls the delete procedure with the record's case id and wellbore id; the completion id is
    /// not passed.
    /// </summary>
    private void DeleteWellboreCompletion(WellboreCompletionStruc struc)
    {
      base.PhdAdoClass.clearParameters();
      base.PhdAdoClass.AddInputParameter<int>("inCaseId", struc.CaseId);
      base.PhdAdoClass.AddInputParameter<int>("inWellboreId", struc.WellboreId);
      base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      base.PhdAdoClass.CmdText = "cases.deleteWellboreCompletion";
      base.PhdAdoClass.ExecuteNonQuery(); 
    }

    /// <summary>
    /// Empties both tables first, so each upsert call carries exactly one wellbore row and one
    /// completion row for this record.
    /// </summary>
    private void FillDataTables(WellboreCompletionStruc struc)
    {
      if (struc.Status == RecordStatus.Clean)
        return;
      wellboreTable.Rows.Clear();
      completionTable.Rows.Clear();
      DataRow row = wellboreTable.NewRow();
      int key;
      int tempKey = -1;
      // A new record has no wellbore id yet, so the next temporary key is used in its place in the
      // wellbore row and repeated in the completion row's WellboreId column. This ties the two
      // rows together for the upsert. Existing records use their stored id in both places.
      if (struc.Status == RecordStatus.Insert)
      {
        tempKey = sg.NextValue;
        row[0] = tempKey;
        key = tempKey;
      }
      else
      {
        row[0] = struc.WellboreId;
        key = struc.WellboreId;
      }
      // Row indexes follow the column order from MakeWellboreTable, running from 0 for WellboreId
      // to 24 for rowAction.
      row[1] = struc.WellNumber;
      // A null permit is replaced on the record itself, not only in the row.
      if (struc.OriginalPermit == null)
        struc.OriginalPermit = String.Empty;
      row[2] = struc.OriginalPermit;
      row[3] = struc.WellboreApi;
      row[4] = struc.MTD;
      row[5] = struc.MTDDatum;
      row[6] = struc.TVD;
      row[7] = struc.TVDDatum;
      row[8] = struc.PBMTD;
      row[9] = struc.PBMTDDatum;
      row[10] = struc.PBTVD;
      row[11] = struc.PBTVDDatum;
      row[12] = struc.LateralLength;
      row[13] = struc.KBElevation;
      row[14] = struc.GroundElevation;
      row[15] = struc.WellStatus;
      row[16] = struc.SpudDate;
      row[17] = struc.PluggedDate;
      row[18] = struc.SurfaceHoleLatitude;
      row[19] = struc.SurfaceHoleLongitude;
      row[20] = struc.BottomHoleLatitude;
      row[21] = struc.BottomHoleLongitude;
      row[22] = struc.LongLatDatum;
      row[23] = struc.HoleDirection;
      // The record status goes into the rowAction column for the upsert procedure.
      row[24] = struc.Status;
      wellboreTable.Rows.Add(row);

      row = completionTable.NewRow();
      // Indexes follow MakeCompletionTable; CompletionId is sent as the record holds it, for
      // inserts as well.
      row[0] = struc.CompletionId;
      row[1] = key;
      // A record without a positive case id is saved under the current user's case.
      if (struc.CaseId <= 0)
        row[2] = CurrentUserClass.Instance.CurrentCaseId;
      else
        row[2] = struc.CaseId;
      // A null completion API becomes an empty string in the row only; the record keeps its null.
      if (struc.CompletionApi == null)
        row[3] = String.Empty;
      else
        row[3] = struc.CompletionApi;
      row[4] = struc.LowerPerf;
      row[5] = struc.UpperPerf;
      row[6] = struc.TubingDiameter;
      row[7] = struc.FracProppant;
      row[8] = struc.CompletionDate;
      row[9] = struc.ReservoirPressure;
      row[10] = struc.ReservoirTemperature;
      row[11] = struc.Status;
      completionTable.Rows.Add(row);

    }

    /// <summary>
    /// Builds a record from the current reader row by the positions PrimeOrdinals cached; the byte
    /// datum, status and direction columns are cast to their enums.
    /// </summary>
    private WellboreCompletionStruc fillStruct()
    {
      WellboreCompletionStruc struc = new WellboreCompletionStruc();
      struc.WellboreId = base.PhdAdoClass.GetInt32(WellboreCompConst.WellboreIdPos);
      struc.WellNumber = base.PhdAdoClass.GetString(WellboreCompConst.WellNumberPos).Trim();
      struc.OriginalPermit = base.PhdAdoClass.GetString(WellboreCompConst.OriginalPermitPos).Trim();
      struc.WellboreApi = base.PhdAdoClass.GetString(WellboreCompConst.WellboreApiPos).Trim();
      struc.MTD = base.PhdAdoClass.GetDouble(WellboreCompConst.MTDPos);
      struc.MTDDatum = (WellboreDatumEnum) base.PhdAdoClass.GetByte(WellboreCompConst.MTDDatumPos);
      struc.TVD = base.PhdAdoClass.GetDouble(WellboreCompConst.TVDPos);
      struc.TVDDatum = (WellboreDatumEnum) base.PhdAdoClass.GetByte(WellboreCompConst.TVDDatumPos);
      struc.PBMTD = base.PhdAdoClass.GetDouble(WellboreCompConst.PBMTDPos);
      struc.PBMTDDatum = (WellboreDatumEnum) base.PhdAdoClass.GetByte(WellboreCompConst.PBMTDDatumPos);
      struc.PBTVD = base.PhdAdoClass.GetDouble(WellboreCompConst.PBTVDPos);
      struc.PBTVDDatum = (WellboreDatumEnum) base.PhdAdoClass.GetByte(WellboreCompConst.PBTVDDatumPos);
      struc.LateralLength = base.PhdAdoClass.GetDouble(WellboreCompConst.LateralLengthPos);
      struc.KBElevation = base.PhdAdoClass.GetDouble(WellboreCompConst.KBElevationPos);
      struc.GroundElevation = base.PhdAdoClass.GetDouble(WellboreCompConst.GroundElevationPos);
      struc.WellStatus = (WellboreStatusEnum) base.PhdAdoClass.GetByte(WellboreCompConst.WellStatusPos);
      struc.SpudDate = base.PhdAdoClass.GetDateTime(WellboreCompConst.SpudDatePos);
      struc.PluggedDate = base.PhdAdoClass.GetDateTime(WellboreCompConst.PluggedDatePos);
      struc.SurfaceHoleLatitude = base.PhdAdoClass.GetDouble(WellboreCompConst.SurfaceHoleLatitudePos);
      struc.SurfaceHoleLongitude = base.PhdAdoClass.GetDouble(WellboreCompConst.SurfaceHoleLongitudePos);
      struc.BottomHoleLatitude = base.PhdAdoClass.GetDouble(WellboreCompConst.BottomHoleLatitudePos);
      struc.BottomHoleLongitude = base.PhdAdoClass.GetDouble(WellboreCompConst.BottomHoleLongitudePos);
      struc.LongLatDatum = base.PhdAdoClass.GetString(WellboreCompConst.LongLatDatumPos).Trim();
      struc.HoleDirection = (WellHoleDirectionEnum) base.PhdAdoClass.GetByte(WellboreCompConst.HoleDirectionPos);
      struc.LongLatDatum = base.PhdAdoClass.GetString(WellboreCompConst.LongLatDatumPos).Trim();
      struc.CompletionId = base.PhdAdoClass.GetInt32(WellboreCompConst.CompletionIdPos);
      struc.CompletionApi = base.PhdAdoClass.GetString(WellboreCompConst.CompletionApiPos).Trim();
      struc.CaseId = base.PhdAdoClass.GetInt32(WellboreCompConst.CaseIdPos);
      struc.LowerPerf = base.PhdAdoClass.GetInt32(WellboreCompConst.LowerPerfPos);
      struc.UpperPerf = base.PhdAdoClass.GetInt32(WellboreCompConst.UpperPerfPos);
      struc.TubingDiameter = base.PhdAdoClass.GetDouble(WellboreCompConst.TubingDiameterPos);
      struc.FracProppant = base.PhdAdoClass.GetDouble(WellboreCompConst.FracProppantPos);
      struc.CompletionDate = base.PhdAdoClass.GetDateTime(WellboreCompConst.CompletionDatePos);
      struc.ReservoirPressure = base.PhdAdoClass.GetDouble(WellboreCompConst.ReservoirPressurePos);
      struc.ReservoirTemperature = base.PhdAdoClass.GetDouble(WellboreCompConst.ReservoirTemperaturePos);
      return struc;
    }

    /// <summary>
    /// Primes the ordinal for each column. This is to avoid having to retrieve
    /// each oridinal for each record. This is not only for performance
    /// but so we can make changes and not have to chnage this class from table modifications. 
    /// </summary>
    private void PrimeOrdinals()
    {
      // Positions are stored in WellboreCompConst, so they hold for whichever reader ran this
      // last; every name here must appear as a column of the loadWellBoreCompletions result.
      WellboreCompConst.CompletionIdPos = base.PhdAdoClass.GetOrdinal("CompletionId");
      WellboreCompConst.CaseIdPos = base.PhdAdoClass.GetOrdinal("CaseId");
      WellboreCompConst.CompletionApiPos = base.PhdAdoClass.GetOrdinal("CompletionAPI");
      WellboreCompConst.CompletionDatePos = base.PhdAdoClass.GetOrdinal("CompletionDate");
      WellboreCompConst.LowerPerfPos = base.PhdAdoClass.GetOrdinal("LowerPerf");
      WellboreCompConst.UpperPerfPos = base.PhdAdoClass.GetOrdinal("UpperPerf");
      WellboreCompConst.TubingDiameterPos = base.PhdAdoClass.GetOrdinal("TubingDiameter");
      WellboreCompConst.FracProppantPos = base.PhdAdoClass.GetOrdinal("FracProppant");
      WellboreCompConst.ReservoirPressurePos = base.PhdAdoClass.GetOrdinal("ReservoirPressure");
      WellboreCompConst.ReservoirTemperaturePos = base.PhdAdoClass.GetOrdinal("ReservoirTemperature");
      WellboreCompConst.WellboreIdPos = base.PhdAdoClass.GetOrdinal("WellboreId");
      WellboreCompConst.WellNumberPos = base.PhdAdoClass.GetOrdinal("WellNumber");
      WellboreCompConst.OriginalPermitPos = base.PhdAdoClass.GetOrdinal("OriginalPermit");
      WellboreCompConst.WellboreApiPos = base.PhdAdoClass.GetOrdinal("WellboreApi");
      WellboreCompConst.WellStatusPos = base.PhdAdoClass.GetOrdinal("WellStatus");
      WellboreCompConst.SpudDatePos = base.PhdAdoClass.GetOrdinal("SpudDate");
      WellboreCompConst.PluggedDatePos = base.PhdAdoClass.GetOrdinal("PluggedDate");
      WellboreCompConst.MTDPos = base.PhdAdoClass.GetOrdinal("MTD");
      WellboreCompConst.MTDDatumPos = base.PhdAdoClass.GetOrdinal("MTD_Datum");
      WellboreCompConst.TVDPos = base.PhdAdoClass.GetOrdinal("TVD");
      WellboreCompConst.TVDDatumPos = base.PhdAdoClass.GetOrdinal("TVD_Datum");
      WellboreCompConst.PBMTDPos = base.PhdAdoClass.GetOrdinal("PBMTD");
      WellboreCompConst.PBMTDDatumPos = base.PhdAdoClass.GetOrdinal("PBMTD_Datum");
      WellboreCompConst.PBTVDPos = base.PhdAdoClass.GetOrdinal("PBTVD");
      WellboreCompConst.PBTVDDatumPos = base.PhdAdoClass.GetOrdinal("PBTVD_Datum");
      WellboreCompConst.LateralLengthPos = base.PhdAdoClass.GetOrdinal("LateralLength");
      WellboreCompConst.HoleDirectionPos = base.PhdAdoClass.GetOrdinal("HoleDirection");
      WellboreCompConst.KBElevationPos = base.PhdAdoClass.GetOrdinal("KBElevation");
      WellboreCompConst.GroundElevationPos = base.PhdAdoClass.GetOrdinal("GroundElevation");
      WellboreCompConst.SurfaceHoleLatitudePos = base.PhdAdoClass.GetOrdinal("SurfaceHoleLatitude");
      WellboreCompConst.SurfaceHoleLongitudePos = base.PhdAdoClass.GetOrdinal("SurfaceHoleLongitude");
      WellboreCompConst.BottomHoleLatitudePos = base.PhdAdoClass.GetOrdinal("BottomHoleLatitude");
      WellboreCompConst.BottomHoleLongitudePos = base.PhdAdoClass.GetOrdinal("BottomHoleLongitude");
      WellboreCompConst.LongLatDatumPos = base.PhdAdoClass.GetOrdinal("Long_Lat_Datum");
    }
      
    /// <summary>
    /// Defines the 25 wellbore columns in the order FillDataTables indexes them. SQL Server maps
    /// table-valued parameter columns by position, so adding or moving a column means changing
    /// FillDataTables and cases.WellboreType to match.
    /// </summary>
    public void MakeWellboreTable()
    {
      wellboreTable = new DataTable();
      base.PhdAdoClass.buildTableSchema("WellboreId", "int", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("WellNumber", "string", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("OriginalPermit", "string", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("WellBoreAPI", "string", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("MTD", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("MTD_Datum", "byte", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("TVD", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("TVD_Datum", "byte", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("PBMTD", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("PBMTD_Datum", "byte", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("PBTVD", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("PBTVD_Datum", "byte", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("LateralLength", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("KBElevation", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("GroundElevation", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("WellStatus", "byte", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("SpudDate", "DateTime", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("PluggedDate", "DateTime", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("SurfaceHoleLatitude", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("SurfaceHoleLongitude", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("BottomHoleLatitude", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("BottomHoleLongitude", "double", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("Long_Lat_Datum", "string", ref wellboreTable);
      base.PhdAdoClass.buildTableSchema("HoleDirection", "byte", ref wellboreTable);
      // rowAction receives the record status written at index 24.
      base.PhdAdoClass.buildTableSchema("rowAction", "int", ref wellboreTable);
    }

    /// <summary>
    /// Defines 12 columns in the order FillDataTables indexes them: the CompletionId, the
    /// WellboreId link to the wellbore row, the CaseId, the completion details, and rowAction at
    /// index 11, all passed as cases.CompletionType.
    /// </summary>
    public void MakeCompletionTable()
    {
      completionTable = new DataTable();
      base.PhdAdoClass.buildTableSchema("CompletionId", "int", ref completionTable);
      base.PhdAdoClass.buildTableSchema("WellboreId", "int", ref completionTable);
      base.PhdAdoClass.buildTableSchema("CaseId", "int", ref completionTable);
      base.PhdAdoClass.buildTableSchema("CompletionAPI", "string", ref completionTable);
      base.PhdAdoClass.buildTableSchema("LowerPerf", "int", ref completionTable);
      base.PhdAdoClass.buildTableSchema("UpperPerf", "int", ref completionTable);
      base.PhdAdoClass.buildTableSchema("TubbingDiameter", "double", ref completionTable);
      base.PhdAdoClass.buildTableSchema("FracPropant", "double", ref completionTable);
      base.PhdAdoClass.buildTableSchema("CompletionDate", "DateTime", ref completionTable);
      base.PhdAdoClass.buildTableSchema("ReservoirPressure", "float", ref completionTable);
      base.PhdAdoClass.buildTableSchema("ReservoirTemperature", "float", ref completionTable);
      base.PhdAdoClass.buildTableSchema("rowAction", "int", ref completionTable);
    }

    #endregion
  }
}
