/*
 * Holds one adjusted-ownership row as a serializable record with value equality, a matching hash
 * and a sort order. Equality and the hash use the three ids plus Ri, Orri and Nri, so Wi,
 * ProductLabel, ProductType and Status never affect whether two records match. Sorting uses a
 * different key: CaseOwnershipId, then CorpProductId, through Compare, which CompareTo also calls.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
	[Serializable]
	public class CaseAdjOwnershipStruc: IEquatable<CaseAdjOwnershipStruc>, System.Collections.Generic.IComparer<CaseAdjOwnershipStruc>, IComparable<CaseAdjOwnershipStruc>, ICaseAdjOwnership
	{
		public int CaseAdjOwnershipId { get; set; }
		public int CaseOwnershipId { get; set; }
		public int CorpProductId { get; set; }
		public double Ri { get; set; }
		public double Orri { get; set; }
		public double Nri { get; set; }
		public double Wi { get; set; }
		public string ProductLabel { get; set; }
		public Product_TypesEnum ProductType { get; set; }
		public RecordStatus Status { get; set; }

		public CaseAdjOwnershipStruc()
		{
		}

		/// <summary>
		/// Resets every property to its empty value so a reused instance carries nothing over: ids
		/// and interests become 0, the label an empty string, the type None and Status Clean.
		/// </summary>
		public void Clear()
		{
			CaseAdjOwnershipId = 0;
			CaseOwnershipId = 0;
			CorpProductId = 0;
			Ri = 0;
			Orri = 0;
			Nri = 0;
			Wi = 0;
			ProductLabel = string.Empty;
			ProductType = Product_TypesEnum.None;
			Status = RecordStatus.Clean;
		}

		// overrides
		// Equals(), ==, !=, ToString(), GetHashCode()

		public override bool Equals(object struc)
		{
			// Null or any other type is never equal.
			CaseAdjOwnershipStruc other = struc as CaseAdjOwnershipStruc;
			if ((object)other == null) return false;
			return Equals(other);
		}

		public static bool operator ==(CaseAdjOwnershipStruc leftSide, CaseAdjOwnershipStruc rightSide)
		{
			// The reference check runs first, so the same instance or two nulls are equal before
			// any field is read.
			if ((object)leftSide == (object)rightSide) return true;
			if ((object)leftSide == null || (object)rightSide == null) return false;
			return leftSide.Equals(rightSide);
		}

		public static bool operator !=(CaseAdjOwnershipStruc leftSide, CaseAdjOwnershipStruc rightSide)
		{
			return !(leftSide == rightSide);
		}

		public override string ToString()
		{
			String str = "";

			return str;
		}

		public override int GetHashCode()
		{
			// Value-based hash over the fields compared by the value equality below.
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + CaseAdjOwnershipId;
				hash = hash * 31 + CaseOwnershipId;
				hash = hash * 31 + CorpProductId;
				hash = hash * 31 + Ri.GetHashCode();
				hash = hash * 31 + Orri.GetHashCode();
				hash = hash * 31 + Nri.GetHashCode();
				return hash;
			}
		}

		public bool Equals(CaseAdjOwnershipStruc struc)
		{
			bool flag = true;

			if (CaseAdjOwnershipId != struc.CaseAdjOwnershipId) return false;
			if (CaseOwnershipId != struc.CaseOwnershipId) return false;
			if (CorpProductId != struc.CorpProductId) return false;
			if (Ri != struc.Ri) return false;
			if (Orri != struc.Orri) return false;
			if (Nri != struc.Nri) return false;

			return flag;
		}

		public int CompareTo(CaseAdjOwnershipStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// CorpProductId is only looked at when CaseOwnershipId ties: (5, 2) sorts before (5, 9)
		/// and after (4, 99). Records with equal keys return 0 even when their interest values
		/// differ.
		/// </summary>
		public int Compare(CaseAdjOwnershipStruc ls, CaseAdjOwnershipStruc rs)
		{
			int retval = 0;

			retval = ls.CaseOwnershipId.CompareTo(rs.CaseOwnershipId);
			if (retval == 0)
			{
				retval = ls.CorpProductId.CompareTo(rs.CorpProductId);
			}
			return retval;
		}
	}
}
