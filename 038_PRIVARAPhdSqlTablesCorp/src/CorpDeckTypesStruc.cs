using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// struc representing a CorpDeckTypes record
    /// </summary>
    public struct CorpDeckTypesStruc : IEquatable<CorpDeckTypesStruc>, IComparer<CorpDeckTypesStruc>, IComparable<CorpDeckTypesStruc>
    {
        /// <summary>
        /// Private backing field for CorpDeckTypesId property
        /// </summary>
        private int corpDeckTypesId;
        /// <summary>
        /// Private backing field for SortOrderId property
        /// </summary>
        private int sortOrderId;
        /// <summary>
        /// Private backing field for CorpQualifierTypeId property
        /// </summary>
        private int corpQualifierTypeId;
        /// <summary>
        /// Private backing field for DisplayLabel property
        /// </summary>
        private string displayLabel;
        /// <summary>
        /// Private backing field for Abbr property
        /// </summary>
        private string abbr;
        /// <summary>
        /// Private backing field for Label property
        /// </summary>
        private string label;
        /// <summary>
        /// Private backing field for DoNotDelete property
        /// </summary>
        private bool doNotDelete;
        /// <summary>
        /// Private backing field for ModelDeckLabel property
        /// </summary>
        private string modelDeckLabel;
        /// <summary>
        /// Private backing field for Status property
        /// </summary>
        private RecordStatus status;
        /// <summary>
        /// Private backing field for NextInsertedId property
        /// </summary>
        private int nextInsertedId;

        /// <summary>
        /// Gets or sets the value of CorpDeckTypesId
        /// </summary>
        public int CorpDeckTypesId
        {
            get
            {
                return corpDeckTypesId;
            }
            set
            {
                this.corpDeckTypesId = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of SortOrderId
        /// </summary>
        public int SortOrderId
        {
            get
            {
                return sortOrderId;
            }
            // Only code in this assembly can set the sort position. Other callers can only read
            // it.
            internal set
            {
                this.sortOrderId = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of CorpQualifierTypeId
        /// </summary>
        public int CorpQualifierTypeId
        {
            get
            {
                return corpQualifierTypeId;
            }
            set
            {
                this.corpQualifierTypeId = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of DisplayLabel
        /// </summary>
        public string DisplayLabel
        {
            get
            {
                return displayLabel;
            }
            set
            {
                this.displayLabel = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of Abbr
        /// </summary>
        public string Abbr
        {
            get
            {
                return abbr;
            }
            set
            {
                this.abbr = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of Label
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                this.label = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of DoNotDelete
        /// </summary>
        public bool DoNotDelete
        {
            get
            {
                return doNotDelete;
            }
            set
            {
                this.doNotDelete = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of ModelDeckLabel
        /// </summary>
        public string ModelDeckLabel
        {
            get
            {
                return modelDeckLabel;
            }
            set
            {
                this.modelDeckLabel = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of Status
        /// </summary>
        public RecordStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                this.status = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of NextInsertedId
        /// </summary>
        public int NextInsertedId
        {
            get
            {
                return nextInsertedId;
            }
            set
            {
                this.nextInsertedId = value;
            }
        }
        /// <summary>
        /// Blanks out a structure
        /// </summary>
        public void Clear()
        {
            // Ids reset to -1 and text to empty, but ModelDeckLabel keeps its previous value.
            corpDeckTypesId = -1;
            sortOrderId = -1;
            corpQualifierTypeId = 0;
            displayLabel = string.Empty;
            abbr = string.Empty;
            label = string.Empty;
            doNotDelete = false;
            nextInsertedId = 0; // used only for insert
            status = RecordStatus.Clean; // this record
        }
        /// <summary>
        /// Object.Equals override
        ///</summary>
        /// <param name="struc">the object the this gets compared to</param>
        /// <returns>true if they are equal</returns>
        public override bool Equals(object struc)
        {
            // The argument must be a boxed CorpDeckTypesStruc. Null or any other type makes the
            // unboxing cast throw.
            return (Equals((CorpDeckTypesStruc)struc));
        }
        public static bool operator ==(CorpDeckTypesStruc leftSide, CorpDeckTypesStruc rightSide)
        {
            if (object.ReferenceEquals(leftSide, rightSide)){return true;}
            if ((object)leftSide == null || (object)rightSide == null) { return false; }
            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(CorpDeckTypesStruc leftSide, CorpDeckTypesStruc rightSide)
        {
            return (!(leftSide.Equals(rightSide)));
        }
        /// <summary>
        /// retrieves an empty string
        /// </summary>
        /// <returns>an empty string</returns>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// retrieves the hashed value of the struc
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// does an equals on the individual member variables of the Struc.
        /// </summary>
        /// <param name="struc">the Struc to compare against</param>
        /// <returns>true if they are equal</returns>
        public bool Equals(CorpDeckTypesStruc struc)
        {
            bool retVal = true;
            // Compares every stored column except ModelDeckLabel, and also ignores Status and
            // NextInsertedId. Two decks that differ only in model deck label are equal.
            if (CorpDeckTypesId != struc.CorpDeckTypesId) { return false; }
            if (SortOrderId != struc.SortOrderId) { return false; }
            if (CorpQualifierTypeId != struc.CorpQualifierTypeId) { return false; }
            // Text fields use ordinal, case-sensitive equality, unlike the case-insensitive
            // ordering in Compare.
            if (DisplayLabel != struc.DisplayLabel) { return false; }
            if (Abbr != struc.Abbr) { return false; }
            if (Label != struc.Label) { return false; }
            if (DoNotDelete != struc.DoNotDelete) { return false; }
            return retVal;
        }
        /// <summary>
        /// Compares this structure tos the passed in structure
        /// </summary>
        /// <param name="ls">the structure to compare agains</param>
        /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
        public int CompareTo(CorpDeckTypesStruc ls)
        {
            return (Compare(this, ls));
        }
        /// <summary>
        /// Compares 2 structures
        /// </summary>
        /// <param name="ls">leftside structure</param>
        /// <param name="rs">rightside structure</param>
        /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
        public int Compare(CorpDeckTypesStruc ls, CorpDeckTypesStruc rs)
        {
            // Sorts by ModelDeckLabel ignoring case, then by SortOrderId. For example, ("Alt", 9)
            // sorts before ("base", 2), which sorts before ("BASE", 5). A null ModelDeckLabel
            // sorts before any text.
            int retVal = string.Compare(ls.ModelDeckLabel, rs.ModelDeckLabel, true);
            if (retVal == 0)
            {
                // Ties on the label fall back to numeric sort order. A cleared record's -1 sorts
                // before any non-negative order.
                retVal = ls.SortOrderId.CompareTo(rs.SortOrderId);
            }
            return (retVal);
        }
    }
}
