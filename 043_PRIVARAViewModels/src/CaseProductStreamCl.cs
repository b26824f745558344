/*
 * Wraps one CaseProductStreamStruc record for binding. Each primary property reads and writes the
 * record, raises a change notice and marks the item Change, and Dirty itself is kept in the
 * record's Status. LoadList and the Save methods move records between wrapper lists and the shared
 * CaseProductStreamClass WorkList through the conversion operators, then push them with setAll. A
 * CollectionMonitor watches the deck list, so deck edits mark the stream dirty and refresh the cap
 * bindings. Initialize sets the currency and unit text and then runs UpdatePriceInformation, which
 * resolves the price and hands labels to each deck; Dispose detaches the deck handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class CaseProductStreamCl : PhdBaseCl<CaseProductStreamCl>, IComparer<CaseProductStreamCl>
    {
        #region Fields
        /// <summary>
        /// The backing record: every primary property and Dirty go through it, and the implicit
        /// conversion hands it out.
        /// </summary>
        private CaseProductStreamStruc _workStruc;

        #region Deck Fields
        /// <summary>
        /// Watches the deck list for membership changes and for deck property changes; assigning
        /// ProdStreamDeckList swaps the watched collection.
        /// </summary>
        private readonly CollectionMonitor<ObservableCollection<ProdStreamDeckCl>> _deckMonitor;
        private ObservableCollection<MenuItemViewModel> _addDeckMenuItems;
        private double _resolvedPrice;
        private string _currentCurrencySymbol;
        private string _currentUnitLabel;
        private string _resolvedPriceToolTip;
        private string _resolvedPriceLabel;
        private int _maxModelDeckId;
        /// <summary>
        /// Holds the UnitId of the last Deck_Add_Differential deck seen in UpdatePriceInformation,
        /// for reuse by later expense decks.
        /// </summary>
        private int _unitTextId;
        #endregion Deck Fields

        #endregion Fields

        #region Primary Properties
        /// <summary>
        /// Like the other primary setters, an equal value is ignored with no notice and no Dirty
        /// change; a new value raises the notice and sets Change, which the Dirty setter drops
        /// while loading.
        /// </summary>
        public int CaseProductStreamId
        {
            get { return _workStruc.CaseProductStreamId; }

            set
            {
                if (_workStruc.CaseProductStreamId != value)
                {
                    _workStruc.CaseProductStreamId = value;
                    RaisePropertyChanged("CaseProductStreamId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Unlike the other primary properties, this writes straight to the record with no notice
        /// and no Dirty mark; the typed constructor fills it from the current user's qualifier ids.
        /// </summary>
        public int CorpQualifierId
        {
            get { return _workStruc.CorpQualifierId; }

            set { _workStruc.CorpQualifierId = value; }
        }

        public int CaseProductId
        {
            get { return _workStruc.CaseProductId; }

            set
            {
                if (_workStruc.CaseProductId != value)
                {
                    _workStruc.CaseProductId = value;
                    RaisePropertyChanged("CaseProductId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CaseId
        {
            get { return _workStruc.CaseId; }

            set
            {
                if (_workStruc.CaseId != value)
                {
                    _workStruc.CaseId = value;
                    RaisePropertyChanged("CaseId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpProductId
        {
            get { return _workStruc.CorpProductId; }

            set
            {
                if (_workStruc.CorpProductId != value)
                {
                    _workStruc.CorpProductId = value;
                    RaisePropertyChanged("CorpProductId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpStreamId
        {
            get { return _workStruc.CorpStreamId; }

            set
            {
                if (_workStruc.CorpStreamId != value)
                {
                    _workStruc.CorpStreamId = value;
                    RaisePropertyChanged("CorpStreamId");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int NetInterest
        {
            get { return _workStruc.NetInterest; }

            set
            {
                if (_workStruc.NetInterest != value)
                {
                    _workStruc.NetInterest = value;
                    RaisePropertyChanged("NetInterest");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int AffectEcl
        {
            get { return _workStruc.AffectEcl; }

            set
            {
                if (_workStruc.AffectEcl != value)
                {
                    _workStruc.AffectEcl = value;
                    RaisePropertyChanged("AffectEcl");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int EclInterest
        {
            get { return _workStruc.EclInterest; }

            set
            {
                if (_workStruc.EclInterest != value)
                {
                    _workStruc.EclInterest = value;
                    RaisePropertyChanged("EclInterest");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CombinedMode
        {
            get { return _workStruc.CombinedMode; }

            set
            {
                if (_workStruc.CombinedMode != value)
                {
                    _workStruc.CombinedMode = value;
                    RaisePropertyChanged("CombinedMode");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int InputStream
        {
            get { return _workStruc.InputStream; }

            set
            {
                if (_workStruc.InputStream != value)
                {
                    _workStruc.InputStream = value;
                    RaisePropertyChanged("InputStream");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int InputIntType
        {
            get { return _workStruc.InputIntType; }

            set
            {
                if (_workStruc.InputIntType != value)
                {
                    _workStruc.InputIntType = value;
                    RaisePropertyChanged("InputIntType");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Stored with underscores and shown with spaces: setting "Crude Oil" stores "Crude_Oil",
        /// and the getter returns "Crude Oil".
        /// </summary>
        public string ProductLabel
        {
            get { return _workStruc.ProductLabel.Replace("_", " "); }

            set
            {
                if (_workStruc.ProductLabel != value)
                {
                    _workStruc.ProductLabel = value.Replace(" ", "_");
                    RaisePropertyChanged("ProductLabel");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public string StreamLabel
        {
            get { return _workStruc.StreamLabel; }

            set
            {
                if (_workStruc.StreamLabel != value)
                {
                    _workStruc.StreamLabel = value;
                    RaisePropertyChanged("StreamLabel");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public string StreamAbbr
        {
            get { return _workStruc.StreamAbbr; }

            set
            {
                if (_workStruc.StreamAbbr != value)
                {
                    _workStruc.StreamAbbr = value;
                    RaisePropertyChanged("StreamAbbr");
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int StreamType
        {
            get { return _workStruc.StreamType; }

            set
            {
                if (_workStruc.StreamType != value)
                {
                    _workStruc.StreamType = value;
                    RaisePropertyChanged("StreamType");
                    Dirty = RecordStatus.Change;
                }
            }
        }
        #endregion Primary Properties

        #region Dirty Indicator
        /// <summary>
        /// Sets are dropped while IsLoading is positive. Otherwise the base class takes the value
        /// and the result is copied into the record's Status, so this getter and the record handed
        /// out by the conversion agree.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                if (IsLoading > 0) return;
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }
        #endregion Dirty Indicator

        /// <summary>
        /// Returns the record this wrapper edits; a null wrapper throws InvalidOperationException
        /// instead of yielding a record.
        /// </summary>
        public static implicit operator CaseProductStreamStruc(CaseProductStreamCl x)
        {
            if (x == null) throw new InvalidOperationException();
            return x._workStruc;
        }

        /// <summary>
        /// Both a null record and a record with CaseProductStreamId -1 throw
        /// InvalidOperationException. Otherwise x replaces the record the parameterless constructor
        /// built, and the new wrapper gets an empty deck list under the monitor that constructor
        /// set up.
        /// </summary>
        public static explicit operator CaseProductStreamCl(CaseProductStreamStruc x)
        {
            var workStruc = x;
            if (x == null)
            {
                workStruc = new CaseProductStreamStruc { CaseProductStreamId = -1 };
            }
            if (workStruc.CaseProductStreamId == -1) throw new InvalidOperationException();

            return new CaseProductStreamCl
            {
                _workStruc = x,
                ProdStreamDeckList = new SortableObservableCollection<ProdStreamDeckCl>()
            };
        }

        /// <summary>
        /// Refills pList from the store: getAll loads the shared WorkList, and each record is
        /// wrapped by the explicit conversion and marked Clean, so loaded items don't count as
        /// edits. The loading count is raised first and always lowered in finally. An exception is
        /// logged and leaves pList holding whatever was added before it.
        /// </summary>
        public override void LoadList(SortableObservableCollection<CaseProductStreamCl> pList)
        {
            IncrementLoading();

            try
            {
                pList.Clear();
                CaseProductStreamClass.CaseProductStreamClassInstance.getAll();
                foreach (CaseProductStreamStruc t in CaseProductStreamClass.CaseProductStreamClassInstance.WorkList)
                {
                    var newObject = (CaseProductStreamCl)t;
                    newObject.Dirty = RecordStatus.Clean;
                    pList.Add(newObject);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Walks pList from the end so that removing a Delete entry does not shift items not yet
        /// visited. Clean items are skipped, Insert records are appended to the shared WorkList and
        /// Delete items are taken out of pList. setAll runs once for each non-clean item, Change
        /// included. Errors are logged, not rethrown.
        /// </summary>
        public override void Save(SortableObservableCollection<CaseProductStreamCl> pList)
        {
            try
            {
                for (var x = pList.Count - 1; x >= 0; x--)
                {
                    CaseProductStreamCl oi = pList[x];
                    if (oi.Dirty == RecordStatus.Clean) continue;
                    var curRec = (CaseProductStreamStruc)oi;
                    switch (oi.Dirty)
                    {
                        case RecordStatus.Insert:
                            CaseProductStreamClass.CaseProductStreamClassInstance.WorkList.Add(curRec);
                            break;

                        case RecordStatus.Delete:
                            pList.Remove(oi);
                            break;
                    }
                    CaseProductStreamClass.CaseProductStreamClassInstance.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
        }

        /// <summary>
        /// Saves this item alone. Insert appends its record to the shared WorkList. Delete removes
        /// the entry setById returns for the record and then empties the WorkList's DeletedList.
        /// setAll runs for any status other than Clean, Change included, and errors are logged.
        /// </summary>
        public override void Save()
        {
            try
            {
                var curRec = (CaseProductStreamStruc)this;
                switch (Dirty)
                {
                    case RecordStatus.Insert:
                        CaseProductStreamClass.CaseProductStreamClassInstance.WorkList.Add(curRec);
                        break;
                    case RecordStatus.Delete:
                        CaseProductStreamClass.CaseProductStreamClassInstance.WorkList.Remove(CaseProductStreamClass.CaseProductStreamClassInstance.setById(curRec));
                        CaseProductStreamClass.CaseProductStreamClassInstance.WorkList.DeletedList.Clear();
                        break;
                }
                if (Dirty != RecordStatus.Clean) CaseProductStreamClass.CaseProductStreamClassInstance.setAll();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
        }

        /// <summary>
        /// Orders by CaseProductStreamId with nulls first: null against non-null gives -1, non-null
        /// against null gives 1, and two nulls give 0. Ids 3 and 7 give a negative result.
        /// </summary>
        public int Compare(CaseProductStreamCl x, CaseProductStreamCl y)
        {
            if (x != null)
            {
                if (y != null)
                {
                    return x.CaseProductStreamId.CompareTo(y.CaseProductStreamId);
                }
                return 1;
            }
            if (y != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Same ordering by id as Compare, but other must not be null.
        /// </summary>
        public override int CompareTo(CaseProductStreamCl other)
        {
            return CaseProductStreamId.CompareTo(other.CaseProductStreamId);
        }

        /// <summary>
        /// Copies only the id from cv into the given record.
        /// </summary>
        public void PrimeUnique(ref CaseProductStreamStruc workStruc, CaseProductStreamCl cv)
        {

                workStruc.CaseProductStreamId = cv.CaseProductStreamId;

        }

        /// <summary>
        /// The deck monitor is wired before anything else, so any deck list assigned later is
        /// watched. The record is built only outside design mode, and StreamType is then set to
        /// None through its normal setter.
        /// </summary>
        public CaseProductStreamCl()
        {
            _deckMonitor = new CollectionMonitor<ObservableCollection<ProdStreamDeckCl>>
            {
                MonitorPropertyChanged = true
            };
            _deckMonitor.PropertyChanged += OnDeckPropertyChanged;
            _deckMonitor.CollectionChanged += OnDeckCollectionChanged;

            if (!IsDesignMode())
            {
                _workStruc = new CaseProductStreamStruc
                {
                    ProdStreamDeckList = new ProdStreamDeckListCl()
                };
            }

            GridId = Guid.NewGuid();

            StreamType = (int)StreamTypeEnum.None;
        }

        /// <summary>
        /// Builds a new stream from the corp stream whose StreamId equals streamType, read from a
        /// snapshot of CorpStreamClass's WorkList. If none matches, the item keeps only an empty
        /// deck list and a grid id. AffectEcl is 1 only when ECLInterest is positive (5 gives 1, 0
        /// gives 0), labels and abbreviations get underscores turned into spaces, and
        /// CaseProductStreamId is set to 0.
        /// </summary>
        public CaseProductStreamCl(int streamType)
        {
            _deckMonitor = new CollectionMonitor<ObservableCollection<ProdStreamDeckCl>>
            {
                MonitorPropertyChanged = true
            };
            _deckMonitor.PropertyChanged += OnDeckPropertyChanged;
            _deckMonitor.CollectionChanged += OnDeckCollectionChanged;

            if (!IsDesignMode())
            {
                _workStruc = new CaseProductStreamStruc
                {
                    ProdStreamDeckList = new ProdStreamDeckListCl()
                };
            }

            ProdStreamDeckList = new SortableObservableCollection<ProdStreamDeckCl>();

            GridId = Guid.NewGuid();

            IEnumerable<CorpStreamStruc> type = CorpStreamClass.CorpStreamClassInstance.WorkList.ToList().
                    Where(s => s.StreamId == streamType);

            if ((type == null) || !type.Any()) return;
            CorpStreamStruc workStream = type.First();

            AffectEcl = workStream.ECLInterest > 0 ? 1 : 0;
            CombinedMode = 0;
            EclInterest = workStream.ECLInterest;
            InputIntType = workStream.InputInterest;
            InputStream = workStream.InputStream;
            NetInterest = workStream.NetInterest;
            StreamLabel = workStream.Label.Replace("_", " ");
            StreamAbbr = workStream.Abbr.Replace("_", " ");
            StreamType = workStream.StreamCategoryId;
            CorpStreamId = workStream.StreamId;
            CaseProductStreamId = 0;

            // Rev takes the user's prices qualifier, Shr the shrinkage one and Exp the expenses
            // one; any other category leaves CorpQualifierId unchanged.
            switch ((StreamTypeEnum)(workStream.StreamCategoryId))
            {
                case StreamTypeEnum.Rev:
                    CorpQualifierId = CurrentUserClass.Instance.PricesQualiferId;
                    break;

                case StreamTypeEnum.Shr:
                    CorpQualifierId = CurrentUserClass.Instance.ShrinkageQualifierId;
                    break;

                case StreamTypeEnum.Exp:
                    CorpQualifierId = CurrentUserClass.Instance.ExpensesQualiferId;
                    break;

            }
        }

        #region Deck Fields


        /// <summary>
        /// A new Guid per instance, assigned in both constructors.
        /// </summary>
        public Guid GridId { get; set; }

        public ObservableCollection<MenuItemViewModel> AddDeckMenuItems
        {
            get => _addDeckMenuItems;
            set
            {
                _addDeckMenuItems = value;
                RaisePropertyChanged("AddDeckMenuItems");
            }
        }

        /// <summary>
        /// Backed by the monitor's collection, so assigning a new list moves both deck handlers to
        /// it and raises the notice.
        /// </summary>
        public ObservableCollection<ProdStreamDeckCl> ProdStreamDeckList
        {
            get => _deckMonitor.Collection;

            set
            {
                _deckMonitor.Collection = value;
                RaisePropertyChanged("ProdStreamDeckList");
            }
        }

        /// <summary>
        /// Never returns null: a null or empty backing value reads as an empty string, as does the
        /// tooltip below.
        /// </summary>
        public string ResolvedPriceLabel
        {
            get => string.IsNullOrEmpty(_resolvedPriceLabel) ? string.Empty : _resolvedPriceLabel;

            set
            {
                _resolvedPriceLabel = value;
                RaisePropertyChanged("ResolvedPriceLabel");
            }
        }

        public string ResolvedPriceToolTip
        {
            get => string.IsNullOrEmpty(_resolvedPriceToolTip) ? string.Empty : _resolvedPriceToolTip;

            set
            {
                _resolvedPriceToolTip = value;
                RaisePropertyChanged("ResolvedPriceToolTip");
            }
        }

        /// <summary>
        /// The first deck is treated as the cap deck, here and in CapValue; with no decks this
        /// returns -1.
        /// </summary>
        public int CapDeckTypesId
        {
            get
            {
                if (ProdStreamDeckList.Count <= 0) return -1;
                return ProdStreamDeckList[0].CorpDeckTypesId;
            }
        }

        /// <summary>
        /// Reading raises IsEditable so bindings re-check editability, and returns 0 when there are
        /// no decks. Writing ignores a value within double.Epsilon of the current one and any value
        /// when the first deck IsPublished; otherwise it writes through and raises CapValue and
        /// IsEditable.
        /// </summary>
        public double CapValue
        {
            get
            {
                RaisePropertyChanged("IsEditable");
                if (ProdStreamDeckList.Count <= 0) return 0;
                return ProdStreamDeckList[0].CapValue;
            }

            set
            {
                if (Math.Abs(ProdStreamDeckList[0].CapValue - value) < double.Epsilon || ProdStreamDeckList[0].IsPublished) return;
                ProdStreamDeckList[0].CapValue = value;
                RaisePropertyChanged("CapValue");
                RaisePropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Filled from the product's base unit label in Initialize, and used as the last fallback
        /// unit for decks in UpdatePriceInformation.
        /// </summary>
        public string UnitText
        {
            get => _currentUnitLabel;
            set
            {
                if (_currentUnitLabel == value) return;
                _currentUnitLabel = value;
                RaisePropertyChanged(nameof(UnitText));
                this.RaisePropertyChanged(() => UnitText);
            }
        }

        /// <summary>
        /// Only Initialize assigns this; decks without their own currency fall back to it.
        /// </summary>
        public string CurrencyText
        {
            get => _currentCurrencySymbol;
            private set
            {
                if (_currentCurrencySymbol == value) return;
                _currentCurrencySymbol = value;
                this.RaisePropertyChanged(() => CurrencyText);
            }
        }

        /// <summary>
        /// The getter gives the largest absolute ModelDeckId among the decks, or 1 when the list is
        /// null or empty; ids -4 and 2 give 4.
        /// </summary>
        public int MaxModelDeckId
        {
            get
            {
                return ProdStreamDeckList == null || ProdStreamDeckList.Count < 1
                    ? 1
                    : ProdStreamDeckList.Max(x => Math.Abs(x.ModelDeckId));
            }

            set => _maxModelDeckId = value;
        }

        #endregion Deck Fields

        #region Methods

        /// <summary>
        /// Order matters: UpdatePriceInformation builds its labels from the currency and unit
        /// fields set here, and uses them as fallbacks for each deck.
        /// </summary>
        public void Initialize()
        {
            CurrencyText = CurrentCaseCl.Instance.CurrencySymbol;
            UnitText = ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, _workStruc.CorpProductId).Trim();

            UpdatePriceInformation();
        }

        public void ListUpdated()
        {
            RaisePropertyChanged("ProdStreamDeckList");
        }

        /// <summary>
        /// Overwrites the tooltip with the current label, then " at ", then the date part in short
        /// date format.
        /// </summary>
        public void UpdateResolvedDate(DateTime pResolvedDate)
        {
            ResolvedPriceToolTip = ResolvedPriceLabel + " at " + pResolvedDate.Date.ToShortDateString();
        }

        /// <summary>
        /// Returns early when there are no decks. It asks CaseEco for the resolved deck value for
        /// the current case, scenario, product and stream at the case's later hard date, and
        /// formats it with N2 (1234.5 becomes 1,234.50 under comma grouping). It fills the tooltip
        /// and label from resource formats, then picks unit and currency labels for each deck and
        /// passes them to UpdatePriceAndUnits.
        /// </summary>
        public void UpdatePriceInformation()
        {
            if (ProdStreamDeckList.Count <= 0) return;
            CaseEco.Instance.GetResolvedDeckValue(
                CurrentUser.CurrentCaseId,
                CurrentUser.ScenarioId,
                CorpProductId,
                CorpStreamId,
                CurrentCaseCl.Instance.LaterDate.HardDate,
                out _resolvedPrice);

            var resolvedPriceLabel = _resolvedPrice.ToString("N2");
            string resolvedDateStr = CurrentCaseCl.Instance.LaterDate.HardDate.ToShortDateString();

            ResolvedPriceToolTip = string.Format(UIResources.DeckEditorResolvedPriceToolTip,
                _currentCurrencySymbol, resolvedPriceLabel, _currentUnitLabel, resolvedDateStr);

            ResolvedPriceLabel = string.Format(UIResources.DeckEditorResolvedPriceLabel,
                _currentCurrencySymbol, resolvedPriceLabel, _currentUnitLabel);

            if (ProdStreamDeckList == null) return;
            foreach (ProdStreamDeckCl prod in ProdStreamDeckList)
            {
                // Unit precedence: Deck_Price decks use the energy price deck labels for the case
                // convention; otherwise a non-empty UnitOverride description, then the model
                // deck's UnitText when ModelDeckId is positive, then the stream's UnitText.
                string unitLabel;
                if (prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Price)
                {
                    unitLabel = GasEnergyPriceCl.EnergyPriceDeckLabels(CurrentCaseCl.Instance.CorpConventionId);
                }
                else if (prod.UnitOverride != null && !string.IsNullOrEmpty(prod.UnitOverride.Description))
                {
                    unitLabel = prod.UnitOverride.Description;
                }
                else if (prod.ModelDeckId > 0 && !string.IsNullOrEmpty(prod.ModelDeck.UnitText))
                {
                    unitLabel = prod.ModelDeck.UnitText;
                }
                else
                {
                    unitLabel = UnitText;
                }

                // Currency precedence differs from units: a positive ModelDeckId with non-empty
                // CurrencyText wins even for price decks; otherwise Deck_Price decks get an empty
                // currency and the rest get the stream's CurrencyText.
                string currencyLabel;
                if (prod.ModelDeckId > 0 && !string.IsNullOrEmpty(prod.ModelDeck.CurrencyText))
                {
                    currencyLabel = prod.ModelDeck.CurrencyText;
                }
                else if (prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Price)
                {
                    currencyLabel = string.Empty;
                } 
                else
                {
                    currencyLabel = CurrencyText;
                }


                // Required for GRG (General Revenue and General Gathering Rates,
                // which do not need unit, but doing so anyway)
                if (prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Add_Differential)
                {
                    _unitTextId = prod.ModelDeck.UnitId;
                }

                // Required for Gas/liquid Gathering rates
                if ((prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Expense) ||
                    (prod.CorpDeckTypesId == (int)DeckTypesEnum.Deck_Expense))
                {
                    // Decks are visited in list order and the field persists across iterations and
                    // calls, so an expense deck takes the UnitId of the last Deck_Add_Differential
                    // deck seen before it, or 0 on a new instance that has seen none.
                    prod.ModelDeck.UnitId = _unitTextId;
                }

                prod.UpdatePriceAndUnits(currencyLabel, unitLabel);
            }
        }
        #endregion Methods

        #region Event Handlers

        /// <summary>
        /// Any add, remove, replace or reset of the deck list marks the stream dirty and refreshes
        /// the bindings that read the first deck.
        /// </summary>
        private void OnDeckCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetDirty();

            RaisePropertyChanged("AllowAddDeck");
            RaisePropertyChanged("CapDeckTypesId");
            RaisePropertyChanged("CapValue");
        }

        /// <summary>
        /// Unit, status and expand or select notices from a deck are ignored, so UI state and a
        /// deck's own Dirty don't mark the stream. CapValue is also re-raised on the stream, and
        /// every other name marks it dirty.
        /// </summary>
        private void OnDeckPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UnitId":
                case "Dirty":
                case "ChangeUnitTypeItems":
                case "SelectedChangeUnitTypeItem":
                case "ShowChangeUnitTypeItems":
                case "ChangeUnitTypeIsOpen":
                case "IsExpanded":
                case "IsSelected":
                    return;

                case "CapValue":
                    RaisePropertyChanged("CapValue");
                    break;
            }
            SetDirty();
        }
        #endregion Event Handlers

        /// <summary>
        /// Requires both the case and the stream's editor to be writable.
        /// </summary>
        public bool IsEditable
        {
            get { return !CurrentCaseCl.Instance.IsReadOnly && EditorIsReadOnly() == false; }
        }

        /// <summary>
        /// Rev streams are read-only when case prices are incremental and Exp streams when expenses
        /// are incremental; any other case falls back to the case's IsReadOnly.
        /// </summary>
        private bool EditorIsReadOnly()
        {
            switch ((StreamTypeEnum)StreamType)
            {
                case StreamTypeEnum.Rev:
                    if (CurrentCaseClass.CurrentCaseClassInstance.PriceIsIncremental)
                    {
                        return true;
                    }
                    break;

                case StreamTypeEnum.Exp:
                    if (CurrentCaseClass.CurrentCaseClassInstance.ExpenseIsIncremental)
                    {
                        return true;
                    }
                    break;
            }

            return CurrentCaseCl.Instance.IsReadOnly;
        }

        /// <summary>
        /// Insert and Delete are kept, so a deck edit does not turn a new or removed record into
        /// Change, which Save would treat differently.
        /// </summary>
        private void SetDirty()
        {
            if (Dirty != RecordStatus.Insert && Dirty != RecordStatus.Delete)
            {
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Handlers are detached first, so disposing and clearing the decks does not mark the
        /// stream dirty; then each deck is disposed and the list emptied before the base Dispose.
        /// </summary>
        public void Dispose()
        {
            if (_deckMonitor != null)
            {
                _deckMonitor.PropertyChanged -= OnDeckPropertyChanged;
                _deckMonitor.CollectionChanged -= OnDeckCollectionChanged;
            }

            ProdStreamDeckList?.ForEach(p => p.Dispose());
            ProdStreamDeckList?.Clear();

            base.Dispose();

        }
    }
}
