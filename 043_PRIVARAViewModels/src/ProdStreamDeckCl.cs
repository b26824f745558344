/*
 * Wraps a ModelDeckCl as one deck editor row for a case product stream. Almost every value
 * property forwards its get and set to ModelDeck, and its setter then raises a change notice under
 * this class's property name. The model deck's own PropertyChanged events are raised again on the
 * row while the row is subscribed to them. A row built from a ProdStreamDeckStruc starts with no
 * model deck and keeps that struc as its working copy. The implicit conversion back fills the
 * struc from the row, and it copies the model deck's values only once a deck is set. Editor-only
 * state (unit-change menu, energy factor decks, deck options) lives only on the row, and Dispose
 * drops the event subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.DeckEditor;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Deck editor row for one deck of a case product stream: the case's model deck (ModelDeck)
    /// seen from the stream, with the stream-side choices (unit override, options, energy factor
    /// deck) the editor keeps beside it. Deck values are read from and written to the model deck.
    /// </summary>
    public class ProdStreamDeckCl : PhdBaseCl<ProdStreamDeckCl>
    {
        /// <summary>
        /// The unit-change menu state is held only on this row. Neither the model deck nor the
        /// struc conversion reads it.
        /// </summary>
        private MenuItemViewModel _unitOverride, _selectedChangeUnitTypeItem;
        private ObservableCollection<MenuItemViewModel> _changeUnitTypeItems;
        private bool _changeUnitTypeIsOpen;
        private DeckOptionsViewModel _sourceOptions;

        /// <summary>
        /// A null modelDeck throws, so a row built here always has a model deck and is subscribed
        /// to its events through the ModelDeck setter. ProdStreamDeckId and CorpQualifierId stay 0
        /// until they are set.
        /// </summary>
        public ProdStreamDeckCl(ModelDeckCl modelDeck, StreamTypeEnum streamType)
        {
            ModelDeck = modelDeck ?? throw new ArgumentNullException(nameof(modelDeck));
            StreamType = streamType;
        }

        /// <summary>
        /// A deck read from its ProdStreamDeckStruc gets its model deck later, when the deck
        /// editor has found the valid model deck for it.
        /// </summary>
        private ProdStreamDeckCl(ProdStreamDeckStruc struc)
        {
            // This replaces the empty struc from the field initializer, so the implicit conversion
            // later fills the struc this row was read from.
            _workStruc = struc;
            ProdStreamDeckId = struc.ProdStreamDeckId;
            CorpQualifierId = struc.CorpQualifierId;
        }

        /// <summary>
        /// This is the working copy behind both conversions. Fields the row does not track keep the
        /// values the struc was read with.
        /// </summary>
        private readonly ProdStreamDeckStruc _workStruc = new ProdStreamDeckStruc();

        private ModelDeckCl _modelDeck;

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old deck to the new one, and
        /// a null value only unsubscribes. Setting the same deck again unsubscribes before
        /// subscribing, so the handler is never attached twice. The setter raises no notice of its
        /// own for the forwarded properties.
        /// </summary>
        public ModelDeckCl ModelDeck
        {
            get => _modelDeck;
            set
            {
                if (_modelDeck != null)
                    _modelDeck.PropertyChanged -= OnModelDeckPropertyChanged;
                _modelDeck = value;
                if (_modelDeck != null)
                    _modelDeck.PropertyChanged += OnModelDeckPropertyChanged;
            }
        }

        public static explicit operator ProdStreamDeckCl(ProdStreamDeckStruc x)
        {
            // A null struc throws InvalidOperationException rather than producing a null row.
            if (x == null) throw new InvalidOperationException();
            return new ProdStreamDeckCl(x);
        }

        /// <summary>
        /// The struct form of this deck, brought up to date from the view-model values.
        /// </summary>
        public static implicit operator ProdStreamDeckStruc(ProdStreamDeckCl x)
        {
            // A null row throws InvalidOperationException rather than converting to null.
            if (x == null) throw new InvalidOperationException();
            ProdStreamDeckStruc struc = x._workStruc;
            struc.ProdStreamDeckId = x.ProdStreamDeckId;
            struc.CorpQualifierId = x.CorpQualifierId;
            // Without a model deck only the two ids above are refreshed, because each of the
            // properties below reads ModelDeck and would throw. Status is filled from Dirty, which
            // is the model deck's status.
            if (x.ModelDeck != null)
            {
                struc.Sequence = x.Sequence;
                struc.CaseProductStreamId = x.CaseProductStreamId;
                struc.CorpDeckTypesId = x.CorpDeckTypesId;
                struc.CorpStreamId = x.CorpStreamId;
                struc.CorpProductId = x.CorpProductId;
                struc.Status = x.Dirty;
            }
            return struc;
        }

        /// <summary>
        /// This is converted again on every read and is not cached.
        /// </summary>
        public ModelDeckStruc ModelDeckStruc => (ModelDeckStruc)ModelDeck;

        /// <summary>
        /// Only the public constructor sets this, so a row read from a struc keeps the enum's
        /// default value.
        /// </summary>
        public StreamTypeEnum StreamType { get; private set; }

        public int ProdStreamDeckId { get; set; }

        public int CorpQualifierId { get; set; }

        public Guid GridId { get; set; }

        public CaseProductStreamCl Parent { get; set; }

        /// <summary>
        /// Like the other forwarded properties except Sequence, this reads ModelDeck without a null
        /// check, so it needs a model deck before first use.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => ModelDeck.Dirty;
            set
            {
                ModelDeck.Dirty = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int ModelDeckId
        {
            get => ModelDeck.ModelDeckId;
            set
            {
                ModelDeck.ModelDeckId = value;
                RaisePropertyChanged("ModelDeckId");
            }
        }

        /// <summary>
        /// Sequence is the only forwarded value with a fallback. For example, a row read from a
        /// struc with Sequence 3 reports 3 until its model deck is set, after which the deck's
        /// value is used. The setter still needs ModelDeck.
        /// </summary>
        public int Sequence
        {
            get => ModelDeck?.Sequence ?? _workStruc.Sequence;
            set
            {
                ModelDeck.Sequence = value;
                RaisePropertyChanged("Sequence");
            }
        }

        /// <summary>
        /// Only this id, and not CorpDeckTypeId below, is copied into the struc by the implicit
        /// conversion.
        /// </summary>
        public int CorpDeckTypesId
        {
            get => ModelDeck.CorpDeckTypesId;
            set
            {
                ModelDeck.CorpDeckTypesId = value;
                RaisePropertyChanged("CorpDeckTypesId");
            }
        }

        public int CorpDeckTypeId
        {
            get => ModelDeck.CorpDeckTypeId;
            set
            {
                ModelDeck.CorpDeckTypeId = value;
                RaisePropertyChanged("CorpDeckTypeId");
            }
        }

        public int CorpStreamId
        {
            get => ModelDeck.CorpStreamId;
            set
            {
                ModelDeck.CorpStreamId = value;
                RaisePropertyChanged("CorpStreamId");
            }
        }

        /// <summary>
        /// ProdStreamId and ModelDeckId are not part of the struc conversion. Only CorpStreamId
        /// goes into the struc.
        /// </summary>
        public int ProdStreamId
        {
            get => ModelDeck.ProdStreamId;
            set
            {
                ModelDeck.ProdStreamId = value;
                RaisePropertyChanged("ProdStreamId");
            }
        }

        public int CaseProductStreamId
        {
            get => ModelDeck.CaseProductStreamId;
            set
            {
                ModelDeck.CaseProductStreamId = value;
                RaisePropertyChanged("CaseProductStreamId");
            }
        }

        public int CorpProductId
        {
            get => ModelDeck.CorpProductId;
            set
            {
                ModelDeck.CorpProductId = value;
                RaisePropertyChanged("CorpProductId");
            }
        }

        public int CorpQualfierTypesId
        {
            get => ModelDeck.CorpQualfierTypesId;
            set
            {
                ModelDeck.CorpQualfierTypesId = value;
                RaisePropertyChanged("CorpQualfierTypesId");
            }
        }

        public string DeckTypeLabel
        {
            get => ModelDeck.DeckTypeLabel;
            set
            {
                ModelDeck.DeckTypeLabel = value;
                RaisePropertyChanged("DeckTypeLabel");
            }
        }

        public string ProductLabel
        {
            get => ModelDeck.ProductLabel;
            set
            {
                ModelDeck.ProductLabel = value;
                RaisePropertyChanged("ProductLabel");
            }
        }

        public double CapValue
        {
            get => ModelDeck.CapValue;
            set
            {
                ModelDeck.CapValue = value;
                RaisePropertyChanged("CapValue");
            }
        }

        public Deck_ActionsEnum Action
        {
            get => ModelDeck.Action;
            set
            {
                ModelDeck.Action = value;
                RaisePropertyChanged("Action");
            }
        }

        public bool IsEnergyFactor
        {
            get => ModelDeck.IsEnergyFactor;
            set
            {
                ModelDeck.IsEnergyFactor = value;
                RaisePropertyChanged("IsEnergyFactor");
            }
        }

        public bool IsPublished
        {
            get => ModelDeck.IsPublished;
            set
            {
                ModelDeck.IsPublished = value;
                RaisePropertyChanged("IsPublished");
            }
        }

        public CorpLinkDateCl StartDate
        {
            get => ModelDeck.StartDate;
            set
            {
                ModelDeck.StartDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        /// <summary>
        /// The row raises "Fixed" while the model deck's forwarded event carries its own property
        /// name, FixedEscalation. A binding on Fixed therefore hears only changes made through this
        /// setter. UntilMajorPhaseCap works the same way.
        /// </summary>
        public bool Fixed
        {
            get => ModelDeck.FixedEscalation;
            set
            {
                ModelDeck.FixedEscalation = value;
                RaisePropertyChanged("Fixed");
            }
        }

        public bool UntilMajorPhaseCap
        {
            get => ModelDeck.UntilMajorCap;
            set
            {
                ModelDeck.UntilMajorCap = value;
                RaisePropertyChanged("UntilMajorPhaseCap");
            }
        }

        public string SegmentUnitText
        {
            get => ModelDeck.SegmentUnitText;
            set
            {
                ModelDeck.SegmentUnitText = value;
                RaisePropertyChanged("SegmentUnitText");
            }
        }

        /// <summary>
        /// Replacing the list does not give the new segments the currency or unit text, which only
        /// UpdatePriceAndUnits writes.
        /// </summary>
        public ObservableCollection<ModelDeckSegmentCl> ModelDeckSegmentList
        {
            get => ModelDeck.ModelDeckSegmentList;
            set
            {
                ModelDeck.ModelDeckSegmentList = value;
                RaisePropertyChanged("ModelDeckSegmentList");
            }
        }

        public MenuItemViewModel UnitOverride
        {
            get => _unitOverride;
            set
            {
                _unitOverride = value;
                RaisePropertyChanged("UnitOverride");
            }
        }

        public MenuItemViewModel SelectedChangeUnitTypeItem
        {
            get => _selectedChangeUnitTypeItem;
            set
            {
                _selectedChangeUnitTypeItem = value;
                RaisePropertyChanged("SelectedChangeUnitTypeItem");
            }
        }

        public ObservableCollection<MenuItemViewModel> ChangeUnitTypeItems
        {
            get => _changeUnitTypeItems;
            set
            {
                _changeUnitTypeItems = value;
                RaisePropertyChanged("ChangeUnitTypeItems");
            }
        }

        public bool ChangeUnitTypeIsOpen
        {
            get => _changeUnitTypeIsOpen;
            set
            {
                _changeUnitTypeIsOpen = value;
                RaisePropertyChanged("ChangeUnitTypeIsOpen");
            }
        }

        public ICommand ChangeUnitTypeAccept { get; set; }

        /// <summary>The energy factor deck offered for a price deck (stream and deck type).</summary>
        public Tuple<CaseProductStreamCl, DeckSetStruc> DefaultEnergyFactorDeck { get; set; }

        /// <summary>The energy factor deck taken off when the unit changed, to put back later.</summary>
        public ProdStreamDeckCl CachedEnergyFactorDeck { get; set; }

        /// <summary>
        /// Setting this raises a change notice. The options are not written to the model deck or to
        /// the struc.
        /// </summary>
        public DeckOptionsViewModel SourceOptions
        {
            get => _sourceOptions;
            set
            {
                _sourceOptions = value;
                RaisePropertyChanged("SourceOptions");
            }
        }

        /// <summary>
        /// Shows the stream's currency and unit on the deck and on each of its segments.
        /// </summary>
        public void UpdatePriceAndUnits(string currencyLabel, string unitLabel)
        {
            // The deck's segment list is iterated without a null check. CurrencyText has no
            // property on this row, so its change reaches bindings only through the model deck's
            // own event.
            ModelDeck.CurrencyText = currencyLabel;
            ModelDeck.SegmentUnitText = unitLabel;
            foreach (ModelDeckSegmentCl segment in ModelDeck.ModelDeckSegmentList)
            {
                segment.CurrencyText = currencyLabel;
                segment.UnitText = unitLabel;
            }
            // Only SegmentUnitText is announced here. The segments report their own text changes,
            // if they raise any.
            RaisePropertyChanged("SegmentUnitText");
        }

        /// <summary>
        /// The event is raised again under the model deck's property name. Because most forwarded
        /// properties share that name, a change made straight on the model deck refreshes this
        /// row's bindings too. A change made through a setter here is announced twice if the deck
        /// raises its own event.
        /// </summary>
        private void OnModelDeckPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool native)
        {
            if (ModelDeck != null)
            {
                // Until it is unhooked, the model deck's event keeps a reference to this row and
                // would keep calling it.
                ModelDeck.PropertyChanged -= OnModelDeckPropertyChanged;
            }
            base.Dispose(native);
        }
    }
}
