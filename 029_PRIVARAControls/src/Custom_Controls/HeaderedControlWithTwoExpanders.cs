/*
 * Adds a second collapsible, resizable side pane next to the one from
 * HeaderedControlWithSideExpander, and keeps each pane in step with its grid column.
 * OnApplyTemplate finds the named template parts and caches the first two columns of
 * PART_MainLayout as the pane columns. It also wires the mouse, size and layout events. The first
 * pane is driven by OnSidePaneSizeChanged, OnExpanded and OnCollapsed, which keep its last width
 * in _lastSetSidePaneWidth. The second pane is reconciled on each layout pass by
 * MainLayoutOnLayoutUpdated, which moves its column toward being 10 pixels wider than the pane and
 * records widths for the next pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.Custom_Controls
{
    [TemplatePart(Name = "PART_MainLayout", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_SidePane", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_SecondSidePane", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_CollapsedTitle", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_SecondCollapsedTitle", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_Splitter", Type = typeof(GridSplitter))]
    [TemplatePart(Name = "PART_SecondSplitter", Type = typeof(GridSplitter))]
    [TemplatePart(Name = "PART_CollapsedSidePane", Type = typeof(Border))]
    [TemplatePart(Name = "PART_SecondCollapsedSidePane", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ExpandedToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_SecondExpandedToggle", Type = typeof(ToggleButton))]
    public class HeaderedControlWithTwoExpanders : HeaderedControlWithSideExpander
    {
        public static readonly DependencyProperty SecondColumnWidthProperty;
        public static readonly DependencyProperty IsSecondExpandedProperty;
        public static readonly DependencyProperty SecondSidePaneHeaderProperty;
        public static readonly DependencyProperty SecondSidePaneHeaderTextProperty;
        public static readonly DependencyProperty SecondSidePaneContentProperty;
        public static readonly DependencyProperty SecondSidePaneDefaultWidthProperty;
        public static readonly DependencyProperty SecondSidePaneMaxWidthProperty;
        public static readonly DependencyProperty SecondSidePaneHeaderPaddingProperty;
        public static readonly DependencyProperty SecondSidePaneBorderThicknessProperty;
        /// <summary>
        /// Actual widths of the second pane and of its column from an earlier layout pass.
        /// MainLayoutOnLayoutUpdated compares against them to tell whether the column or the pane
        /// has changed since.
        /// </summary>
        private double _lastPaneWidth;
        private double _lastColumnWidth;
        /// <summary>
        /// Pixel width of a collapsed pane. This value plus 10, i.e. 42, is the threshold used
        /// throughout: narrower counts as collapsed, and remembered widths below it are not
        /// restored.
        /// </summary>
        private const double CollapsedSidePaneWidth = 32;

        /// <summary>
        /// Column holding the first pane. It is replaced by column 2 when the pane sits on the
        /// right.
        /// </summary>
        private ColumnDefinition _sidePaneColumn;
        private ColumnDefinition _secondsidePaneColumn;
        private Grid _secondsidePane;
        /// <summary>
        /// Width each pane returns to when expanded again. Null means no usable width is
        /// remembered, so the default is used.
        /// </summary>
        private double? _lastSetSidePaneWidth;
        private double? _lastSetSecondSidePaneWidth;

        /// <summary>
        /// Registers the second pane's dependency properties with their defaults, and keys the
        /// default style on this type so the style for this control applies.
        /// </summary>
        static HeaderedControlWithTwoExpanders()
        {
            SecondColumnWidthProperty = DependencyProperty.Register("SecondColumnWidth", typeof(int), typeof(HeaderedControlWithTwoExpanders),
                new UIPropertyMetadata(0));
            IsSecondExpandedProperty = DependencyProperty.Register("IsSecondExpanded", typeof(bool), typeof(HeaderedControlWithTwoExpanders),
                new UIPropertyMetadata(true));
            SecondSidePaneHeaderProperty = DependencyProperty.Register("SecondSidePaneHeader", typeof(object), typeof(HeaderedControlWithTwoExpanders),
                new UIPropertyMetadata(null));
            SecondSidePaneHeaderTextProperty = DependencyProperty.Register("SecondSidePaneHeaderText", typeof(string),
                typeof(HeaderedControlWithTwoExpanders), new UIPropertyMetadata(string.Empty));
            SecondSidePaneContentProperty = DependencyProperty.Register("SecondSidePaneContent", typeof(object), typeof(HeaderedControlWithTwoExpanders),
                new UIPropertyMetadata(null));
            SecondSidePaneDefaultWidthProperty = DependencyProperty.Register("SecondSidePaneDefaultWidth", typeof(double), typeof(HeaderedControlWithTwoExpanders),
                new UIPropertyMetadata(300.0));
            SecondSidePaneMaxWidthProperty = DependencyProperty.Register("SecondSidePaneMaxWidth", typeof(double), typeof(HeaderedControlWithTwoExpanders),
                new UIPropertyMetadata(550.0));
            SecondSidePaneHeaderPaddingProperty = DependencyProperty.Register("SecondSidePaneHeaderPadding", typeof(Thickness),
                typeof(HeaderedControlWithTwoExpanders), new UIPropertyMetadata(new Thickness(8, 0, 0, 0)));
            SecondSidePaneBorderThicknessProperty = DependencyProperty.Register("SecondSidePaneBorderThickness", typeof(Thickness),
                typeof(HeaderedControlWithTwoExpanders), new UIPropertyMetadata(new Thickness(0, 0, 1, 1)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedControlWithTwoExpanders),
                new FrameworkPropertyMetadata(typeof(HeaderedControlWithTwoExpanders)));
        }

        public int SecondColumnWidth
        {
            get { return (int)GetValue(SecondColumnWidthProperty); }
            set { SetValue(SecondColumnWidthProperty, value); }
        }

        public bool IsSecondExpanded
        {
            get { return (bool)GetValue(IsSecondExpandedProperty); }
            set { SetValue(IsSecondExpandedProperty, value); }
        }

        public object SecondSidePaneHeader
        {
            get { return GetValue(SecondSidePaneHeaderProperty); }
            set { SetValue(SecondSidePaneHeaderProperty, value); }
        }

        public string SecondSidePaneHeaderText
        {
            get { return (string)GetValue(SecondSidePaneHeaderTextProperty); }
            set { SetValue(SecondSidePaneHeaderTextProperty, value); }
        }

        public object SecondSidePaneContent
        {
            get { return GetValue(SecondSidePaneContentProperty); }
            set { SetValue(SecondSidePaneContentProperty, value); }
        }

        public double SecondSidePaneDefaultWidth
        {
            get { return (double)GetValue(SecondSidePaneDefaultWidthProperty); }
            set { SetValue(SecondSidePaneDefaultWidthProperty, value); }
        }

        public double SecondSidePaneMaxWidth
        {
            get { return (double)GetValue(SecondSidePaneMaxWidthProperty); }
            set { SetValue(SecondSidePaneMaxWidthProperty, value); }
        }

        public Thickness SecondSidePaneHeaderPadding
        {
            get { return (Thickness)GetValue(SecondSidePaneHeaderPaddingProperty); }
            set { SetValue(SecondSidePaneHeaderPaddingProperty, value); }
        }

        public Thickness SecondSidePaneBorderThickness
        {
            get { return (Thickness)GetValue(SecondSidePaneBorderThicknessProperty); }
            set { SetValue(SecondSidePaneBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Reports and sets the second pane's width, not the first's. The getter gives the live
        /// column width while expanded, and the remembered width or SecondSidePaneDefaultWidth
        /// while collapsed or before a template is applied.
        /// </summary>
        public override double SidePaneWidth
        {
            get
            {
                if (_secondsidePaneColumn == null)
                    return SecondSidePaneDefaultWidth;

                if (IsSecondExpanded)
                    return _secondsidePaneColumn.Width.Value;

                if (_lastSetSecondSidePaneWidth.HasValue)
                    return _lastSetSecondSidePaneWidth.Value;

                return SecondSidePaneDefaultWidth;
            }
            set
            {
                // NaN and widths under 42 would count as collapsed, so they are ignored; 40
                // changes nothing. If SidePaneMaxWidth is 550, a value of 600 is stored as 550.
                if(double.IsNaN(value) || value < (CollapsedSidePaneWidth+10))
                    return;

                if (value > SidePaneMaxWidth)
                    value = SidePaneMaxWidth;

                _lastSetSecondSidePaneWidth = value;

                // The value is always remembered but is applied to the column only while the
                // second pane is expanded. A collapsed pane picks it up when
                // MainLayoutOnLayoutUpdated next restores it.
                if (IsSecondExpanded && _secondsidePaneColumn != null)
                    _secondsidePaneColumn.Width = new GridLength(_lastSetSecondSidePaneWidth.Value, GridUnitType.Pixel);
            }
        }

        public override void OnApplyTemplate()
        {
            // Both pane columns start at the first pane's max and default widths. The second
            // column gets its own values only in the right-side layout below.
            var mainLayout = GetTemplateChild("PART_MainLayout") as Grid;
            if (mainLayout != null && mainLayout.ColumnDefinitions.Any())
            {
                _sidePaneColumn = mainLayout.ColumnDefinitions.First();
                _sidePaneColumn.MaxWidth = SidePaneMaxWidth;
                _sidePaneColumn.Width = new GridLength(SidePaneDefaultWidth, GridUnitType.Pixel);

                _secondsidePaneColumn = mainLayout.ColumnDefinitions[1];
                _secondsidePaneColumn.MaxWidth = SidePaneMaxWidth;
                _secondsidePaneColumn.Width = new GridLength(SidePaneDefaultWidth, GridUnitType.Pixel);

                // LayoutUpdated is raised after every layout pass, so the second pane is
                // reconciled continually, not just on specific events.
                mainLayout.LayoutUpdated += MainLayoutOnLayoutUpdated;
            }
            var sidePane = GetTemplateChild("PART_SidePane") as Grid;
            if (sidePane != null)
            {
                sidePane.SizeChanged += OnSidePaneSizeChanged;
            }

            var secondsidePane = GetTemplateChild("PART_SecondSidePane") as Grid;
            if (secondsidePane != null)
            {
                _secondsidePane = secondsidePane;
            }

            // Keeps header object and header text in sync: a string header fills empty text, and
            // non-empty text fills a null header.
            if (string.IsNullOrEmpty(SidePaneHeaderText) && SidePaneHeader is string)
                SidePaneHeaderText = (string)SidePaneHeader;
            if (!string.IsNullOrEmpty(SidePaneHeaderText) && SidePaneHeader == null)
                SidePaneHeader = SidePaneHeaderText;

            _lastSetSidePaneWidth = SidePaneDefaultWidth; //start with default width which is used to expand

            // For each pane, both the collapsed title and the collapsed strip expand that pane on
            // a left click.
            var collapsedMargin = GetTemplateChild("PART_CollapsedTitle") as TextBlock;
            if (collapsedMargin != null)
            {
                collapsedMargin.MouseLeftButtonDown += OnCollapsedTitleMouseLeftButtonDown;
            }
            collapsedMargin = GetTemplateChild("PART_SecondCollapsedTitle") as TextBlock;
            if (collapsedMargin != null)
            {
                collapsedMargin.MouseLeftButtonDown += OnCollapsedSecondTitleMouseLeftButtonDown;
            }
            var collapsedSidePane = GetTemplateChild("PART_CollapsedSidePane") as Border;
            if (collapsedSidePane != null)
            {
                collapsedSidePane.MouseLeftButtonDown += OnCollapsedTitleMouseLeftButtonDown;
            }

            collapsedSidePane = GetTemplateChild("PART_SecondCollapsedSidePane") as Border;
            if (collapsedSidePane != null)
            {
                collapsedSidePane.MouseLeftButtonDown += OnCollapsedSecondTitleMouseLeftButtonDown;
            }

            // collapsedSidePane holds PART_SecondCollapsedSidePane here, since the variable was
            // reused above. Both the null check and the border change below apply to that element.
            if (SidePaneOnRight)
            {
                var splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
                // Needs at least three columns. Column 0 becomes auto-sized, the first pane moves
                // into column 2, and the second column takes its own max and default widths.
                if (mainLayout != null && mainLayout.ColumnDefinitions.Count >= 3 && sidePane != null && splitter != null && collapsedSidePane != null)
                {
                    mainLayout.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Auto);

                    _sidePaneColumn = mainLayout.ColumnDefinitions[2];
                    _sidePaneColumn.MaxWidth = SidePaneMaxWidth;
                    _sidePaneColumn.Width = new GridLength(SidePaneDefaultWidth, GridUnitType.Pixel);

                    _secondsidePaneColumn.MaxWidth = SecondSidePaneMaxWidth;
                    _secondsidePaneColumn.Width = new GridLength(SecondSidePaneDefaultWidth, GridUnitType.Pixel);

                    Grid.SetColumn(sidePane, 2);
                    // The splitter moves to the right edge and resizes its own column and the next
                    // one. Its left and right margins are swapped to mirror the left-side layout.
                    splitter.HorizontalAlignment = HorizontalAlignment.Right;
                    splitter.ResizeBehavior = GridResizeBehavior.CurrentAndNext;
                    splitter.Margin =
                        new Thickness(splitter.Margin.Right, splitter.Margin.Top, splitter.Margin.Left, splitter.Margin.Bottom);
                    collapsedSidePane.BorderThickness = new Thickness(1, 0, 0, 0);

                    var toggle = GetTemplateChild("PART_ExpandedToggle") as ToggleButton;
                    if (toggle != null)
                    {
                        toggle.Margin = new Thickness(0, 0, -2, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after every layout pass. While the second pane is expanded, it handles three cases
        /// in order: a column narrower than the pane, a pane whose width changed, and a column at
        /// least 10 wider than the pane. While collapsed, it pins the column at 42 and the pane at
        /// 32.
        /// </summary>
        private void MainLayoutOnLayoutUpdated(object sender, EventArgs e)
        {
            // _lastColumnWidth starts at 0, so the first pass seeds it with SidePaneDefaultWidth +
            // 20, e.g. 320 for a default of 300.
            if (_lastColumnWidth <= CollapsedSidePaneWidth)
                _lastColumnWidth = SidePaneDefaultWidth + 20;
            
            if (IsSecondExpanded && _secondsidePane != null)
            {
                _secondsidePaneColumn.MaxWidth = SecondSidePaneMaxWidth + 10;
                _secondsidePane.MaxWidth = SecondSidePaneMaxWidth;
                bool widthChanged = false;
                // No pane change is detected until a width has been recorded, because
                // _lastPaneWidth starts at 0.
                if (_lastPaneWidth > 0 && Math.Abs(_lastPaneWidth - _secondsidePane.ActualWidth) > Double.Epsilon)
                {
                    widthChanged = true;
                    _lastPaneWidth = _secondsidePane.ActualWidth;
                }
                //convert column width to sidebar width
                if (_secondsidePaneColumn.ActualWidth < _secondsidePane.Width && !widthChanged)
                {
                    // The column shrank since the last recorded width, so the pane follows it. A
                    // column of 400 gives a pane of 390, but with SidePaneDefaultWidth 300 a
                    // column of 250 gives 320, not less. Otherwise the column is widened to pane
                    // width plus 10.
                    if (_secondsidePaneColumn.ActualWidth < _lastColumnWidth)
                    {
                        _secondsidePane.Width = _secondsidePaneColumn.ActualWidth > SidePaneDefaultWidth + 20 ? _secondsidePaneColumn.ActualWidth - 10 : SidePaneDefaultWidth + 20;
                    }
                    else
                    {
                        _secondsidePaneColumn.Width = new GridLength(_secondsidePane.Width + 10, GridUnitType.Pixel);
                    }

                    _lastPaneWidth = _secondsidePane.ActualWidth;
                    _lastColumnWidth = _secondsidePaneColumn.ActualWidth;
                    // A column squeezed below 42 collapses the second pane, and both column and
                    // pane are set to the 32-pixel collapsed width.
                    if (_secondsidePaneColumn.ActualWidth < 42)
                    {
                        IsSecondExpanded = false;
                        _secondsidePaneColumn.Width = new GridLength(CollapsedSidePaneWidth, GridUnitType.Pixel);
                        _secondsidePane.Width = CollapsedSidePaneWidth;
                    }
                }
                // A changed pane width is pushed to the column, e.g. a pane of 350 gives a column
                // of 360.
                if (widthChanged)
                {
                    _secondsidePaneColumn.Width = new GridLength(_secondsidePane.Width + 10, GridUnitType.Pixel);
                    _lastPaneWidth = _secondsidePane.ActualWidth;
                    _lastColumnWidth = _secondsidePaneColumn.ActualWidth;
                }

                //convert sidebar width to column width
                if (_secondsidePaneColumn.ActualWidth >= (_secondsidePane.Width + 10))
                {
                    // A pane still at 32 has just been re-expanded, so it takes the remembered
                    // width, or SidePaneDefaultWidth if none is set or it is under 42. Otherwise
                    // the pane fills the column less 10 pixels.
                    if (_secondsidePane.Width == CollapsedSidePaneWidth)
                    {
                        if (!_lastSetSecondSidePaneWidth.HasValue || _lastSetSecondSidePaneWidth.Value < 42)
                        {
                            _lastSetSecondSidePaneWidth = SidePaneDefaultWidth;
                        }
                        _secondsidePane.Width = _lastSetSecondSidePaneWidth.Value;
                    }
                    else
                    {
                        _secondsidePane.Width = _secondsidePaneColumn.ActualWidth - 10;
                        _lastColumnWidth = _secondsidePaneColumn.ActualWidth;
                    }
                    
                }
            }
            else if (!IsSecondExpanded && _secondsidePane != null)
            {
                // While collapsed, a pane wider than 34 has its width remembered before both are
                // forced down, so expanding can restore it. The column is 42, which is 10 wider
                // than the 32-pixel pane.
                _secondsidePane.MinWidth = 0;
                _secondsidePaneColumn.MinWidth = 0;
                if (_secondsidePane.Width > 34)
                {
                    _lastSetSecondSidePaneWidth = _secondsidePane.Width;
                }
                _secondsidePaneColumn.Width = new GridLength(42, GridUnitType.Pixel);
                _secondsidePane.Width = CollapsedSidePaneWidth;
            }
        }

        /// <summary>
        /// Only expands the first pane; a click never collapses a pane that is already open.
        /// </summary>
        private void OnCollapsedTitleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsExpanded)
                return;
            IsExpanded = true;
        }

        /// <summary>
        /// Same rule as the first pane's handler, applied to IsSecondExpanded.
        /// </summary>
        private void OnCollapsedSecondTitleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsSecondExpanded)
                return;
            IsSecondExpanded = true;
        }

        /// <summary>
        /// Tracks the first pane's size. While expanded, the column is capped at
        /// SecondSidePaneMaxWidth + 10, and a pane shrunk below 42 collapses it. While collapsed,
        /// any column width that Utils.NumberNotEquals finds different from 32 is reset to 32.
        /// </summary>
        private void OnSidePaneSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_sidePaneColumn == null)
                return;

            if (IsExpanded)
            {
                _sidePaneColumn.MaxWidth = SecondSidePaneMaxWidth + 10;
                if (e.NewSize.Width < 42)
                {
                    // Clearing the remembered width means a later OnCollapsed keeps it null and
                    // OnExpanded falls back to SidePaneDefaultWidth instead of a tiny width.
                    _lastSetSidePaneWidth = null;
                    IsExpanded = false;
                    _sidePaneColumn.Width = new GridLength(CollapsedSidePaneWidth, GridUnitType.Pixel);
                }
            }
            else
            {
                if (Utils.NumberNotEquals(_sidePaneColumn.ActualWidth, CollapsedSidePaneWidth, 1e-12))
                {
                    _sidePaneColumn.Width = new GridLength(CollapsedSidePaneWidth, GridUnitType.Pixel);
                }
            }
        }

        /// <summary>
        /// Restores the first column to the remembered width before the base class handles
        /// expansion. It falls back to SidePaneDefaultWidth when no width is set or it is under 42.
        /// </summary>
        protected override void OnExpanded()
        {
            if (_sidePaneColumn != null)
            {
                if (!_lastSetSidePaneWidth.HasValue || _lastSetSidePaneWidth.Value < 42)
                {
                    _lastSetSidePaneWidth = SidePaneDefaultWidth;
                }
                _sidePaneColumn.Width = new GridLength(_lastSetSidePaneWidth.Value, GridUnitType.Pixel);
            }
            base.OnExpanded();
        }

        /// <summary>
        /// The current column width is stored only if a remembered width already exists, so a
        /// collapse that cleared it keeps it cleared. The column is then pinned at 32.
        /// </summary>
        protected override void OnCollapsed()
        {
            if (_sidePaneColumn != null)
            {
                if (_lastSetSidePaneWidth.HasValue)
                    _lastSetSidePaneWidth = _sidePaneColumn.ActualWidth;
                _sidePaneColumn.Width = new GridLength(CollapsedSidePaneWidth, GridUnitType.Pixel);
            }
            base.OnCollapsed();
        }
    }
}
