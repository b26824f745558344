/*
 * Key that pairs a convention id with a product id, ordered by convention first and then product,
 * the same order as CorpConventionUnitStruc's comparison.
 */
using System;

using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables.Corp {
  internal class EpKey : IComparable<EpKey> {

    internal int conventionId;
    internal int productId;

    internal EpKey(int convId, int prodId) {
      this.conventionId = convId;
      this.productId = prodId;
    }

    public int CompareTo(EpKey struc) {
      int rtVal = conventionId.CompareTo(struc.conventionId);
      if (rtVal == 0) {
        rtVal = productId.CompareTo(struc.productId);
      }
      return rtVal;
    }
  }
}
