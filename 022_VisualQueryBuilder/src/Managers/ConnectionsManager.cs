/*
 * Keeps an ordered list of ConnectionModel entries that is saved to and loaded from an XML file
 * with XmlSerializer, where the end of the list stands for the most recent connection.
 * AddConnection and the LastConnection setter both put an entry at the end after dropping earlier
 * matches, so LastConnection reads back whatever was added last. Save logs and swallows failures,
 * while Load and FromFile let file and XML errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VisualQueryBuilder.Controls;
using VisualQueryBuilder.Model;
using System.Diagnostics;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Windows;
using System.Data.SqlClient;

namespace VisualQueryBuilder.Managers
{
    public class ConnectionsManager
    {
        #region Fields

        private List<ConnectionModel> _connections = new List<ConnectionModel>();

        #endregion

        #region Properties

        public List<ConnectionModel> Connections
        {
            get
            {
                return _connections;
            }
        }

        public ConnectionModel LastConnection
        {
            get 
            {
                if (_connections.Count == 0)
                    return null;
                // Returns the result of Clone on the last entry rather than the stored instance;
                // an empty list gives null.
                return _connections.Last().Clone() as ConnectionModel; 
            }
            set 
            {
                // Removing first and then re-adding moves a known entry to the end instead of
                // duplicating it; the lookup uses the model's equality.
                if (_connections.IndexOf(value) != -1)
                    _connections.Remove(value);
                _connections.Add(value); 
            }
        }

        #endregion

        #region Methods

        public void Save(string filename)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the whole list is rewritten each
                // time.
                using (FileStream fs = File.Open(filename, FileMode.Create))
                {
                    XmlSerializer xml = new XmlSerializer(typeof(List<ConnectionModel>));
                    xml.Serialize(fs, _connections);
                }
                LogManager.Write("Connection.xml serialized successfully!", TraceEventType.Information, 0);
            }
            catch (Exception e)
            {                
                LogManager.Write("An error occured while connection.xml serialization.", TraceEventType.Error, 0);
                LogManager.Write(e, TraceEventType.Error, 0);
            }         
        }

        public void Load(string filename)
        {

            using (FileStream fs = File.Open(filename, FileMode.Open))
            {
                XmlSerializer xml = new XmlSerializer(typeof(List<ConnectionModel>));
                _connections = xml.Deserialize(fs) as List<ConnectionModel>;
            }
        }

        public static ConnectionsManager FromFile(string filename)
        {
            ConnectionsManager manager = new ConnectionsManager();
            manager.Load(filename);
            return manager;
        }

        public void AddConnection(ConnectionModel mdl)
        {
            try
            {
                // Entries count as the same connection when DataSource and Login match after
                // trimming, ConnectionType matches and InitialCatalog matches exactly; for example
                // " srv" and "srv" collide if login, type and catalog agree.
                IEnumerable<ConnectionModel> similar = _connections
                    .Where(cm => cm.DataSource.Trim() == mdl.DataSource.Trim() &&
                        cm.Login.Trim() == mdl.Login.Trim() &&
                        cm.ConnectionType == mdl.ConnectionType &&
                        cm.InitialCatalog == mdl.InitialCatalog);

                if (similar.Count() > 0)
                    _connections.RemoveAll(cm => similar.Contains(cm));
                _connections.Add(mdl);
            }
            catch (Exception e)
            {
                // A null DataSource or Login throws inside the filter and ends here as a warning
                // dialog, with the list unchanged.
                MessagesManager.Create(MessageType.Warning, "Could not add the connection.\n\n"+e.Message);
            }
        }

        #endregion

    }
}
