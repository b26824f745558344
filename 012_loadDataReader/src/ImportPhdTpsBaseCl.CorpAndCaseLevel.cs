/*
 * Imports a phd/phz source into the database in two phases, each made of loader objects built with
 * the shared iAdo connection, a source path (phdname or ModelPath) and this importer.
 * importCorpLevel checks the source version, clears shared queues, loads corporate reference data
 * in a fixed order and returns ProjectID. ImportCaseLevel then reads the state that phase leaves
 * behind (ScenID, ProjectID, ModelPath and the product queue) and runs the case-level loaders.
 * Failures go to the global UserErrorQ through LogError, and step timings go to TimerQ through
 * LogTime when TimerOn is set. GlobAbortImport is the shared flag that stops the case phase.
 */
#pragma warning disable 1591


namespace loadDataReader {

using System;
using Clarion;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

public partial class ImportPhdTpsBaseCl
{
  /// <summary>
  /// Runs the corporate phase. It returns 0 when the version file cannot be read, when the version
  /// is too low, or when TestOnly is set. Otherwise it returns ProjectID as the project loader left
  /// it. An exception inside the main try is not rethrown: it adds one UserErrorQ entry, the
  /// remaining loaders are skipped, and ProjectID is still returned.
  /// </summary>
  [NonProc]
  public int importCorpLevel()
  {
    RsvClassClass rsvcls;
    conventionClass conven;
    RsvCategoryClass rsvcat;

    IdCodesCl IdCodes_Loader;

    ProdName_FileCl ProdNames_Loader;

    Arc_FileCl QualCheck_Loader;

    Tit_FileCl ProjProj_Loader;

    Grp_FileCl Partner_Loader;

    InvCategory_FileCl InvCats_Loader;

    // Holds the name of the step currently running, so the final catch can say which loader
    // failed.
    ClaString tmpstr = new ClaString(ClaString.EStringKind.Max341);


    ConvUnit_FileCl ConvUnits_Loader;

    Unit_FileCl Unit_Loader;

    Msc_FileCl MiscFile_Loader;

    Template_FileCl Template_Loader;

    TplProd_FileCl TplProd_Loader;

    Eco_FileCl Econ_Loader;

    TplIdCode_FileCl ModelIdCodes_Loader;

    Ver_FileCl VersionNum_Loader;

    double PhzVersion = 0;

    try
    {
      VersionNum_Loader = new Ver_FileCl(iAdo, phdname);
      PhzVersion = VersionNum_Loader.Import();

      // Any version below 2.9, for example 2.8, ends the import before any queue is cleared. That
      // failure is shown with MESSAGE rather than being queued.
      if (PhzVersion < 2.9)
      {
        RTLProcs.MESSAGE("Must be version 2.9 or later phz or phd file.");
        return 0;
      }
    }
    catch (Exception ex)
    {
      RTLProcs.MESSAGE("Unable to open version file: " + ex.Message);
      return 0;
    }
    // These queues are emptied before loading, so entries from an earlier run do not mix with this
    // one.
    RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CaseCashTempQ);
    RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_IDValsQ);
    RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_UserErrorQ);

    // TestOnly loads only the product names and returns 0. It skips the status, timing and every
    // other loader.
    if (TestOnly)
    {
      ProdNames_Loader = new ProdName_FileCl(iAdo, phdname, this);
      ProdNames_Loader.Import();
      return 0;
    }
    // LogTime measures each interval from PrevTime, so the first logged step counts from here.
    StartTime = DateTime.Now;
    PrevTime = DateTime.Now;

    writestatus(8);

    // Stores TODAY's value followed directly by CLOCK's value, with no separator between them.
    ImportTime.AssignString(RTLProcs.TODAY().ToString() + RTLProcs.CLOCK());


    // The command timeout is in seconds, so 6000 allows 100 minutes per command.
    iAdo.Command.CommandTimeout = 6000;

    buildLDTable();

    writestatus(9);

    // These helpers run outside any try, so their exceptions reach the caller instead of
    // UserErrorQ.
    LoadCorpDeckTypes();
    LoadConvertUnits();
    // GetUniqueLabels is called again after InvCats and after the static-variable step. Keep those
    // calls in their places when reordering loaders.
    GetUniqueLabels();
    LoadCorpUnit();
    LoadCorpStream();
    LoadCorpCurr();
    writestatus(10);


    if (RTLSupport.StringNotEqual(RTLProcs.CLIP(ScenarioName), "") &&
      TestOnly == false)
    {
      SetCorpScen();
    }

    // A ScenID of 0 or less becomes 1. ScenID is passed on to the case and history loaders in
    // ImportCaseLevel.
    if (ScenID < 1)
      ScenID = 1;

    try
    {
      tmpstr.AssignString("ProdName");
      ProdNames_Loader = new ProdName_FileCl(iAdo, phdname, this);
      ProdNames_Loader.Import();


      // Zero or one product after the product load counts as a failure. The exception jumps to the
      // catch below and skips every later corporate loader.
      if (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ProductNameQ) <= 1)
        throw new Exception("Error loading products from version 2.10 file. Check file for errors.");

      tmpstr.AssignString("Units");
      Unit_Loader = new Unit_FileCl(iAdo, phdname, this);
      Unit_Loader.Import();

      tmpstr.AssignString("MiscFile");
      MiscFile_Loader = new Msc_FileCl(iAdo, phdname, this);
      MiscFile_Loader.Import();

      tmpstr.AssignString("Econ");
      Econ_Loader = new Eco_FileCl(iAdo, phdname, this);
      Econ_Loader.Import();

      tmpstr.AssignString("rsvCat");
      rsvcat = new RsvCategoryClass(iAdo, phdname, this);
      rsvcat.Import();

      tmpstr.AssignString("rsvCl");
      rsvcls = new RsvClassClass(iAdo, phdname, this);
      rsvcls.Import();

      tmpstr.AssignString("convention");
      conven = new conventionClass(iAdo, phdname, this);
      conven.Import();

      tmpstr.AssignString("ConvUnits");
      ConvUnits_Loader = new ConvUnit_FileCl(iAdo, phdname, this);
      ConvUnits_Loader.Import();

      // Runs after the convention and conversion-unit loaders have finished.
      LoadConvAndConvUnits();

      tmpstr.AssignString("InvCats");
      InvCats_Loader = new InvCategory_FileCl(iAdo, phdname, this);
      InvCats_Loader.Import();

      GetUniqueLabels();

      tmpstr.AssignString("IdCodes");
      IdCodes_Loader = new IdCodesCl(iAdo, phdname, this);
      IdCodes_Loader.Import();

      tmpstr.AssignString("LoadCorpStat");
      LoadCorpStaticVariable();


      GetUniqueLabels();

      tmpstr.AssignString("LoadCashTempFolders");

      tmpstr.AssignString("TempFile");
      // The template loaders read from ModelPath as it stood on entry. The projproj step below can
      // replace ModelPath through its ref parameter.
      Template_Loader = new Template_FileCl(iAdo, ModelPath, this);
      Template_Loader.Import();

      tmpstr.AssignString("TempProds");
      TplProd_Loader = new TplProd_FileCl(iAdo, ModelPath, this);
      TplProd_Loader.Import();

      tmpstr.AssignString("Partners");
      Partner_Loader = new Grp_FileCl(iAdo, phdname, this);
      Partner_Loader.Import();

      tmpstr.AssignString("Quals");
      QualCheck_Loader = new Arc_FileCl(iAdo, phdname, this);
      QualCheck_Loader.Import();
      // Runs straight after the qualification loader.
      GetQualIds();

      LoadLinkedScenarios();

      tmpstr.AssignString("projproj");
      ProjProj_Loader = new Tit_FileCl(iAdo, phdname, this);
      // ModelPath and ProjectID are passed by ref and may be replaced. The resulting ProjectID is
      // then published globally, and TplStatVar below reads from the possibly updated ModelPath.
      ProjProj_Loader.Import(new ClaString(ProjectName, ClaString.EStringKind.Max341), ref ModelPath, ref ProjectID);
      GlobalFileDefine.ProjProjectId = ProjectID;

      tmpstr.AssignString("TplStatVar");
      ModelIdCodes_Loader = new TplIdCode_FileCl(iAdo, ModelPath, this);
      ModelIdCodes_Loader.Import();
    }
    catch (Exception ex)
    {
      // Case id 0 marks an error that is not tied to a case. Example text: "Major Error loading
      // corp data in Units : <exception message>".
      GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
      GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Major Error loading corp data in " + (string)tmpstr + " : " + ex.Message);
      RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
    }
    // Also reached after a caught error, so a nonzero result does not prove that every corporate
    // loader ran.
    return ProjectID;
  }

  /// <summary>
  /// Reads two SQL Server Buffer Manager counters through QuerySingleValue and writes each one,
  /// prefixed by the caller's text, to the warning queue with case id 0. The LIKE pattern matches
  /// both default and named-instance object names. The tab characters keep WHERE and AND apart from
  /// their conditions.
  /// </summary>
  [NonProc]
  void LogMemoryPressure([ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString when)
  {
    // The value parameter is copied into a local Max341 string, a pattern repeated in every method
    // here.
    ClaString localwhen = new ClaString((string)when, false, ClaString.EStringKind.Max341);

    string query = "SELECT cast([cntr_value] AS INT) FROM sys.dm_os_performance_counters WHERE" +
      "\t[object_name] LIKE '%Buffer Manager%'" +
      "\tAND [counter_name] = 'Page life expectancy'";

    int page_life = QuerySingleValue(query);

    LogWarn(0, new ClaString((string)localwhen + ": SQL Page Life Expectancy = " + page_life, ClaString.EStringKind.Max341));

    query = "SELECT CAST([cntr_value] AS INT) FROM sys.dm_os_performance_counters WHERE" +
                  "\t[object_name] LIKE '%Buffer Manager%' AND [counter_name] = 'Buffer cache hit ratio'";

    int buffer_hit = QuerySingleValue(query);

    LogWarn(0, new ClaString((string)localwhen + " : Buffer cache hit ratio = " + buffer_hit, ClaString.EStringKind.Max341));


  }

  /// <summary>
  /// Adds the "Major error in " prefix and passes lseid 0, so the current lsedata record's lse_id
  /// becomes the case id.
  /// </summary>
  [NonProc]
  void LogError([ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString errmsg)
  {
    var localerrmsg = new ClaString((string)errmsg, false, ClaString.EStringKind.Max341);
    LogError(0, new ClaString("Major error in " + (string)localerrmsg, ClaString.EStringKind.Max341));
  }

  /// <summary>
  /// When StringContains reports "memory pressure" in the message, the SQL memory counters are
  /// logged as warnings first. An lseid of 0 or less falls back to the lse_id of the current
  /// lsedata record. With TimerOn, the current activity is appended: "Units : timeout" during
  /// activity "CorpData" becomes "Units : timeout : CorpData".
  /// </summary>
  [NonProc]
  public void LogError(int lseid, [ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString errmsg)
  {
    var localerrmsg = new ClaString((string)errmsg, false, ClaString.EStringKind.Max341);
    ClaString tmpstr = new ClaString(ClaString.EStringKind.Max341);
    int localClaLseId = 0;

    if (StringContains(new ClaString("memory pressure", ClaString.EStringKind.Max341), localerrmsg))
    {
      LogMemoryPressure(new ClaString("Memory Pressure Error", ClaString.EStringKind.Max341));
    }

    if (lseid <= 0)
    {
      localClaLseId = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
    }
    else
    {
      localClaLseId = lseid;
    }

    tmpstr.AssignString(localerrmsg);

    if (TimerOn)
    {
      tmpstr.AssignString((string)tmpstr + " : " + (string)GlobalFileDefine.CurrentActivity);
    }

    GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = localClaLseId;
    GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString(tmpstr);
    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
  }
  /// <summary>
  /// Unlike LogError, this has no lseid fallback: 0 is stored as given, and no activity suffix is
  /// added.
  /// </summary>
  [NonProc]
  public void LogWarn(int lseid, [ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString errmsg)
  {
    var localerrmsg = new ClaString((string)errmsg, false, ClaString.EStringKind.Max341);

    int localClaLseId = 0;
    localClaLseId = lseid;

    GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.casecaseid = localClaLseId;
    GlobalFileDefine.__CLA_CVar_UserWarnQ.__CLA_RECORD.errstr.AssignString(localerrmsg);
    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserWarnQ);
  }
  /// <summary>
  /// Always records the activity name, which LogError appends when TimerOn is set. With TimerOn it
  /// also queues "name,seconds" for the time since PrevTime, formatted with ClaCulture. Example:
  /// PrevTime 10:00:00 and now 10:00:02.5 give "cases,2.5".
  /// </summary>
  [NonProc]
  void LogTime([ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString fromtxt)
  {
    var localfromtxt = new ClaString((string)fromtxt, false, ClaString.EStringKind.Max341);
    TimeSpan ts = new TimeSpan();

    GlobalFileDefine.CurrentActivity.AssignString(localfromtxt);
    if (TimerOn)
    {

      ts = DateTime.Now - PrevTime;
      PrevTime = DateTime.Now;

      __CLA_CVar_TimerQ.__CLA_RECORD.timestr.AssignString((string)localfromtxt + "," + ts.TotalSeconds.ToString(RTLSupport.ClaCulture));
      __CLA_CVar_TimerQ.__CLA_RECORD.timespan = ts;
      RTLProcs.ADD(__CLA_CVar_TimerQ);
    }
  }

  /// <summary>
  /// Builds a running total per label in TimeCumQ. A call with start true marks a start, and a
  /// later call with start false adds the elapsed time. If the buffer already holds the label, no
  /// lookup is done. Otherwise the label is looked up by key and added with zero totals when it is
  /// missing.
  /// </summary>
  [NonProc]
  public void LogTimeCum([ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString fromtxt, bool start)
  {
    var localfromtxt = new ClaString((string)fromtxt, false, ClaString.EStringKind.Max341);
    TimeSpan ts = new TimeSpan();

    GlobalFileDefine.CurrentActivity.AssignString(localfromtxt);
    if (TimerOn)
    {
      if (RTLSupport.StringNotEqual((string)__CLA_CVar_TimeCumQ.__CLA_RECORD.timestr, (string)localfromtxt))
      {
        __CLA_CVar_TimeCumQ.__CLA_RECORD.timestr.AssignString(localfromtxt);
        RTLProcs.GET(__CLA_CVar_TimeCumQ, new int[] { 1 });
        // A nonzero ERRORCODE means the label was not found, so a fresh entry is added. Its
        // StartTime is now, so a stop call without a prior start adds almost nothing.
        if (RTLSupport.CastNumToBool((double)(RTLProcs.ERRORCODE())))
        {
          __CLA_CVar_TimeCumQ.__CLA_RECORD.timestr.AssignString(localfromtxt);
          __CLA_CVar_TimeCumQ.__CLA_RECORD.StartTime = DateTime.Now;
          __CLA_CVar_TimeCumQ.__CLA_RECORD.timespan = TimeSpan.Zero;
          __CLA_CVar_TimeCumQ.__CLA_RECORD.totsec = 0;
          RTLProcs.ADD(__CLA_CVar_TimeCumQ);
        }
      }

      if (start == true)
      {
        __CLA_CVar_TimeCumQ.__CLA_RECORD.StartTime = DateTime.Now;
      }
      else
      {
        ts = (DateTime.Now - __CLA_CVar_TimeCumQ.__CLA_RECORD.StartTime);
        __CLA_CVar_TimeCumQ.__CLA_RECORD.timespan = __CLA_CVar_TimeCumQ.__CLA_RECORD.timespan + ts;
      }

      // Whole seconds, truncated: a total of 3.9 s is stored as 3.
      __CLA_CVar_TimeCumQ.__CLA_RECORD.totsec = (int)__CLA_CVar_TimeCumQ.__CLA_RECORD.timespan.TotalSeconds;

      // Writes the updated buffer back to its queue entry.
      RTLProcs.PUT(__CLA_CVar_TimeCumQ);
    }
  }


  /// <summary>
  /// Runs the case-level loaders in a fixed order. Most steps log their exception and carry on. The
  /// import stops early if GlobAbortImport is already set on entry, if the case load fails, if the
  /// forecast load fails while TimerOn is off, or if the flag is set at the check before test data.
  /// </summary>
  [NonProc]
  public void ImportCaseLevel()
  {
    CaseClass c = null;
    ModProdVal_FileCl ModelProds_Loader = null;
    Bas_FileCl BaseStruc_Loader = null;
    ModSegment_FileCl ModelSegs_Loader = null;
    For_FileCl Forecast_Loader = null;
    IdCodeValuesCl IDvalues_Loader = null;
    Zon_FileCl Zone_Loader = null;
    Own_FileCl Ownership_Loader = null;
    Grf_FileCl Graph_Loader = null;
    Com_FileCl Comment_Loader = null;
    Dat_FileCl CumHist_Loader = null;
    Cum_FileCl PreCum_Loader = null;
    LseProdVal_FileCl Lpv_Loader = null;
    LseSegment_FileCl Lsg_Loader = null;
    Test_FileCl Test_Loader = null;
    Inv_FileCl Investment_Loader = null;
    LSE_FileCl GrpList_Loader = null;
    Adj_FileCl BusPartAdj_Loader = null;
    Rpg_FileCl Group_Loader = null;
    Rpl_FileCl ChildList_Loader = null;
    GTit_FileCl GraphTitle_Loader = null;
    Gravity_FileCl Grav_Loader = null;

    ClaString tmpstr = new ClaString(ClaString.EStringKind.Max341);
    int Counter = 0;

    if (GlobalFileDefine.GlobAbortImport)
    {
      LogError(new ClaString("Corporate or Project data. Ending import.", ClaString.EStringKind.Max341));
      return;
    }

    // The loop walks backward so a DELETE does not shift positions not yet visited. For example,
    // with 5 records, deleting record 3 leaves records 1 and 2 where they were. Only products with
    // CorpProductId 0 are removed.
    Counter = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ProductNameQ);
    for (; Counter >= 1; Counter += -1)
    {
      RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, Counter);
      if (RTLProcs.ERRORCODE() == 0)
      {
        if (GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId == 0)
        {
          RTLProcs.DELETE(GlobalFileDefine.__CLA_CVar_ProductNameQ);
        }
      }
    }

    tmpstr.AssignString("idValues");
    // One loader is used twice: LoadIDCodeQ runs here, and LoadData plus Import run after the
    // forecasts.
    IDvalues_Loader = new IdCodeValuesCl(iAdo, phdname, this);

    try
    {
      IDvalues_Loader.LoadIDCodeQ();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    // This interval runs from the last PrevTime, set in importCorpLevel or by an earlier LogTime,
    // so it can include the whole corporate phase.
    LogTime(new ClaString("CorpData", ClaString.EStringKind.Max341));



    try
    {
      tmpstr.AssignString("GrpList");
      GrpList_Loader = new LSE_FileCl(iAdo, phdname, this);
      GrpList_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    // Logged even after a failure. tmpstr keeps the failed step's name, which also becomes the
    // current activity.
    LogTime(tmpstr);



    writestatus(20);

    try
    {
      tmpstr.AssignString("cases");
      c = new CaseClass(iAdo, phdname, this);
      c.Import(ScenID, ProjectID);
    }
    catch (Exception ex)
    {
      // A case load failure sets the abort flag and leaves before SetupIncrementals and every
      // later step.
      GlobalFileDefine.GlobAbortImport = true;
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
      if (GlobalFileDefine.GlobAbortImport == true)
      {
        LogError(new ClaString("Cases, please correct and restart import.", ClaString.EStringKind.Max341));
        return;
      }

    }

    LogTime(tmpstr);
    // Paired with SetupIncrementals(false) after test data. The early returns at the forecast step
    // and at the fatal check skip that closing call.
    SetupIncrementals(true);

    writestatus(40);

    try
    {
      tmpstr.AssignString("ownership");
      Ownership_Loader = new Own_FileCl(iAdo, phdname, this);
      Ownership_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("AdjOwn");
      BusPartAdj_Loader = new Adj_FileCl(iAdo, phdname, this);
      BusPartAdj_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("Groups");
      Group_Loader = new Rpg_FileCl(iAdo, phdname, this);
      Group_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    writestatus(50);

    try
    {
      tmpstr.AssignString("MonHist");
      CumHist_Loader = new Dat_FileCl(iAdo, phdname, this);
      CumHist_Loader.Import(ScenID, ProjectID);
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    writestatus(60);
    // The loader is built outside the try, so an exception from its constructor goes to the
    // caller. The same holds for the Lsg and Lpv loaders below.
    tmpstr.AssignString("forcasts");
    Forecast_Loader = new For_FileCl(iAdo, phdname, this);

    try
    {
      Forecast_Loader.Import(ProjectID);
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
      // With TimerOn, a forecast failure clears the abort flag and the import continues. Without
      // TimerOn, it sets the flag and returns.
      if (TimerOn)
      {
        GlobalFileDefine.GlobAbortImport = false;
      }
      else
      {
        GlobalFileDefine.GlobAbortImport = true;
      }
      if (GlobalFileDefine.GlobAbortImport == true)
      {
        LogError(new ClaString("Forcasts, please correct and restart import.", ClaString.EStringKind.Max341));
        return;
      }
    }

    LogTime(tmpstr);

    writestatus(70);

    try
    {
      tmpstr.AssignString("idValues");
      IDvalues_Loader.LoadData();
      IDvalues_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    writestatus(80);

    // The segment loader is split: LoadLPLQ runs here, and LoadData plus Import run only after the
    // model products and model segments have loaded.
    Lsg_Loader = new LseSegment_FileCl(iAdo, phdname, this);
    try
    {
      tmpstr.AssignString("Lsg_used");
      Lsg_Loader.LoadLPLQ();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("ModEsc");
      // Reads the model base structure from ModelPath, passing OrigModPath, and drops the
      // reference right after.
      BaseStruc_Loader = new Bas_FileCl(iAdo, ModelPath, this);
      BaseStruc_Loader.GetEscTypes(OrigModPath);
      BaseStruc_Loader = null;
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    // LoadData runs before the model loaders and Import runs after them. Keep the loaders between
    // them in place.
    Lpv_Loader = new LseProdVal_FileCl(iAdo, phdname, this);
    try
    {
      tmpstr.AssignString("Lpv");
      Lpv_Loader.LoadData();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("models");
      ModelProds_Loader = new ModProdVal_FileCl(iAdo, ModelPath, this);
      ModelProds_Loader.Import(ScenID, ProjectID, OrigModPath);
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("modelsegs");
      ModelSegs_Loader = new ModSegment_FileCl(iAdo, ModelPath, this);
      ModelSegs_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("Lpv_Import");
      Lpv_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("Lsg");
      Lsg_Loader.LoadData();
      Lsg_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("Investments");
      Investment_Loader = new Inv_FileCl(iAdo, phdname, this);
      Investment_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("PreCums");
      PreCum_Loader = new Cum_FileCl(iAdo, phdname, this);
      PreCum_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("zones");
      Zone_Loader = new Zon_FileCl(iAdo, phdname, this);
      Zone_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("gravity");
      Grav_Loader = new Gravity_FileCl(iAdo, phdname, this);
      Grav_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("graphs");
      Graph_Loader = new Grf_FileCl(iAdo, phdname, this);
      Graph_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("graphsComments");
      Comment_Loader = new Com_FileCl(iAdo, phdname, this);
      Comment_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("GraphTitles");
      GraphTitle_Loader = new GTit_FileCl(iAdo, phdname, this);
      GraphTitle_Loader.Import();
      // Runs only when the graph titles load without an exception.
      writestatus(15);
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    try
    {
      tmpstr.AssignString("ChildCases");
      ChildList_Loader = new Rpl_FileCl(iAdo, phdname, this);
      ChildList_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    // The last chance to stop before test data. At this point tmpstr is always "ChildCases", so
    // the text reads "ChildCases: Fatal error. Restart import.".
    if (GlobalFileDefine.GlobAbortImport == true)
    {
      LogError(new ClaString((string)tmpstr + ": Fatal error. Restart import.", ClaString.EStringKind.Max341));
      return;
    }

    try
    {
      tmpstr.AssignString("testdata");
      Test_Loader = new Test_FileCl(iAdo, phdname, this);
      Test_Loader.Import();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);

    writestatus(90);
    SetupIncrementals(false);

    try
    {
      tmpstr.AssignString("CheckQualProd");
      // The final step, run after the incremental setup is closed.
      CheckQualProd();
    }
    catch (Exception ex)
    {
      LogError(new ClaString((string)tmpstr + " : " + ex.Message, ClaString.EStringKind.Max341));
    }

    LogTime(tmpstr);
  }

  /// <summary>
  /// Resolves a static-variable label to its corporate id. The label comes from GetIdLabel when
  /// lblnum is above 0, otherwise from strval, and a blank label returns 0. Lookup goes first to
  /// the queue, keyed by the uppercased label, then to the service by the clipped label, and
  /// finally inserts a new record. Only inserted records enter the queue, so an id found through
  /// the service is fetched from it again on each call.
  /// </summary>
  [NonProc]
  public int GetCorpStaticVariableId(int lblnum, [ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString strval, int CashForm, int NumType)
  {
    var localstrval = new ClaString((string)strval, false, ClaString.EStringKind.Max341);
    int retval = 0;
    ClaString errstr = new ClaString(ClaString.EStringKind.Max341);
    ClaString lblstr = new ClaString(ClaString.EStringKind.Max341);
    CorpStaticVarClass corpStatService = CorpStaticVarClass.CorpStaticVarClassInstance;
    CorpStaticVariableStruc item = new CorpStaticVariableStruc();
    int tid = 0;

    tid = 0;
    retval = 0;

    if (lblnum > 0)
      lblstr.AssignString(GetIdLabel(lblnum));
    else
      lblstr.AssignString(localstrval);

    if (RTLSupport.StringNotEqual(RTLProcs.CLIP((string)lblstr), ""))
    {

      // Clears the buffer so fields not set below are blank when a new entry is added.
      RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__GetRecord());
      GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)lblstr)));

      RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ, new int[] { 2 });

      if (!RTLSupport.CastNumToBool((double)RTLProcs.ERRORCODE()))
      {
        retval = GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId;
      }
      else
      {


        item = corpStatService.getByLabel(RTLProcs.CLIP((string)lblstr));

        if (item.CorpStaticVariableId > 0)
        {
          tid = item.CorpStaticVariableId;
        }

        else
        {
          item.Status = RecordStatus.Insert;
          // Any nonzero CashForm becomes true; NumType is cast directly to StaticVarTypeEnum.
          item.IsCashFormula = RTLSupport.CastNumToBool((double)CashForm);
          item.Label = RTLProcs.CLIP((string)lblstr);
          item.TypeOf = (StaticVarTypeEnum)NumType;

          corpStatService.setById(item);
          // The id is read back from item after setById. If it is still 0, that 0 is cached in the
          // queue and returned.
          tid = item.CorpStaticVariableId;

          // The cache key is uppercased: label "Gross" is stored under "GROSS", so later calls
          // match it in any letter case.
          GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP((string)lblstr)));
          GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.IsCashFormula = CashForm;
          GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId = tid;
          GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.NumType = NumType;
          RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ);
        }

        retval = tid;
      }
    }

    if (retval == 0)
    {
      errstr.AssignString(lblnum + " : " + retval);
    }
    return retval;
  }

  /// <summary>
  /// Sends a delete to the service with only Label and Status set. The cached queue entry is not
  /// touched, so GetCorpStaticVariableId can still return the old id for that label.
  /// </summary>
  [NonProc]
  void DelCorpStaticVariablebyLabel([ClaType(EClaType.String), ParamType(EParamType.Val)] ClaString label)
  {
    var locallabel = new ClaString((string)label, false, ClaString.EStringKind.Max341);
    CorpStaticVarClass corpStatService = CorpStaticVarClass.CorpStaticVarClassInstance;
    CorpStaticVariableStruc d = new CorpStaticVariableStruc();

    d.Status = RecordStatus.Delete;
    d.Label = (string)locallabel;

    corpStatService.setById(d);
  }
}

}
#pragma warning restore 1591
