using System;
using System.ComponentModel;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.ModelEditor
{
  /// <summary>
  /// A PhdBaase class for an individual Segment.
  /// </summary>
  public class SegmentViewModel : PhdBaseCl<SegmentViewModel>
  {
    // This is the name of the property that is updated each time the Months change
    public const string MonthsPropertyName = "Months";

    // This is the name of the property that is updated each time the StartDate changes
    public const string StartDatePropertyName = "StartDate";

    // This is the name of the property that gets updated each time the Value changes.
    public const string ValuePropertyName = "Value";

    /// <summary>
    /// Default minimal Segment Months is 1
    /// </summary>
    public const int DefaultMinMonths = 1;

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model as the parent/owner of the segment</param>
    public SegmentViewModel(ModelDeckModelsCl model)
      : this(new ModelDeckSegmentStruc { ModelDeckSegmentId = -1, Length = -1 }, model)
    {

      // Set events
      model.PropertyChanged += Parent_PropertyChanged;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model as the parent/owner of the segment</param>
    /// <param name="segment">Efective for a given time segment</param>
    public SegmentViewModel(ModelDeckSegmentStruc segment, ModelDeckModelsCl model)
    {
      if (model == null)
      {
        throw new ArgumentNullException("model");
      }
      // Initialize
      MinMonths = DefaultMinMonths;
      Segment = segment;
      // Fix the connection to the model Id.
      if (Segment.ModelDeckId <= 0)
      {
        Segment.ModelDeckId = model.ModelDeckId;
      }
      // Parental stuff
      Model = model;

      ModelStruc = Model;
      
      // Set events
      Model.PropertyChanged += Parent_PropertyChanged;
    }

    #region Event handlers

    /// <summary>
    /// Callback for the parent model's PropertyChanged event
    /// </summary>
    private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "FixedEscalation":
          // Delegate this hanging property updates from parental property change up to this child property
          RaisePropertyChanged("Fixed");
          break;
      }
    }

    #endregion

    #endregion

    #region Properties

    #region Sticky

    /// <summary>
    /// Gets <see cref="ModelDeckSegmentsMeta"/>of this segment.
    /// </summary>
    public ModelDeckSegmentStruc Segment { get; private set; }

    /// <summary>
    /// Gets or sets the <see cref="ModelDeckModelsCl"/> that constains this segment.
    /// </summary>
    public ModelDeckModelsCl Model { get; private set; }

    /// <summary>
    /// Gets <see cref="ModelDeckModelsMeta"/> of the constaining model.
    /// </summary>
    public ModelDeckModelsStruc ModelStruc { get; private set; }

    /// <summary>
    /// Gets or sets a flag indicating that this segment's editor finished with initialization.
    /// </summary>
    public bool Initialized { get; set; }

    #endregion

    #region Implementation

    #region Total months

    /// <see cref="TotalMonths"/>
    private int _totalMonths;

    /// <summary>
    /// Gets or sets the total number of segment's months from the beginning of the deck.
    /// </summary>
    public int TotalMonths
    {
      get
      {
        return _totalMonths;
      }
      set
      {
        // The stored total only changes when the start date could be computed, but the change is
        // raised either way so the editor falls back to the kept value.
        if (UpdateStartDate(value))
        {
          _totalMonths = value;
        }
        RaisePropertyChanged("TotalMonths");
      }
    }

    #endregion

    #region Value

    /// <summary>
    /// Gets or sets the 0-to-1 or currency value that is used by this deck's segment.
    /// </summary>
    public double Value
    {
      get { return Segment.SegmentValue; }
      set
      {
        Segment.SegmentValue = value;
        SetDirty();
        RaisePropertyChanged(ValuePropertyName);
      }
    }

    /// <summary>
    /// Gets or sets the adjusted 0-100 or currency value that is used by the segment.
    /// </summary>
    public double AdjustedValue
    {
      get
      {
        // Percent decks store 0-1 and show 0-100: a stored 0.05 shows as 5, and entering 5 stores
        // 0.05.
        return (IsPercent) ? Value * 100 : Value;
      }
      set
      {
        Value = (IsPercent) ? value * .01 : value;
        RaisePropertyChanged("AdjustedValue");
      }
    }

    #endregion

    #region Sequence

    /// <summary>
    /// Gets or sets the sequential local identifier of the segment.
    /// </summary>
    public int Sequence
    {
      get { return Segment.Sequence; }
      set
      {
        Segment.Sequence = value;
        SetDirty();
        RaisePropertyChanged("IsLastSequence");
        RaisePropertyChanged("DisplayLinkDate");
        RaisePropertyChanged("DisplayStartDate");
        RaisePropertyChanged("DisplayLinkDate");
        RaisePropertyChanged("IsLinkDate");
      }
    }

    /// <summary>
    /// Gets flag indicating that this segment is the last one.
    /// </summary>
    public bool IsLastSequence
    {
      // Sequences are 1-based, so the last segment's sequence equals the segment count.
      get { return Sequence == Model.Segments.Count; }
    }

    #endregion

    #region Months properties

    /// <summary>
    /// Gets or sets the string representation of this segment`s length in months
    /// </summary>
    public string MonthsString
    {
      // Zero or negative lengths display as the ECL cell text.
      get { return (Months <= 0) ? PRIVARA.Resources.Properties.UIResources.EclCellText : Months.ToString(); }
      set
      {
        try
        {
          if (!string.IsNullOrEmpty(value))
          {
            int numericValue;
            if (int.TryParse(value, out numericValue))
            {
              // Values below MinMonths are ignored, except a negative value on the last segment,
              // which becomes -1. Only the last segment is meant to be open-ended.
              if (numericValue >= MinMonths)
              {
                Months = numericValue;
              }
              else if (numericValue < 0 && IsLastSequence)
              {
                Months = -1;
              }
            }
            else if (value.Trim().ToUpper() == "ECL" && IsLastSequence)
            {
              Months = -1;
            }
          }
        }
        catch
        {
        }
        finally
        {
          // This raises LengthString, not MonthsString.
          RaisePropertyChanged("LengthString");
        }
      }
    }

    /// <summary>
    /// Gets or sets this segment`s length in months.
    /// </summary>
    public int Months
    {
      get { return Segment.Length; }
      set
      {
        Segment.Length = value;
        SetDirty();
        RaisePropertyChanged(MonthsPropertyName);
        RaisePropertyChanged("MonthsString");
      }
    }

    /// <summary>
    /// The minimal allowed value for the Months
    /// </summary>
    public int MinMonths { get { return _minMonths; } set { _minMonths = value; RaisePropertyChanged("MinMonths"); } }
    private int _minMonths;

    #endregion

    #region Link Date Properties

    public bool DisplayLinkDate
    {
      get
      {
        // Only the first segment shows the link date.
        return (Sequence == 1);
      }
    }

    public bool DisplayStartDate
    {
      get
      {
        return ((Sequence > 1) && (LinkDate.LinkType == Link_DatesEnum.Link_Start));
      }
    }

    /// <see cref="IsLinkDate"/>
    private bool _isLinkDate;

    /// <summary>
    /// Gets the bool value indicating that this segment object is its model's link date
    /// </summary>
    public bool IsLinkDate
    {
      get { return _isLinkDate; }
      set
      {
        _isLinkDate = value;
        RaisePropertyChanged("IsLinkDate");
      }
    }

    /// <summary>
    /// Gets the LinkDate of this segment`s model.
    /// </summary>
    public CorpLinkDateCl LinkDate { get { return Model.StartDate; } }

    #endregion

    #region Start date

    /// <see cref="StartDate"/>
    private DateTime _startDate;

    /// <summary>
    /// Gets or sets this segment's start date.
    /// </summary>
    public DateTime StartDate
    {
      get
      {
        return _startDate;
      }
      set
      {

        // The day of the month for start must be always the first
        if (value.Day > 1)
        {
          // Any day is moved back to the first of its month: 17 March becomes 1 March.
          value = value.AddDays(1 - value.Day);
        }
        _startDate = value;
        RaisePropertyChanged(StartDatePropertyName);
        RaisePropertyChanged("DisplayStartDate");
        RaisePropertyChanged("DisplayLinkDate");
        RaisePropertyChanged("IsLinkDate");
      }
    }

    /// <see cref="MinStartDate"/>
    private DateTime _minStartDate;

    /// <summary>
    /// Gets or sets the min start date of this segment
    /// </summary>
    public DateTime MinStartDate { get { return _minStartDate; } set { _minStartDate = value; RaisePropertyChanged("MinStartDate"); } }

    #endregion

    #region Currency

    /// <see cref="CurrencyText"/>
    private string _currencyText;

    /// <summary>
    /// Gets or isets the currency sysbols that require this segment's amount
    /// </summary>
    public string CurrencyText { get { return _currencyText; } set { _currencyText = value; RaisePropertyChanged("CurrencyText"); } }

    #endregion

    #region Unit

    /// <see cref="UnitText"/>
    private string _unitText;

    /// <summary>
    /// Gets or sets the unit text that belongs to this segment
    /// </summary>
    public string UnitText { get { return _unitText; } set { _unitText = value; RaisePropertyChanged("UnitText"); } }

    #endregion

    #region Is Energy Factor

    /// <summary>
    /// Gets a status whether the parental deck type is Energy Factor
    /// </summary>
    public bool IsEnergyFactorDeck { get { return Model.DeckTypesId == (int)DeckTypesEnum.Deck_Energy_Factor; } }

    /// <see cref="IsEnergyFactor"/>
    private bool _isEnergyFactor;

    /// <summary>
    /// Gets or sets the bool value indicating that this segment contains an EIA Energy Factor value.
    /// </summary>
    public bool IsEnergyFactor { get { return _isEnergyFactor; } set { _isEnergyFactor = value; RaisePropertyChanged("IsEnergyFactor"); } }

    #endregion

    #region Is percent

    /// <see cref="IsPercent"/>
    private bool _isPercent;
    /// <summary>
    /// Gets or sets if the parent deck requires percents
    /// </summary>
    public bool IsPercent { get { return _isPercent; } set { _isPercent = value; RaisePropertyChanged("IsPercent"); RaisePropertyChanged("AdjustedValue"); } }

    #endregion
    #region DisplayShrinkageTextBlock

    /// <see cref="DisplayShrinkageTextBlock"/>
    private bool _displayShrinkageTextBlock;
    /// <summary>
    /// Gets or sets if the shrinkage text block should be displayed
    /// </summary>
    public bool DisplayShrinkageTextBlock { get { return _displayShrinkageTextBlock; } set { _displayShrinkageTextBlock = value; RaisePropertyChanged("DisplayShrinkageTextBlock"); } }

    #endregion
    #region HideUnitText

    /// <see cref="HideUnitText"/>
    private bool _hideUnitText;
    /// <summary>
    /// Determines if the unit should be hidden (if there is no price escalation.  Only thing to put in there is a negative forecast interval price escalation already exists.
    /// </summary>
    public bool HideUnitText { get { return _hideUnitText; } set { _hideUnitText = value; RaisePropertyChanged("HideUnitText"); } }

    #endregion
    #region DisplayAddEscalationTextBlock

    /// <see cref="DisplayAddEscalationTextBlock"/>
    private bool _displayAddEscalationTextBlock;

    /// <summary>
    /// If the forecast interval is before the type curve interval, you must negate the edit values AND any previously saved values.
    /// </summary>
    public bool DisplayAddEscalationTextBlock { get { return _displayAddEscalationTextBlock; } set { _displayAddEscalationTextBlock = value; RaisePropertyChanged("DisplayAddEscalationTextBlock"); } }

    #endregion

    #region Fixed Escalation
    /// <summary>
    /// Gets whether the parent model uses a fixed escalation.
    /// </summary>
    public bool Fixed
    {
      get
      {
        return Model.FixedEscalation;
      }
    }

    #endregion

    #endregion

    #endregion

    #region Methods

    #region Public

    /// <summary>
    /// <see cref="PhdBaseCl{SegmentViewModel}.Update()"/>
    /// </summary>
    public override void Update()
    {
      RaisePropertyChanged(MonthsPropertyName);
      RaisePropertyChanged(StartDatePropertyName);
      RaisePropertyChanged(ValuePropertyName);
    }

    /// <summary>
    /// Gets or sets a wrapper around this segment's Status property.
    /// </summary>
    public override RecordStatus Dirty
    {
      get
      {
        return Segment.Status;
      }
      set
      {
        Segment.Status = value;
      }
    }

    /// <summary>
    /// Disposes managed and/or unmanaged objects
    /// </summary>
    protected override void Dispose(bool native)
    {
      base.Dispose(native);

      if (Model != null)
      {
        // The constructor taking only the model subscribes twice, so the handler is detached twice.
        Model.PropertyChanged -= Parent_PropertyChanged;
        Model.PropertyChanged -= Parent_PropertyChanged;
      }
      Model = null;
      ModelStruc = null;
    }

    #endregion

    #region Private

    #region Dirty

    /// <summary>
    /// Marks this segment modified unless it is new or not yet initialized.
    /// </summary>
    private void SetDirty()
    {
      // New records stay Insert so they are inserted, not updated; changes during setup, before
      // Initialized, do not mark the segment.
      if ((Dirty == RecordStatus.Insert) || (!Initialized))
      {
        return;
      }
      Dirty = RecordStatus.Change;
    }

    #endregion

    /// <summary>
    /// Try to update the start date of the segment calculated based off the total months.
    /// </summary>
    /// <param name="totalMonths">The total months from the link date to the end of the month</param>
    private bool UpdateStartDate(int totalMonths)
    {
      bool result = true;
      // If the model is aligned with the DCA, the linkdate is the model's and not the segment's
      bool isLinkAlignedDCA = ((LinkDate.LinkType == Link_DatesEnum.Link_Seg) || (LinkDate.LinkType == Link_DatesEnum.Link_Start));
      IsLinkDate = !isLinkAlignedDCA;
      // Calculate the start date for this months
      if (isLinkAlignedDCA)
      {
        try
        {
          // The start is the link date plus the total months: a link date of 1 January and 14
          // months gives 1 March of the next year. Out-of-range dates throw, which is reported as
          // failure.
          DateTime newStartDate = LinkDate.HardDate.AddMonths(totalMonths);
          StartDate = newStartDate;
        }
        catch
        {
          result = false;
        }
      }
      // For other link types nothing is computed and true is returned.
      return result;
    }

    #endregion

    #endregion
  }
}
