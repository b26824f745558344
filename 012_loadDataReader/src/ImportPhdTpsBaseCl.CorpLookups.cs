/*
 * Loads Corp and Model lookup tables into global in-memory queues and resolves labels and ids
 * against them. Each loader empties its queue with FREE, runs a query through the shared iAdo
 * reader, copies each row into the queue's record buffer, ADDs it, and closes the reader; failures
 * go to UserErrorQ or the error log. The lookup helpers set a key field in a queue buffer, call
 * GET, and read ERRORCODE to tell whether the buffer now holds a match. The queues and their
 * buffers are global, so every GET overwrites a buffer other code may be reading.
 * LoadConvAndConvUnits only fills PCode and cvtid correctly if ProductNameQ and ConvQ were loaded
 * beforehand.
 */
#pragma warning disable 1591

namespace loadDataReader
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using Clarion;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Corp;
    
    public partial class ImportPhdTpsBaseCl
    {
        /// <summary>
        /// Rebuilds ConvUnitQ from Corp.ConventionUnit, adding each row's product code and
        /// conversion type id. It then puts every product in ProductNameQ that has no ConvUnitQ row
        /// for the oldconvid conversion type into ProdNeedsConvQ.
        /// </summary>
        [NonProcAttribute()]
        private void LoadConvAndConvUnits()
        {
            int IX = 0;
            int TestConvID = 0;
            ClaString myStr = new ClaString(ClaString.EStringKind.Unicode);
            int X = 0;
            // Starting at -1 makes the first row run a convention lookup, unless that row's
            // convention id is itself -1.
            TestConvID = -1;
            // Emptying the queue first keeps repeated calls from piling up duplicate rows.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_ConvUnitQ);
            this.iAdo.CmdText = "SELECT CorpConventionId,CorpProductId,NUnitId,DUnitId FROM Corp.ConventionUnit";
            this.iAdo.CmdType = CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    IX = this.iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid = IX;
                    IX = this.iAdo.GetInt32(1);
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.CorpProdId = IX;
                    IX = this.iAdo.GetInt32(2);
                    // NUnit and DUnit are shorts, so the int column is narrowed by an unchecked
                    // cast and values above 32767 wrap to negative numbers.
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit = ((short)(IX));
                    IX = this.iAdo.GetInt32(3);
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.DUnit = ((short)(IX));
                    // Product lookup by key 3. On a miss PCode is not assigned and keeps the value
                    // left in the buffer by the previous row.
                    GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId = ((int)(GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.CorpProdId));
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, new int[] { 3 });
                    if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))) == false)
                    {
                        GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.PCode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                    }
                    // The convention lookup runs only when convid differs from the last id that
                    // was found, so runs of equal ids reuse the cvtid still in the buffer. For
                    // convids 5, 5, 7 it does GET for 5, skips the second 5, then GETs 7. An id
                    // that is not found leaves TestConvID unchanged, so it is retried on each
                    // following row.
                    if ((GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid != TestConvID))
                    {
                        GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.CorpConventionID = ((int)(GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid));
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvQ, new int[] { 3 });
                        if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))) == false)
                        {
                            TestConvID = ((int)(GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid));
                            GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.cvtid = GlobalFileDefine.__CLA_CVar_ConvQ.__CLA_RECORD.Cvtid;
                        }
                    }
                    // ADD stores the current buffer contents as a new queue entry; the next row
                    // overwrites the buffer but not the stored entry.
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ConvUnitQ);
                }
            }
            catch (Exception e)
            {
                // Records a generic message under case id 0; the exception text is not kept.
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Unable to LoadConvAndConvUnits.");
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
            // Runs whether the read loop finished or threw, because the catch swallows the
            // exception.
            this.iAdo.CloseReader();
            X = 1;
            int __Cba_Cntr_6 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ProductNameQ);
            int __CBA_Step_6 = 1;
            // Step is fixed at 1, so only the ascending half of the condition applies: X runs from
            // 1 to the product count, and an empty queue runs no passes.
            while (__CBA_Step_6 >= 0 && X <= __Cba_Cntr_6 || __CBA_Step_6 < 0 && X >= __Cba_Cntr_6)
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, X);
                if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))) == false)
                {
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.PCode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                    // Keys the search on this product's code and the oldconvid conversion type, so
                    // the GET asks whether the product already has a unit row for that type.
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.cvtid = GlobalFileDefine.oldconvid;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvUnitQ, new int[] { 1, 4 });
                    // A nonzero ERRORCODE means no such row, so the product is listed as needing a
                    // convention.
                    if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))))
                    {
                        GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ.__CLA_RECORD.CorpProductId = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId;
                        GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ.__CLA_RECORD.Pcode = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode;
                        GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ.__CLA_RECORD.ProdType = GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType;
                        RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ProdNeedsConvQ);
                    }
                }
                X = (X + __CBA_Step_6);
            }
        }
        
        /// <summary>
        /// Runs the caller's SQL text as given and stores the first column of each row, as an int,
        /// in IntListQ, which is emptied first. Callers read the results from IntListQ. On failure
        /// the queue holds whatever rows were added before the error, and the error is logged only
        /// when TimerOn is true.
        /// </summary>
        [NonProcAttribute()]
        public void GetIntList(string qstr)
        {
            int IX = 0;
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_IntListQ);
            this.iAdo.CmdText = qstr;
            this.iAdo.CmdType = CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    IX = this.iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_IntListQ.__CLA_RECORD.ival = IX;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_IntListQ);
                }
            }
            catch (Exception e)
            {
                if ((this.TimerOn == true))
                {
                    this.LogError(new ClaString(("Error in GetIntList: " + (qstr + (" error= " + e.Message))), ClaString.EStringKind.Unicode));
                }
            }
            this.iAdo.CloseReader();
        }
        
        /// <summary>
        /// Returns the clipped input unchanged unless it is exactly two characters long. In that
        /// case it is uppercased and looked up in the states queue by key 1, and the stored label
        /// is returned on a hit. For example, "tx " clips to "tx", is searched as "TX", and yields
        /// that row's label. A three-letter input or a miss returns the clipped input.
        /// </summary>
        [NonProcAttribute()]
        public ClaString GetStateName([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_abbr__CLA_ID_62)
        {
            ClaString abbr = new ClaString(__CLA_abbr__CLA_ID_62, false, ClaString.EStringKind.Unicode);
            ClaString Newname = new ClaString(ClaString.EStringKind.Unicode);
            Newname.AssignString(RTLProcs.CLIP(abbr));
            if ((RTLProcs.CLIP(Newname).Length == 2))
            {
                GlobalFileDefine.__CLA_CVar_states.__CLA_RECORD.abr.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(Newname)));
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_states, new int[] { 1 });
                if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))) == false)
                {
                    Newname.AssignString(GlobalFileDefine.__CLA_CVar_states.__CLA_RECORD.label);
                }
            }
            return new ClaString(Newname, ClaString.EStringKind.Unicode);
        }
        
        [NonProcAttribute()]
        private void LoadModelCashTemplateFolder()
        {
            ClaString Str = new ClaString(ClaString.EStringKind.Unicode);
        }
        
        /// <summary>
        /// Rebuilds CorpStaticVariableQ from Corp.StaticVariable. "select *" ties the reads to
        /// column order: 0 is an int id, 1 a string label, 2 a byte type, and 3 a bit flag.
        /// </summary>
        [NonProcAttribute()]
        private void LoadCorpStaticVariable()
        {
            string lstr;
            int X = 0;
            bool OK = false;
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ);
            this.iAdo.CmdText = "select * from Corp.StaticVariable";
            this.iAdo.CmdType = CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    X = this.iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.CorpStaticVariableId = X;
                    lstr = this.iAdo.GetString(1);
                    // Labels are stored clipped and uppercased, so lookups against this queue must
                    // use uppercase keys.
                    GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(lstr)));
                    X = this.iAdo.GetByte(2);
                    GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.NumType = X;
                    OK = this.iAdo.GetBoolean(3);
                    // The flag is stored as 1 for true and 0 for false.
                    GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ.__CLA_RECORD.IsCashFormula = ((int)(RTLSupport.CastBoolToLong(OK)));
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpStaticVariableQ);
                }
            }
            catch (Exception e)
            {
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Unable to load CorpStaticVariables.");
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
            this.iAdo.CloseReader();
        }
        
        /// <summary>
        /// Rebuilds CorpStreamQ from the stream list that CorpStreamClass's getAll fills into
        /// WorkList. Each label is stored uppercased with spaces turned into underscores, and each
        /// abbreviation is stored uppercased.
        /// </summary>
        [NonProcAttribute()]
        private void LoadCorpStream()
        {
            CorpStreamClass CorpStreamClassInstance;
            int X;
            ClaString corpstreamname = new ClaString(ClaString.EStringKind.Unicode);
            ClaString newname = new ClaString(ClaString.EStringKind.Unicode);
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CorpStreamQ);
            CorpStreamClassInstance = CorpStreamClass.CorpStreamClassInstance;
            CorpStreamClassInstance.getAll();
            X = 0;
            // The upper bound is Count - 1 because WorkList is indexed from 0. An empty list gives
            // -1 and no passes.
            int __CBa_Cntr_7 = (CorpStreamClassInstance.WorkList.Count - 1);
int __CBA_Step_7 = 1;
while (__CBA_Step_7 >= 0 && X <= __CBa_Cntr_7 || __CBA_Step_7 < 0 && X >= __CBa_Cntr_7)
            {
                GlobalFileDefine.__CLA_CVar_CorpStreamQ.__CLA_RECORD.CorpStreamId = CorpStreamClassInstance.WorkList[X].StreamId;
                // ReplaceString in mode 0 replaces every space, so "Gas Sales" becomes
                // "GAS_SALES".
                newname.AssignString(ReplaceString(new ClaString(RTLProcs.UPPER(RTLProcs.CLIP(CorpStreamClassInstance.WorkList[X].Label)), ClaString.EStringKind.Unicode), new ClaString(" ", ClaString.EStringKind.Unicode), new ClaString("_", ClaString.EStringKind.Unicode), 0));
                corpstreamname.AssignString(CorpStreamClassInstance.WorkList[X].Label);
                GlobalFileDefine.__CLA_CVar_CorpStreamQ.__CLA_RECORD.Label.AssignString(newname);
                GlobalFileDefine.__CLA_CVar_CorpStreamQ.__CLA_RECORD.Abbr.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(CorpStreamClassInstance.WorkList[X].Abbr)));
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpStreamQ);
                X = (X + __CBA_Step_7);
            }
        }
        
        /// <summary>
        /// Rebuilds PhaseProd from Model.PhaseConfigProducts left-joined to Model.ProductFormula.
        /// It marks products that need a formula, converts any formula XML with GetProdsFromXML,
        /// and brackets the whole load with a LogTimeCum start and stop.
        /// </summary>
        [NonProcAttribute()]
        public void LoadPhaseConfig()
        {
            int IX = 0;
            string lstr;
            bool OK = false;
            this.LogTimeCum(new ClaString("LoadPhaseConfig", ClaString.EStringKind.Unicode), true);
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_PhaseProd);
            // Because of the left join, products without a formula still return a row; isnull
            // turns their missing formula id into -1 and their XML into an empty string.
            this.iAdo.CmdText = "select pcp.ModelPhaseConfigurationId,pcp.CorpProductId,pcp.ProjectionBasis,pcp.HistoryBasis,pcp.IsRequired,pcp.ModelPhaseConfigProductsId,isnull(mpf.ModelProductFormulaId,-1),isnull(mpf.XMLForm,\'\') from Model.PhaseConfigProducts pcp left outer join Model.ProductFormula mpf on mpf.ModelPhaseConfigProductsId = pcp.ModelPhaseConfigProductsId";
            this.iAdo.CmdType = CommandType.Text;
            this.iAdo.clearParameters();
            try
            {
                this.iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    IX = this.iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigId = IX;
                    IX = this.iAdo.GetInt32(1);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.CorpProdId = IX;
                    IX = this.iAdo.GetInt32(2);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.ProjBasis = IX;
                    IX = this.iAdo.GetInt32(3);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.HistBasis = IX;
                    OK = this.iAdo.GetBoolean(4);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.isRequired = OK;
                    IX = this.iAdo.GetInt32(5);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigProductId = IX;
                    // A formula id below zero can only come from the isnull default, so it means
                    // the product has no formula.
                    IX = this.iAdo.GetInt32(6);
                    GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.NeedsForm = false;
                    if ((IX < 0))
                    {
                        // A product with no formula is flagged NeedsForm when its ProjBasis is 3
                        // or its HistBasis is 2. For example, ProjBasis 3 with formula id -1 sets
                        // the flag, while the same row with formula id 12 leaves it false.
                        if (((GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.ProjBasis == 3) 
                                    || (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.HistBasis == 2)))
                        {
                            GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.NeedsForm = true;
                        }
                    }
                    // The isnull default means an empty string arrives here rather than a database
                    // null, and that empty string sends BinForm to "".
                    lstr = this.iAdo.GetString(7);
                    if (((lstr != null) 
                                && (lstr.Length > 0)))
                    {
                        GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm = this.GetProdsFromXML(RTLProcs.CLIP(lstr));
                    }
                    else
                    {
                        GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.BinForm = "";
                    }
                    // Rows whose phase configuration id is 10 or 11 are read and processed but
                    // never added to the queue.
                    if (((GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigId != 10) 
                                && (GlobalFileDefine.__CLA_CVar_PhaseProd.__CLA_RECORD.PhaseConfigId != 11)))
                    {
                        RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_PhaseProd);
                    }
                }
            }
            catch (Exception e)
            {
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                // The exception text is appended straight after the period with no space.
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString(("Unable to load PhaseProds." + e.Message));
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
            this.iAdo.CloseReader();
            // The stop call runs even after a load error, so the timing entry is always closed.
            this.LogTimeCum(new ClaString("LoadPhaseConfig", ClaString.EStringKind.Unicode), false);
        }
        
        /// <summary>
        /// Runs the stored procedure dbo.Ins_DefaultProducts with the scenario, case and phase
        /// configuration ids, and returns nothing. When CheckConnection reports false the call is
        /// skipped silently. The parameter names must match the procedure's parameters.
        /// </summary>
        [NonProcAttribute()]
        public void AddDefProducts(int scenid, int caseid, int phaseconfig)
        {
            if ((this.CheckConnection() == true))
            {
                this.iAdo.clearParameters();
                this.iAdo.AddInputParameter<int>("inScenId",scenid);
                this.iAdo.AddInputParameter<int>("inCaseId",caseid);
                this.iAdo.AddInputParameter<int>("inPhaseConfigId",phaseconfig);
                this.iAdo.ExecuteNonQueryOut("dbo.Ins_DefaultProducts", CommandType.StoredProcedure, 0);
            }
        }
        
        /// <summary>
        /// Walks every PartQ entry from 1 to its record count. It prepares the inScenId parameter
        /// only for entries whose CorpScenarioId is positive; zero or negative ids are passed over.
        /// </summary>
        [NonProcAttribute()]
        private void UpdateCaseQualsHaveData()
        {
            int IX = 0;
            int cscnid = 0;
            if ((this.CheckConnection() == true))
            {
                IX = 1;
                int __CBa_Cntr_8 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartQ);
int __CBA_Step_8 = 1;
while (__CBA_Step_8 >= 0 && IX <= __CBa_Cntr_8 || __CBA_Step_8 < 0 && IX >= __CBa_Cntr_8)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, IX);
                    cscnid = GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId;
                    if ((cscnid > 0))
                    {
                        this.iAdo.clearParameters();
                        this.iAdo.AddInputParameter<int>("inScenId",cscnid);
                    }
                    IX = (IX + __CBA_Step_8);
                }
            }
        }
        
        /// <summary>
        /// Regex-based replacement whose mode is chosen by spaceused. oldval is used as a regular
        /// expression pattern and newval as a replacement pattern, so characters such as '.', '*'
        /// or '$' keep their regex meaning. For "OIL OILS BOIL" with oldval "OIL" and newval "X",
        /// mode 0 gives "X XS BX", mode 1 gives "X XS BOIL", and mode 2 gives "X OILS BOIL".
        /// </summary>
        [NonProcAttribute()]
        public ClaString ReplaceString([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_origstr__CLA_ID_63, [ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_oldval__CLA_ID_64, [ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_newval__CLA_ID_65, int spaceused)
        {
            ClaString origstr = new ClaString(__CLA_origstr__CLA_ID_63, false, ClaString.EStringKind.Unicode);
            ClaString oldval = new ClaString(__CLA_oldval__CLA_ID_64, false, ClaString.EStringKind.Unicode);
            ClaString newval = new ClaString(__CLA_newval__CLA_ID_65, false, ClaString.EStringKind.Unicode);
            ClaString strout = new ClaString(ClaString.EStringKind.Unicode);
            try
            {
                // A spaceused value other than 0, 1 or 2 matches no case and returns an empty
                // string.
                switch (spaceused)
                {
                    case 0:
                        strout.AssignString(Regex.Replace(((string)(origstr)), ((string)(oldval)), ((string)(newval))));
                        break;
                    case 1:
                        // In mode 1, \b before the pattern restricts matches to ones that start at
                        // a word boundary.
                        strout.AssignString(Regex.Replace(((string)(origstr)), ("\\b" + ((string)(oldval))), ("" + ((string)(newval)))));
                        break;
                    case 2:
                        // In mode 2, \b on both sides restricts matches to whole words.
                        strout.AssignString(Regex.Replace(((string)(origstr)), (("\\b" + ((string)(oldval))) + "\\b"), ("" + (((string)(newval)) + ""))));
                        break;
                }
            }
            catch (Exception e)
            {
                // On a regex error the error is logged against the current lse_id and the empty
                // result is returned.
                this.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(("Error in ReplaceString : " + e.Message), ClaString.EStringKind.Unicode));
            }
            return new ClaString(strout, ClaString.EStringKind.Unicode);
        }
        
        /// <summary>
        /// Maps a legacy unit id to a Corp unit id in two steps. The id is looked up in UnitQ by
        /// key 1, and that unit's uppercased abbreviation is then looked up in CorpUnitQ by key 2.
        /// The method returns the base unit id when base is true, otherwise the unit id, and
        /// returns 0 if either lookup misses.
        /// </summary>
        [NonProcAttribute()]
        public int GetCorpUnitId(int OldUnitId, bool @base)
        {
            int corpunitid = 0;
            ClaString oldstr = new ClaString(ClaString.EStringKind.Unicode);
            corpunitid = 0;
            // Clearing the buffer first keeps stale fields from a previous lookup out of the key.
            RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_UnitQ.__GetRecord());
            GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.uid = OldUnitId;
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_UnitQ, new int[] { 1 });
            if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))) == false)
            {
                RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CorpUnitQ.__GetRecord());
                GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(GlobalFileDefine.__CLA_CVar_UnitQ.__CLA_RECORD.abbr)));
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ, new int[] { 2 });
                if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))) == false)
                {
                    if ((@base == true))
                    {
                        corpunitid = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpBaseUnitId;
                    }
                    else
                    {
                        corpunitid = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId;
                    }
                }
            }
            if ((corpunitid == 0))
            {
                oldstr.AssignString(((OldUnitId.ToString() + " : ") + corpunitid.ToString()));
            }
            return corpunitid;
        }
        
        /// <summary>
        /// Looks up the uppercased, clipped label in CorpDeckQ by key 4. It returns that entry's
        /// CorpDeckTypeId, or 0 when no entry matches.
        /// </summary>
        [NonProcAttribute()]
        public int GetDeckByName([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_OldLabel__CLA_ID_66)
        {
            ClaString OldLabel = new ClaString(__CLA_OldLabel__CLA_ID_66, false, ClaString.EStringKind.Unicode);
            int RetVal = 0;
            GlobalFileDefine.__CLA_CVar_CorpDeckQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(OldLabel)));
            RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpDeckQ, new int[] { 4 });
            if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))))
            {
                RetVal = 0;
            }
            else
            {
                RetVal = GlobalFileDefine.__CLA_CVar_CorpDeckQ.__CLA_RECORD.CorpDeckTypeId;
            }
            return RetVal;
        }
        
        /// <summary>
        /// Resolves a field label to a Corp.Fields id, checking the cache first and then the
        /// database. The label goes through CleanString, and a blank result becomes "Unknown". The
        /// uppercased label is searched in CorpFieldQ by key 2. On a miss the database is queried
        /// and, if needed, a new row is inserted. Any id found is cached in the queue under both
        /// the uppercase and original label.
        /// </summary>
        [NonProcAttribute()]
        public int GetFieldByName([ClaType(EClaType.String),ParamType(EParamType.Value)] ClaString __CLA_OldLabel__CLA_ID_67)
        {
            ClaString OldLabel = new ClaString(__CLA_OldLabel__CLA_ID_67, false, ClaString.EStringKind.Unicode);
            int RetVal = 0;
            string lsql;
            ClaString myStr = new ClaString(ClaString.EStringKind.Unicode);
            int myVal = 0;
            // RetVal starts at 1, so 1 is returned when the insert fails to produce an id or an
            // exception is caught.
            RetVal = 1;
            myStr.AssignString(this.CleanString(new ClaString(RTLProcs.CLIP(OldLabel), ClaString.EStringKind.Unicode)));
            if (RTLSupport.StringEqual(RTLProcs.CLIP(myStr), ""))
            {
                myStr.AssignString("Unknown");
            }
            try
            {
                GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(myStr)));
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpFieldQ, new int[] { 2 });
                if (RTLSupport.CastNumToBool(((double)(RTLProcs.ERRORCODE()))))
                {
                    // The label passes through FixStringSQL before it is placed between quotes in
                    // the SQL text.
                    myStr.AssignString(this.FixStringSQL(new ClaString(RTLProcs.CLIP(myStr).Trim(), ClaString.EStringKind.Unicode)));
                    // min() picks the lowest id when several rows share the label. The comparison
                    // is done by the database, so its collation decides whether case matters.
                    lsql = ("select min(tab.FieldId) from Corp.Fields tab where tab.Label = \'" + (RTLProcs.CLIP(myStr) + "\'"));
                    myVal = this.QuerySingleValue(lsql);
                    if ((myVal > 0))
                    {
                        GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(myStr)));
                        GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(myStr));
                        GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.Id = myVal;
                        RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpFieldQ);
                        RetVal = myVal;
                    }
                    else
                    {
                        // The NonQuery result is discarded. The same min() query is then run again
                        // to read the id of the newly inserted row, so a label "North Field" that
                        // was missing ends up cached with the new row's FieldId.
                        lsql = ("insert into Corp.Fields (Label,DefaultField) values( \'" + (RTLProcs.CLIP(myStr) + "\' , 0)"));
                        myVal = this.NonQuery(lsql);
                        lsql = ("select min(tab.FieldId) from Corp.Fields tab where tab.Label = \'" + (RTLProcs.CLIP(myStr) + "\'"));
                        myVal = this.QuerySingleValue(lsql);
                        if ((myVal > 0))
                        {
                            GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(myStr)));
                            GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(myStr));
                            GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.Id = myVal;
                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpFieldQ);
                            RetVal = myVal;
                        }
                        else
                        {
                            // The failure is logged and RetVal keeps its starting value of 1.
                            this.LogError(0, new ClaString(("Cannot add CorpField of " + RTLProcs.CLIP(myStr)), ClaString.EStringKind.Unicode));
                        }
                    }
                }
                else
                {
                    // A cache hit returns the stored id without touching the database.
                    RetVal = GlobalFileDefine.__CLA_CVar_CorpFieldQ.__CLA_RECORD.Id;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the original, uncleaned label, and RetVal keeps
                // whatever it held when the exception occurred.
                this.LogError(0, new ClaString(("Error in GetFieldByName for " + (RTLProcs.CLIP(OldLabel) + (" : " + e.Message))), ClaString.EStringKind.Unicode));
            }
            return RetVal;
        }
    }
}
