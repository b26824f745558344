/*
 * Plain record holding one model deck segment's id, sequence, length, numeric value and record
 * status.
 */
namespace PRIVARA.PhdSql.Tables
{
    public class CaseOverSegments
    {
        public int ModelDeckSegmentId { get; set; }
        public int modelDeckSequence { get; set; }
        public int modelDecklength { get; set; }
        public double SegmentValue { get; set; }
        public Common.RecordStatus Status { get; set; }

    }
}
