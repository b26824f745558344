using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.ViewModels.Preferences
{
    public partial class RibbonOverride
    {
        /// <summary>
        /// Shows the screen tip header (bold) over the screen tip text as the element's tool tip;
        /// with neither set the element has no tool tip.
        /// </summary>
        private static void OnScreenToolTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element)) return;

            var header = GetScreenToolTipHeader(d);
            var text = GetScreenToolTip(d);
            if (string.IsNullOrEmpty(header) && string.IsNullOrEmpty(text))
            {
                element.ToolTip = null;
                return;
            }

            var panel = new StackPanel();
            if (!string.IsNullOrEmpty(header))
                panel.Children.Add(new TextBlock { Text = header, FontWeight = FontWeights.Bold });
            if (!string.IsNullOrEmpty(text))
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
            element.ToolTip = panel;
        }
    }
}
