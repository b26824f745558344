/*
 * Keeps an editable list of corporate static variables and shows it to the UI as a filtered,
 * label-sorted collection view. A shared instance is created lazily under a lock. That instance
 * loads the full list, marks itself as the global list, and refreshes its view whenever a
 * cash-template import completes. The add commands create a record with a unique label and fire an
 * added event. Delete is enabled only while nothing is loading and no model's static variable deck
 * refers to the variable. Four radio-style flags map onto one display mode from 1 to 4, and
 * changing the mode or the filter text refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

// ReSharper disable CheckNamespace
namespace PRIVARA.ViewModels
{
	using Common;
	using Common.Events;
	using PRIVARA.Constants;
	using Constants;
	using Core;
	using Utilities.Extensions;
	using EventManager;
	using PhdSql.Tables;
	using PhdSql.Tables.Corp;
	using Resources;
	using PhdSql.Tables.Base;

	public class CorpStaticVariableViewModel : PhdBaseViewModel<CorpStaticVariableCl>
	{
	    #region Constructors & Statics
	    /// <summary>
	    /// Base text passed to GetUniqueLabel together with the " {0}" format each time a record is
	    /// added.
	    /// </summary>
	    private const string _newStaticVariableLabel = "Static Variable";
		private const string _appendStringFormat     = " {0}";

		/// <summary>
		/// Set only on the shared Instance; when true, the filter accepts every label that matches
		/// the text without calling CheckStatVarFilter.
		/// </summary>
		private          bool _globalList;

	    /// <summary>
	    /// Volatile because Instance reads this field outside the lock on its fast path.
	    /// </summary>
	    private static volatile CorpStaticVariableViewModel _csVm;
	    private static readonly object StopLock = new object();
	    private System.Func<object, PhdEventArgs<string>, bool> _onImportCompleted;

	    public static CorpStaticVariableViewModel Instance
	    {
	        get
	        {
	            if (_csVm is null)
	            {
	                lock (StopLock)
	                {
	                    // Checked again inside the lock because another thread may have built the
	                    // instance while this one waited.
	                    if (null == _csVm)
	                    {
	                        var csVm = new CorpStaticVariableViewModel{_globalList = true};
	                        csVm._onImportCompleted = csVm.OnImportCompleted;
	                        csVm.LclEvent.addEventItem(EventList.CashTemplates.ImportCompleted,csVm._onImportCompleted);
	                        csVm.Load();
	                        // Published only after the event subscription and Load have finished,
	                        // so a reader on the unlocked path never sees a half-built instance.
	                        _csVm = csVm;
	                    }
	                    return _csVm;
	                }
	            }
	            return _csVm;
	        }
	    }

	    /// <summary>
	    /// The next read of Instance builds and loads a fresh instance. Takes the same lock as
	    /// Instance.
	    /// </summary>
	    public static void Clear()
	    {
	        lock (StopLock)
	        {
	            // The old instance is disposed before the reference is dropped, so its resources
	            // are released before the next read builds a replacement.
	            _csVm?.Dispose(true);
	            _csVm = null;
	        }
	    }

	    /// <summary>
	    /// Re-runs the filter after an import; the false result is handed back to the event
	    /// manager.
	    /// </summary>
	    private bool OnImportCompleted(object sender, PhdEventArgs<string> ea)
	    {
	        RefreshStaticVariables();
	        return false;
	    }

	    public System.Windows.Input.ICommand AddDateCommand { get; private set; }
	    public System.Windows.Input.ICommand AddNumericCommand { get; private set; }
	    public System.Windows.Input.ICommand AddMultiCommand { get; private set; }
	    public System.Windows.Input.ICommand AddModelCommand { get; private set; }
	    public System.Windows.Input.ICommand DeleteStaticVariableCommand { get; private set; }
	    private PropertyChangedEventHandler Handler { get; set; }

	    /// <summary>
	    /// True as soon as any row has a status other than Clean, for example a freshly added row
	    /// with Insert.
	    /// </summary>
	    public bool ListDirty => WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();

	    private void InitCommands()
	    {
	        AddDateCommand = new DelegateCommand(AddDate);
	        AddNumericCommand = new DelegateCommand(AddNumeric);
	        AddMultiCommand = new DelegateCommand(AddMulti);
	        AddModelCommand = new DelegateCommand(AddModel);
	        DeleteStaticVariableCommand = new DelegateCommand<CorpStaticVariableCl>(DeleteStaticVariable, CanDeleteStaticVariable);
	    }

	    /// <summary>
	    /// Returns false while this view model, the shared MctStaticVariablesViewModel or
	    /// MctStaticVariablesCl is loading, while the variable is InUse, or when a model's deck
	    /// holds its id. An exception during the scan is logged and leaves isOk as it was.
	    /// </summary>
	    private bool CanDeleteStaticVariable(CorpStaticVariableCl e)
	    {
	        if (Loading > 0 || MctStaticVariablesViewModel.Instance.IsLoading > 0 || MctStaticVariablesCl.Loading > 0)
	        {
	            return false;
	        }
	        var isOk = !e.InUse;
	        if (!isOk)
	        {
	            return false;
	        }
	        try
            {
                if (MctStaticVariablesViewModel.Instance.WorkList.Any(temp => temp.StaticVariableList != null && temp.StaticVariableList.Count > 0 && temp.StaticVariableList.Any(x => x.CorpStaticVariableId == e.CorpStaticVariableId)))
                { //If any model has this static variable in their static variable deck then we cannot delete the static variable
	                isOk = false;
                }
	        }
	        catch (Exception ex)
	        {
	            LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
	        }
	        return isOk;
	    }

	    private void AddDate()
	    {
	        AddStatVar(StaticVarTypeEnum.Date);
	    }
	    private void AddNumeric()
	    {
	        AddStatVar(StaticVarTypeEnum.SingleNumeric);
	    }
	    private void AddMulti()
	    {
	        AddStatVar(StaticVarTypeEnum.MultiNumeric);
	    }
	    private void AddModel()
	    {
	        AddStatVar(StaticVarTypeEnum.Model);
	    }

	    private void AddStatVar(StaticVarTypeEnum pType)
	    {
	        var label = _newStaticVariableLabel.GetUniqueLabel(WorkList.Select(sv => sv.Label), _appendStringFormat, 60); //60 because table NVarChar(60)
	        // New rows start as Insert, so ListDirty turns true and the row is saved as an insert;
	        // they also start as cash formulas that can be overridden.
	        var newStaticVarStruc = new CorpStaticVariableStruc { TypeOf = pType, Status = RecordStatus.Insert, Label = label, IsCashFormula = true, CanOverride = true} ;
	        if (pType == StaticVarTypeEnum.Model)
	        {
	            newStaticVarStruc.ModelDeckId = 728;
	        }
	        // AddStruc wraps the struct in a row. Parent is set before the row joins the list so
	        // the row can refer back to this view model.
	        var statVar = WorkStruct.AddStruc(newStaticVarStruc);
		    statVar.Parent = this;
            _workList.Add(statVar);                  //add it to our local list
			_workList.Sort(x => x.Label);            //sort via label
            EventMgr.Fire(EventList.StaticVariables.Added,this, new PhdEventArgs<string>("StatVar Added", statVar));
	    }
	    private void DeleteStaticVariable(CorpStaticVariableCl statVar)
	    {
	        WorkList.Remove(statVar); //NOTE: Dal handles already deleted.  So you can't inspect statVar later. 
	        WorkStruct.DeleteStatVar(statVar);
	    }

	    #endregion
	    /// <summary>
	    /// Starts true. Load clears it once a case is selected, and from then on
	    /// StaticVariablesView reloads an empty list only while a case is selected.
	    /// </summary>
	    private bool noCase = true;
	    private string _statvarfilterString = "";
		private bool _isAllSv;
		private bool _isFilledSv = true;
	    private bool _isEmptySv;
	    private bool _isOverrideSv;
		/// <summary>
		/// Mode 2 matches the initial flags, where only _isFilledSv is true.
		/// </summary>
		private int _statVarDisplayMode = 2;
		private int _templateId = 1;
		/// <summary>
		/// Does not load anything. Rows arrive through Instance or through the first read of
		/// StaticVariablesView. DeferRefresh applies the filter and sort with a single refresh.
		/// </summary>
		public CorpStaticVariableViewModel()
		{
			WorkStruct = new CorpStaticVariableCl { Parent = this };
			_workList = new SortableObservableCollection<CorpStaticVariableCl>();
			_workList.AddHandler(StaticVariablesChanged);
			using (_workList.CollectionView.DeferRefresh())
			{
				_workList.CollectionView.Filter      = StaticVariablesFilter;
				_workList.CollectionView.CustomSort = new SortStaticVariableByLabel();
			}
		    InitCommands();
		    ViewModelName = "CorpStaticVariable";
		}

		/// <summary>
		/// Adds the caller's handler to the list but sets no filter or custom sort and does not
		/// load. StaticVariablesView replaces the list, and the handler with it, while the list is
		/// empty.
		/// </summary>
		public CorpStaticVariableViewModel(PropertyChangedEventHandler pHandler)
		{
			WorkStruct = new CorpStaticVariableCl { Parent = this };
		    ViewModelName = "CorpStaticVariable";
		    InitCommands();
			Handler = pHandler;
			_workList = new SortableObservableCollection<CorpStaticVariableCl>();
		    _workList.AddHandler(Handler);
		    _workList.AddHandler(StaticVariablesChanged);
		}

		/// <summary>
		/// Loads right away the rows for the given template id and keeps that id in _templateId.
		/// </summary>
		public CorpStaticVariableViewModel(int pModelId)
		{
			WorkStruct = new CorpStaticVariableCl { Parent = this };
		    ViewModelName = "CorpStaticVariable";
		    InitCommands();
			_workList        = new SortableObservableCollection<CorpStaticVariableCl>();
			_workList.AddHandler(StaticVariablesChanged);
            using (_workList.CollectionView.DeferRefresh())
            {
                _workList.CollectionView.Filter = StaticVariablesFilter;
                _workList.CollectionView.CustomSort = new SortStaticVariableByLabel();
            }
			_templateId = pModelId;
			Load(_templateId);
		}
		#region Methods
		public override void Load()
		{
			if (CurrentUser.CurrentCaseId > 0)
			{
				noCase = false;
			}
			WorkStruct.LoadList(_workList);
		}

		public void Load(int pTemplateId)
		{
			WorkStruct.LoadList(_workList, pTemplateId);
		}
		#endregion
		#region staticvariables View

		/// <summary>
		/// On every read where the list is null or empty, a new collection is built and reloaded if
		/// allowed, and the handler, filter and sort are attached again. An empty result therefore
		/// triggers another reload on the next read.
		/// </summary>
		public ListCollectionView StaticVariablesView
        {
            get
            {
                if (_workList is null || 0 == _workList.Count)
                {
                    _workList = new SortableObservableCollection<CorpStaticVariableCl>();
                    if (noCase || CurrentUser.CurrentCaseId > 0)
                    {
                        Load(); //re-create and reload our view since the LoadFromCase does an internal clear+getall
                    }
                    _workList.AddHandler(StaticVariablesChanged);
                    using (_workList.CollectionView.DeferRefresh())
                    {
                        _workList.CollectionView.Filter = StaticVariablesFilter;
                        _workList.CollectionView.CustomSort = new SortStaticVariableByLabel();
                    }
                }
                return _workList.CollectionView;
            }
        }

        private void StaticVariablesChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Goes through StaticVariablesView, so an empty list is rebuilt before the refresh.
		/// </summary>
		public void RefreshStaticVariables()
		{
			StaticVariablesView.Refresh();
		}

		/// <summary>
		/// Each assignment re-runs the filter over every row, even when the text is unchanged.
		/// </summary>
		public string StatvarfilterString
		{
			get { return _statvarfilterString; }
			set
			{
				_statvarfilterString = value;
				RaisePropertyChanged("StatvarfilterString");
				StaticVariablesView.Refresh();
			}
		}

	    /// <summary>
	    /// Assigning false is ignored. Only true selects a mode, and the mode setter clears the
	    /// other three flags.
	    /// </summary>
	    public bool IsAllSv
		{
			get { return _isAllSv; }
			set
			{
				if (!value)
				{
					return;
				}
				StatVarFilterDisplayMode = 1;
			}
		}

		/// <summary>
		/// The add button shows only in mode 1; every other mode hides it without collapsing its
		/// space.
		/// </summary>
		public Visibility AddStaticVariableButtonVisible
		{
			get
			{
				return (StatVarFilterDisplayMode == 1 ? Visibility.Visible : Visibility.Hidden);
			}
		}

		public bool IsFilledSv
		{
			get { return _isFilledSv;}
			set
			{
				if (!value)
				{
					return;
				}
				StatVarFilterDisplayMode = 2;
			}
		}

        public bool IsEmptySv
        {
            get { return _isEmptySv; }
            set
            {
                if (!value)
                {
                    return;
                }
                StatVarFilterDisplayMode = 3;
            }
        }

        public bool IsOverrideSv
        {
            get { return _isOverrideSv; }
            set
            {
                if (!value)
                {
                    return;
                }
                StatVarFilterDisplayMode = 4;
            }
        }

        public int StatVarFilterDisplayMode
		{
			get
			{
				// Values outside 1..4 read back as 2.
				if (_statVarDisplayMode < 1 || _statVarDisplayMode > 4)
				{
					_statVarDisplayMode = 2;
				}
				return _statVarDisplayMode;
			}
			// Assigning the current mode returns early with no notifications and no refresh. Any
			// other value sets exactly one of the four flags, with Filled as the fallback. It then
			// raises changes for every property bound to the mode.
			set
			{
				if (_statVarDisplayMode == value)
				{
					return;
				}

				_statVarDisplayMode = value;
				switch (_statVarDisplayMode)
				{
					case 1:
						_isAllSv = true;
						_isFilledSv = false;
						_isEmptySv = false;
						_isOverrideSv = false;
						break;
					case 2:
						_isAllSv = false;
						_isFilledSv = true;
						_isEmptySv = false;
						_isOverrideSv = false;
						break;
					case 3:
						_isAllSv = false;
						_isFilledSv = false;
						_isEmptySv = true;
						_isOverrideSv = false;
						break;
					case 4:
						_isAllSv = false;
						_isFilledSv = false;
						_isEmptySv = false;
						_isOverrideSv = true;
						break;
					default:
						_isAllSv = false;
						_isFilledSv = true;
						_isEmptySv = false;
						_isOverrideSv = false;
						break;
				}
				RaisePropertyChanged("StatVarFilterDisplayMode");
				RaisePropertyChanged("IsAllSv");
				RaisePropertyChanged("AddStaticVariableButtonVisible");
				RaisePropertyChanged("IsFilledSv");
				RaisePropertyChanged("IsEmptySv");
				RaisePropertyChanged("IsOverrideSv");
				// The busy cursor covers the refresh, because the refresh runs the filter on every
				// row.
				MouseManager.SetCursor(true);
				StaticVariablesView.Refresh();
				MouseManager.SetCursor(false);
			}
		}

		/// <summary>
		/// Rejects anything that is not a CorpStaticVariableCl. Otherwise the label is matched
		/// case-insensitively on a substring. For example, filter "rate" against "Base Rate"
		/// compares "BASE RATE" with "RATE" and passes. An empty filter also passes through the
		/// second check, because Contains("") is true.
		/// </summary>
		private bool StaticVariablesFilter(object item)
		{
			var isFound = false;
			var statVar = item as CorpStaticVariableCl;

			if (statVar is null)
				return false;
			if (string.IsNullOrEmpty(_statvarfilterString))
			{
				isFound = _globalList || CheckStatVarFilter(statVar);
			}
			if (_statvarfilterString != null && (statVar.Label.ToUpper().Contains(_statvarfilterString.ToUpper())))
			{
				isFound = _globalList || CheckStatVarFilter(statVar);
			}
			return isFound;
		}

		private bool CheckStatVarFilter(CorpStaticVariableCl statVar)
		{
			return true;
		}
		#endregion

		public override CorpStaticVariableCl this[CorpStaticVariableCl index]
		{
			// Returns the first row with the same CorpStaticVariableId. When none matches it
			// returns a new empty record, never null.
			get
            {
                var corpStaticCl = new CorpStaticVariableCl();
				foreach (var staticVariable in _workList.Where(t => t.CorpStaticVariableId == index.CorpStaticVariableId))
				{
					corpStaticCl = staticVariable;
					break;
				}
				return corpStaticCl;
			}
			set
			{
				// With no match, IndexOf(null) gives -1 and the assignment is skipped.
				var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpStaticVariableId == index.CorpStaticVariableId));
				if (pos >= 0) _workList[pos] = value;
			}
		}

	    public void LoadFromCase()
	    {
	        WorkStruct.LoadList(_workList, true);
	    }

		/// <summary>
		/// Unlike AddStatVar, this creates a MultiNumeric row with IsCaseOverride false. It adds
		/// the row without setting Parent, sorting the list or firing the added event, and raises a
		/// WorkList change instead.
		/// </summary>
		public void NewStaticVariable()
		{
			var label = _newStaticVariableLabel.GetUniqueLabel(WorkList.Select(sv => sv.Label), _appendStringFormat, 60); //60 because table NVarChar(60)

			var newStaticVarStruc = new CorpStaticVariableStruc { IsCashFormula = true
                                                                  ,Label = label
                                                                  ,IsCaseOverride = false
                                                                  ,TypeOf = StaticVarTypeEnum.MultiNumeric
                                                                  ,Status = RecordStatus.Insert } ;
			WorkList.Add(WorkStruct.AddStruc(newStaticVarStruc));
			RaisePropertyChanged("WorkList");
		}
	}
}
