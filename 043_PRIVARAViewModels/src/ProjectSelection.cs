/*
 * Holds one project's label, note and start date for binding and tracks whether the project was
 * edited. Each field setter marks Status as Change when it overwrites a value that was already
 * set, unless the project is pending insert. It then raises PropertyChanged with the name that
 * CallerMemberName supplies. A first assignment, from null or from a date not after
 * CurrentUser.DefaultDate, leaves Status alone, so filling a fresh object does not flag it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    public class ProjectSelection : INotifyPropertyChanged
    {
        private string _projectLabel;
        private string _projectNote;
        private DateTime _startDate;
        private RecordStatus _status;

        public int ProjectId { get; set; }

        public string ProjectLabel
        {
            get { return _projectLabel; }
            set
            {
                // Example: null to "North" leaves Status as it is; "North" to "South" turns Clean
                // into Change. Assigning the same value again still counts as a change.
                bool call = _projectLabel != null;
                _projectLabel = value;
                if (call && Status != RecordStatus.Insert)
                {
                    Status = RecordStatus.Change;
                }

                OnPropertyChanged();
            }
        }

        public string ProjectNote
        {
            get { return _projectNote; }
            set
            {
                bool call = _projectNote != null;
                _projectNote = value;
                if (call && Status != RecordStatus.Insert)
                {
                    Status = RecordStatus.Change;
                }

                OnPropertyChanged();
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                // A start date counts as already set only when it is later than
                // CurrentUser.DefaultDate.
                bool call = _startDate > CurrentUser.DefaultDate;
                _startDate = value;
                if (call && Status != RecordStatus.Insert)
                {
                    Status = RecordStatus.Change;
                }

                OnPropertyChanged();
            }
        }

        public RecordStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
