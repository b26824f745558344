/*
 * Row view model that adds an integer link level, read from the row's LinkLevel column, and
 * remembers the level it held before each change.
 */
using System.Data;
using PRIVARA.ViewModels.Flyout;

namespace PRIVARA.ViewModels.IncRec
{
    public class IncRecDataRowViewModel : CaseDataRowViewModel
    {
        public const string LinkLevelPropertyName = nameof(LinkLevel);

        private int _linkLevel;

        public IncRecDataRowViewModel(DataRow row) : base(row, "Case Name", "Classification", "caseId", "FilteredOut")
        {
            LinkLevel = IncRecHelper.GetInt(row[LinkLevelPropertyName]);
        }

        public int LastLinkLevel { get; set; }

        public int LinkLevel
        {
            get => _linkLevel;
            set
            {
                // After construction LastLinkLevel is 0, since the first set copies the unset
                // field.
                LastLinkLevel = _linkLevel;
                _linkLevel = value;
                OnPropertyChanged(nameof(LinkLevel));
            }
        }
    }
}
