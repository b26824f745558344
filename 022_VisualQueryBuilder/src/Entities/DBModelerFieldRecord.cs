/*
 * Holds one row of column details as plain text, with IsPrimaryKey stored as a string, plus a
 * clause type.
 */
using VisualQueryBuilder.Enums;

namespace VisualQueryBuilder.Entities
{
    public class DBModelerFieldRecord
    {
        public string Column { get; set; }
        public string IsPrimaryKey { get; set; }
        public string Description { get; set; }
        public string DataType { get; set; }
        public ClauseType ClauseType { get; set; }
    }
}
