namespace PRIVARA.UiCore
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Infragistics.Windows.DockManager;
    /// <summary>
    /// Custom adorner for rendering the Docking Drag Preview. Attached to the XamDock Manager's adorner layer.
    /// </summary>
    public class DockingHighlightAdorner : Adorner
    {
        #region Declarations

        /// <summary>
        /// This starts at the enum's default value until DragHighlightPosition is set.
        /// </summary>
        private DockingIndicatorPosition _dragHighlightPosition;
        private readonly System.Windows.Controls.Control _dropPreview;

        #endregion Declarations

        #region Constructor

        /// <summary>
        /// The adorner fills the drop target's area with a translucent copy of the dock manager's
        /// drop preview style, sized and placed by DragHighlightPosition.
        /// </summary>
        public DockingHighlightAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // The preview stretches so it fills whatever rectangle ArrangeOverride gives it.
            _dropPreview = new System.Windows.Controls.Control
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Opacity = 0.2
            };

            // use the dock manager's drop preview style
            _dropPreview.SetResourceReference(StyleProperty, XamDockManager.DropPreviewStyleKey);
            // Registering the preview as a visual child is what lets GetVisualChild and
            // VisualChildrenCount expose it for layout and rendering.
            AddVisualChild(_dropPreview);
        }

        #endregion Constructor

        #region Property

        public DockingIndicatorPosition DragHighlightPosition
        {
            get { return _dragHighlightPosition; }
            set
            {
                _dragHighlightPosition = value;

                // The measured size and the offset both depend on the position, so both layout
                // passes have to be redone when it changes.
                InvalidateArrange();
                InvalidateMeasure();
            }
        }
        /// <summary>
        /// There is always exactly one visual child, the drop preview created in the constructor.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
        #endregion Property

        #region Virtual Function

        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 is valid, to match VisualChildrenCount.
            if (index != 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            return _dropPreview;
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            // When the adorned element is not a FrameworkElement, or its actual size is NaN, the
            // preview is measured against the incoming constraint instead of a half or full size.
            if (adornedElement != null && !double.IsNaN(adornedElement.ActualWidth) && !double.IsNaN(adornedElement.ActualHeight))
            {
                double width = 0;
                double height = 0;
                // Top and Bottom take half the height, Left and Right take half the width, and any
                // other position covers the whole adorned element. ArrangeOverride only adds the
                // offset and relies on these halves.
                switch (DragHighlightPosition)
                {
                    case DockingIndicatorPosition.Top:
                        width = adornedElement.ActualWidth;
                        height = adornedElement.ActualHeight / 2;
                        break;
                    case DockingIndicatorPosition.Left:
                        width = adornedElement.ActualWidth / 2;
                        height = adornedElement.ActualHeight;
                        break;
                    case DockingIndicatorPosition.Bottom:
                        width = adornedElement.ActualWidth;
                        height = adornedElement.ActualHeight / 2;
                        break;
                    case DockingIndicatorPosition.Right:
                        width = adornedElement.ActualWidth / 2;
                        height = adornedElement.ActualHeight;
                        break;
                    default:
                        width = adornedElement.ActualWidth;
                        height = adornedElement.ActualHeight;
                        break;
                }
                var size = new System.Windows.Size(width, height);
                _dropPreview.Measure(size);
                return size;
            }

            // With no usable adorned size, the preview's own desired size is what gets reported.
            _dropPreview.Measure(constraint);
            return _dropPreview.DesiredSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            double offsetX = 0;
            double offsetY = 0;
            switch (DragHighlightPosition)
            {
                case DockingIndicatorPosition.Bottom:   // Bottom
                    {
                        // MeasureOverride returned half the adorned height for Bottom, so shifting
                        // down by that half puts the preview over the lower half. For example, a
                        // 400x300 element measures 400x150, and the preview is arranged at y =
                        // 150.
                        offsetY += finalSize.Height;
                        break;
                    }
                case DockingIndicatorPosition.Right:    // Right
                    {
                        // Right was measured at half the adorned width, so shifting right by that
                        // half covers the right-hand half. For example, a 400x300 element measures
                        // 200x300, and the preview is arranged at x = 200.
                        offsetX += finalSize.Width;
                        break;
                    }
                case DockingIndicatorPosition.Left:
                    {
                        break;
                    }
                case DockingIndicatorPosition.Top:
                    {
                        break;
                    }
            }
            // The preview is always arranged at finalSize, so its size comes from MeasureOverride
            // and only the offset depends on the position. Left and Top leave the offset at the
            // origin.
            _dropPreview.Arrange(new System.Windows.Rect(new System.Windows.Point(offsetX, offsetY), finalSize));
            return finalSize;
        }

        #endregion Virtual Function
    }
}

namespace PRIVARA.UiCore
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Infragistics.Windows.DockManager;

    /// <summary>
    /// Attached properties for all the Shell Controls.
    /// </summary>
    public class AttachedProperties
    {

        #region content attached property

        /// <summary>
        /// Gets the Attached Property ContentIsDirty
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>boolean </returns>
        public static bool GetContentIsDirty(UIElement element)
        {
            return (bool)element.GetValue(ContentIsDirtyProperty);
        }

        /// <summary>
        /// Sets the Attached Property ContentIsDirty
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">boolean Value</param>
        public static void SetContentIsDirty(UIElement element, bool value)
        {
            element.SetValue(ContentIsDirtyProperty, value);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// ContentIsDirty to specify that the content is in dirty state. This will need for the header textbox
        /// </summary>
        public static readonly DependencyProperty ContentIsDirtyProperty = DependencyProperty.RegisterAttached("ContentIsDirty", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));

        #endregion

        #region watermark text attached property

        /// <summary>
        /// Gets the Attached Property WatermarkTextValue
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Returns String value</returns>
		public static string GetWatermarkTextValue(UIElement element)
		{
			return (string)element.GetValue(WatermarkTextValueProperty);
		}

        /// <summary>
        /// Sets the Attached Property WatermarkTextValue
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">String Value to be set</param>
		public static void SetWatermarkTextValue(UIElement element, string value)
		{
			element.SetValue(WatermarkTextValueProperty, value);
		}

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used for the watermark text value
        /// </summary>
        public static readonly DependencyProperty WatermarkTextValueProperty = DependencyProperty.RegisterAttached("WatermarkTextValue", typeof(string), typeof(AttachedProperties), new PropertyMetadata(null));

        #endregion

        #region Header Attached Properties

        /// <summary>
        /// Gets the Attached Property HeaderRightContent
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Returns right header content</returns>
        public static object GetHeaderRightContent(UIElement element)
        {
            return element.GetValue(HeaderRightContentProperty);
        }

        /// <summary>
        /// Sets the Attached Property HeaderRightContent
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">Pass in the value for the right header content.</param>
        public static void SetHeaderRightContent(UIElement element, object value)
        {
            element.SetValue(HeaderRightContentProperty, value);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used for the Header Right Content
        /// </summary>
        public static readonly DependencyProperty HeaderRightContentProperty = DependencyProperty.RegisterAttached("HeaderRightContent", typeof(object), typeof(AttachedProperties), new PropertyMetadata(null));

        /// <summary>
        /// Sets the Attached Property HeaderBackground
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">brush value</param>
        public static void SetHeaderBackground(DependencyObject element, System.Windows.Media.Brush value)
        {
            element.SetValue(HeaderBackgroundProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property HeaderBackground
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>brush value</returns>
        public static System.Windows.Media.Brush GetHeaderBackground(DependencyObject element)
        {
            return (System.Windows.Media.Brush)element.GetValue(HeaderBackgroundProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for HeaderBackground.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.RegisterAttached("HeaderBackground", typeof(System.Windows.Media.Brush), typeof(AttachedProperties), new PropertyMetadata(null));
        
        /// <summary>
        /// Sets the Attached Property HeaderBorderBrush
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">brush value</param>
        public static void SetHeaderBorderBrush(DependencyObject element, System.Windows.Media.Brush value)
        {
            element.SetValue(HeaderBorderBrushProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property HeaderBorderBrush
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>brush value</returns>
        public static System.Windows.Media.Brush GetHeaderBorderBrush(DependencyObject element)
        {
            return (System.Windows.Media.Brush)element.GetValue(HeaderBorderBrushProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for HeaderBorderBrush.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty HeaderBorderBrushProperty = DependencyProperty.RegisterAttached("HeaderBorderBrush", typeof(System.Windows.Media.Brush), typeof(AttachedProperties), new PropertyMetadata(null));

        /// <summary>
        /// Sets the Attached Property HeaderBorderThickness
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">Thickness value</param>
        public static void SetHeaderBorderThickness(DependencyObject element, Thickness value)
        {
            element.SetValue(HeaderBorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property HeaderBorderThickness
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Thickness Value</returns>
        public static Thickness GetHeaderBorderThickness(DependencyObject element)
        {
            return (Thickness)element.GetValue(HeaderBorderThicknessProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for HeaderBorderThickness.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.RegisterAttached("HeaderBorderThickness", typeof(Thickness), typeof(AttachedProperties), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Sets the Attached Property HeaderPadding
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">Thickness value</param>
        public static void SetHeaderPadding(DependencyObject element, Thickness value)
        {
            element.SetValue(HeaderPaddingProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property HeaderPadding
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Thickness Value</returns>
        public static Thickness GetHeaderPadding(DependencyObject element)
        {
            return (Thickness)element.GetValue(HeaderPaddingProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for HeaderPadding.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty = DependencyProperty.RegisterAttached("HeaderPadding", typeof(Thickness), typeof(AttachedProperties), new PropertyMetadata(new Thickness()));
        
        /// <summary>
        /// Sets the Attached Property HeaderFontWeight
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">FontWeight value</param>
        public static void SetHeaderFontWeight(DependencyObject element, FontWeight value)
        {
            element.SetValue(HeaderFontWeightProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property HeaderFontWeight
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>FontWeight Value</returns>
        public static FontWeight GetHeaderFontWeight(DependencyObject element)
        {
            return (FontWeight)element.GetValue(HeaderFontWeightProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for HeaderFontWeight.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty HeaderFontWeightProperty = DependencyProperty.RegisterAttached("HeaderFontWeight", typeof(FontWeight), typeof(AttachedProperties), new PropertyMetadata(new FontWeight()));

        /// <summary>
        /// Sets the Attached Property HeaderLock
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">boolean value</param>
        public static void SetHeaderLock(UIElement element, object value)
        {
            element.SetValue(HeaderLockProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property HeaderLock
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>boolean value</returns>
        public static object GetHeaderLock(UIElement element)
        {
            return element.GetValue(HeaderLockProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used for the Header Lock.
        /// </summary>
        public static readonly DependencyProperty HeaderLockProperty = DependencyProperty.RegisterAttached("HeaderLock", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));

        /// <summary>
        /// Sets the Attached Property RestrainDropDownWidth
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">boolean value</param>
        public static void SetRestrainDropDownWidth(UIElement element, object value)
        {
            element.SetValue(RestrainDropDownWidthProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property RestrainDropDownWidth
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>boolean value</returns>
        public static object GetRestrainDropDownWidth(UIElement element)
        {
            return element.GetValue(RestrainDropDownWidthProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used to restrain the drop down width.
        /// </summary>
        public static readonly DependencyProperty RestrainDropDownWidthProperty = DependencyProperty.RegisterAttached("RestrainDropDownWidth", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));


        #endregion

        #region Focus Border Attached Properties

        /// <summary>
        /// Sets the Attached Property ShowFocusBorder
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">boolean value to specify whether we want to show the focus border or not.</param>
        public static void SetShowFocusBorder(UIElement element, bool value)
        {
            element.SetValue(ShowFocusBorderProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property ShowFocusBorder
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>boolean value</returns>
        public static bool GetShowFocusBorder(UIElement element)
        {
            return (bool)element.GetValue(ShowFocusBorderProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used to specify whether we want to show the focus border or not
        /// </summary>
        public static readonly DependencyProperty ShowFocusBorderProperty = DependencyProperty.RegisterAttached("ShowFocusBorder", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));

        /// <summary>
        /// Sets the Attached Property DisplayOnly
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">boolean value</param>
        public static void SetDisplayOnly(UIElement element, bool value)
        {
            element.SetValue(DisplayOnlyProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property DisplayOnly
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>boolean value</returns>
        public static bool GetDisplayOnly(UIElement element)
        {
            return (bool)element.GetValue(DisplayOnlyProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used to specify whether the header is used as display only.
        /// </summary> 
        public static readonly DependencyProperty DisplayOnlyProperty = DependencyProperty.RegisterAttached("DisplayOnly", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));

        /// <summary>
        /// Sets the Attached Property FixedItemVisibility
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">Visibility Value</param>
        public static void SetFixedItemVisibility(UIElement element, Visibility value)
        {
            element.SetValue(FixedItemVisibilityProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItemVisibility
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Visibility Value</returns>
        public static Visibility GetFixedItemVisibility(UIElement element)
        {
            return (Visibility)element.GetValue(FixedItemVisibilityProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used to specify the visibility for the fixed item
        /// </summary>
        public static readonly DependencyProperty FixedItemVisibilityProperty = DependencyProperty.RegisterAttached("FixedItemVisibility", typeof(Visibility), typeof(AttachedProperties), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Sets the Attached Property FixedItemLabel
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">String Value</param>
        public static void SetFixedItemLabel(UIElement element, string value)
        {
            element.SetValue(FixedItemLabelProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItemLabel
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>String Value</returns>
        public static string GetFixedItemLabel(UIElement element)
        {
            return (string)element.GetValue(FixedItemLabelProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// FixedItemLabel is used for the Header lable for the FixedItem
        /// </summary>
        public static readonly DependencyProperty FixedItemLabelProperty = DependencyProperty.RegisterAttached("FixedItemLabel", typeof(string), typeof(AttachedProperties), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Sets the Attached Property FixedItemHotKey
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">String Value</param>
        public static void SetFixedItemHotKey(UIElement element, string value)
        {
            element.SetValue(FixedItemHotKeyProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItemHotKey
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>String Value</returns>
        public static string GetFixedItemHotKey(UIElement element)
        {
            return (string)element.GetValue(FixedItemHotKeyProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// FixedItemHotKey is used for the hot key for the FixedItem
        /// </summary>
        public static readonly DependencyProperty FixedItemHotKeyProperty = DependencyProperty.RegisterAttached("FixedItemHotKey", typeof(string), typeof(AttachedProperties), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Sets the Attached Property FixedItemCommand
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">ICommand Value</param>
        public static void SetFixedItemCommand(UIElement element, System.Windows.Input.ICommand value)
        {
            element.SetValue(FixedItemCommandProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItemCommand
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>ICommand Value</returns>
        public static System.Windows.Input.ICommand GetFixedItemCommand(UIElement element)
        {
            return (System.Windows.Input.ICommand)element.GetValue(FixedItemCommandProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// FixedItemCommand is used for the Command for the FixedItem.
        /// </summary>
        public static readonly DependencyProperty FixedItemCommandProperty = DependencyProperty.RegisterAttached("FixedItemCommand", typeof(System.Windows.Input.ICommand), typeof(AttachedProperties), new PropertyMetadata(null));

        /// <summary>
        /// Sets the Attached Property FixedItem2Visibility
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">Visibility Value</param>
        public static void SetFixedItem2Visibility(UIElement element, Visibility value)
        {
            element.SetValue(FixedItem2VisibilityProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItem2Visibility
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Visibility Value</returns>
        public static Visibility GetFixedItem2Visibility(UIElement element)
        {
            return (Visibility)element.GetValue(FixedItem2VisibilityProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// This is used to specify the visibility for the second fixed item
        /// </summary>
        public static readonly DependencyProperty FixedItem2VisibilityProperty = DependencyProperty.RegisterAttached("FixedItem2Visibility", typeof(Visibility), typeof(AttachedProperties), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Sets the Attached Property FixedItem2Label
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">String Value</param>
        public static void SetFixedItem2Label(UIElement element, string value)
        {
            element.SetValue(FixedItem2LabelProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItem2Label
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>String Value</returns>
        public static string GetFixedItem2Label(UIElement element)
        {
            return (string)element.GetValue(FixedItem2LabelProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// FixedItem2Label is used for the Header lable for the second FixedItem
        /// </summary>
        public static readonly DependencyProperty FixedItem2LabelProperty = DependencyProperty.RegisterAttached("FixedItem2Label", typeof(string), typeof(AttachedProperties), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Sets the Attached Property FixedItem2Command
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">ICommand Value</param>
        public static void SetFixedItem2Command(UIElement element, System.Windows.Input.ICommand value)
        {
            element.SetValue(FixedItem2CommandProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property FixedItem2Command
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>ICommand Value</returns>
        public static System.Windows.Input.ICommand GetFixedItem2Command(UIElement element)
        {
            return (System.Windows.Input.ICommand)element.GetValue(FixedItem2CommandProperty);
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// FixedItem2Command is used for the Command for the second FixedItem.
        /// </summary>
        public static readonly DependencyProperty FixedItem2CommandProperty = DependencyProperty.RegisterAttached("FixedItem2Command", typeof(System.Windows.Input.ICommand), typeof(AttachedProperties), new PropertyMetadata(null));

        #endregion

        #region HoverBrush Attached Property

        /// <summary>
        /// Get the Attached Property HoverBrush
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>Returns the String value</returns>
        public static string GetHoverBrush(UIElement element)
        {
            var brush = element.GetValue(HoverBrushProperty);
            return brush == null ? null : brush.ToString();
        }

        /// <summary>
        /// Sets the Attached Property HoverBrush
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">Value to be passed in</param>
        public static void SetHoverBrush(UIElement element, string value)
        {
            element.SetValue(HoverBrushProperty, value == null ? null : new BrushConverter().ConvertFromString(value));
        }

        /// <summary>
        /// Register a DependencyProperty with specified property name, property type, owner type, and property metadata.
        /// HoverBrush is used for changing the background of a control when the mouse hovers over it.
        /// </summary>
        public static readonly DependencyProperty HoverBrushProperty = DependencyProperty.RegisterAttached("HoverBrush", typeof(Brush), typeof(AttachedProperties), new PropertyMetadata(null));

        #endregion

        #region SelectionBrush Attached Property

        /// <summary>
        /// Sets the Attached Property SelectionBrush
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">brush value</param>
        public static void SetSelectionBrush(DependencyObject element, Brush value)
        {
            element.SetValue(SelectionBrushProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property SelectionBrush
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>brush value</returns>
        public static Brush GetSelectionBrush(DependencyObject element)
        {
            return (Brush)element.GetValue(SelectionBrushProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for SelectionBrush.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty SelectionBrushProperty = DependencyProperty.RegisterAttached("SelectionBrush", typeof(Brush), typeof(AttachedProperties), new PropertyMetadata(null));

        #endregion

        #region AlternatingRowZeroBackground Attached Property

        /// <summary>
        /// Sets the Attached Property AlternatingRowZeroBackground
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">brush value</param>
        public static void SetAlternatingRowZeroBackground(DependencyObject element, Brush value)
        {
            element.SetValue(AlternatingRowZeroBackgroundProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property AlternatingRowZeroBackground
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>brush value</returns>
        public static Brush GetAlternatingRowZeroBackground(DependencyObject element)
        {
            return (Brush)element.GetValue(AlternatingRowZeroBackgroundProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for AlternatingRowZeroBackground.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty AlternatingRowZeroBackgroundProperty = DependencyProperty.RegisterAttached("AlternatingRowZeroBackground", typeof(Brush), typeof(AttachedProperties), new PropertyMetadata(null));

        #endregion

        #region AlternatingRowOneBackground Attached Property

        /// <summary>
        /// Sets the Attached Property AlternatingRowOneBackground
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">brush value</param>
        public static void SetAlternatingRowOneBackground(DependencyObject element, Brush value)
        {
            element.SetValue(AlternatingRowOneBackgroundProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property AlternatingRowOneBackground
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>brush value</returns>
        public static Brush GetAlternatingRowOneBackground(DependencyObject element)
        {
            return (Brush)element.GetValue(AlternatingRowOneBackgroundProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for AlternatingRowOneBackground.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty AlternatingRowOneBackgroundProperty = DependencyProperty.RegisterAttached("AlternatingRowOneBackground", typeof(Brush), typeof(AttachedProperties), new PropertyMetadata(null));

        #endregion

        #region Slimline attached Property

        /// <summary>
        /// Sets the Attached Property RecognizesAccessKey
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <param name="value">boolean value</param>
        public static void SetRecognizesAccessKey(DependencyObject element, bool value)
        {
            element.SetValue(RecognizesAccessKeyProperty, value);
        }

        /// <summary>
        /// Gets the Attached Property RecognizesAccessKey
        /// </summary>
        /// <param name="element">Passes in the element to which we are attaching the attached property</param>
        /// <returns>boolean value</returns>
        public static bool GetRecognizesAccessKey(DependencyObject element)
        {
            return (bool)element.GetValue(RecognizesAccessKeyProperty);
        }

        /// <summary>
        /// Specify a DependencyProperty as backing store for RecognizesAccessKey.
        /// This enables animation, styling, binding. etc.
        /// </summary>
        public static readonly DependencyProperty RecognizesAccessKeyProperty = DependencyProperty.RegisterAttached("RecognizesAccessKey", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));

        #endregion

        #region Ribbon Attached Properties

        /// <summary>
        /// Sets a value indicating whether the RibbonGroup should be collapsed or expanded.
        /// </summary>
        /// <param name="element">The ribbon group.</param>
        /// <param name="value">True to collapse, false to expand.</param>
		public static void SetRibbonGroupIsCollapsed(UIElement element, bool value)
		{
			element.SetValue(RibbonGroupIsCollapsedProperty, value);
		}

        /// <summary>
        /// Gets a value indicating whether the RibbonGroup is collapsed.
        /// </summary>
        /// <param name="element">The ribbon group.</param>
        /// <returns>True if collapsed, false if expanded.</returns>
		public static bool GetRibbonGroupIsCollapsed(UIElement element)
		{
			return (bool)element.GetValue(RibbonGroupIsCollapsedProperty);
		}

        /// <summary>
        /// Defines the RibbonGroupIsCollapsed dependency property.
        /// </summary>
		public static readonly DependencyProperty RibbonGroupIsCollapsedProperty =
				DependencyProperty.RegisterAttached("RibbonGroupIsCollapsed", typeof(bool), typeof(AttachedProperties), new PropertyMetadata(false));

        /// <summary>
        /// Sets control template to ribbon group dropdown toggle button
        /// </summary>
        /// <param name="element">The ribbon group.</param>
        /// <param name="value">Control template</param>
        public static void SetRibbonDropDownToggleButtonTemplate(UIElement element, ControlTemplate value)
        {
            element.SetValue(RibbonDropDownToggleButtonTemplateProperty, value);
        }

        /// <summary>
        /// Get control template of ribbon group dropdown toggle button
        /// </summary>
        /// <param name="element">ribbon group</param>
        /// <returns>Control template</returns>
        public static ControlTemplate GetRibbonDropDownToggleButtonTemplate(UIElement element)
        {
            return (ControlTemplate)element.GetValue(RibbonDropDownToggleButtonTemplateProperty);
        }

        /// <summary>
        /// Defines the RibbonDropDownToggleButtonTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty RibbonDropDownToggleButtonTemplateProperty = DependencyProperty.RegisterAttached("RibbonDropDownToggleButtonTemplate", typeof(ControlTemplate), typeof(AttachedProperties), new PropertyMetadata(null));
        
        #endregion

    }
}

namespace PRIVARA.UiCore
{
    using System.Windows;

    /// <summary>
    /// Implements attached properties for managing view contexts.
    /// </summary>
    public class ControlManager
    {
        /// <summary>
        /// Used to set the attributes grid item for an element.
        /// </summary>
        public static void SetAttributesGrid(UIElement element, object value)
        {
            element.SetValue(AttributesGridProperty, value);
        }

        /// <summary>
        /// Used to get the attributes grid item for an element.
        /// </summary>
        public static object GetAttributesGrid(UIElement element)
        {
            return element.GetValue(AttributesGridProperty);
        }

        /// <summary>
        /// AttributesGrid attached property
        /// </summary>
        public static readonly DependencyProperty AttributesGridProperty = DependencyProperty.RegisterAttached("AttributesGrid", typeof(object), typeof(ControlManager), new PropertyMetadata(null));
    }
}

namespace PRIVARA.UiCore
{
    using System.Collections.Generic;
    using System.Windows;
    using Infragistics.Windows.DockManager;


    /// <summary>
    /// These helpers create uniquely named dock panes and walk the logical and visual trees to find
    /// the containers that hold a pane.
    /// </summary>
    public static class DockManagerUtilities
    {
        #region Methods

        /// <summary>
        /// Create a new SplitPane.
        /// </summary>
        public static SplitPane CreateSplitPane()
        {
            SplitPane result = new SplitPane
            {
                Name = "Split" + System.Guid.NewGuid().ToString("N")
            };
            return result;
        }

        /// <summary>
        /// Create a new TabGroupPane.
        /// </summary>
        public static TabGroupPane CreateTabGroupPane()
        {
            TabGroupPane result = new TabGroupPane
            {
                Name = "Group" + System.Guid.NewGuid().ToString("N")
            };
            return result;
        }

        /// <summary>
        /// Create a new ContentPane.
        /// </summary>
        public static ContentPane CreateContentPane(string header, object content)
        {
            ContentPane result = new ContentPane
            {
                Header = header,
                CloseAction = PaneCloseAction.RemovePane,
                Content = content,
                Name = "Document" + System.Guid.NewGuid().ToString("N")
            };
            return result;
        }

        /// <summary>
        /// Determines if the object is contained within the XamDockManager's DocumentContentHost.Panes.
        /// </summary>
        /// <param name="childPane">Item on which to perform the test.</param>
        public static bool IsInDocumentContentHost(object childPane)
        {
            var child = childPane as DependencyObject;
            // The walk stops at the XamDockManager, so a DocumentContentHost outside the dock
            // manager that owns the pane is never reported.
            while (child != null && !(child is XamDockManager))
            {
                if (child is DocumentContentHost)
                {
                    return true;
                }
                // The logical parent is preferred, and the visual parent is used only when there
                // is no logical one. This lets the walk cross template boundaries where logical
                // parents are not set.
                child = System.Windows.LogicalTreeHelper.GetParent(child) ?? System.Windows.Media.VisualTreeHelper.GetParent(child);
            }
            return false;
        }

        /// <summary>
        /// Returns the parent SplitPane of a child DockItem.
        /// </summary>
        public static SplitPane GetParentPane(object childPane)
        {
            SplitPane result = null;
            DependencyObject child = childPane as DependencyObject;
            // Unlike the other lookups, this walk does not stop at the XamDockManager. It keeps
            // climbing until a SplitPane is found or the tree ends, and returns null if none is
            // found or the argument is not a DependencyObject.
            while (child != null)
            {
                var parent = System.Windows.LogicalTreeHelper.GetParent(child) ?? System.Windows.Media.VisualTreeHelper.GetParent(child);
                result = parent as SplitPane;
                if (result != null) break;
                child = parent;
            }
            return result;
        }

        /// <summary>
        /// Returns the parent TabGroupPane of a child DockItem.
        /// </summary>
        public static TabGroupPane GetParentTabGroupPane(object childPane)
        {
            TabGroupPane result = null;
            DependencyObject child = childPane as DependencyObject;
            // The search is bounded by the XamDockManager, so a TabGroupPane above the dock
            // manager is never returned. Null is returned when none is found below it.
            while (child != null && !(child is XamDockManager))
            {
                var parent = System.Windows.LogicalTreeHelper.GetParent(child) ?? System.Windows.Media.VisualTreeHelper.GetParent(child);
                result = parent as TabGroupPane;
                if (result != null) break;
                child = parent;
            }
            return result;
        }

        /// <summary>
        /// Returns the parent ToolWindow of a child DockItem.
        /// </summary>
        public static Infragistics.Windows.Controls.ToolWindow GetParentToolWindow(object childPane)
        {
            var child = childPane as DependencyObject;
            // This climbs to the root if needed and returns null when no ToolWindow ancestor
            // exists. Floating panes are the case where one is found.
            while (child != null)
            {
                var parent = System.Windows.LogicalTreeHelper.GetParent(child) ?? System.Windows.Media.VisualTreeHelper.GetParent(child);
                if (parent is Infragistics.Windows.Controls.ToolWindow) return parent as Infragistics.Windows.Controls.ToolWindow;
                child = parent;
            }
            return null;
        }

        /// <summary>
        /// Returns an InitialPaneLocation indicating relative position based on DockingIndicatorPosition.
        /// </summary>
        public static InitialPaneLocation? GetInitialPaneLocation(DockingIndicatorPosition? dragPosition)
        {
            InitialPaneLocation? result;
            // A null position and any position other than the four edges both map to null, meaning
            // no docked location.
            if (dragPosition != null)
            {
                switch (dragPosition)
                {
                    case DockingIndicatorPosition.Top:
                        result = InitialPaneLocation.DockedTop;
                        break;
                    case DockingIndicatorPosition.Left:
                        result = InitialPaneLocation.DockedLeft;
                        break;
                    case DockingIndicatorPosition.Bottom:
                        result = InitialPaneLocation.DockedBottom;
                        break;
                    case DockingIndicatorPosition.Right:
                        result = InitialPaneLocation.DockedRight;
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Returns a Dictionary of all SplitPanes and TabGroupPanes contained with the XamDockManager.
        /// </summary>
        /// <param name="dockManager"></param>
        public static Dictionary<string, FrameworkElement> GetContainerPanes(this XamDockManager dockManager)
        {
            // Keys are element Names. The Create helpers give each SplitPane and TabGroupPane a
            // Guid-based name so that keys stay distinct.
            var containers = new Dictionary<string, FrameworkElement>();
            // Panes docked around the edges are collected first, then the panes inside the
            // document area.
            foreach (var pane in dockManager.Panes)
            {
                containers.GetPanes(pane);
            }

            // Document panes are only looked at when the dock manager's Content is itself the
            // DocumentContentHost.
            if (dockManager.HasDocumentContentHost)
            {
                if (dockManager.Content is DocumentContentHost)
                {
                    foreach (SplitPane pane in ((DocumentContentHost)(dockManager.Content)).Panes)
                    {
                        containers.GetPanes(pane);
                    }
                }
            }
            return containers;
        }

        private static void GetPanes(this Dictionary<string, FrameworkElement> items, SplitPane pane)
        {
            // A SplitPane already in the dictionary is skipped together with its whole subtree, so
            // each split is added and walked only once.
            if (pane == null) return;
            if (items.ContainsKey(pane.Name)) return;

            items.Add(pane.Name, pane);
            // Nested SplitPanes are followed recursively. TabGroupPanes are added but not walked
            // into, and any other child element is ignored.
            foreach (var containerPane in pane.Panes)
            {
                if (containerPane is SplitPane)
                {
                    GetPanes(items, (SplitPane)(object)containerPane);
                }
                else if (containerPane is TabGroupPane)
                {
                    if (!items.ContainsKey(containerPane.Name)) items.Add(containerPane.Name, containerPane);
                }
            }
        }

        /// <summary>
        /// Returns true if the XamDockManager contains one or more panes with content within the Document Area.
        /// </summary>
        /// <param name="dockManager"></param>
        public static bool DocumentAreaHasContent(this XamDockManager dockManager)
        {
            // Only the document area is searched. Content panes docked at the edges or floating do
            // not count.
            if (dockManager.HasDocumentContentHost)
            {
                if (dockManager.Content is DocumentContentHost)
                {
                    foreach (var pane in ((DocumentContentHost)(dockManager.Content)).Panes)
                    {
                        if (HasContentPane(pane)) return true;
                    }
                }
            }

            return false;
        }

        //Recursive method to search through a dockItem to find if any visible ContentPanes are contained within it
        private static bool HasContentPane(object dockItem)
        {
            if (dockItem == null)
                return false;
            if (dockItem is ContentPane)
            {
                // Only Visible counts, so a pane that is Hidden or Collapsed is treated as having
                // no content.
                if (((ContentPane)dockItem).Visibility == Visibility.Visible)
                    return true;
            }
            else if (dockItem is SplitPane)
            {
                foreach (FrameworkElement item in ((SplitPane)dockItem).Panes)
                {
                    if (HasContentPane(item)) return true;
                }
            }
            else if (dockItem is TabGroupPane)
            {
                // Tab groups are searched through their Items, while split panes are searched
                // through Panes.
                foreach (object item in ((TabGroupPane)dockItem).Items)
                {
                    if (HasContentPane(item)) return true;
                }
            }
            return false;
        }

        #endregion Methods
    }
}
