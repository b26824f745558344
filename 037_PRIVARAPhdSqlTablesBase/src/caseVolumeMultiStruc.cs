/*
 * Holds one product's volume multiplier for a case within a scenario, along with a default volume,
 * a label and a record status. Clear puts every field back to its starting value. Equality uses
 * the scenario, case, product and multiplier. Ordering sorts by scenario, then case, then product.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;



namespace PRIVARA.PhdSql.Tables.Base {
	public struct caseVolumeMultiStruc : IEquatable<caseVolumeMultiStruc>, IComparer<caseVolumeMultiStruc>, IComparable<caseVolumeMultiStruc> {
   
        #region Public properties
		public Int32 ScenarioId { get; set; }
		public Int32 CaseId { get; set; }
		public Int32 ProductId { get; set; }
		public double MultiplierValue { get; set; }
		public double DefaultVolumeValue { get; set; }
		public string ProductLabel { get; set; }
		public RecordStatus Status { get; set; }
        #endregion Public properties
		
		#region functions and procedures
		/// <summary>
		/// Resets the IDs to -1, the scenario to 0, both volume values to 1.0, the label to empty
		/// and the status to Clean.
		/// </summary>
		public void Clear ()
		{
			CaseId = -1;
			ProductId = -1 ;
			ScenarioId = 0 ;
			MultiplierValue = 1.0 ;
			DefaultVolumeValue = 1.0 ;
			ProductLabel = string.Empty ;
			Status = RecordStatus.Clean ;
		}

		#endregion functions and procedures

		#region Infrastructure support

		#region comparison methods

		public override bool Equals(object struc)
		{
			// Null or any other type returns false before the unboxing cast can fail.
			if (!(struc is caseVolumeMultiStruc))
				return (false) ;

			return (this.Equals((caseVolumeMultiStruc) struc)) ;
		}

		/// <summary>
		/// Both operators go through the typed Equals, so they share its field rules.
		/// </summary>
		public static bool operator ==(caseVolumeMultiStruc leftSide, caseVolumeMultiStruc rightSide)
		{
			return (leftSide.Equals(rightSide));
		}
		
		public static bool operator !=(caseVolumeMultiStruc leftSide, caseVolumeMultiStruc rightSide)
		{
			return (!leftSide.Equals(rightSide));
		}

		public override string ToString()
		{
			return ("") ;
		}


		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion comparison methods

		#region IEquatable

		/// <summary>
		/// Only four fields decide equality, so records that differ only in DefaultVolumeValue,
		/// ProductLabel or Status are equal. MultiplierValue is compared exactly as a double.
		/// </summary>
		public bool Equals(caseVolumeMultiStruc struc)
		{
			Boolean retValue = true ;

			//do not use reflection

			if (this.CaseId != struc.CaseId)
				return (false) ;

			if (this.ProductId != struc.ProductId)
				return (false) ;

			if (this.ScenarioId != struc.ScenarioId)
				return (false) ;

			if (this.MultiplierValue != struc.MultiplierValue)
				return (false) ;

		

			return (retValue) ;
		}

		#endregion IEquatable

		#region IComparable<caseVolumeMultiStruc>

		/// <summary>
		/// Passes this as the left operand to Compare.
		/// </summary>
		public int CompareTo(caseVolumeMultiStruc ls)
		{
			return Compare(this , ls) ;
		}

		#endregion IComparable<caseVolumeMultiStruc>

		#region IComparer<caseVolumeMultiStruc>

		/// <summary>
		/// Compares the fields in turn, ascending. For example, (scenario 1, case 5) against (1, 3)
		/// ties on scenario, then 5 &gt; 3 gives a positive result. MultiplierValue is not used, so
		/// a result of 0 does not mean Equals is true.
		/// </summary>
		public int Compare(caseVolumeMultiStruc ls, caseVolumeMultiStruc rs)
		{
			//we default to ascending order
			int result = ls.ScenarioId.CompareTo(rs.ScenarioId) ;
		
			if (result == 0)
			{
				result = ls.CaseId.CompareTo(rs.CaseId) ;
				if (result == 0)
				{
					result = ls.ProductId.CompareTo(rs.ProductId) ;
				}
			}

			return result;
		}

		#endregion IComparer<caseVolumeMultiStruc>

		#endregion Infrastructure support
	}
}
