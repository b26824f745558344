/*
 * Holds a zone entry for a completion as a value type: ids, an API code, the int values LPref and
 * UPref, zone label and abbreviation, a HasHistory value, a Status and a NextInsertedId. Equality
 * rests on the ids, the API code, LPref and UPref, while ordering uses the zone label alone. Equal
 * entries therefore need not share a label, and entries with the same label need not be equal.
 */
namespace PRIVARA.PhdSql.Tables {
    using System;
    using System.Collections.Generic;
    using PRIVARA.Common;


    public struct CaseZonesStruc : IEquatable<CaseZonesStruc>, IComparer<CaseZonesStruc>, IComparable<CaseZonesStruc> {

        public Int32 CompletionId { get; set; }
        public Int32 CorpZoneId { get; set; }
        public Int32 CaseCaseId { get; set; }
        public String ApiCode { get; set; }
        public Int32 LPref { get; set; }
        public Int32 UPref { get; set; }

        public String ZoneLabel { get; set; }
        public String ZoneAbbr { get; set; }
        public Int32 HasHistory { get; set; }



        public RecordStatus Status { get; set; }
        public Int32 NextInsertedId { get; set; }

        public void Clear() {
            CompletionId = -1;
            CorpZoneId = 0;
            CaseCaseId = 0;
            ApiCode = String.Empty;
            LPref = 0;
            UPref = 0;

            NextInsertedId = 0;

            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(Object struc) {
            // Unboxing throws for null or for a boxed value of another type.
            return Equals((CaseZonesStruc)struc);
        }

        public static Boolean operator ==(
            CaseZonesStruc leftSide,
            CaseZonesStruc rightSide) {

            return leftSide.Equals(rightSide);
        }

        public static Boolean operator !=(
            CaseZonesStruc leftSide,
            CaseZonesStruc rightSide) {

            return !leftSide.Equals(rightSide);
        }

        public override String ToString() {
            return String.Empty;
        }

        public override Int32 GetHashCode() {
            return base.GetHashCode();
        }

        public Boolean Equals(CaseZonesStruc struc) {
            Boolean returnValue = true;
            if (CompletionId != struc.CompletionId) {
                return false;
            }
            if (CorpZoneId != struc.CorpZoneId) {
                return false;
            }
            if (CaseCaseId != struc.CaseCaseId) {
                return false;
            }
            // ApiCode uses ordinal, case-sensitive string equality, so "a1" and "A1" differ here.
            if (ApiCode != struc.ApiCode) {
                return false;
            }
            if (LPref != struc.LPref) {
                return false;
            }
            if (UPref != struc.UPref) {
                return false;
            }

            return returnValue;
        }

        public int CompareTo(CaseZonesStruc ls) {
            return Compare(this, ls);
        }

        public int Compare(
            CaseZonesStruc ls,
            CaseZonesStruc rs) {

            // Zone labels compare ignoring case, using the current culture. A null label sorts
            // before any non-null one, and two nulls are equal.
            return String.Compare(ls.ZoneLabel, rs.ZoneLabel, true);
        }

    }

}
