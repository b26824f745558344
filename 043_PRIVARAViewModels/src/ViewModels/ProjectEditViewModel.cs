/*
 * Edits a project's properties for the parent ProjectPropertiesViewModel. Each setter keeps its
 * own copy and, only when the value differs from the parent's SelectedProject, writes it through
 * and marks that project's Status as Change, so SelectedProject must be non-null before any setter
 * runs. Discount values are shown as percentages but stored as fractions, and the parent's Loading
 * flag decides whether an incoming value is still a percentage. AnnualDiscountRates carries one
 * such rate with its own Status. None of these setters raise PropertyChanged.
 */
using System.Collections.ObjectModel;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.ViewModels
{
    public class ProjectEditViewModel : PhdBaseViewModel
    {
        private readonly ProjectPropertiesViewModel _parent;

        private CashAccrualEnum _cashAccural;
        private DiscountingTypeEnum _discounting;
        private EconomicBasisEnum _economicBasis;
        private string _label;
        private int _maxEcoYears;
        private int _numberOfDiscounts;
        private double _primaryDiscountFactor;
        private string _projectNote;
        private string _projectTitleBlock;

        /// <summary>
        /// Starts empty; the DiscountRates setter replaces it without notification.
        /// </summary>
        private ObservableCollection<AnnualDiscountRates> _discountrates =
            new ObservableCollection<AnnualDiscountRates>();

        /// <summary>
        /// The parent supplies both SelectedProject and the Loading flag; it is not checked for
        /// null here.
        /// </summary>
        public ProjectEditViewModel(ProjectPropertiesViewModel parent)
        {
            _parent = parent;
        }

        public CashAccrualEnum CashAccural
        {
            get { return _cashAccural; }
            set
            {
                _cashAccural = value;
                // Comparing before writing keeps a reload of the same value from marking the
                // project as changed.
                if (_parent.SelectedProject.CashAccural != value)
                {
                    _parent.SelectedProject.CashAccural = value;
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public DiscountingTypeEnum Discounting
        {
            get { return _discounting; }
            set
            {
                _discounting = value;
                if (_parent.SelectedProject.Discounting != value)
                {
                    _parent.SelectedProject.Discounting = value;
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public EconomicBasisEnum EconomicBasis
        {
            get { return _economicBasis; }
            set
            {
                _economicBasis = value;
                if (_parent.SelectedProject.EconomicBasis != value)
                {
                    _parent.SelectedProject.EconomicBasis = value;
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                if (_parent.SelectedProject.Label != value)
                {
                    _parent.SelectedProject.Label = value;
                    // Label is the only property that also notifies the parent, through
                    // UpdateProjectLabel, and only when the value actually differs.
                    _parent.UpdateProjectLabel(value);
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public int MaxEcoYears
        {
            get { return _maxEcoYears; }
            set
            {
                _maxEcoYears = value;
                if (_parent.SelectedProject.MaxEcoYears != value)
                {
                    _parent.SelectedProject.MaxEcoYears = value;
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public int NumberOfDiscounts
        {
            get { return _numberOfDiscounts; }
            set
            {
                _numberOfDiscounts = value;
                if (_parent.SelectedProject.NumberOfDiscounts != value)
                {
                    _parent.SelectedProject.NumberOfDiscounts = value;
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public double PrimaryDiscountFactor
        {
            // Always scaled by 100 whatever Loading is, so a stored 0.1 displays as 10.
            get { return _primaryDiscountFactor * 100; }
            set
            {
                // Inputs are taken as percentages while not loading, so 10 becomes 0.1 and 0.5
                // becomes 0.005. While loading, the stored fraction is taken as is.
                if (!_parent.Loading)
                {
                    value = value / 100;
                }

                _primaryDiscountFactor = value;

                // Any nonzero difference counts as a change, and the comparison uses the value
                // already converted to a fraction.
                if (System.Math.Abs(_parent.SelectedProject.PrimaryDiscountFactor - value) > 0)
                {
                    _parent.SelectedProject.PrimaryDiscountFactor = value;
                    _parent.SelectedProject.Status = RecordStatus.Change;
                }
            }
        }

        public string ProjectNote
        {
            get { return _projectNote; }
            set
            {
                _projectNote = value;
                if (_parent.SelectedProject.ProjectNote == value) return;
                _parent.SelectedProject.ProjectNote = value;
                _parent.SelectedProject.Status = RecordStatus.Change;
            }
        }

        public string ProjectReportNote
        {
            get { return _projectTitleBlock; }
            set
            {
                _projectTitleBlock = value;
                // Same early-return form as ProjectNote; the backing field for this property is
                // _projectTitleBlock.
                if (_parent.SelectedProject.ProjectReportNote == value) return;
                _parent.SelectedProject.ProjectReportNote = value;
                _parent.SelectedProject.Status = RecordStatus.Change;
            }
        }

        public ObservableCollection<AnnualDiscountRates> DiscountRates
        {
            get { return _discountrates; }
            set { _discountrates = value; }
        }
    }

    /// <summary>
    /// One discount rate row; it shares the parent's Loading flag for its percentage conversion and
    /// tracks its own Status rather than the project's.
    /// </summary>
    public class AnnualDiscountRates : PhdBaseViewModel {
        private readonly ProjectPropertiesViewModel _parent;
        private double _value;

        public AnnualDiscountRates(ProjectPropertiesViewModel parent) {
            _parent = parent;
        }

        public char Pw { get; set; }

        public double Value
        {
            get
            {
                // Unlike PrimaryDiscountFactor, this getter also depends on Loading: a stored 0.08
                // reads 0.08 while loading and 8 otherwise.
                if (_parent.Loading) return _value;
                return _value * 100;
            }
            set
            {
                // Same rule as PrimaryDiscountFactor: 8 becomes 0.08 when not loading.
                if (!_parent.Loading)
                {
                    value = value / 100;
                }

                _value = value;

                // Status becomes Change on every assignment, including during loading and when the
                // value is the same.
                Status = RecordStatus.Change;
            }
        }

        public RecordStatus Status { get; set; }
    }
}
