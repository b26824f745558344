using System;
using System.Collections.Generic;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
	/// <summary>
	/// Struc designed to hold all data for record of table Corp.QualifierType 
	/// </summary>
	public class CorpQualifierTypeStruc : IEquatable<CorpQualifierTypeStruc>, IComparer<CorpQualifierTypeStruc>, IComparable<CorpQualifierTypeStruc>
	{
        /// <summary>
        /// This is the USER DEFINED qualifier type for a Corporation.  For example, a Corporation
        /// can choose to displayLabel its qualifiers by Careers, Function, or Deparment.  These
        /// choices by the user become the Qualifier Types of this Corporation.
        /// 
        /// The next list of each Type become the List<String> for each type.
        /// 
        /// Please see:
        /// 
        ///  CorpQualifiers.cs recId
        ///  CorpQualifierListsClass.cs recId
        /// 
        /// </summary>
        public int CorpQualifierTypeId { get; set; }
		public string DisplayLabel { get; set; } // Job Type, Career, Dept etc...
        public string Label { get; set; } // Job Type, Career, Dept etc...
        public string Abbr { get; set; }
        public int DoNotDelete { get; set; }

        public phdBaseListCl<CorpQualifierStruc> Qualifiers;


        public RecordStatus Status { get; set; }





		/// <summary>
		/// Restore struct instance to a legal state
		/// </summary>
		public void Clear()
		{
            // -1 marks a row with no database id yet. Abbr is left as it was, so Clear on a reused
            // object keeps the old abbreviation.
            CorpQualifierTypeId = -1;
            DisplayLabel = String.Empty;
            Label = String.Empty;
            DoNotDelete = 0;
            Status = RecordStatus.Clean;
		}
 

		/// <summary>
		/// Override equals default behavior.
		/// </summary>
		/// <param name="struc"></param>
		/// <returns></returns>
		public override bool Equals(Object struc)
		{
			// A cast of an object of another type throws InvalidCastException instead of returning
			// false, and a null argument reaches Equals(CorpQualifierTypeStruc) and throws there.
			return this.Equals((CorpQualifierTypeStruc)struc);
		}


		/// <summary>
		/// Overload equals operator.
		/// </summary>
		/// <param name="leftSide"></param>
		/// <param name="rightSide"></param>
		/// <returns></returns>
		public static bool operator ==( CorpQualifierTypeStruc leftSide, CorpQualifierTypeStruc rightSide  )
		{
            // The object casts in the null test avoid calling this operator again, which would
            // recurse without end.
            if (Object.ReferenceEquals( leftSide, rightSide ))
            {
                return true;
            }

            if (((object)leftSide == null) || ((object)rightSide == null))
            {
                return false;
            }
			return leftSide.Equals( rightSide );
		}


		/// <summary>
		/// Overload not equals operator.
		/// </summary>
		/// <param name="leftSide"></param>
		/// <param name="rightSide"></param>
		/// <returns></returns>
		public static bool operator !=( CorpQualifierTypeStruc leftSide, CorpQualifierTypeStruc rightSide )
		{
            return !(leftSide == rightSide);
		}
                #region Custom methods

        /// <summary>
        /// Method that does a shallow clone, cloning any fields that contain
        /// primitive types, strings, but that copies the reference of 
        /// any fields that contains a reference type.
        /// </summary>
        /// <returns></returns>
        public CorpQualifierTypeStruc ShallowClone()
        {
            return (CorpQualifierTypeStruc)MemberwiseClone();
        }
        #endregion Custom methods



		#region Required methods

		/// <summary>
		/// Allow the runtime to display a human understandable string.
		/// </summary>
		/// <returns></returns>
		public override String ToString()
		{
			String dummyStr = "";

			return dummyStr;
		}

		// Need to override this even if not using hashtable...
		public override int GetHashCode()
		{
			// The hash code uses the same fields that Equals compares.
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + CorpQualifierTypeId;
				hash = hash * 31 + (DisplayLabel == null ? 0 : DisplayLabel.GetHashCode());
				hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
				hash = hash * 31 + DoNotDelete;
				return hash;
			}
		}

		#endregion


		#region Interface implementations

		/// <summary>
		/// IEquatable<T> interface method implementation;
		/// </summary>
		/// <param name="struc"></param>
		/// <returns></returns>
		public bool Equals(CorpQualifierTypeStruc struc)
		{
			bool retVal = true;

			// Abbr, Status and Qualifiers take no part in equality.
			if (this.CorpQualifierTypeId != struc.CorpQualifierTypeId) return false;
			if (this.DisplayLabel != struc.DisplayLabel) return false;
			if (this.Label != struc.Label) return false;
			if (this.DoNotDelete != struc.DoNotDelete) return false;

			return retVal;
		}  // Equals

		/// <summary>
		/// IComparable<T> interface implementation;
		/// </summary>
		/// <param name="ls"></param>
		/// <returns></returns>
		public int CompareTo(CorpQualifierTypeStruc ls)
		{
			return this.Compare(this, ls);
		}  // CompareTo()


		/// <summary>
		/// IComparer<T> implementation;
		/// </summary>
		/// <param name="ls"></param>
		/// <param name="rs"></param>
		/// <returns></returns>
		public int Compare(CorpQualifierTypeStruc ls, CorpQualifierTypeStruc rs)
		{
			// Ordering is by DisplayLabel ignoring case, matching the order by DisplayLabel used
			// when reading all rows.
			return String.Compare( ls.DisplayLabel, rs.DisplayLabel, true );
		}  // Compare() 

		#endregion
	}   // public class CorpQualifierTypeStruc : IEquatable<CorpQualifierTypeStruc>, IComparer<CorpQualifierTypeStruc>, IComparable<CorpQualifierTypeStruc>
} // namespace
