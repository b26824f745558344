using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// The internal origGroupLabel and origLabel fields are kept apart from the public labels.
    /// </summary>
    public struct CorpGroupingsStruc : IEquatable<CorpGroupingsStruc>, IComparer<CorpGroupingsStruc>, IComparable<CorpGroupingsStruc>
    {
        private GroupTablesEnum corpGroupingsId;
        private string groupLabel;
        /// <summary>
        /// Not reset by Clear and not compared by Equals.
        /// </summary>
        internal string origGroupLabel;
        private string label;
        internal string origLabel;
        private RecordStatus status;
        private int nextInsertedId;

        /// <summary>
        /// The CorpGroupingsId as a GroupTablesEnum
        /// </summary>
        public GroupTablesEnum CorpGroupingsId
        {
            get
            {
                return corpGroupingsId;
            }
            set
            {
                this.corpGroupingsId = value;
            }
        }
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
        /// The label of the group
        /// </summary>
        public string GroupLabel
        {
            get
            {
                return groupLabel;
            }
            set
            {
                this.groupLabel = value;
            }
        }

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
            // The reset id is GroupTablesEnum.Forms rather than -1 as in the other records.
            corpGroupingsId = GroupTablesEnum.Forms;
            groupLabel = string.Empty;
            label = string.Empty;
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
            // The argument must be a boxed CorpGroupingsStruc. Null or any other type makes the
            // unboxing cast throw.
            return (Equals((CorpGroupingsStruc)struc));
        }
        public static bool operator ==(CorpGroupingsStruc leftSide, CorpGroupingsStruc rightSide)
        {
            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(CorpGroupingsStruc leftSide, CorpGroupingsStruc rightSide)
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
        public bool Equals(CorpGroupingsStruc struc)
        {
            bool retVal = true;
            // Status and NextInsertedId are ignored. Labels compare case-sensitively, so "Wells"
            // and "wells" are unequal even though Compare returns 0 for them.
            if (CorpGroupingsId != struc.CorpGroupingsId) { return false; }
            if (GroupLabel != struc.GroupLabel) { return false; }
            if (Label != struc.Label) { return false; }
            return retVal;
        }
        /// <summary>
        /// Compares this structure tos the passed in structure
        /// </summary>
        /// <param name="ls">the structure to compare agains</param>
        /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
        public int CompareTo(CorpGroupingsStruc ls)
        {
            return (Compare(this, ls));
        }
        /// <summary>
        /// Compares 2 structures
        /// </summary>
        /// <param name="ls">leftside structure</param>
        /// <param name="rs">rightside structure</param>
        /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
        public int Compare(CorpGroupingsStruc ls, CorpGroupingsStruc rs)
        {
            // Sorts by GroupLabel, then Label, both ignoring case. For example, ("Costs","b")
            // comes before ("costs","C"), which comes before ("Wells","a").
            int retVal = string.Compare(ls.GroupLabel, rs.GroupLabel, true);
            if (retVal == 0)
            {
                retVal = string.Compare(ls.Label, rs.Label, true);
            }
            return (retVal);
        }
    }
}
