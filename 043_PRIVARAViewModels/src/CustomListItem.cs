/*
 * A bindable list entry holding a value, display text, a sort order and an untyped data payload;
 * setting Order to a different number stores it and then passes the item to ReorderRequestAction.
 */
using System;
using System.Linq.Expressions;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    public class CustomListItem : NotifyPropertyChangedBase
    {
        public string Value
        {
            get { return GetValue(() => Value); }
            set { SetValue(() => Value, value, null); }
        }

        public string Display
        {
            get { return GetValue(() => Display); }
            set { SetValue(() => Display, value, null); }
        }

        public int Order
        {
            get { return GetValue(() => Order); }
            set
            {
                // An equal value returns early, so the reorder callback never fires for a repeat;
                // it runs after the store, so it reads the new Order.
                if (value != Order)
                {
                    SetValue(() => Order, value, null);
                    if (ReorderRequestAction != null)
                    {
                        ReorderRequestAction(this);
                    }
                }                
            }
        }

        public Object Data { get; set; }

        public Action<CustomListItem> ReorderRequestAction { get; set; }
    }
}
