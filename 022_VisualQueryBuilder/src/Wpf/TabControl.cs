/*
 * Adds TabItemAdded and TabItemClosed events to the WPF TabControl, raised from OnItemsChanged for
 * each TabItem among the added or removed items.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

namespace VisualQueryBuilder.Wpf.Controls
{
    public class TabItemEventArgs : EventArgs
    {
        public TabItemEventArgs(TabItem tabItem)
        {
            TabItem = tabItem;
        }

        public TabItem TabItem { get; }
    }

    /// <summary>
    /// Tab control that reports the tab items added to and removed (closed) from it.
    /// </summary>
    public class TabControl : System.Windows.Controls.TabControl
    {
        public event EventHandler<TabItemEventArgs> TabItemAdded;
        public event EventHandler<TabItemEventArgs> TabItemClosed;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base call runs first, so handlers already see the changed Items, such as a count
            // of 0 after the last tab closes.
            base.OnItemsChanged(e);
            // A replace carries both new and old items and raises both events; a reset carries
            // neither and raises none.
            if (e.NewItems != null)
                foreach (TabItem item in e.NewItems.OfType<TabItem>())
                    TabItemAdded?.Invoke(this, new TabItemEventArgs(item));
            if (e.OldItems != null)
                foreach (TabItem item in e.OldItems.OfType<TabItem>())
                    TabItemClosed?.Invoke(this, new TabItemEventArgs(item));
        }
    }

    /// <summary>
    /// Only items of this type are reported by the two events.
    /// </summary>
    public class TabItem : System.Windows.Controls.TabItem
    {
    }
}
