/*
 * Models one table column for XML serialization, with its links to its table and to key or
 * referenced columns left out of the XML. Its key is the table's key plus the column name, or
 * empty when no table is set, and each new instance gets a fresh Id.
 */
namespace VisualQueryBuilder.Entities
{
    using System;
    using System.Xml.Serialization;
    using Enums;

    [XmlRoot("ColumnEntity")]
    public class ColumnEntity : EntityModel
    {
        public bool IsNullable { get; set; }

        public string DataType { get; set; }

        public bool IsSelected { get; set; }

        [XmlIgnore]
        public TableEntity Table { get; set; }

        public string Column_Desc { get; set; }

        public string Constraint_Name { get; set; }

        public string Table_Desc { get; set; }

        /// <summary>
        /// Example: Name Id, DataType int and not nullable give "Id (int, not null)".
        /// </summary>
        public string Description => $"{Name} ({DataType}, {(IsNullable ? "null" : "not null")})";

        public bool IsPrimaryKey { get; set; }

        public bool IsForeignKey { get; set; }

        [XmlIgnore]
        public ColumnEntity PKey { get; set; }

        [XmlIgnore]
        public ColumnEntity FKey { get; set; }

        [XmlIgnore]
        public ColumnEntity RefColumn { get; set; }

        public override EntityType EntityType => EntityType.Column;
        public override string EntityKey => Table != null ? $"{Table.EntityKey}.{Name}" : string.Empty;

        public ColumnEntity()
        {
            Id = Guid.NewGuid();
        }
    }
}
