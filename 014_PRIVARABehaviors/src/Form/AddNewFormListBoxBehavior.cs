/*
 * Applies the double-click and Return add logic to ListBoxItem elements whose Content is a
 * TreenodeViewModel. The pending flag is kept in that view model's IsBeingAdded property. When an
 * add is triggered, group nodes are skipped, and the node is marked as used. Its Model is then
 * sent as the payload of a Form_AddingToView event on the shared event manager.
 */
using System.Windows.Controls;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.Form
{
    public class AddNewFormListBoxBehavior : AddNewFormBehavior<ListBoxItem>
    {
        /// <summary>
        /// Returns false when the sender is not a ListBoxItem or its content is not a
        /// TreenodeViewModel, so such items never complete an add on release.
        /// </summary>
        protected override bool GetAddViewFlag(object sender)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return false;
            }
            TreenodeViewModel node = item.Content as TreenodeViewModel;
            if (node == null)
            {
                return false;
            }
            return node.IsBeingAdded;
        }

        protected override void SetAddViewFlag(object sender, bool flag)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }
            TreenodeViewModel node = item.Content as TreenodeViewModel;
            if (node == null)
            {
                return;
            }
            node.IsBeingAdded = flag;
        }

        protected override void AddView(object sender)
        {
            ListBoxItem item = sender as ListBoxItem;
            // Group nodes never produce an add request, whatever their other type checks would
            // give.
            if (item.Content is TreenodeGroupsViewModel)
            {
                return;
            }
            if (item.Content is TreenodeViewModel)
            { 
                TreenodeViewModel dragData = item.Content.As<TreenodeViewModel>();

                if (dragData.IsNull())
                {
                    return;
                }

                object model = dragData.Model;
                if (model.IsNull())
                {
                    return;
                }
                // IsUsed is set only after a non-null Model has been found, just before the event
                // fires.
                dragData.IsUsed = true;
                var arg = new PhdEventArgs<string>("Add Form To View", model);
                PhdEventMgrCl.EventManager.Fire("Form_AddingToView", null, arg);
            }
        }
    }
}
