/*
 * Wraps one output-table record for a selectable list, exposing its assigned flag and label as
 * bindable properties and remembering the flag's value at construction. IsModified compares the
 * current flag with that snapshot, so toggling the flag twice reports unmodified again.
 */
using PRIVARA.PhdSql.Tables.Rpt;

namespace PRIVARA.ViewModels.Reports
{
    public class OutputTableOptionViewModel : PhdBaseViewModel, ISelectable
    {
        private readonly OutputTablesStruc _struc;
        private readonly bool _originalSelection;

        public OutputTableOptionViewModel(OutputTablesStruc struc)
        {
            _struc = struc;
            // The snapshot is taken after _struc is set, since IsSelection reads from it.
            _originalSelection = IsSelection;
        }

        public bool IsSelection
        {
            get { return _struc.IsAssigned; }
            set
            {
                _struc.IsAssigned = value;
                OnPropertyChanged("IsSelection");
            }
        }

        public bool IsModified
        {
            get { return _originalSelection != IsSelection; }
        }

        public string Text
        {
            get { return _struc.Label; }
            set
            {
                _struc.Label = value;
                OnPropertyChanged("Text");
            }
        }

        public bool IsRequired
        {
            get { return _struc.IsRequired; }
        }
    }
}
