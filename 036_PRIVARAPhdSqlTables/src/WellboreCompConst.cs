using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Positions of the wellbore and completion result; all start at zero until assigned.
    /// </summary>
    static class WellboreCompConst
    {
        //male sure the output statements match the order and columns from the calculation itself
        // Must be public so that I can check it with the ResultClassOk method
        /// <summary>
        /// column position of completion id
        /// </summary>
        internal static int CompletionIdPos;
        /// <summary>
        /// No labels are defined for these positions, so they must be set by other means than the
        /// name lookups used elsewhere.
        /// </summary>
        internal static int CompletionApiPos;
        internal static int CaseIdPos;
        internal static int LowerPerfPos;
        internal static int UpperPerfPos;
        internal static int TubingDiameterPos;
        internal static int FracProppantPos;
        internal static int CompletionDatePos;
        internal static int ReservoirPressurePos;
        internal static int ReservoirTemperaturePos;
        /// <summary>
        /// Wellbore columns follow the completion columns in the same result.
        /// </summary>
        internal static int WellboreIdPos;
        internal static int WellNumberPos;
        internal static int OriginalPermitPos;
        internal static int WellboreApiPos;
        internal static int WellStatusPos;
        internal static int SpudDatePos;
        internal static int PluggedDatePos;
        /// <summary>
        /// Each depth value has a matching datum position directly after it.
        /// </summary>
        internal static int MTDPos;
        internal static int MTDDatumPos;
        internal static int TVDPos;
        internal static int TVDDatumPos;
        internal static int PBMTDPos;
        internal static int PBMTDDatumPos;
        internal static int PBTVDPos;
        internal static int PBTVDDatumPos;
        internal static int LateralLengthPos;
        internal static int HoleDirectionPos;
        internal static int KBElevationPos;
        internal static int GroundElevationPos;
        /// <summary>
        /// Coordinate positions share a single datum position at the end.
        /// </summary>
        internal static int SurfaceHoleLatitudePos;
        internal static int SurfaceHoleLongitudePos;
        internal static int BottomHoleLatitudePos;
        internal static int BottomHoleLongitudePos;
        internal static int LongLatDatumPos;
    }
}
