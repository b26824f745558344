// Stands in for GongSolutions.Wpf.DragDrop: the drag and drop information handed to a drop handler.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
[assembly: XmlnsPrefix("urn:gong-wpf-dragdrop", "dd")]

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>The effects a drop may have, as in System.Windows.DragDropEffects.</summary>
    [Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Scroll = int.MinValue,
        All = Copy | Move | Scroll
    }

    /// <summary>What is being dragged and where it came from.</summary>
    public interface IDragInfo
    {
        object Data { get; set; }
        UIElement VisualSource { get; }
    }

    /// <summary>What a drop handler is told about the drag over its target, and sets in reply.</summary>
    public interface IDropInfo
    {
        IDragInfo DragInfo { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
    }

    /// <summary>The adorners a drop target can show.</summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    /// <summary>Draws a highlight over the element under the drop point.</summary>
    public class DropTargetHighlightAdorner : System.Windows.Documents.Adorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 2),
                new Rect(AdornedElement.RenderSize));
        }
    }
}
