/*
 * Abstracts a database source: exposes its connection model and connection, lists database names
 * and data types, loads one database entity by name, and runs queries as data readers.
 */
using System.Collections.Generic;
using System.Data;

namespace VisualQueryBuilder.Interfaces
{
    public interface IDataManager
    {
        Model.ConnectionModel ConnectionModel { get; }
        IDbConnection Connection { get; }
        
        Entities.DataBaseEntity GetDataBase(string dataBaseName);

        List<string> GetDataBaseNames();
        List<string> GetDataTypes();
        IDataReader ExecuteQuery(string query);
        
    }
}
