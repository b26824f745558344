/*
 * Passes each newly selected tree node that is a FormnodeViewModel, and not a category, to
 * SearchableViewsViewModel.Instance.OnSortChanged.
 */
using System.Windows.Controls;

using PRIVARA.Behaviors;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Behaviors {
  public class SelectedViewChangedBehavior : BehaviorBase<UcSearchableTreeView> {
    protected override void OnAttached() {
      base.OnAttached();
      AssociatedObject.TreeView.SelectedItemChanged += AssociatedObjectSelectedItemChanged;
    }

    /// <summary>
    /// The handler is static, so the subscription keeps no reference to the behavior.
    /// </summary>
    private static void AssociatedObjectSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e) {
      // Null selections and nodes of other types become null here and are ignored.
      var viewModel = (sender as TreeView).SelectedItem as FormnodeViewModel;
      if (viewModel is null) {
        return;
      }
      if (viewModel.IsCategory) {
        return;
      }
      SearchableViewsViewModel.Instance.OnSortChanged(viewModel);
    }
  }
}
