/*
 * Holds one graph scenario row as a mutable value type: ids linking it to a case, graph, corp
 * scenario and qualifier, display labels, a HasData flag and a RecordStatus. Clear resets it to a
 * blank state with Status Clean. Equals(object) and both operators test equality by five id fields
 * only. Ordering sorts by NextInsertedId, then GraphScenarioId. As a struct, each assignment or
 * by-value pass makes a separate copy, so setting properties on a copy leaves the original
 * unchanged.
 */
using System;
using PRIVARA.Constants;
using EcoIface;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables
{
    public struct GraphScenarioStruc : IEquatable<GraphScenarioStruc>, IComparer<GraphScenarioStruc>, IComparable<GraphScenarioStruc>
    {
        private int mGraphScenarioId;
        private int mCaseCaseId;
        private int mGraphId;
        private int mCorpScenarioId;
        private int mCorpQualifierId;
        private int mIsBaseCaseProjection;
        private int mCurrentScenarioId;
        private string mLabel;
        private string mAbbr;
        private string mQualifierLabel;
        private string mQualifierAbbr;
        private bool mHasData;
        private RecordStatus mStatus;

        //Passed up to trend model only
        private int nextInsertedId;

        //Graph scenario
        public int GraphScenarioId { get { return this.mGraphScenarioId; } set { this.mGraphScenarioId = value; } }

        //The base case id
        public int CaseCaseId { get { return this.mCaseCaseId; } set { this.mCaseCaseId = value; } }

        //The graph id for the scenario.
        public int GraphId { get { return this.mGraphId; } set { this.mGraphId = value; } }

        //Corp Scenario ID
        public int CorpScenarioId { get { return this.mCorpScenarioId; } set { this.mCorpScenarioId = value; } }

        //Corp Qualifier ID
        public int CorpQualifierId { get { return this.mCorpQualifierId; } set { this.mCorpQualifierId = value; } }

        //Indicates if it is a base case projection (0 or 1)
        public int IsBaseCaseProjection { get { return this.mIsBaseCaseProjection; } set { this.mIsBaseCaseProjection = value; } }

        //The Scenario Id of the current scenario being viewed (Trend Model only)
        public int CurrentScenarioId { get { return this.mCurrentScenarioId; } set { this.mCurrentScenarioId = value; } }

        //The Scenario label
        public string Label { get { return this.mLabel; } set { this.mLabel = value; } }

        //The Scenario abbreviation
        public string Abbr { get { return this.mAbbr; } set { this.mAbbr = value; } }

        //The Qualifier label
        public string QualifierLabel { get { return this.mQualifierLabel; } set { this.mQualifierLabel = value; } }

        //The Qualifier abbreviation
        public string QualifierAbbr { get { return this.mQualifierAbbr; } set { this.mQualifierAbbr = value; } }

        //Indicates if the scenario has data
        public bool HasData { get { return this.mHasData; } set { this.mHasData = value; } }

        //Status of the table. 
        public RecordStatus Status { get { return this.mStatus; } set { this.mStatus = value; } }

        //Next Id passed up to trend model           
        public int NextInsertedId { get { return this.nextInsertedId; } set { this.nextInsertedId = value; } }

        //Clear
        public void Clear()
        {
            // GraphScenarioId goes to -1 while the other ids go to 0; labels, abbreviations,
            // CorpQualifierId, CurrentScenarioId and HasData keep whatever values they had.
            this.GraphScenarioId = -1;
            this.CaseCaseId = 0;
            this.GraphId = 0;
            this.CorpScenarioId = 0;
            this.IsBaseCaseProjection = 0;
            this.NextInsertedId = 0;
            this.Status = PRIVARA.Common.RecordStatus.Clean;
        }

        //Override Equals
        public override bool Equals(object struc)
        {
            // Null and boxed values of any other type return false here, before the unboxing cast
            // could throw.
            if (!(struc is GraphScenarioStruc)) { return false; }
            return Equals((GraphScenarioStruc)struc);
        }

        //Override operator ==
        public static bool operator ==(GraphScenarioStruc leftSide, GraphScenarioStruc rightSide)
        {
            // Both operators go through the typed Equals, so they compare the same five fields.
            return leftSide.Equals(rightSide);
        }

        //Override operator !=
        public static bool operator !=(GraphScenarioStruc leftSide, GraphScenarioStruc rightSide)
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
        /// Returns false at the first differing field among GraphScenarioId, CaseCaseId, GraphId,
        /// CorpScenarioId and IsBaseCaseProjection. CorpQualifierId, CurrentScenarioId, the
        /// strings, HasData, Status and NextInsertedId take no part, so two records that differ
        /// only in labels are equal.
        /// </summary>
        public bool Equals(GraphScenarioStruc struc)
        {
            bool Result = true;

            if (this.GraphScenarioId != struc.GraphScenarioId) { return false; }
            if (this.CaseCaseId != struc.CaseCaseId) { return false; }
            if (this.GraphId != struc.GraphId) { return false; }
            if (this.CorpScenarioId != struc.CorpScenarioId) { return false; }
            if (this.IsBaseCaseProjection != struc.IsBaseCaseProjection) { return false; }
            return Result;
        }

        public int CompareTo(GraphScenarioStruc ls)
        {
            // Uses this as the left side, so sorting with the default comparer gives the same
            // order as passing an instance as the IComparer.
            return Compare(this, ls);
        }

        /// <summary>
        /// NextInsertedId is the first key and GraphScenarioId breaks ties. For example,
        /// (NextInsertedId 0, id 5) against (0, 3) is positive, so id 3 sorts first; (1, 2) against
        /// (0, 9) is positive from the first key alone. Only these two fields count, so this can
        /// return 0 for records that Equals calls unequal, such as ones with different CaseCaseId.
        /// </summary>
        public int Compare(GraphScenarioStruc ls, GraphScenarioStruc rs)
        {
            int compareVal = 0;

            compareVal = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (compareVal == 0)
            {
                compareVal = ls.GraphScenarioId.CompareTo(rs.GraphScenarioId);
            }
            return compareVal;
        }
    }
}
