/*
 * Wraps one recompletion case record as a bindable row in a tree of rows, exposing its fields as
 * properties that raise change notifications. Edits to classification, category, subcategory,
 * abbreviation or the option lists ask the data-access object to update all child cases, while an
 * offset edit writes only this record. These writes are skipped while IsLoading or IsFromSelectAll
 * is set. When this row or any descendant row is the current case, an edit also refreshes the
 * current case and the case list. The constructor loads the combo-box lists and registers
 * case-change, scenario-change and case-list-load handlers, which Dispose or the finalizer
 * unregisters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.ViewModels.IncRec
{
	public class RecompletionCreationViewModel : IRecompletionCreationViewModel
	{
		#region Member variables

		/// <summary>
		/// Backing record that every case property reads from and writes to.
		/// </summary>
		readonly RecompletionStruct _iRRStruct;
		Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
		Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;
		Func<object, PhdEventArgs<string>, bool> _onCaseListLoaded;
		localEventCl _lclEvent;
		readonly RecompletionCases _recompletionsDAL;
		/// <summary>
		/// These three lists start out null, and each list getter replaces null with an empty list.
		/// </summary>
		List<string> _classifications;
		List<string> _categories;
		List<string> _subcategories;

		#endregion

		#region Public Constructors

		public RecompletionCreationViewModel(RecompletionStruct irrStruct, RecompletionCases recompletionDal)
		{
			_iRRStruct = irrStruct;
			_recompletionsDAL = recompletionDal;
			// IsLoading is true while GetComboboxLists runs the list setters. This stops those
			// setters from calling updateAllChildCases or reloading the current case during
			// construction.
			IsLoading = true;
			GetComboboxLists();
			_lclEvent = new localEventCl();
			_onCaseChanging = OnCaseChanging;
			_onScenarioChanged = OnScenarioChanged;
			_onCaseListLoaded = OnCaseListLoaded;
			_lclEvent.addEventItem("Case_Changed", _onCaseChanging);
			_lclEvent.addEventItem("Scenario_Changed", _onScenarioChanged);
			_lclEvent.addEventItem("CaseList_Loaded", _onCaseListLoaded);
			// ChildRows is still null while GetComboboxLists runs. IsCurrentCase checks for null
			// because the list setters evaluate it before this line.
			this.ChildRows = new ObservableCollection<IRecompletionCreationViewModel>();
			OnPropertyChanged("IsEditable");
			IsLoading = false;
		}

		#endregion
		#region Destructor
		/// <summary>
		/// Runs the same cleanup as Dispose if Dispose was never called.
		/// </summary>
		~RecompletionCreationViewModel()
		{
			if(_lclEvent != null)
			{
				_lclEvent.removeEventHandlers();
				_lclEvent.Dispose();
				_lclEvent = null;
			}
		}
		#endregion
		#region Public Properties

		public RecompletionStruct BaseStruct
		{
			get { return _iRRStruct; }
		}
		public int CaseId
		{
			get { return _iRRStruct.caseId; }
		}

		public int ParentCaseId
		{
			get { return _iRRStruct.parentCaseId; }
			set
			{
				_iRRStruct.parentCaseId = value;
				OnPropertyChanged("ParentCaseId");
			}
		}

		public string Casename
		{
			get { return _iRRStruct.Casename; }
			set
			{
				// An unchanged name returns without raising either notification.
				if(_iRRStruct.Casename == value) return;
				_iRRStruct.Casename = value;
				OnPropertyChanged("Casename");
				OnPropertyChanged("CasenameTooltip");
			}
		}

		public string CasenameTooltip
		{
			get
			{
				// For Casename "Well A" and CaseId 12, this gives "Well A", a line break, then
				// "Case ID: 12".
				return string.Format("{0}{1}Case ID: {2}", this.Casename, Environment.NewLine, this.CaseId);
			}
		}

		public string LinkNode
		{
			get { return _iRRStruct.LinkNode; }
			set
			{
				_iRRStruct.LinkNode = value;
				OnPropertyChanged("LinkNode");
			}
		}

		public short LinkLevel
		{
			get { return _iRRStruct.LinkLevel; }
			set
			{
				_iRRStruct.LinkLevel = value;
				OnPropertyChanged("LinkLevel");
			}
		}

		public string Classification
		{
			get { return _iRRStruct.Classification; }
			set
			{
				// A null value is ignored, so a cleared combo box keeps the stored classification.
				if(_iRRStruct.Classification == value || value == null) return;
				_iRRStruct.Classification = value;
				// The backing fields are set directly rather than through the list setters, so
				// rereading the lists does not trigger a second child update or reload.
				// Subcategories use the new classification with the existing category.
				_categories = _recompletionsDAL.readCategories(value);
				_subcategories = _recompletionsDAL.readSubCategories(value, _iRRStruct.Category);
				OnPropertyChanged("Categories");
				OnPropertyChanged("Subcategories");
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();
				}

				// IsCurrentCase is also true when a descendant row is the current case, so editing
				// a parent can reload the current case.
				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();

				}

				// The notification for Classification is raised last, after the child update and
				// reload have run.
				OnPropertyChanged("Classification");
			}
		}

		public string Category
		{
			get { return _iRRStruct.Category; }
			set
			{
				// Follows the same rules as Classification, except that the option lists are not
				// reread.
				if(_iRRStruct.Category == value || value == null) return;
				_iRRStruct.Category = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();
				}
				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();
				}
				OnPropertyChanged("Category");
			}
		}

		public string Subcategory
		{
			get { return _iRRStruct.Subcategory; }
			set
			{
				if(_iRRStruct.Subcategory == value || value == null) return;
				_iRRStruct.Subcategory = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();
				}

				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();
				}

				OnPropertyChanged("Subcategory");
			}
		}

		public string Abbr
		{
			get { return _iRRStruct.Abbr; }
			set
			{
				if(_iRRStruct.Abbr == value || value == null) return;
				_iRRStruct.Abbr = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();
				}

				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();
				}

				OnPropertyChanged("Abbr");
			}
		}

		public int Offset
		{
			get
			{
				return _iRRStruct.Offset;
			}

			set
			{
				// There is no equality or null guard here. The write goes through UpdateChildCase
				// with this record only, instead of updateAllChildCases.
				_iRRStruct.Offset = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.UpdateChildCase(_iRRStruct);
				}

				// The current case is not force-reloaded here. Instead, the main window is told
				// which case's offset changed, if it implements IMainWindow.
				if(IsCurrentCase && !IsLoading)
				{
					CaseListViewModel.Instance.UpdateCurrentCaseData();
					if(Application.Current.MainWindow is IMainWindow mw)
					{
						mw.RecompletionOffsetChanged(CaseId);
					}
				}

				OnPropertyChanged("Offset");
			}
		}
		public int CaseType
		{
			get { return _iRRStruct.CaseType; }
		}
		public List<string> Classifications
		{
			// Lazy creation means bindings never receive null from this getter.
			get { return _classifications ?? (_classifications = new List<string>()); }
			set
			{
				// Replacing the list runs the same child update and reload as the field setters,
				// unless IsLoading or IsFromSelectAll is set.
				_classifications = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();

				}
				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();
				}

				OnPropertyChanged("Classifications");
			}
		}
		public List<string> Categories
		{
			get { return _categories ?? (_categories = new List<string>()); }
			set
			{
				_categories = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();
				}
				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();
				}
				OnPropertyChanged("Categories");
			}
		}
		public List<string> Subcategories
		{
			get { return _subcategories ?? (_subcategories = new List<string>()); }
			set
			{
				_subcategories = value;
				if(!IsFromSelectAll && !IsLoading)
				{
					_recompletionsDAL.updateAllChildCases();
				}
				if(IsCurrentCase && !IsLoading)
				{
					CurrentCaseCl.Instance.ForceRefresh = true;
					CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);
					CaseListViewModel.Instance.UpdateCurrentCaseData();
				}
				OnPropertyChanged("Subcategories");
			}
		}
		public bool IsFromSelectAll { get; set; }
		public bool IsBaseCase
		{
			// A row counts as a base case when its link level equals the shared base constant.
			get { return LinkLevel == IncRecConstants.BaseLinkLevel; }
		}
		public bool IsCurrentCase
		{
			get
			{
				// The check recurses through ChildRows. A row whose grandchild is the current case
				// returns true.
				if(CaseId == CurrentCaseCl.Instance.CaseId)
				{
					return true;
				}

				if(ChildRows != null)
				{
					return ChildRows.Any(c => c.IsCurrentCase);
				}

				return false;
			}
		}

		public bool IsLoading { get; set; }

		public bool IsEditable
		{
			// A row is editable when it has no data-access object or when that object is not
			// linked.
			get { return _recompletionsDAL == null || !_recompletionsDAL.IsLinked; }
		}

		public bool IsLinkedChild
		{
			get
			{

				// A row is a linked child whenever its scenario differs from the current user's
				// scenario.
				if(_iRRStruct.ScenarioId == CurrentUser.ScenarioId)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		public ObservableCollection<IRecompletionCreationViewModel> ChildRows { get; set; }

		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Every call in this class passes the property name explicitly, so CallerMemberName never
		/// supplies it here.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
		#region IDisposable
		/// <summary>
		/// Setting the field to null makes a repeated Dispose, or the later finalizer, do nothing.
		/// </summary>
		public void Dispose()
		{
			if(_lclEvent != null)
			{
				_lclEvent.removeEventHandlers();
				_lclEvent.Dispose();
				_lclEvent = null;
			}
		}
		#endregion
		#region Event Handlers
		bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
		{
			// Bindings recheck IsCurrentCase whenever the case changes, because it compares this
			// row and its descendants against the current case id.
			OnPropertyChanged("IsCurrentCase");
			return true;
		}

		bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
		{
			// Bindings recheck IsEditable after a scenario change.
			OnPropertyChanged("IsEditable");
			return false;
		}

		/// <summary>
		/// Categories and subcategories are read for the struct's classification and category at
		/// construction time; the Classification setter rereads them.
		/// </summary>
		void GetComboboxLists()
		{
			Classifications = _recompletionsDAL.readClassifications();
			Categories = _recompletionsDAL.readCategories(_iRRStruct.Classification);
			Subcategories = _recompletionsDAL.readSubCategories(_iRRStruct.Classification, _iRRStruct.Category);

		}

		bool OnCaseListLoaded(object sender, PhdEventArgs<string> ea)
		{
			// Only rows with a positive parent case id reread their name from the case list. The
			// field is written directly, so the Casename setter's guard and the tooltip
			// notification are skipped.
			if(ParentCaseId>0)
			{
				_iRRStruct.Casename = CaseListDataUtilities.Instance.GetCaseNameById(CaseId);
				OnPropertyChanged("Casename");
			}
			return true;
		}
		#endregion

		#region Public Functions

		#region Recompletions
		/// <summary>
		/// Returns true when this case's id appears in the Descendants of any given model's record.
		/// An empty list returns false.
		/// </summary>
		public bool InParentBranch(List<IRecompletionCreationViewModel> pModels)
		{
			foreach(IRecompletionCreationViewModel m in pModels)
			{
				if(m.BaseStruct.Descendants.Any(x => x.caseId == this.CaseId))
				{
					return true;
				}
			}

			return false;
		}
		#endregion
		#endregion
	}
}
