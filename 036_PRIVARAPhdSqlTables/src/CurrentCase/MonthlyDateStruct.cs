/*
 * Holds one product's monthly series: production dates, period values, cumulative values, a prior
 * history value and an IsCumable flag. CompareTo orders instances by product id.
 */
using System;

using PRIVARA.Common;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class MonthlyDateStruct : IComparable<MonthlyDateStruct>
    {

        public PRIVARA.PHD.EcoEngine.ProdDates productionDates;
        public int productId { get; set; }
        public string productLabel { get; set; }
        public double[] productionValues;
        public double[] cumValues;
        public double PriorHistValue;
        public bool IsCumable {get; set;}

        public int CompareTo(MonthlyDateStruct struc)
        {
            return productId.CompareTo(struc.productId);
        }
    }
}
