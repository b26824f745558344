/*
 * Describes one column in the query builder grid and renders it as quoted SQL text. The clause
 * type picks the form: Where and Having give the plain quoted column, and every other type is
 * wrapped in the matching aggregate format from the static table. FieldName and FieldExpression
 * read and write the same backing string, while TableName and ColumnName split that string on
 * dots.
 */
namespace VisualQueryBuilder.Entities
{
    using System.Collections.Generic;
    using System.Linq;
    using Enums;

    public class BuilderFieldRecord
    {
        public bool Output { get; set; }

        public bool Output_GroupBy { get; set; }

        public bool Output_Show { get; set; }

        /// <summary>
        /// Any ClauseType other than Where or Having needs an entry here, or ColName and
        /// FieldExpression throw KeyNotFoundException. Each format starts with the
        /// function name.
        /// </summary>
        private static Dictionary<ClauseType, string> _aggrFuncs = new Dictionary<ClauseType, string>
        {
            {ClauseType.Avg, "AVG({0})" },
            {ClauseType.Count, "COUNT({0})" },
            {ClauseType.Max, "MAX({0})" },
            {ClauseType.Min, "MIN({0})" },
            {ClauseType.Sum, "SUM({0})" },
            {ClauseType.DistinctAvg, "AVG(DISTINCT {0})" },
            {ClauseType.DistinctCount, "COUNT(DISTINCT {0})" },
            {ClauseType.DistinctMax, "MAX(DISTINCT {0})" },
            {ClauseType.DistinctMin, "MIN(DISTINCT {0})" },
            {ClauseType.DistinctSum, "SUM(DISTINCT {0})" },
            {ClauseType.Rank, "RANK({0})" },
        };

        public BuilderFieldRecord()
        {
            // The sort order is set explicitly to None for every new row.
            _orderby = OrderByEnumeration.None;
        }

        private string _fieldName;
        private string _colName;
        private OrderByEnumeration _orderby;

        public string ColName
        {
            get
            {
                if (ClauseType != ClauseType.Where && ClauseType != ClauseType.Having)
                {
                    return string.Format(_aggrFuncs[ClauseType], "\"" + TableAlias + "\".\"" + _colName + "\"");
                }

                // Example: TableAlias o and column Id give "o"."Id". With Count the result is
                // COUNT("o"."Id").
                return "\"" + TableAlias + "\".\"" + _colName + "\"";
            }

            set => _colName = value;
        }

        public string FieldExpression
        {
            get
            {
                if (ClauseType != ClauseType.Where && ClauseType != ClauseType.Having)
                {
                    // Aggregates quote the whole field name once, so field o.Id with Sum gives
                    // SUM("o.Id").
                    return string.Format(_aggrFuncs[ClauseType], "\"" + _fieldName + "\"");
                }

                // Only the closing quote: callers split on '.' and add the opening quotes.
                return _fieldName + "\"";
            }

            set => _fieldName = value;
        }

        public string TableName
        {
            get
            {
                // Takes the second-to-last dotted part, so "db.dbo.Orders.Id" gives "Orders", and
                // a name without a dot gives an empty string. A null FieldName throws here and in
                // ColumnName.
                var parts = FieldName.Split('.');
                return parts.Length > 1 ? parts.Reverse().Skip(1).First() : "";
            }
        }

        /// <summary>
        /// Returns the last dotted part, or the whole name when it holds no dot.
        /// </summary>
        public string ColumnName => FieldName.Split('.').Last();

        public string FieldName { get => _fieldName; set => _fieldName = value; }

        public string Alias { get; set; }

        public string TableAlias { get; set; }

        public ClauseType ClauseType { get; set; }

        public string ClauseValue { get; set; }

        public string Or1Value { get; set; }

        public string Or2Value { get; set; }

        public string UpdateToValue { get; set; }

        public OrderByEnumeration OrderByEnumVal { get => _orderby; set => _orderby = value; }

        public string CrosstabEnumeration { get; set; }

        public string TotalCrosstabEnumeration { get; set; }

        public string WhereEnumeration { get; set; }

        public string AppendToEnumeration { get; set; }
    }
}
