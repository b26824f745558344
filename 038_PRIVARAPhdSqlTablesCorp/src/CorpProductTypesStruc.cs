using System;
using System.Collections.Generic;
using PRIVARA.Common;
using System.ComponentModel;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// This is a class, so cached list entries are shared references. The default order is by
    /// Label, case-insensitive.
    /// </summary>
    public class CorpProductTypesStruc : IEquatable<CorpProductTypesStruc>, IComparer<CorpProductTypesStruc>, IComparable<CorpProductTypesStruc>
    {
        public int CorpProductTypesId { get; set; }
        /// <summary>
        /// DefaultValue does not initialize the property; Label starts as null.
        /// </summary>
        [DefaultValue("")]
        public string Label { get; set; }
        public string dbLabel { get; set; }
        public string Description { get; set; }
        public RecordStatus Status { get; set; }

        #region Structure methods

        /// <summary>
        /// Clears the stuct to an empty state.
        /// </summary>
        public void Clear()
        {
            CorpProductTypesId = -1;
            Label = string.Empty;
            dbLabel = string.Empty;
            Description = string.Empty;
            Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            CorpProductTypesStruc other = struc as CorpProductTypesStruc;
            if ((object)other == null)
            {
                return false;
            }
            return Equals(other);
        }

        public static bool operator ==(CorpProductTypesStruc leftSide, CorpProductTypesStruc rightSide)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)leftSide == null) || ((object)rightSide == null))
            {
                return false;
            }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CorpProductTypesStruc leftSide, CorpProductTypesStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        /// <summary>
        /// Converts the struc to a description.
        /// </summary>
        /// <returns>A string description of the stucture</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Returns a has code for the fields in the structure.
        /// </summary>
        /// <returns>a int</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + CorpProductTypesId;
                hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
                hash = hash * 31 + (dbLabel == null ? 0 : dbLabel.GetHashCode());
                hash = hash * 31 + (Description == null ? 0 : Description.GetHashCode());
                return hash;
            }
        }

        #endregion

        #region Structure comparable methods
        /// <summary>
        /// Tests to see if the right hand side equals the left hand side.
        /// </summary>
        /// <param name="struc">The struc to test with</param>
        /// <returns>True if right equals left, false if they are not equal</returns>
        public bool Equals(CorpProductTypesStruc struc)
        {
            bool retVal = true;

            // Equality ignores Status and compares strings case-sensitively. So "Oil" and "OIL"
            // compare as 0 but are not Equal.
            if (CorpProductTypesId != struc.CorpProductTypesId)
            {
                return false;
            }
            if (Label != struc.Label)
            {
                return false;
            }
            if (dbLabel != struc.dbLabel)
            {
                return false;
            }
            if (Description != struc.Description)
            {
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Compares this instance with the right hand side instance
        /// </summary>
        /// <param name="ls">The left side.</param>
        /// <returns>an integer value, equals 0 if right side and left side are equal, 
        /// less than 0 if left side less than right side,
        /// greater than 0 if left side gretaer than right side</returns>
        public int CompareTo(CorpProductTypesStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Compares the left hand side instance with the right hand side instance.
        /// </summary>
        /// <param name="ls">The left side.</param>
        /// <param name="rs">the right side</param>
        /// <returns>an integer value, equals 0 if right side and left side are equal, 
        /// less than 0 if left side less than right side,
        /// greater than 0 if left side gretaer than right side</returns>
        public int Compare(CorpProductTypesStruc ls, CorpProductTypesStruc rs)
        {
            // Only Label is compared, case-insensitively and using the current culture.
            return String.Compare(ls.Label, rs.Label, true);
        }

        #endregion
    }
}
