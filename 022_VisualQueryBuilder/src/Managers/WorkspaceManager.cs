/*
 * Saves and restores the query builder's state, which is the first designer canvas and the query
 * text, through binary serialization. A Workspace takes its values from the live interface when it
 * is built, and stores them under the keys "Designer" and "SQL". DeSerializeObject reads a file
 * through WorkspaceBinder and writes both values back into the interface.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Controls;
using VisualQueryBuilder.DesignerItems;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder.Managers
{
    [Serializable()]
    public class Workspace : ISerializable
    {
        public DesignerCanvas Designer { get; set; }
        public string SQL { get; set; }


        /// <summary>
        /// Takes a snapshot of the live interface; First() throws if _dc has no canvas.
        /// </summary>
        public Workspace()
        {
            Designer = UcVisualQueryBuilder._dc.First();
            SQL = GlobalAccess.MainUserInterface.queryText.Text;
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Designer", Designer);
            info.AddValue("SQL", SQL);
        }

        /// <summary>
        /// Keys must match those in GetObjectData, or files saved under other keys fail to load.
        /// </summary>
        public Workspace(SerializationInfo info, StreamingContext context)
        {
            Designer = (DesignerCanvas)info.GetValue("Designer", typeof(DesignerCanvas));
            SQL = (string)info.GetValue("SQL", typeof(string));
        }

        #endregion ISerializable Members
    }

    /// <summary>
    /// Lets a workspace file name only the types a workspace holds.
    /// </summary>
    internal sealed class WorkspaceBinder : SerializationBinder
    {
        /// <summary>
        /// Ignores assemblyName and matches full type names; any other type in the stream throws
        /// and stops the load.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(Workspace).FullName) return typeof(Workspace);
            if (typeName == typeof(DesignerCanvas).FullName) return typeof(DesignerCanvas);
            throw new SerializationException("A workspace file cannot hold " + typeName);
        }
    }

    public class WorkspaceManager
    {
        public void SerializeObject(string filename)
        {
        }

        public void DeSerializeObject(string filename)
        {
            Workspace ws;
            Stream stream = File.Open(filename, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter { Binder = new WorkspaceBinder() };
            ws = (Workspace)formatter.Deserialize(stream);
            stream.Close();

            // Replaces slot 0, the canvas that Workspace() reads via First().
            UcVisualQueryBuilder._dc[0] = ws.Designer;
            GlobalAccess.MainUserInterface.queryText.Text = ws.SQL;
            
        }
    }
}
