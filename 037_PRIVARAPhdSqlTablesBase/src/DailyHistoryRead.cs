/*
 * Caches daily production series per case and product. GetDailyProductionGraph looks the pair up
 * in a sorted list that the caller owns. On a miss it runs a stored procedure through this
 * instance's own data-access object and stores the result in that list. The finalizer hands that
 * data-access object to TableIdCl.removeFromList.
 */
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class DailyHistoryRead
    {
        private IPhdAdo ado;

        public DailyHistoryRead()
        {
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "DailyHistoryRead");
        }

        ~DailyHistoryRead()
        {
            TableIdCl.removeFromList(ado);
        }

        /// <summary>
        /// Returns the cached series when it is present; otherwise it queries the database and adds
        /// the result. An empty result is cached too, so a case with no rows is not queried again
        /// for the same list. Lookup uses whatever comparer the caller's sorted list was created
        /// with.
        /// </summary>
        public phdBaseListCl<CaseDailyProductionStruc> GetDailyProductionGraph(ref SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> dailyHistory, int productId, int caseId)
        {
            CaseKeyProductionStruc key = new CaseKeyProductionStruc();
            phdBaseListCl<CaseDailyProductionStruc> dailyData = new phdBaseListCl<CaseDailyProductionStruc>();
            // The cache is keyed by case and product, so each case keeps its own series.
            key.CaseCaseId = caseId;
            key.CorpProductId = productId;
            int index = dailyHistory.IndexOfKey(key);

            if (index >= 0)
            {
                dailyData = dailyHistory.Values[index];
            }
            else
            {
                dailyData = getDailyData(productId, caseId);
                dailyHistory.Add(key, dailyData);
            }

            return dailyData;
        }

        /// <summary>
        /// Opens the connection itself and closes it after the last row. Columns are read by
        /// position (0 scenario id, 1 day, 2 amount), so the procedure's column order must match.
        /// </summary>
        private phdBaseListCl<CaseDailyProductionStruc> getDailyData(int productId, int caseId)
        {
            phdBaseListCl<CaseDailyProductionStruc> dailyData = new phdBaseListCl<CaseDailyProductionStruc>();
            CaseDailyProductionStruc struc = new CaseDailyProductionStruc();

            ado.clearParameters();
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inProductId", productId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "Cases.LoadDailyHistoryGraphDays";
            ado.openConnection();
            ado.ExecuteReader();

            while (ado.Read())
            {
                struc.CorpScenarioId = ado.GetInt32(0);
                struc.ProductionDay = ado.GetDateTime(1);
                struc.ProductionAmount = ado.GetDouble(2);
                dailyData.AddFromRead(struc);
            }

            ado.closeConnection();

            return dailyData;
        }
    }
}
