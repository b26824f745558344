/*
 * Resolves reservoir and wellbore labels to database ids during an import, using in-memory queues
 * as caches in front of the Corp.Reservoirs and Cases.Wellbore tables. Each lookup checks the
 * queue first, then runs a min-id SELECT, and if that finds nothing it INSERTs and reruns the same
 * SELECT; any id found is added to the queue so later calls with the same key skip the database.
 * SetCaseZone then links a case to a wellbore id through a Cases.Completion row. beginPhdImport
 * opens the connection, tags the session, rebuilds the case join table and sets the thread
 * culture, which controls how numbers and dates are formatted into the SQL text built here.
 * Smaller helpers take the file name from a path, read the models path and dump the product queue
 * to a text file.
 */
using System;
using System.IO;
using Clarion;
using System.IO;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables;

namespace loadDataReader {
    public partial class ImportPhdTpsBaseCl {
        /// <summary>
        /// Returns the ReservoirId for a label within a field, creating the Corp.Reservoirs row
        /// when none exists. Failures are written to UserErrorQ with case id 0, and the result
        /// stays 0.
        /// </summary>
        [NonProc()]
        public int GetReservoirByName([ClaType(EClaType.CString),ParamType(EParamType.Reference)] ClaString __CLA_OldLabel__CLA_ID_68,int FieldId) {
            ClaString OldLabel = (ClaString)__CLA_OldLabel__CLA_ID_68;
            int pGetReservoirByName = 0;
            string sql;
            ClaString Label = new ClaString(ClaString.EStringKind.CString);
            int reservoirid = 0;

            // CleanString runs before the empty check, so a label that cleaning reduces to nothing
            // also falls back to "Unknown" and shares that reservoir with the other blank labels
            // in the field.
            Label.AssignString(CleanString(new ClaString(RTLProcs.CLIP(OldLabel), ClaString.EStringKind.CString)));
            if (RTLSupport.StringEqual(RTLProcs.CLIP(Label), "")) Label.AssignString("Unknown");
            try {
                {
                    {
                        // The cache key is the upper-cased label plus FieldId, so cache hits
                        // ignore letter case while the SQL below compares the cleaned label as
                        // written.
                        GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(Label)));
                        GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.FieldId = FieldId;
                        int[] ArgRef=new int[]{2, 3};
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpReservoirQ, ArgRef);
                    }

                    // A nonzero ERRORCODE after the keyed GET means the queue has no entry for
                    // this label and field.
                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                        //yikes.  not initialized or added.
                        sql = $@"select min(tab.ReservoirId) from Corp.Reservoirs tab where tab.Label = '{QuoteSqlText(RTLProcs.CLIP(Label))}' and tab.FieldId = {FieldId}";
                        // min() picks the lowest id when several rows share the label and field,
                        // so repeated calls settle on the same row; any result above 0 counts as
                        // found.
                        reservoirid = QuerySingleValue(sql);
                        if (reservoirid > 0) {
                            GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(Label)));
                            GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(Label));
                            GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.FieldId = FieldId;
                            GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.Id = reservoirid;
                            // Caching the id here lets the next call for the same label and field
                            // return from the queue.
                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpReservoirQ);
                            pGetReservoirByName = reservoirid;
                        } else {
                            // The new row gets DefaultReservoir 0, and its id is then read back
                            // with the same SELECT rather than taken from the insert call.
                            sql = $@"insert into Corp.Reservoirs (Label,DefaultReservoir, FieldId) values( '{QuoteSqlText(RTLProcs.CLIP(Label))}' , 0, {FieldId})";
                            reservoirid = NonQuery(sql);
                            sql = $@"select min(tab.ReservoirId) from Corp.Reservoirs tab where tab.Label = '{QuoteSqlText(RTLProcs.CLIP(Label))}' and tab.FieldId = {FieldId}";
                            reservoirid = QuerySingleValue(sql);
                            if (reservoirid > 0) {
                                GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(Label)));
                                GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(Label));
                                GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.Id = reservoirid;
                                GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.FieldId = FieldId;
                                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpReservoirQ);
                                pGetReservoirByName = reservoirid;
                            } else {
                                // Reached only when the SELECT after the insert still finds no
                                // row, so the method returns 0.
                                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Cannot add CorpReservoir of " + RTLProcs.CLIP(Label));
                                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
                            }
                        }

                    } else {
                        // On a cache hit the GET has loaded the matching record, so its Id is
                        // returned without any query.
                        pGetReservoirByName = GlobalFileDefine.__CLA_CVar_CorpReservoirQ.__CLA_RECORD.Id;
                    }
                }
            } catch (Exception e) {
                // Any exception is logged to UserErrorQ, and the method returns whatever id was
                // set before it, normally 0.
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error in GetReservoirByName: " + e.Message);
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
            // Returns 0 when the cache lookup, the database lookup and the insert all fail
            // or an exception is caught, so callers can tell a failure from a real reservoir.
            return (int)(pGetReservoirByName);
        }
        /// <summary>
        /// Returns a WellboreId for a well label and API string within a case. An empty label
        /// becomes "CASE" plus the case id (case 12 gives "CASE12"), and an empty API becomes ten
        /// zeros, so the cache key and the SQL always have both values.
        /// </summary>
        [NonProc()]
        public int GetWelboreByName(int caseid,[ClaType(EClaType.CString),ParamType(EParamType.Reference)] ClaString __CLA_OldLabel__CLA_ID_69,[ClaType(EClaType.CString),ParamType(EParamType.Reference)] ClaString __CLA_apistr__CLA_ID_70) {
            ClaString OldLabel = (ClaString)__CLA_OldLabel__CLA_ID_69;
            ClaString apistr = (ClaString)__CLA_apistr__CLA_ID_70;
            int pGetWelboreByName = 0;
            ClaString Label = new ClaString(ClaString.EStringKind.CString);
            int zoneid = 0;
            ClaString TL = new ClaString(ClaString.EStringKind.CString);
            ClaString ApiStr = new ClaString(ClaString.EStringKind.CString);

            Label.AssignString(CleanString(new ClaString(RTLProcs.CLIP(OldLabel), ClaString.EStringKind.CString)));
            if (RTLSupport.StringEqual(RTLProcs.CLIP(Label), "")) Label.AssignString("CASE" + caseid);
            try {
                ApiStr.AssignString(RTLProcs.CLIP(apistr));
                if (RTLSupport.StringEqual(ApiStr, "")) ApiStr.AssignString("0000000000");
                {
                    {
                        // The cache key is the upper-cased label with the defaulted API string.
                        GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(Label)));
                        GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.ApiStr.AssignString(RTLProcs.CLIP(ApiStr));
                        int[] ArgRef=new int[]{2, 3};
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpZoneQ, ArgRef);
                    }

                    if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) {
                        //now check to see if wb exist by other properties
                        TL.AssignString(RTLProcs.SUB(Label, 0, 8));
                        // Before searching by name, looks for a completion in this case whose
                        // CompletionAPI is empty and takes its wellbore as the one to name.
                        string sql = $@"select min(cc.WellboreId) from cases.completion cc where cc.CaseId = {caseid} and CompletionAPI = ''";
                        zoneid = QuerySingleValue(sql);
                        if (zoneid > 0) {
                            // Renames that wellbore to the label and API and clears
                            // OriginalPermit, but only while it is still marked 'TempRow'. It then
                            // stamps the API on the case's completion. The wellbore id is cached
                            // and returned below whether or not the wellbore update matched a row.
                            sql = $@"update Cases.Wellbore set Wellnumber = '{QuoteSqlText((string)Label)}', WellboreApi = '{QuoteSqlText((string)ApiStr)}', OriginalPermit = '' where OriginalPermit = 'TempRow' and WellboreId = {zoneid}";
                            NonQuery(sql);
                            sql = $@"update Cases.Completion set CompletionAPI = '{QuoteSqlText(RTLProcs.CLIP(ApiStr))}' where CaseId = {caseid} and WellboreId = {zoneid}";
                            NonQuery(sql);
                        }
                        else {
                            // With no blank-API completion in the case, falls back to an exact
                            // match on Wellnumber and WellboreApi, taking the lowest id.
                            sql = $@"select min(tab.WellboreId) from Cases.Wellbore tab where tab.Wellnumber = '{QuoteSqlText(RTLProcs.CLIP(Label))}' and tab.WellboreApi = '{QuoteSqlText(RTLProcs.CLIP(ApiStr))}'";
                            zoneid = QuerySingleValue(sql);
                        }
                        if (zoneid > 0) {
                            GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(Label)));
                            GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(Label));
                            GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.ApiStr.AssignString(apistr);
                            GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.Id = zoneid;
                            RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpZoneQ);
                            pGetWelboreByName = zoneid;
                        } else {
                            // Found nowhere: inserts a wellbore with an empty OriginalPermit, then
                            // reads its id back with the same name-and-API SELECT.
                            sql = $@"insert into Cases.Wellbore (Wellnumber,OriginalPermit, WellboreApi) values( '{QuoteSqlText(RTLProcs.CLIP(Label))}' ,'' , '{QuoteSqlText(RTLProcs.CLIP(ApiStr))}' )";
                            zoneid = NonQuery(sql);
                            zoneid = QuerySingleValue($@"select min(tab.WellboreId) from Cases.Wellbore tab where tab.Wellnumber = '{QuoteSqlText(RTLProcs.CLIP(Label))}' and tab.WellboreApi = '{QuoteSqlText(RTLProcs.CLIP(ApiStr))}'");
                            if (zoneid > 0) {
                                GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.UpLab.AssignString(RTLProcs.CLIP(RTLProcs.UPPER(Label)));
                                GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.Label.AssignString(RTLProcs.CLIP(Label));
                                GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.Id = zoneid;
                                GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.ApiStr.AssignString(apistr);
                                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpZoneQ);
                                pGetWelboreByName = zoneid;
                            } else { LogError(0, new ClaString("Cannot add CorpZone of: " + RTLProcs.CLIP(Label), ClaString.EStringKind.CString)); }
                        }

                    } else {
                        // On a cache hit the stored Id is returned without any query.
                        pGetWelboreByName = GlobalFileDefine.__CLA_CVar_CorpZoneQ.__CLA_RECORD.Id;
                    }
                }
            } catch (Exception e) {
                // Errors go through LogError with case id 0 and include the label, so the result
                // is 0 unless an id was already set.
                LogError(0, new ClaString("Error in GetWelboreByName: " + RTLProcs.CLIP(Label) + " : " + e.Message, ClaString.EStringKind.CString));
            }
            // Defaults to 0 on any failure path, the same as GetReservoirByName; failures are also
            // recorded in the error log.
            return (int)(pGetWelboreByName);
        }
        /// <summary>
        /// Creates or updates the Cases.Completion row that joins a case to a wellbore, and does
        /// nothing unless both ids are positive. An existing row, found by wellbore and case, keeps
        /// its CompletionDate and has its API, perforations and TubingDiameter overwritten.
        /// </summary>
        [NonProc()]
        public void SetCaseZone(int casecaseid,int zoneid,[ClaType(EClaType.CString),ParamType(EParamType.Reference)] ClaString __CLA_compapi__CLA_ID_71,int LPerf,int UPerf,double TD) {
            ClaString compapi = (ClaString)__CLA_compapi__CLA_ID_71;
            string pquery;
            ClaString ss = new ClaString(ClaString.EStringKind.CString);
            DateTime dt;
            int pSetCase = 0;
            string dasql;
            ClaString mycompapi = new ClaString(ClaString.EStringKind.CString);
            try {
                mycompapi.AssignString(RTLProcs.CLIP(compapi));
                if (RTLSupport.StringEqual(mycompapi, "")) mycompapi.AssignString("0000000000");
                // New completions get the fixed early date built here; ToShortDateString formats
                // it with the current thread culture, which beginPhdImport sets to en-US.
                dt = new DateTime(1799, 12, 31);
                dasql = dt.ToShortDateString();
                if (casecaseid > 0 && zoneid > 0) {
                    ss.AssignString(CleanString(mycompapi));
                    pquery = $@"select CompletionId from Cases.Completion cz  where WellboreId = {zoneid} and CaseId = {casecaseid}";
                    pSetCase = QuerySingleValue(pquery);
                    if (pSetCase <= 0) {
                        // TD is also formatted into the SQL text with the thread culture, so the
                        // decimal separator depends on it. FracProppant is inserted as 0.
                        pquery = $@"insert into Cases.Completion (WellboreId, CaseId, CompletionAPI,LowerPerf,UpperPerf,CompletionDate,TubingDiameter,FracProppant) values({zoneid},{casecaseid}, '{QuoteSqlText(RTLProcs.CLIP(ss))}' ,{LPerf},{UPerf},' {dasql}' ,{TD} ,0 )";
                        NonQuery(pquery);
                    } else {
                        // The update writes the clipped API without CleanString, while the insert
                        // above uses the cleaned copy in ss.
                        pquery = $@"update Cases.Completion set CompletionAPI = '{QuoteSqlText((string)mycompapi)}' , LowerPerf = {LPerf} , UpperPerf = {UPerf}, TubingDiameter = {TD} where CompletionId = {pSetCase}";
                        NonQuery(pquery);
                    }

                }
            } catch (Exception e) {
                // Errors are logged against the case id given.
                LogError(casecaseid, new ClaString("Error in SetCaseCompletion :" + e.Message, ClaString.EStringKind.CString));
            }
        }
        /// <summary>
        /// Reads the models path through a Tit_FileCl built on this import's connection and name,
        /// and disposes it afterwards. On an exception it shows a message and returns an empty
        /// string.
        /// </summary>
        [NonProc()]
        public string GetModelsPath() {
            string pGetModelsPath = "";
            try {
                Tit_FileCl tit = new Tit_FileCl(iAdo, phdname, this);
                pGetModelsPath = (string)tit.GetModPath();
                RTLProcs.DISPOSE(tit);tit=null;
            } catch (Exception e) {
                RTLProcs.MESSAGE("Error: " + e.Message);
            }
            return (string)(pGetModelsPath);
        }
        [NonProc()]
        public ClaString GetFilenameComponent([ClaType(EClaType.CString),ParamType(EParamType.Reference)] ClaString __CLA_pPath__CLA_ID_72,byte pStripExtension) {
            ClaString pPath = (ClaString)__CLA_pPath__CLA_ID_72;
            long LC = 0;
            long LP = 0;
            long LS = 0;
            long L = 0;
            ClaString lRetVal = new ClaString(ClaString.EStringKind.CString);

            lRetVal.AssignString("");
            LS = 0;
            L = 0;
            // Returns the last component of a path, optionally without its extension. The scan
            // runs backward from the last non-blank character and stops at the first '\' or '/'.
            // LS keeps only the first dot met, which is the last dot of the name; dots in
            // directory parts are never reached.
            LC = RTLProcs.LEN(RTLProcs.CLIP(pPath)) - 1;
            for (LP = LC; LP >= 0; LP += -1) {
                int ch = RTLProcs.VAL(pPath.GetSlice((int)LP, (int)LP + 1));
                if (ch == RTLProcs.VAL("\\")) {
                    L = LP;
                    break;
                }
                if (ch == RTLProcs.VAL("/")) {
                    L = LP;
                    break;
                }
                if (ch == RTLProcs.VAL(".") && !RTLSupport.CastNumToBool(LS)) {
                    LS = LP;
                }
            }

            // An L of 0 counts as no separator, so a separator at index 0 is handled like a bare
            // name.
            if (RTLSupport.CastNumToBool(L)) {
                // A path that ends with a separator yields an empty result.
                if (L == LC) {
                    lRetVal.AssignString("");
                } else if (RTLSupport.CastNumToBool(pStripExtension) && RTLSupport.CastNumToBool(LS)) {
                    // With stripping on and a dot found, returns the text between the separator
                    // and that dot.
                    lRetVal.AssignString(pPath.GetSlice((int)(L + 1), (int)(LS - 1) + 1));
                } else {
                    lRetVal.AssignString(pPath.GetSlice((int)(L + 1), (int)LC + 1));
                }

            } else if (RTLSupport.CastNumToBool(pStripExtension) && RTLSupport.CastNumToBool(LS)) {
                // With no separator, stripping returns the text before the dot, or an empty result
                // when LS is 1.
                if (LS == 1) {
                    lRetVal.AssignString("");
                } else {
                    lRetVal.AssignString(pPath.GetSlice(1, (int)(LS - 1) + 1));
                }

            } else {
                // With no separator and nothing to strip, returns the path unchanged.
                lRetVal.AssignString(pPath);
            }
            return (ClaString)(new ClaString((string)lRetVal, ClaString.EStringKind.CString));}
        /// <summary>
        /// Prepares the connection and tables for an import; status codes 1 to 4 mark progress
        /// through the steps.
        /// </summary>
        [NonProc()]
        public void beginPhdImport() {
            this.writestatus(1);
            // The connection is opened first because sp_set_session_context applies to the current
            // session, so later statements on this connection can read the Import key.
            this.iAdo.openConnection();

            string query = $@"exec sys.sp_set_session_context @key = N'Import', @value = '1';";
            NonQuery(query);

            this.writestatus(2);
            // The join table is deleted and then recreated, so each import starts with a fresh
            // table.
            this.DeleteCaseJoinTable();
            this.writestatus(3);
            this.CreateCaseJoinTable();
            this.writestatus(4);
            // The culture applies only to the current thread and sets number and date formatting
            // for SQL text built later on it, such as in SetCaseZone.
            System.Globalization.CultureInfo culInfo=System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = culInfo;
        }
        /// <summary>
        /// Writes every ProductNameQ entry, by position from 1 to the record count, to queue.txt in
        /// the working directory. Each entry is one line with its fields separated by " : ", and
        /// the file is overwritten on every call.
        /// </summary>
        [NonProc()]
        public void DebugCase(int lseid) {
            int x = 0;
            ClaString ss = new ClaString(ClaString.EStringKind.CString);
            System.IO.StreamWriter rw = new System.IO.StreamWriter("queue.txt");
            for (x = 1; x <= (RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ProductNameQ)); x++) {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ProductNameQ, x);
                rw.WriteLine(GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.CorpProductId + " : " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.OrigName + " : " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.Pcode + " : " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ProdType + " : " + GlobalFileDefine.__CLA_CVar_ProductNameQ.__CLA_RECORD.ShowDescr);
            }

            rw.Close();
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside the '...' literals built by string
        /// interpolation above; null becomes an empty string.
        /// </summary>
        private static string QuoteSqlText(string value) {
            return value == null ? "" : value.Replace("'", "''");
        }
    } // Procedure loadDataReader.ImportPhdTpsBaseCl
}
