/*
 * Carries a parsed query back as one value: its field records, grouping flag, record count and
 * all-or-distinct restriction. Being a struct, copies share the same Fields collection.
 */
using System.Collections.ObjectModel;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;

namespace VisualQueryBuilder.SqlQueryParser
{
    public struct ParserResult
    {
        public ObservableCollection<BuilderFieldRecord> Fields;

        public bool GroupRecords;

        public int RecordCount;

        public QueryRestrictionType RestrictionType;
    }
}
