using System;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// Key used to look up a product stream by qualifier type and product.
  /// </summary>
  internal class ProductStreamKeyClass : IComparable<ProductStreamKeyClass>
  {
    /// <summary>
    /// Second sort key, used only when QualifierType is equal.
    /// </summary>
    public int CorpProductId { get; set; }

    public CorpQualifierTypeEnum QualifierType { get; set; }

    /// <summary>
    /// Compares on QualifierType, then on CorpProductId
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public int CompareTo(ProductStreamKeyClass struc)
    {
      // Ordering is by the enum's underlying value first, so changing enum numbering changes
      // lookup order.
      int retval = QualifierType.CompareTo(struc.QualifierType);
      if (retval == 0)
      {
        retval = CorpProductId.CompareTo(struc.CorpProductId);
      }
      return retval;
    }
  }
}
