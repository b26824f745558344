using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Implements support for fixed columns in a tree view. Assumes that the tree view contains
    /// a scroll viewer with the name specified by behavior.ScrollViewerName property,
    /// so that it can access the scroll viewer's ScrollableWidth to calculate the elements offset.
    /// </summary>
    /// <example>The following shows an example the xaml for the treeview
    /// <code language="xaml">
    /// <treeview >
    ///    <treeview.Resources>
    ///        <!-- Transforms for the fixed columns (left and right)-->
    ///        <TranslateTransform x:Key="FixedLeftElementTransform" />
    ///        <TranslateTransform x:Key="FixedRightElementTransform" />
    ///    </treeview.Resources>
    ///    <i:Interaction.Behaviors>
    ///        <!-- The ScrollViewerName property should be set to the name of the scrollviewer in the treeview template.
    ///        Setting the left transform (as a shared resource) is optional.-->
    ///            <WC:TreeViewFixedColumnsBehavior ScrollViewerName="scrollViewer" RightTransform="{StaticResource FixedRightElementTransform}" />
    ///     </i:Interaction.Behaviors>
    ///</code>
    /// </example>
    public class TreeViewFixedColumnsBehavior : Behavior<TreeView>
    {
        /// <summary>
        /// These keys match the resource names shown in the example XAML.
        /// </summary>
        public const string FixedRightTransformResourceKey = "FixedRightElementTransform";
        public const string FixedLeftTransformResourceKey = "FixedLeftElementTransform";

        private ScrollViewer _scrollViewer;

        public static readonly DependencyProperty ScrollViewerNameProperty=
            DependencyProperty.Register("ScrollViewerName", typeof (String), typeof (TreeViewFixedColumnsBehavior),
                                        new PropertyMetadata(null));


        public string ScrollViewerName
        {
            get { return (string) GetValue(ScrollViewerNameProperty); }
            set { SetValue(ScrollViewerNameProperty, value); }
        }

        public static readonly DependencyProperty RightTransformProperty =
            DependencyProperty.Register("RightTransform", typeof (TranslateTransform), typeof (TreeViewFixedColumnsBehavior),
                                        new PropertyMetadata(null));

        public TranslateTransform RightTransform
        {
            get
            {
                return (TranslateTransform)GetValue(RightTransformProperty);
            }
            set
            {
                SetValue(RightTransformProperty, value);
            }
        }

        public static readonly DependencyProperty LeftTransformProperty =
            DependencyProperty.Register("LeftTransform", typeof (TranslateTransform), typeof (TreeViewFixedColumnsBehavior),
                                        new PropertyMetadata(null));

        public TranslateTransform LeftTransform
        {
            get
            {
                return (TranslateTransform)GetValue(LeftTransformProperty);
            }
            set
            {
                SetValue(LeftTransformProperty, value);
            }
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectLoaded;
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing here keeps a later reload from attaching a second ScrollChanged
            // handler.
            AssociatedObject.Loaded -= AssociatedObjectLoaded;

            // The template is searched only once, on the first Loaded; if no element of that name
            // is a ScrollViewer, the behaviour stays inert for the life of the tree view.
            _scrollViewer = AssociatedObject.Template.FindName(ScrollViewerName, AssociatedObject) as ScrollViewer;
            if (_scrollViewer == null)
            {
                return;
            }
            _scrollViewer.ScrollChanged += ScrollViewerScrollChanged;
        }

        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Each transform is optional; when it is shared as a resource, every element that uses
            // it moves together.
            if (RightTransform != null)
            {
                // Keeps right-fixed columns at the viewport's right edge: with ScrollableWidth 300
                // and offset 100, X is -200, and at full scroll (300) it is 0, so the column ends
                // up in its layout position.
                RightTransform.X = _scrollViewer.HorizontalOffset - _scrollViewer.ScrollableWidth;
            }

            if (LeftTransform != null)
            {
                // Moves left-fixed columns by exactly the scrolled amount, so they stay put on
                // screen.
                LeftTransform.X = _scrollViewer.HorizontalOffset;
            }
        }
    }
}
