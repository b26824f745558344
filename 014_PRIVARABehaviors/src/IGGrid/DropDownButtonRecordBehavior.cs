/*
 * Extends the menu button's click handling. After the base behavior runs, the click also selects
 * the grid record whose RecordPresenter contains the button. If no such presenter is found,
 * nothing more happens.
 */
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.IGGrid
{
  public class DropDownButtonRecordBehavior : MenuButtonBehavior
  {
    protected override void AssociatedObjectClick(object sender, RoutedEventArgs e)
    {
      base.AssociatedObjectClick(sender, e);

      // find recordpresenter to select it's record
      RecordPresenter recordPresenter = AssociatedObject.GetAncestorByType<RecordPresenter, RecordListControl>();
      if (recordPresenter == null)
        return;

      // don't allow to undo this
      recordPresenter.IsSelected = true;
    }
  }
}
