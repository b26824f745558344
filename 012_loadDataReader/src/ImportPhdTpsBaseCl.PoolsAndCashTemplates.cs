/*
 * Builds model records during an import: depreciation pools with their straight-line depreciation
 * models, tranches with ordered segments, cash templates, and the links from cash templates to
 * cases. It also translates product and stream names into labels. The methods share global Clarion
 * queues in GlobalFileDefine as lookup caches: poolq maps a lease and old pool id to the new pool
 * id, CaseCashTempQ maps a lease to its cash template, ModelCashTemplateQ holds templates already
 * created or linked, and UserErrorQ collects messages for the case in lsedata. SetDeprPool and
 * SetTranche resolve their cash template through GetModelCashTemplateId, which may insert one. The
 * GetMsc getters read MiscQ's record buffer only after GetMscValues has positioned it.
 */
namespace loadDataReader
{
    using Clarion;
    using System;
    using System.Text.RegularExpressions;
    using System.Data;
    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Tables.Tbm;
    using System.Linq;

    public partial class ImportPhdTpsBaseCl
    {
        /// <summary>
        /// Makes sure a depreciation pool exists for one lease and pool, creating a straight-line
        /// depreciation model and the pool when needed, and records the old-to-new pool id in poolq
        /// so GetPoolId can translate it later. It returns early with nothing recorded when the
        /// label is empty, when poolq already has the label, or when no depreciation record can be
        /// found or created.
        /// </summary>
        [NonProc]
        public void SetDeprPool(int poolid, [ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString poolstr, int ampp, int anop, int lseid, int startdate)
        {
            Clarion.ClaString dummystring = "";
            ModelDepreciationPoolStruc _ModelDepreciationPool;
            PRIVARA.PhdSql.Tables.Tbm.ModelDepreciationPoolClass _ModelDepreciationPoolClass;
            ModelDepreciationStruc _ModelDepreciation;
            PRIVARA.PhdSql.Tables.Tbm.ModelDepreciationClass _ModelDepreciationClass;
            int poolcount = 0;
            int cashtemplateid = 0;
            Clarion.ClaString tempstr;
            int deprid = 0;
            bool recalcvalues;
            int hstampp;
            int hstanop;
            // Calc values if none
            recalcvalues = false;
            // Non-positive inputs fall back to 12 and 10 and set recalcvalues, which queues a user
            // error at the end. For example, ampp 0 and anop 5 become 12 and 5.
            hstampp = ampp;
            hstanop = anop;
            if (hstampp <= 0)
            {
                hstampp = 12;
                recalcvalues = true;
            }
            if (hstanop <= 0)
            {
                hstanop = 10;
                recalcvalues = true;
            }
            // A lease id above 1000000 carries a cash template id offset by 1000000, so 1000042
            // gives template 42. Any other id is resolved, or a template created, through
            // GetModelCashTemplateId.
            if (lseid > 1000000)
            {
                cashtemplateid = lseid - 1000000;
            }
            else
            {
                cashtemplateid = GetModelCashTemplateId(0, "", lseid, "", "", false, "local");
            }
            // Without a positive pool id, the label comes from poolstr with curly braces removed,
            // so "{Pool A}" gives "Pool A". An empty poolstr ends the call.
            if (poolid <= 0)
            {
                if (Clarion.RTLProcs.CLIP((string)poolstr) != "")
                {
                    tempstr = System.Text.RegularExpressions.Regex.Replace(Clarion.RTLProcs.CLIP((string)poolstr), "}", "");
                    tempstr = System.Text.RegularExpressions.Regex.Replace(Clarion.RTLProcs.CLIP((string)tempstr), "{", "");
                }
                else
                {
                    return;
                }
            }
            else {
                // With ProjectID 7, lseid 55 and poolid 3, the label is "Depr_7_lse_55_pl_3".
                tempstr = "Depr_" + ProjectID + "_lse_" + lseid + "_pl_" + poolid;
            }
            // only add pool if not exists
            Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_poolq.__GetRecord());
            // The record is cleared before the label is set, so a failed GET leaves newpoolid at
            // zero. A positive newpoolid means this label was already handled in this run.
            GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.label.AssignString(tempstr);
            Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_poolq, new int[] { 4 });
            if (GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid > 0)
            {
                return;
            }
            // A label held in IDCodeLabelQ with a positive stat is passed to
            // DelCorpStaticVariablebyLabel before the pool takes that label.
            Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__GetRecord());
            GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.Label.AssignString(tempstr);
            Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ, new int[] { 5 });
            if (Clarion.RTLProcs.ERRORCODE() == 0)
            {
                if (GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.stat > 0)
                {
                    DelCorpStaticVariablebyLabel(tempstr);
                }
            }
            // Default Straight Line Depreciation
            dummystring = "depr_straight_" + (new Clarion.ClaDecimal(-1, -1, hstampp * hstanop) / new Clarion.ClaDecimal(-1, -1, 12)).ToString();
            // The depreciation label is built from the recovery period in years, which is months
            // per period times periods divided by 12. The defaults 12 and 10 give 10 years. An
            // existing depreciation model with that label is reused instead of inserting a
            // duplicate.
            _ModelDepreciationClass = PRIVARA.PhdSql.Tables.Tbm.ModelDepreciationClass.ModelDepreciationClassInstance;
            _ModelDepreciation = new ModelDepreciationStruc();
            _ModelDepreciation = _ModelDepreciationClass.getByLabel((string)dummystring);
            if (_ModelDepreciation.ModelsDepreciationId > 0)
            {
                deprid = _ModelDepreciation.ModelsDepreciationId;
            }
            else
            {
                // AnnualPercent is 100 divided by the years, so 10 years gives 10. RecoveryPeriod
                // is the same quotient cast to int. The id of -1 with Status Insert makes setById
                // insert the record, and the returned struct carries the new id.
                _ModelDepreciation.AnnualPercent = (double)(100L / (new Clarion.ClaDecimal(-1, -1, hstampp * hstanop) / new Clarion.ClaDecimal(-1, -1, 12)));
                _ModelDepreciation.Convention = 1;
                _ModelDepreciation.Label = (string)dummystring;
                _ModelDepreciation.DoNotDelete = false;
                _ModelDepreciation.ModelDepreciationMethodsId = 4;
                _ModelDepreciation.RecoveryPeriod = (int)(new Clarion.ClaDecimal(-1, -1, hstampp * hstanop) / new Clarion.ClaDecimal(-1, -1, 12));
                _ModelDepreciation.ModelsDepreciationId = -1;
                _ModelDepreciation.Status = RecordStatus.Insert;
                _ModelDepreciation = _ModelDepreciationClass.setById(_ModelDepreciation);
                deprid = _ModelDepreciation.ModelsDepreciationId;
            }
            // Without a depreciation id, no pool is created and poolq gets no entry, so GetPoolId
            // will return 0 for this pool.
            if (deprid <= 0)
            {
                return;
            }
            _ModelDepreciationPoolClass = PRIVARA.PhdSql.Tables.Tbm.ModelDepreciationPoolClass.ModelDepreciationPoolClassInstance;
            _ModelDepreciationPool = new ModelDepreciationPoolStruc();
            // A pool with the same label is reused. Both branches add a poolq row with the lease,
            // the caller's pool id, the database id and depr set, and that row is what the
            // early-return check above relies on.
            _ModelDepreciationPool = _ModelDepreciationPoolClass.getByLabel((string)tempstr);
            if (_ModelDepreciationPool.ModelDepreciationPoolId > 0)
            {
                poolcount = _ModelDepreciationPool.ModelDepreciationPoolId;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.lseid = lseid;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.oldpoolid = poolid;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid = poolcount;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.depr = true;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.label.AssignString(tempstr);
                Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_poolq);
            }
            else {
                // A new pool is tied to the depreciation model and the resolved cash template, and
                // setById inserts it and returns its id.
                _ModelDepreciationPool.ModelDepreciationId = deprid;
                _ModelDepreciationPool.AllowCarryForward = true;
                _ModelDepreciationPool.Label = (string)tempstr;
                _ModelDepreciationPool.ModelDepreciationPoolId = -1;
                _ModelDepreciationPool.ModelCashTemplateId = cashtemplateid;
                _ModelDepreciationPool.Status = RecordStatus.Insert;
                _ModelDepreciationPool = _ModelDepreciationPoolClass.setById(_ModelDepreciationPool);
                poolcount = _ModelDepreciationPool.ModelDepreciationPoolId;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.lseid = lseid;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.oldpoolid = poolid;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid = poolcount;
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.label.AssignString(tempstr);
                GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.depr = true;
                Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_poolq);
            }
            // When default values were used, the error is filed under the case currently in
            // lsedata's record buffer, so the caller must have that buffer set.
            if (recalcvalues && deprid > 0)
            {
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error parsing InitBalancePool. Need to set values for Depriciation Pool " + '"' + (string)tempstr + '"' + ".");
                Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
        }
        /// <summary>
        /// Looks up a stream abbreviation by its clipped, upper-cased name on CorpStreamQ's first
        /// key, so "gas " is looked up as "GAS". Returns "UNKNOWN" when no row matches.
        /// </summary>
        [NonProc]
        public Clarion.ClaString GetStreamAbbrByName([ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString prodname)
        {
            Clarion.ClaString tempStr = "";
            Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CorpStreamQ.__GetRecord());
            GlobalFileDefine.__CLA_CVar_CorpStreamQ.__CLA_RECORD.Label.AssignString(Clarion.RTLProcs.UPPER(Clarion.RTLProcs.CLIP((string)prodname)));
            Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpStreamQ, new int[] { 1 });
            if (Clarion.RTLProcs.ERRORCODE() != 0)
            {
                tempStr = "UNKNOWN";
            }
            else {
                tempStr = (string)GlobalFileDefine.__CLA_CVar_CorpStreamQ.__CLA_RECORD.Abbr;
            }
            return tempStr;
        }
        /// <summary>
        /// Translates a lease's old pool id into the id stored by SetDeprPool, using poolq's
        /// two-field key. Returns 0 when there is no entry. Only the key fields are set before GET,
        /// and a successful GET overwrites poolq's whole record buffer.
        /// </summary>
        [NonProc]
        public int GetPoolId(int oldid, int lseid)
        {
            int poolret = 0;
            GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.lseid = lseid;
            GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.oldpoolid = oldid;
            Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_poolq, new int[] { 1, 2 });
            if (Clarion.RTLProcs.ERRORCODE() != 0)
            {
                poolret = 0;
            }
            else {
                poolret = GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid;
            }
            return poolret;
        }
        /// <summary>
        /// Creates a tranche holding tfcount segments taken from the first tfcount entries of the
        /// global tfvars array, and returns its id. Returns 0 when tfcount is zero or less or when
        /// the insert throws. The cash template is resolved before the count check, so
        /// GetModelCashTemplateId can still create a template when the call returns 0.
        /// </summary>
        [NonProc]
        public int SetTranche([ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString tfname, int tfcount, int lseid)
        {
            var trancheId = 0;
            PRIVARA.PhdSql.Tables.Tbm.ModelTrancheStruc tranchestruc;
            PRIVARA.PhdSql.Tables.Tbm.ModelTrancheClass trancheclass;
            PRIVARA.PhdSql.Tables.Tbm.ModelTrancheSegmentStruc trancheSegment;
            PRIVARA.PhdSql.Tables.Tbm.ModelTrancheSegmentClass trancheSegmentClass;
            Clarion.ClaString errmess = "";
            int idx = 0;
            int cashtempId;
            if (lseid > 1000000)
            {
                cashtempId = lseid - 1000000;
            }
            else
            {
                cashtempId = GetModelCashTemplateId(0, "", lseid, "", "", false, "local");
            }
            if(tfcount <= 0)
            {
                return 0;
            }
            try {
                trancheclass = PRIVARA.PhdSql.Tables.Tbm.ModelTrancheClass.ModelTrancheClassInstance;
                tranchestruc = new PRIVARA.PhdSql.Tables.Tbm.ModelTrancheStruc();
                trancheSegmentClass = PRIVARA.PhdSql.Tables.Tbm.ModelTrancheSegmentClass.ModelTrancheSegmentClassInstance;
                tranchestruc.TrancheSegments = new phdBaseListCl<ModelTrancheSegmentStruc>();
                // Segment sequence is 1-based while tfvars is read from index 0, so tfcount 3
                // reads entries 0 to 2 as sequences 1 to 3. Each level becomes the threshold and
                // each rate becomes the value.
                for (idx = 0; idx < tfcount; idx++)
                {
                    trancheSegment = new ModelTrancheSegmentStruc();
                    trancheSegment.ModelTrancheId = -1;
                    trancheSegment.ModelTrancheSegmentId = -1;
                    trancheSegment.Sequence = idx + 1;
                    trancheSegment.Status = RecordStatus.Insert;
                    trancheSegment.Threshold = (double)GlobalFileDefine.__CLA_CVar_tfvars[idx].level;
                    trancheSegment.Value = (double)GlobalFileDefine.__CLA_CVar_tfvars[idx].rate;
                    tranchestruc.TrancheSegments.Add(trancheSegment);
                } // for(idx)
                // The label combines ProjectID, the caller's name and the current CLOCK() value,
                // so repeated calls for the same name usually get different labels.
                tranchestruc.Label = "pr_" + ProjectID + "_cf_" + (string)tfname + "_tm_" + Clarion.RTLProcs.CLOCK();
                tranchestruc.ModelTrancheId = -1;
                tranchestruc.ModelCashTemplateId = cashtempId;
                tranchestruc.Status = RecordStatus.Insert;
                // Ids of -1 with Status Insert make setById insert the tranche together with its
                // segment list, and the returned struct carries the new ModelTrancheId.
                tranchestruc = trancheclass.setById(tranchestruc);
                trancheId = tranchestruc.ModelTrancheId;
            }
            catch (Exception ex) {
                // Failures are reported to the user queue under the current lsedata case instead
                // of being rethrown, and trancheId keeps 0.
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Adding Tranche failed with error: " + Clarion.RTLProcs.CLIP(ex.Message));
                Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
                errmess = ex.Message;
            }
            return trancheId;
        }
        /// <summary>
        /// Maps a product or column name to a fixed label. The match is on the clipped, upper-cased
        /// input, so "oprod1 " gives "Oil1" and an empty input gives "Blank". Names not listed go
        /// to FixString unchanged in case.
        /// </summary>
        [NonProc]
        public Clarion.ClaString ConvertProdString([ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString OldString)
        {
            Clarion.ClaString tempStr = "";
            string inStr = Clarion.RTLProcs.CLIP(Clarion.RTLProcs.UPPER((string)OldString));
            if ((inStr) == ("GPROD1"))
            {
                tempStr = "Gas1";
            }
            else if ((inStr) == ("GPROD2"))
            {
                tempStr = "Gas2";
            }
            else if ((inStr) == ("OPROD1"))
            {
                tempStr = "Oil1";
            }
            else if ((inStr) == ("OPROD2"))
            {
                tempStr = "Oil2";
            }
            else if ((inStr) == ("DAYS"))
            {
                tempStr = "Days_On";
            }
            else if ((inStr) == ("WELL COUNT"))
            {
                tempStr = "TOTAL_WELLS";
            }
            else if ((inStr) == ("PENTANE+"))
            {
                tempStr = "PentanePlus";
            }
            else if ((inStr) == ("NGL YIELD"))
            {
                tempStr = "NGL_Yield";
            }
            else if ((inStr) == ("CONDENSATE YIELD"))
            {
                tempStr = "Condensate_Yield";
            }
            else if ((inStr) == ("LIQ PER WELL"))
            {
                tempStr = "Fluids_per_Well";
            }
            else if ((inStr) == ("/"))
            {
                tempStr = "DivSign";
            }
            else if ((inStr) == (""))
            {
                tempStr = "Blank";
            }
            else if ((inStr) == ("&"))
            {
                tempStr = "Ampersand";
            }
            else {
                tempStr = (string)FixString(OldString);
            }
            return (string)tempStr;
        }
        /// <summary>
        /// Collects the id attributes of func elements with type="7" in the XML text. It sorts them
        /// numerically in a local queue and joins them with no separator, so ids "12" and "3" give
        /// "312". Duplicates are kept, empty ids are skipped, and a non-numeric id makes int.Parse
        /// throw.
        /// </summary>
        [NonProc]
        public string GetProdsFromXML(string xmlstr)
        {
            string ret;
            int i;
            __CLA_pq__CLA_ID_102 prodq = new __CLA_pq__CLA_ID_102();
            ret = "";
            MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(xmlstr, ("func type=\"7\" id=\"(.*?)\""));
            if (matches != null && !(matches.Count == 0))
            {
                for (i = 0; i <= matches.Count - 1; i++)
                {
                    string prodid;
                    prodid = matches[i].Value;
                    // The matched text such as func type="7" id="12" loses its prefix and then its
                    // quotes, leaving 12.
                    prodid = System.Text.RegularExpressions.Regex.Replace(prodid, ("func type=\"7\" id="), "");
                    prodid = System.Text.RegularExpressions.Regex.Replace(prodid, ("\""), "");
                    if (prodid.Length > 0)
                    {
                        prodq.__CLA_RECORD.prodid = int.Parse(prodid);
                        Clarion.RTLProcs.ADD(prodq);
                    }
                }
            }
            if (Clarion.RTLProcs.RECORDS(prodq) > 0)
            {
                Clarion.RTLProcs.SORT(prodq, new int[] { 1 });
                for (i = 1; i <= Clarion.RTLProcs.RECORDS(prodq); i++)
                {
                    // The queue is read by 1-based position after sorting on its first field, and
                    // the loop stops at the first failed read.
                    Clarion.RTLProcs.GET(prodq, i);
                    if (Clarion.RTLProcs.ERRORCODE() != 0)
                    {
                        break;
                    }
                    ret += prodq.__CLA_RECORD.prodid;
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns a cash template id, trying sources in this order: the TplId key of
        /// ModelCashTemplateQ when tplid is non-zero, the lease's cached entry in CaseCashTempQ
        /// when tplid is zero or less, then an existing published template found by label, and
        /// finally a new template from a stored procedure. Returns 0 when every step fails.
        /// </summary>
        [NonProc]
        public int GetModelCashTemplateId(int tplid, [ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString strval, int lseid, [ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString notes, [ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString abbr, bool published, [ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString folderstr)
        {
            int tempcount = 0;
            Clarion.ClaString errorstr;
            int result;
            int parentid;
            Clarion.ClaString templatename = "";
            Clarion.ClaString foldername;
            Clarion.ClaString LocalStr;
            tempcount = 0;
            foldername = Clarion.RTLProcs.CLIP((string)folderstr);
            if ((string)foldername == "")
            {
                foldername = "Miscellaneous";
            }
            if (tplid != 0)
            {
                // Find Id based on tplid
                GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.TplId = tplid;
                Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ, new int[] { 4 });
                if (Clarion.RTLProcs.ERRORCODE() == 0)
                {
                    tempcount = GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.ModelCashTemplateId;
                }
            }
            if (tplid <= 0 && lseid > 0)
            {
                Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__GetRecord());
                GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__CLA_RECORD.lseid = lseid;
                Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CaseCashTempQ, new int[] { 1 });
                if (Clarion.RTLProcs.ERRORCODE() == 0)
                {
                    tempcount = GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__CLA_RECORD.cashtempid;
                }
            }
            if (tempcount == 0)
            {
                // A template name is chosen only when no cached id was found. Without strval, a
                // new GUID becomes the name so the insert still gets a unique label.
                if (Clarion.RTLProcs.CLIP((string)strval) != "")
                {
                    templatename = Clarion.RTLProcs.CLIP((string)strval);
                }
                else {
                    templatename = System.Guid.NewGuid().ToString();
                    foldername = "local";
                }
            }
            // Try to Link to Pre-existing Template if specified
            parentid = 8;
            if (LinkExistingTemplates)
            {
                if (published)
                {
                    // find existing template see if it already exists
                    templatename = (string)FixStringSQL(templatename);
                    // The name is passed through FixStringSQL before it is placed in the SQL text.
                    // The search covers only templates under parent 8, which is the same parent
                    // the insert uses.
                    string selectStr;
                    selectStr = ("select min(mct.ModelCashTemplateId) from Model.CashTemplate mct where mct.Label = '" + Clarion.RTLProcs.CLIP((string)templatename) + "' and mct.ParentId = " + parentid);
                    int selectresult;
                    selectresult = QuerySingleValue(selectStr);
                    if (selectresult > 0)
                    {
                        tempcount = selectresult;
                        // A template found this way is cached with DontAddForms true, which tells
                        // it apart from templates created below.
                        GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.Label.AssignString(Clarion.RTLProcs.CLIP((string)templatename));
                        GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.ModelCashTemplateId = tempcount;
                        GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.parentid = 8;
                        GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.TplId = tplid;
                        GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.DontAddForms = true;
                        Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ);
                    }
                }
            }
            // Add New Cash Flow
            if (tempcount <= 0)
            {
                LocalStr = Clarion.RTLProcs.CLIP((string)templatename);
                Clarion.ClaString tempDescription = (string)FixStringSQL(Clarion.RTLProcs.CLIP((string)notes));
                // The insert goes through FiscalModels.UpsertFiscalModel with an id of -1. A
                // positive result is taken as the new template id, and an exception is logged
                // against the lease and leaves tempcount at 0.
                iAdo.clearParameters();
                try
                {
                    iAdo.clearParameters();
                    iAdo.AddInputParameter<int>("inParentId", 8);
                    iAdo.AddInputParameter<int>("inMctId", -1);
                    iAdo.AddInputParameter<string>("inLabel", (string)LocalStr);
                    iAdo.AddInputParameter<string>("notes", (string)tempDescription);
                    iAdo.AddOutputParameter<int>("outAutoId");
                    result = iAdo.ExecuteNonQueryOut("FiscalModels.UpsertFiscalModel", CommandType.StoredProcedure, 4);
                    if (result > 0)
                    { // success
                        tempcount = result;
                    }
                }
                catch (Exception ex)
                {
                    errorstr = ex.Message;
                    LogError(lseid, ("Error adding ModelCashTemplate : " + (string)LocalStr + " with error: " + (string)errorstr));
                }
                // The lease-to-template entry is cached only for lookups without tplid, which is
                // the same condition under which CaseCashTempQ is read above. Later calls for the
                // same lease then reuse the template.
                if (tempcount > 0 && lseid > 0 && tplid <= 0)
                {
                    GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__CLA_RECORD.lseid = lseid;
                    GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__CLA_RECORD.cashtempid = tempcount;
                    Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CaseCashTempQ);
                }
                // Add cashflow to global default template list
                if (tempcount > 0)
                {
                    // New templates are cached with DontAddForms false and the caller's tplid, so
                    // a later call with the same non-zero tplid finds them on key 4.
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.Label.AssignString(Clarion.RTLProcs.CLIP((string)templatename));
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.ModelCashTemplateId = tempcount;
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.parentid = 8;
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.TplId = tplid;
                    GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.DontAddForms = false;
                    Clarion.RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ);
                }
            }
            result = tempcount;
            if (result == 0)
            {
                errorstr = tplid + " : " + result;
            }
            return result;
        }
        /// <summary>
        /// Positions MiscQ's record buffer on the row for this lease, product code and type. On a
        /// hit the buffer holds that row for the getters below. On a miss the loop walks all rows
        /// by position, which overwrites the buffer, so the buffer is cleared afterwards and the
        /// getters read zero or blank values.
        /// </summary>
        [NonProc]
        public void GetMscValues(long Lse_Id, long Prod, long pType)
        {
            int index;
            Clarion.ClaString errstr;
            GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.lseid = (int)Lse_Id;
            GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.pcode = (int)Prod;
            GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type = (int)pType;
            Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_MiscQ, new int[] { 1, 2, 3 });
            if (Clarion.RTLProcs.ERRORCODE() != 0)
            {
                for (index = 1; index <= Clarion.RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_MiscQ); index++)
                {
                    Clarion.RTLProcs.GET(GlobalFileDefine.__CLA_CVar_MiscQ, index);
                    if (GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.lseid == Lse_Id)
                    {
                        errstr = "pcode: " + GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.pcode + " type: " + GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.type + " longval: " + GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue + " realval: " + GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue.ToString(Clarion.RTLSupport.ClaCulture);
                    }
                }
                Clarion.RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_MiscQ.__GetRecord());
            }
        }
        [NonProc]
        public long GetMscLongValue(long Lse_Id, long Prod, long pType)
        {
            // The value is read from the record buffer left by GetMscValues, so the lookup must
            // run first, and nothing may touch MiscQ between the lookup and the read.
            GetMscValues(Lse_Id, Prod, pType);
            return ((long)(GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.longvalue));
        }
        [NonProc]
        public double GetMscRealValue(long Lse_Id, long Prod, long pType)
        {
            // Same buffer dependence as GetMscLongValue. A missing row gives 0.
            GetMscValues(Lse_Id, Prod, pType);
            return ((double)(GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.realvalue));
        }
        [NonProc]
        public Clarion.ClaString GetMscStringValue(long Lse_Id, long Prod, long pType)
        {
            // Same buffer dependence. A missing row gives a blank string.
            GetMscValues(Lse_Id, Prod, pType);
            return (string)GlobalFileDefine.__CLA_CVar_MiscQ.__CLA_RECORD.stringvalue;
        }
        /// <summary>
        /// Returns the clipped string from the 1-based position startspot to its end. For "ABCDEF"
        /// and 3, leng is 6 and SUB takes 4 characters from position 3, giving "CDEF".
        /// </summary>
        [NonProc]
        public Clarion.ClaString GetEndStr([ClaType(EClaType.String)][ParamType(EParamType.Value)] Clarion.ClaString oldstr, int startspot)
        {
            int leng = 0;
            Clarion.ClaString tempstr = "";
            leng = Clarion.RTLProcs.LEN(Clarion.RTLProcs.CLIP((string)oldstr));
            tempstr = Clarion.RTLProcs.SUB(Clarion.RTLProcs.CLIP((string)oldstr), startspot, leng - startspot + 1);
            return (string)tempstr;
        }
        /// <summary>
        /// Links a cash template to a case by inserting a cases.FiscalModels row with QualifierId
        /// 1. A query result of zero or less is taken as no existing link. The insert runs only
        /// when both ids are positive, so repeated calls do not add duplicate links.
        /// </summary>
        [NonProc]
        public void LinkCashTemplate(int cashtempid, int casecaseid)
        {
            string query;
            int result;
            iAdo.clearParameters();
            // Check if it already exists
            query = ("select MIN(cf.QualifierId) from cases.FiscalModels cf where cf.ModelCashTemplateId = " + cashtempid + " and cf.CaseId = " + casecaseid);
            result = QuerySingleValue(query);
            if (result <= 0)
            {
                iAdo.clearParameters();
                if (cashtempid > 0 && casecaseid > 0)
                {
                    query = ("insert into cases.FiscalModels ( CaseId,QualifierId, ModelCashTemplateId) select " + casecaseid + ",1, " + cashtempid);
                    result = NonQuery(query);
                }
            }
        }
    }
}
