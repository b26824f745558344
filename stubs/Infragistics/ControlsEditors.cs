// Stands in for the Infragistics WPF v21.2 controls: color picker, numeric slider, formula editor and calculation manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
    /// <summary>Drop-down picking a color from palettes.</summary>
    public class XamColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(XamColorPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(XamColorPicker), new FrameworkPropertyMetadata(false, OnIsDropDownOpenChanged));
        /// <summary>
        /// The caption properties and ShowAdvancedEditorButton are stored but never used by this
        /// stub's template, so they have no visible effect. Infragistics' XamColorPicker shows them
        /// as palette headers and as the advanced editor button.
        /// </summary>
        public static readonly DependencyProperty CurrentColorCaptionProperty = DependencyProperty.Register("CurrentColorCaption", typeof(string), typeof(XamColorPicker));
        public static readonly DependencyProperty CurrentPaletteCaptionProperty = DependencyProperty.Register("CurrentPaletteCaption", typeof(string), typeof(XamColorPicker));
        public static readonly DependencyProperty DerivedColorPalettesCaptionProperty = DependencyProperty.Register("DerivedColorPalettesCaption", typeof(string), typeof(XamColorPicker));
        public static readonly DependencyProperty RecentColorPaletteCaptionProperty = DependencyProperty.Register("RecentColorPaletteCaption", typeof(string), typeof(XamColorPicker));
        public static readonly DependencyProperty AdvancedButtonCaptionProperty = DependencyProperty.Register("AdvancedButtonCaption", typeof(string), typeof(XamColorPicker));
        public static readonly DependencyProperty ShowAdvancedEditorButtonProperty = DependencyProperty.Register("ShowAdvancedEditorButton", typeof(bool), typeof(XamColorPicker), new FrameworkPropertyMetadata(true));

        public Color? SelectedColor { get => (Color?)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }
        public string CurrentColorCaption { get => (string)GetValue(CurrentColorCaptionProperty); set => SetValue(CurrentColorCaptionProperty, value); }
        public string CurrentPaletteCaption { get => (string)GetValue(CurrentPaletteCaptionProperty); set => SetValue(CurrentPaletteCaptionProperty, value); }
        public string DerivedColorPalettesCaption { get => (string)GetValue(DerivedColorPalettesCaptionProperty); set => SetValue(DerivedColorPalettesCaptionProperty, value); }
        public string RecentColorPaletteCaption { get => (string)GetValue(RecentColorPaletteCaptionProperty); set => SetValue(RecentColorPaletteCaptionProperty, value); }
        public string AdvancedButtonCaption { get => (string)GetValue(AdvancedButtonCaptionProperty); set => SetValue(AdvancedButtonCaptionProperty, value); }
        public bool ShowAdvancedEditorButton { get => (bool)GetValue(ShowAdvancedEditorButtonProperty); set => SetValue(ShowAdvancedEditorButtonProperty, value); }

        /// <summary>Colors picked earlier, most recent first.</summary>
        public IList<Color> RecentColors { get; } = new List<Color>();

        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;
        public event EventHandler<SelectedColorChangedEventArgs> SelectedColorChanged;

        /// <summary>The template: a combo box of the named colours choosing SelectedColor.</summary>
        static XamColorPicker()
        {
            // This stub's template is a ComboBox listing every static property of Colors by name,
            // so only those named colours can be picked. Infragistics' XamColorPicker instead
            // shows colour palettes, recent colours and an advanced editor in its drop-down.
            var box = new FrameworkElementFactory(typeof(ComboBox));
            box.SetValue(ItemsControl.ItemsSourceProperty, typeof(Colors).GetProperties().Select(p => new KeyValuePair<string, Color>(p.Name, (Color)p.GetValue(null))).ToList());
            box.SetValue(ItemsControl.DisplayMemberPathProperty, "Key");
            box.SetValue(Selector.SelectedValuePathProperty, "Value");
            box.SetBinding(Selector.SelectedValueProperty, new Binding("SelectedColor") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            box.SetBinding(ComboBox.IsDropDownOpenProperty, new Binding("IsDropDownOpen") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            TemplateProperty.OverrideMetadata(typeof(XamColorPicker), new FrameworkPropertyMetadata(new ControlTemplate(typeof(XamColorPicker)) { VisualTree = box }));
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (XamColorPicker)d;
            if (e.NewValue is Color color)
            {
                picker.RecentColors.Remove(color);
                picker.RecentColors.Insert(0, color);
            }
            picker.SelectedColorChanged?.Invoke(picker, new SelectedColorChangedEventArgs((Color?)e.OldValue, (Color?)e.NewValue));
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (XamColorPicker)d;
            if ((bool)e.NewValue) picker.DropDownOpened?.Invoke(picker, EventArgs.Empty);
            else picker.DropDownClosed?.Invoke(picker, EventArgs.Empty);
        }
    }

    public class SelectedColorChangedEventArgs : EventArgs
    {
        public SelectedColorChangedEventArgs(Color? oldColor, Color? newColor) { OldColor = oldColor; NewColor = newColor; }
        public Color? OldColor { get; }
        public Color? NewColor { get; }
    }

    /// <summary>Slider over a numeric range.</summary>
    public class XamNumericSlider : RangeBase
    {
        /// <summary>The template: a slider over the same range and value.</summary>
        static XamNumericSlider()
        {
            var slider = new FrameworkElementFactory(typeof(Slider));
            slider.SetBinding(MinimumProperty, new Binding("Minimum") { RelativeSource = RelativeSource.TemplatedParent });
            slider.SetBinding(MaximumProperty, new Binding("Maximum") { RelativeSource = RelativeSource.TemplatedParent });
            slider.SetBinding(ValueProperty, new Binding("Value") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            TemplateProperty.OverrideMetadata(typeof(XamNumericSlider), new FrameworkPropertyMetadata(new ControlTemplate(typeof(XamNumericSlider)) { VisualTree = slider }));
        }
    }
}

namespace Infragistics.Controls.Editors.Primitives
{
    /// <summary>The dialog of a color picker (palettes and the advanced editor).</summary>
    public class ColorPickerDialog : Control
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ColorPickerDialog), new FrameworkPropertyMetadata(false, (d, e) => { var p = ((ColorPickerDialog)d).ColorPicker; if (p != null) p.IsDropDownOpen = (bool)e.NewValue; }));
        public static readonly DependencyProperty ColorPickerProperty = DependencyProperty.Register("ColorPicker", typeof(Infragistics.Controls.Editors.XamColorPicker), typeof(ColorPickerDialog));

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        /// <summary>The picker that owns this dialog.</summary>
        public Infragistics.Controls.Editors.XamColorPicker ColorPicker { get => (Infragistics.Controls.Editors.XamColorPicker)GetValue(ColorPickerProperty); set => SetValue(ColorPickerProperty, value); }
    }

    /// <summary>The shade/alpha part of the advanced color editor.</summary>
    public class AdvancedColorShadePicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(AdvancedColorShadePicker));

        public Color SelectedColor { get => (Color)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
    }
}

namespace Infragistics.Controls.Interactions
{
    public enum WindowState { Normal, Minimized, Maximized, Hidden }

    public class WindowStateChangingEventArgs : Infragistics.Windows.Controls.Events.CancelableRoutedEventArgs
    {
        public WindowStateChangingEventArgs(WindowState currentWindowState, WindowState newWindowState) { CurrentWindowState = currentWindowState; NewWindowState = newWindowState; }
        public WindowState CurrentWindowState { get; }
        public WindowState NewWindowState { get; }
    }

    public class WindowStateChangedEventArgs : RoutedEventArgs
    {
        public WindowStateChangedEventArgs(WindowState previousWindowState, WindowState newWindowState) { PreviousWindowState = previousWindowState; NewWindowState = newWindowState; }
        public WindowState PreviousWindowState { get; }
        public WindowState NewWindowState { get; }
    }

    /// <summary>A window shown inside another element; changing WindowState raises WindowStateChanging (which may cancel) and WindowStateChanged.</summary>
    public class XamDialogWindow : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(XamDialogWindow));
        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register("WindowState", typeof(WindowState), typeof(XamDialogWindow), new FrameworkPropertyMetadata(WindowState.Normal, OnWindowStateChanged, CoerceWindowState));
        public static readonly RoutedEvent WindowStateChangingEvent = EventManager.RegisterRoutedEvent("WindowStateChanging", RoutingStrategy.Bubble, typeof(EventHandler<WindowStateChangingEventArgs>), typeof(XamDialogWindow));
        public static readonly RoutedEvent WindowStateChangedEvent = EventManager.RegisterRoutedEvent("WindowStateChanged", RoutingStrategy.Bubble, typeof(EventHandler<WindowStateChangedEventArgs>), typeof(XamDialogWindow));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public WindowState WindowState { get => (WindowState)GetValue(WindowStateProperty); set => SetValue(WindowStateProperty, value); }

        public event EventHandler<WindowStateChangingEventArgs> WindowStateChanging { add => AddHandler(WindowStateChangingEvent, value); remove => RemoveHandler(WindowStateChangingEvent, value); }
        public event EventHandler<WindowStateChangedEventArgs> WindowStateChanged { add => AddHandler(WindowStateChangedEvent, value); remove => RemoveHandler(WindowStateChangedEvent, value); }

        public void Close() => WindowState = WindowState.Hidden;
        public void Show() => WindowState = WindowState.Normal;

        private static object CoerceWindowState(DependencyObject d, object value)
        {
            var window = (XamDialogWindow)d;
            WindowState current = window.WindowState;
            if (current == (WindowState)value) return value;
            var changing = new WindowStateChangingEventArgs(current, (WindowState)value) { RoutedEvent = WindowStateChangingEvent, Source = window };
            window.RaiseEvent(changing);
            return changing.Cancel ? current : value;
        }

        private static void OnWindowStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (XamDialogWindow)d;
            window.Visibility = (WindowState)e.NewValue == WindowState.Hidden ? Visibility.Collapsed : Visibility.Visible;
            window.RaiseEvent(new WindowStateChangedEventArgs((WindowState)e.OldValue, (WindowState)e.NewValue) { RoutedEvent = WindowStateChangedEvent, Source = window });
        }
    }

    /// <summary>Text box holding a formula for a calculation target, with a dialog to build it.</summary>
    public class XamFormulaEditor : FormulaEditorBase
    {
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(object), typeof(XamFormulaEditor));
        public static readonly RoutedEvent FormulaEditorDialogDisplayingEvent = EventManager.RegisterRoutedEvent("FormulaEditorDialogDisplaying", RoutingStrategy.Bubble, typeof(EventHandler<FormulaEditorDialogDisplayingEventArgs>), typeof(XamFormulaEditor));

        public object Target { get => GetValue(TargetProperty); set => SetValue(TargetProperty, value); }

        public event EventHandler<FormulaEditorDialogDisplayingEventArgs> FormulaEditorDialogDisplaying { add => AddHandler(FormulaEditorDialogDisplayingEvent, value); remove => RemoveHandler(FormulaEditorDialogDisplayingEvent, value); }

        /// <summary>Makes the formula dialog, raises FormulaEditorDialogDisplaying (which may cancel) and shows it.</summary>
        public void DisplayFormulaEditorDialog()
        {
            var dialog = new FormulaEditorDialog { Formula = Formula, Target = Target };
            var args = new FormulaEditorDialogDisplayingEventArgs(dialog) { RoutedEvent = FormulaEditorDialogDisplayingEvent, Source = this };
            RaiseEvent(args);
            if (args.Cancel) return;
            var window = new Window { Content = dialog, Owner = Window.GetWindow(this), SizeToContent = SizeToContent.WidthAndHeight, Title = "Formula" };
            if (window.ShowDialog() == true) Formula = dialog.Formula;
        }
    }

    internal static class FormulaSyntax
    {
        public static string Check(string formula)
        {
            if (string.IsNullOrEmpty(formula)) return null;
            var open = new Stack<char>();
            bool inQuote = false;
            for (int i = 0; i < formula.Length; i++)
            {
                char c = formula[i];
                if (c == '"') { inQuote = !inQuote; continue; }
                if (inQuote) continue;
                if (c == '(' || c == '[' || c == '{') open.Push(c);
                else if (c == ')' || c == ']' || c == '}')
                {
                    char expected = c == ')' ? '(' : c == ']' ? '[' : '{';
                    if (open.Count == 0 || open.Pop() != expected) return "Unexpected '" + c + "' at position " + (i + 1) + ".";
                }
            }
            if (inQuote) return "A quoted string is not closed.";
            return open.Count > 0 ? "'" + open.Peek() + "' is not closed." : null;
        }
    }

    /// <summary>The dialog in which a formula is built.</summary>
    public class FormulaEditorDialog : Control
    {
        public static readonly DependencyProperty FormulaProperty = DependencyProperty.Register("Formula", typeof(string), typeof(FormulaEditorDialog));
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(object), typeof(FormulaEditorDialog));

        public string Formula { get => (string)GetValue(FormulaProperty); set => SetValue(FormulaProperty, value); }
        public object Target { get => GetValue(TargetProperty); set => SetValue(TargetProperty, value); }

        /// <summary>The template: the formula text box editing Formula.</summary>
        static FormulaEditorDialog()
        {
            var box = new FrameworkElementFactory(typeof(Primitives.FormulaEditorTextBox));
            box.SetBinding(TextBox.TextProperty, new Binding("Formula") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            TemplateProperty.OverrideMetadata(typeof(FormulaEditorDialog), new FrameworkPropertyMetadata(new ControlTemplate(typeof(FormulaEditorDialog)) { VisualTree = box }));
        }
    }

    public class FormulaEditorDialogDisplayingEventArgs : Infragistics.Windows.Controls.Events.CancelableRoutedEventArgs
    {
        public FormulaEditorDialogDisplayingEventArgs(FormulaEditorDialog dialog) { Dialog = dialog; }
        public FormulaEditorDialog Dialog { get; }
    }
}

namespace Infragistics.Controls.Interactions.Primitives
{
    /// <summary>The list of operands (fields, functions, constants) shown in the formula dialog.</summary>
    public class OperandsTree : ItemsControl
    {
    }
}

namespace Infragistics.Calculations
{
    /// <summary>
    /// Holds the calculation participants of a view (grids through their calculation adapters). It
    /// does not evaluate formulas here: the calculation engine is not part of this stand-in.
    /// </summary>
    public class XamCalculationManager : FrameworkElement
    {
        public static readonly DependencyProperty CalculationManagerProperty = DependencyProperty.RegisterAttached("CalculationManager", typeof(XamCalculationManager), typeof(XamCalculationManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnCalculationManagerChanged));

        public static XamCalculationManager GetCalculationManager(DependencyObject d) => (XamCalculationManager)d.GetValue(CalculationManagerProperty);
        public static void SetCalculationManager(DependencyObject d, XamCalculationManager value) => d.SetValue(CalculationManagerProperty, value);

        /// <summary>The elements that named this manager as their calculation manager.</summary>
        public IList<DependencyObject> Participants { get; } = new List<DependencyObject>();

        private static void OnCalculationManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as XamCalculationManager)?.Participants.Remove(d);
            if (e.NewValue is XamCalculationManager manager && !manager.Participants.Contains(d)) manager.Participants.Add(d);
        }
    }
}

namespace Infragistics.Calculations.Engine
{
    /// <summary>Error value produced by a formula.</summary>
    public class CalculationErrorValue
    {
        public CalculationErrorValue(string message) { Message = message; }
        public string Message { get; }
        public override string ToString() => Message;
    }
}

namespace Infragistics.Windows.DataPresenter.Calculations
{
    /// <summary>Joins a grid to a XamCalculationManager so field formulas take part in calculations.</summary>
    public class DataPresenterCalculationAdapter : DependencyObject
    {
        public DataPresenterBase DataPresenter { get; internal set; }
    }
}

namespace Infragistics.Documents.Excel
{
    public enum WorkbookFormat { Excel97To2003, Excel2007 }
}

namespace Infragistics.Windows.DataPresenter.ExcelExporter
{
    using Infragistics.Documents.Excel;

    public class ExportStartedEventArgs : EventArgs
    {
        public ExportStartedEventArgs(DataPresenterBase dataPresenter) { DataPresenter = dataPresenter; }
        public DataPresenterBase DataPresenter { get; }
        public bool Cancel { get; set; }
    }

    public class ExportEndedEventArgs : EventArgs
    {
        public ExportEndedEventArgs(bool canceled, object cancelInfo) { Canceled = canceled; CancelInfo = cancelInfo == null ? null : new RecordExportCancellationInfo(cancelInfo as System.Exception); }
        public bool Canceled { get; }
        public RecordExportCancellationInfo CancelInfo { get; }
    }

    /// <summary>
    /// Writes the records of a grid to a file. The Excel workbook writer is not part of this
    /// stand-in, so the file is written as tab separated text of the visible fields.
    /// </summary>
    public class DataPresenterExcelExporter
    {
        public event EventHandler<ExportStartedEventArgs> ExportStarted;
        public event EventHandler<ExportEndedEventArgs> ExportEnded;

        /// <summary>
        /// This stub ignores workbookFormat and always writes tab-separated text to fileName,
        /// whatever its extension. Infragistics' exporter writes an Excel workbook in the requested
        /// format, either the older binary format or the 2007 format.
        /// </summary>
        public void Export(DataPresenterBase dataPresenter, string fileName, WorkbookFormat workbookFormat)
        {
            var started = new ExportStartedEventArgs(dataPresenter);
            ExportStarted?.Invoke(this, started);
            if (started.Cancel)
            {
                ExportEnded?.Invoke(this, new ExportEndedEventArgs(true, "Cancelled by ExportStarted."));
                return;
            }
            try
            {
                using (var writer = new System.IO.StreamWriter(fileName))
                {
                    foreach (Record record in dataPresenter.GetRecordsInView(true))
                    {
                        if (!(record is DataRecord dataRecord) || dataRecord.FieldLayout == null) continue;
                        var values = new List<string>();
                        foreach (Field field in dataRecord.FieldLayout.Fields)
                            if (field.Visibility == Visibility.Visible)
                                values.Add(Convert.ToString(dataRecord.GetCellValue(field), System.Globalization.CultureInfo.CurrentCulture));
                        writer.WriteLine(string.Join("\t", values));
                    }
                }
            }
            catch (Exception ex)
            {
                ExportEnded?.Invoke(this, new ExportEndedEventArgs(true, ex));
                throw;
            }
            ExportEnded?.Invoke(this, new ExportEndedEventArgs(false, null));
        }

        /// <summary>Exports on the dispatcher after the current work; ExportEnded tells when it is done.</summary>
        public void ExportAsync(DataPresenterBase dataPresenter, string fileName, WorkbookFormat workbookFormat)
            => dataPresenter.Dispatcher.BeginInvoke(new Action(() => Export(dataPresenter, fileName, workbookFormat)));
    }
}
