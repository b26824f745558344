// Stands in for the Infragistics WPF v21.2 DragDrop library: drag sources, drop targets and the manager moving data between them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.DragDrop
{
    public enum OperationType { None, Copy, Move, DropNotAllowed }

    public class DragDropEventArgs : EventArgs
    {
        private readonly Point screenPoint;

        internal DragDropEventArgs(UIElement dragSource, UIElement dropTarget, object data, Point screenPoint)
        {
            DragSource = dragSource;
            OriginalDragSource = dragSource;
            DropTarget = dropTarget;
            OriginalDropTarget = dropTarget;
            Data = data;
            this.screenPoint = screenPoint;
        }

        public UIElement DragSource { get; internal set; }
        public object OriginalDragSource { get; internal set; }
        public UIElement DropTarget { get; internal set; }
        public object OriginalDropTarget { get; internal set; }
        public object Data { get; set; }
        public OperationType? OperationType { get; set; }
        public DataTemplate DragTemplate { get; set; }
        public bool Handled { get; set; }

        /// <summary>The pointer position relative to <paramref name="relativeTo"/>.</summary>
        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null) return screenPoint;
            try { return relativeTo.PointFromScreen(screenPoint); }
            catch (InvalidOperationException) { return screenPoint; }
        }
    }

    public class DragDropCancelEventArgs : DragDropEventArgs
    {
        internal DragDropCancelEventArgs(UIElement dragSource, UIElement dropTarget, object data, Point screenPoint) : base(dragSource, dropTarget, data, screenPoint) { }

        public bool Cancel { get; set; }
    }

    public class DragDropStartEventArgs : DragDropCancelEventArgs
    {
        internal DragDropStartEventArgs(UIElement dragSource, object data, Point screenPoint) : base(dragSource, null, data, screenPoint) { }

        public DataTemplate CopyCursorTemplate { get; set; }
        public DataTemplate MoveCursorTemplate { get; set; }
        public DataTemplate DropNotAllowedCursorTemplate { get; set; }
    }

    public class DragDropMoveEventArgs : DragDropEventArgs
    {
        internal DragDropMoveEventArgs(UIElement dragSource, UIElement dropTarget, object data, Point screenPoint) : base(dragSource, dropTarget, data, screenPoint) { }
    }

    public class DropEventArgs : DragDropEventArgs
    {
        internal DropEventArgs(UIElement dragSource, UIElement dropTarget, object data, Point screenPoint) : base(dragSource, dropTarget, data, screenPoint) { }

        public IList<UIElement> DropTargetElements { get; internal set; } = new List<UIElement>();
    }

    /// <summary>What drag sources and drop targets share: the channels they drag on and accept, and the element they are set on.</summary>
    public abstract class DragDropSettings : DependencyObject
    {
        /// <summary>Channels a source drags on; a target accepts it when one of its DropChannels matches (no channels on both sides also match).</summary>
        public ObservableCollection<string> DragChannels { get; set; } = new ObservableCollection<string>();

        public ObservableCollection<string> DropChannels { get; set; } = new ObservableCollection<string>();

        /// <summary>The element these settings are set on.</summary>
        public UIElement AssociatedObject { get; internal set; }
    }

    /// <summary>Makes the element it is set on draggable and raises the drag events.</summary>
    public class DragSource : DragDropSettings
    {
        public static readonly DependencyProperty IsDraggableProperty = DependencyProperty.Register("IsDraggable", typeof(bool), typeof(DragSource), new PropertyMetadata(true));
        public static readonly DependencyProperty DataObjectProperty = DependencyProperty.Register("DataObject", typeof(object), typeof(DragSource));
        public static readonly DependencyProperty DragTemplateProperty = DependencyProperty.Register("DragTemplate", typeof(DataTemplate), typeof(DragSource));
        public static readonly DependencyProperty CopyCursorTemplateProperty = DependencyProperty.Register("CopyCursorTemplate", typeof(DataTemplate), typeof(DragSource));
        public static readonly DependencyProperty MoveCursorTemplateProperty = DependencyProperty.Register("MoveCursorTemplate", typeof(DataTemplate), typeof(DragSource));
        public static readonly DependencyProperty DropNotAllowedCursorTemplateProperty = DependencyProperty.Register("DropNotAllowedCursorTemplate", typeof(DataTemplate), typeof(DragSource));

        public bool IsDraggable { get => (bool)GetValue(IsDraggableProperty); set => SetValue(IsDraggableProperty, value); }
        public object DataObject { get => GetValue(DataObjectProperty); set => SetValue(DataObjectProperty, value); }
        public DataTemplate DragTemplate { get => (DataTemplate)GetValue(DragTemplateProperty); set => SetValue(DragTemplateProperty, value); }
        /// <summary>
        /// In this stub the three cursor templates are only copied into DragStart's arguments and
        /// no custom cursor is ever shown, unlike Infragistics, which shows them under the pointer
        /// for copy, move and drop-not-allowed.
        /// </summary>
        public DataTemplate CopyCursorTemplate { get => (DataTemplate)GetValue(CopyCursorTemplateProperty); set => SetValue(CopyCursorTemplateProperty, value); }
        public DataTemplate MoveCursorTemplate { get => (DataTemplate)GetValue(MoveCursorTemplateProperty); set => SetValue(MoveCursorTemplateProperty, value); }
        public DataTemplate DropNotAllowedCursorTemplate { get => (DataTemplate)GetValue(DropNotAllowedCursorTemplateProperty); set => SetValue(DropNotAllowedCursorTemplateProperty, value); }

        public event EventHandler<DragDropStartEventArgs> DragStart;
        public event EventHandler<DragDropCancelEventArgs> DragEnter;
        public event EventHandler<DragDropMoveEventArgs> DragOver;
        public event EventHandler<DragDropEventArgs> DragLeave;
        public event EventHandler<DropEventArgs> Drop;
        public event EventHandler<DragDropEventArgs> DragCancel;
        public event EventHandler<DragDropEventArgs> DragEnd;

        internal void OnDragStart(DragDropStartEventArgs e) => DragStart?.Invoke(this, e);
        internal void OnDragEnter(DragDropCancelEventArgs e) => DragEnter?.Invoke(this, e);
        internal void OnDragOver(DragDropMoveEventArgs e) => DragOver?.Invoke(this, e);
        internal void OnDragLeave(DragDropEventArgs e) => DragLeave?.Invoke(this, e);
        internal void OnDrop(DropEventArgs e) => Drop?.Invoke(this, e);
        internal void OnDragCancel(DragDropEventArgs e) => DragCancel?.Invoke(this, e);
        internal void OnDragEnd(DragDropEventArgs e) => DragEnd?.Invoke(this, e);
    }

    /// <summary>Makes the element it is set on accept drops.</summary>
    public class DropTarget : DragDropSettings
    {
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.Register("IsDropTarget", typeof(bool), typeof(DropTarget), new PropertyMetadata(true));
        public static readonly DependencyProperty HighlightOnDragOverProperty = DependencyProperty.Register("HighlightOnDragOver", typeof(bool), typeof(DropTarget));

        public bool IsDropTarget { get => (bool)GetValue(IsDropTargetProperty); set => SetValue(IsDropTargetProperty, value); }
        /// <summary>
        /// This stub stores the flag but never highlights anything, unlike Infragistics, where true
        /// makes the target highlight while a drag is over it.
        /// </summary>
        public bool HighlightOnDragOver { get => (bool)GetValue(HighlightOnDragOverProperty); set => SetValue(HighlightOnDragOverProperty, value); }

    }

    /// <summary>
    /// Attached DragSource/DropTarget and the mouse-driven drag: press and move past the system drag
    /// distance on a source starts it, moving over targets raises enter/over/leave, releasing drops
    /// and Escape (or EndDrag(true)) cancels.
    /// </summary>
    public static class DragDropManager
    {
        public static readonly DependencyProperty DragSourceProperty = DependencyProperty.RegisterAttached("DragSource", typeof(DragSource), typeof(DragDropManager), new PropertyMetadata(null, OnDragSourceChanged));
        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached("DropTarget", typeof(DropTarget), typeof(DragDropManager), new PropertyMetadata(null, OnDropTargetChanged));

        private static readonly Popup popup = new Popup { AllowsTransparency = true, IsHitTestVisible = false, Placement = PlacementMode.Absolute };
        private static UIElement pressedElement;
        private static Point pressedPoint;
        private static DragSource activeSource;
        private static UIElement activeElement;
        private static UIElement currentTarget;
        private static object dragData;
        private static OperationType? operation;

        public static DragSource GetDragSource(DependencyObject element) => (DragSource)element.GetValue(DragSourceProperty);
        public static void SetDragSource(DependencyObject element, DragSource value) => element.SetValue(DragSourceProperty, value);
        public static DropTarget GetDropTarget(DependencyObject element) => (DropTarget)element.GetValue(DropTargetProperty);
        public static void SetDropTarget(DependencyObject element, DropTarget value) => element.SetValue(DropTargetProperty, value);

        /// <summary>True while a drag is in progress.</summary>
        public static bool IsDragging => activeSource != null;

        /// <summary>The popup that shows the drag template under the pointer.</summary>
        public static Popup DragPopup => popup;

        /// <summary>Ends the current drag: dropping on the current target, or cancelling when <paramref name="dropNotAllowed"/>.</summary>
        public static void EndDrag(bool dropNotAllowed)
        {
            if (activeSource == null) return;
            Point point = CurrentScreenPoint();
            if (!dropNotAllowed && currentTarget != null && operation != OperationType.DropNotAllowed)
            {
                var drop = new DropEventArgs(activeElement, currentTarget, dragData, point) { OperationType = operation };
                drop.DropTargetElements.Add(currentTarget);
                activeSource.OnDrop(drop);
            }
            else
            {
                activeSource.OnDragCancel(new DragDropEventArgs(activeElement, currentTarget, dragData, point) { OperationType = operation });
            }
            Finish(point);
        }

        private static void Finish(Point point)
        {
            DragSource source = activeSource;
            UIElement element = activeElement;
            activeSource = null;
            activeElement = null;
            currentTarget = null;
            popup.IsOpen = false;
            popup.Child = null;
            if (element != null && element.IsMouseCaptured) element.ReleaseMouseCapture();
            source?.OnDragEnd(new DragDropEventArgs(element, null, dragData, point) { OperationType = operation });
            dragData = null;
            operation = null;
        }

        private static void OnDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element)) return;
            if (e.OldValue is DragSource old)
            {
                old.AssociatedObject = null;
                element.PreviewMouseLeftButtonDown -= OnPreviewMouseDown;
                element.PreviewMouseMove -= OnPreviewMouseMove;
                element.PreviewMouseLeftButtonUp -= OnPreviewMouseUp;
                element.PreviewKeyDown -= OnPreviewKeyDown;
            }
            if (e.NewValue is DragSource source)
            {
                source.AssociatedObject = element;
                element.PreviewMouseLeftButtonDown += OnPreviewMouseDown;
                element.PreviewMouseMove += OnPreviewMouseMove;
                element.PreviewMouseLeftButtonUp += OnPreviewMouseUp;
                element.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        private static void OnDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is DropTarget old) old.AssociatedObject = null;
            if (e.NewValue is DropTarget target) target.AssociatedObject = d as UIElement;
        }

        private static Point CurrentScreenPoint()
        {
            UIElement reference = activeElement ?? pressedElement;
            if (reference == null) return new Point();
            try { return reference.PointToScreen(Mouse.GetPosition(reference)); }
            catch (InvalidOperationException) { return Mouse.GetPosition(reference); }
        }

        private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pressedElement = (UIElement)sender;
            pressedPoint = e.GetPosition(pressedElement);
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (activeSource == null)
            {
                if (pressedElement != element || e.LeftButton != MouseButtonState.Pressed) return;
                Vector moved = e.GetPosition(element) - pressedPoint;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;
                StartDrag(element);
                return;
            }
            if (element != activeElement) return;
            MoveTo(CurrentScreenPoint());
        }

        private static void StartDrag(UIElement element)
        {
            DragSource source = GetDragSource(element);
            pressedElement = null;
            if (source == null || !source.IsDraggable) return;
            // A source set through a style is shared by many elements: it is the dragged one's now.
            source.AssociatedObject = element;
            Point point = CurrentScreenPointOf(element);
            var start = new DragDropStartEventArgs(element, source.DataObject, point) { DragTemplate = source.DragTemplate, CopyCursorTemplate = source.CopyCursorTemplate, MoveCursorTemplate = source.MoveCursorTemplate, DropNotAllowedCursorTemplate = source.DropNotAllowedCursorTemplate };
            source.OnDragStart(start);
            if (start.Cancel) return;
            activeSource = source;
            activeElement = element;
            dragData = start.Data;
            operation = start.OperationType;
            if (start.DragTemplate != null)
            {
                popup.Child = new ContentPresenter { Content = dragData, ContentTemplate = start.DragTemplate };
                popup.HorizontalOffset = point.X;
                popup.VerticalOffset = point.Y;
                popup.IsOpen = true;
            }
            element.CaptureMouse();
        }

        private static Point CurrentScreenPointOf(UIElement element)
        {
            try { return element.PointToScreen(Mouse.GetPosition(element)); }
            catch (InvalidOperationException) { return Mouse.GetPosition(element); }
        }

        private static void MoveTo(Point screenPoint)
        {
            popup.HorizontalOffset = screenPoint.X;
            popup.VerticalOffset = screenPoint.Y;
            UIElement target = FindTargetAt(screenPoint);
            if (target != currentTarget)
            {
                if (currentTarget != null)
                    activeSource.OnDragLeave(new DragDropEventArgs(activeElement, currentTarget, dragData, screenPoint) { OperationType = operation });
                currentTarget = null;
                if (target != null)
                {
                    var enter = new DragDropCancelEventArgs(activeElement, target, dragData, screenPoint) { OperationType = operation };
                    activeSource.OnDragEnter(enter);
                    operation = enter.OperationType;
                    dragData = enter.Data;
                    if (!enter.Cancel) currentTarget = target;
                }
            }
            if (currentTarget != null)
            {
                var over = new DragDropMoveEventArgs(activeElement, currentTarget, dragData, screenPoint) { OperationType = operation };
                activeSource.OnDragOver(over);
                operation = over.OperationType;
            }
        }

        /// <summary>The innermost element under the point that carries an accepting DropTarget, in the topmost of the application's windows (newest first, then the source's own root) under the point.</summary>
        private static UIElement FindTargetAt(Point screenPoint)
        {
            var roots = Application.Current?.Windows.OfType<Window>().Where(w => w.IsVisible).Reverse().Cast<UIElement>().ToList() ?? new List<UIElement>();
            if (PresentationSource.FromVisual(activeElement)?.RootVisual is UIElement sourceRoot && !roots.Contains(sourceRoot)) roots.Add(sourceRoot);
            foreach (UIElement rootElement in roots)
            {
                Point local;
                try { local = rootElement.PointFromScreen(screenPoint); }
                catch (InvalidOperationException) { continue; }
                DependencyObject hit = rootElement.InputHitTest(local) as DependencyObject;
                if (hit == null) continue;
                for (; hit != null; hit = VisualTreeHelper.GetParent(hit))
                {
                    if (hit is UIElement element && GetDropTarget(element) is DropTarget target && target.IsDropTarget && ChannelsMatch(activeSource, target))
                        return element;
                }
                return null;
            }
            return null;
        }

        private static bool ChannelsMatch(DragSource source, DropTarget target)
        {
            if (source.DragChannels.Count == 0 && target.DropChannels.Count == 0) return true;
            return source.DragChannels.Intersect(target.DropChannels).Any();
        }

        private static void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            pressedElement = null;
            if (activeSource != null && sender == activeElement)
            {
                MoveTo(CurrentScreenPoint());
                EndDrag(false);
                e.Handled = true;
            }
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (activeSource != null && e.Key == Key.Escape)
            {
                EndDrag(true);
                e.Handled = true;
            }
        }
    }
}
