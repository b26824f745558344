/*
 * Declares an internal type with no data whose CompareTo returns 0 for every pair.
 */
using System;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    internal class ProductionLists : IComparable<ProductionLists>  
    {
       
        public int CompareTo(ProductionLists struc)
        {
            return (0);    
        }
    }
  
}
