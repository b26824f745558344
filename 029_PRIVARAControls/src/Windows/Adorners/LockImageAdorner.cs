/*
 * Draws a small padlock image near the top right of a locked element. It is a designer adorner set
 * to always show, so a selection clear only resets it and does not remove it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Adorners
{
    public class LockImageAdorner : DesignerAdorner
    {
        public LockImageAdorner(UIElement adornedElement) : base(adornedElement, null)
        {
            DesignerAdornerVisibility = DesignerAdornerVisibility.Always;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            ImageSource imageSource = new BitmapImage(new Uri("pack://application:,,,/IXRORIO.DataEntry;component/Designer/DesignSurface/Adorners/padlock.png"));
            // The image sits in a 12 by 16 box placed two thirds across the element plus 15. For a
            // 300-wide element, x is 215.
            var position = new Rect(AdornedElement.RenderSize.Width/3*2+15, AdornedElement.GetHeight()/30-15, 12, 16);
            drawingContext.DrawImage(imageSource,position);
        }
    }
}
