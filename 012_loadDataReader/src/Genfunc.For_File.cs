/*
 * Holds the state for one import run and drives it from start to finish. The constructor names the
 * backing record after a supplied path and keeps the parent import object, which supplies
 * connection details and SQL helpers. Import clears the per-run queues and flags, builds tables,
 * optionally opens the eco engine, and runs the load, phase, qualifier, table, well-count and
 * formula steps in a fixed order. It then closes the engine, runs conversion checks and rescales
 * the segment lengths of the segments this run created.
 */
using System;
using Clarion;
using System.Data;
using EcoIface;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace loadDataReader
{
  public partial class For_FileCl : claTableClass
  {
    [ClaOffset(1)] public System.Data.DataTable CaseProjectionQualifier;
    [ClaOffset(2)] public System.Data.DataTable ModelProjection;
    [ClaOffset(3)] public System.Data.DataTable CaseProductProjection;
    [ClaOffset(4)] public System.Data.DataTable ModelProjSegment;
    [ClaOffset(5)] public System.Data.DataTable CaseProductFormula;
    [ClaOffset(6)] public System.Data.DataTable ModelProjSchedSegment;
    [ClaOffset(7)] public System.Data.DataTable ModelProjDeckSegment;
    [ClaOffset(8)] public System.Data.DataTable CaseProductStream;
    [ClaOffset(9)] public System.Data.DataTable CaseProduct;
    [ClaOffset(10)] public System.Data.DataTable CasePhase;
    [ClaOffset(11)] public System.Data.DataTable CaseBasis;
    [ClaOffset(12)] public System.Data.DataTable MM_CaseCashTemplate;
    [ClaOffset(13)] public System.Data.DataTable SchedExp;
    [ClaOffset(14)] public System.Data.DataTable impconvprod;
    [ClaOffset(15)] public System.Data.DataTable MM_CorpStatVarCaseProjQualifier;
    [ClaOffset(16)] public int CurveSubtraction;
    [ClaOffset(17)] public int LiquidsPcode;
    /// <summary>
    /// Fixed pool of 100 entries, each built in __CLA___ClaInit so none starts null; NumForGCount
    /// tracks how many are in use and starts at 0.
    /// </summary>
    [FieldValueTypeAttribute(EFieldValueType.AREF)][ClaOffset(18),ArrDimsAttribute(100)] public NumForG[] __CLA_CVar_NumForG;
    [ClaOffset(25)] public int NumForGCount;
    [ClaOffset(26)] public int specialfunc;
    [ClaOffset(27)] public string ProdsInForm;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(28)] public pif __CLA_CVar_pif;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(31)] public CashFormQ __CLA_CVar_CashFormQ;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(45)] public ProdFormQ __CLA_CVar_ProdFormQ;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(51)] public CaseProductQueue __CLA_CVar_CaseProductQueue;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(59)] public CorpProductQ __CLA_CVar_CorpProductQ;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(63)] public casetempq __CLA_CVar_casetempq;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(67)] public cpqdoneq __CLA_CVar_cpqdoneq;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(71)] public casephaseq __CLA_CVar_casephaseq;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(76)] public flattq __CLA_CVar_flattq;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(81)] public RFSumQ __CLA_CVar_RFSumQ;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(86)] public cpsq __CLA_CVar_cpsq;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(92)] public indq __CLA_CVar_indq;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(101)] public ModPhaseQ __CLA_CVar_ModPhaseQ;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(107)] public qualifierprojs __CLA_CVar_qualifierprojs;
    [FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(113)] public scaleq __CLA_CVar_scaleq;
    [ClaOffset(119)] public bool HasInitBP;
    [ClaOffset(120)] public bool RFSum;
    [ClaOffset(121)] public bool HasTF;
    [ClaOffset(122)] public bool InBPForm;
    [ClaOffset(123)] public int CurLease;
    [ClaOffset(124)] public int CurFormProd;
    [ClaOffset(125)] public bool CurArcHasForRec;
    [ClaOffset(126)] public bool FlatProjError;
    [ClaOffset(127)] public int ukoil;
    [ClaOffset(128)] public int ukgas;
    [ClaOffset(129)] public int ModelNum;
    [ClaOffset(130)] public int highestphaseconfig;
    [ClaOffset(131)] public int ThisPCode;
    [ClaOffset(132)] public int nglyieldpcode;
    [ClaOffset(133)] public int nglyieldcorpprod;
    /// <summary>
    /// Parent import object, set once in the constructor; Import reads connection settings,
    /// SkipEco, SrvName and DBName from it and sends SQL through it, so it must be set before
    /// Import is called.
    /// </summary>
    [ClaOffset(134)] public ImportPhdTpsBaseCl par;
    [ClaOffset(134)] public int newpos;
    [ClaOffset(135)] public int prodvaltype;
    [ClaOffset(136)] public int ScalefactorValue;
    [ClaType(EClaType.CString)][FieldValueTypeAttribute(EFieldValueType.SELF)][ClaOffset(137)] public ClaString SaveModelName;
    [ClaOffset(138)] public int SaveSegment;
    [ClaOffset(139)] public PRIVARA.PHD.EcoEngine.CaseEco eco;
    [FieldValueTypeAttribute(EFieldValueType.SELF), ClaType(EClaType.CString)]
    [ClaOffset(139)] public ClaString dbgstr;

    public For_FileCl(IPhdAdo iAdo, [ClaType(EClaType.CString)][ParamType(EParamType.ZSTRING)] ClaString __CLA_phdname__CLA_ID_28, ImportPhdTpsBaseCl mpar) : base(iAdo, GlobalFor_FileCl.__CLA_CVar_For_File, GlobalFor_FileCl.__CLA_CVar_For_File.ID)
    {
    __CLA___ClaInit();
    {{
    ClaString __CLA_phdname__CLA_ID_28_1 = new ClaString(__CLA_phdname__CLA_ID_28);
    // The record name is the clipped path with "\!ForCast" appended, so trailing blanks in the
    // path do not end up inside the name.
    f[PROP.Name] = RTLProcs.CLIP(__CLA_phdname__CLA_ID_28_1) + "\\!ForCast";
    }}
    // The key is set only after the name is assigned, so it is built against the named record.
    this.setKey();
    par = mpar;
    dbgstr.AssignString("start");
    }

    private void __CLA___ClaInit()
    {
      CurveSubtraction = 0;
      LiquidsPcode = 0;
      // Array.CreateInstance leaves the elements null, so the loop below fills every slot.
      __CLA_CVar_NumForG = (NumForG[])System.Array.CreateInstance(typeof(NumForG), 100);
      for (int __CLA_I = 0; __CLA_I <= __CLA_CVar_NumForG.GetUpperBound(0); __CLA_I++)
      {
        __CLA_CVar_NumForG[__CLA_I] = new NumForG();
      }
      NumForGCount = 0;
      specialfunc = 0;
      __CLA_CVar_pif = new pif();
      __CLA_CVar_CashFormQ = new CashFormQ();
      __CLA_CVar_ProdFormQ = new ProdFormQ();
      __CLA_CVar_CaseProductQueue = new CaseProductQueue();
      __CLA_CVar_CorpProductQ = new CorpProductQ();
      __CLA_CVar_casetempq = new casetempq();
      __CLA_CVar_cpqdoneq = new cpqdoneq();
      __CLA_CVar_casephaseq = new casephaseq();
      __CLA_CVar_flattq = new flattq();
      __CLA_CVar_RFSumQ = new RFSumQ();
      __CLA_CVar_cpsq = new cpsq();
      __CLA_CVar_indq = new indq();
      __CLA_CVar_ModPhaseQ = new ModPhaseQ();
      __CLA_CVar_qualifierprojs = new qualifierprojs();
      __CLA_CVar_scaleq = new scaleq();
      HasInitBP = false;
      RFSum = false;
      HasTF = false;
      InBPForm = false;
      CurLease = 0;
      CurFormProd = 0;
      CurArcHasForRec = false;
      FlatProjError = false;
      ukoil = 0;
      ukgas = 0;
      ModelNum = 0;
      highestphaseconfig = 0;
      ThisPCode = 0;
      nglyieldpcode = 0;
      nglyieldcorpprod = 0;
      newpos = 0;
      prodvaltype = 0;
      ScalefactorValue = 0;
      SaveModelName = new ClaString();
      SaveSegment = 0;
      dbgstr = new ClaString();
    }

    [NonProc]
    public void Import(int ProjId)
    {
    string connStr = null;
    string Username = null;
    string PassW = null;
    long maxSegId = 0;
    {{
    // Run state is reset at the start of every Import, so a second call on the same instance does
    // not inherit the error flag or current lease from the first.
    FlatProjError = false;
    dbgstr.AssignString("Import");
    CurLease = 0;
    // Only these five queues are emptied here; the others keep whatever they held before this
    // call.
    RTLProcs.FREE(__CLA_CVar_cpsq);
    RTLProcs.FREE(__CLA_CVar_casephaseq);
    RTLProcs.FREE(__CLA_CVar_CashFormQ);
    RTLProcs.FREE(__CLA_CVar_ProdFormQ);
    RTLProcs.FREE(__CLA_CVar_RFSumQ);
    dbgstr.AssignString("buildtable");
    buildTable();
    dbgstr.AssignString("connstr");
    // A blank user name selects the fixed "ImportUser" login with an empty password and connection
    // string. Otherwise the clipped name is the user, the unclipped name is passed as the
    // connection string, and the stored password is used.
    if (RTLSupport.StringEqual(RTLProcs.CLIP(par.connectStr.UserName), ""))
    {
      Username = "ImportUser";
      PassW = "";
      connStr = "";}
    else
    {
      Username = RTLProcs.CLIP(par.connectStr.UserName);
      connStr = par.connectStr.UserName;
      PassW = par.connectStr.PassW;
    }
    dbgstr.AssignString("CaseEco");
    // The engine is opened only when SkipEco is false, and the closing block below checks the same
    // flag, so the engine is closed only if it was opened.
    if (!par.SkipEco)
    {
      eco = PRIVARA.PHD.EcoEngine.CaseEco.Instance;
      dbgstr.AssignString("Open Eco");
      try
      {
      // The server name is sent in upper case and the database name in lower case. An Open failure
      // only sets the abort flag and does not throw, so OpenScenario is still attempted.
      if (!eco.Open(RTLProcs.UPPER(RTLProcs.CLIP(par.SrvName)), RTLProcs.LOWER(RTLProcs.CLIP(par.DBName)), Username, connStr, PassW))
      {
        GlobalFileDefine.GlobAbortImport = true;
      }
      dbgstr.AssignString("EcoOpenProject");
      // The exception thrown here is caught by the catch below, so the caller gets the
      // database-open message with this scenario text and LastError inside it.
      if (!eco.OpenScenario(1, true))
      {
        GlobalFileDefine.GlobAbortImport = true;
        throw new Exception("EcoEngine failed to Open the Scenario. " + eco.LastError);
      }
      } 
      catch(Exception err_1)
      {
        GlobalFileDefine.GlobAbortImport = true;
        throw new Exception("EcoEngine failed to Open the database : " + err_1.Message);
      }
    }
    // The highest segment id is read before any loading, so the update at the end touches only
    // segments created during this run.
    string sqlStr = "select max(ModelProjSegmentId) from Model.ProjSegment";
    maxSegId = par.QuerySingleValue(sqlStr);
    // The steps run in this order and all finish before the engine is closed, so each runs with
    // the scenario still open when SkipEco is false.
    loadTable(ProjId);
    AddPhases();
    doProjQual();
    ImportTables();
    DoWellCountFancyStuff();
    ImportFormulas(ProjId);
    if (!par.SkipEco)
    {
      eco.CloseScenario(1);
      eco.Close();
      eco = null;
    }
    // CheckAllConv runs after the engine is closed and before the final update.
    CheckAllConv();
    // Only rows whose SegmentLength still equals the deck segment's non-zero MonthOffset are
    // changed, so running the update again does not rescale them. For example, MonthOffset 12
    // gives 12 × 2628000 = 31,536,000. The cast to bigint keeps offsets above 817 months from
    // overflowing int.
    sqlStr = "update mps set mps.SegmentLength = cast(pds.MonthOffset as bigint) * 2628000 from Model.ProjSegment mps inner join Model.ProjDeckSegment pds on pds.ModelProjSegmentId = mps.ModelProjSegmentId and pds.MonthOffset = mps.SegmentLength where pds.MonthOffset <> 0 and mps.ModelProjSegmentId > " + maxSegId.ToString();
    par.NonQuery(sqlStr);
    }}
    }
  }
}
