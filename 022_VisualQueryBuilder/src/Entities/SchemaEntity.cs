/*
 * Groups tables under a schema name; its table list is left out of XML serialization, and it
 * inherits an empty key.
 */
using VisualQueryBuilder.Enums;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VisualQueryBuilder.Entities
{
    public class SchemaEntity : EntityModel
    {
        [XmlIgnore]
        public List<TableEntity> Tables { get; set; }

        public override EntityType EntityType => EntityType.Schema;
    }
}
