/*
 * Maps per-product volume multipliers onto MultiplierBase, adding product id and label columns to
 * the shared ordinals. Rows come either from the base read path, which primes all five ordinals
 * before FillWorkStruc reads each row, or from a reader the caller has already executed. FillTable
 * sends back changed entries with their product id.
 */
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

// Product Multipliers
// stored in a list for phdwin
namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>multiplier for products</summary>
    public class volumeMultiplier : MultiplierBase
    {
        /// <summary>
        /// Static like the base ordinals, so every instance shares them; PrimeOrdinals sets them on
        /// each read.
        /// </summary>
        private static int ProductIdPos;
        private static int LabelPos;

        public volumeMultiplier(IPhdAdo ado) : base(ado) { }

        /// <summary>
        /// Appends rows from an already executed reader, reading by position: 0 scenario, 1 case, 2
        /// product id, 3 multiplier, 4 label (trimmed). Existing entries are kept.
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
                newStruc.ProductId = ado.GetInt32(2);
                newStruc.MultiplierValue = ado.GetDouble(3);
                newStruc.ProductLabel = ado.GetString(4).Trim();
                multiplierList.AddFromRead(newStruc);
            }

            if (multiplierList.Count < 0)
            {
                caseVolumeMultiStruc newStruc = new caseVolumeMultiStruc();
                newStruc.ScenarioId = 0;
                newStruc.CaseId = 0;
                newStruc.ProductId = -1;
                newStruc.MultiplierValue = 0;
                newStruc.ProductLabel = string.Empty;
                multiplierList.AddFromRead(newStruc);
            }
        }

        protected override void FillWorkStruc(ref caseVolumeMultiStruc struc)
        {
            struc.ScenarioId = phdAdo.GetInt32(ScenarioIdPos);
            struc.CaseId = phdAdo.GetInt32(CaseIdPos);
            struc.ProductId = phdAdo.GetInt32(ProductIdPos);
            struc.MultiplierValue = phdAdo.GetDouble(MultiplierPos);
            struc.ProductLabel = phdAdo.GetString(LabelPos).Trim();
        }

        /// <summary>
        /// The column names differ from the case reader: the product id comes from CorpProductId
        /// and the value from Multiplier.
        /// </summary>
        protected override void PrimeOrdinals()
        {
            ScenarioIdPos = phdAdo.GetOrdinal("ScenarioId");
            CaseIdPos = phdAdo.GetOrdinal("CaseId");
            ProductIdPos = phdAdo.GetOrdinal("CorpProductId");
            MultiplierPos = phdAdo.GetOrdinal("Multiplier");
            LabelPos = phdAdo.GetOrdinal("Label");
        }

        protected override void setupRead(string spName)
        {
            base.setupRead(spName);
        }

        /// <summary>
        /// Only entries not marked Clean are written. A scenario or case id of 0 or less is
        /// replaced by the current user's scenario or current case; for example, ScenarioId 0 with
        /// current scenario 3 writes 3. The product id is written as stored.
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
                    row[2] = multiplierList[i].ProductId;
                    row[3] = multiplierList[i].MultiplierValue;
                    row[5] = multiplierList[i].Status;

                    dt.Rows.Add(row);
                }
            }
        }
    }
}
