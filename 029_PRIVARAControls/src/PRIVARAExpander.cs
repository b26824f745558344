/*
 * An Expander that, when collapsed, shrinks to its header and pulls sibling items below it upward
 * by the height its content took, then pushes them back down when expanded. On load it checks
 * whether it sits inside a DesignSurfaceView: if so it stays expanded and its header ignores
 * clicks, otherwise it collects the siblings to shift. OnApplyTemplate supplies the content area
 * and header button that the other methods use. OnCollapsed records the heights that OnExpanded
 * and OffsetItemsBelowExpander later reuse; until a first collapse, ExpandedContentHeight is NaN
 * and expanding moves nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Controls.Assets.DesignTime;
using PRIVARA.Utilities;

namespace PRIVARA.Controls
{
    [TemplatePart(Name = "ExpandSite", Type = typeof(Grid))]
    [TemplatePart(Name = "HeaderSite", Type = typeof(ToggleButton))]
    public partial class PRIVARAExpander : Expander
    {
        #region MemberVariables

        /// <summary>
        /// True when Height was NaN (auto-sized) at the last collapse, so OnExpanded restores NaN
        /// instead of a stored height.
        /// </summary>
        private bool _autoSize;
        private bool _inFormDesigner;

        private FrameworkElement _contentArea;
        private ToggleButton _expanderButton;
        /// <summary>
        /// Null until a qualifying sibling is found; later loads clear and refill the same list.
        /// </summary>
        private List<FrameworkElement> _itemsToOffset;

        #region DEPENDENCY PROPERTIES

        //EXPAND HEIGHT DP
        public static readonly DependencyProperty ExpandedHeightProperty =
            DependencyProperty.Register("ExpandedHeight", typeof(double), typeof(PRIVARAAnnotation), new UIPropertyMetadata(double.NaN));

        /// <summary>
        /// Height before the last collapse (ActualHeight if auto-sized); NaN until the first
        /// collapse.
        /// </summary>
        public double ExpandedHeight
        {
            get { return (double)this.GetValue(ExpandedHeightProperty); }
            set { this.SetValue(ExpandedHeightProperty, value); }
        }

        //EXPANDED CONTENT HEIGHT DP
        public static readonly DependencyProperty ExpandedContentHeightProperty =
            DependencyProperty.Register("ExpandedContentHeight", typeof(double), typeof(PRIVARAAnnotation), new UIPropertyMetadata(double.NaN));

        /// <summary>
        /// Content height plus its top and bottom margins at the last collapse; this is the
        /// distance each sibling shifts.
        /// </summary>
        public double ExpandedContentHeight
        {
            get { return (double)this.GetValue(ExpandedContentHeightProperty); }
            set { this.SetValue(ExpandedContentHeightProperty, value); }
        }
        #endregion

        #endregion MemberVariables

        #region Constructor

        public PRIVARAExpander()
            : base()
        {
            this.InitializeComponent();

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Being inside a design surface switches the control into a fixed, always-expanded
            // mode.
            _inFormDesigner = PHDWinWPFHelper.TryFindParent<DesignSurfaceView>(this) != null;

            if (!_inFormDesigner)
            {
                LoadOffsetItems();
            }
            else
            {
                IsExpanded = true;
                if (_expanderButton != null)
                {
                    _expanderButton.IsHitTestVisible = false;
                }
            }
        }

        /// <summary>
        /// Loads all the items that need to be offset when this expander is expanded/collapsed
        /// </summary>
        private void LoadOffsetItems()
        {
            // Only a top-aligned expander shifts siblings; other alignments adjust their own
            // bottom margin in OnCollapsed and OnExpanded instead.
            if (VerticalAlignment != VerticalAlignment.Top)
            {
                return;
            }

            var parent = Parent as ItemsContainer;

            if (parent == null)
            {
                return;
            }

            if (_itemsToOffset != null)
            {
                _itemsToOffset.Clear();
            }

            foreach (var item in parent.Items)
            {
                if (item == this
                    || item is Matrix)
                {
                    continue;
                }

                var child = item as FrameworkElement;

                // Margin.Left and Margin.Top act as x/y positions here: a sibling qualifies if it
                // is top-aligned, overlaps horizontally, and starts no more than 4 above this
                // expander's bottom. Example: expander left 10, width 100, top 50, height 200
                // gives bottom 250; a child at left 60, top 247 qualifies since 247 >= 246.
                if (child != null
                    && child.VerticalAlignment == VerticalAlignment.Top
                    && child.Margin.Left + child.ActualWidth >= Margin.Left
                    && child.Margin.Left <= Margin.Left + ActualWidth
                    && child.Margin.Top >= Margin.Top + ActualHeight - 4)
                {
                    if (_itemsToOffset == null)
                    {
                        _itemsToOffset = new List<FrameworkElement> { child };
                    }
                    else
                    {
                        _itemsToOffset.Add(child);
                    }
                }
            }
        }

        #endregion Constructor

        #region OVERRIDES

        /// <summary>
        /// Get/set named template parts
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _contentArea = GetTemplateChild("ExpandSite") as FrameworkElement;
            _expanderButton = GetTemplateChild("HeaderSite") as ToggleButton;
        }

        protected override void OnCollapsed()
        {
            if(_inFormDesigner)
            {
                // In the designer a collapse is turned straight back into an expanded state.
                IsExpanded = true;
            }

            // Example: Height NaN and ActualHeight 300 gives ExpandedHeight 300 and marks the
            // expander auto-sized.
            _autoSize = double.IsNaN(Height);

            //SETUP POSITIONING
            ExpandedHeight = _autoSize ? ActualHeight : Height;

            if (_contentArea != null)
            {
                ExpandedContentHeight = _contentArea.ActualHeight + _contentArea.Margin.Top + _contentArea.Margin.Bottom;
            }
            else
            {
                ExpandedContentHeight = ExpandedHeight - 22;
            }

            // Fixed height keeps only the header: Height 300 with content 270 gives 30, and never
            // less than 21.
            if (!_autoSize)
                Height = System.Math.Max(21, ExpandedHeight - ExpandedContentHeight);

            // Grows the bottom margin by the lost content height; OnExpanded subtracts the same
            // amount.
            if(VerticalAlignment != VerticalAlignment.Top)
                Margin = new Thickness(Margin.Left, Margin.Top, Margin.Right, Margin.Bottom + ExpandedContentHeight);

            OffsetItemsBelowExpander(false);

            base.OnCollapsed();
        }

        protected override void OnExpanded()
        {
            // Siblings move back down by the content height recorded at the last collapse.
            OffsetItemsBelowExpander(true);

            //SETUP POSITIONING
            if (_autoSize)
            {
                Height = double.NaN;
            }
            else if (!double.IsNaN(ExpandedHeight) && ExpandedHeight > ActualHeight)
            {
                Height = ExpandedHeight;
            }

            if(VerticalAlignment != VerticalAlignment.Top && !double.IsNaN(ExpandedContentHeight))
                Margin = new Thickness(Margin.Left, Margin.Top, Margin.Right, Margin.Bottom - ExpandedContentHeight);

            base.OnExpanded();
        }

        private void OffsetItemsBelowExpander(bool onExpand)
        {
            if (_itemsToOffset == null || double.IsNaN(ExpandedContentHeight))
            {
                return;
            }

            // Positive pushes siblings down on expand, negative pulls them up on collapse.
            var offsetAmount = onExpand ? ExpandedContentHeight : (-ExpandedContentHeight);

            foreach (var item in _itemsToOffset)
            {
                item.Margin = new Thickness(item.Margin.Left, item.Margin.Top + offsetAmount, item.Margin.Right, item.Margin.Bottom);
            }
        }

        #endregion
    }
}
