/*
 * Lets the user rename a grid field's label in place by swapping the displayed content for a named
 * TextBox from the label presenter's template. Edit mode starts on double-click, on Return, on Tab
 * from a neighbouring purpose label, or when PurposeToEdit is set to this field's Name. It ends on
 * focus loss, Return or Tab, which commit through SetPurposeCallback, or on Escape, which discards
 * the edit. Each change to the editor text runs ValidationCallback, and its result decides whether
 * a commit goes through. The template parts are found in Loaded, so editing needs Loaded to have
 * run first; a PurposeToEdit request that comes earlier is stored and replayed there.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;

using Infragistics.Windows.DataPresenter;

using PRIVARA.Utilities;

using Behavior = System.Windows.Interactivity.Behavior;

namespace PRIVARA.Behaviors.Depreciation
{
    public class EditPurposeBehavior : Behavior<LabelPresenter>
    {
        #region Fields

        /// <summary>
        /// The callback receives null, the text at edit start and the current editor text; a null
        /// or blank return means valid, and anything else is shown as the error tooltip and blocks
        /// the commit.
        /// </summary>
        public static readonly DependencyProperty ValidationCallbackProperty =
            DependencyProperty.Register("ValidationCallback", typeof(Func<object, string, string, string>), typeof(EditPurposeBehavior),
                new PropertyMetadata(null));
        /// <summary>
        /// Receives the original and the new text when a valid, changed edit is committed;
        /// replacing it mid-edit first commits the pending edit to the old callback.
        /// </summary>
        public static readonly DependencyProperty SetPurposeCallbackProperty =
            DependencyProperty.Register("SetPurposeCallback", typeof(Action<string, string>), typeof(EditPurposeBehavior),
                new PropertyMetadata(null, OnSetPurposeCallbackChanged));
        /// <summary>
        /// Setting this to a field Name asks the matching presenter to edit; ExitEditMode resets it
        /// to an empty string, so the same name can be requested again and still raise a change
        /// notification.
        /// </summary>
        public static readonly DependencyProperty PurposeToEditProperty =
            DependencyProperty.Register("PurposeToEdit", typeof(string), typeof(EditPurposeBehavior),
                new PropertyMetadata(null, OnPurposeToEditChanged));

        /// <summary>
        /// Element names looked up in the presenter's template; LabelContent, PurposeEditor and
        /// DeleteButton must exist or Loaded throws, while the Validation border and the tooltip
        /// path are optional.
        /// </summary>
        private const string ValidationName = "Validation";
        private const string EditorName = "PurposeEditor";
        private const string LabelContentName = "LabelContent";
        private const string DeleteButtonName = "DeleteButton";
        private const string ToolTipTargetName = "path";

        private ContentPresenter _labelContent;
        private TextBox _editor;
        private Button _deleteButton;

        /// <summary>
        /// Set when the delete button is double-clicked, so that the presenter's double-click
        /// handler skips entering edit mode for that gesture.
        /// </summary>
        private bool _isDeleteDoubleClick;
        /// <summary>
        /// Result of the latest validation; reset to true on entry, and ApplyValue refuses to
        /// commit while it is false.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Remembers a matching PurposeToEdit request that arrived before Loaded had found the
        /// template parts; Loaded consumes it once.
        /// </summary>
        private bool _editPurpose;
        /// <summary>
        /// True only from the moment the queued EnterEditMode work runs until ExitEditMode; it
        /// guards the focus, text-changed and exit handlers.
        /// </summary>
        private bool _inEditMode;

        /// <summary>
        /// Editor text captured on entry; it detects unchanged edits, is the first argument to both
        /// callbacks and restores the editor on exit.
        /// </summary>
        private string _originalText;
        #endregion // Fields

        #region Constructors

        ///
        /// Initializes a new EditPurposeBehavior
        ///
        public EditPurposeBehavior()
        {
        }

        #endregion // Constructors

        #region ValidationCallbackProperty

        /// <summary>
        /// Gets/sets the action that will be invoked to validate new purpose values.
        /// </summary>
        public Func<object, string, string, string> ValidationCallback
        {
            get { return (Func<object, string, string, string>)GetValue(ValidationCallbackProperty); }
            set { SetValue(ValidationCallbackProperty, value); }
        }
        #endregion // ValidationCallbackProperty

        #region SetPurposeCallbackProperty

        private static void OnSetPurposeCallbackChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditPurposeBehavior behavior = d as EditPurposeBehavior;
            if (behavior == null)
                return;

            behavior.CompleteEditModeOnPurposeCallbackChange(e.NewValue as Action<string, string>, e.OldValue as Action<string, string>);
        }

        private void CompleteEditModeOnPurposeCallbackChange(Action<string, string> newPurposeCallback,
            Action<string, string> previousPurposeCallback)
        {
            // Only a real replacement of a non-null callback during an edit matters; for example,
            // editing "Rent" to "Lease" and then swapping callbacks calls the old one with
            // ("Rent", "Lease").
            if (_inEditMode && previousPurposeCallback != null && newPurposeCallback != previousPurposeCallback)
                ExitEditMode(previousPurposeCallback);
        }

        /// <summary>
        /// Gets/sets the action that will be used to set the new purpose value.
        /// </summary>
        public Action<string, string> SetPurposeCallback
        {
            get { return (Action<string, string>)GetValue(SetPurposeCallbackProperty); }
            set { SetValue(SetPurposeCallbackProperty, value); }
        }
        #endregion // SetPurposeCallbackProperty

        #region PurposeToEditProperty

        private static void OnPurposeToEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditPurposeBehavior behavior = d as EditPurposeBehavior;
            if (behavior == null)
                return;

            var purpose = e.NewValue as string;
            // Blank values, including the empty string written by ExitEditMode, and names of other
            // fields are ignored, so only the presenter whose field Name matches reacts.
            if (string.IsNullOrWhiteSpace(purpose) || ((FieldItem)((DataItemPresenter)behavior.AssociatedObject).Field).Name != purpose)
                return;

            // Before Loaded the template parts are unknown, so the request is deferred to
            // AssociatedObjectLoaded.
            if (behavior._labelContent == null)
                behavior._editPurpose = true;
            else
                behavior.EnterEditMode();
        }

        /// <summary>
        /// Gets/sets the Purpose to edit. Only a <see cref="LabelPresenter"/> whose field Name equals
        /// this value will enter edit mode.
        /// </summary>
        public string PurposeToEdit
        {
            get { return (string)GetValue(PurposeToEditProperty); }
            set { SetValue(PurposeToEditProperty, value); }
        }
        #endregion // PurposeToEditProperty


        #region Member Methods

        /// <summary>
        /// Enters edit mode for the associated <see cref="LabelPresenter"/>.
        /// </summary>
        public void EnterEditMode()
        {
            // The switch is queued on the dispatcher, so _inEditMode stays false until the queued
            // work runs; that work reads _labelContent and _editor, which exist only after Loaded.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _editor.Text = _labelContent.Content.ToString();

                _labelContent.Visibility = Visibility.Collapsed;
                _editor.Visibility = Visibility.Visible;

                Keyboard.Focus(_editor);

                // The baseline is the label's displayed content as text, so validation and
                // ApplyValue compare against exactly what was shown.
                _originalText = _editor.Text;
                _isValid = true;
                _inEditMode = true;
            }));
        }
        #endregion // Member Methods

        #region Base Class Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObjectLoaded;
            AssociatedObject.MouseDoubleClick += AssociatedObjectMouseDoubleClick;
            AssociatedObject.KeyDown += AssociatedObjectKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            AssociatedObject.MouseDoubleClick -= AssociatedObjectMouseDoubleClick;
            AssociatedObject.KeyDown -= AssociatedObjectKeyDown;

            // The editor and button handlers were attached in Loaded, which may never have run,
            // hence the null checks.
            if (_editor != null)
            {
                _editor.LostKeyboardFocus -= EditorLostKeyboardFocus;
                _editor.KeyDown -= EditorKeyDown;
                _editor.TextChanged -= EditorTextChanged;
            }

            if (_deleteButton != null)
                _deleteButton.MouseDoubleClick -= DeleteButtonMouseDoubleClick;
        }
        #endregion // Base Class Overrides

        #region Event Handlers

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            _labelContent = PHDWinWPFHelper.GetDescendantByName(AssociatedObject, LabelContentName) as ContentPresenter;
            if (_labelContent == null)
                throw new InvalidOperationException("Cannot locate LabelContent in the template.");

            _editor = PHDWinWPFHelper.GetDescendantByName(AssociatedObject, EditorName) as TextBox;
            if (_editor == null)
                throw new InvalidOperationException("Cannot locate PurposeEditor in the template.");

            _deleteButton = PHDWinWPFHelper.GetDescendantByName(AssociatedObject, DeleteButtonName) as Button;
            if (_deleteButton == null)
                throw new InvalidOperationException("Cannot locate DeleteButton in the template.");

            // Handlers are attached only after all three parts are found; a deferred PurposeToEdit
            // request is then replayed, now that EnterEditMode can reach the parts.
            _deleteButton.MouseDoubleClick += DeleteButtonMouseDoubleClick;
            _editor.LostKeyboardFocus += EditorLostKeyboardFocus;
            _editor.KeyDown += EditorKeyDown;

            _editor.TextChanged += EditorTextChanged;
            if (_editPurpose)
            {
                _editPurpose = false;
                EnterEditMode();
            }
        }

        private void DeleteButtonMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _isDeleteDoubleClick = true;
            e.Handled = true;
        }

        private void AssociatedObjectMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click that began on the delete button clears the flag and is ignored, so
            // deleting does not also open the editor.
            if (_isDeleteDoubleClick)
            {
                _isDeleteDoubleClick = false;
                return;
            }

            if (_inEditMode)
                return;

            EnterEditMode();
        }

        private void AssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            // The second argument says which element raised the key, not whether an edit is
            // running: false means the presenter itself, and true (in EditorKeyDown) means the
            // editor.
            e.Handled = HandleKeyDown(e.Key, false);
        }

        private void EditorLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the editor while editing commits, so moving focus to another purpose with
            // Tab or the arrows also saves this one.
            if (!_inEditMode)
                return;

            ExitEditMode(SetPurposeCallback);
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = HandleKeyDown(e.Key, true);
        }

        private void EditorTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_inEditMode)
                return;

            // Validation runs only when the template has a border named Validation and a
            // ValidationCallback is set; the tooltip path may be absent.
            Border b = PHDWinWPFHelper.GetDescendantByName(AssociatedObject, ValidationName) as Border;
            if (b == null)
                return;

            Path path = PHDWinWPFHelper.GetDescendantByName(AssociatedObject, ToolTipTargetName) as Path;
            if (ValidationCallback == null)
                return;
            // For example, with original "Rent" and empty text, the callback may return a message;
            // _isValid then becomes false, the border turns opaque and the path shows the message.
            // A blank return hides the border again.
            var validationResult = ValidationCallback(null, _originalText, _editor.Text);

            _isValid = string.IsNullOrWhiteSpace(validationResult);

            b.ToolTip = null;

            if (path != null && !_isValid)
                path.ToolTip = validationResult;

            b.Opacity = _isValid ? 0 : 1;
        }
        #endregion // Event Handlers

        #region Member Methods

        private void ApplyValue(Action<string, string> purposesCallback)
        {
            // Invalid or unchanged text is not committed; for example, "Rent" typed back to "Rent"
            // calls no callback and leaves the label alone.
            if (!_isValid || _editor.Text == _originalText)
                return;

            // The callback is optional, but the field's Label is updated for every committed value
            // either way.
            if (purposesCallback != null)
                purposesCallback(_originalText, _editor.Text);

            ((FieldItem)((DataItemPresenter)AssociatedObject).Field).Label = _editor.Text;
        }

        private void ExitEditMode(Action<string, string> applyValueCallback = null)
        {
            if (!_inEditMode)
                return;

            // A null callback, as on Escape, skips ApplyValue and discards the edit.
            if (applyValueCallback != null)
                ApplyValue(applyValueCallback);

            // The text is reset while _inEditMode is still true, so EditorTextChanged validates
            // once more with both texts equal to the original before edit mode is cleared.
            _editor.Text = _originalText;
            _inEditMode = false;
            // Clearing PurposeToEdit re-enters OnPurposeToEditChanged with an empty value, which
            // returns at once.
            PurposeToEdit = string.Empty;

            _editor.Visibility = Visibility.Collapsed;

            _labelContent.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// For Tab: finds the next purpose label in the same cell panel and starts editing through
        /// that label's own behavior; false lets HandleKeyDown fall back to ordinary tabbing.
        /// </summary>
        private bool EditNextPurpose()
        {
            LabelPresenter labelPresenter = GetNextPurposePresenter();

            if (labelPresenter == null)
                return false;

            EditPurposeBehavior behavior = GetEditBehavior(labelPresenter);
            if (behavior == null)
                return false;

            behavior.EnterEditMode();

            return true;
        }

        private bool EditPreviousPurpose()
        {
            LabelPresenter labelPresenter = GetPreviousPurposePresenter();

            if (labelPresenter == null)
                return false;

            EditPurposeBehavior behavior = GetEditBehavior(labelPresenter);
            if (behavior == null)
                return false;

            behavior.EnterEditMode();

            return true;
        }

        /// <summary>
        /// Moves keyboard focus only; when called from the editor, the focus change makes the
        /// editor lose focus, which commits through EditorLostKeyboardFocus.
        /// </summary>
        private bool FocusNextPurpose()
        {
            LabelPresenter labelPresenter = GetNextPurposePresenter();

            if (labelPresenter == null)
                return false;

            Keyboard.Focus(labelPresenter);

            return true;
        }

        private bool FocusPreviousPurpose()
        {
            LabelPresenter labelPresenter = GetPreviousPurposePresenter();

            if (labelPresenter == null)
                return false;

            Keyboard.Focus(labelPresenter);

            return true;
        }

        /// <summary>
        /// Sibling labels are reached through this ancestor panel; without one, every navigation
        /// method returns null or false.
        /// </summary>
        private VirtualizingDataRecordCellPanel GetPanel()
        {
            return AssociatedObject.GetAncestorByType<VirtualizingDataRecordCellPanel>();
        }

        /// <summary>
        /// Walks the children from index 0 until it reaches the presenter or a child that is not a
        /// LabelPresenter, and returns the index where it stopped; for children [A, B, C] and
        /// presenter B the result is 1.
        /// </summary>
        private int GetPresenterIndex(DependencyObject panel, LabelPresenter presenter)
        {
            if (panel == null)
                return -1;

            int index = 0;
            LabelPresenter p = VisualTreeHelper.GetChild(panel, 0) as LabelPresenter;

            while (p != null && p != presenter)
            {
                p = VisualTreeHelper.GetChild(panel, ++index) as LabelPresenter;
            }

            return index;
        }

        private LabelPresenter GetNextPurposePresenter()
        {
            VirtualizingDataRecordCellPanel panel = GetPanel();
            if (panel == null)
                return null;

            // The search starts just after this presenter and skips non-label children; only a
            // child that passes IsPurposePresenter is returned.
            int index = GetPresenterIndex(panel, AssociatedObject) + 1;

            int count = VisualTreeHelper.GetChildrenCount(panel);
            for (int i = index; i < count; i++)
            {
                LabelPresenter labelPresenter = VisualTreeHelper.GetChild(panel, i) as LabelPresenter;
                if (labelPresenter == null)
                    continue;

                if (IsPurposePresenter(labelPresenter))
                    return labelPresenter;
            }

            return null;
        }

        private LabelPresenter GetPreviousPurposePresenter()
        {
            VirtualizingDataRecordCellPanel panel = GetPanel();
            if (panel == null)
                return null;

            int index = GetPresenterIndex(panel, AssociatedObject) - 1;
            if (index < 0)
                return null;

            for (int i = index; i >= 0; i--)
            {
                LabelPresenter labelPresenter = VisualTreeHelper.GetChild(panel, i) as LabelPresenter;
                if (labelPresenter == null)
                    continue;

                if (IsPurposePresenter(labelPresenter))
                    return labelPresenter;
            }

            return null;
        }

        private bool IsPurposePresenter(LabelPresenter presenter)
        {
            if (presenter == null)
                return false;

            // A purpose is a field bound PassThru or Virtual whose FieldItem Name is not blank;
            // other labels are skipped by navigation.
            return (presenter.Field.BindingType == BindingType.PassThru ||
                presenter.Field.BindingType == BindingType.Virtual) &&
                !string.IsNullOrWhiteSpace(((FieldItem)presenter.Field).Name);
        }

        private EditPurposeBehavior GetEditBehavior(LabelPresenter presenter)
        {
            if (presenter == null)
                return null;

            return Interaction.GetBehaviors(presenter).FirstOrDefault(behavior => behavior is EditPurposeBehavior) as EditPurposeBehavior;
        }

        private bool HandleKeyDown(Key key, bool isInEditMode)
        {
            // Alt and Ctrl combinations are left unhandled.
            if (PHDWinWPFHelper.AltKeyIsDown || PHDWinWPFHelper.ControlKeyIsDown)
                return false;

            bool handled = true;

            switch (key)
            {
                // Return commits from the editor and starts editing from the label.
                case Key.Return:
                    if (isInEditMode)
                        ExitEditMode(SetPurposeCallback);
                    else
                        EnterEditMode();
                    break;
                // The arrows navigate only from the editor; on the label they stay unhandled.
                case Key.Right:
                    if (isInEditMode)
                        handled = FocusNextPurpose();
                    else
                        handled = false;
                    break;
                case Key.Left:
                    if (isInEditMode)
                        handled = FocusPreviousPurpose();
                    else
                        handled = false;
                    break;
                // Tab first tries to edit the neighbouring purpose label; only when none exists
                // does it commit this edit and move focus with TabToNextControl, whose result
                // becomes the handled flag.
                case Key.Tab:
                    FocusNavigationDirection direction;

                    if (PHDWinWPFHelper.ShiftKeyIsDown)
                    {
                        direction = FocusNavigationDirection.Previous;
                        handled = EditPreviousPurpose();
                    }
                    else
                    {
                        direction = FocusNavigationDirection.Next;
                        handled = EditNextPurpose();
                    }

                    if (!handled)
                    {
                        if (isInEditMode)
                            ExitEditMode(SetPurposeCallback);

                        handled = PHDWinWPFHelper.TabToNextControl(AssociatedObject, direction);
                    }
                    break;
                // Escape discards the edit by exiting without a callback.
                case Key.Escape:
                    if (isInEditMode)
                    {
                        ExitEditMode();
                        handled = true;
                    }
                    else
                    {
                        handled = false;
                    }
                    break;
                default:
                    handled = false;
                    break;
            }

            return handled;
        }
        #endregion // Member Methods
    }
}
