/*
 * Top node of the entity tree: its key is always empty, and its table and schema lists are left
 * out of XML serialization.
 */
using VisualQueryBuilder.Enums;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VisualQueryBuilder.Entities
{
    public class DataBaseEntity : EntityModel
    {
        [XmlIgnore]
        public List<TableEntity> Tables { get; set; }
        [XmlIgnore]
        public List<SchemaEntity> Schemas { get; set; }

        public override string EntityKey => "";
        public override EntityType EntityType => EntityType.Database;
    }
}
