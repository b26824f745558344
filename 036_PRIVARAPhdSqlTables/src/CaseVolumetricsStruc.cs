/*
 * Holds one volumetrics row for a case as a value type: two ids, eighteen double-valued
 * properties, a Status and a NextInsertedId. Clear zeroes every double and sets the row id to -1,
 * whereas a default-constructed struct has that id at 0 until Clear runs. returnValue lets callers
 * read any id or double by its label at run time, wrapped in a PhdVariantClass. Equality compares
 * the two ids and all eighteen doubles. Ordering uses NextInsertedId, with the row id as
 * tie-breaker.
 */
namespace PRIVARA.PhdSql.Tables {
    using System;
    using System.Collections.Generic;
    using PRIVARA.Common;

    public struct CaseVolumetricsStruc : IEquatable<CaseVolumetricsStruc>, IComparer<CaseVolumetricsStruc>, IComparable<CaseVolumetricsStruc> {

        public Int32 CaseVolumetricsId { get; set; }
        public Int32 CaseCaseId { get; set; }

        public Double Sg { get; set; }
        public Double So { get; set; }
        public Double Sw { get; set; }
        public Double Bg { get; set; }
        public Double Bo { get; set; }
        public Double Rsi { get; set; }
        public Double Zi { get; set; }
        public Double Porosity { get; set; }
        public Double DrainArea { get; set; }
        public Double Thickness { get; set; }
        public Double ReservoirPressure { get; set; }
        public Double ReservoirTemp { get; set; }

        public Double GasRecovery { get; set; }
        public Double OilRecovery { get; set; }
        public Double GasUlt { get; set; }
        public Double OilUlt { get; set; }
        public Double GasInPlace { get; set; }
        public Double OilInPlace { get; set; }

        public RecordStatus Status { get; set; }
        public Int32 NextInsertedId { get; set; }

        public void Clear() {
            // Clear resets every property, so a reused instance keeps nothing from its previous
            // row.
            CaseVolumetricsId = -1;
            CaseCaseId = 0;

            Sg = 0.0;
            So = 0.0;
            Sw = 0.0;
            Bg = 0.0;
            Bo = 0.0;
            Rsi = 0.0;
            Zi = 0.0;
            Porosity = 0.0;
            DrainArea = 0.0;
            Thickness = 0.0;
            ReservoirPressure = 0.0;
            ReservoirTemp = 0.0;

            GasRecovery = 0.0;
            OilRecovery = 0.0;
            GasUlt = 0.0;
            OilUlt = 0.0;
            GasInPlace = 0.0;
            OilInPlace = 0.0;

            NextInsertedId = 0;

            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(Object struc) {
            // Unboxing throws for null or for a boxed value of another type.
            return Equals((CaseVolumetricsStruc)struc);
        }

        public static Boolean operator ==(
            CaseVolumetricsStruc leftSide,
            CaseVolumetricsStruc rightSide) {

            // The operators forward to the typed Equals, and no null test is needed because a
            // struct operand cannot be null.
            return leftSide.Equals(rightSide);
        }

        public static Boolean operator !=(
            CaseVolumetricsStruc leftSide,
            CaseVolumetricsStruc rightSide) {

            return !leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Looks up a field by its label. Case is ignored because the label is upper-cased before
        /// the switch, so "porosity" and "Porosity" both return Porosity. The two int ids are
        /// widened to double, and a null label throws on ToUpper.
        /// </summary>
        public PhdVariantClass returnValue(String fldLabel) {
            PhdVariantClass retVal = new PhdVariantClass();
            switch (fldLabel.ToUpper()) {
                case "CASEVOLUMETRICSID": retVal.DoubleField = CaseVolumetricsId; break;
                case "CASECASEID": retVal.DoubleField = CaseCaseId; break;

                case "SG": retVal.DoubleField = Sg; break;
                case "SO": retVal.DoubleField = So; break;
                case "SW": retVal.DoubleField = Sw; break;
                case "BG": retVal.DoubleField = Bg; break;
                case "BO": retVal.DoubleField = Bo; break;
                case "RSI": retVal.DoubleField = Rsi; break;
                case "ZI": retVal.DoubleField = Zi; break;
                case "POROSITY": retVal.DoubleField = Porosity; break;
                case "DRAINAREA": retVal.DoubleField = DrainArea; break;
                case "THICKNESS": retVal.DoubleField = Thickness; break;
                case "RESERVOIRPRESSURE": retVal.DoubleField = ReservoirPressure; break;
                case "RESERVOIRTEMP": retVal.DoubleField = ReservoirTemp; break;

                case "GASRECOVERY": retVal.DoubleField = GasRecovery; break;
                case "OILRECOVERY": retVal.DoubleField = OilRecovery; break;
                case "GASULT": retVal.DoubleField = GasUlt; break;
                case "OILULT": retVal.DoubleField = OilUlt; break;
                case "GASINPLACE": retVal.DoubleField = GasInPlace; break;
                case "OILINPLACE": retVal.DoubleField = OilInPlace; break;

                // Labels that are not listed, including Status and NextInsertedId, return a new
                // PhdVariantClass whose DoubleField this method leaves unset, and no exception
                // signals the miss.
                default: break;
            }
            return retVal;
        }

        public override String ToString() {
            return String.Empty;
        }

        public override Int32 GetHashCode() {
            return base.GetHashCode();
        }

        public Boolean Equals(CaseVolumetricsStruc struc) {
            Boolean returnValue = true;
            // Every property except Status and NextInsertedId is compared with exact equality.
            // Doubles that differ only in their last bits, such as 0.1 + 0.2 against 0.3, make the
            // rows unequal.
            if (CaseVolumetricsId != struc.CaseVolumetricsId) {
                return false;
            }
            if (CaseCaseId != struc.CaseCaseId) {
                return false;
            }

            if (Sg != struc.Sg) {
                return false;
            }
            if (So != struc.So) {
                return false;
            }
            if (Sw != struc.Sw) {
                return false;
            }
            if (Bg != struc.Bg) {
                return false;
            }
            if (Bo != struc.Bo) {
                return false;
            }
            if (Rsi != struc.Rsi) {
                return false;
            }
            if (Zi != struc.Zi) {
                return false;
            }
            if (Porosity != struc.Porosity) {
                return false;
            }
            if (DrainArea != struc.DrainArea) {
                return false;
            }
            if (Thickness != struc.Thickness) {
                return false;
            }
            if (ReservoirPressure != struc.ReservoirPressure) {
                return false;
            }
            if (ReservoirTemp != struc.ReservoirTemp) {
                return false;
            }

            if (GasRecovery != struc.GasRecovery) {
                return false;
            }
            if (OilRecovery != struc.OilRecovery) {
                return false;
            }
            if (GasUlt != struc.GasUlt) {
                return false;
            }
            if (OilUlt != struc.OilUlt) {
                return false;
            }
            if (GasInPlace != struc.GasInPlace) {
                return false;
            }
            if (OilInPlace != struc.OilInPlace) {
                return false;
            }
            return returnValue;
        }

        public int CompareTo(CaseVolumetricsStruc ls) {
            // Compares this row with the argument through Compare, with this as the left side.
            return Compare(this, ls);
        }

        public int Compare(
            CaseVolumetricsStruc ls,
            CaseVolumetricsStruc rs) {

            Int32 returnValue = 0;

            // NextInsertedId orders first and CaseVolumetricsId breaks ties. Rows with
            // NextInsertedId 2 and 1 give 1 whatever their ids, while equal NextInsertedId values
            // with ids 3 and 7 give -1.
            returnValue = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (returnValue == 0) {
                returnValue = ls.CaseVolumetricsId.CompareTo(rs.CaseVolumetricsId);
            }
            return returnValue;
        }

    }

}
