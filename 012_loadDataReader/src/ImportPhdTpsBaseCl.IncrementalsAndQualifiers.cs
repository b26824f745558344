/*
 * Holds database helpers for an import run. Small lookups return one value each: a project's
 * report year, the gas base unit and a phase's conversion unit. Writers add case notes, fiscal
 * models, product-join rows and deletes. Larger passes link incremental and recompletion child
 * cases to parent cases, attach cash templates and default graphs, and resolve qualifier ids and
 * linked scenarios. Most methods share state through the queues in GlobalFileDefine: they set key
 * fields on a queue's current record, call RTLProcs.GET, test ERRORCODE, then read the record or
 * write it back with PUT. SQL runs through QuerySingleValue, NonQuery and the shared iAdo
 * connection.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Clarion;
using System.Text.RegularExpressions;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Common;

namespace loadDataReader
{
    public partial class ImportPhdTpsBaseCl
    {
        /// <summary>
        /// Removes every character that is not an ASCII letter, digit, space or hyphen, then
        /// returns true only when nothing was removed. For example, "ab-12" is unchanged and gives
        /// true, while "{ab-12}" loses its braces and gives false.
        /// </summary>
        [NonProcAttribute()]
        public bool IsGuid(string guidString)
        {
            bool returnValue = false;

            returnValue = false;
            Regex Reg = new Regex("[^a-zA-Z0-9 -]");
            string vstr;
            vstr = Reg.Replace(guidString,"");

            // Both sides are clipped, so trailing blanks in the input never decide the result.
            if (RTLSupport.StringEqual(RTLProcs.CLIP(vstr),RTLProcs.CLIP(guidString)))
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the year of ReportDate from the ProjectScenario row with CorpScenarioId 1 for
        /// the project. A ProjId of zero or less skips the query and returns 0. A queried year of
        /// 1800 or less is also turned into 0, so 2019 comes back as 2019 but 1800 gives 0. Any
        /// exception is logged against case 0 and 0 is returned.
        /// </summary>
        [NonProcAttribute()]
        public int GetReportDateYear(int ProjId)
        {
            int returnValue = 0;
            string vstrsql;
            int qval = 0;

            returnValue = 0;

            try
            {
                if (ProjId > 0)
                {
                    vstrsql = "select year(tab.ReportDate) from ProjectScenario tab where tab.ProjProjectId = " + ProjId.ToString() + " and tab.CorpScenarioId = 1";

                    qval = QuerySingleValue(vstrsql);
                    // Anything at or below 1800 is not treated as a usable year.
                    if (qval > 1800)
                    {
                        returnValue = qval;
                    }
                    else
                    {
                        returnValue = 0;
                    }
                }
            }
            catch (Exception e)
            {
                LogError(0, new ClaString("Error in GetReportDateYear for " + ProjId.ToString() + " : " + e.Message));
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the first lsedata record and follows that case's convention to the unit used for
        /// product 1, returning that unit's CorpBaseUnitId. A positive result is returned as is,
        /// and any other result gives 0.
        /// </summary>
        [NonProcAttribute()]
        public int GetGasBaseUnit()
        {
            int returnValue = 0;
            string vstrsql;
            int qval = 0;
            int vCaseId = 0;

            returnValue = 0;
            try
            {
                // The 1 is set before the GET. If the first record's CaseCaseId is zero or less,
                // or the GET throws, the method returns 1 rather than 0.
                returnValue = 1;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, 1);
                vCaseId = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                if (vCaseId > 0)
                {
                    vstrsql = "select cu.CorpBaseUnitId from Cases.cases cc inner join Corp.ConventionUnit ccu on ccu.CorpConventionId = cc.CorpConventionId inner join Corp.Unit cu on cu.CorpUnitId = ccu.NUnitId where ccu.CorpProductId = 1 and cc.CaseCaseId = " + vCaseId.ToString();
                    qval = QuerySingleValue(vstrsql);
                    if (qval > 0)
                    {
                        returnValue = qval;
                    }
                    else
                    {
                        returnValue = 0;
                    }
                }
            }
            catch (Exception err)
            {
                LogError(0, new ClaString("Error in GetGasBaseUnit : " + err.Message));
            }
            return returnValue;
        }

        /// <summary>
        /// Opens iAdo only when it is not already open, then reports whether it is open now.
        /// Callers such as CheckQualProd skip all their work when this returns false.
        /// </summary>
        [NonProcAttribute()]
        private bool CheckConnection()
        {
            bool returnValue = false;
            returnValue = false;

            if (iAdo.State != System.Data.ConnectionState.Open)
            {
                iAdo.openConnection();
            }

            if (iAdo.State == System.Data.ConnectionState.Open)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a phase code to a unit id. Ethane, propane and butane return UNIT_INDIVIDUAL
        /// without any lookup. Every other code is looked up in ConvUnitQ for the current
        /// convention. If that entry is found and its NUnit exists in CorpUnitQ, the unit's
        /// CorpBaseUnitId is returned; if NUnit is not in CorpUnitQ, NUnit itself is returned. If
        /// no ConvUnitQ entry matches, the result is 0. The result depends on whichever lsedata
        /// record is current when this is called.
        /// </summary>
        [NonProcAttribute()]
        public int GetConvUnit(int pcode, bool @base)
        {
            int returnValue = 0;

            returnValue = 0;

            switch (pcode) 
            {
                case (int)phdsqlLib.enums.ph_enumphases.PH_ETHANE:
                case (int)phdsqlLib.enums.ph_enumphases.PH_PROPANE:
                case (int)phdsqlLib.enums.ph_enumphases.PH_BUTANE:
                    returnValue = (int)phdsqlLib.enums.ph_enumunits.UNIT_INDIVIDUAL;
                    break;
                default:
                    break;
            }
            if (returnValue == 0)
            {
                // A record without a positive ConvId falls back to newconvid, so a lease with
                // ConvId 0 uses the newly created convention.
                if ((GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.ConvId <= 0))
                {
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid = GlobalFileDefine.newconvid;
                }
                else
                {
                    GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.convid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.ConvId;
                }

                GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.PCode = pcode;
                // Fetches the ConvUnitQ entry matching the convid and PCode set above. A failure
                // leaves returnValue at 0.
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ConvUnitQ, 2, 4);
                if (!(RTLProcs.ERRORCODE() > 0))
                {
                    GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId = GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ, new int[] { 1 });
                    if (!(RTLProcs.ERRORCODE() > 0))
                    {
                        returnValue = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpBaseUnitId;
                    }
                    else
                    {
                        returnValue = GlobalFileDefine.__CLA_CVar_ConvUnitQ.__CLA_RECORD.NUnit;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Inserts one Cases.FiscalModels row for each Cases.Scenario row of the case. Each row
        /// pairs the case id, the constant 1 and the id of the cash template that has this label
        /// and whose ParentId is usid. Single quotes in the label are doubled so it stays one SQL
        /// literal. On failure only a fixed message is logged, without the exception text.
        /// </summary>
        [NonProcAttribute()]
        private void SetStateProdTax(ClaString label,int casecaseid, int usid)
        {
            ClaString locLabel = new ClaString(label);
            try
            {
                string tStr;
                tStr = "insert into Cases.FiscalModels " + "select cs.CaseCaseId,1,mct.ModelCashTemplateId from Cases.Scenario cs inner join Model.CashTemplate mct on mct.Label = '" + ((string)locLabel).Replace("'", "''") + "' where cs.CaseCaseId = " + casecaseid.ToString() + " and mct.ParentId = " + usid.ToString();
                NonQuery(tStr);
            }
            catch (Exception err)
            {
                LogError(casecaseid, new ClaString("Error attaching State Prod Tax Cash Template."));
            }
        }

        /// <summary>
        /// Writes a note row for the case, cleaned first with FixStringSQL. Nothing is written when
        /// the cleaned text is blank after clipping, so "   " adds no row.
        /// </summary>
        [NonProcAttribute()]
        public void SetCaseNote(int caseid, string istr)
        {
            string tmpstr;
            string retstr;
            string tstr = (string)FixStringSQL(new ClaString(istr));
            DateTime t = DateTime.Today;
            // DateTime.Today is local midnight, so converting it to UTC shifts the time. At UTC-6,
            // for example, the stored value becomes 06:00 on the same day. The text is then
            // formatted with the current culture.
            tmpstr = t.ToUniversalTime().ToString();
            if (RTLSupport.StringNotEqual(RTLProcs.CLIP(tstr),""))
            {
                retstr = "insert into Cases.Notes (CaseCaseId, NoteDate,Note) values(" + caseid.ToString() + ",'" + tmpstr + "','" + tstr + "')";
                NonQuery(retstr);
            }
        }

        /// <summary>
        /// Rebuilds CorpCurrQ from every currency in CorpCurrencyClass. FREE empties the queue
        /// first, so calling this again does not duplicate entries. Each entry carries the currency
        /// id and its clipped, upper-cased code as the label.
        /// </summary>
        [NonProcAttribute()]
        private void LoadCorpCurr()
        {
            #region definitions
            CorpCurrencyClass cClass;
            #endregion definitions

            int ctr = 0;
            ClaString tstr = new ClaString();

            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_CorpCurrQ);
            phdBaseListCl<CorpCurrencyStruc> tq = new phdBaseListCl<CorpCurrencyStruc>();

            cClass = CorpCurrencyClass.CorpCurrencyClassInstance;
            cClass.getAll();
            ctr = 0;
            for (ctr = 0; ctr <= cClass.WorkList.Count - 1; ctr++)
            {
                GlobalFileDefine.__CLA_CVar_CorpCurrQ.__CLA_RECORD.newid = cClass.WorkList[ctr].CorpCurrencyId;
                GlobalFileDefine.__CLA_CVar_CorpCurrQ.__CLA_RECORD.label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(cClass.WorkList[ctr].CurrencyCode)));
                tstr.AssignString(cClass.WorkList[ctr].CurrencyCode);
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_CorpCurrQ);
            }
            RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_CorpCurrQ);



        }

        /// <summary>
        /// Links child cases to parent cases for each EcoDataQ entry not yet marked incrdone, once
        /// per PartQ entry. An entry with IncrParent set is linked as an incremental with offset 0.
        /// An entry with RcmpPar set is linked as a recompletion using RcmpOffset. When firsttime
        /// is true the pass also clears dates and writes case multipliers and cutoffs, and errors
        /// are swallowed. When it is false, errors are logged, recompletion offsets are rewritten
        /// and IncrementalProperties is bulk inserted.
        /// </summary>
        [NonProcAttribute()]
        private void SetupIncrementals(bool firsttime)
        {
            int err = 0;
            int caseidfrom = 0;
            int childid = 0;
            int vOffset = 0;
            int ctr = 0;
            ClaString cmdtext = new ClaString();
            int scentype = 0;
            int scenid = 0;
            ctr = 1;
            // The step is always 1, so ctr runs from 1 up to the queue's record count and stops
            // early at the first failed GET.
            int loop_2 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_EcoDataQ);
            int loop_3 = ((int)1);
            for (; loop_3 >= 0 && ctr <= loop_2 || loop_3 < 0 && ctr >= loop_2; ctr += loop_3)
            {
                caseidfrom = 0;
                childid = 0;
                scentype = ((int)LinksGroupTypeEnum.Incrementals);
                vOffset = 0;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EcoDataQ, ctr);
                if (RTLProcs.ERRORCODE()>0)
                {
                    break;
                }
                // incrdone is checked once per entry before the PartQ loop. Every PartQ entry in
                // the current pass is still handled, but a later pass skips an entry once any link
                // for it has been made.
                if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.incrdone == false)
                {
                    if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.IncrParent > 0)
                    {
                        childid = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                        caseidfrom = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.IncrParent);
                    }
                    int loop_4 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartQ);
                    int loop_5 = ((int)1);
                    for (var loopCtr = 1; loop_5 >= 0 && loopCtr <= loop_4 || loop_5 < 0 && loopCtr >= loop_4; loopCtr += loop_5)
                    {
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ, loopCtr);
                        if (RTLProcs.ERRORCODE()>0)
                        {
                            break;
                        }
                        try
                        {
                            // Entries for scenario 1 are always processed. Entries for any other
                            // scenario are processed only if PartListQ has an entry for this group
                            // and lease.
                            if (GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId != 1)
                            {
                                GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.Groupid = GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid;
                                GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId;
                                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartListQ, 1, 2);
                                if (RTLProcs.ERRORCODE() > 0)
                                {
                                    continue;
                                }
                            }
                            scenid = GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId;
                            childid = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                            if (firsttime == true)
                            {
                                // EclKillDates runs for every processed scenario on the first
                                // pass, before the check on the child case id below.
                                EclKillDates(scenid);
                            }
                            if (!(childid > 0))
                            {
                                continue;
                            }
                            // When only one multiplier is set, the zero one becomes 1.0. For
                            // example, CaseMult 0 and VolMult 2.5 become 1.0 and 2.5. When both
                            // are zero, no multiplier is written. The defaulting happens on both
                            // passes, but SetCaseMult runs only on the first.
                            if ((GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.CaseMult != 0 || GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.VolMult != 0))
                            {
                                if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.CaseMult == 0)
                                {
                                    GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.CaseMult = ((double)1.0);
                                }
                                if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.VolMult == 0)
                                {
                                    GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.VolMult = ((double)1.0);
                                }
                                if (firsttime == true)
                                {
                                    SetCaseMult(scenid, childid, (double)GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.CaseMult, (double)GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.VolMult);
                                }
                            }
                            if (firsttime == true)
                            {
                                SetCaseCutoffs(scenid, childid);
                            }
                            if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.IncrParent > 0)
                            {
                                childid = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                                // The parent case is resolved within the same group as the current
                                // PartQ entry, so each scenario links to its own copy of the
                                // parent case.
                                caseidfrom = GetCaseIdinScen(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.IncrParent,GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid);
                                vOffset = 0;
                                scentype = ((int)LinksGroupTypeEnum.Incrementals);
                                // The stored procedure is called only when the scenario, child and
                                // parent ids are all positive. Otherwise nothing is linked and
                                // incrdone stays unchanged.
                                if (GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId > 0 && childid > 0 && caseidfrom > 0)
                                {
                                    iAdo.clearParameters();
                                    iAdo.AddInputParameter<int>("inGroupType", scentype);
                                    iAdo.AddInputParameter<int>("inScenId", GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId);
                                    iAdo.AddInputParameter<int>("inBaseCaseId", caseidfrom);
                                    iAdo.AddInputParameter<int>("inChildCaseId", childid);
                                    iAdo.AddInputParameter<int>("inOffset", vOffset);
                                    // cmdtext keeps a description of the last call so the catch
                                    // block can report which link failed.
                                    cmdtext.AssignString("Calling LinksIns_ChildCase with params: GroupType = " + scentype.ToString() + " , ScenId = " + GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId.ToString() + " , BaseCaseId = " + caseidfrom.ToString() + " , ChildCaseId = " + childid.ToString() + " , Offset = " + vOffset.ToString());
                                    err = iAdo.ExecuteNonQueryOut("dbo.LinksIns_ChildCase", CommandType.StoredProcedure, 0);

                                    // incrdone is set and written back whatever the procedure
                                    // returned. A failed link is therefore not retried in a later
                                    // pass.
                                    GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.incrdone =(true);
                                    RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_EcoDataQ);

                                    // Incremental properties are recorded only when the procedure
                                    // returns a positive value.
                                    if (err > 0)
                                    {
                                        SetIncrProps(childid, GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId, GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId);
                                    }
                                }
                                
                            }
                            

                            if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.RcmpPar > 0)
                            {
                                childid = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                                caseidfrom = GetCaseIdinScen(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.RcmpPar, GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid);
                                // Unlike the incremental link, a recompletion link carries the
                                // entry's RcmpOffset and never calls SetIncrProps.
                                vOffset = (int)GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.RcmpOffset;
                                scentype = ((int)LinksGroupTypeEnum.Recompletion);
                                
                                
                                    if (GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId > 0 && childid > 0 && caseidfrom > 0)
                                    {
                                        iAdo.clearParameters();
                                        iAdo.AddInputParameter<int>("inGroupType", scentype);
                                        iAdo.AddInputParameter<int>("inScenId", GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId);
                                        iAdo.AddInputParameter<int>("inBaseCaseId", caseidfrom);
                                        iAdo.AddInputParameter<int>("inChildCaseId", childid);
                                        iAdo.AddInputParameter<int>("inOffset", vOffset);
                                        cmdtext.AssignString("Calling LinksIns_ChildCase with params: GroupType = " + scentype.ToString() + " , ScenId = " + GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId.ToString() + " , BaseCaseId = " + caseidfrom.ToString() + " , ChildCaseId = " + childid.ToString() + " , Offset = " + vOffset.ToString());
                                        err = iAdo.ExecuteNonQueryOut("dbo.LinksIns_ChildCase", CommandType.StoredProcedure, 0);
                                        GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.incrdone = (true);
                                        RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_EcoDataQ);
                                    }
                            }
                        }
                        catch
                        {
                            // On the first pass any exception is ignored and the loop moves on to
                            // the next PartQ entry.
                            if (!firsttime)
                            {
                                LogError(childid, new ClaString("Error Setting up Incr/Rcmp: " + (string)cmdtext));
                            }
                        }
                    }
                    
                }
            }
            // Only on the later pass: every entry with a recompletion parent gets its Offset
            // rewritten on GroupType 7 rows for its case, whether or not a link was made in this
            // pass. IncrementalProperties is then bulk inserted.
            if (!firsttime)
            {
                string st;
                ctr = 1;
                int loop_6 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_EcoDataQ);
                int loop_7 = ((int)1);
                for (; loop_7 >= 0 && ctr <= loop_6 || loop_7 < 0 && ctr >= loop_6; ctr += loop_7)
                {
                    childid = 0;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EcoDataQ, ctr);
                    if (RTLProcs.ERRORCODE()>0)
                    {
                        break;
                    }
                    if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.RcmpPar > 0)
                    {
                        childid = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                        if (childid > 0)
                        {
                            st = "update cases.LinksCaseGroup set Offset = " + GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.RcmpOffset.ToString() +"where GroupType = 7 and Caseid = " + childid.ToString();
                            NonQuery(st);
                        }
                    }
                }
                try
                {
                    // A bulk-insert failure is logged against case 0 and does not stop the caller.
                    iAdo.bulkInsert("Cases.IncrementalProperties", IncrementalProperties, false);
                }
                catch(Exception e)
                {
                    LogError(0, new ClaString("Error on bulk insert Incr Properties: " + e.Message));
                }
            }
        }

        /// <summary>
        /// Runs only when the connection is open, in two passes over lsedata. The first pass links
        /// cash templates. A lease whose LSE_US_STATE_TEMPLATE misc value is positive gets that
        /// state template, found through ModelCashTemplateQ. A lease with an entry in CaseCashTempQ
        /// also gets that entry's template. The second pass sets each case's MajorPhaseId and calls
        /// cases.AddDefaultGraphs with a unit type chosen per lease.
        /// </summary>
        [NonProcAttribute()]
        private void CheckQualProd()
        {
            int ctr = 0;
            int caseidfrom = 0;
            int templateid = 0;
            ClaString nstr = new ClaString();
            string cmdstr;
            int defusid = 0;
            int graphtype = 0;

            if (CheckConnection())
            {
                cmdstr = "select min(ModelCashTemplateId) from Model.CashTemplate where Label = 'United States'";
                defusid = QuerySingleValue(cmdstr);
                ctr = 1;
                int loop_8 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata);
                int loop_9 = ((int)1);
                for (; loop_9 >= 0 && ctr <= loop_8 || loop_9 < 0 && ctr >= loop_8; ctr += loop_9)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, ctr);
                    caseidfrom = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;

                    // The misc value is read with index 0 for this lease's id and cast to a
                    // template id. Zero or a negative value skips the state link.
                    templateid = (int)GetMscLongValue(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, 0, (int)phdsqlLib.enums.MSCRECS.LSE_US_STATE_TEMPLATE);
                    if (templateid > 0)
                    {
                        GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.TplId = templateid;
                        RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ, new int[] { 4 });
                        defusid = GlobalFileDefine.__CLA_CVar_ModelCashTemplateQ.__CLA_RECORD.ModelCashTemplateId;
                        LinkCashTemplate(defusid, caseidfrom);
                    }
                    // This link runs independently of the state template, so a lease can be linked
                    // to both templates.
                    GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__CLA_RECORD.lseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id;
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CaseCashTempQ, new int[] { 1 });
                    if (!(RTLProcs.ERRORCODE() > 0))
                    {
                        templateid = GlobalFileDefine.__CLA_CVar_CaseCashTempQ.__CLA_RECORD.cashtempid;
                        if (templateid > 0 && caseidfrom > 0)
                        {
                            LinkCashTemplate(templateid, caseidfrom);
                        }
                    }
                }
                ctr = 1;
                int loop_10 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_lsedata);
                int loop_11 = ((int)1);
                for (; loop_11 >= 0 && ctr <= loop_10 || loop_11 < 0 && ctr >= loop_10; ctr += loop_11)
                {
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_lsedata, ctr);
                    // The later check wins: a capital case gets UTCAPCONTECO even when it is also
                    // flagged as a waterflood.
                    graphtype = (int)phdsqlLib.enums.unit_type.UTPHYSICAL;
                    if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.Waterflood == true)
                    {
                        graphtype = (int)phdsqlLib.enums.unit_type.UTWATERFLOOD;
                    }
                    if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseType == ((int)phdsqlLib.enums.db_enumcasetype.DB_ENUMTYPECAPITAL))
                    {
                        graphtype = (int)phdsqlLib.enums.unit_type.UTCAPCONTECO;
                    }
                    caseidfrom = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
                    // Leases without a case id are skipped entirely, with no phase update and no
                    // graphs.
                    if (caseidfrom > 0)
                    {
                                iAdo.clearParameters();
                        cmdstr = "update Cases.Cases set MajorPhaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase.ToString() + " where CaseCaseId = " + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString();
                        NonQuery(cmdstr);
                        iAdo.clearParameters();
                        iAdo.AddInputParameter<int>("inCaseId", caseidfrom);
                        iAdo.AddInputParameter<int>("unitType", graphtype);
                        iAdo.ExecuteNonQueryOut("cases.AddDefaultGraphs", CommandType.StoredProcedure, 0);
                    }
                }
                LogTime(new ClaString("AddDefaultGraphs"));
            }
        }

        /// <summary>
        /// For each ArcQueue entry, looks up the Corp.Qualifier id whose label matches the entry's
        /// cleaned, clipped label and stores any positive match back with PUT. Entries without a
        /// match keep their current CorpQualifierId. The first failed GET ends the whole method.
        /// </summary>
        [NonProcAttribute()]
        private void GetQualIds()
        {
            int ctr = 0;
            int err = 0;
            string s;
            int loop_12 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_ArcQueue);
            ctr = 1;
            for (; ctr >= 0 && ctr <= loop_12 || ctr < 0 && ctr >= loop_12; ctr++)
            {
                err = 0;
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ArcQueue, ctr);
                if (RTLProcs.ERRORCODE() > 0)
                {
                    return;
                }
                s = (string)FixStringSQL(GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.label);
                string sqlStmt = "select cq.CorpQualifierId from Corp.Qualifier cq where cq.Label = '" + RTLProcs.CLIP(s) + "'";
                err = QuerySingleValue(sqlStmt);
                if (err > 0)
                {
                    GlobalFileDefine.__CLA_CVar_ArcQueue.__CLA_RECORD.CorpQualifierId = err;
                    RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ArcQueue);
                }
            }
        }

        /// <summary>
        /// Deletes the Cases.Cases row for every CaseCaseId queued in DelCaseQ, one statement per
        /// entry. A failed GET skips only that entry, unlike GetQualIds, which stops at the first
        /// failure.
        /// </summary>
        [NonProcAttribute()]
        private void DeleteJunkCases()
        {
            string retstr;
            int ctr = 0;
            int dcount = 0;
            dcount = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_DelCaseQ);

            ctr = 1;
            int loop_13 = RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_DelCaseQ);
            for (; ctr >= 0 && ctr <= loop_13 || ctr < 0 && ctr >= loop_13; ctr++)
            {
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_DelCaseQ, ctr);
                if (!(RTLProcs.ERRORCODE() > 0))
                {
                    iAdo.clearParameters();
                    retstr = "delete from Cases.Cases where CaseCaseId = " + GlobalFileDefine.__CLA_CVar_DelCaseQ.__CLA_RECORD.CaseCaseId.ToString();
                    NonQuery(retstr);
                }
            }
        }

        /// <summary>
        /// Adds one CorpProductId and Pcode pair to #ProdJoin. Because a # table is a session
        /// temporary table, it must already exist in the session NonQuery runs in. A failure is
        /// logged with the product id and otherwise ignored.
        /// </summary>
        [NonProcAttribute()]
        public void AddtoProdJoin(int CorpProdId,int pcode)
        {
            try
            {
                string insstmt;
                insstmt = "insert into #ProdJoin (CorpProductId,Pcode) values( " + CorpProdId.ToString() + " , " + pcode.ToString() + ")";
                NonQuery(insstmt);
            }
            catch (Exception)
            {
                LogError(new ClaString("Error adding to #ProdJoin prodid of : " + CorpProdId.ToString()));
            }
        }

        /// <summary>
        /// Empties and refills ScenQ from Corp.Scenario, reading column 0 as the id and column 1 as
        /// the label. It then fills LinkedScenQ from Corp.LinkedScenarios, turning each parent and
        /// child label into a scenario id by label lookup in ScenQ. ScenQ must be complete before
        /// the second query, because every linked row depends on it. Any exception adds a single
        /// UserErrorQ entry for case 0.
        /// </summary>
        [NonProcAttribute()]
        private void LoadLinkedScenarios()
        {
            string tstr;
            int locval;
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_ScenQ);
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_LinkedScenQ);
            try
            {
                iAdo.CmdText = "select * from Corp.Scenario";
                iAdo.CmdType = CommandType.Text;
                iAdo.clearParameters();
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    locval = iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_ScenQ.__CLA_RECORD.scenid = (locval);
                    tstr = iAdo.GetString(1);
                    GlobalFileDefine.__CLA_CVar_ScenQ.__CLA_RECORD.label.AssignString(RTLProcs.CLIP(tstr));
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ScenQ);
                }
                // The first reader is closed before the same iAdo command runs the second query.
                iAdo.CloseReader();
                iAdo.CmdText = "select * from Corp.LinkedScenarios";
                iAdo.CmdType = CommandType.Text;
                iAdo.clearParameters();
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    tstr = iAdo.GetString(0);
                    GlobalFileDefine.__CLA_CVar_LinkedScenQ.__CLA_RECORD.parlab.AssignString(RTLProcs.CLIP(tstr));
                    tstr = iAdo.GetString(1);
                    GlobalFileDefine.__CLA_CVar_LinkedScenQ.__CLA_RECORD.childlab.AssignString(RTLProcs.CLIP(tstr));
                    GlobalFileDefine.__CLA_CVar_ScenQ.__CLA_RECORD.label.AssignString(GlobalFileDefine.__CLA_CVar_LinkedScenQ.__CLA_RECORD.parlab);
                    // Looks up ScenQ by the label just assigned, so the current ScenQ record
                    // becomes the parent scenario.
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ScenQ, new int[] { 2 });
                    GlobalFileDefine.__CLA_CVar_LinkedScenQ.__CLA_RECORD.parid = GlobalFileDefine.__CLA_CVar_ScenQ.__CLA_RECORD.scenid;
                    GlobalFileDefine.__CLA_CVar_ScenQ.__CLA_RECORD.label.AssignString(GlobalFileDefine.__CLA_CVar_LinkedScenQ.__CLA_RECORD.childlab);
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ScenQ, new int[] { 2 });
                    GlobalFileDefine.__CLA_CVar_LinkedScenQ.__CLA_RECORD.childid = GlobalFileDefine.__CLA_CVar_ScenQ.__CLA_RECORD.scenid;
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_LinkedScenQ);
                }
            }
            catch (Exception)
            {
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = 0;
                GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Unable to load LinkedScenarios.");
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
            }
            // Runs after both success and failure, closing whichever reader was opened last.
            iAdo.CloseReader();
        }
    }
}
