/*
 * Holds a product's id and label with two unit ids and labels, all set only within this assembly,
 * and orders instances by Label, ignoring case.
 */
using System;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class testProductsUnits : IComparable<testProductsUnits>
    {
        public int ProductId { get; internal set; }
        public string Label { get; internal set; }
        public string UnitLabel { get; internal set; }
        public string DunitLabel { get; internal set; }
        public int UnitId { get; internal set; }
        public int DunitId { get; internal set; }

        public int CompareTo(testProductsUnits struc)
        {
            return (string.Compare(this.Label, struc.Label, true));
        }
    }
}
