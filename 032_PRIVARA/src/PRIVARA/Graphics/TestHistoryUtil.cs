/*
 * Builds a product's test history list for the current case and trims it to the configured number
 * of test months. TestDateSort orders entries by TestDate, and GetTestHistory uses it to
 * binary-search the cutoff in a copy of the case's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Compares CaseTestHistValueStruc elements on the TestDate member.
    /// </summary>
    public class TestDateSort : IComparer<CaseTestHistValueStruc>
    {
        public int Compare(CaseTestHistValueStruc x, CaseTestHistValueStruc y)
        {
            if (x.TestDate > y.TestDate)
                return 1;
            if (x.TestDate < y.TestDate)
                return -1;
            else
                return 0;
        }
    }

    public static class TestHistoryUtil
    {
        private static TestDateSort _testDateSort = new TestDateSort();

        /// <summary>
        /// With no settings, TestMonths is 0 and no trimming happens. A missing case, null data or
        /// any exception during the lookup gives an empty list rather than null.
        /// </summary>
        public static List<CaseTestHistValueStruc> GetTestHistory(this ForecastProductViewModel product)
        {
            var result = (List<CaseTestHistValueStruc>)null;
            var testMonths = 0;
            var settings = GraphSettingsViewModel.Instance;
            if (settings != null)
            {
                testMonths = settings.TestMonths;
            }

            try
            {
                var curCase =  GraphManager.GetCaseData(product).GetCurrentCaseClassData();
                if (curCase != null)
                {
                    var key = new CaseTestHistKeyStruc { CompletionId = product.CompletionId, CorpProductId = product.ProductId };
                    var index = curCase.CaseTest.ProductionList.IndexOfKey(key);

                    var tmp = curCase.CaseTest.ProductionList.Values[index];
                    if (tmp != null)
                    {
                        // The entries are copied into a new list, so the RemoveRange below does
                        // not shorten the list held in the case data.
                        result = new List<CaseTestHistValueStruc>(curCase.CaseTest.ProductionList.Values[index]);
                    }
                }
            }
            catch
            {
                result = null;
            }

            if (result == null)
            {
                result = new List<CaseTestHistValueStruc>();
            }

            if (testMonths > 0 && result.Count > 0)
            {
				//Trim Entries To Those That Are Not Greater than the "Test Months" Setting
                var testDate = result[result.Count - 1].TestDate.AddMonths(-testMonths);
              var searchDate = new CaseTestHistValueStruc { TestDate = testDate };
            
				int testStart = 0;
                int test = result.BinarySearch(searchDate, _testDateSort);
                if (test < 0)
                {
                    // On a miss, ~test is the first entry after the cutoff, and the start moves
                    // back one to keep the last test before it. For example, with 5 entries and
                    // the cutoff between entries 1 and 2, ~test is 2 and only entry 0 is removed.
                    // A cutoff before every entry gives -1, and nothing is removed.
                    test = ~test;
                    testStart = test - 1;
                }
				else
                    testStart = test;
                 

                if (testStart >= result.Count)
                {
                    result.Clear();
                }
                else if (testStart > 0)
                {
                    result.RemoveRange(0, testStart);
                }
            }

            return result;
        }
    }

}
