using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// combination of all of the Corp.RaCases fields 
    /// </summary>
    public struct CorpCaseTypeStruc : IEquatable<CorpCaseTypeStruc>, IComparer<CorpCaseTypeStruc>, IComparable<CorpCaseTypeStruc>
    {
        /// <summary>
        /// Private x
        /// </summary>
        private int corpCaseTypeId;
        /// <summary>
        /// Private x
        /// </summary>
        private string label;
        /// <summary>
        /// Private x
        /// </summary>
        private int doNotDelete;
        /// <summary>
        /// is this row flagged as Default in the database
        /// </summary>
        private bool isDefault;
        /// <summary>
        /// Private x
        /// </summary>
        private RecordStatus status;
        /// <summary>
        /// field used for Inserts - Holds the identity value created by the datebase
        /// </summary>
        private int nextInsertedId;

        /// <summary>
        /// property exposing x
        /// </summary>
        public int CorpCaseTypeId
        {
            get
            {
                return corpCaseTypeId;
            }
            set
            {
                this.corpCaseTypeId = value;
            }
        }
        /// <summary>
        /// property exposing x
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
        /// property exposing x
        /// </summary>
        public int DoNotDelete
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
        /// is this row flagged as Default in the database
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                this.isDefault = value;
            }
        }
        /// <summary>
        /// property exposing x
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
        /// property exposing x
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
            // Resets every field. This is a struct, so a copy taken from a collection must be
            // written back for the reset to show there.
            corpCaseTypeId = -1;
            label = string.Empty;
            doNotDelete = 0;
            nextInsertedId = 0; // used only for insert
            isDefault = false;
            status = RecordStatus.Clean; // this record
        }
        /// <summary>
        /// Object.Equals override
        ///</summary>
        /// <param name="struc">the object the this gets compared to</param>
        /// <returns>true if they are equal</returns>
        public override bool Equals(object struc)
        {
            // The argument must be a boxed CorpCaseTypeStruc. Null or any other type makes the
            // unboxing cast throw.
            return (Equals((CorpCaseTypeStruc)struc));
        }
        public static bool operator ==(CorpCaseTypeStruc leftSide, CorpCaseTypeStruc rightSide)
        {
            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(CorpCaseTypeStruc leftSide, CorpCaseTypeStruc rightSide)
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
        public bool Equals(CorpCaseTypeStruc struc)
        {
            bool retVal = true;
            // Compares the id, Label, DoNotDelete and IsDefault. Status and NextInsertedId
            // are ignored.
            if (corpCaseTypeId != struc.CorpCaseTypeId) { return false; }
            if (isDefault != struc.IsDefault) { return false; }
            // Label uses ordinal, case-sensitive string equality.
            if (label != struc.Label) { return false; }
            if (doNotDelete != struc.DoNotDelete) { return false; }
            return retVal;
        }
        /// <summary>
        /// Compares this structure tos the passed in structure
        /// </summary>
        /// <param name="ls">the structure to compare agains</param>
        /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
        public int CompareTo(CorpCaseTypeStruc ls)
        {
            return (Compare(this, ls));
        }
        /// <summary>
        /// Compares 2 structures
        /// </summary>
        /// <param name="ls">leftside structure</param>
        /// <param name="rs">rightside structure</param>
        /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
        public int Compare(CorpCaseTypeStruc ls, CorpCaseTypeStruc rs)
        {
            // Orders by numeric id alone, so 3 comes before 12 whatever the labels are.
            return (ls.CorpCaseTypeId.CompareTo(rs.CorpCaseTypeId));
        }
    }
}
