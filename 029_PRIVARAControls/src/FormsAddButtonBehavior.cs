/*
 * Adds "Standard" and "Fiscal" entries to a drop-down button's menu once the button has
 * initialized, binding each to a form-builder command whose parameter is CurrentGroup. The
 * Initialized handler is hooked on attach and unhooked on detach.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using Infragistics.Windows.Controls;
using PRIVARA.Behaviors;
using PRIVARA.Controls.Commands;

namespace PRIVARA.Controls
{
    public class FormsAddButtonBehavior : BehaviorBase<DropDownButton>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Initialized += OnInitialized;
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            // Each entry is added only when no existing item has that exact header, so entries
            // already declared in markup are kept and no duplicate is made. The CurrentGroup
            // binding resolves against the item's data context.
            if (AssociatedObject.DropDown.Items.Cast<MenuItem>().Any(x => Equals(x.Header, "Standard")) == false)
            {
                var newStdForm = new MenuItem { Header = "Standard" };
                newStdForm.SetBinding(MenuItem.CommandProperty, new Binding { Source = FormBuilderCommands.NewForm });
                newStdForm.SetBinding(MenuItem.CommandParameterProperty, new Binding("CurrentGroup"));
                AssociatedObject.AddMenuItem(newStdForm);
            }

            if (AssociatedObject.DropDown.Items.Cast<MenuItem>().Any(x => Equals(x.Header, "Fiscal")) == false)
            {
                var newFiscalForm = new MenuItem { Header = "Fiscal" };
                newFiscalForm.SetBinding(MenuItem.CommandProperty, new Binding { Source = FormBuilderCommands.NewFiscalForm });
                newFiscalForm.SetBinding(MenuItem.CommandParameterProperty, new Binding("CurrentGroup"));
                AssociatedObject.AddMenuItem(newFiscalForm);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Initialized -= OnInitialized;
        }
    }
}
