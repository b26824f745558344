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
    /// Value type holding one cut-off per scenario, case and product. A default instance has null
    /// labels and all ids 0 until Clear is called.
    /// </summary>
    public struct CaseCutOffsStruc : IEquatable<CaseCutOffsStruc>, IComparer<CaseCutOffsStruc>, IComparable<CaseCutOffsStruc>
    {
        #region Members

        public int ScenarioId { get; set; }
        public int CaseId { get; set; }
        public int ProductId { get; set; }
        public double CutoffValue { get; set; }
        public bool CutOffEnabled { get; set; }
        public string ProductLabel { get; set; }
        public string NunitLabel { get; set; }
        public string DunitLabel { get; set; }
        public RecordStatus Status { get; set; }
        #endregion

        #region public methods



        public void Clear()
        {
            // Case and product ids reset to -1, while the scenario resets to 0.
            this.CaseId = -1;
            this.ProductId = -1;
            this.ScenarioId = 0;

            CutoffValue = 0.0;
            CutOffEnabled = false;
            ProductLabel = string.Empty;
            NunitLabel = string.Empty;
            DunitLabel = string.Empty;
            this.Status = RecordStatus.Clean;
        }



        public override bool Equals(object struc)
        {
            // Unboxes the argument, so null or another type throws instead of returning false.
            return Equals((CaseCutOffsStruc)struc);
        }

        /// <summary>
        /// Two cut-off structures are identical if all compared elements 
        /// of leftSide equal the corresponding elements in rightSide.
        /// </summary>
        /// <param name="leftSide">Structure compared to rightSide structure.</param>
        /// <param name="rightSide">Structure compared to leftSide structure.</param>
        public static bool operator ==(CaseCutOffsStruc leftSide, CaseCutOffsStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Not identical if any compared elements of leftSide are 
        /// not equal to the corresponding elements in rightSide.
        /// </summary>
        /// <param name="leftSide">Structure compared to rightSide structure.</param>
        /// <param name="rightSide">Structure compared to leftSide structure.</param>
        public static bool operator !=(CaseCutOffsStruc leftSide, CaseCutOffsStruc rightSide)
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
        /// Compares cut-off structures for equality.
        /// </summary>
        /// <param name="struc">Cut-off structure to compare to this.</param>
        public bool Equals(CaseCutOffsStruc struc)
        {
            bool areEqual = true;
            // The labels and Status are not compared, so rows that differ only in their display
            // labels are equal.
            if (this.CaseId != struc.CaseId) { return false; }
            if (this.ProductId != struc.ProductId) { return false; }
            if (this.ScenarioId != struc.ScenarioId) { return false; }
            if (this.CutoffValue != struc.CutoffValue) { return false; }
            if (this.CutOffEnabled != struc.CutOffEnabled) { return false; }
            return areEqual;
        }

        /// <summary>
        /// Compares this structure to another cut-off structure.
        /// </summary>
        /// <param name="ls">Cut-off structure to compare to this</param>
        public int CompareTo(CaseCutOffsStruc ls)
        {
             return this.Compare(this, ls);
        }
        public int Compare(CaseCutOffsStruc ls, CaseCutOffsStruc rs)
        {
            // Sorts by scenario, then case, then product; for example, (scenario 1, case 9) comes
            // before (scenario 2, case 1). CutoffValue and CutOffEnabled take no part in the
            // order, so two rows can compare 0 and still not be Equal.
            int retVal = ls.ScenarioId.CompareTo(rs.ScenarioId);
            if (retVal  == 0)
            {
                retVal = ls.CaseId.CompareTo(rs.CaseId);
                if (retVal == 0)
                    retVal = ls.ProductId.CompareTo(rs.ProductId);
            }
            return retVal;
        }

        #endregion
    }
    #endregion

}
