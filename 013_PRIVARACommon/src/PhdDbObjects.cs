/*
 * Models a tree of servers, their databases, the databases' tables and the tables' columns for
 * display. Each level owns a list of the next level. That list is created empty on first read, so
 * getters never return null, and assigning a new list raises PropertyChanged. Version strings are
 * cut to their first three dot-separated parts. Display labels pass Label through
 * Constants.DatabasePrefix.RemovePhdFromName and append the version when one counts as set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace PRIVARA.Common
{
    public class PhdServerCl : INotifyPropertyChanged
    {
        private List<PhdDatabaseCl> _databases;

        public string Label { get; set; }
        public string Version { get; set; }

        private string _phdInstanceVersion;
        public string phdInstanceVersion
        {
            get { return _phdInstanceVersion; }
            set
            {
                string[] tmp = value.Split('.');
                if (tmp.Count() > 2) { _phdInstanceVersion = tmp[0] + "." + tmp[1] + "." + tmp[2]; }
                else { _phdInstanceVersion = value; }

                OnPropertyChanged("phdInstanceVersion");
                // DisplayLabel is computed from this value, so bound views are told it changed
                // too.
                OnPropertyChanged("DisplayLabel");
            }
        }
        public bool IntegratedSecurity { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public bool StorePassW { get; set; }

        public List<PhdDatabaseCl> Databases
        {
            get
            {
                // A list that was never set, or was set to null, reads back as a new empty list.
                // Adding items to it raises no PropertyChanged.
                if (_databases == null)
                {
                    _databases = new List<PhdDatabaseCl>();
                }
                return _databases;
            }
            set
            {
                _databases = value;
                OnPropertyChanged("Databases");
            }
        }

        /// <summary>
        /// Defaults to integrated security with empty credentials; StorePassW stays false.
        /// </summary>
        public PhdServerCl()
        {
            IntegratedSecurity = true;
            UserId = string.Empty;
            Password = string.Empty;
        }

        public string DisplayLabel { get
            {
                // "0", "-1" and "-2" count as no version, so only the label is shown. For "5.1.2"
                // the result is the label, a run of spaces, then "v5.1.2".
                if (string.IsNullOrEmpty(phdInstanceVersion) || phdInstanceVersion == "0" || phdInstanceVersion == "-1" || phdInstanceVersion == "-2")
                    return Constants.DatabasePrefix.RemovePhdFromName(Label);

                return Constants.DatabasePrefix.RemovePhdFromName(Label) + "       v" + phdInstanceVersion;
            } 
        }

        /// <summary>
        /// Gives the same text as DisplayLabel without any version suffix.
        /// </summary>
        public override string ToString()
        {
            return Constants.DatabasePrefix.RemovePhdFromName(Label);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Follows the same lazy-list and version-trimming rules as PhdServerCl. Only a null or empty
    /// Version hides the suffix here, so "0" shows as "v0".
    /// </summary>
    public class PhdDatabaseCl
    {
        public string Label { get; set; }
        public string DisplayLabel
        {
            get
            {
                if (string.IsNullOrEmpty(Version))
                    return Constants.DatabasePrefix.RemovePhdFromName(Label);

                return Constants.DatabasePrefix.RemovePhdFromName(Label) + "       v" + Version;
            }
        }
        private List<PhdTableCl> _tables;

        public List<PhdTableCl> Tables
        {
            get
            {
                if (_tables == null)
                {
                    _tables = new List<PhdTableCl>();
                }
                return _tables;
            }
            set
            {
                _tables = value;
                OnPropertyChanged("Tables");
            }
        }

        public override string ToString()
        {
            return Constants.DatabasePrefix.RemovePhdFromName(Label);
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            set
            {
                // Uses the same three-part trim as phdInstanceVersion. A null value throws here.
                string[] tmp = value.Split('.');
                if (tmp.Count() > 2) { _version = tmp[0] + "." + tmp[1] + "." + tmp[2]; }
                else { _version = value; }

                OnPropertyChanged("Version");
                OnPropertyChanged("DisplayLabel");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


    /// <summary>
    /// Of this table's members, only assigning Columns raises PropertyChanged; Schema, Label and
    /// Database change silently.
    /// </summary>
    public class PhdTableCl
    {

        private List<PhdTableColumnCl> _columns;
        public List<PhdTableColumnCl> Columns
        {
            get
            {
                if (_columns == null)
                {
                    _columns = new List<PhdTableColumnCl>();
                }
                return _columns;
            }
            set
            {
                _columns = value;
                OnPropertyChanged("Columns");
            }
        }

        public string Schema { get; set; }
        public string Label { get; set; }
        public string Database { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Leaf of the tree: one column with its position Seq and its Label.
    /// </summary>
    public class PhdTableColumnCl
    {

        public int Seq { get; set; }
        public string Label { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
