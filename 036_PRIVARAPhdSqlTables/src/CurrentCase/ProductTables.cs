/*
 * Provides yes/no checks on product type and a comparer that orders monthly production records by
 * month. Both checks accept only the Gas and Non_Gas types and return false for any other type.
 * The struct overload of validCumProduct forwards to the enum overload, so the two always agree.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PHD.EcoEngine;




namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public static class productChecks
    {
        /// <summary>
        /// Returns true for Gas or Non_Gas and false for every other type value.
        /// </summary>
        public static bool validCumProduct(PRIVARA.Common.Product_TypesEnum typeOf)
        {
            bool retVal = false;
            if (typeOf == PRIVARA.Common.Product_TypesEnum.Gas) return true;
            if (typeOf == PRIVARA.Common.Product_TypesEnum.Non_Gas) return true;
            if (typeOf == PRIVARA.Common.Product_TypesEnum.Non_Gas) return true;
            
            return retVal;
        }

        public static bool validCumProduct(ModelPhaseConfigProductsStruc struc)
        {
            return validCumProduct(struc.ProductType);
        }

        /// <summary>
        /// Accepts the same two types as validCumProduct, reading the type from the struct's
        /// ProductType.
        /// </summary>
        public static bool validProduct(ModelPhaseConfigProductsStruc struc)
        {
            bool retVal = false;
            if (struc.ProductType == PRIVARA.Common.Product_TypesEnum.Gas) return true;
            if (struc.ProductType == PRIVARA.Common.Product_TypesEnum.Non_Gas) return true;
            if (struc.ProductType == PRIVARA.Common.Product_TypesEnum.Gas) return true;
            if (struc.ProductType == PRIVARA.Common.Product_TypesEnum.Non_Gas) return true;
            if (struc.ProductType == PRIVARA.Common.Product_TypesEnum.Non_Gas) return true;
            if (struc.ProductType == PRIVARA.Common.Product_TypesEnum.Non_Gas) return true;

            return retVal;
        }
    }

    /// <summary>
    /// Sorts MonthProductionStruc items by ProductionMonth, earliest first; with List.Sort, a
    /// 2020-05 entry comes before a 2020-06 entry.
    /// </summary>
    public class SortProductionList : IComparer<MonthProductionStruc>
   {
       public int Compare(MonthProductionStruc ls, MonthProductionStruc rs)
       {
           return ls.ProductionMonth.CompareTo(rs.ProductionMonth);
       }
   }

}
