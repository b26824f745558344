/*
 * Loads case settings and test date spans for a range of case ids through the IPhdAdo data layer
 * and collects them in batchCaseData for graph printing. readCaseData must run first: it adds one
 * entry per returned row, in case id order, each with an empty testDates list. readTestDates then
 * reads min and max test dates per case, completion and product, finds each case's entry by binary
 * search and appends to its list. Rows for cases that were not loaded are skipped. Both methods
 * share the one ado object and reset its parameters and command on each call.
 */
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using System.Data;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using System.Data.SqlClient;

namespace PRIVARA.PhdSql.GraphPrint
{
    public class BatchGraphPrint
    {

        /// <summary>
        /// Created once in the constructor and used by both reader methods, each of which opens and
        /// closes its connection.
        /// </summary>
        IPhdAdo ado;
        private PhdSqlConnStrCl connStr;
        public int minCaseId;
        public int maxCaseId;
        /// <summary>
        /// Filled by readCaseData in ascending case id order, which readTestDates' binary search
        /// depends on.
        /// </summary>
        public phdBaseListCl<GrpPrintCaseData> batchCaseData;

        public BatchGraphPrint(int min, int max, PhdSqlConnStrCl connStr)
        {

            this.minCaseId = min;
            this.maxCaseId = max;
            this.connStr = connStr;

            batchCaseData = new phdBaseListCl<GrpPrintCaseData>();

            ado = phdSqlDalCl.CreatePhdSqlDal(this.connStr);

        }


        public void readTestDates()
        {
            int currId;
            // Starts at -1 so the first row always triggers a lookup.
            int prevId = -1;
            int index;
            graphPrintTestDates element;

            List<graphPrintTestDates> testDates = null;
            // Search key only; just its CaseId is set before each lookup.
            GrpPrintCaseData caseData = new GrpPrintCaseData();
            ado.clearParameters();
            ado.CmdType = CommandType.Text;

            ado.CmdText = @"select ca.CaseCaseId, th.CompletionId, th.CorpProductId, min(th.TestDate), max(th.TestDate)
          from cases.TestHistory th
          inner join cases.Completion c on 
            c.CompletionId = th.CompletionId
          inner join cases.Cases ca on 
            ca.CaseCaseId = c.CaseId
          group by ca.CaseCaseId, th.CompletionId, th.CorpProductId
          order by ca.caseCaseId, th.CompletionId, th.CorpProductId;";


            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                currId = ado.GetInt32(0);

                // Rows come ordered by case id, so the lookup runs once per run of equal ids, e.g.
                // rows for cases 5, 5, 7 cause two searches.
                if (currId != prevId)
                {
                    caseData.CaseId = currId;
                    index = batchCaseData.BinarySearch(caseData);
                    // A negative index means readCaseData did not load this case, because it was
                    // out of range or dropped by the joins. testDates then becomes null and the
                    // case's rows are skipped below.
                    testDates = index >= 0 ? batchCaseData[index].testDates : null;
                    prevId = currId;

                }

                if (testDates == null)
                    continue;

                element = new graphPrintTestDates();
                element.completionId = ado.GetInt32(1);
                element.productId = ado.GetInt32(2);
                // Columns 3 and 4 are the earliest and latest TestDate of the case, completion and
                // product group.
                element.StartDate = ado.GetDateTime(3);
                element.EndDate = ado.GetDateTime(4);
                testDates.Add(element);

            }
            ado.closeConnection();
        }


        public void readCaseData()
        {

            ado.clearParameters();
            // The current user's scenario id filters the qualifier, scenario and case property
            // joins.
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inMinCaseId", minCaseId);
            ado.AddInputParameter<int>("inMaxCaseId", maxCaseId);


            ado.CmdType = CommandType.Text;

            // fillCaseStruc reads columns 0 to 6 and fillIncrementalStruc reads 7 to 18 by
            // position, so reordering this select list needs matching ordinal changes. isnull
            // turns missing left-joined values into 0 before GetByte and GetBoolean read them.
            ado.CmdText = @"select c.CaseCaseId, c.Label, c.MajorPhaseId, c.CorpConventionId,
           isnull(cp.SumPlot, 0) [Case Type], pq.ProjectionHasPrecedence, 
	         pc.MajorPhaseId [Configuration Major Phase],
	         isnull(ip.FiscalModels, 0), isnull(ip.DailyData, 0), isnull(ip.Investments, 0), isnull(ip.MonthlyHistory, 0), 
	         isnull(ip.Ownership, 0), isnull(ip.ProjectionsAll, 0), isnull(ip.EcoOptions, 0),isnull(ip.GeneralInfo, 0), isnull(ip.TestData, 0),
	         isnull(ip.Revenue, 0), isnull(ip.Expenses, 0), isnull(ip.Shrinkage, 0)
         from cases.Cases c 
         inner join phdreports.phdrpt.ReportCaseList_12 rcl on 
           rcl.CaseCaseId = c.CaseCaseId
         inner join cases.Qualifier q on 
           q.CorpScenarioId = @inScenId and 
           q.CaseCaseId = c.CaseCaseId and 
           q.CorpQualifierTypeId = 1 --@qualifierTypeId
         inner join cases.Scenario s on 
           s.ProjProjectId = 1 and 
           s.CorpScenarioId = @inScenId and 
           s.CaseCaseId = c.CaseCaseId and 
           s.Deleted = 0
         inner join cases.ScenarioSettings ss on 
           ss.CorpScenarioId = s.CorpScenarioId and 
           ss.CaseCaseId = s.CaseCaseId
         left outer join groups.CaseProperty cp on 
           cp.CorpScenarioId = @inScenId and 
           cp.CaseId = c.CaseCaseId
         left outer join cases.IncrementalProperties ip on 
           ip.GroupType = 8 and 
           ip.CorpScenarioId = ss.CorpScenarioId and 
           ip.CaseId = ss.CaseCaseId
         inner join cases.ProjectionQualifier pq on 
           pq.CaseCaseId = c.CaseCaseId and 
           pq.CorpQualifierId = q.QualifierHasData
         inner join model.PhaseConfiguration pc on 
           pc.ModelPhaseConfigurationId = pq.ModelPhaseConfigurationId
         where c.CaseCaseId >= @inMinCaseId and c.CaseCaseId <= @inMaxCaseId
         order by c.CaseCaseId;";

            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                GrpPrintCaseData temp = new GrpPrintCaseData();
                // Both fill methods read from the current reader row, so they must run inside the
                // Read loop.
                fillCaseStruc(ref temp);
                fillIncrementalStruc(ref temp);
                // Gives each case an empty list for readTestDates to append to; left null,
                // readTestDates would skip the case.
                temp.testDates = new List<graphPrintTestDates>();

                batchCaseData.Add(temp);
            }
            ado.closeConnection();
        }

        private void fillCaseStruc(ref GrpPrintCaseData struc)
        {
            struc.CaseId = ado.GetInt32(0);
            struc.CaseName = ado.GetString(1).Trim();
            struc.CaseMajorPhaseId = ado.GetInt32(2);
            struc.CorpConventionId = ado.GetInt32(3);
            // Column 4 is SumPlot or 0 when no CaseProperty row exists. It is read as a byte and
            // cast to GroupTypesEnum.
            struc.CaseType = (GroupTypesEnum)ado.GetByte(4);
            struc.ProjectionHasPrecedence = ado.GetBoolean(5);
            struc.MajorPhaseId = ado.GetInt32(6);
        }

        private void fillIncrementalStruc(ref GrpPrintCaseData struc)
        {
            // Each case gets its own properties instance, filled from the twelve isnull flag
            // columns.
            struc.CaseIncrementalProperties = new IncrementalPropertiesStruc();
            struc.CaseIncrementalProperties.FiscalModels = ado.GetBoolean(7);
            struc.CaseIncrementalProperties.DailyData = ado.GetBoolean(8);
            struc.CaseIncrementalProperties.Investments = ado.GetBoolean(9);
            struc.CaseIncrementalProperties.MonthlyHistory = ado.GetBoolean(10);
            struc.CaseIncrementalProperties.Ownership = ado.GetBoolean(11);
            struc.CaseIncrementalProperties.ProjectionsAll = ado.GetBoolean(12);
            struc.CaseIncrementalProperties.EcoOptions = ado.GetBoolean(13);
            struc.CaseIncrementalProperties.GeneralInfo = ado.GetBoolean(14);
            struc.CaseIncrementalProperties.TestData = ado.GetBoolean(15);
            struc.CaseIncrementalProperties.Revenue = ado.GetBoolean(16);
            struc.CaseIncrementalProperties.Expenses = ado.GetBoolean(17);
            struc.CaseIncrementalProperties.Shrinkage = ado.GetBoolean(18);

        }
    }
}
