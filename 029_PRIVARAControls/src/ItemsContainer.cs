/*
 * An items control whose default panel is a Grid. It registers layout-related dependency
 * properties: the container's own original layout mode and associated label, plus IsManaged,
 * ColumnBreak and GroupBreak that can be attached to any element. A change to any of the last four
 * marks the element for new measure, arrange and render passes. Children written in XAML go into
 * Items through the ContentProperty attribute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIVARA.Controls.Windows.Special;

namespace PRIVARA.Controls
{
    /* 
     * for dataitems that belong to fieldgroups
     */

    [ContentProperty("Items")]
    public class ItemsContainer : ItemsControl
    {
        /// <summary>
        /// Assigned in the static constructor, like the other property fields. Defaults to
        /// LayoutModes.Automatic.
        /// </summary>
        public static readonly DependencyProperty OriginalLayoutModeProperty;

        public LayoutModes OriginalLayoutMode
        {
            get => (LayoutModes)GetValue(OriginalLayoutModeProperty);
            set => SetValue(OriginalLayoutModeProperty, value);
        }

        /// <summary>
        /// Attached, so any element may carry it. Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsManagedProperty;

        public bool IsManaged
        {
            get => (bool)GetValue(IsManagedProperty);
            set => SetValue(IsManagedProperty, value);
        }

        public static void SetIsManaged(UIElement element, bool value)
        {
            element.SetValue(IsManagedProperty, value);
        }

        public static bool GetIsManaged(UIElement element)
        {
            return (bool)element.GetValue(IsManagedProperty);
        }




        /// <summary>
        /// Registered as a normal property of ItemsContainer, yet the static helpers below also set
        /// and read it on any UIElement.
        /// </summary>
        public static readonly DependencyProperty AssociatedLabelProperty;

        public string AssociatedLabel
        {
            get => (string)GetValue(AssociatedLabelProperty);
            set => SetValue(AssociatedLabelProperty, value);
        }


        public static void SetAssociatedLabel(UIElement element, string value)
        {
            element.SetValue(AssociatedLabelProperty, value);
        }
        public static string GetAssociatedLabel(UIElement element)
        {
            return (string) element.GetValue(AssociatedLabelProperty);
        }


        /// <summary>
        /// An attached flag that defaults to false and can be read and written on any
        /// DependencyObject.
        /// </summary>
        public static readonly DependencyProperty ColumnBreakProperty;

        public static bool GetColumnBreak(DependencyObject o)
        {
            return (bool)o.GetValue(ColumnBreakProperty);
        }

        public static void SetColumnBreak(DependencyObject o, bool value)
        {
            o.SetValue(ColumnBreakProperty, value);
        }


        /// <summary>
        /// Same shape as ColumnBreak, but kept as a separate flag.
        /// </summary>
        public static readonly DependencyProperty GroupBreakProperty;

        public static bool GetGroupBreak(DependencyObject o)
        {
            return (bool)o.GetValue(GroupBreakProperty);
        }

        public static void SetGroupBreak(DependencyObject o, bool value)
        {
            o.SetValue(GroupBreakProperty, value);
        }


        static ItemsContainer()
        {
            OriginalLayoutModeProperty = DependencyProperty.Register(
                "OriginalLayoutMode", typeof(LayoutModes), typeof(ItemsContainer),
                new UIPropertyMetadata(LayoutModes.Automatic));

            // AffectsMeasure, AffectsArrange and AffectsRender make a change to each of these
            // properties invalidate layout and redraw the element.
            IsManagedProperty = DependencyProperty.RegisterAttached("IsManaged", typeof(bool), typeof(ItemsContainer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));
            AssociatedLabelProperty = DependencyProperty.Register("AssociatedLabel", typeof(string), typeof(ItemsContainer), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));
            ColumnBreakProperty = DependencyProperty.RegisterAttached("ColumnBreak", typeof(bool), typeof(ItemsContainer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));
            GroupBreakProperty = DependencyProperty.RegisterAttached("GroupBreak", typeof(bool), typeof(ItemsContainer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

            // Builds a template that creates a Grid to host the items.
            var factory = new FrameworkElementFactory(typeof(Grid));
            var template = new ItemsPanelTemplate(factory);
            // Sealing makes the template immutable, so a single instance can serve as the default
            // for every ItemsContainer.
            template.Seal();

            // Overrides the ItemsPanel default for ItemsContainer and its subclasses only. Other
            // ItemsControls keep their own panel.
            ItemsPanelProperty.OverrideMetadata(typeof(ItemsContainer), new FrameworkPropertyMetadata(template));
        }


    }

}
