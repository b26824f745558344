/*
 * Holds the pairing of a case with a corporate product, along with the product's type, its labels
 * and a record status. Equality, hashing and ordering all rest on the same two keys, CaseCaseId
 * and CorpProductId. Labels, type and status therefore never affect whether two records match or
 * where they sort.
 */
using System;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework;
using System.Collections.Generic;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.PhdSql.Tables {
	public class CaseProductStruc : IEquatable<CaseProductStruc>, IComparer<CaseProductStruc>, IComparable<CaseProductStruc> {
		public Int32 CaseCaseId { get; set; }
		public Int32 CorpProductId { get; set; }
		public string ProductLabel { get; set; }
		public Product_TypesEnum TypeOf { get; set; }
		public string TypeLabel { get; set; }
		public RecordStatus Status { get; set; }
		/// <summary>
		/// Returns the record to an empty insert state: both keys become zero, the type becomes
		/// None, the labels become empty strings and Status becomes Insert.
		/// </summary>
		public void Clear() {
			CaseCaseId = 0;
			CorpProductId = 0;
			TypeOf = Product_TypesEnum.None;
			ProductLabel = String.Empty;
			TypeLabel = String.Empty;
			Status = RecordStatus.Insert;
		}
		#region Equals
		public override bool Equals(Object struc) {
			return Equals((CaseProductStruc)struc);
		}
		public static bool operator ==(CaseProductStruc leftSide, CaseProductStruc rightSide) {
			return leftSide.Equals(rightSide);
		}
		public static bool operator !=(CaseProductStruc leftSide, CaseProductStruc rightSide) {
			return !(leftSide.Equals(rightSide));
		}
		public override string ToString() {
			return "";
		}
		public override int GetHashCode() {
			// Multiplies CaseCaseId by 397 and XORs in CorpProductId, wrapping under unchecked.
			// For example, case 2 with product 5 gives 794 ^ 5 = 799.
			return unchecked((CaseCaseId * 397) ^ CorpProductId);
		}
		#endregion
		#region IEquatable<CaseProductStruc> Members
		public bool Equals(CaseProductStruc struc) {
			bool results = true;
			if (ReferenceEquals(struc, null)) return false;
			if (CaseCaseId != struc.CaseCaseId) return false;
			if (CorpProductId != struc.CorpProductId) return false;
			return results;
		}
		#endregion
		#region IComparable<CaseProductStruc> Members
		public Int32 CompareTo(CaseProductStruc ls) {
			return Compare(this, ls);
		}
		#endregion
		#region IComparer<CaseProductStruc> Members
		public Int32 Compare(CaseProductStruc ls, CaseProductStruc rs) {
			Int32 Result = 0;
			// Sorts by CaseCaseId first and then by CorpProductId. For example, (1, 9) comes
			// before (2, 3) because the case ID decides before the product is looked at.
			Result = ls.CaseCaseId.CompareTo(rs.CaseCaseId);
			if (Result == 0) {
				Result = ls.CorpProductId.CompareTo(rs.CorpProductId);
			}
			return Result;
		}
		#endregion
	}
}
