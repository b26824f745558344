using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using PRIVARA.Common;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.ModelEditor
{
  #region Model Options

  /// <summary>
  /// A view model for the Combo Box Option window pop-up
  /// </summary>
  public class ModelOptionsViewModel: PhdBaseViewModel, ICloneable
  {
    #region Properties

    #region Public

    #region Commands

    /// <summary>
    /// The apply command.
    /// </summary>
    public ICommand ApplyCommand { get; private set; }

    /// <summary>
    /// The Cancel command.
    /// </summary>
    public ICommand CancelCommand { get; private set; }

    #endregion

    #region Method callbacks

    /// <summary>
    /// Method to be called back when completed
    /// </summary>
    public Action<bool> ResultCallback { get; set; }

    #endregion

    #region Position data

    /// <summary>
    /// Defines the title of the model editor
    /// </summary>
    public string Title
    {
      get { return _title; }
      set
      {
        _title = value;
        OnPropertyChanged("Title");
      }
    }

    /// <see cref="Currencies"/>
    private Dictionary<int, string> _currencies;

    /// <summary>
    /// Gets or sets the list of all the names of currencies.
    /// </summary>
    public Dictionary<int, string> Currencies
    {
      get { return _currencies; }
      set
      {
        _currencies = value;
        OnPropertyChanged("Currencies");
      }
    }

    private Dictionary<int, string> _units;

    /// <summary>
    /// Gets or sets the list of all the names of Units.
    /// </summary>
    public Dictionary<int, string> Units
    {
      get { return _units; }
      set
      {
        _units = value;
        OnPropertyChanged("Units");
      }
    }

    /// <see cref="Actions"/>
    private Dictionary<int, string> _actions;

    /// <summary>
    /// Gets or sets a list of all the actions.
    /// </summary>
    public Dictionary<int, string> Actions
    {
      get { return _actions; }
      set
      {
        _actions = value;
        OnPropertyChanged("Actions");
      }
    }

    /// <see cref="SelectedCurrency"/>
    private KeyValuePair<int, string> _selectedCurrency;

    /// <summary>
    /// Gets or sets the currently selected Currency.
    /// </summary>
    public KeyValuePair<int, string> SelectedCurrency
    {
      get { return _selectedCurrency; }
      set
      {
        _selectedCurrency = value;
        OnPropertyChanged("SelectedCurrency");
        // Every selection change marks the options dirty, which is what enables the Apply command.
        IsDirty = true;
      }
    }

    /// <see cref="SelectedUnit"/>
    private KeyValuePair<int, string> _selectedUnit;

    /// <summary>
    /// Gets or sets the currently selected Unit.
    /// </summary>
    public KeyValuePair<int, string> SelectedUnit
    {
      get { return _selectedUnit; }
      set
      {

        _selectedUnit = value;
        OnPropertyChanged("SelectedUnit");
        IsDirty = true;
      }
    }

    /// <see cref="SelectedAction"/>
    private KeyValuePair<int, string> _selectedAction;

    /// <summary>
    /// Gets or sets the currently selected Action.
    /// </summary>
    public KeyValuePair<int, string> SelectedAction
    {
      get { return _selectedAction; }
      set
      {
        _selectedAction = value;
        OnPropertyChanged("SelectedAction");
        // An action with key 2 disables both the currency and unit drop downs; any other key
        // enables them. The enable flags are reset on every assignment, including the reselection
        // done by Clone.
        EnableCurrency = EnableUnit = (value.Key != (int)Deck_ActionsEnum.Deck_Pct);
        IsDirty = true;
      }
    }

    #endregion

    #region Option

    /// <summary>
    /// Gets or sets whether this options product assigns or keeps the curent data
    /// </summary>
    public bool Fixed
    {
      get { return _fixed; }
      set
      {
        _fixed = value;
        OnPropertyChanged("Fixed");
        IsDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets whether this options product is affected by a major phase cap
    /// </summary>
    public bool MajorPhaseCap
    {
      get { return _majorPhaseCap; }
      set
      {
        _majorPhaseCap = value;
        OnPropertyChanged("MajorPhaseCap");
        IsDirty = true;
      }
    }

    #endregion

    #endregion

    #region Private

    #region Displays

    /// <summary>
    /// Gets or sets if the actions drop down should be displayed.
    /// </summary>
    public bool DisplayAction
    {
      get { return _displayAction; }
      set{
        _displayAction = value;
        OnPropertyChanged("DisplayAction");

      }
    }

    /// <summary>
    /// Gets or sets if the fixed check box should be displayed.
    /// </summary>
    public bool DisplayFixed
    {
      get { return _displayFixed; }
      set
      {
        _displayFixed = value;
        OnPropertyChanged("DisplayFixed");
      }
    }

    /// <summary>
    /// Gets or sets if the major phase cap check box should be displayed.
    /// </summary>
    public bool DisplayMajorPhaseCap
    {
      get { return _displayMajorPhaseCap; }
      set
      {
        _displayMajorPhaseCap = value;
        OnPropertyChanged("DisplayMajorPhaseCap");

      }
    }

    /// <summary>
    /// Gets or sets if the Units drop down should be displayed.
    /// </summary>
    public bool DisplayUnits
    {
      get { return _displayUnits; }
      set
      {
        _displayUnits = value;
        OnPropertyChanged("DisplayUnits");

      }
    }

    /// <summary>
    /// Gets or sets if the currency drop down should be displayed.
    /// </summary>
    public bool DisplayCurrency
    {
      get { return _displayCurrency; }
      set
      {
        _displayCurrency = value;
        OnPropertyChanged("DisplayCurrency");
      }
    }

    /// <summary>
    /// Gets or sets if the currency drop down should be enabled.
    /// </summary>
    public bool EnableCurrency
    {
      get
      {
        return _enableCurrency;
      }
      set
      {
        _enableCurrency = value;
        OnPropertyChanged("EnableCurrency");
      }
    }

    /// <summary>
    /// Gets or sets if the Units drop down should be enabled.
    /// </summary>
    public bool EnableUnit
    {
      get
      {
        return _enableUnit;
      }
      set
      {
        _enableUnit = value;
        OnPropertyChanged("EnableUnit");
      }
    }

    /// <summary>
    /// Gets or sets if the major phase cap check box should be enabled
    /// </summary>
    public bool EnableMajorPhaseCap
    {
      get { return _enableMajorPhaseCap; }
      set
      {
        _enableMajorPhaseCap = value;
        OnPropertyChanged("EnableMajorPhaseCap");

      }
    }

    #endregion

    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public ModelOptionsViewModel()
    {
      // Initialize
      Units = new Dictionary<int, string>();
      // Empty dictionaries, not null, so bindings and Clone have lists to work with before the
      // owner fills them.
      Currencies = new Dictionary<int, string>();
      Actions = new Dictionary<int, string>();

      // Make sure Units are displayed
      DisplayUnits = true;

      // Initialize the commands
      InitializeCommands();
    }

    #endregion

    #region Methods

    #region Private

    #region Commands

    /// <summary>
    /// Executed whenever the <see cref="ApplyCommand"/> gets executed.
    /// </summary>
    private void ApplyExecute()
    {
      // If there are any members subscribed to the ResultCallback
      if (ResultCallback == null)
      {
        return;
      }

      // Invoke the ResultCallback
      ResultCallback(true);
    }

    /// <summary>
    /// Executed whenever the <see cref="ApplyCommand"/> gets queried for <see cref="ICommand.CanExecute"/>
    /// </summary>
    private bool CanApplyExecute()
    {
      // Apply stays disabled until some selection or option changes; Clone resets IsDirty so a
      // fresh copy starts disabled.
      return IsDirty;
    }


    /// <summary>
    /// Executed whenever the <see cref="CancelCommand"/> gets executed.
    /// </summary>
    private void CancelExecute()
    {
      // If there are any members subscribed to the ResultCallback
      if (ResultCallback == null)
      {
        return;
      }

      // Invoke the ResultCallback
      ResultCallback(false);

    }

    /// <summary>
    /// Dropping the callback releases the owner so a disposed pop-up cannot report a result.
    /// </summary>
    protected override void Dispose(bool native)
    {
      base.Dispose(native);
      // Release the callback
      ResultCallback = null;
    }

    #endregion

    #region Clone

    public object Clone()
    {
      // The dictionaries are copied, so edits to the clone's lists do not reach the source. The
      // display and enable flags are copied as they stand, but EnableCurrency and EnableUnit are
      // not copied directly; they come from the SelectedAction setter below.
      ModelOptionsViewModel modelOptionsViewModel = new ModelOptionsViewModel()
      {
        // Direct copy of values
        Title = _title,
        Actions = (Actions == null) ? null : Actions.Copy(),
        Units = (Units == null) ? null : Units.Copy(),
        Currencies = (Currencies == null) ? null : Currencies.Copy(),
        DisplayAction = _displayAction,
        DisplayFixed = _displayFixed,
        Fixed = _fixed,
        MajorPhaseCap = _majorPhaseCap,
        DisplayMajorPhaseCap = _displayMajorPhaseCap,
        DisplayUnits = _displayUnits,
        DisplayCurrency = _displayCurrency,
        EnableMajorPhaseCap = _enableMajorPhaseCap,

        // Selected objects need to be the same object as the same key in ListBox items
      };

      // Selections are looked up by key in the copied dictionaries rather than copied, so the
      // bound combo boxes find a matching item. A missing key yields a default pair with key 0 and
      // a null value.
      if (modelOptionsViewModel.Actions != null)
      {
        // Assigning SelectedAction also recomputes EnableCurrency and EnableUnit from its key, so
        // the clone's enable flags follow the action and not the source's flags.
        modelOptionsViewModel.SelectedAction = modelOptionsViewModel.Actions.FirstOrDefault(pair => pair.Key == _selectedAction.Key);
      }

      if (modelOptionsViewModel.Units != null)
      {
        modelOptionsViewModel.SelectedUnit = modelOptionsViewModel.Units.FirstOrDefault(pair => pair.Key == _selectedUnit.Key);
      }

      if (modelOptionsViewModel.Currencies != null)
      {
        modelOptionsViewModel.SelectedCurrency = modelOptionsViewModel.Currencies.FirstOrDefault(pair => pair.Key == _selectedCurrency.Key);
      }

      // The selection setters above each set IsDirty; clearing it last makes the clone start
      // unmodified.
      modelOptionsViewModel.IsDirty = false;

      return modelOptionsViewModel;
    }


    #endregion

    /// <summary>
    /// Executed to initialize the Commands.
    /// </summary>
    private void InitializeCommands()
    {
      // Initialize the apply command
      ApplyCommand = new DelegateCommand(ApplyExecute, CanApplyExecute);

      // Initialize the cancel command
      CancelCommand = new DelegateCommand(CancelExecute);
    }

    #endregion

    #endregion

    #region Fields

    #region Private

    #region Position data

    /// <see cref="Title"/>
    private string _title;

    private bool _fixed;
    private bool _majorPhaseCap;

    #endregion

    #region Displays

    /// <see cref="DisplayAction"/>
    private bool _displayAction;

    /// <see cref="DisplayFixed"/>
    private bool _displayFixed;

    /// <see cref="DisplayMajorPhaseCap"/>
    private bool _displayMajorPhaseCap;

    /// <see cref="EnableCurrency"/>
    private bool _enableCurrency;

    /// <see cref="EnableUnit"/>
    private bool _enableUnit;

    /// <see cref="EnableMajorPhaseCap"/>
    private bool _enableMajorPhaseCap;

    /// <see cref="DisplayCurrency"/>
    private bool _displayCurrency;

    /// <see cref="DisplayUnits"/>
    private bool _displayUnits;

    #endregion

    #endregion

    #endregion
  }

  #endregion
}
