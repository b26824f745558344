using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;

using PRIVARA.ViewModels;
using Infragistics.Windows.Primitives;


namespace PRIVARA.Controls
{
    ///https://blogs.infragistics.com/blogs/xaml-adorner-layers-by-example/

    /// <summary>
    /// How-it-works adorner (called from the HowItWorksProperties objects).
    /// The adorner displays the same info for all types of controls with "how it works"
    /// </summary>
    public class HowItWorksAdorner : Adorner
    {
        /// <summary>
        /// Selects which coordinate CalcOffsetPoint shifts.
        /// </summary>
        private enum OffsetAxis
        {
            X,
            Y,
            Both
        }
        private HowItWorksProperties _hiwProperties;
        private HowItWorksItemInfo _hiwItemInfo;

        /// <summary>
        /// The properties supply the callout's look and placement, and the item info supplies the
        /// row or list item and its host that the show rules test.
        /// </summary>
        public HowItWorksAdorner(UIElement adornedElement, HowItWorksProperties hiwItemProps, HowItWorksItemInfo hiwItemInfo) : base(adornedElement)
        {
            _hiwProperties = hiwItemProps;
            _hiwItemInfo = hiwItemInfo;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {

            //////////////////Check criteria to build the Help "stem"

            //  This keeps the ToolTip from dissapearing...
            if (AdornedElement.IsVisible == false) { return; }

            //this selector never shows anything
            if (_hiwProperties.ItemSelector == HowItWorksItemSelectors.None) { return; }

            //show only on the active record, or on a record whose hierarchy item is the active one
            if (_hiwProperties.ItemSelector == HowItWorksItemSelectors.Active)
            {
                // For a grid host, the item container must be a DataRecord, or the cast throws.
                if (_hiwProperties.ItemItemsHostType == HowItWorksItemsHostTypes.XamDataGrid)
                {  //need active record for XamDataGrids
                    StringHierarchyViewModel hierarchyItem = ((DataRecord)_hiwItemInfo.ItemContainer).DataItem as StringHierarchyViewModel;
                    // An inactive record still shows the callout when its data item is a hierarchy
                    // item marked as the active id.
                    if (((DataRecord)_hiwItemInfo.ItemContainer).IsActive == false)
                    {
                        if ((hierarchyItem == null) || (hierarchyItem.IsActiveId == false)) { return; }
                    }
                }
            }

            //used in 3 places for the xamDataGrids. don't draw the ToolTip unless the record
            //belongs to the first record of the ItemItemsHost the item belongs to..
            else if (_hiwProperties.ItemSelector == HowItWorksItemSelectors.First)
            {
                if (_hiwProperties.ItemItemsHostType == HowItWorksItemsHostTypes.XamDataGrid)
                {
                    //xamDataGrid will either have records, or not (if null)
                    if (((DataRecord)_hiwItemInfo.ItemContainer).VisibleIndex != 0) { return; }
                }
            }

            //Tooltip is only allowed on the Last item visually displayed for the ItemItemsHost...
            else if (_hiwProperties.ItemSelector == HowItWorksItemSelectors.Last)
            {

                if (_hiwProperties.ItemItemsHostType == HowItWorksItemsHostTypes.XamDataGrid)
                {
                    // Last() throws when the grid has no records in view.
                    var lastItem = ((XamDataGrid)_hiwItemInfo.ItemItemsHost).GetRecordsInView(false).Last();

                    //xamDataGrid will either have records, or not (if null)
                    if (((DataRecord)_hiwItemInfo.ItemContainer).VisibleIndex != lastItem.VisibleIndex) { return; }
                }
                else if (_hiwProperties.ItemItemsHostType == HowItWorksItemsHostTypes.TreeView)
                {
                    UIElementCollection uieList = (_hiwItemInfo.ItemItemsHost as StackPanel).Children;
                    // The host must be a StackPanel with at least one child, or this fails.
                    UIElement lastItem = uieList[uieList.Count - 1];

                    // The container is compared by reference with the panel's last child; anything
                    // that is not a TreeViewItem never matches.
                    if (_hiwItemInfo.ItemContainer as TreeViewItem != lastItem) { return; }
                }
            }

            // Drawing uses the adorned element's own coordinates, with the origin at its top left.
            Rect hostArea = new Rect(AdornedElement.RenderSize);

            System.Windows.Media.SolidColorBrush backColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

            //the stem:
            backColor.Opacity = 1;
            System.Windows.Media.Pen borderPen = new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White), 1);

            //the text:
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var flow = System.Windows.FlowDirection.LeftToRight;
            System.Windows.Media.Typeface typeface = new System.Windows.Media.Typeface(@"Calibri");
            var foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

            var stemRatioRightOrDown = _hiwProperties.StemRatioRightOrDown;
            var stemOrientation = _hiwProperties.StemPosition;
            var stemOffsetRatio = _hiwProperties.StemPositionOffsetRatio; //offset from the primary dimension edge of the host
            var stemDirection = _hiwProperties.StemDirection;
            var stemLength = _hiwProperties.StemLength;

            var text = _hiwProperties.Text;
            var textAlignment = _hiwProperties.TextAlignment;
            var textRatioRightOrDown = _hiwProperties.TextRatioRightOrDown;
            var textMaxWidth = _hiwProperties.TextMaxWidth;
            var textSize = _hiwProperties.TextSize;

            //////////////////Orienation AND Draw the stem...

            if (stemOrientation.Equals(HowItWorksPositions.Top))
            {
                double offset;
                // The offset is a fraction of the element height; for example, 0.5 on a 20 high
                // row moves everything down 10.
                offset = stemOffsetRatio * AdornedElement.RenderSize.Height;

                Point stemPoint0 = CalcOffsetPoint(hostArea.TopLeft, offset, OffsetAxis.Y);
                Point stemPoint1 = CalcOffsetPoint(hostArea.TopRight, offset, OffsetAxis.Y);

                // Draws a line along the shifted top edge as the base the stem rises from.
                drawingContext.DrawLine(borderPen, stemPoint0, stemPoint1);

                ///text setup
                System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(text, culture, flow, typeface, textSize, foreground, System.Windows.Media.VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // A TextMaxWidth of 0 or less falls back to the text's natural width, so the
                // position below always has a real width.
                formattedText.MaxTextWidth = textMaxWidth > 0 ? textMaxWidth : formattedText.Width; //will hold the other items in place...
                formattedText.TextAlignment = textAlignment;

                Point p0 = new Point();
                // A ratio of 0.25 on a 200 wide row puts the stem at x = 50.
                p0.X = hostArea.TopLeft.X + (hostArea.Width * stemRatioRightOrDown); //proportion along width
                p0.Y = hostArea.TopLeft.Y;

                var p1 = new Point();
                if (stemDirection.Equals(HowItWorksDirections.Down))
                {
                    p1.X = p0.X;
                    p1.Y = p0.Y + (stemLength);
                }
                else
                {
                    p1.X = p0.X;
                    p1.Y = p0.Y - (stemLength);
                }

                p0 = CalcOffsetPoint(p0, offset, OffsetAxis.Y);
                p1 = CalcOffsetPoint(p1, offset, OffsetAxis.Y);

                drawingContext.DrawLine(borderPen, p0, p1);  //Draw the stem...

                Point newloc = new Point();
                // A text ratio of 0 puts the text's right edge at the stem and 1 puts its left
                // edge there; for example, with a 120 width and 0.5 the text is centered on the
                // stem.
                newloc.X = p0.X - formattedText.MaxTextWidth + formattedText.MaxTextWidth * textRatioRightOrDown;
                if (stemDirection.Equals(HowItWorksDirections.Down))
                {
                    // The extra 3 leaves a gap between the stem's end and the text.
                    newloc.Y = hostArea.TopRight.Y + (stemLength + 3); //accounts for the draw offset of the track...      
                }
                else
                {
                    // Upward text also subtracts its own height so its bottom edge sits above the
                    // stem's end.
                    newloc.Y = hostArea.TopRight.Y - (stemLength + 3 + formattedText.Height); //accounts for the draw offset of the track...    
                }

                newloc = CalcOffsetPoint(newloc, offset, OffsetAxis.Y);

                drawingContext.DrawText(formattedText, newloc);
            }
            else if (stemOrientation.Equals(HowItWorksPositions.Bottom))
            {
                double offset;
                // Same offset rule as for the top, measured from the bottom edge.
                offset = stemOffsetRatio * AdornedElement.RenderSize.Height;

                Point stemPoint0 = CalcOffsetPoint(hostArea.BottomLeft, offset, OffsetAxis.Y);
                Point stemPoint1 = CalcOffsetPoint(hostArea.BottomRight, offset, OffsetAxis.Y);

                drawingContext.DrawLine(borderPen, stemPoint0, stemPoint1);

                Point p0 = new Point();
                p0.X = hostArea.BottomLeft.X + (hostArea.Width * stemRatioRightOrDown); //proportion along width
                p0.Y = hostArea.BottomLeft.Y;

                Point p1 = new Point();
                if (stemDirection.Equals(HowItWorksDirections.Up))
                {
                    p1.X = p0.X;
                    p1.Y = p0.Y - (stemLength);
                }
                else
                {
                    p1.X = p0.X;
                    p1.Y = p0.Y + (stemLength);
                }

                //offset...
                p0 = CalcOffsetPoint(p0, offset, OffsetAxis.Y);
                p1 = CalcOffsetPoint(p1, offset, OffsetAxis.Y);

                drawingContext.DrawLine(borderPen, p0, p1);  //Draw the stem...

                //text
                System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(text, culture, flow, typeface, textSize, foreground, System.Windows.Media.VisualTreeHelper.GetDpi(this).PixelsPerDip);
                formattedText.MaxTextWidth = textMaxWidth > 0 ? textMaxWidth : formattedText.Width; //will hold the other items in place...
                formattedText.TextAlignment = textAlignment;

                Point newloc = new Point();
                newloc.X = p0.X - formattedText.MaxTextWidth + formattedText.MaxTextWidth * textRatioRightOrDown;
                if (stemDirection.Equals(HowItWorksDirections.Up))
                {
                    // Here a fixed 16 stands in for the text height, unlike the top case, which
                    // uses the measured height.
                    newloc.Y = hostArea.BottomRight.Y - (stemLength + 3 + 16); //accounts for the draw offset of the track...
                }
                else
                {
                    newloc.Y = hostArea.BottomRight.Y + (stemLength + 3); //accounts for the draw offset of the track...      
                }

                newloc = CalcOffsetPoint(newloc, offset, OffsetAxis.Y);

                drawingContext.DrawText(formattedText, newloc);
            }
            else if (stemOrientation.Equals(HowItWorksPositions.Right))
            {
                double offset;
                // For side positions the offset is a fraction of the element width and moves along
                // x.
                offset = stemOffsetRatio * AdornedElement.RenderSize.Width;

                Point stemPoint0 = CalcOffsetPoint(hostArea.TopRight, offset, OffsetAxis.X);
                Point stemPoint1 = CalcOffsetPoint(hostArea.BottomRight, offset, OffsetAxis.X);

                drawingContext.DrawLine(borderPen, stemPoint0, stemPoint1);

                Point p0 = new Point();
                p0.X = hostArea.TopRight.X;
                // A ratio of 0.5 on a 30 high row puts the stem at y = 15.
                p0.Y = hostArea.TopRight.Y + (hostArea.Height * stemRatioRightOrDown); //proportion along height

                var p1 = new Point();
                if (stemDirection.Equals(HowItWorksDirections.Right))
                {
                    p1.X = p0.X + (stemLength);
                    p1.Y = p0.Y;
                }
                else
                {
                    p1.X = p0.X - (stemLength);
                    p1.Y = p0.Y;
                }

                //offset...
                p0 = CalcOffsetPoint(p0, offset, OffsetAxis.X);
                p1 = CalcOffsetPoint(p1, offset, OffsetAxis.X);

                drawingContext.DrawLine(borderPen, p0, p1);  //Draw the stem...

                System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(text, culture, flow, typeface, textSize, foreground, System.Windows.Media.VisualTreeHelper.GetDpi(this).PixelsPerDip);
                formattedText.MaxTextWidth = textMaxWidth > 0 ? textMaxWidth : formattedText.Width; //will hold the other items in place...
                formattedText.TextAlignment = textAlignment;

                Point newloc = new Point();
                // A text ratio of 0 puts the text's bottom edge on the stem line and 1 puts its
                // top edge there.
                newloc.Y = p0.Y - formattedText.Height + (formattedText.Height * textRatioRightOrDown); //portion of text height measured from bottom of text
                if (stemDirection.Equals(HowItWorksDirections.Right))
                {
                    newloc.X = (hostArea.BottomRight.X + (stemLength + 3)); //accounts for the draw offset of the track...
                }
                else
                {
                    // Text placed to the left subtracts its full width so its right edge ends at
                    // the stem plus the gap.
                    newloc.X = (hostArea.BottomRight.X - (stemLength + 3 + formattedText.MaxTextWidth)); //accounts for the draw offset of the track...      
                }
                newloc = CalcOffsetPoint(newloc, offset, OffsetAxis.X);

                drawingContext.DrawText(formattedText, newloc);
            }
            else if (stemOrientation.Equals(HowItWorksPositions.Left))
            {
                double offset;
                offset = stemOffsetRatio * AdornedElement.RenderSize.Width;

                Point stemPoint0 = CalcOffsetPoint(hostArea.TopLeft, offset, OffsetAxis.X);
                Point stemPoint1 = CalcOffsetPoint(hostArea.BottomLeft, offset, OffsetAxis.X);

                drawingContext.DrawLine(borderPen, stemPoint0, stemPoint1);

                Point p0 = new Point();
                p0.X = hostArea.TopLeft.X;
                p0.Y = hostArea.TopLeft.Y + (hostArea.Height * stemRatioRightOrDown); //proportion along height

                var p1 = new Point();

                if (stemDirection.Equals(HowItWorksDirections.Left))
                {
                    p1.X = p0.X - (stemLength);
                    p1.Y = p0.Y;
                }
                else
                {
                    p1.X = p0.X + (stemLength);
                    p1.Y = p0.Y;
                }

                p0 = CalcOffsetPoint(p0, offset, OffsetAxis.X);
                p1 = CalcOffsetPoint(p1, offset, OffsetAxis.X);

                drawingContext.DrawLine(borderPen, p0, p1);  //Draw the stem...


                System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(text, culture, flow, typeface, textSize, foreground, System.Windows.Media.VisualTreeHelper.GetDpi(this).PixelsPerDip);
                formattedText.MaxTextWidth = textMaxWidth > 0 ? textMaxWidth : formattedText.Width; //will hold the other items in place...
                formattedText.TextAlignment = textAlignment;

                Point newloc = new Point();
                newloc.Y = p0.Y - formattedText.Height + (formattedText.Height * textRatioRightOrDown); //portion of text height measured from bottom of text
                if (stemDirection.Equals(HowItWorksDirections.Left))
                {
                    // Text placed to the left subtracts its full width so its right edge ends at
                    // the stem plus the gap.
                    newloc.X = (hostArea.BottomLeft.X - (stemLength + 3 + formattedText.MaxTextWidth)); //accounts for the draw offset of the track...
                }
                else
                {
                    newloc.X = (hostArea.BottomLeft.X + (stemLength + 3)); //accounts for the draw offset of the track...      
                }

                newloc = CalcOffsetPoint(newloc, offset, OffsetAxis.X);

                drawingContext.DrawText(formattedText, newloc);
            }
        }




        //moves a point by the offset value along the given axis (or both axes)
        private Point CalcOffsetPoint(Point p, double offsetValue, OffsetAxis axis)
        {
            // A new point is returned and the input point is never changed.
            Point offsetPoint = new Point
            {
                X = p.X,
                Y = p.Y
            };

            if ((axis == OffsetAxis.X) || (axis == OffsetAxis.Both)) { offsetPoint.X = p.X + offsetValue; }
            if ((axis == OffsetAxis.Y) || (axis == OffsetAxis.Both)) { offsetPoint.Y = p.Y + offsetValue; }

            return offsetPoint;
        }
    }
}
