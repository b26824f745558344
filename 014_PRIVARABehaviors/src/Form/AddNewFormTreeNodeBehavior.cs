/*
 * Applies the double-click and Return add logic to TreeViewItem elements, reading the
 * TreenodeViewModel from the item's Header and keeping the pending flag in its IsBeingAdded
 * property. AddView skips group nodes and headers of other types, then checks for an open case.
 * When CaseId is zero or below, a ViewFormsCl model passes only if its ControlId is 28, while
 * models of other types pass regardless. A node that passes is marked used, and its Model is fired
 * as a Form_AddingToView event.
 */
using System.Windows.Controls;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.Form
{
    public class AddNewFormTreeNodeBehavior : AddNewFormBehavior<TreeViewItem>
    {
        protected override bool GetAddViewFlag(object sender)
        {
            TreeViewItem treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null)
            {
                return false;
            }
            TreenodeViewModel item = treeViewItem.Header as TreenodeViewModel;
            if (item == null)
            {
                return false;
            }
            return item.IsBeingAdded;
        }

        protected override void SetAddViewFlag(object sender, bool flag)
        {
            TreeViewItem treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }
            TreenodeViewModel item = treeViewItem.Header as TreenodeViewModel;
            if (item == null)
            {
                return;
            }
            item.IsBeingAdded = flag;
        }

        protected override void AddView(object sender)
        {
            TreeViewItem treeViewItem = sender as TreeViewItem;

            if (treeViewItem.Header is TreenodeGroupsViewModel)
            {
                return;
            }
            if (!(treeViewItem.Header is TreenodeViewModel))
            {
                return;
            }

            TreenodeViewModel treenode = treeViewItem.Header.As<TreenodeViewModel>();

            if (treenode == null)
            {
                return;
            }

            //Check if there is an open case
            if (CurrentCaseCl.Instance.CaseId <= 0)
            {
                // Example: with CaseId 0, a ViewFormsCl whose ControlId is 5 returns here, while
                // ControlId 28 or a non-ViewFormsCl model continues.
                if (treenode.Model is ViewFormsCl viewForm && viewForm.ControlId != 28)
                {
                    return;
                }
            }

            // Here IsUsed is set before the Model null check, so a node with a null Model is still
            // marked used even though no event fires.
            treenode.IsUsed = true;

            object item = treenode.Model;
            if (item.IsNull())
            {
                return;
            }

            var arg = new PhdEventArgs<string>("Add Form To View", item);
            // The sender argument is null, and the model travels only inside the event args.
            PhdEventMgrCl.EventManager.Fire("Form_AddingToView", null, arg);
        }

    }
}
