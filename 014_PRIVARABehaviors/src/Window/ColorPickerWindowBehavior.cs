using Infragistics.Controls.Editors.Primitives;
using System;
using System.Windows;
using System.Windows.Interactivity;
namespace PRIVARA.Behaviors.Window
{
    /// <summary>
    /// This class is responsible for controlling the number of ColorPickers that are open at a given time.
    /// You cannot have more than one ColorPickers open at once, attaching this behavior sets that up.
    /// </summary>
    public class ColorPickerWindowBehavior : Behavior<ColorPickerDialog>
    {
        #region Behavior Bag
        /// <summary>
        /// Gets or sets a bool indicating whether the colorpicker is open.
        /// </summary>
        /// <remarks>Set to false to close colorpicker.</remarks>
        public bool IsOpen
        {
            get { return (bool)base.GetValue(IsOpenProperty); }
            set { base.SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsOpen"/> Whether or not the Colorpicker should be closed.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ColorPickerWindowBehavior), new PropertyMetadata(false, OnIsOpenPropertyChanged));
        #endregion Behavior Bag

        #region Fields
        /// <summary>
        /// A reference to an open <see cref="ColorPickerDialog"/>
        /// </summary>
        public static ColorPickerDialog CurrentColorPickerDialog { get; private set; }
        #endregion Fields

        #region Setup

        #region OnAttached
        /// <summary>
        /// Attach behavior to associated <see cref="ColorPickerDialog"/>.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnColorPickerWindowLoaded;
            AssociatedObject.Unloaded += OnColorPickerWindowUnloaded;
        }

        /// <summary>
        /// Detach behavior from associated <see cref="ColorPickerDialog"/>
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            Clear();
        }
        #endregion OnAttached

        /// <summary>
        /// Cleans up after behavior or source gets unloaded.
        /// </summary>
        private void Clear()
        {
            // Clear can run twice, from Unloaded and again from OnDetaching, so it must tolerate
            // an already detached or missing object.
            if (null == this.AssociatedObject)
            {
                return;
            }

            AssociatedObject.Loaded -= OnColorPickerWindowLoaded;
            AssociatedObject.Unloaded -= OnColorPickerWindowUnloaded;
            if (null == this.AssociatedObject.ColorPicker)
            {
                return;
            }
            // The static reference is released only when the dialog's own ColorPicker exists; when
            // it is null the method returns earlier and the reference stays set.
            this.AssociatedObject.ColorPicker.DropDownOpened -= OnColorPickerDropDownOpened;
            if (CurrentColorPickerDialog == this.AssociatedObject)
            {
                CurrentColorPickerDialog = null;
            }
        }

        /// <summary>
        /// Fires when <see cref="IsOpenProperty"/> value has changed.
        /// </summary>
        /// <param name="sender">IsOpen DependancyProperty</param>
        /// <param name="e">Event Arguments.</param>
        private static void OnIsOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The sender is the behavior itself, because the property is registered on
            // ColorPickerWindowBehavior; any other sender is ignored.
            ColorPickerWindowBehavior behavior = sender as ColorPickerWindowBehavior;
            if (null == behavior)
            {
                return;
            }

            // Opening closes whichever dialog is currently tracked before this one is recorded, so
            // at most one dialog is tracked as open at a time.
            if ((bool)e.NewValue)
            {
                CloseCurrentColorPickerDialog();
                CurrentColorPickerDialog = behavior.AssociatedObject;
            }
            else
            {
                // On close, the static reference is cleared only if it still points at this
                // dialog, so a newer dialog that has taken over is not forgotten.
                if (CurrentColorPickerDialog == behavior.AssociatedObject)
                {
                    CurrentColorPickerDialog = null;
                }
            }
        }

        #region Event Handlers
        /// <summary>
        /// Needs to detect if ColorPicker Dialog is created and assign a DropDownOpened event
        /// </summary>
        /// <param name="sender">AssociatedObject <see cref="ColorPickerDialog"/></param>
        /// <param name="e">Event Arguments.</param>
        private void OnColorPickerWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (null == AssociatedObject || null == AssociatedObject.ColorPicker)
            {
                return;
            }

            // Opening any picker's drop-down closes the tracked dialog, unless it is this same
            // dialog, and records this dialog as the tracked one.
            AssociatedObject.ColorPicker.DropDownOpened += OnColorPickerDropDownOpened;
        }

        /// <summary>
        /// Cleans up when Window gets unloaded.
        /// </summary>
        /// <param name="sender">Object that triggers the Unloaded event.  Destoryed <see cref="ColorPickerDialog"/>.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnColorPickerWindowUnloaded(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Fires when associated DropDownOpened event is triggered.
        /// </summary>
        /// <param name="sender">Event Sender or Object triggering event.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnColorPickerDropDownOpened(object sender, EventArgs e)
        {
            if (CurrentColorPickerDialog != AssociatedObject)
            {
                CloseCurrentColorPickerDialog();
            }
            CurrentColorPickerDialog = AssociatedObject;
            
        }


        private static void CloseCurrentColorPickerDialog()
        {
            // Assign the current dialog to a temporary variable.  We can't wait until the dialog is closed because we have to set this dialog to null now.
            // Otherwise, this code would try and close the same dialog twice.  (Setting IsOpen = false triggers code to try to close the current dialog)
            if (null == CurrentColorPickerDialog)
            {
                return;
            }

            // The static field is cleared before IsOpen is set to false. Setting IsOpen re-enters
            // OnIsOpenPropertyChanged, and a still-set field would send the same dialog through
            // the close path a second time.
            var colorPickerWindowToClose = CurrentColorPickerDialog;
            CurrentColorPickerDialog = null;
            colorPickerWindowToClose.IsOpen = false;

        }
        #endregion Event Handlers

        #endregion Setup
    }
}
