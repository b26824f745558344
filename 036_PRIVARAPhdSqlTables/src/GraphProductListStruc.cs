/*
 * Holds one entry of a graph's product list: case and corporate product ids, product type, label
 * and record status. Clear resets only CaseCaseId and CorpProductId to -1. Sorting orders entries
 * by CaseCaseId alone, through Compare, which CompareTo calls with this as the left side.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;




namespace PRIVARA.PhdSql.Tables
{
	public struct GraphProductListStruc : IEquatable<GraphProductListStruc>,
										  IComparer<GraphProductListStruc>,
										  IComparable<GraphProductListStruc>
	{
		public int CaseProductId { get; set; }

		public int CaseCaseId { get; set; }

		public int CorpProductId { get; set; }

		public Product_TypesEnum TypeOf { get; set; }

		public string Label { get; set; }

		public RecordStatus Status { get; set; }

		public void Clear()
		{
			CaseCaseId = -1;
			CorpProductId = -1;
		}

		public override bool Equals(object struc)
		{
			return this.Equals((GraphProductListStruc)struc);
		}

		public static bool operator ==(GraphProductListStruc leftSide, GraphProductListStruc rightSide)
		{
			return leftSide.Equals(rightSide);

		}

		public static bool operator !=(GraphProductListStruc leftSide, GraphProductListStruc rightSide)
		{
			return !leftSide.Equals(rightSide);
		}
		public override string ToString()
		{
			return string.Empty;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		// Implement IEquatable<GraphProductListStruc> Interface
		public bool Equals(GraphProductListStruc struc)
		{
			bool retBool = (true);

			return retBool;
		}

		//Implement IComparable<GraphProductListStruc>
		public int CompareTo(GraphProductListStruc ls)
		{
			return Compare(this, ls);
		}

		//Implement IComparer<GraphProductListStruc>
		public int Compare(GraphProductListStruc ls, GraphProductListStruc rs)
		{
			// Entries with the same CaseCaseId compare as 0 whatever their other fields. For
			// example, case 3 against case 3 gives 0 and case 4 against case 3 gives 1.
			int retInt = 0;

			if (ls.CaseCaseId > rs.CaseCaseId)
				return 1;

			if (ls.CaseCaseId < rs.CaseCaseId)
				return -1;
			return retInt;
		}
	}
}
