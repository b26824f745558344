/*
 * Shows a Popup while this toggle button is checked. The popup's child is a ContentControl that
 * receives PopupContent, PopupContentTemplate and PopupContentTemplateSelector, both from their
 * change callbacks and again in OnApplyTemplate. Checking the button positions the popup from
 * PopupAlignment and PopupPadding, then opens it, and unchecking closes it. When the popup closes
 * itself after an outside click, its Closed handler unchecks the button, unless the left mouse
 * button is held on the button. Dispose detaches that handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.Controls
{
    public class PopupButton : ToggleButton, IDisposable, IDisableButton
    {
        static PopupButton()
        {
            // Makes the control look up a default style keyed to PopupButton instead of using the
            // ToggleButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupButton), new FrameworkPropertyMetadata(typeof(PopupButton)));
        }

        public PopupButton()
        {
            _popupContent = new ContentControl();
            // StaysOpen false lets the popup close on a click outside it, and PopupClosed then
            // brings IsChecked back in line.
            _popup = new Popup
            {
                Child = _popupContent,
                StaysOpen = false,
            };
        }

        /// <summary>
        /// Default gap, in device-independent pixels, between the button and the popup.
        /// </summary>
        const double DefaultPopupPadding = 3;

        private readonly Popup _popup;
        private readonly ContentControl _popupContent;

        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register("PopupContent", typeof(object), typeof(PopupButton),
                new PropertyMetadata(null, OnPopupContentChanged));

        public static readonly DependencyProperty PopupContentTemplateProperty =
            DependencyProperty.Register("PopupContentTemplate", typeof(DataTemplate), typeof(PopupButton),
                new PropertyMetadata(null, OnPopupContentTemplateChanged));

        public static readonly DependencyProperty PopupContentTemplateSelectorProperty =
            DependencyProperty.Register("PopupContentTemplateSelector", typeof(DataTemplateSelector), typeof(PopupButton),
                new PropertyMetadata(null, OnPopupContentTemplateSelectorChanged));

        /// <summary>
        /// Left is the default, so the popup opens below the button with their left edges aligned.
        /// </summary>
        public static readonly DependencyProperty PopupAlignmentProperty =
            DependencyProperty.Register("PopupAlignment", typeof(ButtonMenuAlignment), typeof(PopupButton),
                new PropertyMetadata(ButtonMenuAlignment.Left));

        public static readonly DependencyProperty PopupPaddingProperty =
            DependencyProperty.Register("PopupPadding", typeof(double), typeof(PopupButton), new PropertyMetadata(DefaultPopupPadding));

        private static void OnPopupContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cd = d as PopupButton;
            if (cd == null || cd._popup == null)
            {
                return;
            }
            if (cd._popup == null)
            {
                return;
            }
            cd._popupContent.Content = e.NewValue;
        }

        public object PopupContent
        {
            set { SetValue(PopupContentProperty, value); }
            get { return GetValue(PopupContentProperty); }
        }

        private static void OnPopupContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cd = d as PopupButton;
            if (cd == null || cd._popup == null)
            {
                return; 
            }
            var dt = e.NewValue as DataTemplate;
            // A null template is skipped, so clearing PopupContentTemplate keeps the previous
            // template on the content host until OnApplyTemplate copies the property again.
            if (dt == null)
            {
                return;
            }
            cd._popupContent.ContentTemplate = dt;
        }

        public DataTemplate PopupContentTemplate
        {
            set { SetValue(PopupContentTemplateProperty, value); }
            get { return (DataTemplate) GetValue(PopupContentTemplateProperty); }
        }

        private static void OnPopupContentTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cd = d as PopupButton;
            if (cd == null || cd._popup == null)
            {
                return;
            }

            var dt = e.NewValue as DataTemplateSelector;

            // As with the template, a null selector leaves the previous selector in place.
            if (dt == null)
            {
                return;
            }
            cd._popupContent.ContentTemplateSelector = dt;
        }

        public DataTemplateSelector PopupContentTemplateSelector
        {
            set { SetValue(PopupContentTemplateSelectorProperty, value); }
            get { return (DataTemplateSelector)GetValue(PopupContentTemplateSelectorProperty); }
        }

        public ButtonMenuAlignment PopupAlignment
        {
            set { SetValue(PopupAlignmentProperty, value); }
            get { return (ButtonMenuAlignment)GetValue(PopupAlignmentProperty); }
        }

        public double PopupPadding
        {
            set { SetValue(PopupPaddingProperty, value); }
            get { return (double)GetValue(PopupPaddingProperty); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Forced to two states so every click goes through OnChecked or OnUnchecked; an
            // indeterminate step would leave the popup as it was.
            IsThreeState = false;

            _popup.IsOpen = false;
            _popup.PlacementTarget = this;
            _popup.Closed += PopupClosed;

            // Re-syncs the content host with the current property values, including null template
            // values that the change callbacks skip.
            _popupContent.Content = PopupContent;
            _popupContent.ContentTemplate = PopupContentTemplate;
            _popupContent.ContentTemplateSelector = PopupContentTemplateSelector;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);

            // Recomputed on every open, so changes to the alignment, the padding or the button's
            // size since the last open take effect.
            SetPopupPosition();

            _popup.IsOpen = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);

            // The popup may already be closed, for example when PopupClosed unchecked the button
            // after the popup closed itself.
            if (_popup.IsOpen == false)
            {
                return;
            }
            _popup.IsOpen = false;
        }

        /// <summary>
        /// True between a left-button press and release on this control; PopupClosed reads it.
        /// </summary>
        private bool _leftMouseDown;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _leftMouseDown = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _leftMouseDown = false;
            base.OnMouseLeftButtonUp(e);
        }

        private void PopupClosed(object sender, EventArgs e)
        {
            // IsChecked is a bool?, so b is true only when the button is unchecked; a null
            // IsChecked gives null, falls through and is set to false.
            var b = !IsChecked;
            // While the left button is held on this control, the close leaves IsChecked for the
            // button's own click handling to set.
            if (b == true || _leftMouseDown)
            {
                return;
            }
            IsChecked = false;
        }

        private void SetPopupPosition()
        {
            _popup.PlacementTarget = this;
            switch (PopupAlignment)
            {
                case ButtonMenuAlignment.Left:
                    // Places the popup under the button, left edges aligned, pushed down by
                    // PopupPadding.
                    _popup.Placement = PlacementMode.Bottom;
                    _popup.VerticalOffset = PopupPadding;
                    break;
                case ButtonMenuAlignment.Right:
                    // Left placement puts the popup's right edge at the button's left edge.
                    // Shifting right by ActualWidth aligns the right edges, and shifting down by
                    // ActualHeight plus the padding moves it below. For an 80×24 button with
                    // padding 3, the popup's top sits 27 below the button's top. Any other
                    // alignment value keeps the placement and offsets as last set.
                    _popup.Placement = PlacementMode.Left;
                    
                    _popup.HorizontalOffset = ActualWidth;
                    _popup.VerticalOffset = ActualHeight + PopupPadding;
                    break;
            }
        }

        public void Dispose()
        {
            _popup.Closed -= PopupClosed;
        }

        /// <summary>
        /// Explicit interface member that forwards to UIElement.IsHitTestVisible.
        /// </summary>
        bool IDisableButton.IsHitTestVisible
        {
            get { return IsHitTestVisible; }
            set { IsHitTestVisible = value; }

        }
    }
}
