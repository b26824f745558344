/*
 * A mutable value type holding one case product projection record: its ids, offsets, label, start
 * date, published flag and a RecordStatus. Equality looks only at CaseProductProjectionId,
 * ModelProjectionId, DateOffset and QiOffSet, while ordering looks only at NextInsertedId. Two
 * values can therefore sort as equal and still be unequal, or the other way round. Clear resets
 * only part of the fields.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase {

	/// <summary>
	/// C# structure that mimics the current case product projection model
	/// </summary>
	public struct CurrentCaseProductProjectionStruc : IEquatable<CurrentCaseProductProjectionStruc>, IComparer<CurrentCaseProductProjectionStruc>, IComparable<CurrentCaseProductProjectionStruc> {
		#region private fields
		private int								_caseProductProjectionId;
		private int								_modelProjectionId;
		private int								_dateOffset;
		private double							_qiOffSet;
		private int								_cumXProductId;
		private Boolean							_isPublished;
		private string							_label;
		private double							_beginCum;
		private DateTime						_startDate;
		private RecordStatus					_status;

		#endregion private fields

		#region Generic Members

		public int CaseProductProjectionId {
			get { return _caseProductProjectionId; }
			set { _caseProductProjectionId = value; }
		} 

		public int ModelProjectionId {
			get { return _modelProjectionId; }
			set { _modelProjectionId = value; }
		} 

		public int DateOffset {
			get { return _dateOffset; }
			set { _dateOffset = value; }
		} 
		public double QiOffSet {
			get { return _qiOffSet; }
			set { _qiOffSet = value; }
		} 

		public int CumXProductId {
			get { return _cumXProductId; }
			set { _cumXProductId = value; }
		} 

		public bool IsPublished {
			get { return _isPublished; }
			set { _isPublished = value; }
		} 

		public string Label {
			get { return _label; }
			set { _label = value; }
		} 

		public double BeginCum {
			get { return _beginCum; }
			set { _beginCum = value; }
		} 

		public DateTime StartDate {
			get { return _startDate; }
			set { _startDate = value; }
		} 

		public RecordStatus Status {
			get { return _status; }
			set { _status = value; }
		} 
		#endregion Generic Members

		/// <summary>
		/// Sort key read by Compare; Equals does not look at it, and Clear sets it to 0.
		/// </summary>
		private int nextInsertedId;

		public int NextInsertedId {
			get { return nextInsertedId; }
			set { nextInsertedId = value; }
		}

		public void Clear() {
			// Clear sets the id to -1 while the other numeric fields go to 0; Label, BeginCum,
			// StartDate, CumXProductId and IsPublished keep their current values.
			CaseProductProjectionId = -1;
			ModelProjectionId = 0;
			DateOffset = 0;
			QiOffSet = 0;
			NextInsertedId = 0;
			Status = RecordStatus.Clean;
		}

		/// <summary>
		/// overload to match iequatable<T>
		/// </summary>
		public override bool Equals(Object struc) {
			// The cast runs only when the object is this struct type, so null or any other type
			// yields false instead of throwing.
			return struc is CurrentCaseProductProjectionStruc && Equals((CurrentCaseProductProjectionStruc)struc);
		}
		public static bool operator ==(CurrentCaseProductProjectionStruc leftSide, CurrentCaseProductProjectionStruc rightSide) {
			// Both operators delegate to the typed Equals, so == and != compare the same four
			// fields.
			return (leftSide.Equals(rightSide));
		}
		public static bool operator !=(CurrentCaseProductProjectionStruc leftSide, CurrentCaseProductProjectionStruc rightSide) {
			return !(leftSide.Equals(rightSide));
		}

		/// <summary>
		/// overload
		/// </summary>
		public override string ToString() {
			return "";
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		/// <summary>
		///  compare two case product projection structures to see if they are equal
		/// </summary>
		public bool Equals(CurrentCaseProductProjectionStruc struc) {
			// Fields are checked in order and the first mismatch returns false; records that
			// differ only in Label, StartDate, Status or NextInsertedId compare equal.
			bool ret = true;
			if (this.CaseProductProjectionId != struc.CaseProductProjectionId) {
				return false;
			}
			if (this.ModelProjectionId != struc.ModelProjectionId) {
				return false;
			}
			if (this.DateOffset != struc.DateOffset) {
				return false;
			}
			// QiOffSet is compared exactly, so 0.1 + 0.2 and 0.3 count as different.
			if (this.QiOffSet != struc.QiOffSet) {
				return false;
			}

			return ret;
		}

		/// <summary>
		/// Passes this as the left side, so a.CompareTo(b) equals Compare(a, b).
		/// </summary>
		public int CompareTo(CurrentCaseProductProjectionStruc ls) {
			return Compare(this, ls);
		}

		public int Compare(CurrentCaseProductProjectionStruc ls, CurrentCaseProductProjectionStruc rs) {
			int result = 0;
			// Ascending order by NextInsertedId: 3 against 7 gives a negative result, so 3 sorts
			// first; equal ids give 0.
			result = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
			if (result == 0) {
				result = 0;
			}
			return result;
		}
	}

}
