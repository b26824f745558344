/*
 * Names the kinds of series a graph segment can hold, numbered 0 to 7.
 */
namespace BralaNor
{
    public enum SegmentDataType
    {
        Markers = 0,
        MonthlyHistory = 1,
        DailyHistory = 2,
        NonEditable = 3,
        GhostLines = 4,
        Projections = 5,
        ReferenceLines = 6,
        SelectedProjection = 7,
    }
}
