/*
 * Holds one row linking a case product to a corporate stream, with its interest and mode settings,
 * display labels, product type and a record status. Clear resets the row to an unsaved insert
 * state. Equals, the == and != operators and GetHashCode all rest on the same nine ID and setting
 * fields. Compare and CompareTo order records by CorpStreamId and then CorpProductId, so two
 * records can sort as tied yet still be unequal.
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
	public class CaseProductStreamStruc : IEquatable<CaseProductStreamStruc>, IComparer<CaseProductStreamStruc>, IComparable<CaseProductStreamStruc> {
		public int CaseProductStreamId { get; set; }
		public int CaseProductId { get; set; }
		public int CaseId { get; set; }
		public int CorpProductId { get; set; }
		public int CorpStreamId { get; set; }
		public int CorpQualifierId { get; set; }
		public int NetInterest { get; set; }
		public int AffectEcl { get; set; }
		public int EclInterest { get; set; }
		public int CombinedMode { get; set; }
		public int InputStream { get; set; }
		public int InputIntType { get; set; }
		public string ProductLabel { get; set; }
		public string StreamLabel { get; set; }
		public string StreamCategoryLabel { get; set; }
		public string StreamAbbr { get; set; }
		public int StreamType { get; set; }
		public Product_TypesEnum ProductType { get; set; }
		public RecordStatus Status { get; set; }
		public ProdStreamDeckListCl ProdStreamDeckList;
		/// <summary>
		/// Backing field for NextInsertedId; it starts at 0 and Clear puts it back to 0.
		/// </summary>
		private Int32 nextInsertedId = 0;
		public Int32 NextInsertedId {
			get { return nextInsertedId; }
			set { nextInsertedId = value; }
		}
		/// <summary>
		/// Resets the row to an unsaved state: CaseProductStreamId becomes -1 and Status becomes
		/// Insert. CaseId, CorpProductId, CorpQualifierId, the four string fields, ProductType and
		/// ProdStreamDeckList keep their current values.
		/// </summary>
		public void Clear() {
	CaseProductStreamId = -1;
			CaseProductId = 0;
			CorpStreamId = 0;
			NetInterest = 0;
			AffectEcl = 0;
			EclInterest = 0;
			CombinedMode = 0;
			InputStream = 0;
			InputIntType = 0;
			NextInsertedId = 0;
			StreamType = 0;
			Status = RecordStatus.Insert;
		}
		#region Equals
		public override bool Equals(Object struc) {
			return Equals((CaseProductStreamStruc)struc);
		}
		/// <summary>
		/// Calls the left record's Equals(CaseProductStreamStruc), so the result follows the
		/// field-by-field check in that method.
		/// </summary>
		public static bool operator ==(CaseProductStreamStruc leftSide, CaseProductStreamStruc rightSide) {
			return leftSide.Equals(rightSide);
		}
		public static bool operator !=(CaseProductStreamStruc leftSide, CaseProductStreamStruc rightSide) {
			return !(leftSide.Equals(rightSide));
		}
		public override string ToString() {
			return "";
		}
		/// <summary>
		/// Combines the fields that Equals compares, so records that Equals treats as equal hash
		/// alike in a dictionary or set.
		/// </summary>
		public override int GetHashCode() {
			// unchecked lets the repeated multiply-by-31 wrap past Int32 range instead of throwing
			// OverflowException in a checked build.
			unchecked {
				int hash = 17;
				hash = hash * 31 + CaseProductStreamId;
				hash = hash * 31 + CaseProductId;
				hash = hash * 31 + CorpStreamId;
				hash = hash * 31 + NetInterest;
				hash = hash * 31 + AffectEcl;
				hash = hash * 31 + EclInterest;
				hash = hash * 31 + CombinedMode;
				hash = hash * 31 + InputStream;
				hash = hash * 31 + InputIntType;
				return hash;
			}
		}
		#endregion
		#region IEquatable<CaseProductStreamStruc> Members
		public bool Equals(CaseProductStreamStruc struc) {
			bool results = true;
			// A null argument is unequal. After that, the first field that differs ends the check,
			// and results stays true only when all nine fields match.
			if (ReferenceEquals(struc, null)) return false;
			if (CaseProductStreamId != struc.CaseProductStreamId) return false;
			if (CaseProductId != struc.CaseProductId) return false;
			if (CorpStreamId != struc.CorpStreamId) return false;
			if (NetInterest != struc.NetInterest) return false;
			if (AffectEcl != struc.AffectEcl) return false;
			if (EclInterest != struc.EclInterest) return false;
			if (CombinedMode != struc.CombinedMode) return false;
			if (InputStream != struc.InputStream) return false;
			if (InputIntType != struc.InputIntType) return false;
			return results;
		}
		#endregion
		#region IComparable<CaseProductStreamStruc> Members
		public Int32 CompareTo(CaseProductStreamStruc ls) {
			return Compare(this, ls);
		}
		#endregion
		#region IComparer<CaseProductStreamStruc> Members
		public Int32 Compare(CaseProductStreamStruc ls, CaseProductStreamStruc rs) {
			Int32 Result = 0;
			// Orders by CorpStreamId and breaks ties on CorpProductId. For example, two records on
			// stream 5 with products 2 and 7 give -1, so the product-2 record sorts first.
			// CorpProductId decides order here but is not one of the fields Equals checks.
			Result = ls.CorpStreamId.CompareTo(rs.CorpStreamId);
			if (Result == 0) {
				Result = ls.CorpProductId.CompareTo(rs.CorpProductId);
			}
			return Result;
		}
		#endregion
	}


}
