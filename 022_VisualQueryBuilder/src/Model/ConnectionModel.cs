/*
 * Holds the settings for one database connection, writes them to XML under a "Connection" root,
 * and turns them into a provider-specific connection string and an open IDbConnection. The
 * ConnectionString property ties both directions together: reading it calls GetConnectionString,
 * and setting it calls ApplyConnectionString or, for an empty value, ClearConnectionParams.
 * ConnectionType must be set before ConnectionString is read or OpenConnection is called, since
 * both throw for None. The single _connection object is created by OpenConnection and closed by
 * CloseConnection, ClearConnectionParams and Dispose. Clone copies that reference, so clones share
 * one live connection.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using VisualQueryBuilder.Enums;

#endregion

namespace VisualQueryBuilder.Model
{
    /// <summary>
    ///     Represents a connection model to a database.
    /// </summary>
    [XmlRoot("Connection")]
    public class ConnectionModel : IDisposable, ICloneable, IComparable
    {
        /// <summary>
        /// Set through the private Connection setter, which only OpenConnection and Clone use.
        /// </summary>
        [XmlIgnore]
        private IDbConnection _connection;
        /// <summary>
        /// Makes Dispose run its cleanup at most once, even if it is called again or the finalizer
        /// runs later.
        /// </summary>
        private bool disposed;

        /// <summary>
        ///     Initializes a new instance of the ConnectionModel class.
        /// </summary>
        public ConnectionModel()
        {
            // With type None, reading ConnectionString or calling OpenConnection throws until a
            // real type is assigned.
            ConnectionType = ConnectionType.None;
            // The string members start empty rather than null so that GetConnectionString can call
            // DataSource.IndexOf and Sys.Contains without null checks.
            DataSource = string.Empty;
            InitialCatalog = string.Empty;
            Schema = string.Empty;
            IntegratedSecurity = false;
            PersistSecurityInfo = false;
            Login = string.Empty;
            Password = string.Empty;
            Sys = string.Empty;
            DSN = string.Empty;
            // Must never be null: ClearConnectionParams, Clone, CompareTo and GetConnectionString
            // all use it without checking.
            SpecificParameters = new SerializableDictionary<string, string>();
        }

        /// <summary>
        ///     Gets or sets the type of connection.
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        ///     Gets or sets the data source.
        /// </summary>
        public string DataSource { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether integrated security is used for authentication.
        /// </summary>
        public bool IntegratedSecurity { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether sensitive information is retained after the connection is opened.
        /// </summary>
        public bool PersistSecurityInfo { get; set; }

        /// <summary>
        ///     Gets or sets the login username for accessing the database.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        ///     Gets or sets the schema to be used.
        /// </summary>
        public string Schema { get; set; }

        /// <summary>
        ///     Gets or sets the password for accessing the database.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        ///     Writes the password to the XML only when the user chose to save it.
        /// </summary>
        public bool ShouldSerializePassword()
        {
            // XmlSerializer calls this for the Password property, so a model saved with
            // PersistSecurityInfo false reloads with the constructor's empty password.
            return PersistSecurityInfo;
        }

        /// <summary>
        ///     Gets or sets the initial catalog(database) to be used.
        /// </summary>
        public string InitialCatalog { get; set; }

        /// <summary>
        ///     Gets or sets the Sys.
        /// </summary>
        public string Sys { get; set; }

        /// <summary>
        ///     Gets or sets the Data Source Name.
        /// </summary>
        public string DSN { get; set; }

        /// <summary>
        ///     Gets or sets the connection string.
        /// </summary>
        [XmlIgnore]
        public string ConnectionString
        {
            // Rebuilt on every read, so it always reflects the current field values.
            get { return GetConnectionString(); }

            set
            {
                // A null or empty string resets the parameters and closes any open connection
                // instead of being parsed.
                if (!string.IsNullOrEmpty(value))
                {
                    // Parsing never changes ConnectionType; only the fields matched by key are
                    // overwritten.
                    ApplyConnectionString(value);
                }
                else
                {
                    ClearConnectionParams();
                }
            }
        }

        /// <summary>
        ///     Gets or sets the specific connection parameters.
        /// </summary>
        [XmlIgnore]
        public SerializableDictionary<string, string> SpecificParameters { get; set; }

        /// <summary>
        ///     Gets the database connection.
        /// </summary>
        [XmlIgnore]
        public IDbConnection Connection
        {
            get { return _connection; }
            private set { _connection = value; }
        }

        /// <summary>
        ///     Opens the database connection.
        /// </summary>
        public virtual void OpenConnection()
        {
            // Guards against reaching the switch with an unset type, which the default branch
            // would also reject.
            if (ConnectionType == ConnectionType.None)
            {
                throw new ArgumentException("Connection type is wrong");
            }

            switch (ConnectionType)
            {
                case ConnectionType.Oracle:

                    // Oracle goes through OLE DB, and its string names the OraOLEDB provider.
                    Connection = new OleDbConnection(ConnectionString);
                    break;

                case ConnectionType.SqlServer:
                    Connection = new SqlConnection(ConnectionString);
                    break;

                // Same client as SqlServer, but its connection string leaves out Initial Catalog.
                case ConnectionType.SqlServerDBList:
                    Connection = new SqlConnection(ConnectionString);
                    break;

                case ConnectionType.DSN:
                    // DSN and MySQL both use ODBC; they differ only in how the connection string
                    // is built.
                    Connection = new OdbcConnection(ConnectionString);
                    break;

                case ConnectionType.MySQL:
                    Connection = new OdbcConnection(ConnectionString);
                    break;

                default:
                    throw new ArgumentException("Connection type is not supported");
            }

            // The ConnectionString getter runs before this point, so a bad type fails before any
            // connection object is created.
            Connection.Open();
        }

        /// <summary>
        ///     Closes the database connection.
        /// </summary>
        public void CloseConnection()
        {
            if (Connection != null)
            {
                Connection.Close();
            }
        }

        /// <summary>
        ///     Clears the connection parameters.
        /// </summary>
        private void ClearConnectionParams()
        {
            // Schema and DSN are left as they are.
            ConnectionType = ConnectionType.None;
            DataSource = string.Empty;
            IntegratedSecurity = false;
            PersistSecurityInfo = false;
            Login = string.Empty;
            Password = string.Empty;
            Sys = string.Empty;
            SpecificParameters.Clear();
            InitialCatalog = string.Empty;
            // Closing follows the reset because the open connection no longer matches the cleared
            // parameters.
            CloseConnection();
        }

        /// <summary>
        ///     Gets the connection string based on the current connection parameters.
        /// </summary>
        /// <returns>The connection string.</returns>
        private string GetConnectionString()
        {
            string connectString = string.Empty;

            if (ConnectionType == ConnectionType.None)
            {
                throw new ArgumentException("Connection type is not set");
            }

            switch (ConnectionType)
            {
                case ConnectionType.Oracle:
                    // Only the data source is set here; credentials, the DBA privilege and extra
                    // parameters are appended after the switch.
                    connectString = String.Format("Provider=OraOLEDB.Oracle;Data Source={0}",
                                                  DataSource);
                    break;

                case ConnectionType.SqlServer:
                    connectString = String.Format("Data Source={0};Integrated Security={1};Persist Security Info={2};Initial Catalog={3}",
                      DataSource, IntegratedSecurity, PersistSecurityInfo, InitialCatalog);
                    break;

                case ConnectionType.SqlServerDBList:
                    connectString = String.Format("Data Source={0};Integrated Security={1};Persist Security Info={2}",
                      DataSource, IntegratedSecurity, PersistSecurityInfo);
                    break;

                case ConnectionType.MySQL:
                  // A DataSource without a colon uses port 3306. With "db1:3307", the string gets
                  // Server=db1;Port=3307. Only the first two parts of the split are used.
                  if (DataSource.IndexOf(':') == -1)
                  {
                    connectString = "Driver={mySQL ODBC 5.1 Driver};Server=" + DataSource + ";Port=3306;Option=4;Database=" + InitialCatalog;
                  }
                  else
                  {
                    string[] res = DataSource.Split(':');
                    connectString = "Driver={mySQL ODBC 5.1 Driver};Server=" + res[0] + ";Port=" + res[1] + ";Option=4;Database=" + InitialCatalog;
                  }

                  break;

                case ConnectionType.DSN:
                  // Returns at once, so a DSN string gets no credentials, DBA privilege or extra
                  // parameters appended.
                  connectString = DSN.ToString();
                  return connectString;

                default:
                    throw new ArgumentException("Connection type is not supported");
            }

            // Credentials are added only without integrated security. For SqlServer with Login
            // "sa" and Password "x", this appends ";User ID=sa;Password=x". MySQL uses the ODBC
            // Uid and Pwd keys instead.
            if (!IntegratedSecurity)
            {
              if (ConnectionType == ConnectionType.MySQL)
              {
                connectString += string.Format(";Uid={0};Pwd={1}", Login, Password);
              }
              else
              {
                connectString += string.Format(";User ID={0};Password={1}",Login, Password);
              }
            }

            // "1" is checked first, so a Sys value containing both "1" and "2", such as "12", gets
            // sysdba.
            if (Sys.Contains("1"))
            {
                connectString += ";DBA Privilege=sysdba";
            }
            else if (Sys.Contains("2"))
            {
                connectString += ";DBA Privilege=sysoper";
            }

            // Extra key/value pairs come last, each written as ";key=value".
            foreach (KeyValuePair<string, string> parameter in SpecificParameters)
            {
                connectString += string.Format(";{0}={1}", parameter.Key, parameter.Value);
            }

            return connectString;
        }

        /// <summary>
        ///     Applies the specified connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <exception cref="ArgumentNullException">connectionString</exception>
        private void ApplyConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            // Each segment is split at its first '=' only, so a value that itself contains '='
            // stays whole. Segments with no '=' are skipped.
            string[] parameterLine = connectionString.Split(';');
            foreach (string[] message in parameterLine.Select(s => s.Split(new[] { '=' }, 2)))
            {
                if (message.Length < 2)
                {
                    continue;
                }

                // Keys must match exactly and case-sensitively. Any other key, including the MySQL
                // Server, Port and Uid keys, lands in SpecificParameters. For example, "Data
                // Source=srv;Timeout=30" sets DataSource to "srv" and
                // SpecificParameters["Timeout"] to "30".
                switch (message[0])
                {
                    case "Data Source":
                        DataSource = message[1];
                        break;

                    case "Integrated Security":
                        // Convert.ToBoolean accepts "True" or "False" in any letter case, which
                        // matches the way String.Format writes booleans in GetConnectionString.
                        // Any other text throws FormatException.
                        IntegratedSecurity = Convert.ToBoolean(message[1]);
                        break;

                    case "Persist Security Info":
                        PersistSecurityInfo = Convert.ToBoolean(message[1]);
                        break;

                    case "Initial Catalog":
                        InitialCatalog = message[1];
                        break;

                    case "User ID":
                        Login = message[1];
                        break;

                    case "Password":
                        Password = message[1];
                        break;

                    default:
                        SpecificParameters[message[0]] = message[1];
                        break;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When called from the finalizer (disposing false), the connection is not touched, because
        /// it may already have been finalized itself.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    CloseConnection();
                }

                disposed = true;
            }
        }

        ~ConnectionModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Clone an instance.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The connection reference is copied, not reopened, so closing it through either
            // instance closes it for both.
            var returnVal = new ConnectionModel
            {
                Connection = Connection,
                ConnectionType = ConnectionType,
                DataSource = DataSource,
                InitialCatalog = InitialCatalog,
                IntegratedSecurity = IntegratedSecurity,
                Login = Login,
                DSN = DSN,
                Password = Password,
                Schema = Schema,
                Sys = Sys,
                PersistSecurityInfo = PersistSecurityInfo
            };

            foreach (var keypair in this.SpecificParameters)
            {
                // Adds to the new instance's own dictionary, which its constructor created, so the
                // two dictionaries stay separate.
                returnVal.SpecificParameters.Add(keypair.Key, keypair.Value);
            }

            return returnVal;
        }

        /// <summary>
        /// Compare two instance.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public int CompareTo(object o)
        {
            // Works as an equality test rather than an ordering: -1 if the argument is not a
            // ConnectionModel, 1 on any difference, 0 when the compared values all match.
            ConnectionModel targetModel = o as ConnectionModel;
            if (targetModel == null)
            {
                return -1;
            }

            // Matching counts plus every key of this model found with an equal value means both
            // dictionaries hold the same entries.
            if (targetModel.SpecificParameters.Count != this.SpecificParameters.Count)
            {
                return 1;
            }

            foreach (var sKey in this.SpecificParameters.Keys)
            {
                if (!targetModel.SpecificParameters.ContainsKey(sKey)
                    || targetModel.SpecificParameters[sKey] != this.SpecificParameters[sKey])
                {
                    return 1;
                }
            }

            // The connection is compared by reference and the strings by value. Schema and DSN are
            // not compared, so models that differ only in those return 0.
            if (targetModel.Connection != this.Connection
                || targetModel.ConnectionType != this.ConnectionType
                || targetModel.DataSource != this.DataSource
                || targetModel.InitialCatalog != this.InitialCatalog
                || targetModel.IntegratedSecurity != this.IntegratedSecurity
                || targetModel.Login != this.Login
                || targetModel.Password != this.Password
                || targetModel.Sys != this.Sys
                || targetModel.PersistSecurityInfo != this.PersistSecurityInfo)
            {
                return 1;
            }

            return 0;
        }
    }
}
