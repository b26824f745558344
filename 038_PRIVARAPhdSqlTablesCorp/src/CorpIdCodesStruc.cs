using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// IdLabelsList finds rows of this type by the id order defined in Compare.
    /// </summary>
    public struct CorpIdCodesStruc : IEquatable<CorpIdCodesStruc>, IComparer<CorpIdCodesStruc>, IComparable<CorpIdCodesStruc>
    {
        private int corpIdCodeId;
        private string levelLabel;
        private string label;
        private IdCodeLevelEnum idCodeLevel;
        private PhdVariantType typeIdCode;
        private bool doNotDelete;
        private string groupLabel;
        private string typeLabel;
        private RecordStatus status;
        private int nextInsertedId;

        public int CorpIdCodeId
        {
            get
            {
                return corpIdCodeId;
            }
            set
            {
                this.corpIdCodeId = value;
            }
        }
        public string LevelLabel
        {
            get
            {
                return levelLabel;
            }
            set
            {
                this.levelLabel = value;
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
        /// The IdCodeLevel as an enum
        /// </summary>
        public IdCodeLevelEnum IdCodeLevel
        {
            get
            {
                return idCodeLevel;
            }
            set
            {
                this.idCodeLevel = value;
            }
        }
        /// <summary>
        /// The variant type of the id code
        /// </summary>
        public PhdVariantType TypeIdCode
        {
            get
            {
                return typeIdCode;
            }
            set
            {
                this.typeIdCode = value;
            }
        }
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
        /// The label of the group the id code belongs to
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
        public string TypeLabel
        {
            get
            {
                return typeLabel;
            }
            set
            {
                this.typeLabel = value;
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
            // The id resets to -1 and both enums to None, while LevelLabel and TypeLabel keep
            // their previous values.
            corpIdCodeId = -1;
            idCodeLevel = IdCodeLevelEnum.None;
            groupLabel = string.Empty;
            label = string.Empty;
            typeIdCode  = PhdVariantType.None;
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
            // The argument must be a boxed CorpIdCodesStruc. Null or any other type makes the
            // unboxing cast throw.
            return (Equals((CorpIdCodesStruc)struc));
        }
        /// <summary>
        /// Both operators compare field values through Equals, not identity.
        /// </summary>
        public static bool operator ==(CorpIdCodesStruc leftSide, CorpIdCodesStruc rightSide)
        {
            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(CorpIdCodesStruc leftSide, CorpIdCodesStruc rightSide)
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
        public bool Equals(CorpIdCodesStruc struc)
        {
            bool retVal = true;
            // LevelLabel, TypeLabel, Status and NextInsertedId are not compared, so changing only
            // those leaves records equal.
            if (CorpIdCodeId != struc.CorpIdCodeId) { return false; }
            if (IdCodeLevel!= struc.IdCodeLevel) { return false; }
            if (GroupLabel!= struc.GroupLabel) { return false; }
            if (Label != struc.Label) { return false; }
            if (TypeIdCode!= struc.TypeIdCode) { return false; }
            if (DoNotDelete != struc.DoNotDelete) { return false; }
            return retVal;
        }
        /// <summary>
        /// Compares this structure tos the passed in structure
        /// </summary>
        /// <param name="ls">the structure to compare agains</param>
        /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
        public int CompareTo(CorpIdCodesStruc ls)
        {
            return (Compare(this, ls));
        }
        /// <summary>
        /// Compares 2 structures
        /// </summary>
        /// <param name="ls">leftside structure</param>
        /// <param name="rs">rightside structure</param>
        /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
        public int Compare(CorpIdCodesStruc ls, CorpIdCodesStruc rs)
        {
            // Orders by numeric id only, so 7 comes before 42. IdLabelsList's BinarySearch lookup
            // depends on this key, so changing it changes which row that indexer returns.
            return (ls.CorpIdCodeId.CompareTo(rs.CorpIdCodeId));

        }
    }
}
