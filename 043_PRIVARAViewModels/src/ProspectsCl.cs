/*
 * Exposes one prospect series record, a ProspectsStruc, as bindable properties that write into the
 * record and raise PropertyChanged by literal name. SuccessCaseLabel, DryHoleLabel and the two
 * enabled flags live in this class, not in the record. The series' spacing and granularity sit in
 * a ProjectTiming value inside the record. Spacing, Granularity and Timing each raise the
 * notifications for all of these views of that data, dotted names included, so bindings to any of
 * them refresh together.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.ViewModels
{
    public class ProspectsCl : PhdBaseViewModel
    {
        private ProspectsStruc _workStruc;
        private bool _isLateralLengthEnabled;
        private bool _isProppantEnabled;
        private string _successCaseLabel;
        private string _dryHoleLabel;

        /// <summary>
        /// Sets up a new record with spacing 30 at months granularity and with lateral length and
        /// proppant of 1.0. _workStruc is assigned first because the Timing, LateralLength and
        /// Proppant setters write into it.
        /// </summary>
        public void PropsectsCl()
        {
            _workStruc = new ProspectsStruc();
            Timing = new ProjectTiming
            {
                Spacing = 30,
                Granularity = ProspectOffsetTypeEnum.months
            };
            LateralLength = 1.0;
            Proppant = 1.0;
        }

        public string Label
        {
            get
            {
                // Reading has a side effect: an empty label is replaced in the record by the
                // default text, and no change notification is raised.
                if (string.IsNullOrEmpty(_workStruc.Label))
                {
                    _workStruc.Label = @"New Series";
                }
                return _workStruc.Label;
            }
            set
            {
                _workStruc.Label = value;
                OnPropertyChanged("Label");
            }
        }

        public DateTime SeriesStartDate
        {
            get { return _workStruc.SeriesStartDate; }
            set 
            { 
                _workStruc.SeriesStartDate = value;
                OnPropertyChanged("SeriesStartDate");
            }
        }

        public int TotalCases
        {
            get { return _workStruc.TotalCases; }
            set
            {
                _workStruc.TotalCases = value;
                OnPropertyChanged("TotalCases");
            }
        }

        public int Spacing
        {
            // Reads through the copy that Timing returns, but writes into the record's Timing
            // directly, because changing a member of that copy would not reach the record.
            get{ return Timing.Spacing;}
            set
            {
                _workStruc.Timing.Spacing = value;
                OnPropertyChanged("Spacing");
                OnPropertyChanged("Timing");
                OnPropertyChanged("Timing.Spacing");
            }
        }

        public int Granularity
        {
            // Exposes the enum as its underlying int. The setter casts any int back without
            // checking that it names a defined member.
            get { return (int) Timing.Granularity;}
            set
            {
                _workStruc.Timing.Granularity = (ProspectOffsetTypeEnum) value;
                OnPropertyChanged("Granularity");
                OnPropertyChanged("Timing");
                OnPropertyChanged("Timing.Granularity");
            }
        }

        public ProjectTiming Timing
        {
            get { return _workStruc.Timing; }
            set
            {
                // Replacing the whole value can change both members, so all five names are raised.
                _workStruc.Timing = value;
                OnPropertyChanged("Timing");
                OnPropertyChanged("Timing.Granularity");
                OnPropertyChanged("Timing.Spacing");
                OnPropertyChanged("Granularity");
                OnPropertyChanged("Spacing");
            }
        }

        public int SuccessCase
        {
            get
            {
                return _workStruc.SuccessCase;
                
            }
            set
            {
                _workStruc.SuccessCase = value;
                OnPropertyChanged("SuccessCase");
            }
        }

        public string SuccessCaseLabel
        {
            get { return _successCaseLabel; }
            set
            {
                _successCaseLabel = value;
                OnPropertyChanged("SuccessCaseLabel");
            }
        }

        public int DryHoleCount
        {
            get { return _workStruc.DryHoleCount; }
            set
            {
                _workStruc.DryHoleCount = value;
                OnPropertyChanged("DryHoleCount");
            }
        }

        public int DryHole
        {
            get { return _workStruc.DryHole; }
            set
            {
                _workStruc.DryHole = value;
                OnPropertyChanged("DryHole");
            }
        }

        public string DryHoleLabel
        {
            get { return _dryHoleLabel; }
            set
            {
                _dryHoleLabel = value;
                OnPropertyChanged("DryHoleLabel");
            }
        }

        public double LateralLength
        {
            get { return _workStruc.LateralLength; }
            set
            {
                _workStruc.LateralLength = value;
                OnPropertyChanged("LateralLength");
            }
        }

        public double Proppant
        {
            get { return _workStruc.Proppant; }
            set
            {
                _workStruc.Proppant = value;
                OnPropertyChanged("Proppant");
            }
        }

        public bool IsLateralLengthEnabled
        {
            get { return _isLateralLengthEnabled; }
            set
            {
                _isLateralLengthEnabled = value;
                OnPropertyChanged("IsLateralLengthEnabled");
            }
        }

        public bool IsProppantEnabled
        {
            get { return _isProppantEnabled; }
            set
            {
                _isProppantEnabled = value;
                OnPropertyChanged("IsProppantEnabled");
            }
        }
    }

    /// <summary>
    /// A value type, so each read of Timing yields a copy. Its members are changed through Spacing
    /// or Granularity, or by assigning a whole new value to Timing.
    /// </summary>
    public struct ProjectTiming
    {
        public int Spacing { get; set; }
        public ProspectOffsetTypeEnum Granularity { get; set; }
    }
}
