using System;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.DeckEditor
{
    /// <summary>
    /// One deck segment read from pasted spreadsheet cells.
    /// </summary>
    public class SegmentClipboardData : IParseResult
    {
        public bool ParseError { get; set; }

        public double SegmentValue { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int Length { get; set; }

        /// <summary>
        /// The segment runs to the economic limit.
        /// </summary>
        public bool IsEcl { get; set; }
    }
}
