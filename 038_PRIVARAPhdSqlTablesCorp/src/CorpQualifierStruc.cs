using System;
using System.Collections.Generic;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class CorpQualifierStruc : IEquatable<CorpQualifierStruc>, IComparer<CorpQualifierStruc>, IComparable<CorpQualifierStruc>
    {

        public int CorpQualifierId { get; set; }

        public string label { get; internal set; }

        public string Label {
            get { return this.label; }
            set
            {
                this.label = value;

                // OriginalLabel captures the first non-empty label set, so later renames can be
                // compared against it; Clear sets Label to empty, which leaves an OriginalLabel
                // that is already set unchanged.
                if (this.OriginalLabel == null || this.OriginalLabel == string.Empty)
                {
                    this.OriginalLabel = value;
                }
            }
        }

        public string OriginalLabel { get; set; }
        public string Abbr { get; set; }
        public bool DoNotDelete { get; set; }
        public string Notes { get; set; }
        public int Sequence { get; set; }

#region Awaiting truing to DB

        public int SysId { get; set; }
       
        public int QualTypeId { get; set; }
        public int ScenarioId { get; set; }
        
        public bool InUse { get; set; }

#endregion

        public RecordStatus Status { get; set; }

        /// <summary>
        /// Restore struct instance to a legal state
        /// </summary>
        public void Clear()
        {
            // -1 marks a qualifier with no database id yet. SysId, QualTypeId, ScenarioId, InUse
            // and OriginalLabel are not reset.
            this.CorpQualifierId = -1;
            this.Label = String.Empty;
            this.Abbr = String.Empty;
            this.DoNotDelete = false;
            this.Notes = String.Empty;
            this.Sequence = 0;
            this.Status = RecordStatus.Clean;
        }


		/// <summary>
		/// Override equals default behavior.
		/// </summary>
		/// <param name="struc"></param>
		/// <returns></returns>
		public override bool Equals(Object struc)
		{
			// A cast of an object of another type throws InvalidCastException instead of returning
			// false.
			return this.Equals((CorpQualifierStruc)struc);
		}


		/// <summary>
		/// Overload equals operator.
		/// </summary>
		/// <param name="leftSide"></param>
		/// <param name="rightSide"></param>
		/// <returns></returns>
		public static bool operator ==( CorpQualifierStruc leftSide, CorpQualifierStruc rightSide  )
		{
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
		public static bool operator !=( CorpQualifierStruc leftSide, CorpQualifierStruc rightSide )
		{
            // Written out in full rather than negating ==, with the same result: the same
            // reference is equal, one null is unequal.
            if (Object.ReferenceEquals( leftSide, rightSide ))
            {
                return false;
            }

            if (((object)leftSide == null) || ((object)rightSide == null))
            {
                return true;
            }
            return !leftSide.Equals( rightSide );

		}

                #region Custom methods

        /// <summary>
        /// Method that does a shallow clone, cloning any fields that contain
        /// primitive types, strings, but that copies the reference of 
        /// any fields that contains a reference type.
        /// </summary>
        /// <returns></returns>
        public CorpQualifierStruc ShallowClone()
        {
            return (CorpQualifierStruc)MemberwiseClone();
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
			// The hash code is built from the fields that Equals compares, so equal objects hash
			// alike.
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + this.CorpQualifierId.GetHashCode();
				hash = hash * 31 + (this.Label == null ? 0 : this.Label.GetHashCode());
				hash = hash * 31 + (this.Abbr == null ? 0 : this.Abbr.GetHashCode());
				hash = hash * 31 + this.DoNotDelete.GetHashCode();
				hash = hash * 31 + (this.Notes == null ? 0 : this.Notes.GetHashCode());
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
		public bool Equals( CorpQualifierStruc struc )
		{
			bool retVal = true;

			// Sequence, ids of the type, scenario and system, InUse, OriginalLabel and Status take
			// no part in equality.
			if (this.CorpQualifierId != struc.CorpQualifierId) return false;
			if (this.Label != struc.Label) return false;
            if (this.Abbr != struc.Abbr) return false;
            if (this.DoNotDelete != struc.DoNotDelete) return false;
			if (this.Notes != struc.Notes) return false;
			
            return retVal;
		}  // Equals

		/// <summary>
		/// IComparable<T> interface implementation;
		/// </summary>
		/// <param name="ls"></param>
		/// <returns></returns>
		public int CompareTo( CorpQualifierStruc ls )
		{
			return this.Compare( this, ls );
		}  // CompareTo()


		/// <summary>
		/// IComparer<T> implementation;
		/// </summary>
		/// <param name="ls"></param>
		/// <param name="rs"></param>
		/// <returns></returns>
		public int Compare( CorpQualifierStruc ls, CorpQualifierStruc rs )
		{
			// Ordering is by Label ignoring case; a null label compares before any string.
			return String.Compare( ls.Label, rs.Label, true );
		}  // Compare() 

		#endregion ( Interface Implementations )

	}  // class CorpQualifierStruc : IEquatable<CorpQualifierStruc>, IComparer<...>, IComparable<...>


} // namespace
