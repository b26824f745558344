/*
 * Leaves template choice to the base DataTemplateSelector, which returns null, so this selector
 * picks no template.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.ViewModels.ViewModels.Dialog
{
    public class ViewModelDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return base.SelectTemplate(item, container);
        }
    }
}
