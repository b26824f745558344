/*
 * Carries the data for one case and looks up test and daily production history for it. The history
 * lookups hand this object's cached sorted lists by reference to new reader objects, so the
 * readers can fill or replace those lists for this instance. Start and end date lookups
 * binary-search testDates, which must already be filled and sorted by completion and product.
 * Instances order by CaseId, so collections of them can be sorted or searched by case.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.GraphPrint
{
    public class GrpPrintCaseData : IComparable<GrpPrintCaseData>
    {
        public int CaseId { get; internal set; }
        public string CaseName { get; internal set; }
        public GroupTypesEnum CaseType { get; internal set; }
        public string MajorPhaseLabel { get; internal set; }
        public int MajorPhaseId { get; internal set; }
        public int CaseMajorPhaseId { get; internal set; }
        public bool ProjectionHasPrecedence { get; internal set; }
        public CaseScenarioStruc CaseScenario { get; internal set; }
        public IncrementalPropertiesStruc CaseIncrementalProperties { get; internal set; }
        public GraphCaseInfoStruc CaseInfo { get; internal set; }
        public int CorpConventionId { get; internal set; }
        public DateTime EclDate { get; internal set; }
        public List<CorpConventionUnitStruc> ConventionUnitsList { get; internal set; }

        /// <summary>
        /// Both caches start null and are passed by ref to the readers, so a reader can create or
        /// replace them. Whatever they hold stays on this instance for later calls.
        /// </summary>
        public SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>> testHistory = null;
        public SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> dailyHistory = null;

        /// <summary>
        /// locateTestDate calls BinarySearch on this list, so it must be non-null and sorted by
        /// completionId and then productId; a null list throws NullReferenceException.
        /// </summary>
        internal List<graphPrintTestDates> testDates = null;

        public phdBaseListCl<CaseDailyProductionStruc> GetDailyProductionGraph(int productId, int caseId)
        {
            var retval = new phdBaseListCl<CaseDailyProductionStruc>();

            // Creates an empty cache on first use so the reader receives a non-null list.
            if (dailyHistory == null)
            {
                dailyHistory = new SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>>();
            }

            retval = readDaily(productId, CaseId);

            return retval;
           
        }

        private phdBaseListCl<CaseDailyProductionStruc> readDaily(int productId, int caseId)
        {
            var reader = new DailyHistoryRead();

            // The cache goes by ref, so any list the reader builds or swaps in stays on this
            // instance.
            return reader.GetDailyProductionGraph(ref dailyHistory, productId,  caseId);
        }


        public List<CaseTestHistValueStruc> GetTestHistoryGraph(int completionId, int productId, DateTime startDate,
            DateTime EndDate, int caseId = 0)
        {

            List<CaseTestHistValueStruc> testHistData = null;            
            testHistoryRead reader = new testHistoryRead();

            // History is read only when caseId is 0, the default. Any other caseId leaves
            // testHistData null, and that null is returned, so callers must handle it.
            if (caseId == 0)
            {
                testHistData = reader.GetTestHistoryGraph(ref testHistory, completionId, productId, startDate, EndDate);
            }

            return testHistData;
        }

        public List<CaseTestHistValueStruc> GetTestHistoryGraph(int completionId, int productId, int numberDays, int caseId = 0)
        {
            List<CaseTestHistValueStruc> testHistData = null;
            testHistoryRead reader = new testHistoryRead();

            // Same rule as the date-range overload: a nonzero caseId returns null.
            if (caseId == 0)
            {
                testHistData = reader.GetTestHistoryGraph(ref this.testHistory, completionId, productId, numberDays);
            }

            return testHistData;
        }

        public DateTime GetTestHistoryStartDate(int completionId, int productId, int caseId = 0)
        {
            // CurrentUser.DefaultDate is the result when no testDates entry matches.
            var retVal = CurrentUser.DefaultDate;
            var index = locateTestDate(completionId, productId);

            // BinarySearch returns a negative value when there is no exact match. For example,
            // with sorted keys (1,1), (1,2), (2,1), searching for (1,2) gives 1, but searching for
            // (1,3) gives -3, so the default date stays.
            if (index >= 0)
            {
                retVal = testDates[index].StartDate; 
            }

            return retVal;
        }

        public DateTime GetTestHistoryEndDate(int completionId, int productId, int caseId = 0)
        {
            var retVal = CurrentUser.DefaultDate;
            var index = locateTestDate(completionId, productId);

            if (index >= 0)
            {
                retVal = testDates[index].EndDate;
            }

            return retVal;
        }

        private int locateTestDate(int completionId, int productId)
        {
            // The probe carries only the two keys that the comparison reads; its dates play no
            // part.
            var str = new graphPrintTestDates();

            str.completionId = completionId;
            str.productId = productId;

            // With no comparer given, BinarySearch uses graphPrintTestDates.CompareTo.
            return testDates.BinarySearch(str);
             }

        public int CompareTo(GrpPrintCaseData struc)
        {
            // Ordering uses CaseId alone, so two instances with the same CaseId compare equal.
            return CaseId.CompareTo(struc.CaseId);
        }
    }
}
