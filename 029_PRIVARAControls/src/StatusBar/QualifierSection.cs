using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIVARA.Controls.StatusBar
{
    /// <summary>
    /// One qualifier on the status bar: its label, in bold for the primary qualifier. The
    /// DataContext is the qualifier.
    /// </summary>
    public class QualifierSection : StatusBarGroupControlBase
    {
        public QualifierSection()
        {
            var label = new TextBlock { Margin = new Thickness(5, 5, 10, 0) };
            label.SetBinding(TextBlock.TextProperty, new Binding("Label"));
            var boldStyle = new Style(typeof(TextBlock));
            boldStyle.Triggers.Add(new DataTrigger { Binding = new Binding("IsPrimary"), Value = true, Setters = { new Setter(TextBlock.FontWeightProperty, FontWeights.Bold) } });
            label.Style = boldStyle;
            Content = label;
        }
    }
}
