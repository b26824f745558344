/*
 * Base class for the designer's adorners. It keeps the design surface view model and a
 * VisualCollection that subclasses fill with their child visuals, and WPF reads that collection
 * through VisualChildrenCount and GetVisualChild. Visibility defaults to OnlyWhenSelected, and a
 * subclass can change it in its own constructor.
 */
namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using PRIVARA.Controls.Windows.Surface;

    public abstract class DesignerAdorner : Adorner
    {
        private readonly DesignSurfaceViewModel _surfaceViewModel;
        private readonly VisualCollection _visualChildren;

        protected DesignerAdorner(UIElement adornedElement, DesignSurfaceViewModel surfaceViewModel)
            : base(adornedElement)
        {
            DesignerAdornerVisibility = DesignerAdornerVisibility.OnlyWhenSelected;
            _surfaceViewModel = surfaceViewModel;
            _visualChildren = new VisualCollection(this);
        }

        public DesignSurfaceViewModel SurfaceViewModel
        {
            get { return _surfaceViewModel; }
        }

        protected VisualCollection VisualChildren
        {
            get { return _visualChildren; }
        }

        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        /// <summary>
        /// An index at or past Count returns null rather than throwing.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index >= _visualChildren.Count)
                return null;

            return _visualChildren[index];
        }

        #region Public Properties

        public DesignerAdornerVisibility DesignerAdornerVisibility { get; set; }

        /// <summary>
        /// A plain flag with no change notification; subclasses such as UnselectedOutlineAdorner
        /// read it when they render.
        /// </summary>
        public bool HasSelection { get; set; }

        #endregion
    }
}
