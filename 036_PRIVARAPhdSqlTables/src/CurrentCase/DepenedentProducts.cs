/*
 * Holds a product id and label, an array of dependent product ids, and the product's column and
 * status indexes. CompareTo orders instances by product label, ignoring case.
 */
using System;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class DepenedentProducts : IComparable<DepenedentProducts>
    {
        public int ProductId { get; set; }
        public string ProductLabel { get; set; }
        public int[] dependentProducts;
        public int ColumnIndex { get; internal set; }
        public int StatusIndex { get; internal set; }
        public int CompareTo(DepenedentProducts struc)
        {
            return String.Compare(ProductLabel, struc.ProductLabel, true);
        }
    }
}
