/*
 * Makes a FieldTextBox a drop target for three drag channels. On attach, if DragDropManager has no
 * drop target for the box yet, one is created with a ControlDropBehavior that uses
 * OverDropIndicator, validates drops in the view model and runs DropProductCommand. An existing
 * drop target is left as it is.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interactivity;

using Infragistics.DragDrop;

using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.Core;

namespace PRIVARA.Controls.Behaviors {

  public class ModelStaticVariableDropBehavior : Behavior<FieldTextBox> {
    protected override void OnAttached() {
      base.OnAttached();
      var dropTarget = DragDropManager.GetDropTarget(AssociatedObject);
      if (dropTarget == null) {
        dropTarget = new DropTarget {
          IsDropTarget = true,
          DropChannels = new ObservableCollection<string> { "StaticVariablesChannel", "ModelEditorChannel", "ModelHierarchyChannel" }
        };

        // If GetBehaviors returns null, the drop target is still registered, just without the drop
        // behavior.
        Interaction.GetBehaviors(dropTarget)?.Add(new ControlDropBehavior {
          AutoScroll = false,
          DropLocation = DropLocation.Over,
          OverDropIndicatorName = "OverDropIndicator",
          ValidateDropInViewModel = true,
          DropCommandName = "DropProductCommand"
        });

        DragDropManager.SetDropTarget(AssociatedObject, dropTarget);
      }
    }

    /// <summary>
    /// The drop target stays registered after detaching.
    /// </summary>
    protected override void OnDetaching() {
      base.OnDetaching();
    }
  }
}
