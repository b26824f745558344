using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    #region Structure
    /// <summary>
    /// Value type holding one production value for a product, scenario and day. Assignment copies
    /// it, so changes to a copy do not reach the stored entry.
    /// </summary>
    public struct CaseDailyHistoryStruc : IEquatable<CaseDailyHistoryStruc>, IComparer<CaseDailyHistoryStruc>, IComparable<CaseDailyHistoryStruc>
    {
        #region Members

        int caseDailyHistoryId;
        public int CaseDailyHistoryId
        {
            get { return caseDailyHistoryId; }
            set
            {
                this.caseDailyHistoryId = value;
            }
        }
        int caseId;
        public int CaseId
        {
            get { return caseId; }
            set
            {
                this.caseId = value;
            }
        }
        int productId;
        public int ProductId
        {
            get { return productId; }
            set
            {
                this.productId = value;
            }
        }
        int corpScenarioId;
        public int CorpScenarioId
        {
            get { return corpScenarioId; }
            set
            {
                this.corpScenarioId = value;
            }
        }
        DateTime productionDay;
        public DateTime ProductionDay
        {
            get { return productionDay; }
            set
            {
                this.productionDay = value;
            }
        }
        double productionValue;
        public double ProductionValue
        {
            get { return productionValue; }
            set
            {
                this.productionValue = value;
            }
        }
        RecordStatus status;
        public RecordStatus Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
            }
        }

        int nextInsertedId;
        /// <summary>
        /// get/set the next id that is needed to create a Table
        /// to be merged with this table.
        /// </summary>
        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Clears all elements of CaseDailyHistoryClass class.
        /// </summary>
        public void Clear()
        {
            // CaseId is not reset, so a cleared entry stays attached to its case. ProductionDay is
            // taken from CurrentUser.DefaultDate rather than left at DateTime's default.
            this.CaseDailyHistoryId = -1;

            this.ProductId = 0;
            this.CorpScenarioId = 0;
            this.ProductionDay = CurrentUser.DefaultDate;
            this.ProductionValue = 0.0;
            this.NextInsertedId = 0;
            this.Status = RecordStatus.Clean;
        }



        public override bool Equals(object struc)
        {
            // Unboxes the argument, so null or another type throws instead of returning false.
            return Equals((CaseDailyHistoryStruc)struc);
        }

        /// <summary>
        /// Two daily history structures are identical if all compared elements 
        /// of leftSide equal the corresponding elements in rightSide.
        /// </summary>
        /// <param name="leftSide">Structure compared to rightSide structure.</param>
        /// <param name="rightSide">Structure compared to leftSide structure.</param>
        public static bool operator ==(CaseDailyHistoryStruc leftSide, CaseDailyHistoryStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Not identical if any compared elements of leftSide are 
        /// not equal to the corresponding elements in rightSide.
        /// </summary>
        /// <param name="leftSide">Structure compared to rightSide structure.</param>
        /// <param name="rightSide">Structure compared to leftSide structure.</param>
        public static bool operator !=(CaseDailyHistoryStruc leftSide, CaseDailyHistoryStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Converts structure to hash code for comparisons.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares daily history structures for equality.
        /// </summary>
        /// <param name="struc">Daily history structure to compare to this.</param>
        public bool Equals(CaseDailyHistoryStruc struc)
        {
            bool areEqual = true;
            // CaseId, NextInsertedId and Status are not compared. Two entries from different cases
            // with the same id, product, scenario, day and value are therefore equal. The DateTime
            // comparison looks only at ticks and ignores Kind.
            if (this.CaseDailyHistoryId != struc.CaseDailyHistoryId) { return false; }
            if (this.ProductId != struc.ProductId) { return false; }
            if (this.CorpScenarioId != struc.CorpScenarioId) { return false; }
            if (this.ProductionDay != struc.ProductionDay) { return false; }
            if (this.ProductionValue != struc.ProductionValue) { return false; }
            return areEqual;
        }

        /// <summary>
        /// Compares this structure to another daily history structure.
        /// </summary>
        /// <param name="ls">Daily history structure to compare to this</param>
        public int CompareTo(CaseDailyHistoryStruc ls)
        {
            return this.Compare(this, ls);
        }
        public int Compare(CaseDailyHistoryStruc ls, CaseDailyHistoryStruc rs)
        {
            int retVal = 0;
            // Orders by NextInsertedId, then CaseDailyHistoryId. ProductionDay takes no part, so a
            // sorted list follows date order only if the ids do. For example, (NextInsertedId 0,
            // id 40) sorts before (NextInsertedId 2, id 3).
            retVal = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (retVal == 0)
                retVal = ls.CaseDailyHistoryId.CompareTo(rs.CaseDailyHistoryId);
            return retVal;
        }

        #endregion
    }
    #endregion

}
