/*
 * Right-clicking the searchable tree copies the Text of the tree's current item into
 * FormBuilderCommands.DisplayText.
 */
using System.Windows.Input;

using PRIVARA.Behaviors;
using PRIVARA.Controls.Commands;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Behaviors {
  public class SelectedViewMouseRightButtonDownBehavior : BehaviorBase<UcSearchableTreeView> {
    protected override void OnAttached() {
      base.OnAttached();
      AssociatedObject.TreeView.MouseRightButtonDown += TreeViewMouseRightButtonDown;
    }

    private void TreeViewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      // Reads Items.CurrentItem, the current item of the items view, rather than the node under
      // the mouse.
      FormBuilderCommands.DisplayText = ((System.Windows.Controls.TreeView)sender).Items.CurrentItem.As<ViewModels.TreenodeGroupsViewModel>().As<ViewModels.TreenodeViewModel>().Text;
    }
  }
}
