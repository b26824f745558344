/*
 * View model for the list of wellbore completion records of the current case. The constructor
 * loads the records into WorkList through WorkStruct, expands the first few rows, subscribes to
 * "Case_Changed" so the list reloads when the case changes, and builds the commands and combo-box
 * option lists. Adding a record puts a new structure into the current case's wellbore list and a
 * row wrapping it into WorkList, then marks the case changed. Dispose and the finalizer clear the
 * current case's wellbore data, detach the case-change handler and dispose WorkStruct.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using PRIVARA.Core;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.CaseList;
using System.Windows;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    public class WellboreCompletionViewModel :PhdBaseViewModel<WellboreCompletionCl>
    {
        #region Private Property Backers

        /// <summary>
        /// Row count used by the initial expand rule: with at least this many records only the
        /// first this many rows expand; with fewer, every row expands.
        /// </summary>
        private int _intNumExpanded = 5;
        private bool _recordsAreExpanded;
        private localEventCl _lclEvent;
        /// <summary>
        /// Held in a field so the same delegate registered with _lclEvent can be released on
        /// dispose.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanged;
        private IList<wbCompOption> _wellStatuses;
        private IList<wbCompOption> _datumValues;
        private IList<wbCompOption> _holeDirections;
        private bool _isCompact;
        #endregion

        #region Constructors
        /// <summary>
        /// With load false nothing is loaded, no event is subscribed, and the commands and option
        /// lists stay null.
        /// </summary>
        public WellboreCompletionViewModel(bool load = true)
        {
            WorkStruct = new WellboreCompletionCl(this);
            if (load)
            {
                MouseManager.StartTransaction();
                MouseManager.SetCursor(true);
                RecordsAreExpanded = false;
                WorkStruct.LoadList(WorkList);
                if (WorkList.Count > 0)
                {
                    // Example: 8 records expand indices 0 to 4 and leave rows 5 to 7 as LoadList
                    // set them; 3 records take the else branch and all three expand.
                    if (WorkList.Count >= _intNumExpanded)
                    {
                        RecordsAreExpanded = false;
                        for (var i = 0; i < _intNumExpanded; i++)
                        {
                            WorkList[i].IsExpanded = true;
                            WorkList[i].UseCollapsedTemplate = false;
                        }
                    }
                    else
                    {
                        // ToggleExpandCollapseExecute reads RecordsAreExpanded, so the flag must
                        // be true before the call for the rows to open.
                        RecordsAreExpanded = true;
                        ToggleExpandCollapseExecute();
                    }
                }

                MouseManager.SetCursor(false);
                MouseManager.EndTransaction(true);

                _onCaseChanged = OnCaseChanged;
                _lclEvent = new localEventCl();
                _lclEvent.addEventItem("Case_Changed", _onCaseChanged);
                AssignCommands();

                LoadComboBoxLists();
            }
        }

        #endregion
        #region Commands
        public ICommand AddWellboreCompletionCommand { get; set; }
        public ICommand ToggleExpandCollapseCommand { get; set; }

        #endregion
        #region Public Members/Properties
        /// <summary>
        /// Resets the view model and every row to Clean, so no pending change is reported after the
        /// case has been saved.
        /// </summary>
        public void CaseSavedSuccessfully()
        {
            Dirty = RecordStatus.Clean;
            foreach(var wc in WorkList)
            {
                wc.Dirty = RecordStatus.Clean;
            }
        }
        public bool RecordsAreExpanded
        {
            get
            {
                return _recordsAreExpanded;
            }
            set
            {
                _recordsAreExpanded = value;
                RaisePropertyChanged("RecordsAreExpanded");
            }
        }

        /// <summary>
        /// True when no row has errors; an empty list counts as valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !WorkList.Any(w => w.Errors.Count > 0);
            }
        }
        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public bool IsCompact
        {
            get
            {
                return _isCompact;
            }
            set
            {
                if (_isCompact != value)
                {
                    _isCompact = value;
                    RaisePropertyChanged("IsCompact");
                }
            }
        }
        public IList<wbCompOption> WellStatuses
        {
            get
            {
                return _wellStatuses;
            }
            private set
            {
                _wellStatuses = value;
                RaisePropertyChanged("WellStatuses");
            }
        }
        public IList<wbCompOption> DatumValues
        {
            get
            {
                return _datumValues;
            }
            private set
            {
                _datumValues = value;
                RaisePropertyChanged("DatumValues");
            }
        }
        public IList<wbCompOption> HoleDirections
        {
            get
            {
                return _holeDirections;
            }
            private set
            {
                _holeDirections = value;
                RaisePropertyChanged("HoleDirections");
            }
        }

        /// <summary>
        /// Calls Dispose(false) and then runs the same cleanup again itself, so each step below has
        /// to tolerate a second run; the null checks on _lclEvent and WorkStruct cover that.
        /// </summary>
        ~WellboreCompletionViewModel()
        {
            Dispose(false);
            CurrentCaseClass.CurrentCaseClassInstance.LoadWellboreCompletions = false;
            CurrentCaseClass.CurrentCaseClassInstance.ClearWellbore();
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
                _onCaseChanged = null;
            }
            _wellStatuses = null;
            _datumValues = null;
            _holeDirections = null;

            _recordsAreExpanded = false;
            if (WorkStruct != null)
                WorkStruct.Dispose();
        }

        /// <summary>
        /// Clears the current case's wellbore data and load flag, removes the Case_Changed handler
        /// before disposing the event object, drops the option lists and disposes WorkStruct.
        /// </summary>
        protected override void Dispose(bool native)
        {
            base.Dispose(false);
            CurrentCaseClass.CurrentCaseClassInstance.LoadWellboreCompletions = false;
            CurrentCaseClass.CurrentCaseClassInstance.ClearWellbore();
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
                _onCaseChanged = null;
            }
            _wellStatuses = null;
            _datumValues = null;
            _holeDirections = null;

            _recordsAreExpanded = false;
            if (WorkStruct != null)
                WorkStruct.Dispose();
        }
        #endregion

        #region Private/Helper Methods
        private void AssignCommands()
        {
            AddWellboreCompletionCommand = new DelegateCommand(AddWellboreExecute);
            ToggleExpandCollapseCommand = new DelegateCommand(ToggleExpandCollapseExecute);
        }

        /// <summary>
        /// The new structure is given Insert status and the current case id. It is added to the
        /// case's shared list and wrapped in an expanded row in WorkList, and the case is marked
        /// Change.
        /// </summary>
        private void AddWellboreExecute()
        {
            var newWb = new WellboreCompletionStruc
            {
                Status = RecordStatus.Insert,
                CaseId = CurrentCaseCl.Instance.CaseId
            };
            CurrentCaseClass.CurrentCaseClassInstance.WellBoreCompletionsList.Add(newWb);
            WorkList.Add(new WellboreCompletionCl(this, newWb)
            {
                Dirty = RecordStatus.Insert,
                IsExpanded = true,
                UseCollapsedTemplate = false
            });
            CurrentCaseCl.Instance.Dirty = PRIVARA.Common.RecordStatus.Change;
        }

        /// <summary>
        /// Does not flip RecordsAreExpanded; it only sets every row to match the flag's current
        /// value, so the flag has to be changed before this runs. Rows are updated on parallel
        /// threads, in no defined order.
        /// </summary>
        private void ToggleExpandCollapseExecute()
        {
            MouseManager.SetCursor(true);

            Parallel.ForEach(WorkList, wc =>
            {
                wc.IsExpanded = RecordsAreExpanded;
                wc.UseCollapsedTemplate = !RecordsAreExpanded;
            });
           
            MouseManager.SetCursor(false);
        }

        /// <summary>
        /// Runs when the case changes. It marks the list Clean, clears it, reloads it through
        /// WorkStruct and applies the same expand rule as the constructor, with the cursor set
        /// inside a MouseManager transaction. It returns true to the event manager.
        /// </summary>
        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            MouseManager.StartTransaction();
            MouseManager.SetCursor(true);

            WorkList.Dirty = RecordStatus.Clean;
            RecordsAreExpanded = false;
            WorkList.Clear();
            WorkStruct.LoadList(WorkList);
            if (WorkList.Count > 0)
            {
                if (WorkList.Count >= _intNumExpanded)
                {
                    RecordsAreExpanded = false;
                    for (var i = 0; i < _intNumExpanded; i++)
                    {
                        WorkList[i].IsExpanded = true;
                        WorkList[i].UseCollapsedTemplate = false;
                    }
                }
                else
                {
                    RecordsAreExpanded = true;
                    ToggleExpandCollapseExecute();
                }
            }

            MouseManager.SetCursor(false);
            MouseManager.EndTransaction(true);
            return true;
        }

        /// <summary>
        /// Loads all three option lists from one WbCompEditLists instance; each private setter
        /// raises a change notification so bound combo boxes pick up the new lists.
        /// </summary>
        private void LoadComboBoxLists()
        {
            var wblists = new WbCompEditLists();
            wblists.LoadLists();
            WellStatuses = wblists.StatusList;
            DatumValues = wblists.DatumList;
            HoleDirections = wblists.DirectionList;
        }
        #endregion
    }
}
