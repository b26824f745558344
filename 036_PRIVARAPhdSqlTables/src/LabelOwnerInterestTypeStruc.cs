/*
 * Holds one owner interest type lookup row with value equality over InterestTypeId, Label and
 * Description, and a sort order by Label alone. TypeOf and Status are left out of both equality
 * and the hash. The hash counts a null string as 0 so that it agrees with how the strings compare.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
	[Serializable]
	public class LabelOwnerInterestTypeStruc: IEquatable<LabelOwnerInterestTypeStruc>, System.Collections.Generic.IComparer<LabelOwnerInterestTypeStruc>, IComparable<LabelOwnerInterestTypeStruc>
	{
		public int InterestTypeId { get; set; }
		public string Label { get; set; }
		public string Description { get; set; }
		public int TypeOf { get; set; }
		public RecordStatus Status { get; set; }

		/// <summary>
		/// Resets to an id of -1, an empty label and description, TypeOf 0 and a Clean status.
		/// </summary>
		public void Clear()
		{
			InterestTypeId = -1;
			Label = string.Empty;
			Description = string.Empty;
			TypeOf = 0;

			Status = RecordStatus.Clean;
		}

		// overrides
		// Equals(), ==, !=, ToString(), GetHashCode()

		public override bool Equals(object struc)
		{
			// Casts the argument straight to this type and then compares its fields.
			return Equals((LabelOwnerInterestTypeStruc)struc);
		}

		public static bool operator ==(LabelOwnerInterestTypeStruc leftSide, LabelOwnerInterestTypeStruc rightSide)
		{
			if ((object)leftSide == (object)rightSide) return true;
			if ((object)leftSide == null || (object)rightSide == null) return false;
			return leftSide.Equals(rightSide);
		}

		public static bool operator !=(LabelOwnerInterestTypeStruc leftSide, LabelOwnerInterestTypeStruc rightSide)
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
			// Hash built from the same fields that take part in equality.
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + InterestTypeId.GetHashCode();
				hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
				hash = hash * 31 + (Description == null ? 0 : Description.GetHashCode());
				return hash;
			}
		}

		public bool Equals(LabelOwnerInterestTypeStruc struc)
		{
			bool flag = true;

			if (InterestTypeId != struc.InterestTypeId) return false;
			if (Label != struc.Label) return false;
			if (Description != struc.Description) return false;

			return flag;
		}

		public int CompareTo(LabelOwnerInterestTypeStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// Uses string CompareTo on the labels, so types with the same Label sort together whatever
		/// their ids.
		/// </summary>
		public int Compare(LabelOwnerInterestTypeStruc ls, LabelOwnerInterestTypeStruc rs)
		{
			return ls.Label.CompareTo(rs.Label);
		}

	}
}
