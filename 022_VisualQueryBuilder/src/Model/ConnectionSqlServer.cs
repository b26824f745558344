#region

using System;

#endregion

namespace VisualQueryBuilder.Model
{
    /// <summary>
    ///     Represents a connection model for connection to SQL server.
    /// </summary>
    [Serializable]
    public class ConnectionSqlServer : ConnectionModel
    {
        /// <summary>
        /// Initializes a new instance of the ConnectionSqlServer class.
        /// </summary>
        public ConnectionSqlServer()
        {
        }
    }
}
