namespace PRIVARA.ViewModels {
    using System.Collections.ObjectModel;
    using PRIVARA.Common;

    /// <summary>
    /// Layout class used for mapping old to new fields. I.e. EconVariables mapping to NewPWC.
    /// </summary>
    public class Layout : BaseImportCenterPropertyChangedClass {
        /// <summary>
        /// Gets or sets current layout id.
        /// </summary>
        public int LayoutId { get; set; }

        /// <summary>
        /// Gets or sets layout label.
        /// This field is used for Map Templates. This is the Name of the Template.
        /// </summary>
        public string Label {
            get { return _label; }
            set {
                _label = value;
                this.OnPropertyChanged(nameof(this.Label));
            }
        }

        /// <summary>
        /// Gets or sets custom map list.
        /// Contains a list of fields to map from and to.
        /// </summary>
        public ObservableCollection<CustomMap> CustomMapList {
            get { return _customMapList; }
            set {
                _customMapList = value;
                this.OnPropertyChanged(nameof(this.CustomMapList));
            }
        }

        /// <summary>
        /// Enumeration of the record status.
        /// </summary>
        public RecordStatus Status {
            get { return _status; }
            set {
                _status = value;
                this.OnPropertyChanged(nameof(this.Status));
                // IsDirty is derived from Status, so bindings to IsDirty must be told whenever
                // Status changes.
                this.OnPropertyChanged(nameof(this.IsDirty));
            }
        }

        /// <summary>
        /// Gets or sets dirty flag for the Layout record.
        /// </summary>
        public bool IsDirty {
            // A New record always counts as dirty, since it still has to be saved for the first
            // time.
            get { return Status == RecordStatus.Change || Status == RecordStatus.Insert; }
            set {
                // A New record keeps its status here, so setting IsDirty to false cannot make it
                // Unchanged before it is saved; only setting Status directly leaves New.
                if (Status == RecordStatus.Insert) {
                    return;
                }
                if (value) {
                    Status = RecordStatus.Change;
                } else {
                    Status = RecordStatus.Clean;
                }
            }
        }

        /// <summary>
        /// Gets or sets customViewId.
        /// Used for a Layout from CustomViews.
        /// </summary>
        public int CustomViewId { get; set; }

        /// <summary>
        /// Gets or sets queryStr.
        /// Used for a Layout from CustomViews.
        /// </summary>
        public string QueryStr { get; set; }

        /// <summary>
        /// Gets or sets editorXml.
        /// Used for a Layout from CustomViews.
        /// </summary>
        public string EditorXml { get; set; }

        /// <summary>
        /// Gets or sets custom view label.
        /// Used for a Layout from CustomViews.
        /// </summary>
        public string CustomViewLabel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Layout"/> class.
        /// </summary>
        /// <param name="id">Layout id this is associated with.</param>
        /// <param name="label">Name of this Layout.</param>
        /// <param name="status">Status of the Layout.</param>
        /// <param name="mapList">optional map list.</param>
        public Layout(int id, string label, RecordStatus status, ObservableCollection<CustomMap> mapList = null) {
            this.LayoutId = id;
            this.Label = label;
            // Setting Status here raises the change notices during construction, before anything
            // is bound.
            this.Status = status;
            // A null map list becomes an empty collection, so CustomMapList is never null right
            // after construction.
            this.CustomMapList = mapList ?? new ObservableCollection<CustomMap>();
            // These fields are used only for layouts from custom views; other layouts keep zero
            // and empty strings.
            this.CustomViewId = 0;
            this.QueryStr = string.Empty;
            this.EditorXml = string.Empty;
            this.CustomViewLabel = string.Empty;
        }

        private string _label;
        private RecordStatus _status;
        private ObservableCollection<CustomMap> _customMapList;
    }
}
