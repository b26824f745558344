namespace PRIVARA.Graphics
{
	using System;

    /// <summary>
    /// Holds information about a cumulative start and end for a (fcst start - fcst end) segment
    /// </summary>
    public struct SegCumInfoStruct
    {
        public int segNdx;
        public DateTime segStart;
        public DateTime segEnd;
        public double cumStart;
        public double cumEnd;
        public bool segmentValid;

        /// <summary>
        /// Uses -1 for the index and cumulatives and marks the segment invalid, so an unfilled
        /// record can be recognised.
        /// </summary>
        public void Clear()
        {
            segNdx = -1;
            segStart = Common.CurrentUser.DefaultDate;
            segEnd = segStart;
            cumStart = -1.0;
            cumEnd = -1.0;
            segmentValid = false;
        }
    }
}
