/*
 * Backs the case ownership editor. It exposes the current case's ownership records, the lookup
 * lists behind its combo boxes, the reversion menu that adds records, and the blended ownership
 * table with date search. The constructor fills every list, builds the commands and subscribes to
 * the Case_Changed and GroupEcoGroupCompiled events. Both handlers re-raise the title and the
 * blended flag, and they reload the blended rows when the first group property asks for blended
 * ownership. New records go into the OwnershipList of CurrentCaseCl.Instance with negative ids,
 * and Dispose drops the event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    public class UcOwnershipViewModel: NotifiableDataViewModel,IDisposable
    {
        private string _ownershipTitle ;
        private string _searchBlendedText ;
        private bool _isBlendedOwnership ;
        private BlendedOwnership _selectedBlendedOwnership ;
        private ObservableCollection<BlendedOwnership> _blendedOwnList ;
        private CaseOwnershipCl _currentOwnershipSelected ;
        /// <summary>
        /// Context menu items built by CreateCommands, one for each reversion type that can be
        /// added; Initial is not among them.
        /// </summary>
        public List<MenuItem> Commands;
        private bool _recordsAreExpanded;
        /// <summary>
        /// The handler delegates are kept in fields, so the objects handed to _lclEvent stay
        /// referenced by this view model for as long as it lives.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanged;
        private Action<object, PhdEventArgs<string>> _onGroupCompiled;
            
        private localEventCl _lclEvent;
        /// <summary>
        /// Last ownership id issued by ExecuteMethod before it is negated; it stays zero until the
        /// first record is added.
        /// </summary>
        private int _newId;
        public CurrentCaseCl Instance { get;set; }

        public CaseOwnershipCl InitialOwnership { get; set; }

        public CaseOwnershipCl CurrentOwnershipSelected
        {
            get { return _currentOwnershipSelected; }
            set
            {
                _currentOwnershipSelected = value;
                OnPropertyChanged("CurrentOwnershipSelected");
                // ReversionIsEditable depends on the selection, so it is raised here too.
                OnPropertyChanged("ReversionIsEditable");
            }
        }

        public string OwnershipTitle
        {
            get
            {
                // Recomputed on every read from the first group property, so raising
                // OwnershipTitle is what makes bindings read it again.
                var list = CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList;
                if (list.Count > 0)
                    _ownershipTitle = list[0].UseBlendedOwnership
                        ? UIResources.OwnershipBlendedTitle
                        : UIResources.OwnershipAllTitle;
                else
                    _ownershipTitle = UIResources.OwnershipAllTitle;
                return _ownershipTitle;
            }
        }

        public ObservableCollection<BlendedOwnership> BlendedOwnList
        {
            get
            {
                // Created on first read, so bindings and GetBlendedOwnList share the same
                // collection instance.
                if (_blendedOwnList == null)
                    _blendedOwnList = new ObservableCollection<BlendedOwnership>();
                return _blendedOwnList;
            }
        }

        /// <summary>
        /// Computed from the count, so GetBlendedOwnList raises it after it refills the collection.
        /// </summary>
        public bool HasBlendedData => BlendedOwnList.Count > 0;

        public string SearchBlendedText
        {
            get { return _searchBlendedText; }
            set
            {
                _searchBlendedText = value;
                OnPropertyChanged("SearchText");
                OnPropertyChanged("InSearchMode");
                // Blank text never starts a search.
                if (!string.IsNullOrWhiteSpace(_searchBlendedText))
                    LoadFindDate();
            }
        }

        public BlendedOwnership SelectedBlendedOwnership
        {
            get { return _selectedBlendedOwnership; }
            set
            {
                _selectedBlendedOwnership = value;
                OnPropertyChanged("SelectedBlendedOwnership");
            }
        }
        public bool IsBlendedOwnership
        {
            get
            {
                var list = CurrentCaseClass.CurrentCaseClassInstance.GroupPropertiesList;
                // True only when at least one group property exists and the first one has
                // UseBlendedOwnership set; an empty list means not blended.
                _isBlendedOwnership = list.Count > 0 && list[0].UseBlendedOwnership;
                return _isBlendedOwnership;
            }
        }

        public bool ReversionIsEditable
        {
            get
            {
                // With nothing selected the reversion is editable; otherwise it is locked only for
                // the record whose id matches InitialOwnership's.
                if (_currentOwnershipSelected == null)
                    return true;
                return InitialOwnership.CaseOwnershipId != CurrentOwnershipSelected.CaseOwnershipId;
            }
        }

        public bool ExpenseRevenueEnabled
        {
            get { return true; }
        }

        public bool DiscountRateEnabled
        {
            // Compares against the literal used in CreateCashFlowList, so the two strings must
            // stay identical.
            get { return CashFlowSelected == "Discounted"; }
        }

        public List<string> AddOwnershipMenu { get; set; }
        public string AddOwnershipMenuItemSelected { get; set; }

        public List<string> NetProfitsIntType { get; set; }
        public string NetProfitsIntTypeSelected { get; set; }

        public List<string> GrossNetType { get; set; }
        public string GrossNetTypeSelected { get; set; }

        public List<string> CashFlowOption { get; set; }
        public string CashFlowSelected { get; set; }

        public List<string> ProductListType { set; get; }
        public string ProductSelected { set; get; }

        public List<string> AddAdjustedOwnerShipProductList { get; set; }
        public string AddAdjustedOwnerShipProductSelected { get; set; }

        public ICommand ToggleExpandCollapseCommand { get; private set; }
        public bool RecordsAreExpanded
        {
            get { return _recordsAreExpanded; }
            set
            {
                _recordsAreExpanded = value;
                OnPropertyChanged("RecordsAreExpanded");
            }
        }

        public UcOwnershipViewModel()
        {
            Instance = CurrentCaseCl.Instance;
            OnPropertyChanged("OwnershipTitle");
            OnPropertyChanged("IsBlendedOwnership");
            CreateAddOwnershipMenuItem();
            CreateNetProfitsIntTypeList();
            CreateGrossNetTypeList();
            CreateCashFlowList();
            CreateProductList();
            CreateCommands();
            CreateAdjProductList();
            ToggleExpandCollapseCommand = new DelegateCommand<bool>(OnToggleExpandCollapse);
            RecordsAreExpanded = true;//ownership all should be expanded by default
            // Blended rows load only for blended cases; otherwise BlendedOwnList stays empty and
            // HasBlendedData is false.
            if (IsBlendedOwnership)
            {
                GetBlendedOwnList();
            }
            _lclEvent = new localEventCl();
            _onCaseChanged = OnCaseChanged;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanged);
            _onGroupCompiled = OnGroupCompiled;
            _lclEvent.addEventItem("GroupEcoGroupCompiled", _onGroupCompiled);
        }

        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            // After Dispose sets _lclEvent to null this handler does nothing. It returns false in
            // every case.
            if (_lclEvent == null)
                return false;
            OnPropertyChanged("OwnershipTitle");
            OnPropertyChanged("IsBlendedOwnership");
            if (IsBlendedOwnership)
            {
                GetBlendedOwnList();
            }
            return false;
        }

        private void OnGroupCompiled(object sender, PhdEventArgs<string> ea)
        {
            OnPropertyChanged("OwnershipTitle");
            OnPropertyChanged("IsBlendedOwnership");
            if (IsBlendedOwnership)
                GetBlendedOwnList();
        }

        public void GetBlendedOwnList()
        {
            // CaseEco fills this list through the ref parameter. The collection is cleared first
            // so that rows from an earlier load do not remain.
            List<BlendedOwn> blendedOwnList = null;
            BlendedOwnList.Clear();
            CaseEco.Instance.GetBlendedOwnership(ref blendedOwnList);
            foreach (var ownership in blendedOwnList)
            {
                BlendedOwnList.Add(new BlendedOwnership(ownership));
            }
            OnPropertyChanged("HasBlendedData");
        }


        private void CreateCommands()
        {
            Commands = new List<MenuItem>
            {
                new MenuItem
                {
                    // Each item passes its own enum value as CommandParameter, which tells
                    // ExecuteMethod which reversion type to create.
                    Header = ReversionTypeEnum.Cum.ToString(),
                    Command = new DelegateCommand<ReversionTypeEnum>(ExecuteMethod, CanExecute),
                    CommandParameter = ReversionTypeEnum.Cum
                },
                new MenuItem
                {
                    Header = ReversionTypeEnum.Date.ToString(),
                    Command = new DelegateCommand<ReversionTypeEnum>(ExecuteMethod, CanExecute),
                    CommandParameter = ReversionTypeEnum.Date
                },
                new MenuItem
                {
                    Header = ReversionTypeEnum.Payout.ToString(),
                    Command = new DelegateCommand<ReversionTypeEnum>(ExecuteMethod, CanExecute),
                    CommandParameter = ReversionTypeEnum.Payout
                }
            };
        }

        public void ExecuteMethod(ReversionTypeEnum selectedValue)
        {
            // The first add without an initial record creates a default one: linked to start, Wi
            // 1, Ri and Nri 0.75, Npi 0. It is kept on this view model and is not added to the
            // case list here.
            if (InitialOwnership == null)
            {
                InitialOwnership = new CaseOwnershipCl
                {
                    ReversionType = ReversionTypeEnum.Initial,
                    CorpQualifierId = CurrentUserClass.Instance.ProjectionQualifierId,
                    LinkDate = new CorpLinkDateCl
                    {
                        LinkType = Link_DatesEnum.Link_Start,
                        DisallowCurrentCaseDrop = true
                    },
                    Wi = 1,
                    Ri = 0.75,
                    Nri = 0.75,
                    Npi = 0
                };
                InitialOwnership.LinkDate.UpdateText();
            }
            // The new record copies the four interest values from InitialOwnership, is hard-linked
            // to 1 January of the current year and is marked for insert.
            var newOwnership = new CaseOwnershipCl
            {
                ReversionType = selectedValue,
                CaseCaseId = Instance.CaseId,
                LinkDate = new CorpLinkDateCl
                {
                    LinkType = Link_DatesEnum.Link_Hard,
                    HardDate = new DateTime(DateTime.Now.Year, 1, 1),
                    DisallowCurrentCaseDrop = true
                },
                CorpQualifierId = CurrentUserClass.Instance.ProjectionQualifierId,
                Wi = InitialOwnership.Wi,
                Ri = InitialOwnership.Ri,
                Nri = InitialOwnership.Nri,
                Npi = InitialOwnership.Npi,
                Dirty = RecordStatus.Insert,
            };

            // When records already exist, the first call starts from the CaseOwnershipId of the
            // element Max() returns, plus one; later calls add one. With a maximum id of 7 the
            // first new record gets -8 and the next gets -9. With an empty list the ids run -1, -2
            // and so on.
            if (Instance.OwnershipList.Any() && _newId == 0)
                _newId = Instance.OwnershipList.Max().CaseOwnershipId + 1;
            else
                _newId ++;
            newOwnership.CaseOwnershipId = _newId * -1;
            Instance.OwnershipList.Add(newOwnership);
            Instance.AddNewOwnership(newOwnership);
            // The case itself is flagged as changed, in addition to the new record's Insert
            // status.
            Instance.Dirty = RecordStatus.Change;
        }

        public bool CanExecute(ReversionTypeEnum selectedValue)
        {   
            // Every reversion type in the menu can always be added.
            return true;
        }

        private void CreateProductList()
        {
            // Fixed display values; the adjusted product list below holds the same entries.
            ProductListType = new List<string>
            {
                "BOE",
                "Condesate",
                "Gas",
                "Oil",
                "Product 5"
            };
        }

        private void CreateAdjProductList()
        {
            AddAdjustedOwnerShipProductList = new List<string>
            {
                "BOE",
                "Condesate",
                "Gas",
                "Oil",
                "Product 5"
            };
        }

        private void CreateCashFlowList()
        {
            CashFlowOption = new List<string>
            {
                "Discounted",
                "Non Discounted"
            };
        }

        private void CreateGrossNetTypeList()
        {
            GrossNetType = new List<string>
            {
                "Gross",
                "Net"
            };
        }

        private void CreateNetProfitsIntTypeList()
        {
            NetProfitsIntType = new List<string>
            {
                "Expense",
                "Revenue"
            };
        }

        private void CreateAddOwnershipMenuItem()
        {
            AddOwnershipMenu = new List<string>{"Cum", "Date", "Payout"};
        }
        private void OnToggleExpandCollapse(bool expand)
        {
            // Sets both the record and its adjusted ownership section to the requested state, for
            // every record in the case.
            foreach (var ownership in Instance.OwnershipList)
            {
                ownership.IsExpanded = expand;
                ownership.AdjOwnershipIsExpanded = expand;
            }
        }

        private void LoadFindDate()
        {
            // first see if this is a date
            var parsedDate = ParseSearchDate();
            // Text that is not a date stays in the box and nothing is selected.
            if (!parsedDate.HasValue)
                return;
            SelectDate(parsedDate.Value);
            // The text is cleared after any successful parse, even when no row matched. This
            // re-enters the setter with an empty value, which stops there without searching again.
            SearchBlendedText = string.Empty;
        }

        private DateTime? ParseSearchDate()
        {
            if (string.IsNullOrWhiteSpace(SearchBlendedText))
                return null;
            DateTime result;
            DateTime? foundResultDate = null; 
            // The culture-aware parse runs first; for example, under en-US "3/1/2015" gives 1
            // March 2015.
            if (DateTime.TryParse(SearchBlendedText, DateTimeFormatInfo.CurrentInfo,
                DateTimeStyles.AllowWhiteSpaces, out result))
            {
                foundResultDate = result;
            }
            else
            {
                int year;
                // Fallback for a bare year: text that is four characters long after trimming and
                // parses as an integer, such as 2015, becomes 1 January 2015.
                if (SearchBlendedText.Trim().Length == 4 && int.TryParse(SearchBlendedText,out year))
                {
                    foundResultDate = new DateTime(year, 1, 1);
                }
            }
            return foundResultDate;
        }

        private void SelectDate(DateTime selectDate)
        {
            // The match uses exact DateTime equality, time of day included, so a year search finds
            // only a row dated midnight on 1 January. With no match the current selection is kept.
            var selected = BlendedOwnList.Where(b => b.date == selectDate).FirstOrDefault();
            if (selected != null)
                SelectedBlendedOwnership = selected;
        }

        public void Dispose()
        {
            // Asks _lclEvent to remove the handlers registered in the constructor; the null that
            // follows makes a late OnCaseChanged call return at once.
            _lclEvent.removeEventHandlers();
            _lclEvent = null;
        }
    }
}
