using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGEditors
{
    /// <summary>
    /// Behavior to switch the mask of a masked editor between stream gravity and API gravity formats
    /// </summary>
    public class GravityEditMaskBehavior : Behavior<XamMaskedEditor>
    {
        /// <summary>
        /// Dependency property for the DisplaySG property
        /// </summary>
        public static readonly DependencyProperty DisplaySGProperty = DependencyProperty.Register("DisplaySG", typeof(bool), typeof(GravityEditMaskBehavior), new PropertyMetadata(new PropertyChangedCallback(OnDisplaySGChanged)));

        private static void OnDisplaySGChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Callbacks can only run for this type because the property is registered on it; the
            // check guards the cast.
            if (!(d is GravityEditMaskBehavior panel))
            {
                return;
            }

            // Runs only once the behavior is attached; earlier changes are applied on load.
            if (panel.AssociatedObject != null)
            {
                panel.UpdateMask();
            }
        }

        /// <summary>
        /// Indicates whether to display the stream gravity for edit masked editor
        /// </summary>
        public bool DisplaySG
        {
            get { return (bool)GetValue(DisplaySGProperty); }
            set { SetValue(DisplaySGProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The mask is reapplied on load, on entering edit mode and on leaving it, so a
            // DisplaySG change made while unattached still takes effect.
            AssociatedObject.Loaded += OnEditorLoaded;
            AssociatedObject.EditModeStarted += OnEditorEditModeStarted;
            AssociatedObject.EditModeEnded += OnEditorEditModeEnded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnEditorLoaded;
            AssociatedObject.EditModeStarted -= OnEditorEditModeStarted;
            AssociatedObject.EditModeEnded -= OnEditorEditModeEnded;
        }


        private void UpdateMask()
        {
            // Stream gravity uses one integer digit and three decimals, API gravity three integer
            // digits and one decimal.
            AssociatedObject.Mask = DisplaySG ? "{double:1.3}" : "{double:3.1}";
        }

        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Mask = DisplaySG ? "{double:1.3}" : "{double:3.1}";
        }

        private void OnEditorEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            AssociatedObject.Mask = DisplaySG ? "{double:1.3}" : "{double:3.1}";
            // Selecting everything lets a typed value replace the old one instead of being merged
            // into the mask.
            AssociatedObject.SelectAll();
        }

        private void OnEditorEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            AssociatedObject.Mask = DisplaySG ? "{double:1.3}" : "{double:3.1}";
        }
    }
}
