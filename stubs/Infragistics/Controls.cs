// Stands in for the Infragistics WPF v21.2 core library: shared controls, conditions and helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics
{
    /// <summary>Shared boxed values, so common values are not boxed again and again.</summary>
    public static class KnownBoxes
    {
        public static readonly object TrueBox = true;
        public static readonly object FalseBox = false;
        public static readonly object HorizontalAlignmentStretchBox = HorizontalAlignment.Stretch;
        public static readonly object VerticalAlignmentStretchBox = VerticalAlignment.Stretch;

    }
}

namespace Infragistics.Windows
{
    /// <summary>Visual and logical tree helpers.</summary>
    public static class Utilities
    {
        private static DependencyObject GetParent(DependencyObject element, bool logicalTreeFallback)
        {
            DependencyObject parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            if (parent == null && logicalTreeFallback)
                parent = LogicalTreeHelper.GetParent(element) ?? (element as FrameworkElement)?.TemplatedParent;
            return parent;
        }

        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool checkLogicalTree)
        {
            for (DependencyObject current = descendant == null ? null : GetParent(descendant, checkLogicalTree); current != null; current = GetParent(current, checkLogicalTree))
                if (type.IsInstanceOfType(current))
                    return current;
            return null;
        }

        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool checkLogicalTree, DependencyObject stopAt)
        {
            for (DependencyObject current = descendant == null ? null : GetParent(descendant, checkLogicalTree); current != null && current != stopAt; current = GetParent(current, checkLogicalTree))
                if (type.IsInstanceOfType(current))
                    return current;
            return null;
        }

        public static T GetAncestorFromType<T>(DependencyObject descendant, bool checkLogicalTree) where T : DependencyObject
            => (T)GetAncestorFromType(descendant, typeof(T), checkLogicalTree);

        private static IEnumerable<DependencyObject> Children(DependencyObject parent, bool logical)
        {
            if (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                    yield return VisualTreeHelper.GetChild(parent, i);
            }
            if (logical)
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                    if (child is DependencyObject d) yield return d;
        }

        public static DependencyObject GetDescendantFromType(DependencyObject parent, Type type, bool recursive)
        {
            if (parent == null) return null;
            foreach (DependencyObject child in Children(parent, false))
            {
                if (type.IsInstanceOfType(child)) return child;
                if (recursive)
                {
                    DependencyObject found = GetDescendantFromType(child, type, true);
                    if (found != null) return found;
                }
            }
            return null;
        }

        public static T GetDescendantFromType<T>(DependencyObject parent, bool recursive) where T : DependencyObject
            => (T)GetDescendantFromType(parent, typeof(T), recursive);

        public static DependencyObject GetDescendantFromName(DependencyObject parent, string name)
        {
            if (parent == null) return null;
            foreach (DependencyObject child in Children(parent, true))
            {
                if (child is FrameworkElement fe && fe.Name == name) return child;
                DependencyObject found = GetDescendantFromName(child, name);
                if (found != null) return found;
            }
            return null;
        }

        public static bool IsDescendantOf(DependencyObject ancestor, DependencyObject descendant) => IsDescendantOf(ancestor, descendant, false);

        public static bool IsDescendantOf(DependencyObject ancestor, DependencyObject descendant, bool logicalTreeFallback)
        {
            for (DependencyObject current = descendant; current != null; current = GetParent(current, logicalTreeFallback))
                if (current == ancestor)
                    return true;
            return false;
        }

        public static Binding CreateBindingObject(DependencyProperty sourceProperty, BindingMode mode, object source)
            => new Binding { Path = new PropertyPath(sourceProperty), Mode = mode, Source = source };

        public static Binding CreateBindingObject(string path, BindingMode mode, object source)
            => new Binding(path) { Mode = mode, Source = source };
    }
}

namespace Infragistics.Windows.Controls
{
    public enum SelectionType { Default, None, Single, Extended, Range }
    public enum LogicalOperator { And, Or }
    public enum ComparisonOperator { Equals, NotEquals, LessThan, LessThanOrEqualTo, GreaterThan, GreaterThanOrEqualTo, Contains, DoesNotContain, Like, NotLike, Match, DoesNotMatch, StartsWith, DoesNotStartWith, EndsWith, DoesNotEndWith, Top, Bottom, TopPercentile, BottomPercentile }
    public enum ToolWindowAlignmentMode { Manual, Fixed, UseAlignment }
    public enum ToolWindowStartupLocation { Manual, CenterOwnerWindow, CenterOwnerElement, CenterScreen }

    public interface ICondition
    {
        bool IsMatch(object value);
    }

    /// <summary>Tests a value against an operand with an operator.</summary>
    public class ComparisonCondition : ICondition
    {
        public ComparisonCondition() { }

        public ComparisonCondition(ComparisonOperator comparisonOperator, object value)
        {
            Operator = comparisonOperator;
            Value = value;
        }

        public ComparisonOperator Operator { get; set; }
        public object Value { get; set; }

        public bool IsMatch(object value)
        {
            string text = value?.ToString() ?? string.Empty;
            string operand = Value?.ToString() ?? string.Empty;
            switch (Operator)
            {
                case ComparisonOperator.Equals: return Compare(value, Value) == 0;
                case ComparisonOperator.NotEquals: return Compare(value, Value) != 0;
                case ComparisonOperator.LessThan: return Compare(value, Value) < 0;
                case ComparisonOperator.LessThanOrEqualTo: return Compare(value, Value) <= 0;
                case ComparisonOperator.GreaterThan: return Compare(value, Value) > 0;
                case ComparisonOperator.GreaterThanOrEqualTo: return Compare(value, Value) >= 0;
                case ComparisonOperator.Contains: return text.IndexOf(operand, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case ComparisonOperator.DoesNotContain: return text.IndexOf(operand, StringComparison.CurrentCultureIgnoreCase) < 0;
                case ComparisonOperator.StartsWith: return text.StartsWith(operand, StringComparison.CurrentCultureIgnoreCase);
                case ComparisonOperator.DoesNotStartWith: return !text.StartsWith(operand, StringComparison.CurrentCultureIgnoreCase);
                case ComparisonOperator.EndsWith: return text.EndsWith(operand, StringComparison.CurrentCultureIgnoreCase);
                case ComparisonOperator.DoesNotEndWith: return !text.EndsWith(operand, StringComparison.CurrentCultureIgnoreCase);
                case ComparisonOperator.Like: return IsLike(text, operand);
                case ComparisonOperator.NotLike: return !IsLike(text, operand);
                case ComparisonOperator.Match: return Regex.IsMatch(text, operand);
                case ComparisonOperator.DoesNotMatch: return !Regex.IsMatch(text, operand);
                default: throw new NotSupportedException("Operator " + Operator + " needs the whole set of values.");
            }
        }

        private static bool IsLike(string text, string pattern)
            => Regex.IsMatch(text, "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);

        private static int Compare(object x, object y)
        {
            if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
            if (x.GetType() != y.GetType())
            {
                try { y = Convert.ChangeType(y, x.GetType(), System.Globalization.CultureInfo.CurrentCulture); }
                catch (Exception) { return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase); }
            }
            return x is IComparable c ? c.CompareTo(y) : string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>Conditions combined with And or Or.</summary>
    public class ConditionGroup : ObservableCollection<ICondition>, ICondition
    {
        public LogicalOperator LogicalOperator { get; set; }

        public bool IsMatch(object value)
        {
            if (Count == 0) return true;
            return LogicalOperator == LogicalOperator.Or ? this.Any(c => c.IsMatch(value)) : this.All(c => c.IsMatch(value));
        }
    }

    /// <summary>Arrow showing the sort direction of a column.</summary>
    public class SortIndicator : Control
    {
        public static readonly DependencyProperty SortStatusProperty = DependencyProperty.Register("SortStatus", typeof(Infragistics.Windows.DataPresenter.SortStatus), typeof(SortIndicator));

        public Infragistics.Windows.DataPresenter.SortStatus SortStatus
        {
            get => (Infragistics.Windows.DataPresenter.SortStatus)GetValue(SortStatusProperty);
            set => SetValue(SortStatusProperty, value);
        }
    }

    /// <summary>The +/- toggle that expands a record.</summary>
    public class ExpansionIndicator : ToggleButton
    {
    }

    /// <summary>A floating window hosted by an owner element: shown in a popup over it.</summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public class ToolWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ToolWindow));
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(ToolWindow), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(ToolWindow), new PropertyMetadata(double.NaN));
        /// <summary>
        /// In this stub, ResizeMode, Topmost, AllowClose, IsOwnedWindow, WindowStartupLocation and
        /// the two alignment modes are registered, but nothing reads them, so setting them changes
        /// nothing. Title is also never shown, because the control has no template here.
        /// Infragistics' ToolWindow uses these settings to size, stack, close and place the window.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(ResizeMode), typeof(ToolWindow), new PropertyMetadata(ResizeMode.CanResize));
        public static readonly DependencyProperty TopmostProperty = DependencyProperty.Register("Topmost", typeof(bool), typeof(ToolWindow));
        public static readonly DependencyProperty AllowCloseProperty = DependencyProperty.Register("AllowClose", typeof(bool), typeof(ToolWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty UseOSNonClientAreaProperty = DependencyProperty.Register("UseOSNonClientArea", typeof(bool), typeof(ToolWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty IsOwnedWindowProperty = DependencyProperty.Register("IsOwnedWindow", typeof(bool), typeof(ToolWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty WindowStartupLocationProperty = DependencyProperty.Register("WindowStartupLocation", typeof(ToolWindowStartupLocation), typeof(ToolWindow));
        public static readonly DependencyProperty HorizontalAlignmentModeProperty = DependencyProperty.Register("HorizontalAlignmentMode", typeof(ToolWindowAlignmentMode), typeof(ToolWindow));
        public static readonly DependencyProperty VerticalAlignmentModeProperty = DependencyProperty.Register("VerticalAlignmentMode", typeof(ToolWindowAlignmentMode), typeof(ToolWindow));

        private bool isOpen;
        private Popup host;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public double Left { get => (double)GetValue(LeftProperty); set => SetValue(LeftProperty, value); }
        public double Top { get => (double)GetValue(TopProperty); set => SetValue(TopProperty, value); }
        public ResizeMode ResizeMode { get => (ResizeMode)GetValue(ResizeModeProperty); set => SetValue(ResizeModeProperty, value); }
        public bool Topmost { get => (bool)GetValue(TopmostProperty); set => SetValue(TopmostProperty, value); }
        public bool AllowClose { get => (bool)GetValue(AllowCloseProperty); set => SetValue(AllowCloseProperty, value); }
        public bool UseOSNonClientArea { get => (bool)GetValue(UseOSNonClientAreaProperty); set => SetValue(UseOSNonClientAreaProperty, value); }
        public bool IsOwnedWindow { get => (bool)GetValue(IsOwnedWindowProperty); set => SetValue(IsOwnedWindowProperty, value); }
        public ToolWindowStartupLocation WindowStartupLocation { get => (ToolWindowStartupLocation)GetValue(WindowStartupLocationProperty); set => SetValue(WindowStartupLocationProperty, value); }
        public ToolWindowAlignmentMode HorizontalAlignmentMode { get => (ToolWindowAlignmentMode)GetValue(HorizontalAlignmentModeProperty); set => SetValue(HorizontalAlignmentModeProperty, value); }
        public ToolWindowAlignmentMode VerticalAlignmentMode { get => (ToolWindowAlignmentMode)GetValue(VerticalAlignmentModeProperty); set => SetValue(VerticalAlignmentModeProperty, value); }

        public FrameworkElement Owner { get; private set; }

        public bool IsOpen => isOpen;

        public bool IsModal { get; private set; }

        public event EventHandler Closed;

        public event System.ComponentModel.CancelEventHandler Closing;

        public void Show(FrameworkElement owner) => Show(owner, true);

        public void Show(FrameworkElement owner, bool activate) => Show(owner, activate, false);

        /// <summary>
        /// Shows the window in a popup for <paramref name="owner"/>: at Left and Top (screen) when both are
        /// set, else centred on the owner. A modal window disables the owner until closed.
        /// </summary>
        public void Show(FrameworkElement owner, bool activate, bool isModal)
        {
            Owner = owner;
            IsModal = isModal;
            if (isModal && owner != null) owner.IsEnabled = false;
            isOpen = true;
            Visibility = Visibility.Visible;
            // This stub always hosts the window in a Popup over the owner, and UseOSNonClientArea
            // only switches the popup's AllowsTransparency. Infragistics' ToolWindow can instead
            // host the content in a separate top-level window that has the operating system's
            // title bar and border.
            if (host == null) host = new Popup { Child = this, StaysOpen = true, AllowsTransparency = !UseOSNonClientArea };
            bool placed = !double.IsNaN(Left) && !double.IsNaN(Top);
            host.PlacementTarget = owner;
            host.Placement = placed ? PlacementMode.AbsolutePoint : PlacementMode.Center;
            host.HorizontalOffset = placed ? Left : 0;
            host.VerticalOffset = placed ? Top : 0;
            host.IsOpen = true;
            if (activate) Focus();
        }

        public void Close()
        {
            if (!isOpen) return;
            var args = new System.ComponentModel.CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel) return;
            isOpen = false;
            host.IsOpen = false;
            if (IsModal && Owner != null) Owner.IsEnabled = true;
            IsModal = false;
            Owner = null;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosed(EventArgs e) => Closed?.Invoke(this, e);
    }
}

namespace Infragistics.Windows.Controls.Events
{
    /// <summary>Routed event arguments whose handler may cancel the action.</summary>
    public class CancelableRoutedEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ExecutingCommandEventArgs : CancelableRoutedEventArgs
    {
        public ExecutingCommandEventArgs(RoutedCommand command) : this(command, null) { }

        public ExecutingCommandEventArgs(RoutedCommand command, object parameter)
        {
            Command = command;
            Parameter = parameter;
        }

        public RoutedCommand Command { get; }
        public object Parameter { get; }
    }

    public class ExecutedCommandEventArgs : RoutedEventArgs
    {
        public ExecutedCommandEventArgs(RoutedCommand command) : this(command, null) { }

        public ExecutedCommandEventArgs(RoutedCommand command, object parameter)
        {
            Command = command;
            Parameter = parameter;
        }

        public RoutedCommand Command { get; }
        public object Parameter { get; }
    }
}
