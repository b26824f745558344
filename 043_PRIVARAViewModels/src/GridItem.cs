/*
 * Holds one editable row of a nested grid (its label, abbreviation, hurdle flag and child rows)
 * and is bound to the edit view model passed in. A new row gets a fresh GridId and Insert status,
 * and later assignments to Label, Abbr or ApplyHurdles mark it Change. Label values pass through
 * the view model's ValidateLabel before they are stored.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    public class GridItem
    {
        private string _label;
        private string _abbr;
        private bool _applyHurdles;

        public GridItem(CorpClassificationsEditViewModel viewModel)
        {
            ViewModel = viewModel;
            GridName = string.Empty;
            GridId = System.Guid.NewGuid();
            DisplayStyle = string.Empty;
            Id = 0;
            _label = string.Empty;
            _abbr = string.Empty;
            InUse = false;
            // Goes through the property setter, which sets Status to Change.
            ApplyHurdles = false;
            SortNumber = 0;
            // Must follow the ApplyHurdles assignment, or a new row would start as Change instead
            // of Insert.
            Status = RecordStatus.Insert;
            Children = new ObservableCollection<GridItem>();
        }

        /// <summary>
        /// The name of the grid
        /// </summary>
        public string GridName { get; set; }
        
        /// <summary>
        /// Unique identifier of the grid
        /// </summary>
        public System.Guid GridId { get; set; }

        public string DisplayStyle { get; set; }

        /// <summary>
        /// The Slot ID - this will be 0 for new grids
        /// </summary>
        public int Id { get; set; }

        public string Label 
        { 
            get => _label;
            set
            {
                // Stores whatever ValidateLabel returns, which may differ from value, and marks
                // the row Change even if validation gives back the old text.
                if (_label!=value)
                {
                    _label = ViewModel.ValidateLabel(this, value);
                    Status = RecordStatus.Change;
                }
            }
        }


        public string Abbr 
        { 
            get=>_abbr;
            set
            {
                // There is no equality check, so assigning the same abbreviation still marks the
                // row changed.
                _abbr = value;
                Status = RecordStatus.Change;
            }
        }

        public bool InUse { get; set; }

        public int SortNumber { get; set; }

 

        public bool ApplyHurdles 
        { 
            get=>_applyHurdles; 
            set 
            { 
                _applyHurdles = value;
                Status = RecordStatus.Change;
            }
        }

        public RecordStatus Status { get; set; }

        public ObservableCollection<GridItem> Children { get; private set; }

        public CorpClassificationsEditViewModel ViewModel { get; private set; }
    }
}
