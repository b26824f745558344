/*
 * Maps per-case volume multipliers onto MultiplierBase, with ProductId fixed at -1 to mean no
 * product. Rows come either from the base read path through the ordinals below, or from a reader
 * the caller has already executed. FillTable sends back only changed entries, taking missing
 * scenario and case ids from the current user.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

// CaseVolumeMultipliers
// stored in a list for phdwin
namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>multiplier for cases</summary>
    public class caseMultiplier : MultiplierBase
    {
        public caseMultiplier(IPhdAdo ado) : base(ado) { }

        /// <summary>
        /// Appends rows from a reader the caller has already executed, reading by position: 0
        /// scenario, 1 case, 2 multiplier, 3 default. Existing entries are kept. When the list is
        /// still empty afterwards, one entry with multiplier 1 and default 1 is added, so the list
        /// is never left empty.
        /// </summary>
        public void ReadFromScenario(IPhdAdo ado)
        {

            if (multiplierList == null)
            {
                multiplierList = new phdBaseListCl<caseVolumeMultiStruc>();
            }

            while (ado.Read())
            {
                caseVolumeMultiStruc newStruc = new caseVolumeMultiStruc();
                newStruc.ScenarioId = ado.GetInt32(0);
                newStruc.CaseId = ado.GetInt32(1);
                newStruc.ProductId = -1;
                newStruc.MultiplierValue = ado.GetDouble(2);
                newStruc.DefaultVolumeValue = ado.GetDouble(3);
                newStruc.ProductLabel = string.Empty;
                multiplierList.AddFromRead(newStruc);
            }

            if (multiplierList.Count <= 0)
            {
                caseVolumeMultiStruc newStruc = new caseVolumeMultiStruc();
                newStruc.CaseId = 0;
                newStruc.ScenarioId = CurrentUserClass.Instance.ScenarioId;
                newStruc.ProductId = -1;
                newStruc.MultiplierValue = 1;
                newStruc.DefaultVolumeValue = 1;
                newStruc.Status = RecordStatus.Clean; // do not update this record
                multiplierList.Add(newStruc);
            }
        }

        protected override void FillWorkStruc(ref caseVolumeMultiStruc struc)
        {
            struc.ScenarioId = phdAdo.GetInt32(ScenarioIdPos);
            struc.CaseId = phdAdo.GetInt32(CaseIdPos);
            struc.ProductId = -1;
            struc.MultiplierValue = phdAdo.GetDouble(MultiplierPos);
            // The default value is read from the column right after CaseMultiplier, so the
            // procedure must return the two next to each other.
            struc.DefaultVolumeValue = phdAdo.GetDouble(MultiplierPos + 1);
            struc.ProductLabel = string.Empty;
        }

        protected override void PrimeOrdinals()
        {
            ScenarioIdPos = phdAdo.GetOrdinal("ScenarioId");
            CaseIdPos = phdAdo.GetOrdinal("CaseId");
            MultiplierPos = phdAdo.GetOrdinal("CaseMultiplier");
        }

        protected override void setupRead(string spName)
        {
            base.setupRead(spName);
        }

        /// <summary>
        /// Writes only entries whose status is not Clean, so the placeholder added by
        /// ReadFromScenario is skipped. A scenario or case id of 0 or less is replaced by the
        /// current user's scenario or current case; for example, CaseId 0 with current case 17
        /// writes 17.
        /// </summary>
        protected override void FillTable(DataTable dt)
        {
            for (int i = 0; i < multiplierList.Count; i++)
            {
                if (multiplierList[i].Status != RecordStatus.Clean)
                {
                    DataRow row = dt.NewRow();
                    if (multiplierList[i].ScenarioId <= 0)
                    {
                        row[0] = currentUser.ScenarioId;
                    }
                    else
                    {
                        row[0] = multiplierList[i].ScenarioId;
                    }

                    if (multiplierList[i].CaseId <= 0)
                    {
                        row[1] = CurrentUserClass.Instance.CurrentCaseId;
                    }
                    else
                    {
                        row[1] = multiplierList[i].CaseId;
                    }

                    row[2] = -1; // No product id
                    row[3] = multiplierList[i].MultiplierValue;
                    row[4] = multiplierList[i].DefaultVolumeValue;
                    row[5] = multiplierList[i].Status;

                    dt.Rows.Add(row);
                }
            }
        }

    }
}
