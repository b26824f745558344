// Stands in for the Infragistics WPF formula editor base: the formula text and whether it has a syntax error.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Infragistics.Controls.Interactions
{
    /// <summary>Base of the formula editors: holds the formula and checks its syntax as it changes.</summary>
    public abstract class FormulaEditorBase : Control
    {
        public static readonly DependencyProperty FormulaProperty = DependencyProperty.Register("Formula", typeof(string), typeof(FormulaEditorBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFormulaChanged));
        private static readonly DependencyPropertyKey SyntaxErrorPropertyKey = DependencyProperty.RegisterReadOnly("SyntaxError", typeof(string), typeof(FormulaEditorBase), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SyntaxErrorProperty = SyntaxErrorPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey HasSyntaxErrorPropertyKey = DependencyProperty.RegisterReadOnly("HasSyntaxError", typeof(bool), typeof(FormulaEditorBase), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasSyntaxErrorProperty = HasSyntaxErrorPropertyKey.DependencyProperty;

        /// <summary>The template: the formula text box editing Formula.</summary>
        static FormulaEditorBase()
        {
            var box = new FrameworkElementFactory(typeof(Primitives.FormulaEditorTextBox));
            box.SetBinding(TextBox.TextProperty, new Binding("Formula") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            TemplateProperty.OverrideMetadata(typeof(FormulaEditorBase), new FrameworkPropertyMetadata(new ControlTemplate(typeof(FormulaEditorBase)) { VisualTree = box }));
        }

        public string Formula { get => (string)GetValue(FormulaProperty); set => SetValue(FormulaProperty, value); }
        public string SyntaxError => (string)GetValue(SyntaxErrorProperty);
        public bool HasSyntaxError => (bool)GetValue(HasSyntaxErrorProperty);

        /// <summary>Checks that parentheses, brackets and quotes in the formula are balanced.</summary>
        private static void OnFormulaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string error = FormulaSyntax.Check((string)e.NewValue);
            d.SetValue(SyntaxErrorPropertyKey, error);
            d.SetValue(HasSyntaxErrorPropertyKey, !string.IsNullOrEmpty(error));
        }
    }
}

namespace Infragistics.Controls.Interactions.Primitives
{
    /// <summary>The text box a formula is typed into inside a formula editor.</summary>
    public class FormulaEditorTextBox : TextBox
    {
    }
}
