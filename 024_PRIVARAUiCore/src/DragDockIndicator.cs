/*
 * Provides the docking indicator shown during a drag, with five named template parts for left,
 * right, top, bottom and center. SetHighlightPosition takes a point in the indicator's own
 * coordinates, tests it against each part in turn, and stores the first hit in
 * DragHighlightPosition, or null when no part is hit.
 */
using System;
using System.Windows;
using Infragistics.Windows.DockManager;

// The indicator's default template (the five PART_ elements) is in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PRIVARA.UiCore
{
    /// <summary>
    /// The five parts are resolved by name in OnApplyTemplate; a template lacking one leaves its
    /// field null.
    /// </summary>
    [TemplatePart(Name = "PART_DockLeft", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DockRight", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DockTop", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DockBottom", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DockCenter", Type = typeof(FrameworkElement))]
	public class DragDockIndicator : DockingIndicator
	{
        /// <summary>
        /// Nullable so that null can mean that no part is highlighted, which is also the default
        /// value.
        /// </summary>
        public static readonly DependencyProperty DragHighlightPositionProperty
            = DependencyProperty.Register(
                "DragHighlightPosition",
                typeof(DockingIndicatorPosition?),
                typeof(DragDockIndicator),
                new UIPropertyMetadata(null));

	    private FrameworkElement _dockLeft;
	    private FrameworkElement _dockRight;
	    private FrameworkElement _dockTop;
	    private FrameworkElement _dockBottom;
	    private FrameworkElement _dockCenter;

	    static DragDockIndicator()
	    {
		    // Makes WPF look up the default style keyed by this type in the assembly's generic
		    // theme dictionary instead of inheriting the base indicator's style.
		    DefaultStyleKeyProperty.OverrideMetadata(typeof(DragDockIndicator), new FrameworkPropertyMetadata(typeof(DragDockIndicator)));
	    }

	    public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_dockLeft = GetTemplateChild("PART_DockLeft") as FrameworkElement;
	        _dockRight = GetTemplateChild("PART_DockRight") as FrameworkElement;
            _dockTop = GetTemplateChild("PART_DockTop") as FrameworkElement;
            _dockBottom = GetTemplateChild("PART_DockBottom") as FrameworkElement;
            _dockCenter = GetTemplateChild("PART_DockCenter") as FrameworkElement;
		}

        public DockingIndicatorPosition? DragHighlightPosition
        {
            get
            {
                return (DockingIndicatorPosition?)GetValue(DragHighlightPositionProperty);
            }
            set
            {
                SetValue(DragHighlightPositionProperty, value);
            }
        }

        /// <summary>
        /// Parts are tested in the order left, right, top, bottom, center, so if parts overlap, the
        /// earlier one wins. This needs the template applied so that the part fields are set.
        /// </summary>
        public void SetHighlightPosition(Point localPoint)
	    {
	        if (IsPointDirectlyOverElement(_dockLeft, localPoint))
	        {
	            DragHighlightPosition = DockingIndicatorPosition.Left;
	            return;
            }
           
            if (IsPointDirectlyOverElement(_dockRight, localPoint))
	        {
	            DragHighlightPosition = DockingIndicatorPosition.Right;
	            return;
            }
            
            if (IsPointDirectlyOverElement(_dockTop, localPoint))
	            {
	                DragHighlightPosition = DockingIndicatorPosition.Top;
	                return;
            }
            
            if (IsPointDirectlyOverElement(_dockBottom, localPoint))
	            {
	                DragHighlightPosition = DockingIndicatorPosition.Bottom;
	                return;
            }

            if (IsPointDirectlyOverElement(_dockCenter, localPoint))
            {
                DragHighlightPosition = DockingIndicatorPosition.Center;
                return;
            }
	
	        DragHighlightPosition = null;
        }

        /// <summary>
        /// Maps the point from this control's coordinates into the element's own space, so the test
        /// ignores where the part sits inside the template.
        /// </summary>
        private bool IsPointDirectlyOverElement(FrameworkElement element, Point localPoint)
	    {
	        Point point = TransformToDescendant(element).Transform(localPoint);
	        // The bounds are inclusive: for a 40×40 part, a mapped point of (40, 0) counts as over
	        // it, while (−1, 5) does not.
	        return point.X >= 0 && point.Y >= 0 && point.X <= element.ActualWidth && point.Y <= element.ActualHeight;
	    }
	}
}
