/*
 * Holds one completion row together with its wellbore's attributes: perforations, tubing and
 * reservoir values, depths with their datums, elevations, surface and bottom-hole coordinates, and
 * a RecordStatus. Clear puts every property into a default state, and callers rely on it for a
 * fresh record since the class has no explicit constructor. Equality and hashing depend only on
 * CompletionId and WellboreId, so two instances sharing that pair are equal even when all their
 * other data differ.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class WellboreCompletionStruc : IEquatable<WellboreCompletionStruc>, IComparer<WellboreCompletionStruc>, IComparable<WellboreCompletionStruc>
    {
        public int CompletionId { get; set; }
        public string CompletionApi { get; set; }
        public int CaseId { get; set; }
        public int LowerPerf { get; set; }
        public int UpperPerf { get; set; }
        public double TubingDiameter { get; set; }
        public double FracProppant { get; set; }
        public DateTime CompletionDate { get; set; }
        public double ReservoirPressure { get; set; }
        public double ReservoirTemperature { get; set; }
        public int WellboreId { get; set; }
        public string WellNumber { get; set; }
        public string OriginalPermit { get; set; }
        public string WellboreApi { get; set; }
        public WellboreStatusEnum WellStatus { get; set; }

        public DateTime SpudDate { get; set; }
        public DateTime PluggedDate { get; set; }
        public double MTD { get; set; }
        public WellboreDatumEnum MTDDatum { get; set; }
        public double TVD { get; set; }
        public WellboreDatumEnum TVDDatum { get; set; }
        public double PBMTD { get; set; }
        public WellboreDatumEnum PBMTDDatum { get; set; }
        public double PBTVD { get; set; }
        public WellboreDatumEnum PBTVDDatum { get; set; }
        public double LateralLength { get; set; }
        public WellHoleDirectionEnum HoleDirection { get; set; }
        public double KBElevation { get; set; }
        public double GroundElevation { get; set; }
        public double SurfaceHoleLatitude { get; set; }
        public double SurfaceHoleLongitude { get; set; }
        public double BottomHoleLatitude { get; set; }
        public double BottomHoleLongitude { get; set; }
        public string LongLatDatum { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// Ids become -1, strings empty, numbers 0, enums None, dates the shared default and Status
        /// Clean, so a cleared instance equals any other cleared instance.
        /// </summary>
        public void Clear()
        {
            CompletionId = -1;
            CompletionApi = string.Empty;
            // CaseId resets to 1, unlike CompletionId and WellboreId, which reset to -1.
            CaseId = 1;
            LowerPerf = 0;
            UpperPerf = 0;
            TubingDiameter = 0;
            FracProppant = 0;
            // The three dates read CurrentUserClass.DefaultDate each time Clear runs, so a cleared
            // date is whatever that member returns at that moment.
            CompletionDate = PRIVARA.Common.CurrentUserClass.DefaultDate;
            WellboreId = -1;
            WellNumber = string.Empty;
            WellboreApi = string.Empty;
            WellStatus = WellboreStatusEnum.None;
            SpudDate = PRIVARA.Common.CurrentUserClass.DefaultDate;
            PluggedDate = PRIVARA.Common.CurrentUserClass.DefaultDate;
            MTD = 0;
            MTDDatum = WellboreDatumEnum.None;
            TVD = 0;
            TVDDatum = WellboreDatumEnum.None;
            PBMTD = 0;
            PBMTDDatum = WellboreDatumEnum.None;
            PBTVD = 0;
            PBTVDDatum = WellboreDatumEnum.None;
            LateralLength = 0;
            HoleDirection = WellHoleDirectionEnum.None;
            KBElevation = 0;
            GroundElevation = 0;
            SurfaceHoleLatitude = 0;
            SurfaceHoleLongitude = 0;
            BottomHoleLatitude = 0;
            BottomHoleLongitude = 0;
            LongLatDatum = string.Empty;
            OriginalPermit = string.Empty;
            ReservoirPressure = 0;
            ReservoirTemperature = 0;
            Status = RecordStatus.Clean;
        }

        #region public/override methods
        public override string ToString() { return ""; }

        /// <summary>
        /// Mixes the same two ids that Equals compares, so equal instances share a hash; unchecked
        /// lets the multiplication wrap rather than throw. With CompletionId 2 and WellboreId 5:
        /// 2*397=794, and 794 XOR 5 flips the low bits 1010 to 1111, giving 799.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (CompletionId * 397) ^ WellboreId;
            }
        }
        #endregion

        #region IEquatable<WellboreCompletionStruc> Members

        /// <summary>
        /// Both id checks always run and either one can clear isEqual; with CompletionId 2 on both
        /// sides but WellboreId 5 against 6 the result is false.
        /// </summary>
        public bool Equals(WellboreCompletionStruc struc)
        {
            bool isEqual = true;

            if (CompletionId.CompareTo(struc.CompletionId) != 0)
            {
                isEqual = false;
            }
            if (WellboreId.CompareTo(struc.WellboreId) != 0)
            {
                isEqual = false;
            }
            return isEqual;
        }
        #endregion

        #region IComparer<WellboreCompletionStruc> Members

        /// <summary>
        /// Delegates to Compare with this instance as the left side, so any change to ordering
        /// belongs in Compare.
        /// </summary>
        public int CompareTo(WellboreCompletionStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(WellboreCompletionStruc ls, WellboreCompletionStruc rs)
        {
            return 0;
        }
        #endregion
    }
}
