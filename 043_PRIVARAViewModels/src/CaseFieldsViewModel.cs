/*
 * Holds one shared view model over the list of fields, tracking which field and which reservoir
 * within it are active and copying their labels into CurrentCaseCl.Instance. Instance builds and
 * loads the object on first use under a lock. Load and ReLoad refill the inherited _workList
 * through WorkStruct.LoadList, and ReLoad then finds the previous selection again by Id. Selection
 * changes go through the ActiveField and ActiveReservoir setters or through SetField and
 * SetReservoir, which raise change notices for ActiveField, Reservoirs and ActiveReservoir so
 * bound views update together. A use count, raised by InitializeViewModel and lowered by Dispose,
 * decides when the shared instance is dropped.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class CaseFieldsViewModel : PhdBaseViewModel<FieldsCl>
    {
        /// <summary>
        /// Together with the volatile _csVm, this lock gives double-checked creation, so only one
        /// thread ever builds and loads the shared instance.
        /// </summary>
        private static readonly object StopLock = new object();
        private static volatile CaseFieldsViewModel _csVm;

        /// <summary>
        /// Backing fields for the current selection; the public getters hand out new empty objects
        /// rather than null while these are unset.
        /// </summary>
        private FieldsCl _activeField;
        private ReservoirCl _activeReservoir;

        /// <summary>
        /// Delegate is needed here to knock off the transient viewmodels
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseChanging;

        #region View Model Instance
        /// <summary>
        /// Add view model that is constructed the first time it's called
        /// Note that we rely on early incantation occured in AppViewModel when the app starts up so that the  first call is cheap and but not the second.
        /// </summary>
        public static CaseFieldsViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            // The instance is built and loaded in a local and published last, so a
                            // thread that skips the lock never sees an instance whose list is
                            // still empty.
                            var viewModel = new CaseFieldsViewModel();
                            viewModel.Load();
                            _csVm = viewModel;
                        }
                    }
                }
                return _csVm;
            }
        }//Instance

        public static void Clear()
        {
            // Dispose lowers the use count and drops _csVm only at zero; the explicit null here
            // drops the shared instance even if other holders remain.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        public static bool IsInitialized => _csVm != null;

        /// <summary>
        /// Number of users holding the view model (InitializeViewModel less Dispose).
        /// </summary>
        private int Initialized;

        public void InitializeViewModel()
        {
            // Each holder raises the count here and should call DisposeViewModel once for each
            // call, so the count can return to zero.
            Initialized++;
        }

        #endregion

        public FieldsCl ActiveField
        {
            // Never returns null: with no selection a new FieldsCl is created on every read, so
            // two reads give two different objects.
            get => _activeField ?? new FieldsCl();
            set
            {
                // Null and the field already active are ignored, so a binding cannot clear the
                // selection through this setter.
                if (_activeField == value || value == null) return;

                _activeField = value;

                RaisePropertyChanged("ActiveField");

                RaisePropertyChanged("Reservoirs");

                if (_activeField == null || _activeField.Reservoirs == null)
                    return;

                CurrentCaseCl.Instance.Field = _activeField == null ? string.Empty : _activeField.Label;
                
                // Keep the case's reservoir if the new field has one with the same label, compared
                // trimmed and upper-cased; for example " Main " matches "MAIN".
                var activeReservoirList = _activeField._reservoirs.Where(x => x.Label.Trim().ToUpper() == CurrentCaseCl.Instance.Reservoir.Trim().ToUpper()).ToList();

                if (activeReservoirList.Any()) 
                {
                    _activeReservoir = activeReservoirList.First();
                }
                else
                {
                    // Otherwise fall back to a reservoir labelled UNKNOWN and write that label
                    // back to the case; if neither exists, _activeReservoir keeps its old object.
                    activeReservoirList = _activeField._reservoirs.Where(x => x.Label.Trim().ToUpper() == "UNKNOWN").ToList();
                    if (activeReservoirList.Any())
                    {
                        _activeReservoir = activeReservoirList.First();
                        CurrentCaseCl.Instance.Reservoir = _activeReservoir.Label;
                    }
                }

                RaisePropertyChanged("ActiveReservoir");
            }
        }

        public ReservoirCl ActiveReservoir
        {
            get
            {
                // A reservoir chosen under an earlier field is not in the shared instance's
                // current list, so it is swapped for the one there with the same label; when none
                // matches, the field becomes null and null is returned.
                if (_activeReservoir != null && !Instance.Reservoirs.Contains(_activeReservoir))
                {
                    _activeReservoir = Instance.Reservoirs.FirstOrDefault(i => i.Label.Trim().ToUpper() == _activeReservoir.Label.Trim().ToUpper());
                }
                else if (_activeReservoir == null)
                    return new ReservoirCl();

                return _activeReservoir;
            }
            set
            {
                // Same guard as ActiveField: null and the current reservoir are ignored.
                if (_activeReservoir == value || value == null) return;
                
                _activeReservoir = value;

                RaisePropertyChanged("Reservoirs");
                RaisePropertyChanged("ActiveReservoir");

                CurrentCaseCl.Instance.Reservoir = _activeReservoir == null ? string.Empty : _activeReservoir.Label;
            }
        }

        public void SetField(FieldsCl pField, bool updateCase = false)
        {
            // Unlike the ActiveField setter, this accepts null or the same field and touches the
            // current case only when updateCase is set.
            _activeField = pField;

            RaisePropertyChanged("ActiveField");

            RaisePropertyChanged("Reservoirs");

            // Looks up the previous reservoir by label inside the new field, which leaves null
            // when that field has no reservoir of that name.
            if(_activeReservoir != null)
                SetReservoir(_activeReservoir);
            
            RaisePropertyChanged("ActiveReservoir");

            if (updateCase)
                CurrentCaseCl.Instance.Field = _activeField == null ? string.Empty : _activeField.Label;
        }

        public SortableObservableCollection<ReservoirCl> Reservoirs
        {
            get
            {
                // Returns the field's own _reservoirs collection, so changes made through it
                // change the field; with no field a new empty collection is returned.
                return (_activeField == null || _activeField.Reservoirs == null) ? new SortableObservableCollection<ReservoirCl>() : _activeField._reservoirs;
            }
        }

        public void SetReservoir(ReservoirCl pReservoir, bool updateCase = false)
        {
            // Matches by trimmed, upper-cased label rather than by reference, so a reservoir
            // object from an older load still finds its counterpart; pReservoir and its Label must
            // not be null.
            _activeReservoir = Instance.Reservoirs.FirstOrDefault(i => i.Label.Trim().ToUpper() == pReservoir.Label.Trim().ToUpper());
            
            RaisePropertyChanged("Reservoirs");
            RaisePropertyChanged("ActiveReservoir");

            if (updateCase)
                CurrentCaseCl.Instance.Reservoir = _activeReservoir == null ? string.Empty : _activeReservoir.Label.ToUpper();
        }

        /// <summary>
        /// Determine if in design mode.
        /// </summary>
        /// <remarks>
        /// Based on the regular way of determining if in design mode
        /// but making the method shared.
        /// </remarks>
        /// <returns>True if in design mode.</returns>
        public static bool IsDesignMode()
        {
            // In the designer the default of this property is true, so reading its metadata works
            // in a static method with no element at hand.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }//IsDesignMode

        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            //If we don't do this, we'll get a null reference failure when it renders the DataGrid
            Load();

            return false;
        }

        /// <summary>
        /// Individual (Lightweight) View Model for instantiation in the Case Form
        /// </summary>
        private CaseFieldsViewModel()
        {
            ViewModelName = "CaseFields";
            // In the designer WorkStruct stays unset, so Load cannot be used there.
            if (IsDesignMode()) return;
            WorkStruct = new FieldsCl();
        }

        public void DisposeViewModel()
        {
            Dispose(true);
        }

        protected override void Dispose(bool native)
        {
            // With a count of 1 this reaches 0 and disposes; with a count of 0 it goes to -1,
            // still disposes, and is reset to 0 so the count never stays negative.
            Initialized--;

            if (Initialized <= 0)
            {
                _csVm = null;

                base.Dispose(native);
                Initialized = 0;
            }
        }

        /// <summary>
        /// Pull in all of the data from FieldsCl
        /// </summary>
        public override void Load()
        {
            _workList.Clear();
            WorkStruct.LoadList(_workList);
        }

        public bool IsReload { get; set; }

        public void ReLoad()
        {
            IsReload = true;
            // -1 means no previous selection; only non-negative ids are looked up again after the
            // refill.
            int prevSelectedFieldId = -1;
            int prevSelectedResId = -1;
            if (ActiveField != null)
            {
                prevSelectedFieldId = ActiveField.Id;
            }
            if (ActiveReservoir != null)
            {
                prevSelectedResId = ActiveReservoir.Id;
            }

            // The refill replaces the field and reservoir objects, so the old selection is found
            // again by Id among the new ones.
            _workList.Clear();
            WorkStruct.LoadList(_workList);
            if (prevSelectedFieldId >= 0)
            {
                // SingleOrDefault gives null when the id is gone, which the ActiveField setter
                // ignores, leaving the previous object in _activeField; it throws if two fields
                // share the id.
                ActiveField = _workList.SingleOrDefault(f => f.Id == prevSelectedFieldId);
            }
            if (prevSelectedResId >= 0)
            {
                // The reservoir is looked for only inside the newly active field.
                ActiveReservoir = ActiveField?._reservoirs.SingleOrDefault(r => r.Id == prevSelectedResId);
            }
            IsReload = false;
        }
        /// <summary>
        /// Add an index to this module to assist in the initial setup of the cases.
        /// </summary>
        /// <param name="index">FieldsCl</param>
        /// <returns>FieldsCl</returns>
        public override FieldsCl this[FieldsCl index]
        {
            get
            {
                // Every read reloads the whole list and returns the first field whose label equals
                // index.Label exactly, case included, or a new empty FieldsCl when none does.
                var ret = new FieldsCl();
                _workList.Clear();
                Load();

                foreach (var write in from z in _workList where z.Label == index.Label select z)
                {
                    ret = write;
                    break;
                }

                return ret;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // Replaces the first entry of _workList whose label matches exactly; when none
                // matches, value is dropped without error.
                for (var i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].Label != index.Label) continue;
                    _workList[i] = value;
                    return;
                }
            }
        }
    }
}
