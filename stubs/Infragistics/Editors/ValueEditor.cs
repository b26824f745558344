// Stands in for the Infragistics WPF v21.2 Editors library: the ValueEditor base, constraints and commands.
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.Editors.Events;

namespace Infragistics.Windows.Editors
{
    public enum InvalidValueBehavior { Default, DisplayErrorMessage, RetainValue, RevertValue }
    public enum DropDownButtonDisplayMode { Always, MouseOver, OnlyInEditMode, Never }
    public enum EditModeEndingReason { UserAccept, UserCancel, LostFocus }

    /// <summary>Limits on the values an editor accepts.</summary>
    public class ValueConstraint : DependencyObjectNotifier
    {
        /// <summary>
        /// These are plain properties in this stub, so they cannot be binding targets and raise no
        /// change notice, while in the library they are dependency properties.
        /// </summary>
        public object MinInclusive { get; set; }
        public object MaxInclusive { get; set; }
        public object MinExclusive { get; set; }
        public object MaxExclusive { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public bool Nullable { get; set; } = true;
        public string RegexPattern { get; set; }
        public IEnumerable Enumeration { get; set; }
        public bool HasMinInclusive => MinInclusive != null;
        public bool HasMaxInclusive => MaxInclusive != null;
        public bool HasMinExclusive => MinExclusive != null;
        public bool HasMaxExclusive => MaxExclusive != null;

        /// <summary>Checks <paramref name="value"/> against every limit that is set.</summary>
        public bool Validate(object value, Type targetType, out string errorMessage)
        {
            errorMessage = null;
            if (value == null || (value is string s0 && s0.Length == 0 && targetType != typeof(string)))
            {
                if (!Nullable) errorMessage = "A value is required.";
                return Nullable;
            }
            string text = Convert.ToString(value, CultureInfo.CurrentCulture);
            if (MinLength > 0 && text.Length < MinLength) { errorMessage = "The value is too short."; return false; }
            if (MaxLength > 0 && text.Length > MaxLength) { errorMessage = "The value is too long."; return false; }
            if (!string.IsNullOrEmpty(RegexPattern) && !System.Text.RegularExpressions.Regex.IsMatch(text, RegexPattern)) { errorMessage = "The value does not match the pattern."; return false; }
            if (Enumeration != null)
            {
                bool found = false;
                foreach (object item in Enumeration)
                    if (Equals(item, value)) { found = true; break; }
                if (!found) { errorMessage = "The value is not in the list."; return false; }
            }
            if (MinInclusive != null && Compare(value, MinInclusive) < 0) { errorMessage = "The value is below " + MinInclusive + "."; return false; }
            if (MaxInclusive != null && Compare(value, MaxInclusive) > 0) { errorMessage = "The value is above " + MaxInclusive + "."; return false; }
            if (MinExclusive != null && Compare(value, MinExclusive) <= 0) { errorMessage = "The value must be above " + MinExclusive + "."; return false; }
            if (MaxExclusive != null && Compare(value, MaxExclusive) >= 0) { errorMessage = "The value must be below " + MaxExclusive + "."; return false; }
            return true;
        }

        private static int Compare(object value, object limit)
        {
            if (value is IComparable comparable)
            {
                object converted = limit.GetType() == value.GetType() ? limit : Convert.ChangeType(limit, value.GetType(), CultureInfo.InvariantCulture);
                return comparable.CompareTo(converted);
            }
            return 0;
        }
    }

    public static class MaskedEditorCommands
    {
        public static readonly RoutedCommand SelectAll = new RoutedCommand("SelectAll", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand SelectSection = new RoutedCommand("SelectSection", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand SpinUp = new RoutedCommand("SpinUp", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand SpinDown = new RoutedCommand("SpinDown", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand ToggleDropDown = new RoutedCommand("ToggleDropDown", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand Delete = new RoutedCommand("Delete", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand Copy = new RoutedCommand("Copy", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand Cut = new RoutedCommand("Cut", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand Paste = new RoutedCommand("Paste", typeof(MaskedEditorCommands));
        public static readonly RoutedCommand Undo = new RoutedCommand("Undo", typeof(MaskedEditorCommands));
    }

    /// <summary>
    /// Base of the editors: holds a Value and its Text, and an edit mode in which the text is edited
    /// and, on leaving with accepted changes, turned back into the value.
    /// </summary>
    public abstract class ValueEditor : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ValueEditor),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextPropertyChanged));
        public static readonly DependencyProperty ValueTypeProperty = DependencyProperty.Register("ValueType", typeof(Type), typeof(ValueEditor), new FrameworkPropertyMetadata(typeof(string)));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(ValueEditor), new FrameworkPropertyMetadata(null, OnDisplayAffectingChanged));
        public static readonly DependencyProperty FormatProviderProperty = DependencyProperty.Register("FormatProvider", typeof(IFormatProvider), typeof(ValueEditor));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ValueEditor));
        public static readonly DependencyProperty ValueConstraintProperty = DependencyProperty.Register("ValueConstraint", typeof(ValueConstraint), typeof(ValueEditor));
        public static readonly DependencyProperty InvalidValueBehaviorProperty = DependencyProperty.Register("InvalidValueBehavior", typeof(InvalidValueBehavior), typeof(ValueEditor));
        public static readonly DependencyProperty ValueToTextConverterProperty = DependencyProperty.Register("ValueToTextConverter", typeof(IValueConverter), typeof(ValueEditor), new FrameworkPropertyMetadata(null, OnDisplayAffectingChanged));
        public static readonly DependencyProperty ValueToDisplayTextConverterProperty = DependencyProperty.Register("ValueToDisplayTextConverter", typeof(IValueConverter), typeof(ValueEditor), new FrameworkPropertyMetadata(null, OnDisplayAffectingChanged));
        /// <summary>
        /// IsAlwaysInEditMode is stored but never read here, so losing focus still ends edit mode,
        /// while in the library it keeps the editor in edit mode.
        /// </summary>
        public static readonly DependencyProperty IsAlwaysInEditModeProperty = DependencyProperty.Register("IsAlwaysInEditMode", typeof(bool), typeof(ValueEditor));
        private static readonly DependencyPropertyKey IsInEditModePropertyKey = DependencyProperty.RegisterReadOnly("IsInEditMode", typeof(bool), typeof(ValueEditor), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsInEditModeProperty = IsInEditModePropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey DisplayTextPropertyKey = DependencyProperty.RegisterReadOnly("DisplayText", typeof(string), typeof(ValueEditor), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DisplayTextProperty = DisplayTextPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey IsValueValidPropertyKey = DependencyProperty.RegisterReadOnly("IsValueValid", typeof(bool), typeof(ValueEditor), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty IsValueValidProperty = IsValueValidPropertyKey.DependencyProperty;

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(ValueEditor));
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(ValueEditor));
        public static readonly RoutedEvent EditModeStartingEvent = EventManager.RegisterRoutedEvent("EditModeStarting", RoutingStrategy.Bubble, typeof(EventHandler<EditModeStartingEventArgs>), typeof(ValueEditor));
        public static readonly RoutedEvent EditModeStartedEvent = EventManager.RegisterRoutedEvent("EditModeStarted", RoutingStrategy.Bubble, typeof(EventHandler<EditModeStartedEventArgs>), typeof(ValueEditor));
        public static readonly RoutedEvent EditModeEndingEvent = EventManager.RegisterRoutedEvent("EditModeEnding", RoutingStrategy.Bubble, typeof(EventHandler<EditModeEndingEventArgs>), typeof(ValueEditor));
        public static readonly RoutedEvent EditModeEndedEvent = EventManager.RegisterRoutedEvent("EditModeEnded", RoutingStrategy.Bubble, typeof(EventHandler<EditModeEndedEventArgs>), typeof(ValueEditor));
        public static readonly RoutedEvent EditModeValidationErrorEvent = EventManager.RegisterRoutedEvent("EditModeValidationError", RoutingStrategy.Bubble, typeof(EventHandler<EditModeValidationErrorEventArgs>), typeof(ValueEditor));

        private bool syncing;
        private bool isFocusWithin;
        private FrameworkElement focusSite;

        protected ValueEditor()
        {
            IsKeyboardFocusWithinChanged += (s, e) =>
            {
                bool now = (bool)e.NewValue;
                if (now == isFocusWithin) return;
                isFocusWithin = now;
                OnIsFocusWithinChanged(now);
            };
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Type ValueType { get => (Type)GetValue(ValueTypeProperty); set => SetValue(ValueTypeProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public IFormatProvider FormatProvider { get => (IFormatProvider)GetValue(FormatProviderProperty); set => SetValue(FormatProviderProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public ValueConstraint ValueConstraint { get => (ValueConstraint)GetValue(ValueConstraintProperty); set => SetValue(ValueConstraintProperty, value); }
        public InvalidValueBehavior InvalidValueBehavior { get => (InvalidValueBehavior)GetValue(InvalidValueBehaviorProperty); set => SetValue(InvalidValueBehaviorProperty, value); }
        public IValueConverter ValueToTextConverter { get => (IValueConverter)GetValue(ValueToTextConverterProperty); set => SetValue(ValueToTextConverterProperty, value); }
        public IValueConverter ValueToDisplayTextConverter { get => (IValueConverter)GetValue(ValueToDisplayTextConverterProperty); set => SetValue(ValueToDisplayTextConverterProperty, value); }
        public bool IsAlwaysInEditMode { get => (bool)GetValue(IsAlwaysInEditModeProperty); set => SetValue(IsAlwaysInEditModeProperty, value); }
        /// <summary>Setting true starts edit mode; setting false ends it keeping the edited value.</summary>
        public bool IsInEditMode
        {
            get => (bool)GetValue(IsInEditModeProperty);
            set
            {
                if (value) StartEditMode();
                else EndEditMode(true, true);
            }
        }
        public string DisplayText => (string)GetValue(DisplayTextProperty);
        public bool IsValueValid => (bool)GetValue(IsValueValidProperty);

        /// <summary>The value the editor had when edit mode started.</summary>
        public object OriginalValue { get; private set; }


        public bool IsFocusWithin => isFocusWithin;

        /// <summary>True while the editor is shown inside another control, such as a grid cell.</summary>
        public bool IsEmbedded => Host != null;

        /// <summary>The element hosting the editor (a CellValuePresenter in a grid), or null.</summary>
        public FrameworkElement Host { get; set; }

        /// <summary>The element of the template that takes the keyboard focus (PART_FocusSite).</summary>
        protected FrameworkElement FocusSite => focusSite;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged { add => AddHandler(ValueChangedEvent, value); remove => RemoveHandler(ValueChangedEvent, value); }
        public event RoutedPropertyChangedEventHandler<string> TextChanged { add => AddHandler(TextChangedEvent, value); remove => RemoveHandler(TextChangedEvent, value); }
        public event EventHandler<EditModeStartingEventArgs> EditModeStarting { add => AddHandler(EditModeStartingEvent, value); remove => RemoveHandler(EditModeStartingEvent, value); }
        public event EventHandler<EditModeStartedEventArgs> EditModeStarted { add => AddHandler(EditModeStartedEvent, value); remove => RemoveHandler(EditModeStartedEvent, value); }
        public event EventHandler<EditModeEndingEventArgs> EditModeEnding { add => AddHandler(EditModeEndingEvent, value); remove => RemoveHandler(EditModeEndingEvent, value); }
        public event EventHandler<EditModeEndedEventArgs> EditModeEnded { add => AddHandler(EditModeEndedEvent, value); remove => RemoveHandler(EditModeEndedEvent, value); }
        public event EventHandler<EditModeValidationErrorEventArgs> EditModeValidationError { add => AddHandler(EditModeValidationErrorEvent, value); remove => RemoveHandler(EditModeValidationErrorEvent, value); }

        public abstract bool CanEditType(Type type);

        public abstract bool CanRenderType(Type type);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FrameworkElement site = GetTemplateChild("PART_FocusSite") as FrameworkElement;
            if (!ReferenceEquals(site, focusSite))
            {
                focusSite = site;
                OnFocusSiteChanged();
            }
        }

        protected virtual void OnFocusSiteChanged() { }

        /// <summary>A standalone editor edits while the focus is within it; a grid starts and ends the edit of its cell editors.</summary>
        protected virtual void OnIsFocusWithinChanged(bool gotFocus)
        {
            if (IsEmbedded) return;
            if (gotFocus) StartEditMode();
            else EndEditMode(true, false);
        }

        /// <summary>Enters edit mode unless read-only or a handler of EditModeStarting cancels.</summary>
        public bool StartEditMode()
        {
            if (IsInEditMode) return true;
            var starting = new EditModeStartingEventArgs(this) { RoutedEvent = EditModeStartingEvent };
            OnEditModeStarting(starting);
            if (starting.Cancel) return false;
            OriginalValue = Value;
            SetValue(IsInEditModePropertyKey, true);
            RefreshText(true);
            OnEditModeStarted(new EditModeStartedEventArgs(this) { RoutedEvent = EditModeStartedEvent });
            return true;
        }

        public void EndEditMode(bool acceptChanges, bool force)
        {
            if (!IsInEditMode) return;
            var ending = new EditModeEndingEventArgs(this, acceptChanges, force) { RoutedEvent = EditModeEndingEvent };
            OnEditModeEnding(ending);
            if (ending.Cancel && !force) return;
            bool accepted = ending.AcceptChanges;
            if (accepted && !CommitText())
            {
                // Only RetainValue is acted on here, so DisplayErrorMessage shows nothing to the
                // user, whereas the library displays the error message.
                if (!force && InvalidValueBehavior == InvalidValueBehavior.RetainValue) return;
                accepted = false;
            }
            if (!accepted)
                Value = OriginalValue;
            SetValue(IsInEditModePropertyKey, false);
            RefreshText(false);
            OnEditModeEnded(new EditModeEndedEventArgs(this, accepted) { RoutedEvent = EditModeEndedEvent });
        }

        /// <summary>Turns the edited text into the value; false (and EditModeValidationError) when it is not valid.</summary>
        private bool CommitText()
        {
            if (!TryConvertText(Text, out object value, out string error) || (ValueConstraint != null && !ValueConstraint.Validate(value, ValueType, out error)))
            {
                SetValue(IsValueValidPropertyKey, false);
                var args = new EditModeValidationErrorEventArgs(this, error) { RoutedEvent = EditModeValidationErrorEvent, InvalidValueBehavior = InvalidValueBehavior };
                RaiseEvent(args);
                return false;
            }
            SetValue(IsValueValidPropertyKey, true);
            syncing = true;
            try { Value = value; }
            finally { syncing = false; }
            return true;
        }

        protected virtual void OnEditModeStarting(EditModeStartingEventArgs e)
        {
            if (IsReadOnly) e.Cancel = true;
            RaiseEvent(e);
        }

        protected virtual void OnEditModeStarted(EditModeStartedEventArgs e) => RaiseEvent(e);

        protected virtual void OnEditModeEnding(EditModeEndingEventArgs e) => RaiseEvent(e);

        protected virtual void OnEditModeEnded(EditModeEndedEventArgs e) => RaiseEvent(e);

        protected virtual void OnValueChanged(object previousValue, object currentValue)
            => RaiseEvent(new RoutedPropertyChangedEventArgs<object>(previousValue, currentValue, ValueChangedEvent));

        protected virtual void OnTextChanged(string previousValue, string currentValue)
            => RaiseEvent(new RoutedPropertyChangedEventArgs<string>(previousValue, currentValue, TextChangedEvent));

        /// <summary>Converts text typed by the user into a value of ValueType.</summary>
        protected virtual bool TryConvertText(string text, out object value, out string error)
        {
            error = null;
            IValueConverter converter = ValueToTextConverter;
            CultureInfo culture = FormatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
            Type type = ValueType ?? typeof(string);
            try
            {
                if (converter != null)
                    value = converter.ConvertBack(text, type, this, culture);
                else if (string.IsNullOrEmpty(text) && type != typeof(string))
                    value = null;
                else
                {
                    Type target = System.Nullable.GetUnderlyingType(type) ?? type;
                    value = target == typeof(object) || target == typeof(string) ? text : Convert.ChangeType(text, target, culture);
                }
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                value = null;
                error = ex.Message;
                return false;
            }
        }

        /// <summary>The text shown for a value: edit text in edit mode, display text otherwise.</summary>
        protected virtual string ConvertValueToText(object value, bool forEditing)
        {
            CultureInfo culture = FormatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
            IValueConverter converter = forEditing ? ValueToTextConverter : (ValueToDisplayTextConverter ?? ValueToTextConverter);
            if (converter != null)
                return converter.Convert(value, typeof(string), this, culture) as string ?? string.Empty;
            if (value == null) return string.Empty;
            if (!forEditing && !string.IsNullOrEmpty(Format) && value is IFormattable formattable)
                return formattable.ToString(Format, culture);
            return Convert.ToString(value, culture);
        }

        private void RefreshText(bool forEditing)
        {
            string text = ConvertValueToText(Value, forEditing);
            SetValue(DisplayTextPropertyKey, ConvertValueToText(Value, false));
            syncing = true;
            try { Text = text; }
            finally { syncing = false; }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (ValueEditor)d;
            if (!editor.syncing)
                editor.RefreshText(editor.IsInEditMode);
            else
                editor.SetValue(DisplayTextPropertyKey, editor.ConvertValueToText(e.NewValue, false));
            editor.OnValueChanged(e.OldValue, e.NewValue);
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (ValueEditor)d;
            if (!editor.syncing && !editor.IsInEditMode && editor.TryConvertText((string)e.NewValue, out object value, out _))
            {
                editor.syncing = true;
                try { editor.Value = value; }
                finally { editor.syncing = false; }
            }
            editor.OnTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static void OnDisplayAffectingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((ValueEditor)d).RefreshText(((ValueEditor)d).IsInEditMode);
    }
}

namespace Infragistics.Windows.Editors.Events
{
    public class EditModeStartingEventArgs : Infragistics.Windows.Controls.Events.CancelableRoutedEventArgs
    {
        public EditModeStartingEventArgs(ValueEditor editor) { Editor = editor; }
        public ValueEditor Editor { get; }
    }

    public class EditModeStartedEventArgs : RoutedEventArgs
    {
        public EditModeStartedEventArgs(ValueEditor editor) { Editor = editor; }
        public ValueEditor Editor { get; }
    }

    public class EditModeEndingEventArgs : Infragistics.Windows.Controls.Events.CancelableRoutedEventArgs
    {
        public EditModeEndingEventArgs(ValueEditor editor, bool acceptChanges, bool force) { Editor = editor; AcceptChanges = acceptChanges; Force = force; Reason = acceptChanges ? EditModeEndingReason.UserAccept : EditModeEndingReason.UserCancel; }
        public EditModeEndingReason Reason { get; }
        public ValueEditor Editor { get; }
        public bool AcceptChanges { get; set; }
        public bool Force { get; }
    }

    public class EditModeEndedEventArgs : RoutedEventArgs
    {
        public EditModeEndedEventArgs(ValueEditor editor, bool changesAccepted) { Editor = editor; ChangesAccepted = changesAccepted; }
        public ValueEditor Editor { get; }
        public bool ChangesAccepted { get; }
    }

    public class EditModeValidationErrorEventArgs : RoutedEventArgs
    {
        public EditModeValidationErrorEventArgs(ValueEditor editor, string errorMessage) { Editor = editor; ErrorMessage = errorMessage; }
        public ValueEditor Editor { get; }
        public string ErrorMessage { get; set; }
        public InvalidValueBehavior InvalidValueBehavior { get; set; }
    }
}
