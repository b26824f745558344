/*
 * Holds on/off flags for quarter, half and unit slope reference lines and their shading, plus an
 * indicator source and record status; the constructor runs Clear, so new instances start unchecked
 * and Clean.
 */
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables {
    public class ReferenceLineCheckedState {
        public ReferenceLineCheckedState() {
            Clear();
        }
        public bool QuarterSlopeIsChecked { get; set; }
        public bool HalfSlopeIsChecked { get; set; }
        public bool UnitSlopeIsChecked { get; set; }
        public ReferenceLineIndicatorEnum IndicatorSource { get; set; }
        public bool QuarterSlopeShadeIsChecked { get; set; }
        public bool HalfSlopeShadeIsChecked { get; set; }
        public bool UnitSlopeShadeIsChecked { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// Resets all six flags to false and Status to Clean, but leaves IndicatorSource as it is,
        /// so it keeps its current value.
        /// </summary>
        public void Clear() {
            QuarterSlopeIsChecked = false;
            HalfSlopeIsChecked = false;
            UnitSlopeIsChecked = false;
            QuarterSlopeShadeIsChecked = false;
            HalfSlopeShadeIsChecked = false;
            UnitSlopeShadeIsChecked = false;
            Status = RecordStatus.Clean;
        }
    }
}
