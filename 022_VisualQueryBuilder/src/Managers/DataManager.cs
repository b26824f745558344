/*
 * Abstract base for provider-specific data access: each subclass receives a ConnectionModel and
 * implements database listing, type listing, schema loading and query execution, while
 * GetDataManager picks the subclass from the model's ConnectionType.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data.OleDb;
using VisualQueryBuilder.Entities;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Model;
using VisualQueryBuilder.Enums;

namespace VisualQueryBuilder.Managers
{
    public abstract class DataManager : IDataManager
    {
        protected ConnectionModel _connectionModel; 
        public ConnectionModel ConnectionModel { get { return _connectionModel; } }
        /// <summary>
        /// The connection comes from the model's own property; this class keeps no separate
        /// connection.
        /// </summary>
        public IDbConnection Connection { get { return _connectionModel.Connection; } }

        #region Constructor

        public DataManager(ConnectionModel connectionModel)
        {
            _connectionModel = connectionModel;
        }

        #endregion

        public abstract List<string> GetDataBaseNames();
        public abstract List<string> GetDataTypes();
        public abstract DataBaseEntity GetDataBase(string dataBaseName);
        public abstract IDataReader ExecuteQuery(string query);
        
        //Return proper instances:
        public static IDataManager GetDataManager(ConnectionModel connectionModel)
        {
            // A null model fails here before any subclass is built.
            if (connectionModel == null)
                throw new ArgumentNullException("connectionModel");

            // Oracle, SqlServer, DSN and MySQL each map to one subclass; any other ConnectionType
            // value throws ArgumentException.
            switch (connectionModel.ConnectionType)
            {
                case ConnectionType.Oracle:
                    return new OracleDataManager(connectionModel);
                case ConnectionType.SqlServer:
                    return new SqlServerDataManager(connectionModel);
                case ConnectionType.DSN:
                    return new DSNDataManager(connectionModel);
                case ConnectionType.MySQL:
                    return new MySQLDataManager(connectionModel);
                default:
                    throw new ArgumentException("Connection type is not supported");
            }
        }
    }
}
