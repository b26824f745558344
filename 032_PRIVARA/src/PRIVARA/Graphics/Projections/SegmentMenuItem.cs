/*
 * Toolbar menu entry pairing a label, passed to the base class, with a segment id that only the
 * constructor sets.
 */
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.Resources;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.Projections
{
    public class SegmentMenuItem : BaseGraphicsToolbarItem
    {
        public SegmentMenuItem(int segmentId, string label) : base(label)
        {
            this.SegmentId = segmentId;
        }

        /// <summary>
        /// The segment id
        /// </summary>
        public int SegmentId { get; private set; }
    }
}
