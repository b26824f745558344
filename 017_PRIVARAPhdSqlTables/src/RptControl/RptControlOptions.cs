/*
 * Holds the id and label of one report-type or user option entry.
 */
namespace PRIVARA.PhdSql.Tables.RptControl
{
    public class RptControlOptions
    {
        public int Id { get; internal set; }

        public string Label { get; internal set; }
    }
}
