namespace VisualQueryBuilder.Entities
{
    /// <summary>
    /// One row of the schema editor grid. ID keeps the column's name from before any edit;
    /// IsPrimaryKey is text ("True"/"False").
    /// </summary>
    public class DBmodeler
    {
        public DBmodeler(string id, string fieldName, string dataTypeId, string isPrimaryKey, string description)
        {
            ID = id;
            FieldName = fieldName;
            DataTypeID = dataTypeId;
            IsPrimaryKey = isPrimaryKey;
            Description = description;
        }

        public string ID { get; set; }
        public string FieldName { get; set; }
        public string DataTypeID { get; set; }
        public string IsPrimaryKey { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// One data type offered by the schema editor's type column.
    /// </summary>
    public class DataTypeList
    {
        public DataTypeList(string dataTypeId, string dataTypeName)
        {
            DataTypeID = dataTypeId;
            DataTypeName = dataTypeName;
        }

        public string DataTypeID { get; set; }
        public string DataTypeName { get; set; }
    }
}
