/*
 * Stores user-defined aliases for tables and columns of one database in an XML file per data
 * source and database under the Personal folder. SaveMetadata gathers every alias that has a
 * value, stamps it with a dotted key and serializes the list; LoadMetadata reads the list back and
 * applies each entry to the table or column its key names. Both build the file name from the
 * UcVisualQueryBuilder connection's DataSource, so the same database on another server gets a
 * separate file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VisualQueryBuilder.Entities;
using System.Xml.Serialization;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Windows;


namespace VisualQueryBuilder.Managers
{
    public class MetadataManager : IMetadataManager
    {
        public void LoadMetadata(DataBaseEntity database)
        {
            // With DataSource "srv01" and database "Sales" this resolves to
            // ...\Query-Objects\Metadata\SRV01.Sales.XML; only the data source is upper-cased.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Query-Objects" + "\\Metadata\\"
                + UcVisualQueryBuilder.Connection.DataSource.ToUpper() + ".{0}.XML";
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (string.IsNullOrEmpty(database.Name))
            {
                throw new ArgumentException("Database name is empty");
            }
            string fileName = string.Format(path, database.Name);
            // A missing file means no aliases are applied and nothing is reported.
            if (File.Exists(fileName))
            {
                FileStream fileStream = new FileStream(fileName, FileMode.Open);
                XmlSerializer serializer = new XmlSerializer(typeof(List<EntityAlias>));
                List<EntityAlias> aliases = (List<EntityAlias>)serializer.Deserialize(fileStream);
                fileStream.Close();
                foreach (EntityAlias item in aliases)
                {
                    // Keys have two parts for a table, "Sales.Orders", or three for a column,
                    // "Sales.Orders.Id"; the first two form the table key.
                    string[] keyParts = item.EntityKey.Split('.');
                    if (keyParts.Length < 2 || keyParts.Length > 3)
                    {
                        // Throwing here stops the loop, so aliases applied from earlier entries
                        // stay on their entities.
                        throw new ArgumentException("Error while parsing metadata file " + fileName);
                    }
                    string tableKey = keyParts[0] + "." + keyParts[1];
                    // Matching ignores case, so "SALES.orders" finds table Orders in database
                    // Sales; keys naming an unknown table or column are skipped.
                    TableEntity table = database.Tables.Where(x => (database.Name + "." + x.Name).Equals(tableKey, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (table != null)
                    {
                        if (keyParts.Length == 3)
                        {
                            ColumnEntity column = table.Columns.Where(x => (database.Name + "." + x.Table.Name + "." + x.Name).Equals(item.EntityKey, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            if (column != null)
                            {
                                column.Alias.ApplyData(item);
                            }
                        }
                        else
                        {
                            table.Alias.ApplyData(item);
                        }
                    }
                }
            }
        }

        public void SaveMetadata(DataBaseEntity database)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Query-Objects" + "\\Metadata\\"
                + UcVisualQueryBuilder.Connection.DataSource.ToUpper() + ".{0}.XML";
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (string.IsNullOrEmpty(database.Name))
            {
                throw new ArithmeticException("Database name is empty");
            }
            List<EntityAlias> aliases = new List<EntityAlias>();
            foreach (TableEntity table in database.Tables)
            {
                if (table.Alias.HasValue)
                {
                    // The key is written onto the entity's own alias object, so the entity keeps
                    // it after saving.
                    table.Alias.EntityKey = database.Name + "." + table.Name;
                    aliases.Add(table.Alias);
                }
                // Tables whose Columns is null contribute only their own alias.
                if (table.Columns != null)
                {
                    foreach (ColumnEntity column in table.Columns)
                    {
                        if (column.Alias.HasValue)
                        {
                            EntityAlias alias = column.Alias;
                            alias.EntityKey = database.Name + "." + column.Table.Name + "." + column.Name;
                            aliases.Add(alias);
                        }
                    }
                }
            }

            string fileName = string.Format(path, database.Name);
            // DirectoryInfo only resolves the full path and file name used by the check and
            // message below.
            DirectoryInfo info = new DirectoryInfo(fileName);
            string directory = Path.GetDirectoryName(info.FullName);
            // The folder is not created here; without it the save is abandoned after a warning.
            if (!Directory.Exists(directory))
            {
                MessagesManager.Create(MessageType.Warning, "Directory '" + directory + "' Does not exist! \n\nCannot create metadata file '" + info.Name + "'.");
                return;
            }


            // FileMode.Create overwrites any earlier file, and an empty alias list still writes
            // one.
            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            XmlSerializer serializer = new XmlSerializer(typeof(List<EntityAlias>));
            serializer.Serialize(fileStream, aliases);
            fileStream.Close();
        }
    }
}
