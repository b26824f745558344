/*
 * Keeps one column of the template's main grid either at a remembered pixel width or at a 32-pixel
 * collapsed strip. OnApplyTemplate picks that column, caps its MaxWidth and applies the current
 * IsExpanded state; later IsExpanded changes go through OnIsExpandedChanged to OnExpanded or
 * OnCollapsed. The field _lastSetSidePaneWidth is the shared state: collapsing saves the column's
 * width there, expanding restores it, and SidePaneWidth reads and writes it, falling back to
 * SidePaneDefaultWidth while it is null. Until the template is applied, width and state changes
 * are only remembered.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls.Custom_Controls
{
    /// <summary>
    /// Content with a collapsible, resizable side pane; the template's main layout grid holds the
    /// side pane in its first column (its last with SidePaneOnRight).
    /// </summary>
    [TemplatePart(Name = "PART_MainLayout", Type = typeof(Grid))]
    public class HeaderedControlWithSideExpander : HeaderedContentControl
    {
        /// <summary>
        /// Width in pixels of the side pane column while collapsed.
        /// </summary>
        private const double CollapsedWidth = 32;

        /// <summary>
        /// Defaults to expanded and binds two-way by default, so a collapse made in the control
        /// reaches a bound source.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool),
            typeof(HeaderedControlWithSideExpander), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsExpandedChanged));
        public static readonly DependencyProperty SidePaneHeaderProperty = DependencyProperty.Register("SidePaneHeader", typeof(object),
            typeof(HeaderedControlWithSideExpander), new UIPropertyMetadata(null));
        public static readonly DependencyProperty SidePaneHeaderTextProperty = DependencyProperty.Register("SidePaneHeaderText", typeof(string),
            typeof(HeaderedControlWithSideExpander), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty SidePaneContentProperty = DependencyProperty.Register("SidePaneContent", typeof(object),
            typeof(HeaderedControlWithSideExpander), new UIPropertyMetadata(null));
        public static readonly DependencyProperty SidePaneDefaultWidthProperty = DependencyProperty.Register("SidePaneDefaultWidth", typeof(double),
            typeof(HeaderedControlWithSideExpander), new UIPropertyMetadata(300.0));
        /// <summary>
        /// Copied into the column's MaxWidth when the template is applied; the SidePaneWidth setter
        /// also clamps to it on each write.
        /// </summary>
        public static readonly DependencyProperty SidePaneMaxWidthProperty = DependencyProperty.Register("SidePaneMaxWidth", typeof(double),
            typeof(HeaderedControlWithSideExpander), new UIPropertyMetadata(550.0));
        /// <summary>
        /// Read when the template is applied, to pick the last column rather than the first.
        /// </summary>
        public static readonly DependencyProperty SidePaneOnRightProperty = DependencyProperty.Register("SidePaneOnRight", typeof(bool),
            typeof(HeaderedControlWithSideExpander), new UIPropertyMetadata(false));

        private ColumnDefinition _sidePaneColumn;
        /// <summary>
        /// Null until a width is set or the pane collapses from a width above 32; while null, the
        /// default width is used.
        /// </summary>
        private double? _lastSetSidePaneWidth;

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public object SidePaneHeader
        {
            get { return GetValue(SidePaneHeaderProperty); }
            set { SetValue(SidePaneHeaderProperty, value); }
        }

        public string SidePaneHeaderText
        {
            get { return (string)GetValue(SidePaneHeaderTextProperty); }
            set { SetValue(SidePaneHeaderTextProperty, value); }
        }

        public object SidePaneContent
        {
            get { return GetValue(SidePaneContentProperty); }
            set { SetValue(SidePaneContentProperty, value); }
        }

        public double SidePaneDefaultWidth
        {
            get { return (double)GetValue(SidePaneDefaultWidthProperty); }
            set { SetValue(SidePaneDefaultWidthProperty, value); }
        }

        public double SidePaneMaxWidth
        {
            get { return (double)GetValue(SidePaneMaxWidthProperty); }
            set { SetValue(SidePaneMaxWidthProperty, value); }
        }

        public bool SidePaneOnRight
        {
            get { return (bool)GetValue(SidePaneOnRightProperty); }
            set { SetValue(SidePaneOnRightProperty, value); }
        }

        /// <summary>
        /// The side pane's width: the live column width while expanded, otherwise the width it
        /// reopens at. Widths under the collapsed width are ignored.
        /// </summary>
        public virtual double SidePaneWidth
        {
            get
            {
                if (_sidePaneColumn != null && IsExpanded)
                    return _sidePaneColumn.Width.Value;
                return _lastSetSidePaneWidth ?? SidePaneDefaultWidth;
            }
            set
            {
                // E.g. 20 or NaN is ignored and the stored width stays; 600 with a maximum of 550
                // is stored as 550.
                if (double.IsNaN(value) || value <= CollapsedWidth)
                    return;
                if (value > SidePaneMaxWidth)
                    value = SidePaneMaxWidth;
                _lastSetSidePaneWidth = value;
                // While collapsed or before the template is applied the width is only stored, and
                // OnExpanded applies it later.
                if (IsExpanded && _sidePaneColumn != null)
                    _sidePaneColumn.Width = new GridLength(value, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// With overrideState set, the pane opens expanded at its default width whatever was persisted.
        /// </summary>
        public void OverridePersistedState(bool overrideState)
        {
            if (!overrideState)
                return;
            // Cleared first so that, if the pane was collapsed, the expansion on the next line
            // opens at the default width rather than the remembered one; should the default be 32
            // or less, the setter ignores it and the null still falls back to the default.
            _lastSetSidePaneWidth = null;
            IsExpanded = true;
            SidePaneWidth = SidePaneDefaultWidth;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var mainLayout = GetTemplateChild("PART_MainLayout") as Grid;
            // Without the part or any column, _sidePaneColumn stays null and every method skips
            // the column work.
            if (mainLayout == null || !mainLayout.ColumnDefinitions.Any())
                return;

            _sidePaneColumn = SidePaneOnRight ? mainLayout.ColumnDefinitions.Last() : mainLayout.ColumnDefinitions.First();
            _sidePaneColumn.MaxWidth = SidePaneMaxWidth;
            // Applies a state set before the template existed, since the earlier change callbacks
            // found no column.
            if (IsExpanded)
                OnExpanded();
            else
                OnCollapsed();
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HeaderedControlWithSideExpander)d;
            if ((bool)e.NewValue)
                control.OnExpanded();
            else
                control.OnCollapsed();
        }

        protected virtual void OnExpanded()
        {
            if (_sidePaneColumn != null)
                _sidePaneColumn.Width = new GridLength(_lastSetSidePaneWidth ?? SidePaneDefaultWidth, GridUnitType.Pixel);
        }

        protected virtual void OnCollapsed()
        {
            if (_sidePaneColumn == null)
                return;
            // Only absolute widths above 32 are saved, so collapsing twice does not overwrite the
            // saved width with 32; e.g. a 300-pixel column saves 300, shrinks to 32, and expanding
            // restores 300.
            if (_sidePaneColumn.Width.IsAbsolute && _sidePaneColumn.Width.Value > CollapsedWidth)
                _lastSetSidePaneWidth = _sidePaneColumn.Width.Value;
            _sidePaneColumn.Width = new GridLength(CollapsedWidth, GridUnitType.Pixel);
        }
    }
}
