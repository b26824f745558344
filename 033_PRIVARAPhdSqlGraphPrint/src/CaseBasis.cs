/*
 * A product id paired with its projection and history basis; a new instance starts at productId -1
 * with both bases None.
 */
using System;

namespace PRIVARA.PhdSql.GraphPrint
{
	/// <summary>
	/// Summary description for CaseBasis.
	/// </summary>
	public class CaseBasis : IComparable<CaseBasis>
	{
        public int productId { get; set; }
        public PRIVARA.Common.ProjectionBasisEnum projectionBasis { get; set; }
        public PRIVARA.Common.History_BasisEnum historyBasis { get; set; }

        public CaseBasis()
		{
            productId = -1;
            projectionBasis = Common.ProjectionBasisEnum.None;
            historyBasis = Common.History_BasisEnum.None;
		}

        /// <summary>
        /// Orders by productId alone, so entries with equal ids compare as 0 whatever their bases.
        /// </summary>
        public int CompareTo(CaseBasis struc)
        {
            return productId.CompareTo(struc.productId);
        }
    }
}
