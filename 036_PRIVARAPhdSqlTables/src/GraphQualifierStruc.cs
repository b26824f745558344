using System;
using PRIVARA.Constants;
using EcoIface;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Value type, so assignment and argument passing copy every field, and a change made through a
    /// copy leaves the original untouched. Sort order is NextInsertedId first, then
    /// GraphQualifierId.
    /// </summary>
    public struct GraphQualifierStruc : IEquatable<GraphQualifierStruc>, IComparer<GraphQualifierStruc>, IComparable<GraphQualifierStruc>
    {
        private int mGraphQualifierId;
        private int mCaseCaseId;
        private int mGraphId;
        private int mCorpQualifierId;
        private int mIsBaseCaseProjection;
        private string mQualifierLabel;
        private string mQualifierAbbr;
        private bool mIsDefault;
        private bool mIsPrimary;
        private RecordStatus mStatus;

        //Passed up to trend model only
        private int nextInsertedId;

        //Graph qualifier
        public int GraphQualifierId { get { return this.mGraphQualifierId; } set { this.mGraphQualifierId = value; } }

        //The base case id
        public int CaseCaseId { get { return this.mCaseCaseId; } set { this.mCaseCaseId = value; } }

        //The graph id for the qualifier.
        public int GraphId { get { return this.mGraphId; } set { this.mGraphId = value; } }

        //Corp qualifier reference.
        public int CorpQualifierId { get { return this.mCorpQualifierId; } set { this.mCorpQualifierId = value; } }

        //Indicates if it is a base case projection (0 or 1)
        public int IsBaseCaseProjection { get { return this.mIsBaseCaseProjection; } set { this.mIsBaseCaseProjection = value; } }

        //The label of the qualifier (taken from corp table)
        public string QualifierLabel { get { return this.mQualifierLabel; } set { this.mQualifierLabel = value; } }

        //The abbreviation of the qualifier (taken from corp table)
        public string QualifierAbbr { get { return this.mQualifierAbbr; } set { this.mQualifierAbbr = value; } }

        //Indicates if it is the default for this delivery point
        public bool IsDefault { get { return this.mIsDefault; } set { this.mIsDefault = value; } }

        //Indicates if this is a primary scenario in the delivery point
        public bool IsPrimary { get { return this.mIsPrimary; } set { this.mIsPrimary = value; } }

        //Status of the table. 
        public RecordStatus Status { get { return this.mStatus; } set { this.mStatus = value; } }

        //Next Id passed up to trend model           
        public int NextInsertedId { get { return this.nextInsertedId; } set { this.nextInsertedId = value; } }

        //Clear
        public void Clear()
        {
            // The id goes to -1, not 0. A cleared record therefore differs under Equals from one
            // with id 0, and sorts ahead of it when NextInsertedId ties. QualifierLabel,
            // QualifierAbbr, IsDefault and IsPrimary are not reset and keep their earlier values.
            this.GraphQualifierId = -1;
            this.CaseCaseId = 0;
            this.GraphId = 0;
            this.CorpQualifierId = 0;
            this.IsBaseCaseProjection = 0;
            this.NextInsertedId = 0;
            this.Status = PRIVARA.Common.RecordStatus.Clean;
        }

        //Override Equals
        public override bool Equals(object struc)
        {
            // Null, any other type, and a boxed GraphScenarioStruc all give false here.
            if (!(struc is GraphQualifierStruc)) { return false; }
            return Equals((GraphQualifierStruc)struc);
        }

        //Override operator ==
        public static bool operator ==(GraphQualifierStruc leftSide, GraphQualifierStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        //Override operator !=
        public static bool operator !=(GraphQualifierStruc leftSide, GraphQualifierStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }

        //Override ToString
        public override string ToString()
        {
            return "";
        }

        //OverrideHashCode
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only the five id fields decide equality. Labels, abbreviations, IsDefault, IsPrimary,
        /// Status and NextInsertedId are ignored, so two records differing only in label are equal.
        /// </summary>
        public bool Equals(GraphQualifierStruc struc)
        {
            bool Result = true;

            if (this.GraphQualifierId != struc.GraphQualifierId) { return false; }
            if (this.CaseCaseId != struc.CaseCaseId) { return false; }
            if (this.GraphId != struc.GraphId) { return false; }
            if (this.CorpQualifierId != struc.CorpQualifierId) { return false; }
            if (this.IsBaseCaseProjection != struc.IsBaseCaseProjection) { return false; }
            return Result;
        }

        public int CompareTo(GraphQualifierStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Ordering uses NextInsertedId, which Equals skips, so a result of 0 does not imply
        /// Equals, nor the reverse. For example, NextInsertedId 0 and 5 order the 0 first whatever
        /// their ids; with both at 0, ids 3 and 7 put 3 first.
        /// </summary>
        public int Compare(GraphQualifierStruc ls, GraphQualifierStruc rs)
        {
            int compareVal = 0;

            // Records left at NextInsertedId 0 sort ahead of any with a positive value.
            compareVal = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (compareVal == 0)
            {
                compareVal = ls.GraphQualifierId.CompareTo(rs.GraphQualifierId);
            }
            return compareVal;
        }
    }
}
