/*
 * Holds the user's current import choices: project, scenario, unit, id code, format options, file
 * name and flags, each one picked from the lists that UnitIdCodeObject carries. Project, Scenario
 * and FileName raise change notifications, while the other properties are plain storage.
 */
namespace PRIVARA.ViewModels
{
    public class SelectedImportSettings : BaseImportCenterPropertyChangedClass
    {
        #region Fields
        private readonly ImportCenterViewModel _parent;
        private Project _project;
        private Scenario _scenario;
        private string _fileName;
        #endregion

        #region Constructor
        /// <summary>
        /// The parent may be null, as MappingInfo passes when it creates a default instance.
        /// </summary>
        public SelectedImportSettings(ImportCenterViewModel parent)
        {
            _parent = parent;
        }

        #endregion

        #region Properties
        public Project Project
        {
            get { return _project; }
            set
            {
                // Comparison is by reference, so a different Project object with equal fields
                // still counts as a change.
                if (_project == value) return;
                _project = value;
                OnPropertyChanged("Project");
            }
        }

        public Scenario Scenario
        {
            get { return _scenario; }
            set
            {
                if (_scenario == value) return;
                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        public Units Units { get; set; }

        public IdCode IdCode { get; set; }

        public IdCode DateForm { get; set; }

        public IdCode NumForm { get; set; }

        public IdCode EncForm { get; set; }

        public IdCode Seperator { get; set; }

        public IdCode HeaderRows { get; set; }

        public bool AddFound { get; set; }

        public bool AutoFit { get; set; }

        public string FileName
        {
            get { return _fileName; }
            // There is no equality check, so assigning the same name again still raises a
            // notification.
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public bool FromMyComputerSelected { get; set; }

        #endregion
    }
}
