namespace BralaNor
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    using C1.Chart;

    using PRIVARA.Common;
    using PRIVARA.Core;
    using PRIVARA.Graphics;
    using PRIVARA.Graphics.ViewModels;
    using PRIVARA.Utilities;

    /// <summary>
    /// Provides GraphNoteControl bindings.
    /// </summary>
    public class GraphNoteControlViewModel : AnnotationControlViewModel
    {
        #region fields

        private double? _overrideFontSize;

        #endregion fields

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphNoteControlViewModel"/> class.
        /// </summary>
        /// <param name="flexChart">The FlexChart container.</param>
        /// <param name="data">AnnotationData object for this annotation instance.</param>
        /// <param name="isWatermark">Is the note acting as a watermark on the chart.</param>
        public GraphNoteControlViewModel(FlexChartControl flexChart, AnnotationData data, bool isWatermark = false)
            : base(flexChart, data)
        {
            // The watermark flag is set before the view is chosen and cannot change afterwards. It
            // also disables editing, deleting and saving.
            this.IsWatermark = isWatermark;

            if (this.IsWatermark)
            {
                View = new WatermarkControl
                {
                    DataContext = this
                };
            }
            else
            {
                View = new GraphNoteControl
                {
                    DataContext = this
                };
            }

            // Handlers and commands are wired only for editable views. Dispose detaches the same
            // set, so the two lists must be kept in step.
            if (View.IsEditable)
            {
                View.Loaded += this.OnNoteControlLoaded;
                View.EditTextElement.PreviewKeyDown += this.OnEditorKeyDown;
                View.MainBorderElement.ContextMenuOpening += this.OnContextMenuOpening;

                EditNoteCommand = new DelegateCommand(EditNote, CanEditNote);
                DeleteNoteCommand = new DelegateCommand(DeleteNote);
            }

            this.AssignDataToControl();

            if (Data.IsLinkedToProduct)
            {
                // Product-linked notes start invisible until a location update sets their opacity,
                // so they never flash at a stale position.
                View.Opacity = 0;
            }
        }

        #endregion constructors

        #region dispose

        /// <summary>
        /// Detach the event handlers from the view.
        /// </summary>
        public void Dispose()
        {
            if (View == null)
            {
                return;
            }

            if (View.IsEditable)
            {
                View.Loaded -= this.OnNoteControlLoaded;
                View.EditTextElement.PreviewKeyDown -= this.OnEditorKeyDown;
                View.MainBorderElement.ContextMenuOpening -= this.OnContextMenuOpening;
            }
        }

        #endregion dispose

        #region properties

        /// <summary>
        /// Gets the view associated with this view model.
        /// </summary>
        public IGraphNoteControl View { get; }

        /// <summary>
        /// Gets if the control is acting as a watermark.
        /// </summary>
        public bool IsWatermark { get; }

        /// <summary>
        /// Gets the GRAPH_NOTE_ID if it exists.
        /// </summary>
        public int NoteId
        {
            get
            {
                if (Data == null || Data.NoteId == null)
                {
                    return 0;
                }
                return Data.NoteId.Value;
            }
        }

        /// <summary>
        /// Gets or sets the font size of the UI element.
        /// </summary>
        public override double FontSize
        {
            get
            {
                // the font size may be overridden to accommodate
                // the product's data plotting when the plot height
                // is less than 800px..

                if (OverrideFontSize != null)
                {
                    if (View != null && View.IsEditable)
                    {
                        // The override applies only to editable views. Views that are not editable
                        // always use the base font size.
                        return OverrideFontSize.Value;
                    }
                }

                return base.FontSize;
            }

            set => base.FontSize = value;
        }

        /// <summary>
        /// Gets or sets the overridden font size that may be used during display.
        /// The override font size is set when the texg graph's plot height
        /// is less than 800 and the value is used to display notes/watermarks
        /// that are linked to plotted data. This value is never saved and is
        /// temporary in nature.
        /// </summary>
        public double? OverrideFontSize
        {
            get => _overrideFontSize;
            set
            {
                _overrideFontSize = value;
                OnFontSizeChanged();
            }
        }

        /// <summary>
        /// Gets or sets the edit note command.
        /// </summary>
        public ICommand EditNoteCommand { get; set; }

        /// <summary>
        /// Gets the delete note command.
        /// </summary>
        public ICommand DeleteNoteCommand { get; }

        #endregion properties

        #region methods

        /// <summary>
        /// Event handler for when the note UI has finished loading.
        /// Add context menu items to the context menu of the note.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnNoteControlLoaded(object sender, RoutedEventArgs e)
        {
            if (View.IsEditable)
            {
                // add more pertinent context menu entries..

                System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();

                MenuItem menuItem = new MenuItem() { Header = "Edit Text" };
                menuItem.Click += this.OnEditTextMenuClick;
                contextMenu.Items.Add(menuItem);
                menuItem = new MenuItem() { Header = "Edit Attributes...", Command = this.EditNoteCommand };
                contextMenu.Items.Add(menuItem);
                contextMenu.Items.Add(new Separator());
                menuItem = new MenuItem() { Header = "Delete Note", Command = this.DeleteNoteCommand };
                contextMenu.Items.Add(menuItem);
                menuItem = new MenuItem() { Name = "ClearDimensionsMenu", Header = "Clear Width and Height" };
                menuItem.Click += this.OnClearDimensionsClick;
                menuItem.Visibility = Visibility.Collapsed;
                contextMenu.Items.Add(menuItem);

                View.MainBorderElement.ContextMenu = contextMenu;
            }
        }

        /// <summary>
        /// Event handler for when the context menu is opening.
        /// Do not allow context menu if Annotation is only linked to a product.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (View.IsEditable)
            {
                FlexChartControl.SelectAnnotation(View, true);

                if (View.MainBorderElement.ContextMenu != null && View.MainBorderElement.ContextMenu.HasItems)
                {
                    foreach (var item in View.MainBorderElement.ContextMenu.Items)
                    {
                        if (item is MenuItem menuItem)
                        {
                            // see if we need to show the clear width/height menu item..

                            if (menuItem.Name == "ClearDimensionsMenu")
                            {
                                // The "Clear Width and Height" item appears only when a width or
                                // height is set.
                                menuItem.Visibility = Data.Width == null && Data.Height == null
                                    ? Visibility.Collapsed
                                    : Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for when the edit text menu item has been clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnEditTextMenuClick(object sender, RoutedEventArgs e)
        {
            View.EnterEditMode();
        }

        /// <summary>
        /// Event handler for when the clear width and height menu item has been clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnClearDimensionsClick(object sender, RoutedEventArgs e)
        {
            // NaN clears the explicit size so the note sizes itself to its text again.
            Width = double.NaN;
            Height = double.NaN;
        }

        /// <summary>
        /// Event hander for when the text editor receives keystrokes.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (View.IsEditable)
            {
                if (e.Key == Key.Return)
                {
                    if (PHDWinWPFHelper.ShiftKeyIsDown)
                    {
                        // Shift+Return inserts a line break at the end of the text and moves the
                        // caret there. Plain Return accepts the edit.
                        View.EditTextElement.Text += Environment.NewLine;
                        View.EditTextElement.SelectionLength = 0;
                        View.EditTextElement.SelectionStart = View.EditTextElement.Text.Length;
                    }
                    else
                    {
                        View.AcceptEdit();
                    }
                    // Return is marked handled so the text box never inserts its own line break.
                    // Escape is left unhandled.
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    View.IsInEditMode = false;
                }
            }
        }

        /// <summary>
        /// Attempt to get a reference to the product to which the note is linked.
        /// </summary>
        public void RefreshSelectedProduct()
        {
            // Nothing is looked up when the product link is unchanged. If GetProductById fails,
            // SelectedProduct may remain null even though a ProductId is set.
            if ((SelectedProduct == null && Data.ProductId == null) ||
                (SelectedProduct != null && Data.ProductId != null && SelectedProduct.ProductId == Data.ProductId.Value))
            {
                return;
            }

            if (Data.ProductId != null)
            {
                SelectedProduct = this.FlexChartControl.GetProductById(Data.ProductId.Value);
            }
            else
            {
                SelectedProduct = null;
            }
        }

        /// <summary>
        /// Update the state of the Annotation object.
        /// </summary>
        /// <param name="repositioning">Flag indicating if we are repositioning.</param>
        /// <param name="refreshChart">Flag indicating if we want to refresh the chart.</param>
        private void RefreshGraphAnnotation(bool repositioning, bool refreshChart)
        {
            if (Annotation == null)
            {
                return;
            }

            UpdateProductNoteLocation(repositioning);

            if (refreshChart)
            {
                this.FlexChartControl.Refresh(false);
            }
        }

        /// <summary>
        /// Update the location of linked product notes.
        /// </summary>
        /// <param name="repositioning">Are we repositioning the note.</param>
        public void UpdateProductNoteLocation(bool repositioning = false)
        {
            if (View == null || this.FlexChartControl == null)
            {
                return;
            }

            // Pixel positions cannot be computed before the chart loads, except when printing, so
            // a refresh is queued at Loaded priority and this update is skipped.
            if (!this.FlexChartControl.ChartIsLoaded && !this.FlexChartControl.IsPrintGraph)
            {
                // cannot update the note yet until the chart has loaded..

                this.FlexChartControl.DispatcherRefresh(DispatcherPriority.Loaded);
                return;
            }

            if (IsWatermark)
            {
                // let another method handle watermark repositioning..

                if (!repositioning)
                {
                    UpdateWatermarkLocation();
                }

                return;
            }

            const double overrideFontSizeThresholdHeight = 800;

            Geometry clip = null;
            bool hideNote = false;

            try
            {
                // A plot 80 pixels high or less hides the note. The return still runs the finally
                // block, which applies the hidden opacity and clears the clip.
                if (this.FlexChartControl.PlotHeight <= 80)
                {
                    hideNote = true;
                    return;
                }

                if (SelectedProduct == null && Data.ProductId != null)
                {
                    RefreshSelectedProduct();
                }

                // see if we need to override the product note/watermark FontSize..

                if (this.FlexChartControl.PlotHeight < overrideFontSizeThresholdHeight)
                {
                    double plotHeight = this.FlexChartControl.PlotHeight;
                    // Shrinks the font linearly toward a floor of 3 as the plot gets shorter. With
                    // Data.FontSize 15 and a plot height of 400, (15 - 3) * 400 / 800 + 3 = 9; at
                    // a height of 800 the result equals Data.FontSize, so the scaling is
                    // continuous at the threshold.
                    double overrideFontSize = (((Data.FontSize - 3) * plotHeight) / overrideFontSizeThresholdHeight) + 3;

                    // The override is assigned only when the value differs, because every
                    // assignment raises OnFontSizeChanged.
                    if (OverrideFontSize == null || OverrideFontSize.Value != overrideFontSize)
                    {
                        OverrideFontSize = overrideFontSize;
                    }
                }
                else if (OverrideFontSize != null)
                {
                    OverrideFontSize = null;
                }

                var dims = this.GetNoteDimensions();

                if (dims == null)
                {
                    return;
                }

                double noteWidth = dims.Item1;
                double noteHeight = dims.Item2;
                double textWidth = dims.Item3;

                if (SelectedProduct == null)
                {
                    // this Annotation is not linked to a product..

                    if (Data.X < 0)
                    {
                        Data.X = 0;
                    }
                    else if (Data.X > 1)
                    {
                        Data.X = 1;
                    }

                    if (Data.Y < 0)
                    {
                        Data.Y = 0;
                    }
                    else if (Data.Y > 1)
                    {
                        Data.Y = 1;
                    }

                    // Converts the fractions to pixels. For example, with PlotLeft 50, PlotWidth
                    // 600 and X 0.5, the result is x = 350.
                    double x = this.FlexChartControl.PlotLeft + (Data.X * this.FlexChartControl.PlotWidth);
                    double y = this.FlexChartControl.PlotTop + (Data.Y * this.FlexChartControl.PlotHeight);

                    // Shifts the note by half the text width for left and right alignment.
                    // RepositionNote applies the opposite shift, so a saved position round-trips.
                    if (textWidth > 0)
                    {
                        // the parent border is larger than the text box if we have a width set..

                        if (Alignment == TextAlignment.Left)
                        {
                            x += textWidth / 2;
                        }
                        else if (Alignment == TextAlignment.Right)
                        {
                            x -= textWidth / 2;
                        }
                    }

                    AdjustToAlignmentAndPointer(ref x, ref y, textWidth, noteWidth, noteHeight);
                    AdjustToPlotBounds(ref x, ref y, noteWidth, noteHeight);

                    // adjust the Annotation.Location property..

                    Annotation.Location = new _Point(x, y);
                }
                else
                {
                    // this Annotation is linked to a product so we need to
                    // convert the X and Y whole coordinates to data coordinates..

                    double productDataX = Data.X;
                    double productDataY = Data.Y;

                    if (PRIVARA.Graphics.GraphManager.ActiveGraph != null &&
                        PRIVARA.Graphics.GraphManager.ActiveGraph.GraphStyle != GraphStyleEnum.spaghettiPlot &&
                        PRIVARA.Graphics.GraphManager.ActiveGraph is GraphViewModel)
                    {
                        // A stored XAxisDate replaces Data.X only when it is later than
                        // CurrentUser.DefaultDate and maps to a position on the active segment
                        // graph. This lets the note stay on its date when the x-axis range
                        // changes.
                        if (Data.XAxisDate != null && Data.XAxisDate.Value > CurrentUser.DefaultDate)
                        {
                            var xAxisPosition = AnnotationData.GetXPositionFromDate(PRIVARA.Graphics.GraphManager.ActiveGraph, SelectedProduct as GraphProductViewModel, Data.XAxisDate);

                            if (xAxisPosition != null)
                            {
                                // the XAxisDate is present on the current product graph
                                // so we use this new value..

                                productDataX = xAxisPosition.Value;
                            }
                        }
                    }

                    // Negative data X is clamped to 0 before conversion to pixels.
                    if (productDataX < 0)
                    {
                        productDataX = 0;
                    }

                    var productLocation = Annotation.Location;
                    // A non-positive YConversionFactor is treated as 1, so the stored Y is never
                    // zeroed or negated by the scaling.
                    double yConversionFactor = SelectedProduct.YConversionFactor > 0 ? SelectedProduct.YConversionFactor : 1d;

                    // get the pixel point on the graph..

                    Point? productPoint = this.FlexChartControl.DataToPoint(new Point(productDataX, productDataY * yConversionFactor), SelectedProduct);

                    if (productPoint == null)
                    {
                        return;
                    }

                    double x = productPoint.Value.X;
                    double y = productPoint.Value.Y;

                    // This is a one-time conversion. Data.UpdateLegacyPosition is cleared and the
                    // stored X/Y are rewritten only when the converted data point has positive X
                    // and Y; otherwise the shifted pixels are used for this pass and the
                    // conversion is attempted again on the next update.
                    if (Data.UpdateLegacyPosition && noteHeight > 0)
                    {
                        // this code exists to facillitate PHDWin phddata/graph/cl.grf file notes
                        // converting them from the legacy x,y (inches) coordinates to the
                        // greaph map tracking (left/bottom) coordinates, in order to emulate
                        // POR and note locations as close as possible to one another..

                        x += 12;
                        y -= noteHeight / 2;
                        y += 26;

                        var dataPoint = this.FlexChartControl.PointToData(new Point(x, y), SelectedProduct);

                        if (dataPoint != null && dataPoint.Value.X > 0 && dataPoint.Value.Y > 0)
                        {
                            Data.UpdateLegacyPosition = false;
                            Data.X = dataPoint.Value.X;
                            Data.Y = dataPoint.Value.Y;
                        }
                    }

                    AdjustToProductAlignmentAndPointer(ref x, ref y, noteWidth, noteHeight);

                    // check if the location is beyond the graph edges..

                    hideNote = this.PreflightProductNotePosition(ref x, ref y, noteWidth, noteHeight,
                                        repositioning || Mouse.LeftButton == MouseButtonState.Pressed);

                    // No clip is computed while repositioning, so a note being dragged is drawn in
                    // full.
                    if (!hideNote && !repositioning)
                    {
                        // The clip rectangle is built around the note centre, using the measured
                        // noteWidth and the view's actual rendered height rather than the computed
                        // noteHeight.
                        clip = this.ClipToPlotBounds(
                                x - (noteWidth / 2),
                                y - (this.View.ActualHeight / 2),
                                noteWidth,
                                this.View.ActualHeight);
                    }

                    // adjust the Annotation.Location property..

                    productLocation.X = x;
                    productLocation.Y = y;

                    Annotation.Location = productLocation;
                }
            }
            catch
            {
                // Any exception during positioning is swallowed. The note keeps its previous
                // Annotation.Location, and the finally block still updates the clip and opacity.
                return;
            }
            finally
            {
            	// The finally block always runs, including on the early returns and on the
            	// swallowed exception. A failure therefore still resets the clip to null and the
            	// opacity to visible, unless hideNote was already set.
            	View.Clip = clip;
            	double opacity = hideNote ? 0d : 1d;

            	if (View.Opacity != opacity)
            	{
            	    View.Opacity = opacity;
            	}
            }
        }

        /// <summary>
        /// Calculate the dimensions of the note based on the position
        /// and the length of the graph.
        /// </summary>
        /// <returns>The sucessfully calculated dimensions.</returns>
        private Tuple<double, double, double> GetNoteDimensions()
        {
            if (this.FlexChartControl == null)
            {
                return null;
            }

            // Pointer and inner border margins that sum to a negative value count as 0, so they
            // never shrink the measured width.
            double outerMargins = Math.Max(0, OuterPointerMargin.Left + OuterPointerMargin.Right + InnerBorderMargin.Left + InnerBorderMargin.Right);
            double? textWidth;

            double? noteWidth = Data.Width;
            double? noteHeight = Data.Height;

            double paddingX = outerMargins + PaddingThickness.Left + PaddingThickness.Right;
            double paddingY = Math.Max(0, InnerBorderMargin.Top + InnerBorderMargin.Bottom)
                                + PaddingThickness.Top + PaddingThickness.Bottom;

            if (noteWidth != null)
            {
                // An explicit Data.Width fixes the text width at that width minus the horizontal
                // padding. With Data.Width 200 and paddingX 30, textWidth is 170.
                textWidth = noteWidth - paddingX;
            }
            else
            {
                textWidth = null;
            }

            // Text is measured only when a dimension is missing. Measured sizes are raised to the
            // view's MinWidth and MinHeight, but textWidth keeps the unclamped measured width.
            if (noteWidth == null || noteHeight == null)
            {
                Size size = this.FlexChartControl.GetTextWidthHeight(
                    this.NoteText,
                    this.FlexChartControl.DefaultNoteTypeface,
                    this.FontSize,
                    this.FontWeight,
                    this.FontStyle
                );

                if (textWidth == null)
                {
                    textWidth = size.Width;
                }

                if (View != null)
                {
                    if (size.Width < View.MinWidth)
                    {
                        size.Width = View.MinWidth;
                    }

                    if (size.Height < View.MinHeight)
                    {
                        size.Height = View.MinHeight;
                    }
                }

                if (noteWidth == null)
                {
                    noteWidth = size.Width + paddingX;
                }

                if (noteHeight == null)
                {
                    noteHeight = size.Height + paddingY;
                }
            }

            // Returns null only if some dimension is still unset. Every caller treats null as
            // "skip positioning".
            if (noteWidth != null && noteHeight != null && textWidth != null)
            {
                return new Tuple<double, double, double>(noteWidth.Value, noteHeight.Value, textWidth.Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Update the location of watermarks.
        /// </summary>
        public void UpdateWatermarkLocation()
        {
            if (!(View is WatermarkControl))
            {
                // only watermark controls should be using this method..

                return;
            }

            bool hideWatermark = true;

            // refresh the dimensions ..

            double x = this.FlexChartControl.PlotLeft;
            // Reserves 22 pixels for each left or right product axis that is absent from the
            // current count compared with the maximum count. The watermark therefore spans the
            // same area as when all axes are shown.
            double temp = (this.FlexChartControl.LeftProductsCountMax - this.FlexChartControl.LeftProductsCount) * 22;
            x += temp;
            double x2 = this.FlexChartControl.PlotRight;
            temp = (this.FlexChartControl.RightProductsCountMax - this.FlexChartControl.RightProductsCount) * 22;
            x2 -= temp;
            double y = this.FlexChartControl.PlotTop;
            double y2 = this.FlexChartControl.PlotBottom;
            // Reserves 44 pixels at the bottom, less any bottom plot margin that already exists.
            // If the margin is 44 or more, nothing further is removed.
            double extraY2 = 44;

            if (!double.IsNaN(this.FlexChartControl.PlotMargin.Bottom))
            {
                extraY2 -= this.FlexChartControl.PlotMargin.Bottom;
            }

            if (extraY2 > 0)
            {
                y2 -= extraY2;
            }

            double w = x2 - x;
            double h = y2 - y;

            // The watermark is shown only if the remaining area is wider than 60 and taller than
            // 20 pixels; otherwise it stays hidden at its last size.
            if (w > 60 && h > 20)
            {
                // enough space to show the watermark..

                hideWatermark = false;
                Width = w;
                Height = h;
                // The location is the centre of the reserved area, which implies that
                // Annotation.Location is treated as the note centre.
                Annotation.Location = new _Point(x + (w / 2), y + (h / 2));
            }

            double opacity = hideWatermark ? 0d : 1d;

            if (View.Opacity != opacity)
            {
                View.Opacity = opacity;
            }
        }
        #endregion methods

        #region delete note..

        /// <summary>
        /// Delete the note represented by this view model.
        /// </summary>
        private void DeleteNote()
        {
            if (CanEditNote())
            {
                // The command is guarded by the same check, so Data.NoteId is non-null here.
                GraphManager.DeleteNote(Data.NoteId.Value);
            }
        }

        #endregion delete note..

        #region edit note..

        /// <summary>
        /// Determines whether the edit note attributes dialog can be displayed.
        /// </summary>
        /// <returns>True if the dialog can be displayed.</returns>
        private bool CanEditNote()
        {
            return Data != null && Data.NoteId != null && !IsWatermark;
        }

        /// <summary>
        /// Executes the the edit note attributes dialog.
        /// </summary>
        private void EditNote()
        {
            if (CanEditNote())
            {
                GraphManager.EditNote(Data.NoteId.Value);
            }
        }

        #endregion edit note..

        #region data and properties..

        /// <summary>
        /// Called when the Annotation data object has changed for this note.
        /// </summary>
        /// <param name="refreshChart">Whether it is necessary to refresh the chart as well.</param>
        public void OnDataChanged(bool refreshChart = true)
        {
            RefreshSelectedProduct();
            this.AssignDataToControl();
            RefreshGraphAnnotation(false, refreshChart);
        }

        /// <summary>
        /// Refresh the note.
        /// </summary>
        public void Refresh()
        {
            OnDataChanged();
        }

        /// <summary>
        /// Save any changes to the note.
        /// </summary>
        public void SaveNoteChanges()
        {
            // Watermarks are never saved, and nothing is saved without an active graph.
            if (!IsWatermark && GraphManager.ActiveGraph != null)
            {
                GraphManager.ActiveGraph.GraphData.SaveGraphAnnotation(Data);
                GraphManager.IsDirty = true;
            }
        }

        /// <summary>
        /// Called when AnnotationControl view is entering the EditMode in the FlexChartControl.
        /// </summary>
        public void AnnotationIsInEditMode()
        {
            this.FlexChartControl.AnnotationIsInEditMode(this.View);
        }

        #endregion data and properties..

        #region location..

        /// <summary>
        /// Check the passed values, adjust the annotation's visibility,
        /// determine if any notification is needed.
        /// </summary>
        /// <param name="x">The note's graph coordinate X which represents the text</param>
        /// <param name="y">The note's graph coordinate Y which represents the text</param>
        /// <param name="noteWidth">The note's width coordinate.</param>
        /// <param name="noteHeight">The note's height coordinate.</param>
        /// <param name="repositioning">Are we repositioning the product note</param>
        /// <returns>Indicates whether the Annotation should remain visible based on its position.</returns>
        private bool PreflightProductNotePosition(ref double x, ref double y, double noteWidth, double noteHeight, bool repositioning)
        {
            bool hideNote = false;

            // The note is hidden vertically only when it lies more than a full note height beyond
            // the top or bottom edge. Partial overlaps are left for clipping.
            if (y + noteHeight < this.FlexChartControl.PlotTop || y - noteHeight > this.FlexChartControl.PlotBottom)
            {
                // the Annotation is outside of the graph to the top or bottom

                if (!repositioning)
                {
                    hideNote = true;
                }
            }
            else
            {
                // The horizontal checks use the width without the pointer margins, while the
                // vertical test above uses the full noteHeight on both sides.
                noteWidth -= OuterPointerMargin.Left + OuterPointerMargin.Right;
                double offsetX = noteWidth / 2;

                if (repositioning)
                {
                    // when repositioning, allow the note to be positioned either
                    // partially or entirely on the plot area without restriction..

                    if (x - offsetX < this.FlexChartControl.PlotLeft)
                    {
                        x = this.FlexChartControl.PlotLeft + offsetX;
                    }
                    else if (x + offsetX > this.FlexChartControl.PlotRight)
                    {
                        x = this.FlexChartControl.PlotRight - offsetX;
                    }
                }
                else
                {
                    switch (Alignment)
                    {
                        // For left-aligned notes, x is tested against the note's left edge. For
                        // right-aligned notes it is tested against the right edge. For centred
                        // notes, half the width is used on each side.
                        case TextAlignment.Left:
                            if (x + noteWidth < this.FlexChartControl.PlotLeft)
                            {
                                // the annotation is outside of the graph to the left

                                hideNote = true;
                            }
                            else if (x > this.FlexChartControl.PlotRight)
                            {
                                // the annotation is outside of the graph to the right

                                hideNote = true;
                            }
                            break;

                        case TextAlignment.Right:
                            if (x < this.FlexChartControl.PlotLeft)
                            {
                                // the annotation is outside of the graph to the left

                                hideNote = true;
                            }
                            else if (x - noteWidth > this.FlexChartControl.PlotRight)
                            {
                                // the annotation is outside of the graph to the right

                                hideNote = true;
                            }
                            break;

                        default:
                            if (x + offsetX < this.FlexChartControl.PlotLeft)
                            {
                                // the annotation is outside of the graph to the left

                                hideNote = true;
                            }
                            else if (x - offsetX > this.FlexChartControl.PlotRight)
                            {
                                // the annotation is outside of the graph to the right

                                hideNote = true;
                            }
                            break;
                    }
                }
            }

            return hideNote;
        }

        /// <summary>
        /// Computes a clip rectangle to trim the note to the plot bounds.
        /// </summary>
        /// <param name="x">The coordinate x of the Annotation.</param>
        /// <param name="y">The coordinate y of the Annotation.</param>
        /// <param name="width">The coordinate width of the Annotation.</param>
        /// <param name="height">The coordinate height of the Annotation.</param>
        /// <returns>The clip geometry.</returns>
        private Geometry ClipToPlotBounds(double x, double y, double width, double height)
        {
            double? clipX = null;
            double? clipY = null;
            double? clipWidth = null;
            double? clipHeight = null;

            // Only one horizontal edge is clipped; the right edge is checked first and wins if
            // both overflow. The clip coordinates are local to the note, with 0,0 at its top-left
            // corner.
            if (x + width > this.FlexChartControl.PlotRight)
            {
                clipX = 0;
                clipWidth = width - ((x + width) - this.FlexChartControl.PlotRight);
                clipY = 0;
                clipHeight = height;
            }
            else if (x < this.FlexChartControl.PlotLeft)
            {
                // The 2-pixel inset keeps the note's border from showing past the left plot edge.
                clipX = this.FlexChartControl.PlotLeft - x + 2;
                clipWidth = width - 2;
                clipY = 0;
                clipHeight = height;
            }

            if (y + height > this.FlexChartControl.PlotBottom)
            {
                if (clipX == null)
                {
                    clipX = 0d;
                }

                if (clipWidth == null)
                {
                    clipWidth = width;
                }

                clipY = 0;
                // Trims the overflow past the bottom edge plus 2 more pixels, for the same reason
                // as the left inset.
                clipHeight = height - ((y + height) - this.FlexChartControl.PlotBottom) - 2;
            }
            else if (y < this.FlexChartControl.PlotTop)
            {
                if (clipX == null)
                {
                    clipX = 0d;
                }

                if (clipWidth == null)
                {
                    clipWidth = width;
                }

                clipY = this.FlexChartControl.PlotTop - y;
                clipHeight = height;
            }

            // A clip with zero or negative size is dropped, and the note is left unclipped.
            if (clipX != null && clipY != null && clipWidth != null && clipHeight != null
                && clipWidth > 0 && clipHeight > 0)
            {
                return new RectangleGeometry(new Rect(clipX.Value, clipY.Value, clipWidth.Value, clipHeight.Value));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adjust the note's location so it doesn't stick out of the plot
        /// and is in alignment with the alignment property.
        /// </summary>
        /// <param name="x">The note's graph coordinate X.</param>
        /// <param name="y">The note's graph coordinate Y.</param>
        /// <param name="width">The note's coordinate width.</param>
        /// <param name="height">The note's coordinate height.</param>
        public void AdjustToPlotBounds(ref double x, ref double y, double width, double height)
        {
            double offset = 0;

            if (width > 0)
            {
                // Lets the note overhang each edge by 22 pixels. If the note is narrower than 44
                // pixels, the offset is negative and the note is pushed further inside.
                offset = (width / 2) - 22;
            }

            // Right is checked before left. A note wider than the plot therefore ends up pinned to
            // the left edge.
            if (x + offset > this.FlexChartControl.PlotRight)
            {
                x = this.FlexChartControl.PlotRight - offset;
            }

            if (x - offset < this.FlexChartControl.PlotLeft)
            {
                x = this.FlexChartControl.PlotLeft + offset;
            }

            if (height > 0)
            {
                offset = (height / 2) - 22;
            }
            else
            {
                offset = 0;
            }

            if (y + offset > this.FlexChartControl.PlotBottom)
            {
                y = this.FlexChartControl.PlotBottom - offset;
            }

            if (y - offset < this.FlexChartControl.PlotTop)
            {
                y = this.FlexChartControl.PlotTop + offset;
            }
        }

        /// <summary>
        /// Adjust the note's location to account for alignment and a knows pointer location.
        /// </summary>
        /// <param name="x">The note's graph coordinate <c>x</c> which represents the text</param>
        /// <param name="y">The note's graph coordinate <c>y</c> which represents the text</param>
        /// <param name="textWidth">The text's coordinate width.</param>
        /// <param name="noteWidth">The note's coordinate width.</param>
        /// <param name="noteHeight">The note's coordinate height.</param>
        public void AdjustToAlignmentAndPointer(ref double x, ref double y, double textWidth, double noteWidth, double noteHeight)
        {
            switch (Pointer)
            {
                case AnnotationDataPointer.Left:
                    // When a fixed width is wider than the text, x is shifted by half the
                    // difference. This lines the pointer up with the text rather than the border.
                    if (textWidth > 0 && noteWidth > textWidth)
                    {
                        x = x + ((noteWidth - textWidth) / 2);
                    }
                    break;

                case AnnotationDataPointer.TopLeft:
                case AnnotationDataPointer.BottomLeft:
                    if (textWidth > 0 && noteWidth > textWidth)
                    {
                        x = x + ((noteWidth - textWidth) / 2);
                    }

                    // Non-standard themes move corner pointers a further 29 pixels outward
                    // horizontally.
                    if (Theme != GraphNoteThemeEnum.Standard)
                    {
                        x -= 29;
                    }
                    break;

                case AnnotationDataPointer.Right:
                    if (textWidth > 0 && noteWidth > textWidth)
                    {
                        x = x - ((noteWidth - textWidth) / 2);
                    }
                    break;

                case AnnotationDataPointer.TopRight:
                case AnnotationDataPointer.BottomRight:
                    if (textWidth > 0 && noteWidth > textWidth)
                    {
                        x = x - ((noteWidth - textWidth) / 2);
                    }

                    if (Theme != GraphNoteThemeEnum.Standard)
                    {
                        x += 29;
                    }
                    break;
            }

            // The vertical adjustment depends only on the pointer, so Left and Right pointers
            // leave y unchanged.
            switch (Pointer)
            {
                case AnnotationDataPointer.Top:
                    y = y + ((noteHeight / 2) - 4);

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        y -= 7;
                    }
                    break;

                case AnnotationDataPointer.TopLeft:
                case AnnotationDataPointer.TopRight:
                    y += (noteHeight / 2) - 4;

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        y -= 9;
                    }
                    break;

                case AnnotationDataPointer.BottomLeft:
                case AnnotationDataPointer.Bottom:
                case AnnotationDataPointer.BottomRight:
                    y -= (noteHeight / 2) - 4;

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        y += 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adjust the note's location to account for product linking,
        /// alignment, and a knows pointer location.
        /// </summary>
        /// <param name="x">The note's graph coordinate X which represents the text</param>
        /// <param name="y">The note's graph coordinate Y which represents the text</param>
        /// <param name="noteWidth">The note's coordinate width.</param>
        /// <param name="noteHeight">The note's coordinate height.</param>
        public void AdjustToProductAlignmentAndPointer(ref double x, ref double y, double noteWidth, double noteHeight)
        {
            AdjustXCoordinateToProductAlignmentAndPointer(ref x, noteWidth);
            AdjustYCoordinateToProductAlignmentAndPointer(ref y, noteHeight);
        }

        /// <summary>
        /// Adjust the note's <c>x-axis</c> location to account for product linkin,
        /// alignment, and a knows pointer location.
        /// </summary>
        /// <param name="x">The note's graph coordinate X which represents the text</param>
        /// <param name="noteWidth">The note's coordinate width.</param>
        public void AdjustXCoordinateToProductAlignmentAndPointer(ref double x, double noteWidth)
        {
            TextAlignment? alignment = null;
            double? offset = null;

            switch (Pointer)
            {
                case AnnotationDataPointer.Left:
                    alignment = TextAlignment.Left;

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        offset = -5;
                    }
                    break;

                case AnnotationDataPointer.TopLeft:
                case AnnotationDataPointer.BottomLeft:
                    alignment = TextAlignment.Left;

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        offset = Pointer == AnnotationDataPointer.TopLeft ? -11 : -14;
                    }
                    else
                    {
                        offset = -31;
                    }
                    break;

                case AnnotationDataPointer.Right:
                    alignment = TextAlignment.Right;

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        offset = 7;
                    }
                    break;

                case AnnotationDataPointer.TopRight:
                case AnnotationDataPointer.BottomRight:
                    alignment = TextAlignment.Right;

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        offset = Pointer == AnnotationDataPointer.TopRight ? 9 : 14;
                    }
                    else
                    {
                        offset = 29;
                    }
                    break;

                // A pointer that has no horizontal side falls back to the note's own text
                // alignment and receives no extra offset.
                default:
                    alignment = Alignment;
                    break;
            }

            if (alignment != null)
            {
                switch (alignment.Value)
                {
                    case TextAlignment.Left:
                        x += noteWidth / 2;
                        break;

                    case TextAlignment.Right:
                        x -= noteWidth / 2;
                        break;
                }
            }

            if (offset != null)
            {
                x += offset.Value;
            }
        }

        /// <summary>
        /// Adjust the note's <c>y-axis</c> location to account for product linking,
        /// alignment, and a knows pointer location.
        /// </summary>
        /// <param name="y">The note's graph coordinate Y which represents the text</param>
        /// <param name="noteHeight">The note's coordinate height.</param>
        /// <param name="inverse">Flag to indicate whether to inverse the operation.</param>
        public void AdjustYCoordinateToProductAlignmentAndPointer(ref double y, double noteHeight, bool inverse = false)
        {
            double offset = 0;

            switch (Pointer)
            {
                case AnnotationDataPointer.Top:
                    if (inverse)
                    {
                        y -= (noteHeight / 2) - 4;
                    }
                    else
                    {
                        y += (noteHeight / 2) - 4;
                    }

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        // The pixel offsets depend on the font size in bands: below 20, from 20 up
                        // to just under 30, and 30 or more. Changing OverrideFontSize therefore
                        // moves the note.
                        offset = FontSize < 20 ? 14 : FontSize >= 30 ? 1 : 7;

                        if (inverse)
                        {
                            y += offset;
                        }
                        else
                        {
                            y -= offset;
                        }
                    }
                    else
                    {
                        offset = FontSize < 20 ? 6 : FontSize >= 30 ? -9 : 0;

                        if (inverse)
                        {
                            y += offset;
                        }
                        else
                        {
                            y -= offset;
                        }
                    }
                    break;

                case AnnotationDataPointer.TopLeft:
                case AnnotationDataPointer.TopRight:
                    if (inverse)
                    {
                        y -= (noteHeight / 2) - 4;
                    }
                    else
                    {
                        y += (noteHeight / 2) - 4;
                    }

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        offset = FontSize < 20 ? 16 : 4;
                    }
                    else
                    {
                        offset = FontSize < 20 ? 4 : -8;
                    }

                    if (inverse)
                    {
                        y += offset;
                    }
                    else
                    {
                        y -= offset;
                    }
                    break;

                case AnnotationDataPointer.BottomLeft:
                case AnnotationDataPointer.Bottom:
                case AnnotationDataPointer.BottomRight:
                    if (inverse)
                    {
                        y += (noteHeight / 2) - 8;
                    }
                    else
                    {
                        y -= (noteHeight / 2) - 8;
                    }

                    if (Theme == GraphNoteThemeEnum.Standard)
                    {
                        if (FontSize < 20)
                        {
                            offset = Pointer == AnnotationDataPointer.BottomLeft ? 11 : 6;
                        }
                        else
                        {
                            offset = Pointer == AnnotationDataPointer.BottomLeft ? 0 : -6;
                        }

                        if (inverse)
                        {
                            y -= offset;
                        }
                        else
                        {
                            y += offset;
                        }
                    }
                    else
                    {
                        // Non-standard bottom pointers move 12 pixels only when the font size is
                        // above 20; a size of exactly 20 gets no shift.
                        if (FontSize > 20)
                        {
                            if (inverse)
                            {
                                y += 12;
                            }
                            else
                            {
                                y -= 12;
                            }
                        }
                    }
                    break;
            }
        }

        #endregion location..

        #region dragging and repositioning..

        /// <summary>
        /// Reposition the annotation.
        /// </summary>
        /// <param name="mouseAction">The current mouse action.</param>
        /// <param name="isOffset">Flag indicating whether the mouse location (<c>X</c> and <c>Y</c>) coordinates are an offset
        /// based on the original location of the annotation.</param>
        public void RepositionNote(FlexChartControl.MouseAction mouseAction, bool isOffset = false)
        {
            double x = mouseAction.X;
            double y = mouseAction.Y;

            // An offset is added to the current location only when that location is positive on
            // both axes. Otherwise the mouse values are treated as absolute.
            if (isOffset && Annotation.Location.X > 0 && Annotation.Location.Y > 0)
            {
                x += Annotation.Location.X;
                y += Annotation.Location.Y;
            }

            RefreshSelectedProduct();
            var dims = this.GetNoteDimensions();
            if (dims == null)
            {
                return;
            }

            double noteWidth = dims.Item1;
            double noteHeight = dims.Item2;
            double textWidth = dims.Item3;

            // Bounds are applied in pixels before conversion. Product-linked notes therefore store
            // a data point whose pixel position is inside the plot.
            this.AdjustToPlotBounds(ref x, ref y, noteWidth, noteHeight);

            if (SelectedProduct == null)
            {
                // no associated product so our annotation coordinates will
                // need to be whole numbers converted from the pixel location..

                if (textWidth > 0)
                {
                    // the parent border is larger than the text box if we have a width set..

                    if (Alignment == TextAlignment.Left)
                    {
                        x -= textWidth / 2;
                    }
                    else if (Alignment == TextAlignment.Right)
                    {
                        x += textWidth / 2;
                    }
                }

                // Turns pixels into 0..1 plot fractions, the inverse of the mapping in
                // UpdateProductNoteLocation. For example, with PlotLeft 50, PlotWidth 600 and x
                // 350, the fraction is 0.5.
                x -= this.FlexChartControl.PlotLeft;
                y -= this.FlexChartControl.PlotTop;

                if (x < 0)
                {
                    x = 0;
                }

                if (y < 0)
                {
                    y = 0;
                }

                x /= this.FlexChartControl.PlotWidth;
                y /= this.FlexChartControl.PlotHeight;

                if (x > 1)
                {
                    x = 1;
                }

                if (y > 1)
                {
                    y = 1;
                }

                Data.X = x;
                Data.Y = y;
            }
            else if (mouseAction.UseProduct(this.SelectedProduct))
            {
                // notes associated to a product are relative to the product's
                // Y axis so we need to convert the pixels to whole numbers
                // then convert the numbers to product data; the note is only
                // repositioned while the mouse is over its own product..

                if (textWidth > 0)
                {
                    // the parent border is larger than the text box if we have a width set..

                    if (Alignment == TextAlignment.Left)
                    {
                        x -= textWidth / 2;
                    }
                    else if (Alignment == TextAlignment.Right)
                    {
                        x += textWidth / 2;
                    }
                }
                

                var tuple = this.DataPointFromMouseLocation(mouseAction, x, y);

                if (tuple.Item1 != null)
                {
                    Data.X = tuple.Item1.Value;

                    // determine the XAxisDate..

                    var dateFound = AnnotationData.GetDateFromXPosition(PRIVARA.Graphics.GraphManager.ActiveGraph, this.SelectedProduct as GraphProductViewModel, Data.X);

                    if (dateFound != null)
                    {
                        Data.XAxisDate = dateFound.Value;
                    }
                    else
                    {
                        Data.XAxisDate = null;
                    }
                }

                if (tuple.Item2 != null)
                {
                    // On a log y-axis, the data value is divided by the conversion factor because
                    // the location update multiplies Data.Y by that factor.
                    if (SelectedProduct.IsYAxisLog == true)
                    {
                        Data.Y = (tuple.Item2.Value / SelectedProduct.YConversionFactor);
                    }
                    else
                    {
                        Data.Y = tuple.Item2.Value;
                    }
                }

                if (Data.UpdateLegacyPosition)
                {
                    Data.UpdateLegacyPosition = false;
                }
            }

            RefreshGraphAnnotation(true, true);
            GraphManager.IsDirty = true;
        }

        /// <summary>
        /// Drag the Annotation by <paramref name="mouseDownPoint"/> to <paramref name="mouseAction"/>.
        /// </summary>
        /// <param name="mouseAction">The current mouse action.</param>
        /// <param name="mouseDownPoint">The pixel position the drag originated from.</param>
        /// <param name="mouseDownXData">The <c>x-axis</c> data position.</param>
        /// <param name="mouseDownYData">The <c>y-axis</c> data position.</param>
        /// <param name="mouseDownStartDate">The start date at the time of the mouse down event.</param>
        /// <param name="hOffset">The horizontal offset.</param>
        /// <param name="vOffset">The vertical offset.</param>
        /// <param name="isOffset">Flag indicating whether the mouse location (<c>X</c> and <c>Y</c>) coordinates are an offset
        /// based on the original location of the annotation.</param>
        public void DragNote(
            FlexChartControl.MouseAction mouseAction, 
            Point mouseDownPoint, 
            double mouseDownXData, 
            double mouseDownYData, 
            DateTime? mouseDownStartDate, 
            double hOffset, 
            double vOffset, 
            bool isOffset = false)
        {
            if (SelectedProduct == null)
            {
                // Unlinked notes move by the change in plot fraction since mouse-down, added to
                // the clamped fraction recorded at mouse-down. For example, a 60-pixel move on a
                // 600-pixel plot adds 0.1.
                double startWidthPercentage = mouseDownPoint.X / this.FlexChartControl.PlotWidth;
                double widthOffsetPercentage = (mouseAction.X / this.FlexChartControl.PlotWidth) - startWidthPercentage;
                double startHeightPercentage = mouseDownPoint.Y / this.FlexChartControl.PlotHeight;
                double heightOffsetPercentage = (mouseAction.Y / this.FlexChartControl.PlotHeight) - startHeightPercentage;

                if (mouseDownXData < 0)
                {
                    mouseDownXData = 0;
                }
                else if (mouseDownXData > 1)
                {
                    mouseDownXData = 1;
                }

                if (mouseDownYData < 0)
                {
                    mouseDownYData = 0;
                }
                else if (mouseDownYData > 1)
                {
                    mouseDownYData = 1;
                }

                double x = mouseDownXData + widthOffsetPercentage;
                double y = mouseDownYData + heightOffsetPercentage;

                if (x < 0)
                {
                    x = 0;
                }

                if (y < 0)
                {
                    y = 0;
                }

                if (x > 1)
                {
                    x = 1;
                }

                if (y > 1)
                {
                    y = 1;
                }

                Data.X = x;
                Data.Y = y;
            }
            else if (mouseAction.UseProduct(this.SelectedProduct))
            {
                // notes associated to a product are relative to the product's
                // Y axis so we need to convert the pixels to whole numbers
                // then convert the numbers to product data; the note is only
                // dragged while the mouse is over its own product..

                double? xStartPosition = null;

                if (mouseDownStartDate != null)
                {
                    // determine the x-axis coordinate based on the mouseDownStartDate..

                    xStartPosition = AnnotationData.GetXPositionFromDate(PRIVARA.Graphics.GraphManager.ActiveGraph, this.SelectedProduct as GraphProductViewModel, mouseDownStartDate);
                }

                if (xStartPosition == null)
                {
                    xStartPosition = mouseDownXData;
                }

                double deltaX = -1;

                // On a log x-axis, the start position is shifted in double units by the pixel
                // distance and then converted back, rather than converting two mouse pixels.
                if (PRIVARA.Graphics.GraphManager.ActiveGraph.IsXAxisLog())
                {
                    // for log scale times we need to convert the value back to a double and perform an x-axis
                    // comparison rather than comparing the mouse down X position to the current X position
                    // since a logarthimic x-axis does through position remapping and will yield inaccurate results..

                    var doubleStartPosition = mouseAction.XAxisDataToDouble(mouseDownXData);

                    if (doubleStartPosition == null)
                    {
                        return;
                    }

                    double xChange = mouseAction.X - mouseDownPoint.X;
                    double doubleNewStartPosition = doubleStartPosition.Value + xChange;

                    var tempTuple = this.DataPointFromMouseLocation(mouseAction, doubleNewStartPosition, 1);
                    if (tempTuple.Item1 == null)
                    {
                        return;
                    }

                    deltaX = tempTuple.Item1.Value;
                }
                else
                {
                    // convert the mouse points to data points to determine the x and y delta..

                    var tupleMouseDown = this.DataPointFromMouseLocation(mouseAction, mouseDownPoint.X, mouseDownPoint.Y);
                    var tupleMouseUp = this.DataPointFromMouseLocation(mouseAction, mouseAction.X, mouseAction.Y);

                    if (xStartPosition == null || tupleMouseUp.Item1 == null || tupleMouseDown.Item1 == null)
                    {
                        return;
                    }

                    double xDelta = tupleMouseUp.Item1.Value - tupleMouseDown.Item1.Value;
                    deltaX = xStartPosition.Value + xDelta;
                }

                // A negative x, or the -1 sentinel left when no value was computed, cancels the
                // drag update entirely.
                if (deltaX < 0)
                {
                    return;
                }

                double y = mouseAction.Y;

                this.RefreshSelectedProduct();

                // determine the XAxisDate..

                var dateFound = AnnotationData.GetDateFromXPosition(PRIVARA.Graphics.GraphManager.ActiveGraph, this.SelectedProduct as GraphProductViewModel, deltaX);

                Data.X = deltaX;

                if (dateFound != null)
                {
                    Data.XAxisDate = dateFound.Value;
                }
                else
                {
                    Data.XAxisDate = null;
                }

                // determine the data point for the ending y-axis value..

                deltaX = this.Annotation.Location.X + hOffset;

                var dims = this.GetNoteDimensions();
                if (dims != null)
                {
                    // The pointer's vertical shift is reversed first, so the stored Y refers to
                    // the anchored data point and not the mouse position.
                    this.AdjustYCoordinateToProductAlignmentAndPointer(ref y, dims.Item2, true);
                }

                var tuple = this.DataPointFromMouseLocation(mouseAction, deltaX, y);

                if (tuple.Item2 != null)
                {
                    if (SelectedProduct.IsYAxisLog == true)
                    {
                        Data.Y = (tuple.Item2.Value / SelectedProduct.YConversionFactor);
                    }
                    else
                    {
                        Data.Y = tuple.Item2.Value;
                    }
                }
            }

            if (Data.UpdateLegacyPosition)
            {
                Data.UpdateLegacyPosition = false;
            }

            RefreshGraphAnnotation(true, true);
            GraphManager.IsDirty = true;
        }

        /// <summary>
        /// Get the corresponding <c>x-axis</c> and <c>y-axis</c> double values
        /// for the given mouse action.
        /// </summary>
        /// <param name="mouseAction">The mouse action.</param>
        /// <param name="x">The <c>x-axis</c> value.</param>
        /// <param name="y">The <c>y-axis</c> value.</param>
        /// <returns>The <c>(x,y)</c> values.</returns>
        private (double?, double?) DataPointFromMouseLocation(FlexChartControl.MouseAction mouseAction, double x, double y)
        {
            double? doubleValueX = null;
            double? doubleValueY = null;

            var boundingRect = this.FlexChartControl.PlotArea;

            if (boundingRect != null)
            {
                // On a linear axis, x is mapped by linear interpolation across the plot. For
                // example, with PlotLeft 50, width 600, XAxisMin 0, XAxisMax 120 and x 350, the
                // result is 60.
                if (this.FlexChartControl.IsXAxisLog == false)
                {
                    // get the double value of the X-Axis..

                    var width = boundingRect.Value.Width;
                    var differenceX = x - this.FlexChartControl.PlotLeft;
                    var xAxisWidth = this.FlexChartControl.XAxisMax - this.FlexChartControl.XAxisMin;

                    if (width > 0 && xAxisWidth > 0)
                    {
                        doubleValueX = this.FlexChartControl.XAxisMin + (differenceX * xAxisWidth / width);
                    }
                }

                if (this.SelectedProduct != null && this.SelectedProduct.IsYAxisLog == false)
                {
                    // get the double value of the Y-Axis..

                    var height = boundingRect.Value.Height;
                    var differenceY = y - this.FlexChartControl.PlotTop;
                    var yAxisHeight = this.SelectedProduct.MaxY - this.SelectedProduct.MinY;

                    if (height > 0 && yAxisHeight > 0)
                    {
                        // The y-axis runs from MaxY at the top down to MinY at the bottom, so the
                        // pixel offset is subtracted from MaxY.
                        doubleValueY = this.SelectedProduct.MaxY - (differenceY * yAxisHeight / height);
                    }
                }
            }

            // Log axes, and zero or negative widths or ranges, fall back to the mouse action's own
            // conversion.
            if (doubleValueX == null)
            {
                doubleValueX = mouseAction.XAxisDoubleToData(x);
            }

            if (doubleValueY == null)
            {
                doubleValueY = mouseAction.YAxisDoubleToData(y);
            }

            return (doubleValueX, doubleValueY);
        }

        #endregion
    }
}
