/*
 * Pairs a completion and product key with a start and end date. It orders records by completionId
 * and then productId, both as its own comparison and as a comparer, so a list can be sorted and
 * binary-searched with either one. The dates never affect ordering.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.GraphPrint
{
    public class graphPrintTestDates : IComparable<graphPrintTestDates>, IComparer<graphPrintTestDates>
    {
        public int completionId { get; internal set; }
        public int productId { get; internal set; }
        public DateTime StartDate { get; internal set; }
        public DateTime EndDate { get; internal set; }

        #region IComparable<TestDates> Members
        public int CompareTo(graphPrintTestDates struc)
        {
            // For example, keys (5,2) and (5,7) have equal completions, so productId decides and
            // the result is negative.
            int result = completionId.CompareTo(struc.completionId);

            if (result == 0)
            {
                result = productId.CompareTo(struc.productId);
            }

            return result;
        }
        #endregion

        #region IComparer<TestDates> Members
        public int Compare(graphPrintTestDates ls, graphPrintTestDates rs)
        {
            // This gives the same ordering as CompareTo, so a list sorted with this comparer can
            // be searched with the default comparison.
            int result = ls.completionId.CompareTo(rs.completionId);

            if (result == 0)
            {
                result = ls.productId.CompareTo(rs.productId);
            }

            return result;
        }

        #endregion
    }
}
