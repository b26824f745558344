using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls;

/// <summary>
/// Interaction logic for UcAvailableStaticVariablesEditor.xaml
/// </summary>
public partial class UcAvailableStaticVariablesEditor : ISearchableFormComponent
{
  private Func<object, PhdEventArgs<string>, bool>? _onStatVarAdded;
  private Func<object, PhdEventArgs<string>, bool>? _onStatVarLabelChanged;

  private localEventCl? _lclEvent;

  public UcAvailableStaticVariablesEditor()
  {
    InitializeComponent();

    _lclEvent = new localEventCl();

    _onStatVarAdded = OnStatVarAdded;
    _lclEvent.addEventItem(EventList.StaticVariables.Added, _onStatVarAdded);

    _onStatVarLabelChanged = OnStatVarLabelChanged;
    _lclEvent.addEventItem(EventList.StaticVariables.LabelChanged, _onStatVarLabelChanged);
  }

  #region Implementation of IDisposable

  /// <summary>
  /// Handlers are unregistered before the event object is disposed and cleared.
  /// </summary>
  public void Dispose()
  {
    if (_lclEvent != null)
    {
      _lclEvent.removeEventHandler(_onStatVarAdded);
      _lclEvent.Dispose();
      _lclEvent = null;

      _onStatVarAdded = null;
    }

    DialogWindow.DetachBehaviors(AllStatVarDataGrid);
    DialogWindow.RemoveCustomCellValuePresenterStyles(AllStatVarDataGrid);
  }

  #endregion Implementation of IDisposable

  public void OnFormDeactivated()
  {
    // Commits any pending cell edit when the form loses activation, so the change is not lost.
    AllStatVarDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
  }

  public bool ActivateSearch() => StatVarFilterBox.ActivateSearch();

#region Grid Events

  private void AllStatVarDataGridEditModeEnded(object sender, EditModeEndedEventArgs e)
  {
    // Cancelled edits changed nothing, so neither refresh is needed.
    if (e.ChangesAccepted == false)
    {
      return;
    }

    if (e.Cell.Record.DataItem != null)
    {
      //! Need refresh assigned column reference since we just renamed it
      FiscalModelsClassViewModel.Instance.RefreshStaticVariables(e.Cell.Record.DataItem as CorpStaticVariableCl);
    }

    //! Do a refresh so the view sorts properly. Don't run if we are actively adding or updating though. That causes an issue and resets the dataset!
    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
    {
      // The refresh is queued rather than run inline so the grid finishes ending its edit first;
      // refreshing while the view is adding or editing an item resets the dataset.
      if (CorpStaticVariableViewModel.Instance.StaticVariablesView.IsAddingNew == false && CorpStaticVariableViewModel.Instance.StaticVariablesView.IsEditingItem == false)
      {
        CorpStaticVariableViewModel.Instance.StaticVariablesView.Refresh();
      }
      return null;
    }), null);
  }
#endregion Grid Events

  #region Global Events

  private bool OnStatVarLabelChanged(object sender, PhdEventArgs<string> ea)
  {
    // The grid may not yet hold a record for the renamed item, so the lookup is deferred a tenth
    // of a second on the UI thread; the one-shot timer stops itself on the first tick.
    var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.1) };
    timer.Start();
    timer.Tick += delegate
    {
      timer.Stop();

      // Get the focus somewhere safe before changing any records for editing
      AllStatVarDataGrid.Focus();

      // Passing true also searches collapsed or nested records; a null result means the item is
      // not shown, so nothing is selected.
      var record = AllStatVarDataGrid.GetRecordFromDataItem(ea.Data, true);

      if (record == null)
      {
        return;
      }

      AllStatVarDataGrid.ActiveRecord = record;
      AllStatVarDataGrid.ActiveCell = record.Cells["Label"];
      AllStatVarDataGrid.BringDataItemIntoView(ea.Data, true);
    };

    // Returning false for every event; the rename selection happens later on the timer tick.
    return false;
  }

  private bool OnStatVarAdded(object sender, PhdEventArgs<string> ea)
  {
    // do not always steal focus. there are cases where datasets are refreshed
    // which triggers the data added event. and active cell will already not be null.
    if (ea.Data is not CorpStaticVariableCl || AllStatVarDataGrid.ActiveCell != null && AllStatVarDataGrid.ActiveCell.IsInEditMode)
    {
      return false;
    }

    //! Select the new stat var so the user knows where it went and can modify. Get the focus somewhere safe before changing the records selection.
    AllStatVarDataGrid.Focus();

    var record = AllStatVarDataGrid.GetRecordFromDataItem(ea.Data, true);
    if (record == null)
    {
      return false;
    }

    AllStatVarDataGrid.ActiveRecord = record;
    AllStatVarDataGrid.ActiveCell = record.Cells["Label"];
    AllStatVarDataGrid.BringDataItemIntoView(ea.Data, true);

    // Opens the Label cell for editing right away so the new variable can be named.
    AllStatVarDataGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);
    return false;
  }
#endregion Global Events
}
