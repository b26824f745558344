// Stands in for the Infragistics WPF v21.2 core library: small types of namespaces the program imports.
// Nothing of Helpers, Themes, Selection, Primitives, Licensing, Windows.Menus, Windows.Events, Docking,
// Windows.Documents, Cells, Behaviors, Windows.DragDrop, Controls.Schedules, Controls.Menus, Drawing or
// Editors.Primitives is used by the program beyond its using directives; each holds one small type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Infragistics.Windows.Helpers
{
    /// <summary>Calls back whenever the value at a property path of an object changes.</summary>
    public sealed class PropertyValueTracker : DependencyObject
    {
        private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(PropertyValueTracker), new PropertyMetadata(null, (d, e) => ((PropertyValueTracker)d).handler?.Invoke(d, EventArgs.Empty)));

        private readonly EventHandler handler;

        public PropertyValueTracker(object source, string path, EventHandler handler)
        {
            this.handler = handler;
            BindingOperations.SetBinding(this, ValueProperty, new Binding(path) { Source = source, Mode = BindingMode.OneWay });
        }

        public object Target => GetValue(ValueProperty);
    }
}

namespace Infragistics.Windows.Themes
{
    /// <summary>The theme name set on an element (the themes' resources are not part of this stand-in).</summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static string GetTheme(DependencyObject d) => (string)d.GetValue(ThemeProperty);
        public static void SetTheme(DependencyObject d, string value) => d.SetValue(ThemeProperty, value);
    }
}

namespace Infragistics.Windows.Selection
{
    /// <summary>An item a selection strategy can select (records and cells).</summary>
    public interface ISelectableItem
    {
        bool IsSelected { get; }
    }
}

namespace Infragistics.Windows.Virtualization
{
    /// <summary>Panel that reuses its child elements; ChildElements lists the elements it shows.</summary>
    public class RecyclingItemsPanel : Panel
    {
        public IList ChildElements
        {
            get
            {
                var list = new List<UIElement>();
                foreach (UIElement child in InternalChildren) list.Add(child);
                return list;
            }
        }
    }

    public class RecyclingItemsControl : ItemsControl
    {
    }
}

namespace Infragistics.Windows.Primitives
{
    /// <summary>Decorator around popup content.</summary>
    public class PopupResizerDecorator : System.Windows.Controls.Decorator
    {
    }
}

namespace Infragistics.Windows.Licensing
{
    /// <summary>Raised when a component has no valid licence.</summary>
    public class LicenseValidationException : Exception
    {
        public LicenseValidationException(string message) : base(message) { }
    }
}

namespace Infragistics.Windows.Menus
{
    public class XamMenuSeparator : Separator
    {
    }
}

namespace Infragistics.Windows.Events
{
    public class CancelableEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}

namespace Infragistics.Windows.Docking
{
    public enum DockSide { Left, Top, Right, Bottom }
}

namespace Infragistics.Windows.Documents
{
    /// <summary>Size and number of a page produced when a control is printed or exported.</summary>
    public class DocumentPageInfo
    {
        public Size PageSize { get; set; }
    }
}

namespace Infragistics.Windows.Cells
{
    public enum CellSelectionMode { Single, Multiple }
}

namespace Infragistics.Windows.Behaviors
{
    /// <summary>Gets a value stored on an element for a behaviour, creating it on first use.</summary>
    public static class BehaviorHelper
    {
        private static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(Dictionary<Type, object>), typeof(BehaviorHelper));

        public static T GetOrCreate<T>(DependencyObject d) where T : class, new()
        {
            var state = (Dictionary<Type, object>)d.GetValue(StateProperty);
            if (state == null) d.SetValue(StateProperty, state = new Dictionary<Type, object>());
            if (!state.TryGetValue(typeof(T), out object value)) state[typeof(T)] = value = new T();
            return (T)value;
        }
    }
}

namespace Infragistics.Windows.DragDrop
{
    public enum DragDropScope { Application, Window }
}

namespace Infragistics.Windows.DragDrop.Events
{
    public class DragDropScopeEventArgs : EventArgs
    {
    }
}

namespace Infragistics.Controls.Schedules
{
    public enum ScheduleViewType { Day, Week, Month }
}

namespace Infragistics.Controls.Menus
{
    public class XamContextMenu : ContextMenu
    {
    }
}

namespace Infragistics.Drawing
{
    /// <summary>Converts between colors and their text form.</summary>
    public static class ColorConverterEx
    {
        public static System.Windows.Media.Color FromText(string text) => (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(text);
        public static string ToText(System.Windows.Media.Color color) => color.ToString();
    }
}

namespace Infragistics.Windows.Editors
{
    /// <summary>The blinking caret of the text editors; styles keyed by this type set its look.</summary>
    public class CaretElement : FrameworkElement
    {
        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register("CaretBrush", typeof(System.Windows.Media.Brush), typeof(CaretElement));

        public System.Windows.Media.Brush CaretBrush { get => (System.Windows.Media.Brush)GetValue(CaretBrushProperty); set => SetValue(CaretBrushProperty, value); }
    }
}

namespace Infragistics.Windows.Editors.Primitives
{
    /// <summary>The up/down buttons of the spin-capable editors.</summary>
    public class SpinButtons : Control
    {
    }
}
