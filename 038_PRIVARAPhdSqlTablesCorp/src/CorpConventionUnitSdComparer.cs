/*
 * Orders convention units by convention, then unit id, then product, then numerator unit, a finer
 * order than the struct's own CompareTo.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class CorpConventionUnitSdComparer : Comparer<CorpConventionUnitStruc> {
    public override int Compare(CorpConventionUnitStruc ls, CorpConventionUnitStruc rs) {
      int rtVal = 0;
      // Ties fall through field by field, so the result is zero only when all four fields match.
      rtVal = ls.CorpConventionId.CompareTo(rs.CorpConventionId);
      if (rtVal == 0) {
        rtVal = ls.CorpConventionUnitId.CompareTo(rs.CorpConventionUnitId);
        if (rtVal == 0) {
          rtVal = ls.CorpProductId.CompareTo(rs.CorpProductId);
          if (rtVal == 0) {
            rtVal = ls.NUnitId.CompareTo(rs.NUnitId);
          }
        }
      }
      return rtVal;
    }
  }
}
