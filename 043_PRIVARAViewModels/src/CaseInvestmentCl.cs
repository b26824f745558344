/*
 * Wraps one case investment record as a bindable view model. Most properties read and write the
 * wrapped record, raise change notifications and ask the Dirty setter to mark the record changed;
 * that setter ignores change requests while the base loading counter is raised. LoadList rebuilds
 * a list from the current case's investments, converting each record with the explicit operator
 * and resetting it to Clean. The financial tab members lazily build sorted CollectionViewSources
 * over lookup lists, and some of their CurrentChanged handlers write the selected Id back into the
 * record. Choosing a depreciation category also switches the link date type between Ecl and Hard
 * through IsAbandonment.
 */
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
	public class CaseInvestmentCl : PhdBaseCl<CaseInvestmentCl>, IComparer<CaseInvestmentCl>, IDataErrorInfo, ILinkDate
	{
		/// <summary>
		/// Backing record for every persisted property and for the Dirty status; the explicit
		/// conversion operators assign and return this field directly.
		/// </summary>
		private CaseInvestmentStruc _workStruc;
		/// <summary>
		/// UI-only flag kept outside the record, so changing it never affects Dirty.
		/// </summary>
		private bool _isNewInvestment;
		/// <summary>
		/// Display ordering kept outside the record; it has no equality guard and never touches
		/// Dirty.
		/// </summary>
		private int _sortOrder;

	    public int CaseInvestmentId
	    {
	        get { return _workStruc.CaseInvestmentId; }
	        // The equality guard keeps an unchanged assignment from raising a notification or
	        // marking the record changed; the other guarded setters follow the same pattern.
	        set { if (_workStruc.CaseInvestmentId == value)
                    return;
                _workStruc.CaseInvestmentId = value;
                RaisePropertyChanged("CaseInvestmentId");
	            Dirty = RecordStatus.Change; }
	    }

        public int CaseCaseId
        {
            get { return _workStruc.CaseCaseId; }
            set { if (_workStruc.CaseCaseId == value)
                    return;
            _workStruc.CaseCaseId = value;
            RaisePropertyChanged("CaseCaseId");
            Dirty = RecordStatus.Change; }
        }

        public int CorpQualifierId
        {
            get { return _workStruc.CorpQualifierId; }
            set { if (_workStruc.CorpQualifierId == value)
                    return;
            _workStruc.CorpQualifierId = value;
            RaisePropertyChanged("CorpQualifierId");
            Dirty = RecordStatus.Change; }
        }

        /// <summary>
        /// Besides LinkDateId itself, a real change also notifies CaseInvestmentId and
        /// ResolvedDate.
        /// </summary>
        public int LinkDateId
        {
            get { return _workStruc.LinkDateId; }
            set {    if (_workStruc.LinkDateId != value)
                     {
                        _workStruc.LinkDateId = value;
                        RaisePropertyChanged("LinkDateId");
                        RaisePropertyChanged("CaseInvestmentId");
                        RaisePropertyChanged("ResolvedDate");
                        Dirty = RecordStatus.Change;
                     }

                // LinkDate and LinkedDate are re-notified on every assignment, even an unchanged
                // one, so bound link-date displays refresh each time the id is set.
                RaisePropertyChanged("LinkDate");
                RaisePropertyChanged("LinkedDate");
            }
        }

        /// <summary>
        /// The getter trims but the setter compares against the untrimmed stored text. For example,
        /// a stored "Pump " reads as "Pump", yet assigning "Pump" still counts as a change.
        /// </summary>
        public string Label
        {
            get { return _workStruc.Label.Trim(); }
            set { if (_workStruc.Label == value)
                    return;
                _workStruc.Label = value;
                RaisePropertyChanged("Label");
                Dirty = RecordStatus.Change; }
        }

        public double TangibleValue
        {
            get { return _workStruc.TangibleValue; }
            // The Double.Epsilon tolerance treats only equal values, or values one smallest double
            // apart, as unchanged; any visible difference marks the record changed.
            set { if (Math.Abs(_workStruc.TangibleValue - value) <= Double.Epsilon)
                    return;
                _workStruc.TangibleValue = value;
                RaisePropertyChanged("TangibleValue");
                Dirty = RecordStatus.Change; }
        }

        public double InTangibleValue
        {
            get { return _workStruc.InTangibleValue; }
            set { if (Math.Abs(_workStruc.InTangibleValue - value) <= Double.Epsilon)
                    return;
                _workStruc.InTangibleValue = value;
                RaisePropertyChanged("InTangibleValue");
                Dirty = RecordStatus.Change; }
        }

        public int EcoIndicators
        {
            get { return _workStruc.EcoIndicators; }
            set { if (_workStruc.EcoIndicators == value)
                    return;
                _workStruc.EcoIndicators = value;
                RaisePropertyChanged("EcoIndicators");
                Dirty = RecordStatus.Change; }
        }

        public bool IsNewInvestment
        {
            get { return _isNewInvestment; }
            set
            {
                if (_isNewInvestment == value)
                    return;
                _isNewInvestment = value;
                RaisePropertyChanged("IsNewInvestment");
            }
        }
        public int sortOrder
		{
			get { return _sortOrder; }
			set
			{
				_sortOrder = value;
				RaisePropertyChanged("sortOrder");
			}
		}

        /// <summary>
        /// The status is stored in the wrapped record, so it travels with the record through the
        /// conversion operators.
        /// </summary>
        public override RecordStatus Dirty
        {
            get
            {
                return _workStruc.Status;
            }
            set
            {
                // While loading, only a reset to Clean is accepted, so bindings that fire during a
                // load cannot flag the record as edited.
                if (Loading > 0 && value != RecordStatus.Clean)
                    return;
                if (_workStruc.Status == value)
                    return;
                // Once the record holds any non-Clean status, a later Change request leaves that
                // status in place. For example, a record already in some other non-Clean state
                // stays in that state after an edit. A reset to Clean is accepted whenever it
                // differs from the current status.
                if (_workStruc.Status != RecordStatus.Clean && value == RecordStatus.Change)
                    return;
                _workStruc.Status = value;
            }
        }

        /// <summary>
        /// Fixed combo entries; only the Id would be stored, and the Value text is what the sorted
        /// views order by.
        /// </summary>
        readonly List<ComboKeyValuePair> _costItems = new List<ComboKeyValuePair> {new ComboKeyValuePair {Id=0, Value="Gross"}, new ComboKeyValuePair {Id=1, Value="Net"}};
        /// <summary>
        /// Starts empty and is filled from the category source on the first read of
        /// ReportInvestmentCatListKvp.
        /// </summary>
        private ObservableCollection<ComboKeyValuePair> _reportInvestmentCatListKvp = new ObservableCollection<ComboKeyValuePair>();
        /// <summary>
        /// Controls the panel for typing a new report category; both the add and cancel commands
        /// collapse it again.
        /// </summary>
        private Visibility _reportInvestmentCatVisibility = Visibility.Collapsed;
        private string _reportInvestmentCatNewItem = "";
        readonly List<ComboKeyValuePair> _riskTypeItems = new List<ComboKeyValuePair> {new ComboKeyValuePair {Id=0, Value="Inherited"}, new ComboKeyValuePair {Id=1, Value="Compounded"}};
        private List<ComboKeyValuePair> _isTangibleItems = new List<ComboKeyValuePair> { new ComboKeyValuePair { Id = 0, Value = "Intangible" }, new ComboKeyValuePair { Id = 1, Value = "Tangible" } };
        /// <summary>
        /// Held only in this view model; it is never written to the record.
        /// </summary>
        private ComboKeyValuePair _selectedReportInvestmentCat;

        /// <summary>
        /// Used by the explicit conversion operator and by callers that need no Parent.
        /// </summary>
        public CaseInvestmentCl()
        {
            _workStruc = new CaseInvestmentStruc();
        }

        public CaseInvestmentCl(CaseInvestmentViewModel pParent)
        {
            _workStruc = new CaseInvestmentStruc();
            Parent = pParent;
        }

        /// <summary>
        /// LoadList copies this onto every item it creates.
        /// </summary>
        protected CaseInvestmentViewModel Parent { get; set; }

        /// <summary>
        /// The wrapper gets no Parent and keeps whatever status the record already carries.
        /// </summary>
        public static explicit operator CaseInvestmentCl(CaseInvestmentStruc x)
        {
            return new CaseInvestmentCl{_workStruc=x};
        }

        public static explicit operator CaseInvestmentStruc (CaseInvestmentCl x)
        {
            // A null wrapper has no record to return, so the conversion refuses it instead of
            // producing a default record.
            if (x==null) throw new InvalidOperationException();
            return x._workStruc;
        }

        /// <summary>
        /// Clears pList and refills it from the current-case singleton's investment list in stored
        /// order. Only this instance's loading counter is raised. Any exception is logged at Info
        /// level and swallowed, so pList may be left partly filled. The finally block always lowers
        /// the counter again.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CaseInvestmentCl> pList)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass my = PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance;
                foreach ( CaseInvestmentStruc dr in my.CaseInvestmentList)
                {
                   CaseInvestmentCl vm = (CaseInvestmentCl) dr;
                    if (Parent != null)
                    {
                        vm.Parent = Parent;
                    }
                    // The Dirty setter accepts Clean even outside a load, so each loaded item
                    // starts Clean whatever status its record held.
                    vm.Dirty = RecordStatus.Clean;   // Do not call a LogUpdate trigger that will save it again.
                    pList.Add(vm);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.DataLayer, LogLevelEnum.Info);
            }
            finally
            {
                DecrementLoading();
            }
        }

		#region IComparer Members

		/// <summary>
		/// Null entries sort before any item, and two nulls are equal. Otherwise items are ordered
		/// by CaseInvestmentId; for example, ids 7 and 3 give a positive result, placing 3 first.
		/// </summary>
		public int Compare(CaseInvestmentCl x, CaseInvestmentCl y)
		{
			if (x == null)
				if (y == null)
					return 0;
				else
					return -1;
			else
				if (y == null)
				return 1;
			else
				return x.CaseInvestmentId.CompareTo(y.CaseInvestmentId);
		}

		#endregion

	    /// <summary>
	    /// Uses the same key as Compare, so sorting through either path gives the same order.
	    /// </summary>
	    public override int CompareTo(CaseInvestmentCl other)
        {
        	return CaseInvestmentId.CompareTo (other.CaseInvestmentId);
        }

        /// <summary>
        /// Copies only the key into the caller's record; all other fields of workStruc are left as
        /// they were.
        /// </summary>
        public void PrimeUnique(ref CaseInvestmentStruc workStruc, CaseInvestmentCl cv)
        {
          workStruc.CaseInvestmentId = cv.CaseInvestmentId;
        }

        /// <summary>
        /// Always empty; validation is reported per column through the indexer.
        /// </summary>
        public string Error { get { return String.Empty; } }
		/// <summary>
		/// TangibleValue and InTangibleValue are checked together, and an error appears only when
		/// both are zero or less. For example, tangible 0 with intangible 500 passes, while 0 and
		/// -1 fail. Both columns then show the same message, and columns not listed never report an
		/// error.
		/// </summary>
		public string this[string columnName]
        {
            get
            {
                var result = String.Empty;
				switch (columnName)
                {
                    case "Label":
						if (String.IsNullOrEmpty(this.Label))
							result = "Investment Label is required";
                        break;
                    case "TangibleValue":
                    case "InTangibleValue":
                        if (this.TangibleValue <= 0 && this.InTangibleValue <= 0)
							result = "Investment Amount is required";
                        break;
                    default:
                        break;
                }

                return result;
            }
        }


	    #region Financial Tab

		/// <summary>
		/// The getter creates a hard link at the user's default date when the record has none. It
		/// re-wraps the record's link date when no wrapper is cached, the ids differ, or the id is
		/// -1, and an id of -1 re-wraps on every read. Each wrap subscribes LinkChanged, and the
		/// display text is refreshed on every read.
		/// </summary>
		[Bindable(true)]
        public CorpLinkDateCl LinkDate
		{
			get
			{
			     if (_workStruc.LinkDate == null)
			     {
                    _workStruc.LinkDate = new CorpLinkDateStruc {LinkType = Link_DatesEnum.Link_Hard, LinkDate = CurrentUser.DefaultDate};
                    _linkDate = (CorpLinkDateCl)_workStruc.LinkDate;
                    _linkDate.AddHandler(LinkChanged);
				}

			     if (_linkDate == null || _linkDate.LinkDateId != _workStruc.LinkDate.LinkDateId || _workStruc.LinkDate.LinkDateId == -1)
			     {
                     _linkDate = (CorpLinkDateCl)_workStruc.LinkDate;
                    _linkDate.AddHandler(LinkChanged);
				}

			    _linkDate.UpdateText();
                return _linkDate;
			}
			set
			{
				if (value == null)
                    return;
				// Assigning a link date equal to the stored one is ignored, so no handler or
				// notification is added.
				if (_workStruc.LinkDate == (CorpLinkDateStruc)value)
					return;
			    // Setting a link date does not mark the record changed by itself; later edits
			    // inside the link date do so through LinkChanged.
			    _linkDate = value;
			    _linkDate.AddHandler(LinkChanged);
                _linkDate.UpdateText();
                _workStruc.LinkDate = (CorpLinkDateStruc)value;
				IncrementLoading();     // Don't call Dirty = true from within a load routine
				RaisePropertyChanged("LinkDate");
				DecrementLoading();
			}
		}

		/// <summary>
		/// Edits made inside the wrapped link date mark this investment changed, and bound
		/// link-date displays are refreshed.
		/// </summary>
		public void LinkChanged(object sender, PropertyChangedEventArgs e)
		{
            Dirty = RecordStatus.Change;
		    RaisePropertyChanged("LinkDate");
		}

		private CorpLinkDateCl _linkDate;

        /// <summary>
        /// Writes the same record field as DepreciationInvestmentCatId, but without adjusting the
        /// link date type.
        /// </summary>
        public int DepreciationCatId
        {
            get { return _workStruc.DepreciationCatId; }
            set { if (_workStruc.DepreciationCatId == value)
                    return;
                _workStruc.DepreciationCatId = value;
                RaisePropertyChanged("DepreciationCatId");
                Dirty = RecordStatus.Change; }
        }

	    public ComboKeyValuePair SelectedReportInvestmentCat
	    {
	        get { return _selectedReportInvestmentCat; }
            set
            {
                if (_selectedReportInvestmentCat == value)
                    return;
                _selectedReportInvestmentCat = value;
                RaisePropertyChanged("SelectedReportInvestmentCat");
            }
	    }

		/// <summary>
		/// On a real change, the link type is adjusted before the new id is stored. An abandonment
		/// category (RunAfterEcl &gt; 0) forces an Ecl link. Leaving such a category turns an Ecl
		/// link back into Hard, while other link types stay as they are. Reading LinkDate here may
		/// first create the default hard link.
		/// </summary>
		public int DepreciationInvestmentCatId
		{
            get { return _workStruc.DepreciationCatId; }
			set
			{
				if (_workStruc.DepreciationCatId != value)
				{
					if (IsAbandonment(value))
					{
						LinkDate.LinkType = Link_DatesEnum.Link_Ecl;
						RaisePropertyChanged("LinkDate");
					}
					else if (LinkDate.LinkType == Link_DatesEnum.Link_Ecl)
					{
						LinkDate.LinkType = Link_DatesEnum.Link_Hard;
						RaisePropertyChanged("LinkDate");
					}

					_workStruc.DepreciationCatId = value;
					RaisePropertyChanged("DepreciationInvestmentCatId");
					Dirty = RecordStatus.Change;
				}
			}
		}

		/// <summary>
		/// Translates between the category id and its label using DepreciationInvestmentCatListKvp.
		/// An unknown id reads as an empty string.
		/// </summary>
		public string DepreciationInvestmentCatLabel
		{
			get
			{
				var catVm = DepreciationInvestmentCatListKvp.Where(x => x.Id == DepreciationInvestmentCatId).FirstOrDefault();
				if (catVm != null)
				{
					return catVm.Value;
				}

				return string.Empty;
			}
			set
			{
				// The first entry with that label wins. An unknown label sets the id to -1 and
				// leaves the stored InvestmentCatLabel unchanged.
				var catVm = DepreciationInvestmentCatListKvp.Where(x => x.Value == value).FirstOrDefault();
				if (catVm != null)
				{
					_workStruc.InvestmentCatLabel = catVm.Value;
					DepreciationInvestmentCatId = catVm.Id;
				}
				else
				{
					DepreciationInvestmentCatId = -1;
				}

				RaisePropertyChanged("DepreciationInvestmentCatLabel");
			}
		}

        /// <summary>
        /// No equality guard here or in InvestmentMultiplier, so every assignment notifies and
        /// requests Change, even with the same value.
        /// </summary>
        public int InService
        {
            get { return _workStruc.InService; }
            set { _workStruc.InService = value;
                RaisePropertyChanged("InService");
                Dirty = RecordStatus.Change; }
        }

        public double InvestmentMultiplier
        {
            get { return _workStruc.InvestmentMultiplier; }
            set { _workStruc.InvestmentMultiplier = value;
                RaisePropertyChanged("InvestmentMultiplier");
                Dirty = RecordStatus.Change; }
        }

        public double CustomWorkingInterest
        {
            get { return _workStruc.CustomWorkingInterest; }
            set
            {
                // A strict comparison against Double.Epsilon treats only exactly equal values as
                // unchanged.
                if (Math.Abs(_workStruc.CustomWorkingInterest - value) < Double.Epsilon)
                    return;
                _workStruc.CustomWorkingInterest = value;
                RaisePropertyChanged("CustomWorkingInterest");
                Dirty = RecordStatus.Change;
            }
        }

        public bool CustomInterestEnabled
        {
            get { return _workStruc.CustomInterestEnabled; }
            set
            {
                if (value == _workStruc.CustomInterestEnabled)
                    return;
                _workStruc.CustomInterestEnabled = value;
                RaisePropertyChanged("CustomInterestEnabled");
                Dirty = RecordStatus.Change;
            }
        }

		/// <summary>
		/// Labels only, built once from the shared category source; ReportInvestmentCatAdd does not
		/// add to it.
		/// </summary>
		private ObservableCollection<string> _reportInvestmentCatList;

		public ObservableCollection<string> ReportInvestmentCatList
		{
			get
			{
				if (_reportInvestmentCatList == null)
				{
					_reportInvestmentCatList = new ObservableCollection<string>();

					ReportInvestmentCatListSource.ForEach(i => _reportInvestmentCatList.Add(i.Label));
				}

				return _reportInvestmentCatList;
			}
		}

        /// <summary>
        /// Refilled whenever the collection is empty, so an empty source is queried again on each
        /// read.
        /// </summary>
        public ObservableCollection<ComboKeyValuePair> ReportInvestmentCatListKvp
        {
            get
            {
                if (_reportInvestmentCatListKvp.Count == 0)
                {
                    ReportInvestmentCatListSource.ForEach(i => _reportInvestmentCatListKvp.Add(new ComboKeyValuePair() { Id = i.InvestmentCatId, Value = i.Label }));
                }

                return _reportInvestmentCatListKvp;
            }

            set
            {
                _reportInvestmentCatListKvp = value;
                RaisePropertyChanged("ReportInvestmentCatListKvp");
            }
        }

        private CollectionViewSource _reportInvestmentCatListKvpCvs = null;

        /// <summary>
        /// Sorted by label, the view starts positioned on the entry whose Id matches
        /// DepreciationInvestmentCatId. The handler is attached before MoveCurrentTo, so the
        /// initial positioning also runs it, which changes nothing because the id already matches.
        /// Later selections write the chosen Id back through DepreciationInvestmentCatId, including
        /// its link-type adjustment.
        /// </summary>
        public CollectionViewSource ReportInvestmentCatListKvpCvs
        {
            get
            {
                if (_reportInvestmentCatListKvpCvs == null)
                {
                    _reportInvestmentCatListKvpCvs = new CollectionViewSource();
                    _reportInvestmentCatListKvpCvs.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
                    _reportInvestmentCatListKvpCvs.Source = ReportInvestmentCatListKvp;
                    _reportInvestmentCatListKvpCvs.View.CurrentChanged += ReportInvestmentCatListKvpCvsCurrentChanged;
                    var result = ReportInvestmentCatListKvp.FirstOrDefault(t => t.Id == DepreciationInvestmentCatId);

                    if (result != null)
                    {
                        _reportInvestmentCatListKvpCvs.View.MoveCurrentTo(result);
                    }
                }

                return _reportInvestmentCatListKvpCvs;
            }

            set
            {
                _reportInvestmentCatListKvpCvs = value;
                RaisePropertyChanged("ReportInvestmentCatListKvpCvs");
            }
        }

        /// <summary>
        /// A cleared selection leaves the stored category unchanged.
        /// </summary>
        private void ReportInvestmentCatListKvpCvsCurrentChanged(object sender, EventArgs e)
        {
            var lcv = sender as ListCollectionView;
            ComboKeyValuePair value = null;

            if (lcv != null)
            {
                value = lcv.CurrentItem as ComboKeyValuePair;
            }

            if (value != null)
            {
                DepreciationInvestmentCatId = value.Id;
            }
        }

		private phdBaseListCl<CorpInvestmentCatStruc> _reportInvestmentCatListSource;
		/// <summary>
		/// Loaded once from the category singleton. It is shared by both report category lists and
		/// passed by ref to SetInvestmentCat, which may replace it.
		/// </summary>
		private phdBaseListCl<CorpInvestmentCatStruc> ReportInvestmentCatListSource
		{
			get
			{
				if (_reportInvestmentCatListSource == null)
				{
					var investCatClass = CorpInvestmentCatClass.CorpInvestmentCatClassInstance;
					_reportInvestmentCatListSource = investCatClass.getInvestmentList();
				}

				return _reportInvestmentCatListSource;
			}
		}

		private ICommand _addReportInvestmentCatCommand;
		/// <summary>
		/// Created once on first read. Its can-execute check always allows adding.
		/// </summary>
		public ICommand AddReportInvestmentCatCommand
		{
			get
			{
				return _addReportInvestmentCatCommand ??
				  (_addReportInvestmentCatCommand = new DelegateCommand<object>(ReportInvestmentCatAdd, ReportInvestmentCatCanAdd));
			}
		}

        private ICommand _cancelAddReportInvestmentCatCommand;
        public ICommand CancelAddReportInvestmentCatCommand
        {
            get
            {
                return _cancelAddReportInvestmentCatCommand ??
                  (_cancelAddReportInvestmentCatCommand = new DelegateCommand<object>(ReportInvestmentCatCancelAdd, ReportInvestmentCatCanCancelAdd));
            }
        }

        private CollectionViewSource _costItemsCvs = null;
        private CollectionViewSource _riskTypeItemsCvs = null;
		private ObservableCollection<string> _depreciationInvestmentCatList;
        private CollectionViewSource _isTangibleItemsCvs = null;
        private ObservableCollection<ComboKeyValuePair> _depreciationInvestmentCatListKvp = null;

        /// <summary>
        /// The initial selection is always the entry with Id 0, the Gross entry, whatever the
        /// record holds. Sorting by Value also lists Gross before Net.
        /// </summary>
        public CollectionViewSource CostItemsCvs
        {
            get
            {
                if (_costItemsCvs == null)
                {
                    _costItemsCvs = new CollectionViewSource();
                    _costItemsCvs.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
                    _costItemsCvs.Source = this.CostItems;
                    _costItemsCvs.View.CurrentChanged += CostItemsCvsCurrentChanged;

                    ComboKeyValuePair found = null;
                    int findID = 0;
                    for (int i = 0; i < CostItems.Count; i++)
                    {
                        if (CostItems[i].Id == findID)
                        {
                            found = CostItems[i];
                        }
                    }

                    _costItemsCvs.View.MoveCurrentTo(found);
                }

                return _costItemsCvs;
            }

            set
            {
                _costItemsCvs = value;
                RaisePropertyChanged("CostItemsCvs");
            }
        }

        private void CostItemsCvsCurrentChanged(object sender, EventArgs e)
        {
            var lcv = sender as ListCollectionView;
            ComboKeyValuePair value = null;

            if (lcv != null)
            {
                value = lcv.CurrentItem as ComboKeyValuePair;
            }

            if (value != null)
            {
                int id = value.Id;
            }
        }

        public List<ComboKeyValuePair> CostItems
        {
            get { return _costItems; }
        }

        /// <summary>
        /// The initial selection is the entry whose Id equals EcoIndicators; for example, 1 selects
        /// Compounded. If no entry matches, MoveCurrentTo(null) leaves no current item, and the
        /// handler then makes no change.
        /// </summary>
        public CollectionViewSource RiskTypeItemsCvs
        {
            get
            {
                if (_riskTypeItemsCvs == null)
                {
                    _riskTypeItemsCvs = new CollectionViewSource();
                    _riskTypeItemsCvs.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
                    _riskTypeItemsCvs.Source = this.RiskTypeItems;
                    _riskTypeItemsCvs.View.CurrentChanged += RiskTypeItemsCvsCurrentChanged;
                    ComboKeyValuePair value = null;

                    for (int i = 0; i < RiskTypeItems.Count; i++)
                    {
                        if (RiskTypeItems[i].Id == EcoIndicators)
                        {
                            value = RiskTypeItems[i];
                        }
                    }

                    _riskTypeItemsCvs.View.MoveCurrentTo(value);
                }

                return _riskTypeItemsCvs;
            }

            set
            {
                _riskTypeItemsCvs = value;
                RaisePropertyChanged("RiskTypeItemsCvs");
            }
        }

        /// <summary>
        /// Writes the chosen risk type Id into EcoIndicators, which marks the record changed when
        /// the value differs.
        /// </summary>
        private void RiskTypeItemsCvsCurrentChanged(object sender, EventArgs e)
        {
            var lcv = sender as ListCollectionView;

            if (lcv == null)
            {
                return;
            }

            var value = lcv.CurrentItem as ComboKeyValuePair;

            if (value != null)
            {
                EcoIndicators = value.Id;
            }
        }

        public List<ComboKeyValuePair> RiskTypeItems
        {
            get { return _riskTypeItems; }
        }

        /// <summary>
        /// Saves the typed label through the category singleton, which returns the new id, then
        /// mirrors the new entry into both id/label lists. The typed text is read for both entries
        /// before it is cleared. Moving the report view onto the new item already selects it
        /// through its handler, and the final assignment sets the same id directly.
        /// </summary>
        private void ReportInvestmentCatAdd(object parameter)
        {
            var newId = CorpInvestmentCatClass.CorpInvestmentCatClassInstance.SetInvestmentCat(ref _reportInvestmentCatListSource, ReportInvestmentCatNewItem);
            var newItem = new ComboKeyValuePair { Id = newId, Value = ReportInvestmentCatNewItem };

            ReportInvestmentCatListKvp.Add(newItem);
            ReportInvestmentCatListKvpCvs.View.MoveCurrentTo(newItem);
            ReportInvestmentCatVisibility = Visibility.Collapsed;
            DepreciationInvestmentCatListKvp.Add(new ComboKeyValuePair { Id = newId, Value = ReportInvestmentCatNewItem });
            ReportInvestmentCatNewItem = "";
            DepreciationInvestmentCatId = newId;
        }

        /// <summary>
        /// Hides the entry panel and discards the typed text without touching any category list or
        /// the record.
        /// </summary>
        private void ReportInvestmentCatCancelAdd(object parameter)
        {
            var vm = (CaseInvestmentCl)parameter;
            ReportInvestmentCatVisibility = Visibility.Collapsed;
            ReportInvestmentCatNewItem = "";
        }

        public Visibility ReportInvestmentCatVisibility
        {
            get
            {
                return _reportInvestmentCatVisibility;
            }
            set
            {
                _reportInvestmentCatVisibility = value;
                RaisePropertyChanged("ReportInvestmentCatVisibility");
            }
        }

        public string ReportInvestmentCatNewItem
        {
            get
            {
                return _reportInvestmentCatNewItem;
            }
            set
            {
                _reportInvestmentCatNewItem = value;
                RaisePropertyChanged("ReportInvestmentCatNewItem");
            }
        }

        private bool ReportInvestmentCatCanAdd(object param)
		{
			return true;
		}

        private bool ReportInvestmentCatCanCancelAdd(object param)
        {
            return true;
        }

		/// <summary>
		/// Built once from its own call to getInvestmentList, and it leaves out the "&lt;None&gt;"
		/// and "All" labels. The id/label list below keeps every label.
		/// </summary>
		public ObservableCollection<string> DepreciationInvestmentCatList
		{
			get
			{
				if (_depreciationInvestmentCatList == null)
				{
					var catListSource = CorpInvestmentCatClass.CorpInvestmentCatClassInstance.getInvestmentList();

					_depreciationInvestmentCatList = new ObservableCollection<string>();
					catListSource
					  .Where(i => i.Label != "<None>" && i.Label != "All")
					  .ToList()
					  .ForEach(i => _depreciationInvestmentCatList.Add(i.Label));
				}

				return _depreciationInvestmentCatList;
			}
		}

        public List<ComboKeyValuePair> IsTangibleItems
        {
            get { return _isTangibleItems; }
        }

        /// <summary>
        /// The loop ends on the last entry of IsTangibleItems, so the view always starts on the
        /// Tangible item with Id 1, whatever the record holds.
        /// </summary>
        public CollectionViewSource IsTangibleItemsCvs
        {
            get
            {
                if (_isTangibleItemsCvs == null)
                {
                    _isTangibleItemsCvs = new CollectionViewSource();
                    _isTangibleItemsCvs.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
                    _isTangibleItemsCvs.Source = this.IsTangibleItems;
                    _isTangibleItemsCvs.View.CurrentChanged += IsTangibleItemsCvsCurrentChanged;
                    ComboKeyValuePair value = null;

                    for (int i = 0; i < IsTangibleItems.Count; i++)
                    {
                        int compareValue = IsTangibleItems[i].Id;
                        value = IsTangibleItems[i];
                    }

                    _isTangibleItemsCvs.View.MoveCurrentTo(value);
                }

                return _isTangibleItemsCvs;
            }

            set
            {
                _isTangibleItemsCvs = value;
                RaisePropertyChanged("IsTangibleItemsCvs");
            }
        }

        private void IsTangibleItemsCvsCurrentChanged(object sender, EventArgs e)
        {
            var lcv = sender as ListCollectionView;

            if (lcv == null)
            {
                return;
            }

            var value = lcv.CurrentItem as ComboKeyValuePair;

            if (value == null)
            {
                return;
            }

            var itemId = value.Id;
        }

        /// <summary>
        /// Built once from its own call to getInvestmentList, separate from
        /// ReportInvestmentCatListSource. ReportInvestmentCatAdd appends to it directly so new
        /// categories appear without a reload.
        /// </summary>
        public ObservableCollection<ComboKeyValuePair> DepreciationInvestmentCatListKvp
        {
            get
            {
                if (_depreciationInvestmentCatListKvp == null)
                {
                    var catListSource = CorpInvestmentCatClass.CorpInvestmentCatClassInstance.getInvestmentList();

                    _depreciationInvestmentCatListKvp = new ObservableCollection<ComboKeyValuePair>();
                       catListSource.ForEach(i => _depreciationInvestmentCatListKvp.Add(new ComboKeyValuePair { Id = i.InvestmentCatId, Value = i.Label }));
                }

                return _depreciationInvestmentCatListKvp;
            }

            set
            {
                _depreciationInvestmentCatListKvp = value;
                RaisePropertyChanged("DepreciationInvestmentCatListKvp");
            }
        }

        private CollectionViewSource _depreciationInvestmentCatListKvpCvs = null;

        /// <summary>
        /// Same pattern as the report category view. It starts on the entry matching
        /// DepreciationInvestmentCatId, and the last match wins if ids repeat. Later selections
        /// write back through that property.
        /// </summary>
        public CollectionViewSource DepreciationInvestmentCatListKvpCvs
        {
            get
            {
                if (_depreciationInvestmentCatListKvpCvs == null)
                {
                    _depreciationInvestmentCatListKvpCvs = new CollectionViewSource();
                    _depreciationInvestmentCatListKvpCvs.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
                    _depreciationInvestmentCatListKvpCvs.Source = DepreciationInvestmentCatListKvp;
                    _depreciationInvestmentCatListKvpCvs.View.CurrentChanged += DepreciationInvestmentCatListKvpCvsCurrentChanged;
                    ComboKeyValuePair found = null;

                    for (int i = 0; i < DepreciationInvestmentCatListKvp.Count; i++)
                    {
                        if (DepreciationInvestmentCatListKvp[i].Id == DepreciationInvestmentCatId)
                        {
                            found = DepreciationInvestmentCatListKvp[i];
                        }
                    }

                    _depreciationInvestmentCatListKvpCvs.View.MoveCurrentTo(found);
                }

                return _depreciationInvestmentCatListKvpCvs;
            }

            set
            {
                _depreciationInvestmentCatListKvpCvs = value;
                RaisePropertyChanged("DepreciationInvestmentCatListKvpCvs");
            }
        }

        /// <summary>
        /// A cleared selection leaves the stored category unchanged.
        /// </summary>
        private void DepreciationInvestmentCatListKvpCvsCurrentChanged(object sender, EventArgs e)
        {
            var lcv = sender as ListCollectionView;
            ComboKeyValuePair value = null;

            if (lcv != null)
            {
                value = lcv.CurrentItem as ComboKeyValuePair;
            }

            if (value != null)
            {
                DepreciationInvestmentCatId = value.Id;
            }
        }

		/// <summary>
		/// Reloads the category table when its work list is missing or empty. The method returns
		/// true only for a category row with that id whose RunAfterEcl is above zero; for example,
		/// 1 gives true and 0 gives false. An unknown id or a list that is still null gives false.
		/// </summary>
		private bool IsAbandonment(int catId)
		{
			if (CorpInvestmentCatClass.CorpInvestmentCatClassInstance == null || CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList == null || CorpInvestmentCatClass.CorpInvestmentCatClassInstance.WorkList.Count == 0)
			{
				CorpInvestmentCatClass.CorpInvestmentCatClassInstance.getAll();
			}

			if (CorpInvestmentCatClass.CorpInvestmentCatClassInstance?.WorkList == null)
			{
				return false;
			}

			var row = CorpInvestmentCatClass.CorpInvestmentCatClassInstance?.WorkList.ToList().FirstOrDefault(x => x.InvestmentCatId == catId);

			if (row != null)
			{
				return (row.RunAfterEcl > 0) ? true : false;
			}

			return false;
		}

        #endregion
	}
}
