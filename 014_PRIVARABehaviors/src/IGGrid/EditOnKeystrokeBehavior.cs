/*
 * Starts cell editing in a XamDataGrid when a key is pressed on an active cell whose field allows
 * editing, using the grid's PreviewKeyDown while the behavior is attached. Each keystroke is first
 * filtered through the dependency-property switches: navigation keys, Delete and whatever
 * IsClipboardOperation reports are left alone when their Ignore flag is set, and every Ignore flag
 * defaults to true. F2 is the only key the handler marks handled, and DisableF2ToEdit lets F2 be
 * swallowed without entering edit mode.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
namespace PRIVARA.Behaviors.IGGrid
{
    public class EditOnKeystrokeBehavior : Behavior<XamDataGrid>
    {
        /// <summary>
        /// With the defaults (DisableF2ToEdit false, every Ignore flag true), an unconfigured
        /// behavior lets navigation, Delete, Ctrl and Shift keystrokes pass through and starts
        /// editing on the rest.
        /// </summary>
        public static readonly DependencyProperty DisableF2ToEditProperty = DependencyProperty.Register("DisableF2ToEdit", typeof(bool), typeof(EditOnKeystrokeBehavior), new PropertyMetadata(false));
        public static readonly DependencyProperty IgnoreNavigationKeysProperty = DependencyProperty.Register("IgnoreNavigationKeys", typeof(bool), typeof(EditOnKeystrokeBehavior), new PropertyMetadata(true));
        public static readonly DependencyProperty IgnoreDeleteKeyProperty = DependencyProperty.Register("IgnoreDeleteKey", typeof(bool), typeof(EditOnKeystrokeBehavior), new PropertyMetadata(true));
        public static readonly DependencyProperty IgnoreClipboardOperationsProperty = DependencyProperty.Register("IgnoreClipboardOperations", typeof(bool), typeof(EditOnKeystrokeBehavior), new PropertyMetadata(true));
        public static readonly DependencyProperty IgnoreShiftKeyProperty = DependencyProperty.Register("IgnoreShiftKey", typeof(bool), typeof(EditOnKeystrokeBehavior), new PropertyMetadata(true));
        public static readonly DependencyProperty IgnoreCtrlKeyProperty = DependencyProperty.Register("IgnoreCtrlKey", typeof(bool), typeof(EditOnKeystrokeBehavior), new PropertyMetadata(true));
        public bool DisableF2ToEdit
        {
            get { return (bool)GetValue(DisableF2ToEditProperty); }
            set { SetValue(DisableF2ToEditProperty, value); }
        }
        public bool IgnoreNavigationKeys
        {
            get { return (bool)GetValue(IgnoreNavigationKeysProperty); }
            set { SetValue(IgnoreNavigationKeysProperty, value); }
        }
        public bool IgnoreDeleteKey
        {
            get { return (bool)GetValue(IgnoreDeleteKeyProperty); }
            set { SetValue(IgnoreDeleteKeyProperty, value); }
        }
        public bool IgnoreClipboardOperations
        {
            get { return (bool)GetValue(IgnoreClipboardOperationsProperty); }
            set { SetValue(IgnoreClipboardOperationsProperty, value); }
        }
        public bool IgnoreShiftKey
        {
            get { return (bool)GetValue(IgnoreShiftKeyProperty); }
            set { SetValue(IgnoreShiftKeyProperty, value); }
        }
        public bool IgnoreCtrlKey
        {
            get { return (bool)GetValue(IgnoreCtrlKeyProperty); }
            set { SetValue(IgnoreCtrlKeyProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewKeyDown tunnels, so this check runs before the grid's own KeyDown handling of
            // the same key.
            AssociatedObject.PreviewKeyDown += AssociatedObjectPreviewKeyDown;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObjectPreviewKeyDown;
        }

        private void AssociatedObjectPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With no active cell, or a field that does not allow editing, there is nothing to
            // edit and the key is left to normal processing.
            if (AssociatedObject.ActiveCell == null || !AssociatedObject.ActiveCell.Field.AllowEditResolved)
                return;

            if ((IsNavigationKey(e) && IgnoreNavigationKeys) || (IsClipboardOperation(e) && IgnoreClipboardOperations)
                || (e.Key == Key.Delete && IgnoreDeleteKey))
                return;

            // Only F2 is consumed; every other key stays unhandled and keeps routing after
            // StartEditMode has been issued below.
            e.Handled = (e.Key == Key.F2);
            // When F2 editing is disabled, F2 is swallowed without starting edit mode; every other
            // key still starts editing.
            if (DisableF2ToEdit && e.Key == Key.F2)
                return;

            AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
        }

        private bool IsClipboardOperation(KeyEventArgs e)
        {
            var isCtrl = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            var isShift = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            Key key = e.Key;
            // Because IgnoreCtrlKey and IgnoreShiftKey default to true, any key held with Ctrl or
            // Shift counts here; for example Shift+A returns true and so does not start editing
            // unless IgnoreShiftKey is cleared. The Ctrl+C and Ctrl+V tests only decide the result
            // once IgnoreCtrlKey is false.
            if ((isCtrl && key == Key.V) || (isCtrl && key == Key.C) || (isCtrl && isShift && key == Key.V)
                || (isCtrl && IgnoreCtrlKey) || (isShift && IgnoreShiftKey))
                return true;

            return false;
        }

        private bool IsNavigationKey(KeyEventArgs e)
        {
            var isCtrl = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            var isShift = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            Key key = e.Key;
            // The plain Tab, Home and End tests ignore modifiers, so they already match Shift+Tab,
            // Ctrl+Home and Ctrl+End; arrows and paging keys also match in any modifier state.
            if (key == Key.Tab || (isShift && key == Key.Tab) || key == Key.Home || (isCtrl && key == Key.Home)
                || key == Key.End || (isCtrl && key == Key.End) || key == Key.Right || key == Key.Left
                || key == Key.Up || key == Key.Down || key == Key.PageUp
                || key == Key.PageDown)
                return true;

            return false;
        }
    }

}
