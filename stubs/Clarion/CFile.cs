// Stands in for the Clarion.NET runtime: CFile (a Clarion FILE), CKey (one of its keys) and the
// PROP property numbers. The TopSpeed file driver is not here, so a file never opens: OPEN sets
// ERRORCODE 2 (File Not Found) when the named file is missing and 90 (File System Error) when it
// is there but cannot be read; SET and NEXT then set 37 (File Not Open).
using System.Collections.Generic;

namespace Clarion
{
    public enum PROP
    {
        Name = 29462,
        PREFIX
    }

    public class CKey
    {
        public readonly CFile File;
        public CKey(CFile file) { File = file; }
    }

    public class CFile
    {
        private readonly Dictionary<PROP, string> props = new Dictionary<PROP, string>();

        public string this[PROP prop]
        {
            get { string v; return props.TryGetValue(prop, out v) ? v : ""; }
            set { props[prop] = value; }
        }

        internal void Open()
        {
            string name = this[PROP.Name];
            if (name == "" || !System.IO.File.Exists(name)) RTLProcs.SetError(2, "File Not Found");
            else RTLProcs.SetError(90, "File System Error");
        }

        internal void Close() { RTLProcs.ClearError(); }

        internal void Read() { RTLProcs.SetError(37, "File Not Open"); }
    }
}
