/*
 * Exposes the corporate currency list to the UI as one shared, lazily loaded instance, with
 * commands to add, delete and set the default currency and to add or delete exchange-rate
 * segments. Load pulls every currency and its segments from CorpCurrencyClass into WorkList, and a
 * property handler on WorkList calls Save after most item edits. Save walks WorkList, sends each
 * dirty record through setById and swaps in the returned object. Because Load and Save both
 * replace the objects in WorkList, anything that holds references to them, such as ExpandedItems,
 * SelectedItems or ItemToEdit, can be left pointing at discarded instances.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels
{
    public class CorpCurrencyViewModel : PhdBaseViewModel<CorpCurrencyCl>
    {
        #region Variables

        #region Static Variables
        /// <summary>
        /// Holds the shared instance for Instance. It is volatile so that the unlocked null check
        /// in Instance reads the latest value.
        /// </summary>
        private static volatile CorpCurrencyViewModel _csVm;
        private static readonly object StopLock = new object();

        /// <summary>
        /// Seed values for new currencies. When a seed is taken, the suffix formats append a
        /// number: the label gets a space ("New Currency 2"), while the code and symbol do not
        /// ("CUR2", "Cu2").
        /// </summary>
        private const string NewCurrencyLabel = "New Currency";
        private const string NewCurrencyCode = "CUR";
        private const string NewCurrencySymbol = "Cu";
        private const string NewSuffix = "{0}";
        private const string NewLabelSuffix = " {0}";
        #endregion

        /// <summary>
        /// Holds currencies and segments, which is why the element type is object.
        /// SetDefaultCurrencyExecute restores only the CorpCurrencyCl entries after a reload.
        /// </summary>
        private ObservableCollection<object> _expandedItems;
        private ObservableCollection<object> _selectedItems;
        /// <summary>
        /// Pairs the object to edit with the name of the property to edit. It is set after an add
        /// so that the new currency's Label or the new segment's ExchangeRate is the one targeted.
        /// </summary>
        private KeyValuePair<object, string> _itemToEdit;
        private CorpCurrencyCl _defaultCurrency;

        private bool? _expansionState;
        private bool _allExpanded;
        /// <summary>
        /// Set from the confirm dialog's DoNotShowAgain when it closes, whatever the result. Once
        /// true, later deletes skip the dialog for the life of this instance.
        /// </summary>
        private bool _doNotShowDeleteAgain;

        private string _filterText;
        #endregion Variables

        #region Properties

        /// <summary>
        /// Uses double-checked locking. The instance is built and loaded in a local and only then
        /// stored in _csVm, so a thread passing the unlocked check never sees an instance that has
        /// not been loaded yet.
        /// </summary>
        public static CorpCurrencyViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var vm = new CorpCurrencyViewModel();
                            vm.Load();
                            _csVm = vm;
                        }
                    }
                }

                return _csVm;
            }
        }

        #region Commands
        public ICommand CloseCommand { get; set; }

        public ICommand SetDefaultCurrencyCommand { get; private set; }

        public ICommand AddCurrencyCommand { get; private set; }

        public ICommand DeleteCurrencyCommand { get; private set; }

        public ICommand AddSegmentCommand { get; private set; }

        public ICommand DeleteSegmentCommand { get; private set; }

        public ICommand ToggleAllExpandedCommand { get; private set; }
        #endregion

        #region Delegates
        public Func<object, string, string, string> ValidateLabelCallback { get; private set; }

        public Func<object, string, string, string> ValidateCurrencyCodeCallback { get; private set; }

        public Func<object, string, string, string> ValidateSymbolCallback { get; private set; }
        #endregion

        public string HeaderLabel
        {
            get { return UIResources.Currencies; }
        }

        /// <summary>
        /// Raises a change only when the reference changes. Load always builds new objects, so a
        /// reload raises it even when the same currency stays the default.
        /// </summary>
        public CorpCurrencyCl DefaultCurrency
        {
            get { return _defaultCurrency; }
            set
            {
                if (_defaultCurrency == value)
                {
                    return;
                }

                _defaultCurrency = value;

                RaisePropertyChanged("DefaultCurrency");
            }
        }

        public ObservableCollection<object> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                _selectedItems = value;
                RaisePropertyChanged("SelectedItems");
            }
        }

        public ObservableCollection<object> ExpandedItems
        {
            get
            {
                return _expandedItems;
            }
            set
            {
                _expandedItems = value;
                RaisePropertyChanged("ExpandedItems");
            }
        }

        public KeyValuePair<object, string> ItemToEdit
        {
            get { return _itemToEdit; }
            set
            {
                _itemToEdit = value;

                RaisePropertyChanged("ItemToEdit");
            }
        }

        /// <summary>
        /// A value also drives AllExpanded. Null changes only ExpansionState and leaves AllExpanded
        /// as it was.
        /// </summary>
        public bool? ExpansionState
        {
            get { return _expansionState; }
            set
            {
                if (value.HasValue)
                {
                    AllExpanded = value.Value;
                }

                _expansionState = value;

                RaisePropertyChanged("ExpansionState");
            }
        }

        public bool AllExpanded
        {
            get { return _allExpanded; }
            set
            {
                _allExpanded = value;

                RaisePropertyChanged("AllExpanded");
            }
        }

        public string FilterText
        {
            get
            {
                return _filterText;
            }

            set
            {
                if (_filterText == value)
                {
                    return;
                }

                _filterText = value;

                RaisePropertyChanged("FilterText");
            }
        }
        #endregion Properties

        #region Construction And Initialization
        public CorpCurrencyViewModel()
        {
            WorkStruct = new CorpCurrencyCl();
            ViewModelName = "CorpCurrency";

            Initialize();
        }

        /// <summary>
        /// Hooks the change handler onto the WorkList that exists at construction. Load later
        /// replaces WorkList and registers the handler again on the new collection.
        /// </summary>
        private void Initialize()
        {
            ExpandedItems = new ObservableCollection<object>();
            SelectedItems = new ObservableCollection<object>();

            ValidateLabelCallback = ValidateCurrencyLabel;
            ValidateCurrencyCodeCallback = ValidateCurrencyCode;
            ValidateSymbolCallback = ValidateCurrencySymbol;

            InitializeCommands();

            WorkList.AddPropertyHandler(OnCurrencyPropertyChanged);
        }
        #endregion Construction And Initialization

        #region Methods

        /// <summary>
        /// Disposes and drops the shared instance. The next read of Instance builds and loads a
        /// fresh one, which also resets _doNotShowDeleteAgain.
        /// </summary>
        public static void Clear()
        {
            if (_csVm != null)
            {
                _csVm.Dispose();
            }

            _csVm = null;
        }

        /// <summary>
        /// Looks up a currency by primary key. It returns null when getByPk returns null or an
        /// empty list, and otherwise returns the first match.
        /// </summary>
        public CorpCurrencyStruc LoadById(int corpCurrencyId)
        {
            var cur = new CorpCurrencyStruc() { CorpCurrencyId = corpCurrencyId };
            var currencies = CorpCurrencyClass.CorpCurrencyClassInstance.getByPk(cur);

            if (currencies == null || currencies.Count == 0)
            {
                return null;
            }

            return currencies.First();
        }

        /// <summary>
        /// Turns item edits into saves. Changes to Dirty are ignored, so the Dirty assignments
        /// below and in DeleteCurrency do not start another save from inside this handler.
        /// </summary>
        private void OnCurrencyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Dirty")
            {
                return;
            }

            var cur = sender as CorpCurrencyCl;

            if (cur == null || cur.Dirty == RecordStatus.Delete)
            {
                return;
            }

            // Moves a record still flagged Insert to Change, passing through Clean, so that Save
            // sends it with Change status rather than Insert.
            if (cur.Dirty == RecordStatus.Insert)
            {
                cur.Dirty = RecordStatus.Clean;
                cur.Dirty = RecordStatus.Change;
            }

            // Saves every dirty item in WorkList, not only the sender.
            Save();
        }

        #region Command Methods
        /// <summary>
        /// Makes the first selected item the default, provided it is a currency. updateCorpDefault
        /// is followed by a full Load, which replaces every currency object.
        /// </summary>
        private void SetDefaultCurrencyExecute()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                return;
            }

            var currency = SelectedItems.First() as CorpCurrencyCl;

            if (currency == null)
            {
                return;
            }

            // The expanded state is captured as ids because the objects in ExpandedItems stop
            // being in WorkList after Load. Ids that are no longer found, and expanded segments,
            // are not restored.
            var expandedIds = ExpandedItems.OfType<CorpCurrencyCl>().Select(expandedItem => expandedItem.CorpCurrencyId).ToList();

            ExpandedItems.Clear();
            CorpCurrencyClass.CorpCurrencyClassInstance.updateCorpDefault(currency);
            Load();

            foreach (var id in expandedIds)
            {
                var item = WorkList.FirstOrDefault(cur => cur.CorpCurrencyId == id);

                if (item != null)
                {
                    ExpandedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Disabled when nothing is selected, when the first selected item is not a currency, or
        /// when that currency already has CorpDefault 1.
        /// </summary>
        private bool SetDefaultCurrencyCanExecute()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                return false;
            }

            var currency = SelectedItems.First() as CorpCurrencyCl;

            if (currency == null)
            {
                return false;
            }

            return currency.CorpDefault != 1;
        }

        /// <summary>
        /// Creates a currency with unique seed names and a single segment: StartDate today, 0
        /// months, rate 1, Sequence 0, marked as the last segment. The currency is added to both
        /// this WorkList and CorpCurrencyClass's WorkList. It is persisted right away as an Insert,
        /// then selected, and its Label is requested for editing.
        /// </summary>
        private void AddCurrencyExecute()
        {
            var newCurrency = new CorpCurrencyCl()
            {
                Dirty = RecordStatus.Insert,
                StartDate = DateTime.Today,
                Label = GetNewCurrencyLabel(),
                CurrencyCode = GetNewCurrencyCode(),
                Symbol = GetNewCurrencySymbol()
            };

            var segment = new CorpCurrencyExchangeCl()
            {
                StartDate = newCurrency.StartDate,
                Months = 0,
                ExchangeRate = 1,
                Sequence = 0,
                IsLastSegment = true,
                Dirty = RecordStatus.Insert
            };

            newCurrency.AddSegment(segment);
            WorkList.Add(newCurrency);
            CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Add(newCurrency);

            Save();

            SelectedItems.Add(newCurrency);

            ItemToEdit = new KeyValuePair<object, string>(newCurrency, "Label");
        }

        /// <summary>
        /// Asks for confirmation unless the user has chosen to stop being asked. The delete runs
        /// only on Yes; on any other result the currency is kept.
        /// </summary>
        private void DeleteCurrencyExecute(CorpCurrencyCl currency)
        {
            if (currency == null)
            {
                return;
            }

            if (_doNotShowDeleteAgain)
            {
                DeleteCurrency(currency);
            }
            else
            {
                var message = string.Format(UIResources.CurrenciesDeleteCurrencyConfirmation, currency.Label);

                var viewModel = new ConfirmViewModel
                {
                    AutomationId = "ConfirmDeleteDialog",
                    DialogTitle = UIResources.DialogConfirmationTitle,
                    MessageBoxButtons = PrivaraMessageBoxButtons.OkCancel,
                    Message = message,
                    CanSaveResponse = true
                };

                viewModel.OnDialogClosed = (result) =>
                {
                    if (result == PrivaraDialogResults.Yes)
                    {
                        DeleteCurrency(currency);
                    }

                    _doNotShowDeleteAgain = viewModel.DoNotShowAgain;
                };

                DialogService.Instance.Show(viewModel);
            }
                
        }

        /// <summary>
        /// A currency cannot be deleted when it is the current default, when it is in use, or when
        /// its id is 1 or 2.
        /// </summary>
        private bool DeleteCurrencyCanExecute(CorpCurrencyCl currency)
        {
            return currency != null
                && currency != DefaultCurrency
                && !currency.InUse 
                && currency.CorpCurrencyId != 1
                && currency.CorpCurrencyId != 2;
        }

        /// <summary>
        /// Gives the new segment the next sequence after the currency's last segment; for example,
        /// a last Sequence of 0 gives 1. ExchList must not be empty, or Last throws. The currency
        /// is expanded so the segment is visible. This method does not call Save itself.
        /// </summary>
        private void AddSegmentExecute(CorpCurrencyCl currency)
        {
            if (currency == null)
            {
                return;
            }

            var newSegment = new CorpCurrencyExchangeCl()
            {
                Months = 0,
                CorpCurrencyCode = currency.CurrencyCode,
                CorpCurrencyId = currency.CorpCurrencyId,
                ExchangeRate = 1,
                Sequence = currency.ExchList.Last().Sequence + 1,
                Dirty = RecordStatus.Insert
            };

            currency.AddSegment(newSegment);

            if (!ExpandedItems.Contains(currency))
            {
                ExpandedItems.Add(currency);
            }

            ItemToEdit = new KeyValuePair<object, string>(newSegment, "ExchangeRate");
        }

        /// <summary>
        /// Segments cannot be added to the currency with id 1.
        /// </summary>
        private bool AddSegmentCanExecute(CorpCurrencyCl currency)
        {
            return currency != null && currency.CorpCurrencyId != 1;
        }

        /// <summary>
        /// Finds the owning currency by searching each currency's ExchList for the segment. If no
        /// currency holds it, nothing happens. The segment is removed from the selection before it
        /// is deleted.
        /// </summary>
        private void DeleteSegmentExecute(CorpCurrencyExchangeCl segment)
        {
            if (segment == null)
            {
                return;
            }

            var currencyToDeleteFrom = WorkList.FirstOrDefault(currency => currency.ExchList.Contains(segment));

            if (currencyToDeleteFrom == null)
            {
                return;
            }

            if (SelectedItems.Contains(segment))
            {
                SelectedItems.Remove(segment);
            }

            currencyToDeleteFrom.DeleteSegment(segment);
        }

        /// <summary>
        /// Requires the owner to have at least two segments, so every currency keeps at least one.
        /// Segments whose CorpCurrencyId is 1 are also blocked.
        /// </summary>
        private bool DeleteSegmentCanExecute(CorpCurrencyExchangeCl segment)
        {
            var currencyToDeleteFrom = WorkList.FirstOrDefault(currency => currency.ExchList.Contains(segment));

            return segment != null && currencyToDeleteFrom != null && currencyToDeleteFrom.ExchList.Count > 1 && segment.CorpCurrencyId != 1;
        }

        private void ToggleAllExpandedExecute(bool expand)
        {
            ExpansionState = expand;
        }
        #endregion

        #region Refresh Methods
        /// <summary>
        /// Each command is created here and announced with a property change.
        /// </summary>
        private void InitializeCommands()
        {
            SetDefaultCurrencyCommand = new DelegateCommand(
                SetDefaultCurrencyExecute,
                SetDefaultCurrencyCanExecute);

            RaisePropertyChanged("SetDefaultCurrencyCommand");

            AddCurrencyCommand = new DelegateCommand(AddCurrencyExecute);

            RaisePropertyChanged("AddCurrencyCommand");

            AddSegmentCommand = new DelegateCommand<CorpCurrencyCl>(AddSegmentExecute, AddSegmentCanExecute);

            RaisePropertyChanged("AddSegmentCommand");

            DeleteCurrencyCommand = new DelegateCommand<CorpCurrencyCl>(DeleteCurrencyExecute, DeleteCurrencyCanExecute);

            RaisePropertyChanged("DeleteCurrencyCommand");

            DeleteSegmentCommand = new DelegateCommand<CorpCurrencyExchangeCl>(DeleteSegmentExecute, DeleteSegmentCanExecute);

            RaisePropertyChanged("DeleteSegmentCommand");

            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute);

            RaisePropertyChanged("ToggleAllExpandedCommand");

            RaisePropertyChanged("ClearFilterCommand");
        }

        /// <summary>
        /// Rebuilds WorkList from getAll, casting each record to CorpCurrencyCl and loading its
        /// segments. The loading counter is raised for the duration. DefaultCurrency is set last,
        /// once the list is complete.
        /// </summary>
        public override void Load()
        {
            IncLoading();
            var currencies = CorpCurrencyClass.CorpCurrencyClassInstance.getAll();

            WorkList = new SortableObservableCollection<CorpCurrencyCl>();
            WorkList.AddHandler(OnCurrencyPropertyChanged);

            foreach (var currency in currencies)
            {
                var cur = (CorpCurrencyCl)currency;

                cur.LoadSegments(cur, currency);

                WorkList.Add(cur);
            }

            SetDefaultCurrency();

            DecLoading();
        }

        /// <summary>
        /// Picks the first currency with CorpDefault 1, or null when none is flagged.
        /// </summary>
        private void SetDefaultCurrency()
        {
            DefaultCurrency = WorkList.FirstOrDefault(currency => currency.CorpDefault == 1);
        }

        /// <summary>
        /// Returns the seed label if it is free. Otherwise it tries suffixes 1, 2, … until one is
        /// free. For example, with "New Currency" and "New Currency 1" taken, 1 fails and 2
        /// succeeds, giving "New Currency 2". The loop ends because WorkList is finite.
        /// </summary>
        private string GetNewCurrencyLabel()
        {
            if (WorkList.All(currency => currency.Label != NewCurrencyLabel))
            {
                return NewCurrencyLabel;
            }

            string suffix = null;
            var i = 1;

            while (string.IsNullOrWhiteSpace(suffix))
            {
                if (WorkList.All(currency => currency.Label != string.Format(NewCurrencyLabel + NewLabelSuffix, i)))
                {
                    suffix = i.ToString(CultureInfo.InvariantCulture);
                }

                ++i;
            }

            return string.Format(NewCurrencyLabel + NewLabelSuffix, suffix);
        }

        /// <summary>
        /// Same search as the label, without a space: with "CUR" taken and "CUR1" free, this
        /// returns "CUR1".
        /// </summary>
        private string GetNewCurrencyCode()
        {
            if (WorkList.All(currency => currency.CurrencyCode != NewCurrencyCode))
            {
                return NewCurrencyCode;
            }

            string suffix = null;
            var i = 1;

            while (string.IsNullOrWhiteSpace(suffix))
            {
                if (WorkList.All(currency => currency.CurrencyCode != string.Format(NewCurrencyCode + NewSuffix, i)))
                {
                    suffix = i.ToString(CultureInfo.InvariantCulture);
                }

                ++i;
            }

            return string.Format(NewCurrencyCode + NewSuffix, suffix);
        }

        /// <summary>
        /// Same search for the symbol: with "Cu" taken and "Cu1" free, this returns "Cu1".
        /// </summary>
        private string GetNewCurrencySymbol()
        {
            if (WorkList.All(currency => currency.Symbol != NewCurrencySymbol))
            {
                return NewCurrencySymbol;
            }

            string suffix = null;
            var i = 1;

            while (string.IsNullOrWhiteSpace(suffix))
            {
                if (WorkList.All(currency => currency.Symbol != string.Format(NewCurrencySymbol + NewSuffix, i)))
                {
                    suffix = i.ToString(CultureInfo.InvariantCulture);
                }

                ++i;
            }

            return string.Format(NewCurrencySymbol + NewSuffix, suffix);
        }
        #endregion

        #region Validation Methods
        /// <summary>
        /// Returns an empty string for a valid value, otherwise an error message. A value equal to
        /// the old one after trimming passes, so an item does not clash with its own label. The
        /// duplicate check compares untrimmed values with exact, case-sensitive equality.
        /// </summary>
        private string ValidateCurrencyLabel(object dataItem, string oldValue, string newValue)
        {
            if (oldValue != null && oldValue.Trim() == newValue.Trim() && !string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return UIResources.CurrenciesLabelEmptyError;
            }

            if (WorkList.Any(currency => currency.Label == newValue))
            {
                return UIResources.CurrenciesLabelExistsError;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same rules as the label check, applied to CurrencyCode.
        /// </summary>
        private string ValidateCurrencyCode(object dataItem, string oldValue, string newValue)
        {
            if (oldValue != null && oldValue.Trim() == newValue.Trim() && !string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(newValue))
            {
                return UIResources.CurrenciesCodeEmptyError;
            }

            if (WorkList.Any(currency => currency.CurrencyCode == newValue))
            {
                return UIResources.CurrenciesCodeExistsError;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same rules as the label check, applied to Symbol.
        /// </summary>
        private string ValidateCurrencySymbol(object dataItem, string oldValue, string newValue)
        {
            if (oldValue != null && oldValue.Trim() == newValue.Trim() && !string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(newValue))
            {
                return UIResources.CurrenciesCodeEmptyError;
            }

            if (WorkList.Any(currency => currency.Symbol == newValue))
            {
                return UIResources.CurrenciesSymbolExistsError;
            }

            return string.Empty;
        }
        #endregion

        #region Database Methods
        /// <summary>
        /// The currency is removed from selection and expansion first, so neither keeps a reference
        /// to the deleted record.
        /// </summary>
        private void DeleteCurrency(CorpCurrencyCl currency)
        {
            if (currency == null)
            {
                return;
            }

            if (SelectedItems.Contains(currency))
            {
                SelectedItems.Remove(currency);
            }

            if (ExpandedItems.Contains(currency))
            {
                ExpandedItems.Remove(currency);
            }

            // The Dirty change is ignored by the property handler. Save's delete branch deletes the
            // record through setById and removes it from WorkList.
            currency.Dirty = RecordStatus.Delete;

            CorpCurrencyClass.CorpCurrencyClassInstance.WorkList.Remove(currency);

            Save();
        }

        /// <summary>
        /// Walks WorkList backwards, so RemoveAt on a deleted item does not shift the indexes still
        /// to be visited. For example, with three items, removing index 2 leaves indexes 1 and 0
        /// unchanged. Clean items are skipped. Any exception is logged and swallowed, and items not
        /// yet reached stay unsaved.
        /// </summary>
        private void Save()
        {
            try
            {
                for (var i = WorkList.Count - 1; i >= 0; i--)
                {

                    var currency = (CorpCurrencyStruc)WorkList[i];

                    switch (WorkList[i].Dirty)
                    {
                        case RecordStatus.Clean:
                            continue;
                        case RecordStatus.Change:
                            currency.Status = RecordStatus.Change;
                            break;
                        case RecordStatus.Insert:
                            currency.Status = RecordStatus.Insert;
                            break;
                        case RecordStatus.Delete:
                            currency.Status = RecordStatus.Delete;
                            CorpCurrencyClass.CorpCurrencyClassInstance.setById(currency);
                            WorkList.RemoveAt(i);
                            continue;
                    }

                    // The record returned by setById replaces the list entry. Segments are
                    // reloaded from the sent record, and ExchList is raised straight away so that
                    // views of the segments refresh.
                    WorkList[i] = (CorpCurrencyCl)CorpCurrencyClass.CorpCurrencyClassInstance.setById(currency);
                    WorkList[i].LoadSegments(WorkList[i], currency);

                    WorkList[i].RaisePropertyChangedEventImmediately("ExchList");
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Conversion, LogLevelEnum.Error, 0, 0, "CorpCurrencyViewModel.Save", new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }
        }
        #endregion

        /// <summary>
        /// Reading Instance here can create and load the shared view model. The method falls back
        /// to id 1 when no currency is flagged as default.
        /// </summary>
        public static int GetDefaultCurrencyId()
        {
            var currency = Instance.WorkList.FirstOrDefault(x => x.CorpDefault == 1);

            return currency == null ? 1 : currency.CorpCurrencyId;
        }

        #endregion Methods

        #region Index
        /// <summary>
        /// Matches by CorpCurrencyId, not by reference. The getter returns a new empty
        /// CorpCurrencyCl when there is no match, so it never returns null. The setter rejects null
        /// and does nothing when no item has the id.
        /// </summary>
        public override CorpCurrencyCl this[CorpCurrencyCl index]
        {
            get
            {
                var retVal = new CorpCurrencyCl();
                foreach (var t in _workList.Where(t => t.CorpCurrencyId == index.CorpCurrencyId))
                {
                    retVal = t;
                    break;
                }
                return retVal;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpCurrencyId == index.CorpCurrencyId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion Index
    }
}
