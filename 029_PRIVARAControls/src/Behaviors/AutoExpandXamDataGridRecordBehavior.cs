/*
 * Keeps XamDataGrid records expanded: each record is expanded as the grid initializes it, and all
 * records are expanded again when the grid's DataContext raises PropertyChanged for
 * SelectedModelForNotes. The DataContext is read once, at attach time, and stored so that
 * detaching unsubscribes that same instance.
 */
using System.ComponentModel;

using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace PRIVARA.Controls.Behaviors {
  public class AutoExpandXamDataGridRecordBehavior : System.Windows.Interactivity.Behavior<XamDataGrid> {
    private INotifyPropertyChanged subscribedModel;

    protected override void OnAttached() {
      var grid = AssociatedObject;
      if (grid is not null) {
        grid.InitializeRecord += OnInitializeRecord;
        if (grid.DataContext is INotifyPropertyChanged npc) {
          npc.PropertyChanged += ModelsChanged;
          subscribedModel = npc;
        }
      }
    }

    protected override void OnDetaching() {
      var grid = AssociatedObject;
      if (grid is not null) {
        grid.InitializeRecord -= OnInitializeRecord;
        if (subscribedModel is not null) {
          subscribedModel.PropertyChanged -= ModelsChanged;
          subscribedModel = null;
        }
      }
    }

    private void OnInitializeRecord(object sender, InitializeRecordEventArgs e) {
      var grid = sender as XamDataGrid;
      if (grid is null) {
        return;
      }
      // Already expanded records are skipped, so the expand command is only issued when needed.
      if (e.Record is null || e.Record.IsExpanded) {
        return;
      }
      grid.ExecuteCommand(DataPresenterCommands.ExpandRecord, e.Record);
    }

    private void ModelsChanged(object sender, PropertyChangedEventArgs e) {
      // Other property names are ignored, and a null Records collection makes this a no-op.
      if (e.PropertyName == "SelectedModelForNotes") {
        AssociatedObject.Records?.ExpandAll(true);
      }
    }
  }
}
