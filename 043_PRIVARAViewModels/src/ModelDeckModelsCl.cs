/*
 * Wraps one model deck struc for the model editor and keeps two parallel segment lists in step.
 * Segments holds the SegmentViewModel objects, and the struc's SegmentList holds each one's
 * Segment at the same index. InsertSegment, AddSegment and DeleteSegment change both lists
 * together, then call UpdateSegments to renumber and re-date from the changed position. Setters
 * write through to the struc and call Changed, which marks the record Change only after Initialize
 * has run and only when it is not Insert. ShallowClone builds a case deck struc from the current
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.ModelEditor;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Model editor row for one public model deck: wraps a ModelDeckModelsStruc and keeps the
    /// segment view models in step with the struc's segment list.
    /// </summary>
    public class ModelDeckModelsCl : PhdBaseCl<ModelDeckModelsCl>
    {
        private ModelDeckModelsStruc _workStruc;
        private CorpLinkDateCl _startDate;
        /// <summary>
        /// False until Initialize runs; while false, SetChanged leaves Dirty alone, so values set
        /// during loading do not mark the deck.
        /// </summary>
        private bool _initialized;
        private int _sequence;
        private string _deckTypeLabel, _currencyText, _unitText;
        /// <summary>
        /// _canSelect starts true; the other flags start false.
        /// </summary>
        private bool _canSelect = true, _isPercent, _hideUnitText, _displayShrinkageTextBlock, _displayAddEscalationTextBlock;
        private ModelOptionsViewModel _sourceOptions, _options;

        public ModelDeckModelsCl() : this(new ModelDeckModelsStruc()) { }

        public ModelDeckModelsCl(ModelDeckModelsStruc struc)
        {
            // A null struc is replaced by an empty one, and a missing segment list by an empty
            // list, so the segment methods can insert and remove without null checks.
            _workStruc = struc ?? new ModelDeckModelsStruc();
            if (_workStruc.SegmentList == null)
            {
                _workStruc.SegmentList = new phdBaseListCl<ModelDeckSegmentStruc>();
            }
            // Segments starts empty; any segments already in the struc are not turned into view
            // models here.
            Segments = new ObservableCollection<SegmentViewModel>();
        }

        public static implicit operator ModelDeckModelsCl(ModelDeckModelsStruc x) => new ModelDeckModelsCl(x);

        public static implicit operator ModelDeckModelsStruc(ModelDeckModelsCl x) => x?._workStruc;

        public ObservableCollection<SegmentViewModel> Segments { get; private set; }

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int ModelDeckId { get => _workStruc.ModelDeckId; set { _workStruc.ModelDeckId = value; Changed("ModelDeckId"); } }
        public bool IsPublished { get => _workStruc.IsPublished; set { _workStruc.IsPublished = value; Changed("IsPublished"); } }
        /// <summary>
        /// IsUsed is read-only and comes straight from the struc.
        /// </summary>
        public bool IsUsed => _workStruc.IsUsed;
        public string Label { get => _workStruc.Label; set { _workStruc.Label = value; Changed("Label"); } }
        public int CorpProductId { get => _workStruc.CorpProductId; set { _workStruc.CorpProductId = value; Changed("CorpProductId"); } }
        /// <summary>
        /// ProductLabel, like IsEnergyFactor below, raises its event but does not mark the deck
        /// changed.
        /// </summary>
        public string ProductLabel { get => _workStruc.ProductLabel; set { _workStruc.ProductLabel = value; RaisePropertyChanged("ProductLabel"); } }
        public Deck_ActionsEnum Action { get => _workStruc.Action; set { _workStruc.Action = value; Changed("Action"); } }
        public int CurrencyId { get => _workStruc.CurrencyId; set { _workStruc.CurrencyId = value; Changed("CurrencyId"); } }
        public int UnitId { get => _workStruc.UnitId; set { _workStruc.UnitId = value; Changed("UnitId"); } }
        public int DeckTypesId { get => _workStruc.DeckTypesId; set { _workStruc.DeckTypesId = value; Changed("DeckTypesId"); } }
        public bool FixedEscalation { get => _workStruc.FixedEscalation; set { _workStruc.FixedEscalation = value; Changed("FixedEscalation"); } }
        public bool UntilMajorCap { get => _workStruc.UntilMajorCap; set { _workStruc.UntilMajorCap = value; Changed("UntilMajorCap"); } }
        /// <summary>
        /// Maps to the struc's IsEnergy field.
        /// </summary>
        public bool IsEnergyFactor { get => _workStruc.IsEnergy; set { _workStruc.IsEnergy = value; RaisePropertyChanged("IsEnergyFactor"); } }

        public double CapValue
        {
            get => _workStruc.CapValue;
            set
            {
                _workStruc.CapValue = value;
                Changed("CapValue");
                // AdjustedCapValue is derived from CapValue, so its binding is refreshed as well.
                RaisePropertyChanged("AdjustedCapValue");
            }
        }

        /// <summary>Percent decks store the cap as 0-1 and show it as 0-100.</summary>
        public double AdjustedCapValue
        {
            // Example: on a percent deck with CapValue 0.05 this shows 5, and entering 12 stores
            // 0.12; on other decks the value passes through unchanged.
            get => IsPercent ? CapValue * 100 : CapValue;
            set => CapValue = IsPercent ? value * .01 : value;
        }

        public CorpLinkDateCl StartDate
        {
            // The wrapper is built from the struc's StartDate on the first read and cached in
            // _startDate afterwards.
            get => _startDate ?? (_startDate = (CorpLinkDateCl)_workStruc.StartDate);
            set
            {
                _startDate = value;
                // Setting keeps the cache, the struc's StartDate and its LinkDateId in step; when
                // the struc's start date ends up null, LinkDateId becomes 0.
                _workStruc.StartDate = (CorpLinkDateStruc)value;
                _workStruc.LinkDateId = _workStruc.StartDate?.LinkDateId ?? 0;
                Changed("StartDate");
            }
        }

        /// <summary>
        /// This field and the display fields below live only on the wrapper; apart from UnitText
        /// they do not touch the struc, and none of them mark the deck changed.
        /// </summary>
        public int Sequence { get => _sequence; set { _sequence = value; RaisePropertyChanged("Sequence"); } }
        public string DeckTypeLabel { get => _deckTypeLabel; set { _deckTypeLabel = value; RaisePropertyChanged("DeckTypeLabel"); } }
        public bool CanSelect { get => _canSelect; set { _canSelect = value; RaisePropertyChanged("CanSelect"); } }
        public string CurrencyText { get => _currencyText; set { _currencyText = value; RaisePropertyChanged("CurrencyText"); } }
        /// <summary>
        /// UnitText also sets the struc's UnitLabel, which ShallowClone copies.
        /// </summary>
        public string UnitText { get => _unitText; set { _unitText = value; _workStruc.UnitLabel = value; RaisePropertyChanged("UnitText"); } }
        /// <summary>
        /// Toggling IsPercent changes how AdjustedCapValue reads CapValue, so that binding is
        /// refreshed too.
        /// </summary>
        public bool IsPercent { get => _isPercent; set { _isPercent = value; RaisePropertyChanged("IsPercent"); RaisePropertyChanged("AdjustedCapValue"); } }
        public bool HideUnitText { get => _hideUnitText; set { _hideUnitText = value; RaisePropertyChanged("HideUnitText"); } }
        public bool DisplayShrinkageTextBlock { get => _displayShrinkageTextBlock; set { _displayShrinkageTextBlock = value; RaisePropertyChanged("DisplayShrinkageTextBlock"); } }
        public bool DisplayAddEscalationTextBlock { get => _displayAddEscalationTextBlock; set { _displayAddEscalationTextBlock = value; RaisePropertyChanged("DisplayAddEscalationTextBlock"); } }

        /// <summary>The options the model was built with.</summary>
        public ModelOptionsViewModel SourceOptions
        {
            get => _sourceOptions;
            set
            {
                _sourceOptions = value;
                // Options receives the object Clone returns, so the pop-up edits that object
                // rather than SourceOptions; a null source gives null Options.
                Options = (ModelOptionsViewModel)value?.Clone();
                RaisePropertyChanged("SourceOptions");
            }
        }

        /// <summary>The working copy of the options that the options pop-up edits.</summary>
        public ModelOptionsViewModel Options { get => _options; set { _options = value; RaisePropertyChanged("Options"); } }

        /// <summary>
        /// Marks the model as loaded: later edits mark it changed.
        /// </summary>
        public void Initialize()
        {
            // Nothing sets the flag back to false, so once set, every later edit goes through the
            // change rule in SetChanged.
            _initialized = true;
        }

        /// <summary>True while the model editor applies a batch of cell edits.</summary>
        public static bool MultipleEditsAction { get; set; }

        /// <summary>
        /// Whole months from the earlier date's month to the later date's month; negative when
        /// the later date comes first.
        /// </summary>
        public static int GetMonthDifference(DateTime laterDate, DateTime earlierDate)
        {
            // Days are ignored: for a later date in month 2 of year Y+1 and an earlier date in
            // month 11 of year Y, the result is 12 + 2 − 11 = 3.
            return (laterDate.Year - earlierDate.Year) * 12 + laterDate.Month - earlierDate.Month;
        }

        public static string GetCurrencySymbol(int currencyId)
        {
            // A lookup struc is built holding only the currency id, and the Symbol of the struc
            // that getSymbolPrefix returns is used.
            return CorpCurrencyClass.CorpCurrencyClassInstance
                .getSymbolPrefix(new CorpCurrencyStruc { CorpCurrencyId = currencyId }).Symbol;
        }

        public DeckModelUnitTypeEnum? GetUnitType()
        {
            // Without a product or a unit there is nothing to match, so the unit type is null.
            if (CorpProductId <= 0 || UnitId <= 0)
            {
                return null;
            }

            // Gas products are checked against the gas volume units and then the gas energy units;
            // other products use the unit list for their own product id.
            List<ModelUnits> results = ProductsFunc.ProductType(CorpProductId) == Product_TypesEnum.Gas
                ? UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Volume).Concat(UnitsForModels.gasUnits(DeckModelUnitTypeEnum.Energy)).ToList()
                : UnitsForModels.nonGasUnits(CorpProductId);
            foreach (ModelUnits model in results)
            {
                // A unit matches by id, or by label when UnitText is set; the first match in list
                // order wins, so for gas a volume unit comes before an energy unit.
                if (model.UnitId == UnitId || (!string.IsNullOrEmpty(UnitText) && model.Label == UnitText))
                {
                    return model.UnitType;
                }
            }

            return null;
        }

        public SegmentViewModel AddSegment()
        {
            // Inserting at Count appends, so the new segment becomes the last one and gets the
            // open length of -1.
            return InsertSegment(Segments.Count);
        }

        public SegmentViewModel InsertSegment(int index)
        {
            // The index is clamped to the range 0 to Count: -3 becomes 0, and 10 becomes 4 when
            // there are four segments.
            index = Math.Max(0, Math.Min(index, Segments.Count));
            // The display settings are copied from the deck when the segment is created; later
            // changes on the deck are not passed on here.
            var segment = new SegmentViewModel(this)
            {
                CurrencyText = CurrencyText,
                UnitText = UnitText,
                IsEnergyFactor = IsEnergyFactor,
                DisplayShrinkageTextBlock = DisplayShrinkageTextBlock,
                DisplayAddEscalationTextBlock = DisplayAddEscalationTextBlock,
                HideUnitText = HideUnitText,
                IsPercent = IsPercent
            };
            segment.Dirty = RecordStatus.Insert;
            // A new segment before the last one gets a one-month length; a new last segment runs to
            // the end of the case.
            segment.Months = index < Segments.Count ? ModelDeckSegmentMinMonths : -1;
            // When a segment is appended after one that ran to the end (Months 0 or less), that
            // one gets the minimum length. Example: lengths [12, -1] become [12, min, -1], so only
            // the new last segment stays open.
            if (index == Segments.Count && index > 0 && Segments[index - 1].Months <= 0)
            {
                Segments[index - 1].Months = ModelDeckSegmentMinMonths;
            }
            // Both lists take the new item at the same index, which keeps them parallel.
            Segments.Insert(index, segment);
            _workStruc.SegmentList.Insert(index, segment.Segment);
            // Renumbering and re-dating start at the new position, so the segments before it keep
            // their values.
            UpdateSegments(index);
            // Initialized is set only after the sequence and dates have been filled in.
            segment.Initialized = true;
            // A deck that is still Insert keeps Insert here.
            SetChanged();
            return segment;
        }

        /// <summary>
        /// The deck uses the same minimum segment length as SegmentViewModel.
        /// </summary>
        private const int ModelDeckSegmentMinMonths = SegmentViewModel.DefaultMinMonths;

        public void DeleteSegment(SegmentViewModel segment)
        {
            // A segment that is not in the list is ignored.
            int index = Segments.IndexOf(segment);
            if (index < 0)
            {
                return;
            }
            Segments.RemoveAt(index);
            // The matching segment struc is taken out of the struc's list, so both lists stay
            // parallel.
            _workStruc.SegmentList.Remove(segment.Segment);
            // The last segment always runs to the end of the case.
            if (Segments.Count > 0 && index == Segments.Count)
            {
                // Example: deleting the last of [12, 6, -1] leaves [12, 6], and the 6 becomes -1.
                Segments[index - 1].Months = -1;
            }
            // Work restarts one position back because the previous segment's length may just have
            // changed; an index of 0 stays at 0.
            UpdateSegments(Math.Max(0, index - 1));
            SetChanged();
        }

        /// <summary>
        /// Renumbers the segments from the given index and lines up their start dates: the first
        /// starts at the model's start date, each later one after the months of the one before.
        /// </summary>
        public void UpdateSegments(int startIndex)
        {
            // A negative startIndex is treated as 0.
            for (int i = Math.Max(0, startIndex); i < Segments.Count; i++)
            {
                var segment = Segments[i];
                if (segment.Sequence != i + 1)
                {
                    segment.Sequence = i + 1;
                }
                if (i == 0)
                {
                    // Without a deck start date, the first segment keeps its own start date.
                    segment.StartDate = StartDate?.HardDate ?? segment.StartDate;
                    segment.MinStartDate = DateTime.MinValue;
                }
                else
                {
                    var previous = Segments[i - 1];
                    // Each later segment may start no sooner than one month after the previous
                    // segment's start.
                    segment.MinStartDate = previous.StartDate.AddMonths(1);
                    // A length of 0 or -1 counts as the minimum here, so the start still moves
                    // forward. Example: a previous segment of 6 months starting in month M puts
                    // this one at M+6.
                    segment.StartDate = previous.StartDate.AddMonths(Math.Max(previous.Months, SegmentViewModel.DefaultMinMonths));
                }
                // Only the first segment is tied to the link date.
                segment.IsLinkDate = i == 0;
            }
        }

        /// <summary>
        /// A copy of the model as a case deck struc, for the engine and change listeners.
        /// </summary>
        public ModelDeckStruc ShallowClone()
        {
            // A new list is built, so adding to or removing from the clone's segment list does not
            // change the model's SegmentList.
            var segments = new ModelDeckSegmentListCl();
            foreach (var seg in _workStruc.SegmentList)
            {
                segments.Add(seg);
            }

            // The clone takes the current Dirty status and the struc's link date id, start date
            // and unit fields as they stand.
            return new ModelDeckStruc
            {
                ModelDeckId = ModelDeckId,
                CorpDeckTypesId = DeckTypesId,
                IsPublished = IsPublished,
                Label = Label,
                CorpProductId = CorpProductId,
                Sequence = Sequence,
                Action = Action,
                CapValue = CapValue,
                LinkDateId = _workStruc.LinkDateId,
                StartDate = _workStruc.StartDate,
                ModelDeckSegmentList = segments,
                Status = Dirty,
                IsEnergy = IsEnergyFactor,
                CurrencyId = CurrencyId,
                UnitId = UnitId,
                UnitLabel = _workStruc.UnitLabel,
                DUnitId = _workStruc.DUnitId,
                DUnitLabel = _workStruc.DUnitLabel,
                ProductLabel = ProductLabel,
                DeckTypeLabel = DeckTypeLabel,
                DoNotApplyCap = _workStruc.DoNotApplyCap,
                FixedEscalation = FixedEscalation,
                UntilMajorCap = UntilMajorCap
            };
        }

        private void Changed(string propertyName)
        {
            // The status is updated before the event is raised, so listeners already see the new
            // Dirty value.
            SetChanged();
            RaisePropertyChanged(propertyName);
        }

        private void SetChanged()
        {
            // New records stay Insert; edits made while loading do not mark the model.
            if (_initialized && Dirty != RecordStatus.Insert)
            {
                // Any status except Insert, Delete included, becomes Change. Example: a Clean deck
                // that is initialized and then relabelled becomes Change, while a new Insert deck
                // stays Insert.
                Dirty = RecordStatus.Change;
            }
        }
    }
}
