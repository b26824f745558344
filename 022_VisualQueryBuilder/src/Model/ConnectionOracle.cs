using System;
using VisualQueryBuilder.Interfaces;

namespace VisualQueryBuilder.Model
{
    /// <summary>
    ///     Represents a connection model for connecting to Oracle.
    /// </summary>
    [Serializable]
    public class ConnectionOracle : ConnectionModel
    {
        /// <summary>
        ///     Initializes a new instance of the ConnectionOracle class.
        /// </summary>
        public ConnectionOracle()
        {
        }
    }
}
