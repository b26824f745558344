using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Base {
    /// <summary>
    /// Loads well test history for graphs. Results are cached in a sorted list owned by the caller,
    /// keyed by completion and product, so each pair is read from the database once.
    /// </summary>
    public class testHistoryRead {
        #region Variables

        private IPhdAdo ado;

        #endregion

        public testHistoryRead() {
            // One DAL is created here and reused by every read this instance makes.
            this.ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "");
        }

        /// <summary>
        /// This function gets the test history for plotting graphs. This function is used
        /// when the user wants to see the test history between two known dates. This
        /// may be different from the actual start-date and end-date of the test, but was
        /// set up this way to mimic the editor's view of the test-history.
        /// </summary>
        /// <param name="testHistory">This is the collection of test histories that have
        /// been read by the calling UI. This class uses that collection so that it does not
        /// have to read test histories more than once.</param>
        /// <param name="completionId">This is the PhdWellId for the completion that is involved.</param>
        /// <param name="productId">This is the CorpProductId that provided the data-set.</param>
        /// <param name="startDate">This is the inclusive start date for the selection.</param>
        /// <param name="endDate">This is the inclusive end date for the selection.</param>
        /// <returns>A type of phdBaseListCl&lt;CaseTestHistValueStruc&gt; .NET collection
        /// containing the data.</returns>
        public phdBaseListCl<CaseTestHistValueStruc> GetTestHistoryGraph(
            ref SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>> testHistory,
            int completionId,
            int productId,
            DateTime startDate,
            DateTime endDate) {

            phdBaseListCl<CaseTestHistValueStruc> returnHist;

            CaseTestHistKeyStruc thks = new CaseTestHistKeyStruc();

            // Because the list is passed by ref, a caller passing null gets back the new list with
            // the entry in it.
            if (testHistory == null) {
                testHistory = new SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>>();
            }

            thks.CompletionId = completionId;
            thks.CorpProductId = productId;

            // The key holds only the completion and product. If a pair is already cached, it is
            // returned even when startDate and endDate differ from the dates of the first read.
            int index = testHistory.IndexOfKey(thks);

            if (index < 0) {
                // get the test from the database.
                returnHist = readTestHistory(thks, startDate, endDate);

                // add the test to the list.
                testHistory.Add(thks, returnHist);
            } else { 
                // the test is already in the collection.
                returnHist = testHistory.Values[index];
            }

            return returnHist;
        }

        /// <summary>
        /// This is the overloaded GetTestHistoryGraph. This function is used when the user
        /// selects the number of days to display before and after the test. This is used as an easy
        /// way to see if a test seems in line with other tests when the user does not know the actual
        /// test date.
        /// </summary>
        /// <param name="testHistory">This is an in/out parameter. It is passed in to take
        /// advantage of tests that may already have been read for this selection. The
        /// class adds a new test-history collection when necessary.</param>
        /// <param name="completionId">This is the PhdWellId of the completion involved.</param>
        /// <param name="productId">This is the CorpProductId for the product providing the data
        /// for this test.</param>
        /// <param name="numberDays">This is the number of days, the same number of days before and after
        /// the test, to show on the test graph. It is not passed to the database read.</param>
        /// <returns>A .NET collection of type CaseTestHistValueStruc.</returns>
        public phdBaseListCl<CaseTestHistValueStruc> GetTestHistoryGraph(
            ref SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>> testHistory,
            int completionId, int productId, int numberDays) {

            phdBaseListCl<CaseTestHistValueStruc> returnHist;

            CaseTestHistKeyStruc thks = new CaseTestHistKeyStruc();

            // Same caching rule as the date overload. Both overloads share one key shape, so an
            // entry loaded by one overload is returned by the other when the same list is passed.
            if (testHistory == null) {
                testHistory = new SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>>();
            }

            thks.CompletionId = completionId;
            thks.CorpProductId = productId;

            int index = testHistory.IndexOfKey(thks);

            if (index < 0) {
                // get the test from the database.
                returnHist = readTestHistoryDays(thks);

                // add the test to the list.
                testHistory.Add(thks, returnHist);
            } else {
                // the test is already in the collection.
                returnHist = testHistory.Values[index];
            }

            return returnHist;
        }

        /// <summary>
        /// This method takes the completion and product id and uses those to get the start
        /// and end date of the selection, along with the data for the graph.
        /// </summary>
        /// <param name="histKey">The completion id and the corporate product id for which the selection
        /// is to be made.</param>
        private phdBaseListCl<CaseTestHistValueStruc> readTestHistoryDays(CaseTestHistKeyStruc histKey) {
            CaseTestHistValueStruc thv;

            bool dbConnOpen = false;

            phdBaseListCl<CaseTestHistValueStruc> returnHist = new phdBaseListCl<CaseTestHistValueStruc>();

            ado.clearParameters();

            ado.AddInputParameter("inCompletionId", histKey.CompletionId);
            ado.AddInputParameter("inProductId", histKey.CorpProductId);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "Cases.LoadTestHistoryGraphDays";

            try {
                // The connection is opened only if it is not already open, and the flag records
                // that. The finally block then closes only a connection opened here; one opened by
                // the caller stays open.
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection();
                    dbConnOpen = true;
                }

                ado.ExecuteReader();

                while (ado.Read()) {
                    thv = fillHistoryStructure();

                    returnHist.Add(thv);
                }
                // The list is returned from inside try, but the finally block still runs before
                // the caller receives it.
                return returnHist;
            } catch (Exception exc) {
                // On any failure the partly filled list is discarded and the cause is kept as the
                // inner exception.
                throw new Exception("Load of test history failed.", exc);
            } finally {
                if (dbConnOpen && (ado.State != ConnectionState.Closed)) {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// This method takes the date range that has been set by the user and uses that to
        /// get the date range for that test and corporate product id.
        /// </summary>
        /// <param name="histKey">The completion id and the corporate product id for which the selection
        /// is to be made.</param>
        /// <param name="startDate">The inclusive start date for the date range selection.</param>
        /// <param name="endDate">The inclusive end date for the date range selection.</param>
        private phdBaseListCl<CaseTestHistValueStruc> readTestHistory(CaseTestHistKeyStruc histKey, DateTime startDate, DateTime endDate) {
            CaseTestHistValueStruc thv;

            bool dbConnOpen = false;

            phdBaseListCl<CaseTestHistValueStruc> returnHist = new phdBaseListCl<CaseTestHistValueStruc>();

            ado.clearParameters();

            ado.AddInputParameter("inCompletionId", histKey.CompletionId);
            ado.AddInputParameter("inProductId", histKey.CorpProductId);
            // Both dates are sent as they are; they are not trimmed to whole days.
            ado.AddInputParameter("inStartDate", startDate);
            ado.AddInputParameter("inEndDate", endDate);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "Cases.LoadTestHistoryGraphDates";

            try {
                // Same open and close ownership rule as readTestHistoryDays.
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection();
                    dbConnOpen = true;
                }

                ado.ExecuteReader();

                while (ado.Read()) {
                    thv = fillHistoryStructure();

                    returnHist.Add(thv);
                }
                return returnHist;
            } catch (Exception exc) {
                throw new Exception("Load of test history failed.", exc);
            } finally {
                if (dbConnOpen && (ado.State != ConnectionState.Closed)) {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// This method is called after the select statement is called. This method fills (and returns)
        /// the test history structure.
        /// </summary>
        private CaseTestHistValueStruc fillHistoryStructure() {
            // Expected column order: 0 date, 1 time of day, 2 value, 3 completion API, 4 wellbore
            // number, 5 product label. String values are trimmed.
            return new CaseTestHistValueStruc() {
                TestDate = ado.GetDateTime(0),
                TestTime = ado.GetTimeSpan(1),
                TestValue = ado.GetDouble(2),
                CompletionAPI = ado.GetString(3).Trim(),
                WellBoreNumber = ado.GetString(4).Trim(),
                ProductLabel = ado.GetString(5).Trim()
            };
        }
    }
}
