/*
 * Holds one completion record, plus a wellbore id and well number, in plain get/set properties
 * over private fields. The constructor calls Clear, so a new instance starts with -1 for the
 * completion and W_ wellbore ids, empty strings, zero numbers, Clean status and the current time
 * as its date. Equality, the == and != operators and GetHashCode all rest on the same
 * field-by-field comparison. Ordering through CompareTo and Compare looks only at the well number,
 * so two instances can sort as equal yet not be equal.
 */
namespace PRIVARA.PhdSql.Tables {
    using System;
    using System.Collections.Generic;
    using PRIVARA.Common;

    public class CaseCompletionStrucSt : IEquatable<CaseCompletionStrucSt>, IComparer<CaseCompletionStrucSt>, IComparable<CaseCompletionStrucSt> {
        private int cCompletionId;
        private int cCaseId;
        private int cWellboreId;
        private string cCompletionAPI;
        private DateTime cCompletionDate;
        private int cLowerPerf;
        private int cUppererf;
        private double cTubingDiameter;
        private double cFracProppant;

        private int wWellboreId;
        private string wWellnumber;
        private RecordStatus recordStatus;

        #region Public Property Calls

        public int C_CompletionId { get { return cCompletionId; } set { cCompletionId = value; } }
        public int C_CaseId { get { return cCaseId; } set { cCaseId = value; } }
        public int C_WellboreId { get { return cWellboreId; } set { cWellboreId = value; } }
        public string C_CompletionAPI { get { return cCompletionAPI; } set { cCompletionAPI = value; } }
        public DateTime C_CompletionDate { get { return cCompletionDate; } set { cCompletionDate = value; } }
        public int C_LowerPerf { get { return cLowerPerf; } set { cLowerPerf = value; } }
        public int C_Uppererf { get { return cUppererf; } set { cUppererf = value; } }
        public double C_TubingDiameter { get { return cTubingDiameter; } set { cTubingDiameter = value; } }
        public double C_FracProppant { get { return cFracProppant; } set { cFracProppant = value; } }

        public int W_WellboreId { get { return wWellboreId; } set { wWellboreId = value; } }
        public string W_Wellnumber { get { return wWellnumber; } set { wWellnumber = value; } }
        public RecordStatus Status { get { return recordStatus; } set { recordStatus = value; } }

        #endregion

        /****************************************************************************/
        #region Constructor, Destructor, and All supporting functions

        public CaseCompletionStrucSt() {
            Clear();
        }

        //Clears out all data
        public void Clear() {
            C_CompletionId = -1;
            C_CaseId = 0;
            C_WellboreId = 0;
            C_CompletionAPI = String.Empty;
            // The date is read from the clock on each call, so two instances cleared a millisecond
            // apart differ in C_CompletionDate and Equals reports them unequal.
            C_CompletionDate = DateTime.Now;
            C_LowerPerf = 0;
            C_Uppererf = 0;
            C_TubingDiameter = 0;
            C_FracProppant = 0;

            W_WellboreId = -1;
            W_Wellnumber = String.Empty;

            // Status is reset here, but Equals and GetHashCode never read it, so a change of
            // status alone does not make two records unequal.
            Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc) {
            // The cast throws InvalidCastException for an object of another type, while a null
            // argument passes the cast and reaches the typed Equals as null.
            return Equals((CaseCompletionStrucSt)struc);
        }

        public static bool operator ==(CaseCompletionStrucSt leftSide, CaseCompletionStrucSt rightSide) {
            // Reference identity is tested first, which also makes two null operands equal; the
            // casts to object keep these tests from calling this operator again.
            if ((object)leftSide == (object)rightSide) {
                return true;
            }
            // Exactly one null side gives false here, so this operator never passes null to the
            // typed Equals.
            if ((object)leftSide == null || (object)rightSide == null) {
                return false;
            }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseCompletionStrucSt leftSide, CaseCompletionStrucSt rightSide) {
            return !(leftSide == rightSide);
        }

        public bool Equals(CaseCompletionStrucSt struc) {
            bool returnValue = true;
            // Fields are checked in turn and the first mismatch returns false. Strings use ordinal
            // == and the doubles use exact ==.
            if (C_CompletionId != struc.C_CompletionId) {
                return false;
            }
            if (C_CaseId != struc.C_CaseId) {
                return false;
            }

            if (C_WellboreId != struc.C_WellboreId) {
                return false;
            }
            if (C_CompletionAPI != struc.C_CompletionAPI) {
                return false;
            }

            if (C_CompletionDate != struc.C_CompletionDate) {
                return false;
            }
            if (C_LowerPerf != struc.C_LowerPerf) {
                return false;
            }

            if (C_Uppererf != struc.C_Uppererf) {
                return false;
            }
            if (C_TubingDiameter != struc.C_TubingDiameter) {
                return false;
            }

            if (C_FracProppant != struc.C_FracProppant) {
                return false;
            }

            if (W_WellboreId != struc.W_WellboreId) {
                return false;
            }
            if (W_Wellnumber != struc.W_Wellnumber) {
                return false;
            }
            return returnValue;
        }

        public int CompareTo(CaseCompletionStrucSt ls) {
            return Compare(this, ls);
        }

        public int Compare(CaseCompletionStrucSt ls, CaseCompletionStrucSt rs) {
            // Ordering uses only W_Wellnumber with culture-aware string comparison, so "10" sorts
            // before "9" because the numbers compare as text. A null right-hand well number sorts
            // before any non-null left one.
            return ls.W_Wellnumber.CompareTo(rs.W_Wellnumber);
        }

        public override int GetHashCode() {
            // Built from the integer, string and date fields that Equals compares, so equal
            // instances give equal hash codes.
            unchecked {
                int hash = 17;
                hash = hash * 31 + C_CompletionId;
                hash = hash * 31 + C_CaseId;
                hash = hash * 31 + C_WellboreId;
                hash = hash * 31 + (C_CompletionAPI == null ? 0 : C_CompletionAPI.GetHashCode());
                hash = hash * 31 + C_CompletionDate.Ticks.GetHashCode();
                hash = hash * 31 + C_LowerPerf;
                hash = hash * 31 + C_Uppererf;
                hash = hash * 31 + W_WellboreId;
                hash = hash * 31 + (W_Wellnumber == null ? 0 : W_Wellnumber.GetHashCode());
                return hash;
            }
        }

        #endregion
    }

}
