/*
 * A view-model wrapper around one ownership or reversion record (CaseOwnershipStruc) for WPF
 * binding. Each property reads and writes the shared _workStruc, raises change notifications for
 * the bound views, and usually sets Dirty to Change so the record can later be saved. Dirty is
 * ignored while the loading counter is above zero, which is why the static BuildList methods wrap
 * their work in IncrementLoading and DecrementLoading. BuildList also wires each record's
 * adjustment rows to their parent and restores expand/collapse state from a static cache. For that
 * cache to apply, CacheCaseOwnershipStates must be called before a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    public class CaseOwnershipCl : PhdBaseCl<CaseOwnershipCl>, IComparer<CaseOwnershipCl>, ILinkDate
    {
        #region local vars

        /// <summary>
        /// Backing record for every persisted property; the explicit conversion operators hand it
        /// across in both directions.
        /// </summary>
        private CaseOwnershipStruc _workStruc;
        /// <summary>
        /// View-only ordering key used by BuildList's sort; it is not stored in _workStruc and does
        /// not touch Dirty.
        /// </summary>
        private Int32 _sortOrder;
        private string _netGrossOptionSelected;
        private CaseAdjOwnershipCl _currentAdjSelected;
        private string _cashFlowOptionSelected;
        /// <summary>
        /// Handler passed in by the owner and attached to the adjustment collection whenever it is
        /// created or replaced; it stays null for the parameterless constructor and the
        /// qualifier-based BuildList.
        /// </summary>
        private PropertyChangedEventHandler _listChanged;
        private SortableObservableCollection<CaseAdjOwnershipCl> _adjOwnership;
        private Boolean _adjOwnershipIsExpanded;
        private List<QualifiedProductCl> _cumProducts;
        private String _cumProductUom;
        private Boolean _showProdList;
        private SortableObservableCollection<QualifiedProductCl> _cumProductList;
        private Visibility _royaltyBalanceVisibility = Visibility.Collapsed;
        private ReversionTypeEnum _reversionType;
        private CorpLinkDateCl _linkDate;

        #endregion local vars

        #region properties

        public int CaseOwnershipId
        {
            get { return _workStruc.CaseOwnershipId; }
            set
            {
                if (_workStruc.CaseOwnershipId == value) return;
                _workStruc.CaseOwnershipId = value;
                RaisePropertyChanged("CaseOwnershipId");
                Dirty = RecordStatus.Change;
            }
        }

        public int CorpQualifierId
        {
            get { return _workStruc.CorpQualifierId; }
            set
            {
                if (_workStruc.CorpQualifierId == value) return;
                _workStruc.CorpQualifierId = value;
                RaisePropertyChanged("CorpQualifierId");
                Dirty = RecordStatus.Change;
            }
        }

        public int CaseCaseId
        {
            get { return _workStruc.CaseCaseId; }
            set
            {
                if (_workStruc.CaseCaseId == value) return;
                _workStruc.CaseCaseId = value;
                RaisePropertyChanged("CaseCaseId");
                Dirty = RecordStatus.Change;
            }
        }

        public Double InitialBalance
        {
            get { return _workStruc.InitialBalance; }
            set
            {
                if (Math.Abs(_workStruc.InitialBalance - value) < Double.Epsilon) return;
                _workStruc.InitialBalance = value;
                RaisePropertyChanged("InitialBalance");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Clamped to the range -1 to 1, so entering 1.5 stores 1. The change notification is
        /// raised even when the value is unchanged, which pushes a clamped value back to the bound
        /// control.
        /// </summary>
        public Double Npi
        {
            get { return _workStruc.Npi; }
            set
            {
                if (Math.Abs(_workStruc.Npi - value) > Double.Epsilon)
                {
                    if (value > 1)
                        _workStruc.Npi = 1;
                    else if (value < -1)
                        _workStruc.Npi = -1;
                    else
                        _workStruc.Npi = value;

                    Dirty = RecordStatus.Change;
                }

                RaisePropertyChanged("Npi");

            }
        }

        /// <summary>
        /// Stored as a fraction but shown as a percentage: entering 8 stores 0.08 and reads back as
        /// 8. Negative input is floored to 0. CashFlowOptionSelected and IsDiscountRateEnabled are
        /// derived from this rate, so they are re-announced here.
        /// </summary>
        public Double DiscountRate
        {
            get { return _workStruc.DiscountRate * 100; }
            set
            {
                if (Math.Abs(_workStruc.DiscountRate / 100 - value / 100) < double.Epsilon) return;
                _workStruc.DiscountRate = Math.Max(0, (value / 100));
                RaisePropertyChanged("DiscountRate");
                RaisePropertyChanged("CashFlowOptionSelected");
                RaisePropertyChanged("IsDiscountRateEnabled");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Exposed as a percentage over a stored fraction in the same way as DiscountRate: entering
        /// 5 stores 0.05.
        /// </summary>
        public Double InterestRate
        {
            get { return _workStruc.InterestRate * 100; }
            set
            {
                if (Math.Abs(_workStruc.InterestRate - value) < Double.Epsilon) return;
                _workStruc.InterestRate = value / 100;
                RaisePropertyChanged("InterestRate");
                Dirty = RecordStatus.Change;
            }
        }

        public Boolean IncludeInvestments
        {
            get { return _workStruc.IncludeInvestments; }
            set
            {
                if (_workStruc.IncludeInvestments == value) return;
                _workStruc.IncludeInvestments = value;
                RaisePropertyChanged("IncludeInvestments");
                Dirty = RecordStatus.Change;
            }
        }

        public Double ReversionValue
        {
            get { return _workStruc.ReversionValue; }
            set
            {
                if (Math.Abs(_workStruc.ReversionValue - value) < Double.Epsilon) return;
                _workStruc.ReversionValue = value;
                RaisePropertyChanged("ReversionValue");
                RaisePropertyChanged("Header");
                Dirty = RecordStatus.Change;
            }
        }

        public Int32 InterestType
        {
            get { return _workStruc.InterestType; }
            set
            {
                if (_workStruc.InterestType == value) return;
                _workStruc.InterestType = value;
                RaisePropertyChanged("InterestType");
                Dirty = RecordStatus.Change;
            }
        }

        public int CorpProductId
        {
            get { return _workStruc.CorpProductId; }
            set
            {
                if (_workStruc.CorpProductId == value) return;
                _workStruc.CorpProductId = value;
                RaisePropertyChanged("CorpProductId");
                Dirty = RecordStatus.Change;
            }
        }

        public Boolean NpiAdjNetVolume
        {
            get { return _workStruc.NPIAdjNetVolume; }
            set
            {
                if (_workStruc.NPIAdjNetVolume == value) return;
                _workStruc.NPIAdjNetVolume = value;
                RaisePropertyChanged("NpiAdjNetVolume");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Converts between the display form and the database form of the label through
        /// ProductsFunc, so the stored value always stays in database form.
        /// </summary>
        public String ProductLabel
        {
            get { return ProductsFunc.ProductDisplayLabel(_workStruc.ProductLabel); }
            set
            {
                if (_workStruc.ProductLabel == ProductsFunc.ProductDatabaseLabel(value)) return;
                _workStruc.ProductLabel = ProductsFunc.ProductDatabaseLabel(value);
                RaisePropertyChanged("ProductLabel");
                Dirty = RecordStatus.Change;
            }
        }

        public Int32 LinkDateId
        {
            get { return _workStruc.LinkDateId; }
            set
            {
                if (_workStruc.LinkDateId == value) return;
                _workStruc.LinkDateId = value;
                RaisePropertyChanged("LinkDateId");
                Dirty = RecordStatus.Change;
            }
        }

        public Int32 sortOrder
        {
            get { return _sortOrder; }
            set
            {
                _sortOrder = value;
                RaisePropertyChanged("sortOrder");
            }
        }

        /// <summary>
        /// Status lives on the record itself, so it travels with _workStruc. While Loading is above
        /// zero, writes are dropped, so values assigned during a build do not flag the record as
        /// edited.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                if (Loading > 0) return;
                _workStruc.Status = value;
            }
        }

        #endregion properties

        #region converters

        /// <summary>
        /// Gives callers the wrapper's backing record for saving; a null wrapper throws instead of
        /// returning null.
        /// </summary>
        public static explicit operator CaseOwnershipStruc(CaseOwnershipCl x)
        {
            if (x == null) throw new InvalidOperationException();
            return x._workStruc;
        }

        /// <summary>
        /// Wraps an existing record in a new view-model through the parameterless constructor,
        /// which also creates the commands; a null record throws.
        /// </summary>
        public static explicit operator CaseOwnershipCl(CaseOwnershipStruc x)
        {
            if (x == null) throw new InvalidOperationException();
            return new CaseOwnershipCl {_workStruc = x};
        }

        #endregion converters

        #region IComparer<CaseOwnershipCl> Members

        /// <summary>
        /// The comparer and CompareTo both order by CaseOwnershipId alone, so two wrappers with the
        /// same id compare as equal.
        /// </summary>
        public int Compare(CaseOwnershipCl x, CaseOwnershipCl y)
        {
            return x.CompareTo(y);
        }

        public override int CompareTo(CaseOwnershipCl other)
        {
            return CaseOwnershipId.CompareTo(other.CaseOwnershipId);
        }

        #endregion IComparer<CaseOwnershipCl> Members

        #region public commands

        public ICommand CalcRevIntCommand { get; set; }
        public ICommand CalcLseNriCommand { get; set; }
        public ICommand CalcWiCommand { get; set; }
        public ICommand CalcWpiCommand { get; set; }
        public ICommand DeleteOwnCommand { get; set; }

        #endregion public commands

        #region bindable properties

        public SortableObservableCollection<CaseAdjOwnershipCl> AdjOwnership
        {

            // When no collection exists yet, it is built from the record's adjustment rows inside
            // a loading scope so their setters do not mark anything dirty. The constructors and
            // BuildList normally fill it up front.
            get
            {
                if (_adjOwnership == null)
                {
                    IncrementLoading();
                    _adjOwnership = CaseAdjOwnershipCl.BuildList(_workStruc.adjOwnership, _listChanged);
                    DecrementLoading();
                }
                return _adjOwnership;
            }
            // Replacing the collection attaches _listChanged to the new one.
            set
            {
                _adjOwnership = value;
                _adjOwnership.AddHandler(_listChanged);
                RaisePropertyChanged("AdjOwnership");
            }
        }

        public Boolean AdjOwnershipIsExpanded
        {
            get { return _adjOwnershipIsExpanded; }
            set
            {
                _adjOwnershipIsExpanded = value;
                RaisePropertyChanged("AdjOwnershipIsExpanded");
            }
        }

        public List<QualifiedProductCl> CumProducts
        {
            get { return _cumProducts; }
        }

        /// <summary>
        /// Despite the name, this holds a product id and not a list position. The id is written
        /// straight to the record, bypassing the CorpProductId setter. When the id resolves to a
        /// product, its label and unit are copied in as well. Dirty is set even when the id is
        /// unchanged.
        /// </summary>
        public int CumProductNdx
        {
            get { return _workStruc.CorpProductId; }
            set
            {
                var ndx = QualifiedProductCl.GetById(value);
                _workStruc.CorpProductId = value;
                RaisePropertyChanged("CorpProductId");
                if (ndx != null)
                {
                    _workStruc.ProductLabel = ndx.ProductLabel;
                    CumProductUom = ndx.UnitLabel;
                    RaisePropertyChanged("ProductLabel");
                    RaisePropertyChanged("CurrencySymbol");
                    RaisePropertyChanged("Header");
                }
                RaisePropertyChanged("CumProductNdx");
                Dirty = RecordStatus.Change;
            }
        }

        public String CumProductUom
        {
            get { return _cumProductUom; }
            set
            {
                _cumProductUom = value;
                RaisePropertyChanged("CumProductUom");

            }
        }
        /// <summary>
        /// Built from the current default currency on every read, as prefix plus symbol; nothing is
        /// cached.
        /// </summary>
        public string CurrencySymbol
        {
            get
            {
                var s = CorpCurrencyViewModel.Instance.DefaultCurrency;
                return s.Prefix + s.Symbol;
            }
        }

        /// <summary>
        /// Creates an empty list when none exists yet, so the count reads 0 instead of failing.
        /// </summary>
        public int CumProductsCount
        {
            get
            {
                if (_cumProducts == null && CumProducts == null) _cumProducts = new List<QualifiedProductCl>(10);
                if (_cumProducts == null) return 0;
                return _cumProducts.Count();
            }
        }

        /// <summary>
        /// Gives the enum member name of the stored reversion type, such as "Cum".
        /// </summary>
        public String ReversionTypeLabel => Convert.ToString((ReversionTypeEnum) _workStruc.ReversionType);

        /// <summary>
        /// The record's position in the current case's ownership list; position 0 is the initial
        /// ownership.
        /// </summary>
        public Int32 Sequence => CurrentCaseCl.Instance.OwnershipList.IndexOf(this);

        /// <summary>
        /// Position 0 reads "Initial Ownership"; position 2, for example, becomes AddOrdinal(2) =
        /// "2nd", giving "2nd Rev:".
        /// </summary>
        public string OwnershipLabel
        {
            get
            {
                return Sequence == 0 ? "Initial Ownership" : (AddOrdinal(Sequence).Trim() + " Rev:");
            }
        }

        public bool ShowProdList
        {

            get { return _showProdList; }
            set
            {
                _showProdList = value;
                RaisePropertyChanged("ShowProdList");
            }
        }
        /// <summary>
        /// Unlike most setters, this has no equality check, so assigning the same action still
        /// raises the notification and marks the record changed.
        /// </summary>
        public ActionsEnum Action
        {
            get { return (ActionsEnum)_workStruc.Action; }
            set
            {
                _workStruc.Action = (int)value;
                RaisePropertyChanged("Action");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Clamped to the range 0 to 1. Header and the ownership balance warning depend on Wi, so
        /// they are refreshed on every assignment.
        /// </summary>
        public double Wi
        {
            get { return _workStruc.Wi; }
            set
            {
                if (Math.Abs(_workStruc.Wi - value) > Double.Epsilon)
                {
                    if (value > 1)
                        _workStruc.Wi = 1;
                    else if (value < 0)
                        _workStruc.Wi = 0;
                    else
                        _workStruc.Wi = value;

                    Dirty = RecordStatus.Change;
                }
                RaisePropertyChanged("Wi");
                RaisePropertyChanged("Header");
                RaisePropertyChanged("OwnershipBalanceVisibility");
            }
        }
        public IList<String> ReversionTypeList
        {
            get
            {
                return new List<string> { "Cum", "Date", "Payout" };
            }
        }
        public String SelectedReversionType { get; set; }

        public CaseAdjOwnershipCl CurrentAdjSelected {
            get { return _currentAdjSelected; }
            set
            {
                if (_currentAdjSelected == value) return;
                _currentAdjSelected = value;
            }
        }
        /// <summary>
        /// Built once, on first read, from the current case's Gas and Non_Gas products; later
        /// changes to the case's product list are not picked up by this cached collection.
        /// </summary>
        public SortableObservableCollection<QualifiedProductCl> ProductList
        {
            get
            {
                if (_cumProductList == null)
                {
                    _cumProductList = new SortableObservableCollection<QualifiedProductCl>(CurrentCaseCl.Instance.QualProducts.Where(x => x.ProductType == Product_TypesEnum.Gas || x.ProductType == Product_TypesEnum.Non_Gas));
                }
                return _cumProductList;
            }
        }
        /// <summary>
        /// The getter rewrites the cached text from InterestType, so the text follows the stored
        /// value. An interest type other than Gross or Net leaves the last text in place.
        /// </summary>
        public String NetGrossOptionSelected
        {
            get
            {
                switch (InterestType)
                {
                    case (int)CF_Interest_TypeEnum.Gross:
                        _netGrossOptionSelected = "Gross";
                        break;
                    case (int)CF_Interest_TypeEnum.Net:
                        _netGrossOptionSelected = "Net";
                        break;
                }
                return _netGrossOptionSelected;
            }
            // Text other than "Gross" or "Net" leaves InterestType unchanged. A record that is
            // still awaiting insert keeps its Insert status, so it is not downgraded to Change.
            set
            {
                _netGrossOptionSelected = value;
                switch (_netGrossOptionSelected)
                {
                    case "Gross":
                        InterestType = (int)CF_Interest_TypeEnum.Gross;
                        break;
                    case "Net":
                        InterestType = (int)CF_Interest_TypeEnum.Net;
                        break;

                }
                RaisePropertyChanged("Header");
                if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
            }
        }
        public IList<String> NetGrossList
        {
            get
            {
                return new List<string> { "Net", "Gross" };
            }
        }
        /// <summary>
        /// Derived from the stored rate: any rate above 0 reads "Discounted", otherwise "Non
        /// Discounted". The result is also cached for IsDiscountRateEnabled.
        /// </summary>
        public string CashFlowOptionSelected
        {
            get
            {
                if (_workStruc.DiscountRate > 0) _cashFlowOptionSelected = "Discounted";
                else _cashFlowOptionSelected = "Non Discounted";

                return _cashFlowOptionSelected;
            }
            // Choosing anything other than "Discounted" zeroes the rate. Choosing "Discounted"
            // while the rate is 0 assigns DiscountRate = 100, which stores a fraction of 1. The
            // rate is updated before the early return, so it is adjusted even when the text itself
            // is unchanged.
            set
            {
                if (value != "Discounted") DiscountRate = 0;
                else if (Math.Abs(DiscountRate) < double.Epsilon) DiscountRate = 100;
                if (_cashFlowOptionSelected == value) return;
                _cashFlowOptionSelected = value;
                if (Loading > 0) return;
                RaisePropertyChanged("DiscountRate");
                RaisePropertyChanged("CashFlowOptionSelected");
                RaisePropertyChanged("IsDiscountRateEnabled");
            }
        }

        /// <summary>
        /// Reads the cached option text, which is only current after CashFlowOptionSelected has
        /// been read or set.
        /// </summary>
        public bool IsDiscountRateEnabled
        {
            get
            {
                return ReversionType == ReversionTypeEnum.Date && _cashFlowOptionSelected == "Discounted";
            }
        }
        /// <summary>
        /// Offers "Non Discounted" as its only choice.
        /// </summary>
        public IList<String> CashFlowOptionList
        {
            get
            {
                return new List<string> { "Non Discounted" };
            }
        }
        public String ExpenseRevenueSelected { get; set; }

        public IList<String> ExpenseRevenueList
        {

            get
            {
                return new List<string> { "Expense", "Revenue" };
            }
        }
        /// <summary>
        /// Builds the summary line shown for this reversion. The layout depends on ReversionType: a
        /// product, a volume and a unit for Cum; an amount and a currency for Payout; a date for
        /// Date. Interest values are formatted to eight decimals.
        /// </summary>
        public string Header
        {
           
            get
            {

                switch (ReversionType)
                {
                    case ReversionTypeEnum.Cum:
                        // For cum reversions the unit and product label may still be blank when
                        // the header is first displayed. They are filled in from the product id
                        // here, inside a loading scope, so the setters do not mark the record
                        // edited.
                        if (string.IsNullOrEmpty(CumProductUom) || string.IsNullOrEmpty(_workStruc.ProductLabel))
                        {
                            //sometimes products are not linked until this header displays (CaseOwnerParameters)
                            var p = QualifiedProductCl.GetById(CumProductNdx);
                            // When the product id cannot be resolved, the unit and label stay
                            // blank and the header is built with empty parts.
                            if (p != null)
                            {
                                PhdBaseCl<CurrentCaseCl>.IncrementLoading();
                                try
                                {
                                    CumProductUom = ProductsFunc.MUnitLabel(CurrentCaseCl.Instance.CorpConventionId, p.CaseProductId);
                                    if (_workStruc.ProductLabel != p.ProductLabel)
                                    {
                                        _workStruc.ProductLabel = p.ProductLabel;
                                        RaisePropertyChanged("ProductLabel");
                                    }
                                }
                                finally
                                {
                                    PhdBaseCl<CurrentCaseCl>.DecrementLoading();
                                }
                            }
                        }
                        return $"{ReversionTypeLabel} Reversion {_workStruc.ProductLabel} {NetGrossOptionSelected} {_workStruc.ReversionValue} {CumProductUom}  WI: {_workStruc.Wi:0.00000000}     RI: {_workStruc.Ri:0.00000000}     Roy: {_workStruc.ORRI:0.00000000}";
                    case ReversionTypeEnum.Payout:
                        // A Payout reversion shows its threshold as an amount in the default
                        // currency rather than a product volume.
                        return $"{ReversionTypeLabel} Reversion {_workStruc.ReversionValue} {CurrencySymbol} {NetGrossOptionSelected} WI: {_workStruc.Wi:0.00000000}     RI: {Ri:0.00000000}     Roy: {Orri:0.00000000}";
                    case ReversionTypeEnum.Date:
                        // A LinkDate reversion shows no date while _workStruc.LinkDate is missing.
                        // Reading the LinkDate property first creates one when it is missing.
                        return $"{ReversionTypeLabel} Reversion {_workStruc.LinkDate?.LinkDate.ToShortDateString()}  WI: {Wi:0.00000000}     RI: {Ri:0.00000000}     Roy: {Orri:0.00000000}";
                    case ReversionTypeEnum.Initial:
                        return "Initial Ownership";
                    default:
                        return $"{ReversionTypeLabel} Reversion {_workStruc.ReversionValue}  WI: {Wi:0.00000000}     RI: {Ri:0.00000000}     Roy: {Orri:0.00000000}";
                }
            }
        }

        /// <summary>
        /// Ri and ORRI together may not exceed 1. For example, with ORRI at 0.3, entering 0.8 gives
        /// 1.1: the warning is shown and Ri keeps its old value. Entering 0.6 gives 0.9, which is
        /// stored.
        /// </summary>
        public double Ri
        {
            get
            {
                return _workStruc.Ri;
            }
            set
            {
                // This branch is taken when Utils.NumberNotEquals returns false at tolerance
                // 1e-12. It only refreshes the royalty warning and the dependent bindings, without
                // touching Dirty.
                if (!Utils.NumberNotEquals(_workStruc.Ri, value, 1e-12))
                {
                    RoyaltyBalanceVisibility = _workStruc.ORRI + value > 1 ? Visibility.Visible : Visibility.Collapsed;
                    RaisePropertyChanged("Ri");
                    RaisePropertyChanged("Header");
                    RaisePropertyChanged("OwnershipBalanceVisibility");
                    return;
                }

                // If user has entered a new value, check if the value is out of RI/ORRI boundary
                if (_workStruc.ORRI + value > 1)
                {
                    RoyaltyBalanceVisibility = Visibility.Visible;
                    return;
                }
                else
                {
                    RoyaltyBalanceVisibility = Visibility.Collapsed;
                }

                // Clamped to 0 to 1 before storing; the Ri plus ORRI check above has already
                // passed.
                if (value > 1)
                    _workStruc.Ri = 1;
                else if (value < 0)
                    _workStruc.Ri = 0;
                else
                    _workStruc.Ri = value;

                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Ri");
                RaisePropertyChanged("Header");
                RaisePropertyChanged("OwnershipBalanceVisibility");
            }
        }

        /// <summary>
        /// Clamped to 0 to 1. The notification fires on every assignment, and
        /// OwnershipBalanceVisibility is re-announced because it depends on Nri.
        /// </summary>
        public double Nri
        {
            get
            {
                return _workStruc.Nri;
            }
            set
            {
                if (Math.Abs(_workStruc.Nri - value) > Double.Epsilon)
                {
                    if (value > 1)
                        _workStruc.Nri = 1;
                    else if (value < 0)
                        _workStruc.Nri = 0;
                    else
                        _workStruc.Nri = value;

                    Dirty = RecordStatus.Change;
                }
                RaisePropertyChanged("Nri");
                RaisePropertyChanged("OwnershipBalanceVisibility");
            }
        }

        /// <summary>
        /// Uses the same Ri plus ORRI limit of 1 as Ri, but an accepted value is clamped to -1 to 1
        /// rather than 0 to 1. Unlike Ri, it does not re-announce OwnershipBalanceVisibility.
        /// </summary>
        public double Orri
        {
            get
            {
                return _workStruc.ORRI;
            }
            set
            {
                if (!Utils.NumberNotEquals(_workStruc.ORRI, value, 1e-12))
                {
                    RoyaltyBalanceVisibility = _workStruc.Ri + value > 1 ? Visibility.Visible : Visibility.Collapsed;
                    RaisePropertyChanged("Orri");
                    RaisePropertyChanged("Header");
                    return;
                }

                if (_workStruc.Ri + value > 1)
                {
                    RoyaltyBalanceVisibility = Visibility.Visible;
                    return;
                }
                else
                {
                    RoyaltyBalanceVisibility = Visibility.Collapsed;
                }

                if (value > 1)
                    _workStruc.ORRI = 1;
                else if (value < -1)
                    _workStruc.ORRI = -1;
                else
                    _workStruc.ORRI = value;

                Dirty = RecordStatus.Change;
                RaisePropertyChanged("Orri");
                RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// All values of the reversion type enum, for binding a selector.
        /// </summary>
        public Array ReversionTypes => Enum.GetValues(typeof(ReversionTypeEnum));

        /// <summary>
        /// The getter refreshes the cached _reversionType from the record, so the record is the
        /// source of truth. The setter has no equality check and always marks the record changed.
        /// </summary>
        public ReversionTypeEnum ReversionType
        {
            get
            {
                _reversionType = (ReversionTypeEnum)_workStruc.ReversionType;
                return _reversionType;
            }
            set
            {
                _reversionType = value;
                _workStruc.ReversionType = (int)_reversionType;
                RaisePropertyChanged("ReversionType");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// The reversion type as its integer value. Negative values are ignored, but the
        /// notifications and the Change status still happen.
        /// </summary>
        public Int32 ReversionNdx
        {
            get
            {
                _reversionType = (ReversionTypeEnum)_workStruc.ReversionType;
                return _workStruc.ReversionType;
            }
            set
            {
                if (value >= 0)
                {
                    _reversionType = (ReversionTypeEnum)value;
                    _workStruc.ReversionType = value;
                }
                RaisePropertyChanged("ReversionType");
                RaisePropertyChanged("ReversionNdx");
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Shows the out-of-balance warning when Ri differs from Nri times Wi. Each input is
        /// rounded to 8 places: with Nri 0.8 and Wi 0.5, the product is 0.4, so an Ri of 0.4 keeps
        /// the warning collapsed and an Ri of 0.41 shows it.
        /// </summary>
        public Visibility OwnershipBalanceVisibility
        {
            get
            {
                var nwi = Math.Round(Math.Round(Nri, 8) * Math.Round(Wi, 8), 8);

                if (Utils.NumberNotEquals(Math.Round(Ri, 8), nwi, 1e-12))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public string OwnershipBalanceWarning
        {
            get
            {
                return PRIVARA.Resources.Properties.UIResources.OwnershipOutOfBalance;
            }
        }

        /// <summary>
        /// Set by the Ri and Orri setters and by BuildList from ORRI plus Ri above 1; nothing else
        /// recalculates it.
        /// </summary>
        public Visibility RoyaltyBalanceVisibility
        {
            get { return _royaltyBalanceVisibility; }
            set
            {
                _royaltyBalanceVisibility = value;
                RaisePropertyChanged("RoyaltyBalanceVisibility");
            }
        }

        public string RoyaltyBalanceWarning
        {
            get
            {
                return PRIVARA.Resources.Properties.UIResources.OwnershipInterestError;
            }
        }

        [Bindable(true)]
        public CorpLinkDateCl LinkDate
        {
            // When the record has no link date, an empty one is created and wrapped. When the
            // record's link date id no longer matches the cached wrapper, it is rewrapped and
            // LinkChanged is attached to the new wrapper. Every read sets DisallowCurrentCaseDrop
            // and refreshes the wrapper's text before returning it.
            get
            {
                if (_workStruc.LinkDate == null)
                {
                    _workStruc.LinkDate = new CorpLinkDateStruc();
                    _linkDate = (CorpLinkDateCl)_workStruc.LinkDate;
                    _linkDate.AddHandler(LinkChanged);
                }

                if (_linkDate == null || _linkDate.LinkDateId != _workStruc.LinkDate.LinkDateId)
                {
                    _linkDate = (CorpLinkDateCl)_workStruc.LinkDate;
                    _linkDate.AddHandler(LinkChanged);
                }

                _linkDate.DisallowCurrentCaseDrop = true;
                _linkDate.UpdateText();
                return _linkDate;
            }
            set
            {
                // Null is ignored, as is the same backing record; only a real replacement marks
                // the record changed.
                if (value == null || _workStruc.LinkDate == (CorpLinkDateStruc)value) return;
                _workStruc.LinkDate = (CorpLinkDateStruc)value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged("LinkDate");
            }
        }

        /// <summary>
        /// Runs when the wrapped link date changes. It marks this record changed, forwards the
        /// event to the current case's ListChanged, and refreshes LinkDate and Header.
        /// </summary>
        public void LinkChanged(object sender, PropertyChangedEventArgs e)
        {
            Dirty = RecordStatus.Change;
            CurrentCaseCl.Instance.ListChanged(this, e);
            RaisePropertyChanged("LinkDate");
            RaisePropertyChanged("Header");
        }

        #endregion bindable properties
        #region Reversion Methods
        /// <summary>
        /// Numbers ending in 11, 12 or 13 take "th" before the last digit is checked: 12 gives
        /// "12th", 112 gives "112th", while 21 gives "21st" and 23 gives "23rd".
        /// </summary>
        public string AddOrdinal(int num)
        {
            var m = num % 100;
            if (m >= 11 && m <= 13) return num + "th";

            switch (num % 10)
            {
                case 1:
                    return num + "st";
                case 2:
                    return num + "nd";
                case 3:
                    return num + "rd";
                default:
                    return num + "th";
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Each ownership gets its own command instances bound to itself. CalcWpiCommand is given a
        /// CalcNpiCommand.
        /// </summary>
        private void AssignCommands()
        {
            AddAdjOwnCommand = new AddAdjOwnCommand(this);
            CalcRevIntCommand = new CalcRevIntCommand(this);
            CalcLseNriCommand = new CalcLseNriCommand(this);
            CalcWiCommand = new CalcWiCommand(this);
            CalcWpiCommand = new CalcNpiCommand(this);
            DeleteOwnCommand = new DeleteOwnCommand(this);
        }

        #endregion private methods
        #region constructors

        /// <summary>
        /// In design mode the constructor returns at once, leaving no commands and no backing
        /// record. At run time it starts with an empty record and an empty adjustment list.
        /// </summary>
        public CaseOwnershipCl()
        {
            if (IsDesignMode()) return;
            AssignCommands();
            _workStruc = new CaseOwnershipStruc {adjOwnership = new phdBaseListCl<CaseAdjOwnershipStruc>()};
            _adjOwnership = new SortableObservableCollection<CaseAdjOwnershipCl>();
        }

        /// <summary>
        /// Same as the parameterless constructor, but it keeps the handler so collections created
        /// later can be wired to it, and attaches it to the new adjustment collection.
        /// </summary>
        public CaseOwnershipCl(PropertyChangedEventHandler pHandler)
        {
            if (IsDesignMode()) return;
            _listChanged = pHandler;
            AssignCommands();
            _workStruc = new CaseOwnershipStruc {adjOwnership = new phdBaseListCl<CaseAdjOwnershipStruc>()};
            _adjOwnership = new SortableObservableCollection<CaseAdjOwnershipCl>();
            _adjOwnership.AddHandler(pHandler);
        }

        /// <summary>
        /// Wraps each stored record and its adjustment rows inside a loading scope, so the property
        /// setters used here do not mark anything dirty. Expansion state is restored from the
        /// cache, then the cache is cleared so it applies to a single rebuild. The result is sorted
        /// by sortOrder and wired to the handler.
        /// </summary>
        public static SortableObservableCollection<CaseOwnershipCl> BuildList(phdBaseListCl<CaseOwnershipStruc> pOwnership, PropertyChangedEventHandler pHandler)
        {
            IncrementLoading();
            var collect = new SortableObservableCollection<CaseOwnershipCl>();
            var index = 0;

            foreach (var x in pOwnership)
            {
                // Each record uses two cache slots: an even slot for its own expansion and the
                // following odd slot for its adjustment list. This matches the order in which
                // CacheCaseOwnershipStates writes them.
                var z = new CaseOwnershipCl
                {
                    _workStruc = x,
                    _listChanged = pHandler,
                    _adjOwnership = CaseAdjOwnershipCl.BuildList(x.adjOwnership, pHandler),
                    IsExpanded = GetCachedState(index++, true)
                };
                
                // The royalty warning is set from the stored values because the Ri and Orri
                // setters, which normally maintain it, are not used here.
                z.RoyaltyBalanceVisibility = (x.ORRI + x.Ri > 1) ? Visibility.Visible : Visibility.Collapsed;
                // Without a cached value, the adjustment list starts expanded only when it has
                // rows.
                z.AdjOwnershipIsExpanded = GetCachedState(index++, z._adjOwnership.Count > 0);
                
                // Only adjustments with no parent yet are linked to this ownership and given a
                // delete command bound to both.
                foreach (var adj in z._adjOwnership.Where(adj => adj.ParentOwnership == null))
                {
                    adj.ParentOwnership = z;
                    adj.DeleteAdjOwnershipCommand = new DeleteAdjOwnCommand(z, adj);

                }
                collect.Add(z);
            }
            collect.Sort(x => x.sortOrder, ListSortDirection.Ascending);
            ClearCaseOwnershipStates();
            collect.AddHandler(pHandler);
            DecrementLoading();
            return collect;
        }

        /// <summary>
        /// Same assembly as the other BuildList, but the rows come from reading the qualifier's
        /// ownership records. No list handler is attached to the ownerships or to the collection.
        /// </summary>
        public static SortableObservableCollection<CaseOwnershipCl> BuildList(QualifierStatusBarCl qual)
        {

            IncrementLoading();
            var collect = new SortableObservableCollection<CaseOwnershipCl>();

            var tmp = CurrentCaseClass.CurrentCaseClassInstance.readCaseOwnership(qual.QualifierId);
            var index = 0;
            foreach (var x in tmp)
            {
                var z = new CaseOwnershipCl
                {
                    _workStruc = x,
                    _adjOwnership = CaseAdjOwnershipCl.BuildList(x.adjOwnership, qual),
                    IsExpanded = GetCachedState(index++, true)
                };
                z.RoyaltyBalanceVisibility = (x.ORRI + x.Ri > 1) ? Visibility.Visible : Visibility.Collapsed;
                z.AdjOwnershipIsExpanded = GetCachedState(index++, z._adjOwnership.Count > 0);

                foreach (var adj in z._adjOwnership.Where(adj => adj.ParentOwnership == null))
                {
                    adj.ParentOwnership = z;
                    adj.DeleteAdjOwnershipCommand = new DeleteAdjOwnCommand(z, adj);
                }
                collect.Add(z);
            }
            collect.Sort(x => x.sortOrder, ListSortDirection.Ascending);
            ClearCaseOwnershipStates();
            DecrementLoading();
            return collect;
        }

        /// <summary>
        /// Saves each item's expansion and adjustment expansion as consecutive pairs: three
        /// ownerships give six entries, and the second ownership uses entries 2 and 3. An empty or
        /// null list leaves the existing cache untouched.
        /// </summary>
        public static void CacheCaseOwnershipStates(SortableObservableCollection<CaseOwnershipCl> workList)
        {
            if (workList == null || !workList.Any())
                return;

            if (_caseOwnershipStates == null)
                _caseOwnershipStates = new List<bool>();
            else
                _caseOwnershipStates.Clear();

            foreach (var item in workList)
            {
                _caseOwnershipStates.Add(item.IsExpanded);
                _caseOwnershipStates.Add(item.AdjOwnershipIsExpanded);
            }
        }

        /// <summary>
        /// Called at the end of each build so cached states are not applied to a later, unrelated
        /// list.
        /// </summary>
        private static void ClearCaseOwnershipStates()
        {
            if (_caseOwnershipStates != null)
            {
                _caseOwnershipStates.Clear();
            }
        }

        private static List<bool> _caseOwnershipStates;

        /// <summary>
        /// Returns the default when nothing is cached or the index is past the end, for example
        /// when the rebuilt list has more records than the cached one.
        /// </summary>
        private static bool GetCachedState(int index, bool defaultState)
        {
            if (_caseOwnershipStates == null || _caseOwnershipStates.Count <= index)
                return defaultState;

            return _caseOwnershipStates[index];
        }
        #endregion constructors

        #region AddAdjOwnCommand Members

        public ICommand AddAdjOwnCommand { get; set; }

        /// <summary>
        /// The argument is a position in the current case's qualified products, not an id; a
        /// position out of range makes ElementAt throw. The new row is added to both the view
        /// collection and the record's list so the two stay in step. It is created with Insert
        /// status so a later delete simply drops it.
        /// </summary>
        public void AddAdjOwn(int pProductNdx)
        {
            var product = CurrentCaseCl.Instance.QualProducts.ElementAt(pProductNdx);
            var newAdj = new CaseAdjOwnershipCl(product, this) {Dirty = RecordStatus.Insert};
            _adjOwnership.Add(newAdj);
            _workStruc.adjOwnership.Add((CaseAdjOwnershipStruc)newAdj);
            RaisePropertyChanged("AdjOwnership");
            RaisePropertyChanged("CumProducts");
            RaisePropertyChanged("CumProductsCount");
        }

        /// <summary>
        /// Returns false for a missing product list, an out-of-range position or an ownership
        /// without adjustments. Otherwise it matches rows by CorpProductId.
        /// </summary>
        public bool OwnershipHasProduct(int pProductNdx)
        {
            if (CurrentCaseCl.Instance.QualProducts == null || pProductNdx < 0 ||
                pProductNdx >= CurrentCaseCl.Instance.QualProducts.Count)
                return false;
            if (_adjOwnership.Count <= 0)
                return false;
            var prod = CurrentCaseCl.Instance.QualProducts.ElementAt(pProductNdx);
            return _adjOwnership.Any(p => p.CorpProductId == prod.CorpProductId);
        }

        /// <summary>
        /// Both branches remove the row from the record list and the view list. A row that was
        /// never saved is just dropped; a saved row is first marked Delete so its status records
        /// the removal.
        /// </summary>
        public void DeleteAdjOwn(CaseAdjOwnershipCl pAdjOwn)
        {

            if (pAdjOwn.Dirty == RecordStatus.Insert)
            {
                _workStruc.adjOwnership.Remove((CaseAdjOwnershipStruc)pAdjOwn);
                _adjOwnership.Remove(pAdjOwn);
            }
            else
            {
                pAdjOwn.Dirty = RecordStatus.Delete;
                _workStruc.adjOwnership.Remove((CaseAdjOwnershipStruc)pAdjOwn);
                _adjOwnership.Remove(pAdjOwn);
            }
            RaisePropertyChanged("AdjOwnership");
        }

        #endregion
    }
}
