using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.Non_Generated_ViewModels
{
    /// <summary>
    /// The import choice for one data type, together with the options that type allows.
    /// </summary>
    public class ImportOptionRecordViewModel : BaseImportCenterPropertyChangedClass
    {
        private ImportOptionEnum _importOption;
        private IDictionary<ImportOptionEnum, bool> _optionsPerType;

        /// <summary>
        /// Gets or sets the type of import datum
        /// </summary>
        public ImportDataTypeEnum ImportDataType { get; set; }

        /// <summary>
        /// Gets or sets the selection for this datatype's import option
        /// </summary>
        public ImportOptionEnum ImportOption
        {
            get { return _importOption; }
            set
            {
                _importOption = value;
                OnPropertyChanged("ImportOption");
            }
        }

        /// <summary>
        /// Gets the collection for all options and whether or not they should be active/selectable
        /// </summary>
        public IDictionary<ImportOptionEnum, bool> OptionsPerType
        {
            get
            {
                if (_optionsPerType == null)
                {
                    _optionsPerType = new Dictionary<ImportOptionEnum, bool>();
                }

                return _optionsPerType;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportOptionRecordViewModel"/> class
        /// </summary>
        public ImportOptionRecordViewModel(ImportDataTypeEnum type, ImportOptionEnum option)
        {
            ImportDataType = type;
            // The initial option is not checked against OptionsPerType.
            ImportOption = option;

            // build a dictionary for which options are available for the data type
            foreach (ImportOptionEnum thisOption in System.Enum.GetValues(typeof(ImportOptionEnum)).Cast<ImportOptionEnum>())
            {
                switch (type)
                {
                    case ImportDataTypeEnum.GeneralInfo:
                        OptionsPerType.Add(thisOption, thisOption == ImportOptionEnum.DoNotImport || thisOption == ImportOptionEnum.OnlyAppendNew);
                        break;
                    case ImportDataTypeEnum.Projections:
                        OptionsPerType.Add(thisOption, (thisOption == ImportOptionEnum.ClearAllData || thisOption == ImportOptionEnum.DoNotImport || thisOption == ImportOptionEnum.OnlyAppendNew) ? true : false);
                        break;
                    case ImportDataTypeEnum.IdCodes:
                        OptionsPerType.Add(thisOption, thisOption == ImportOptionEnum.DoNotImport || thisOption == ImportOptionEnum.OnlyAppendNew);
                        break;
                    default:
                        OptionsPerType.Add(thisOption, true);
                        break;
                }
            }
        }
    }
}
