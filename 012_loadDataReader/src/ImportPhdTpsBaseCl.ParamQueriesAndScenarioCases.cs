using System;
using System.Data;
using Clarion;
using PRIVARA.Common;

namespace loadDataReader
{
    public partial class ImportPhdTpsBaseCl
    {
        /// <summary>
        /// Runs sql with the values as parameters @p0, @p1, ... in order. With idOut the statement
        /// is one insert and the identity it made is returned (-1 when none); otherwise the number
        /// of rows touched. Failures are queued against the current lease and give -1.
        /// </summary>
        [NonProc]
        public int SqlParam(string sql, bool idOut, params object[] values)
        {
            int retval = -1;
            if (!CheckConnection()) return retval;
            try
            {
                iAdo.clearParameters();
                iAdo.CmdType = CommandType.Text;
                for (int i = 0; i < values.Length; i++) iAdo.AddInputParameter<object>("@p" + i, values[i]);
                if (idOut)
                {
                    iAdo.CmdText = sql + "; set @outAutoId = isnull(scope_identity(), -1)";
                    iAdo.AddOutputParameter<Int32>("@outAutoId");
                    retval = iAdo.ExecuteNonQueryOut(iAdo.CmdText, iAdo.CmdType, iAdo.Command.Parameters.Count - 1);
                }
                else
                {
                    iAdo.CmdText = sql;
                    retval = iAdo.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                LogError(GlobalFileDefine.lsedata.__CLA_RECORD.lse_id, new ClaString("Error in SqlParam: " + e.Message + " : " + sql));
            }
            return retval;
        }

        /// <summary>The int in the first column of the first row of sql run with parameters @p0, @p1, ...; -1 when none.</summary>
        [NonProc]
        public int QueryParam(string sql, params object[] values)
        {
            int retval = -1;
            if (!CheckConnection()) return retval;
            try
            {
                iAdo.clearParameters();
                iAdo.CmdType = CommandType.Text;
                iAdo.CmdText = sql;
                for (int i = 0; i < values.Length; i++) iAdo.AddInputParameter<object>("@p" + i, values[i]);
                iAdo.ExecuteReader();
                if (iAdo.Read() && !iAdo.IsDbNull(0)) retval = iAdo.GetInt32(0);
            }
            catch (Exception e)
            {
                LogError(0, new ClaString("Error in QueryParam: " + e.Message + " : " + sql));
            }
            iAdo.CloseReader();
            return retval;
        }

        /// <summary>
        /// Ends the run begun by beginPhdImport: drops the session's join tables unless they are to
        /// be left for debugging, and closes the connection.
        /// </summary>
        [NonProc]
        public void endPhdImport()
        {
            if (!LeaveTempTables)
            {
                DeleteCaseJoinTable();
            }
            iAdo.closeConnection();
        }

        /// <summary>Loads the unit conversion factors (from unit, to unit) into ConvertUnitQ.</summary>
        [NonProc]
        private void LoadConvertUnits()
        {
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_ConvertUnitQ);
            iAdo.CmdText = "select cb.FromUnit, cbu.ToUnit, cbu.ConvertFactor from Corp.ConvertBaseUnit cbu inner join Corp.ConvertBase cb on cb.CorpConvertBaseId = cbu.CorpConvertBaseId";
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    GlobalFileDefine.__CLA_CVar_ConvertUnitQ.__CLA_RECORD.FromUnit = iAdo.GetInt32(0);
                    GlobalFileDefine.__CLA_CVar_ConvertUnitQ.__CLA_RECORD.ToUnit = iAdo.GetInt32(1);
                    GlobalFileDefine.__CLA_CVar_ConvertUnitQ.__CLA_RECORD.ConvertFactor = iAdo.GetDouble(2);
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ConvertUnitQ);
                }
            }
            catch (Exception)
            {
                LogError(new ClaString("Unable to load ConvertUnits."));
            }
            iAdo.CloseReader();
        }

        /// <summary>
        /// Adds the labels already taken in Corp.UniqueLabel to UnLabQ (upper-cased, with the table
        /// they belong to), so CheckUnLabel does not hand them out again. Labels already in the
        /// queue are kept as they are, so the call can be repeated after loaders add labels.
        /// </summary>
        [NonProc]
        private void GetUniqueLabels()
        {
            string label;
            string fromtab;
            iAdo.CmdText = "select UniqueLabel, TableFrom from Corp.UniqueLabel";
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    label = RTLProcs.UPPER(RTLProcs.CLIP(iAdo.GetString(0)));
                    fromtab = iAdo.IsDbNull(1) ? "" : RTLProcs.UPPER(RTLProcs.CLIP(iAdo.GetString(1)));
                    GlobalFileDefine.UnLabQ.__CLA_RECORD.Label.AssignString(label);
                    RTLProcs.GET(GlobalFileDefine.UnLabQ, new int[] { 1 });
                    if (RTLProcs.ERRORCODE() != 0)
                    {
                        GlobalFileDefine.UnLabQ.__CLA_RECORD.Label.AssignString(label);
                        GlobalFileDefine.UnLabQ.__CLA_RECORD.fromtab.AssignString(fromtab);
                        RTLProcs.ADD(GlobalFileDefine.UnLabQ);
                    }
                }
            }
            catch (Exception)
            {
                LogError(new ClaString("Unable to load UniqueLabels."));
            }
            iAdo.CloseReader();
        }

        /// <summary>
        /// Sets the kill date of the current EcoDataQ lease's case in the scenario, when the lease
        /// has its kill date on.
        /// </summary>
        [NonProc]
        private void EclKillDates(int scenid)
        {
            int caseid;
            int linkid;
            if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.KillDateOn <= 0 || !GoodDate(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.KillDate))
                return;
            caseid = GetCaseCaseId(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
            if (caseid <= 0)
                return;
            linkid = GetLinkDate(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId, GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.KillDate, 0, new ClaString("None"));
            if (linkid > 0)
            {
                SqlParam("update Cases.ScenarioSettings set KillDateLinkId = @p0 where CaseCaseId = @p1 and CorpScenarioId = @p2", false, linkid, caseid, scenid);
            }
        }

        /// <summary>Writes the case and volume multipliers of a case in a scenario.</summary>
        [NonProc]
        private void SetCaseMult(int scenid, int caseid, double caseMult, double volMult)
        {
            SqlParam("merge Cases.Multipliers as tgt using (select @p0 as ScenarioId, @p1 as CaseId) as src on tgt.ScenarioId = src.ScenarioId and tgt.CaseId = src.CaseId"
                + " when matched then update set CaseMultiplier = @p2, VolumeMultiplier = @p3"
                + " when not matched then insert (ScenarioId, CaseId, CaseMultiplier, VolumeMultiplier) values (@p0, @p1, @p2, @p3);", false, scenid, caseid, caseMult, volMult);
        }

        /// <summary>
        /// Writes the current EcoDataQ lease's product cutoffs for its case in a scenario: one row
        /// per cutoff, enabled where its switch is on. Cutoffs with no value and no switch are
        /// skipped, as are products the company list does not hold.
        /// </summary>
        [NonProc]
        private void SetCaseCutoffs(int scenid, int caseid)
        {
            var rec = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD;
            if (caseid <= 0)
                return;
            SetCaseCutoff(scenid, caseid, "Gas", rec.Gasco, rec.GascoON);
            SetCaseCutoff(scenid, caseid, "Water", rec.Waterco, rec.WatercoON);
            SetCaseCutoff(scenid, caseid, "BHP#Z", rec.bhpzco, rec.bhpzcoON);
            SetCaseCutoff(scenid, caseid, "FTP", rec.ftpco, rec.ftpcoON);
            SetCaseCutoff(scenid, caseid, "Oil", rec.oilco, rec.oilcoON);
            SetCaseCutoff(scenid, caseid, "Oil_Cut", rec.oilcutco, rec.oilcutcoON);
            SetCaseCutoff(scenid, caseid, "Recovery_Factor", rec.recfactco, rec.recfactcoON);
        }

        private void SetCaseCutoff(int scenid, int caseid, string prodname, double value, int on)
        {
            int prodid;
            if (value == 0 && on <= 0)
                return;
            prodid = GetCorpProdIdFromName(new ClaString(prodname));
            if (prodid <= 0)
                return;
            SqlParam("merge Cases.Cutoffs as tgt using (select @p0 as ScenarioId, @p1 as CaseId, @p2 as CorpProductId) as src"
                + " on tgt.ScenarioId = src.ScenarioId and tgt.CaseId = src.CaseId and tgt.CorpProductId = src.CorpProductId"
                + " when matched then update set CutoffValue = @p3, CutoffEnabled = @p4"
                + " when not matched then insert (ScenarioId, CaseId, CorpProductId, CutoffValue, CutoffEnabled) values (@p0, @p1, @p2, @p3, @p4);", false, scenid, caseid, prodid, value, on > 0);
        }

        /// <summary>
        /// Adds the incremental properties row of a child case newly linked to its parent: the
        /// child keeps every property of its own.
        /// </summary>
        [NonProc]
        private void SetIncrProps(int childid, int lseid, int scenid)
        {
            DataRow row = IncrementalProperties.NewRow();
            row[0] = (int)LinksGroupTypeEnum.Incrementals;
            row[1] = scenid;
            row[2] = childid;
            for (int col = 3; col < IncrementalProperties.Columns.Count; col++) row[col] = 1;
            IncrementalProperties.Rows.Add(row);
        }
    }
}
