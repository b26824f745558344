/*
 * Holds one row of per-case stream category settings with value equality, a matching hash and a
 * sort order. Equality and the hash both use CorpScenarioId, CaseId, StreamCategoryId and
 * UseParent, while StreamCategoryLabel and Status take no part. Sorting is by scenario, then case,
 * then category and ignores UseParent, so two records can sort as equal and still differ under
 * Equals.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
	[Serializable]
	public class IncrementalStreamPropertiesStruc: IEquatable<IncrementalStreamPropertiesStruc>, System.Collections.Generic.IComparer<IncrementalStreamPropertiesStruc>, IComparable<IncrementalStreamPropertiesStruc>
	{
		public int CorpScenarioId { get; set; }
		public int CaseId { get; set; }
		public string StreamCategoryLabel { get; set; }
		public int StreamCategoryId { get; set; }
		public bool UseParent { get; set; }
		public RecordStatus Status { get; set; }

		/// <summary>
		/// Sets the three ids to -1 and UseParent to false, and marks the record Clean;
		/// StreamCategoryLabel is not touched.
		/// </summary>
		public void Clear()
		{
			CorpScenarioId = -1;
			CaseId = -1;
			StreamCategoryId = -1;
			UseParent = false;
			Status = RecordStatus.Clean;
		}

		// overrides
		// Equals(), ==, !=, ToString(), GetHashCode()

		public override bool Equals(object struc)
		{
			// A null argument or one of another type is not equal.
			IncrementalStreamPropertiesStruc other = struc as IncrementalStreamPropertiesStruc;
			return (object)other != null && Equals(other);
		}

		public static bool operator ==(IncrementalStreamPropertiesStruc leftSide, IncrementalStreamPropertiesStruc rightSide)
		{
			// The same-reference and double-null cases return true before Equals runs, and a
			// single null returns false, so Equals is never handed a null from here.
			if ((object)leftSide == (object)rightSide) return true;
			if ((object)leftSide == null || (object)rightSide == null) return false;
			return leftSide.Equals(rightSide);
		}

		public static bool operator !=(IncrementalStreamPropertiesStruc leftSide, IncrementalStreamPropertiesStruc rightSide)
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
			// The hash uses the same fields as Equals, so equal values hash alike.
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + CorpScenarioId;
				hash = hash * 31 + CaseId;
				hash = hash * 31 + StreamCategoryId;
				hash = hash * 31 + UseParent.GetHashCode();
				return hash;
			}
		}

		public bool Equals(IncrementalStreamPropertiesStruc struc)
		{
			bool flag = true;

			if (CorpScenarioId != struc.CorpScenarioId) return false;
			if (CaseId != struc.CaseId) return false;
			if (StreamCategoryId != struc.StreamCategoryId) return false;
			if (UseParent != struc.UseParent) return false;

			return flag;
		}

		public int CompareTo(IncrementalStreamPropertiesStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// Each later key is compared only when all earlier ones tie: (1, 7, 3) sorts before (1, 7,
		/// 4), and (1, 6, 9) sorts before both.
		/// </summary>
		public int Compare(IncrementalStreamPropertiesStruc ls, IncrementalStreamPropertiesStruc rs)
		{
			int retval = 0;

			if (retval == 0)
			{
				retval = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId);
				if (retval == 0)
				{
					retval = ls.CaseId.CompareTo(rs.CaseId);
					if (retval == 0)
					{
						retval = ls.StreamCategoryId.CompareTo(rs.StreamCategoryId);
					}
				}
			}
			return retval;
		}
	}
}
