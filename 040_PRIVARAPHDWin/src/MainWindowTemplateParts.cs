using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PRIVARA.Resources
{
    /// <summary>
    /// Texts shown by the main window's ribbon tabs and status bar.
    /// </summary>
    public static class RibbonTool
    {
        /// <summary>
        /// The RibbonTool texts are read-only properties that return constant strings, so each read
        /// returns the same text and nothing here can change it.
        /// </summary>
        public static string DatabaseTabToolTipContent => "Databases, company settings and single user mode.";
        public static string InputsTabToolTipHeader => "Inputs";
        public static string InputsTabToolTipContent => "Case inputs and forms.";
        public static string GraphsTabToolTipHeader => "Graphs";
        public static string GraphsTabToolTipContent => "Production graphs and forecasts.";
        public static string ReportsTabToolTipHeader => "Reports";
        public static string ReportsTabToolTipContent => "Report definitions, groups and runs.";
        public static string CasesTabToolTipHeader => "Cases";
        public static string CasesTabToolTipContent => "Case list, scenarios, sorts, filters and views.";
        public static string ToolsTabToolTip => "Tools";
        public static string XRibbonHelpTabChatRibbonCaptionSupportTabScreenTip => "Help and support";
        public static string HideStatusNoteStatusBar => "Hide the status note";
        public static string CompileGroupStatusBar => "Compile the group case";
    }

    public static class DataBaseLocalizedStrings
    {
        public static string Database => "Database";
    }

    public static class Localization
    {
        public static string Hide => "Hide";
    }
}

namespace PRIVARA.Controls.Custom_Controls
{
    /// <summary>
    /// Hosts the main window's work area; popups opened over it take their place from it.
    /// </summary>
    public class PrivaraPopupPanel : ContentControl
    {
    }
}

namespace PRIVARA.Controls
{
    public class PrivaraButton : Button
    {
    }

    /// <summary>
    /// Hosts the graphs editor of the main window's work area.
    /// </summary>
    public class GraphsControl : UserControl
    {
    }

    /// <summary>
    /// Status area of the main window's status bar: the status text (red when the last action
    /// failed) with buttons to step through check points and to hide the status.
    /// </summary>
    public class LogoNavBanner : UserControl
    {
        /// <summary>
        /// Bound to the status text's Width. NaN is WPF's automatic width, so the text sizes to its
        /// content until a width is set. Once a width is set, longer text is trimmed with an
        /// ellipsis.
        /// </summary>
        public static readonly DependencyProperty StatusWidthProperty = DependencyProperty.Register("StatusWidth", typeof(double), typeof(LogoNavBanner), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(LogoNavBanner));
        /// <summary>
        /// Defaults to true so a new banner shows black text. Only an explicit false turns it red.
        /// </summary>
        public static readonly DependencyProperty SuccessProperty = DependencyProperty.Register("Success", typeof(bool), typeof(LogoNavBanner), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to false, so the check point arrows start collapsed and take no space.
        /// </summary>
        public static readonly DependencyProperty ShowCheckPointsProperty = DependencyProperty.Register("ShowCheckPoints", typeof(bool), typeof(LogoNavBanner));
        public static readonly DependencyProperty IncreaseCheckPointCommandProperty = DependencyProperty.Register("IncreaseCheckPointCommand", typeof(ICommand), typeof(LogoNavBanner));
        public static readonly DependencyProperty DecreaseCheckPointCommandProperty = DependencyProperty.Register("DecreaseCheckPointCommand", typeof(ICommand), typeof(LogoNavBanner));
        public static readonly DependencyProperty HideStatusCommandProperty = DependencyProperty.Register("HideStatusCommand", typeof(ICommand), typeof(LogoNavBanner));

        public LogoNavBanner()
        {
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            // Source is this banner, not the inherited DataContext, so these bindings read the
            // banner's own properties whatever the host's data context is.
            text.SetBinding(TextBlock.TextProperty, new Binding("StatusText") { Source = this });
            text.SetBinding(WidthProperty, new Binding("StatusWidth") { Source = this });
            text.SetBinding(TextBlock.ForegroundProperty, new Binding("Success") { Source = this, Converter = new SuccessBrushConverter() });
            var checkPoints = new StackPanel { Orientation = Orientation.Horizontal };
            // BooleanToVisibilityConverter gives Collapsed for false, so the hide button moves
            // left into the arrows' space.
            checkPoints.SetBinding(VisibilityProperty, new Binding("ShowCheckPoints") { Source = this, Converter = new BooleanToVisibilityConverter() });
            checkPoints.Children.Add(CommandButton("<", DecreaseCheckPointCommandProperty));
            checkPoints.Children.Add(CommandButton(">", IncreaseCheckPointCommandProperty));
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(text);
            panel.Children.Add(checkPoints);
            panel.Children.Add(CommandButton("x", HideStatusCommandProperty));
            Content = panel;
        }

        public double StatusWidth { get => (double)GetValue(StatusWidthProperty); set => SetValue(StatusWidthProperty, value); }
        public string StatusText { get => (string)GetValue(StatusTextProperty); set => SetValue(StatusTextProperty, value); }
        public bool Success { get => (bool)GetValue(SuccessProperty); set => SetValue(SuccessProperty, value); }
        public bool ShowCheckPoints { get => (bool)GetValue(ShowCheckPointsProperty); set => SetValue(ShowCheckPointsProperty, value); }
        public ICommand IncreaseCheckPointCommand { get => (ICommand)GetValue(IncreaseCheckPointCommandProperty); set => SetValue(IncreaseCheckPointCommandProperty, value); }
        public ICommand DecreaseCheckPointCommand { get => (ICommand)GetValue(DecreaseCheckPointCommandProperty); set => SetValue(DecreaseCheckPointCommandProperty, value); }
        public ICommand HideStatusCommand { get => (ICommand)GetValue(HideStatusCommandProperty); set => SetValue(HideStatusCommandProperty, value); }

        /// <summary>
        /// Binds by the registered property name, so that name must match the CLR property. A
        /// mismatch leaves the button with no command, and it does nothing.
        /// </summary>
        private Button CommandButton(string content, DependencyProperty commandProperty)
        {
            var button = new Button { Content = content, MinWidth = 18 };
            button.SetBinding(Button.CommandProperty, new Binding(commandProperty.Name) { Source = this });
            return button;
        }

        /// <summary>
        /// One-way only. It turns the Success flag into the status text brush.
        /// </summary>
        private sealed class SuccessBrushConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => value is false ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black;

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => Binding.DoNothing;
        }
    }
}
