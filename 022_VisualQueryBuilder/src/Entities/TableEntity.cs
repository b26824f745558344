/*
 * Models a table for XML serialization, including its columns and owning database. Its key is the
 * database name plus the table name, so a column key reads database.table.column, and it is empty
 * when no database is set.
 */
namespace VisualQueryBuilder.Entities
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Enums;

    [XmlRoot("TableEntity")]
    public class TableEntity : EntityModel
    {
        [XmlElement("TableCatalog")]

        public string TableCatalog { get; set; }

        [XmlElement("TableDescription")]

        public string TableDescription { get; set; }

        [XmlElement("TableAlias")]

        public string TableAlias { get; set; }

        [XmlElement("TableSchema")]

        public string TableSchema { get; set; }

        [XmlElement("TableType")]

        public string TableType { get; set; }

        public List<ColumnEntity> Columns { get; set; }

        [XmlElement("DataBase")]
        public DataBaseEntity DataBase { get; set; }

        public string FullName
        {
            get
            {
                // Adds the schema only when it is present and not already a prefix: schema dbo
                // with Name Orders gives dbo.Orders, while Name dbo.Orders is returned unchanged.
                if (!string.IsNullOrEmpty(TableSchema) && !Name.StartsWith(TableSchema + "."))
                {
                    return TableSchema + "." + Name;
                }

                return Name;
            }
        }

        public override EntityType EntityType => EntityType.Table;
        public override string EntityKey => DataBase != null ? $"{DataBase.Name}.{Name}" : string.Empty;
    }
}
