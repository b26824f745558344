namespace PRIVARA.ViewModels {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Source Structure containing Tables and Fields from an export.
    /// </summary>
    public class SourceStructureObject : BaseImportCenterPropertyChangedClass {
        /// <summary>
        /// List of source table names loaded from an Import.
        /// </summary>
        public List<string> SourceTableList {
            get { return _sourceTableList; }
            set {
                // The setter replaces the whole list and raises a change notice, but editing the
                // list in place raises none, so the screen only sees a new list.
                _sourceTableList = value;
                this.OnPropertyChanged(nameof(this.SourceTableList));
            }
        }

        /// <summary>
        /// List of Source Fields loaded from a Partial Import.
        /// </summary>
        public ObservableCollection<SourceMap> SourceMapList {
            get { return _sourceMapList; }
            set {
                // Replacing the collection raises a notice for the property; adds and removes
                // inside it are reported by the collection itself.
                _sourceMapList = value;
                this.OnPropertyChanged(nameof(this.SourceMapList));
            }
        }

        /// <summary>
        /// Both fields start as empty collections, so bindings never see null unless a caller
        /// assigns one.
        /// </summary>
        private List<string> _sourceTableList = new List<string>();
        private ObservableCollection<SourceMap> _sourceMapList = new ObservableCollection<SourceMap>();
    }
}
