/*
 * A WPF numeric text editor built on the Infragistics XamTextEditor. It filters typed characters
 * and text changes down to digits, a leading sign, one decimal character, group separators and,
 * optionally, exponent notation. One converter instance formats the bound value for display and
 * parses edited text back into a double, int or padded string, depending on ValueType. Parsed
 * values are clamped to the ValueConstraint bounds when edit mode ends, when the converter writes
 * back, and when the Up/Down keys step the value. The culture's decimal, group and negative-sign
 * characters are read once, in the constructor, and every parse and format step uses them.
 */
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
    public class NumberEditor : XamTextEditor
    {
        #region Constructors/Destructors/Event Handlers

        /// <summary>
        /// Sets up the text and display converters, then reads the separator characters that every
        /// later validation and formatting step depends on.
        /// </summary>
        public NumberEditor()
            : base()
        {
            var converter = new InputToNumberConverter();
            // The same converter instance serves both the edit text and the display text, so both
            // go through GetDisplayString.
            this.ValueToTextConverter = converter;
            this.ValueToDisplayTextConverter = converter;

            // Runs only here, so a culture change after construction does not update
            // DecimalCharacter, ThousandsSeparatorCharacter or NegativeSignCharacter.
            this.GetLocalizedSpecialCharacters();
        }

        #endregion // Constructors/Destructors/Event Handlers

        #region Declarations

        /// <summary>
        /// Converts between the bound value and the displayed text, but only when the converter
        /// parameter is a NumberEditor; any other parameter passes the value through unchanged in
        /// both directions.
        /// </summary>
        public class InputToNumberConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var editor = parameter as NumberEditor;
                if (editor == null)
                {
                    return value;
                }

                string rawString;
                // While editing, the editor's live Text is formatted rather than the value, so
                // what the user has typed is not replaced by the last committed value.
                if (editor.IsInEditMode)
                {
                    rawString = editor.Text;
                }
                else
                {
                    // Outside edit mode the value is flattened first, so a double like 1234.5
                    // becomes "1234.5" with no grouping before GetDisplayString applies the
                    // configured format.
                    rawString = editor.FlatValueToString(value);
                }

                string text = editor.GetDisplayString(rawString);

                return text;
            }

            /// <summary>
            /// Parses the text according to ValueType and returns the parsed number, or the nearest
            /// ValueConstraint bound when it falls outside the range.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var editor = parameter as NumberEditor;
                if (editor == null)
                {
                    return value;
                }

                object number = editor.GetNumberValue(value);

                // attempt to enforce the min / max limits before writing the result to the binding source - too many client errors related to this.
                var constrainedValue = editor.ConstrainNumber(number);
                if (constrainedValue != null)
                {
                    // ConstrainNumber returns null for an in-range value, so the parsed number is
                    // kept unless a bound replaces it.
                    number = constrainedValue;
                }

                return number;
            }
        }

        #endregion Declarations

        #region Constants

        /// <summary>
        /// Default magnitude limits for exponent display: positive numbers at or below 0.000001 or
        /// above 1,000,000 are shown in scientific form when AllowScientificNotation is on.
        /// </summary>
        private const double DefaultScientificNotationMin = 1E-06;
        private const double DefaultScientificNotationMax = 1000000;

        #endregion // Constants

        #region Dependency Properties

        /// <summary>
        /// Changes to the properties that use OnSettingsPropertyChanged reformat the displayed text
        /// through RefreshNumber.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register(
                "DecimalPlaces",
                typeof(int),
                typeof(NumberEditor),
                new PropertyMetadata(0,
                    new PropertyChangedCallback(NumberEditor.OnSettingsPropertyChanged)));

        public static readonly DependencyProperty HideTrailingZeroDecimalPlacesProperty =
            DependencyProperty.Register(
                "HideTrailingZeroDecimalPlaces",
                typeof(bool),
                typeof(NumberEditor),
                new PropertyMetadata(false,
                    new PropertyChangedCallback(NumberEditor.OnSettingsPropertyChanged)));

        /// <summary>
        /// Used through GetDefaultNumber when the text is empty and AllowNull is false; an
        /// Int32-typed editor truncates it, so 2.9 becomes 2.
        /// </summary>
        public static readonly DependencyProperty DefaultNumberProperty =
            DependencyProperty.Register(
                "DefaultNumber",
                typeof(double),
                typeof(NumberEditor),
                new PropertyMetadata(0.0d));

        public static readonly DependencyProperty AllowNullProperty =
            DependencyProperty.Register(
                "AllowNull",
                typeof(bool),
                typeof(NumberEditor),
                new PropertyMetadata(false));

        /// <summary>
        /// When set, it is called with the value at the end of an accepted edit; returning false
        /// turns the edit into a rejected one.
        /// </summary>
        public static readonly DependencyProperty ValidateCallbackProperty =
            DependencyProperty.Register(
                "ValidateCallback",
                typeof(Func<object, ValueEditor, bool>),
                typeof(NumberEditor),
                new PropertyMetadata(null));

        /// <summary>
        /// OnReset acts only when the value changes to true, so the property must return to false
        /// before it can cancel an edit again.
        /// </summary>
        public static readonly DependencyProperty ResetProperty =
            DependencyProperty.Register(
                "Reset",
                typeof(bool),
                typeof(NumberEditor),
                new PropertyMetadata(false, new PropertyChangedCallback(NumberEditor.OnReset)));

        /// <summary>
        /// Shown instead of the number, outside edit mode, when the parsed number matches
        /// ReplacementTextValue.
        /// </summary>
        public static readonly DependencyProperty ReplacementTextProperty =
            DependencyProperty.Register(
                "ReplacementText",
                typeof(string),
                typeof(NumberEditor),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ReplacementTextValueProperty =
            DependencyProperty.Register(
                "ReplacementTextValue",
                typeof(object),
                typeof(NumberEditor),
                new PropertyMetadata(null));

        public static readonly DependencyProperty AllowNegativeNumbersProperty =
            DependencyProperty.Register(
                "AllowNegativeNumbers",
                typeof(bool),
                typeof(NumberEditor),
                new PropertyMetadata(true,
                    new PropertyChangedCallback(NumberEditor.OnSettingsPropertyChanged)));

        public static readonly DependencyProperty ShowThousandsSeparatorProperty =
            DependencyProperty.Register(
                "ShowThousandsSeparator",
                typeof(bool),
                typeof(NumberEditor),
                new PropertyMetadata(true,
                    new PropertyChangedCallback(NumberEditor.OnSettingsPropertyChanged)));

        /// <summary>
        /// Step size for Up/Down on double and string-typed values; int values always step by 1.
        /// </summary>
        public static readonly DependencyProperty IncrementDecrementDoubleProperty =
            DependencyProperty.Register(
                "IncrementDecrementDouble",
                typeof(double),
                typeof(NumberEditor),
                new PropertyMetadata(1.0d));

        public static readonly DependencyProperty AllowScientificNotationProperty =
            DependencyProperty.Register(
                "AllowScientificNotation",
                typeof(bool),
                typeof(NumberEditor),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ScientificNotationMinProperty =
            DependencyProperty.Register(
                "ScientificNotationMin",
                typeof(double),
                typeof(NumberEditor),
                new PropertyMetadata(DefaultScientificNotationMin));

        public static readonly DependencyProperty ScientificNotationMaxProperty =
            DependencyProperty.Register(
                "ScientificNotationMax",
                typeof(double),
                typeof(NumberEditor),
                new PropertyMetadata(DefaultScientificNotationMax));

        #endregion // Dependency Properties

        #region Private Properties

        /// <summary>
        /// Set while OnTextChanged restores the previous text, so the nested OnTextChanged raised
        /// by that restore skips validation.
        /// </summary>
        private bool _correctingInvalidTextChange;

        // If an instance of NumberEditor is first applied to
        // RichTextBoxText being edited in-place, e.g. when dragging it over an existing text,
        // then funny things happen - unless we StartEditMode (allow the edit to happen) on DragEnter)
        private bool _enteringEditModeFromDragDropAction;

        #endregion // Private Properties

        #region Properties

        /// <summary>
        /// These are fallbacks, replaced by the first character of the culture's separators and
        /// sign when the culture supplies them.
        /// </summary>
        public char DecimalCharacter { get; private set; } = '.';
        public char ThousandsSeparatorCharacter { get; private set; } = ',';
        public char NegativeSignCharacter { get; private set; } = '-';

        /// <summary>
        /// False for int-typed editors and whenever DecimalPlaces is 0 or negative; input
        /// validation, coercion and trailing-zero padding all depend on it.
        /// </summary>
        public bool AllowDecimals { get { return this.ValueType != typeof(int) && this.DecimalPlaces > 0; } }
        public int DecimalPlaces
        {
            get { return (int)this.GetValue(DecimalPlacesProperty); }
            set { this.SetValue(DecimalPlacesProperty, value); }
        }
        public bool HideTrailingZeroDecimalPlaces
        {
            get { return (bool)this.GetValue(HideTrailingZeroDecimalPlacesProperty); }
            set { this.SetValue(HideTrailingZeroDecimalPlacesProperty, value); }
        }
        public double DefaultNumber
        {
            get { return (double)this.GetValue(DefaultNumberProperty); }
            set { this.SetValue(DefaultNumberProperty, value); }
        }
        public bool AllowNull
        {
            get { return (bool)this.GetValue(AllowNullProperty); }
            set { this.SetValue(AllowNullProperty, value); }
        }
        public bool Reset
        {
            get { return (bool)this.GetValue(ResetProperty); }
            set { this.SetValue(ResetProperty, value); }
        }
        public Func<object, ValueEditor, bool> ValidateCallback
        {
            get { return (Func<object, ValueEditor, bool>)this.GetValue(ValidateCallbackProperty); }
            set { this.SetValue(ValidateCallbackProperty, value); }
        }
        public string ReplacementText
        {
            get { return (string)this.GetValue(ReplacementTextProperty); }
            set { this.SetValue(ReplacementTextProperty, value); }
        }
        public object ReplacementTextValue
        {
            get { return this.GetValue(ReplacementTextValueProperty); }
            set { this.SetValue(ReplacementTextValueProperty, value); }
        }
        public bool AllowNegativeNumbers
        {
            get { return (bool)this.GetValue(AllowNegativeNumbersProperty); }
            set { this.SetValue(AllowNegativeNumbersProperty, value); }
        }
        public bool ShowThousandsSeparator
        {
            get { return (bool)this.GetValue(ShowThousandsSeparatorProperty); }
            set { this.SetValue(ShowThousandsSeparatorProperty, value); }
        }
        public double IncrementDecrementDouble
        {
            get { return (double)this.GetValue(IncrementDecrementDoubleProperty); }
            set { this.SetValue(IncrementDecrementDoubleProperty, value); }
        }
        public bool AllowScientificNotation
        {
            get { return (bool)this.GetValue(AllowScientificNotationProperty); }
            set { this.SetValue(AllowScientificNotationProperty, value); }
        }
        public double ScientificNotationMin
        {
            get { return (double)this.GetValue(ScientificNotationMinProperty); }
            set { this.SetValue(ScientificNotationMinProperty, value); }
        }
        public double ScientificNotationMax
        {
            get { return (double)this.GetValue(ScientificNotationMaxProperty); }
            set { this.SetValue(ScientificNotationMaxProperty, value); }
        }

        #endregion // Properties

        #region Static Methods

        /// <summary>
        /// Reformats the visible text when a display setting changes; RefreshNumber does nothing
        /// while the control is unloaded, in edit mode or empty.
        /// </summary>
        private static void OnSettingsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumberEditor ed = d as NumberEditor;
            ed?.RefreshNumber();
        }

        private static void OnReset(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool reset = (bool)e.NewValue;
            if (reset)
            {
                NumberEditor ed = d as NumberEditor;
                if (ed != null && ed.IsInEditMode)
                {
                    // Ends edit mode with acceptChanges false and force true, so text typed since
                    // editing began is not committed.
                    ed.EndEditMode(false, true);
                    ed.IsInEditMode = false; // rarely EndEditMode won't actually exit edit mode, but still reset its state.
                }
            }
        }
        #endregion // Static Methods

        #region Base Class Overrides

        /// <summary>
        /// Validates each new text and, if it is not a well-formed number string, puts the previous
        /// text back and keeps the base handler from seeing the rejected text.
        /// </summary>
        protected override void OnTextChanged(string previousValue, string currentValue)
        {
            // Reject - limit the user to entering proper numbers. This event will fire for some incidental changes
            // such as the caret position, so only process it when we know we have a change.

            bool validChange = true;
            if (!_correctingInvalidTextChange)
            {
                try
                {
                    validChange = IsValidNumberString(currentValue);
                    if (validChange == false)
                    {
                        // Need to set this flag here to avoid second evaluation on retry
                        _correctingInvalidTextChange = true;

                        // Setting Text raises OnTextChanged again; because the flag is set, that
                        // nested call skips validation and passes the restored text to the base
                        // class.
                        this.Text = previousValue;
                    }
                }
                finally
                {
                    _correctingInvalidTextChange = false;
                }
            }

            // Stays false after a rejected change, so the base class only sees the restored text
            // from the nested call.
            if (validChange)
            {
                base.OnTextChanged(previousValue, currentValue);
            }
        }

        /// <summary>
        /// Filters each typed chunk before it reaches the text. Digits always pass, a decimal
        /// character passes only if no decimal is present or the selection being replaced holds it,
        /// and a sign passes only at caret 0 when the text does not already start with one or a
        /// selection is being overwritten.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.Text == null)
            {
                return;
            }

            bool validChange = false;

            // A whitespace-only input trims to empty, and All on an empty string is true, so it is
            // let through as well.
            var inputString = e.Text.Trim();

            // Input string will be empty if it is being set by autocomplete
            if (inputString.All(c => char.IsNumber(c)))
            {
                validChange = true;
            }
            else if (AllowScientificNotation && IsExponentString(inputString))
            {
                // Only the typed chunk is checked here; the full resulting text is checked again
                // in OnTextChanged.
                validChange = IsValidExponentString(inputString);
            }
            else if (AllowDecimals && inputString.Contains(DecimalCharacter))
            {
                if (this.Text.IndexOf(DecimalCharacter) < 0 || this.SelectedText.Contains(DecimalCharacter))
                {
                    validChange = true;
                }
            }
            else if (AllowNegativeNumbers && inputString.Contains(NegativeSignCharacter))
            {
                // We only want the negative sign as the first character
                if (this.SelectionStart == 0)
                {
                    if (this.Text.IndexOf(NegativeSignCharacter) != 0 || this.SelectionLength > 0)
                    {
                        validChange = true;
                    }
                }
            }

            if (!validChange)
            {
                // Marking the event handled drops the characters, which covers anything not listed
                // above, including a typed group separator.
                e.Handled = true;
                return;
            }

            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// In edit mode, Up and Down step the value and select the result, and Shift+Tab moves
        /// focus backward when the editor is not embedded.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Support arrow keys to increment/decrement number
            if (this.IsInEditMode)
            {
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                        {
                            if (!this.IsReadOnly)
                            {
                                this.IncrementDecrementNumber(e.Key == Key.Up);
                                this.SelectAll();
                                e.Handled = true;
                            }
                            // Returns even when the editor is read-only, so Up/Down never reach
                            // the base class while editing.
                            return;
                        }

                    case Key.Tab:
                        {
                            if (this.IsEmbedded == false)
                            {
                                // moving backwards with shift+tab doesn't work for ultragrid - must implement here
                                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                                    e.Handled = true;
                                    return;
                                }
                            }
                            break;
                        }
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Enters edit mode as a drag comes over the control; the flag keeps OnEditModeStarted from
        /// selecting all the text during the drag.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            try
            {
                _enteringEditModeFromDragDropAction = true;
                // Any exception from StartEditMode is discarded, and the finally block clears the
                // flag either way, before the base drag handling runs.
                this.StartEditMode();
            }
            catch
            {

            }
            finally
            {
                _enteringEditModeFromDragDropAction = false;
            }

            base.OnDragEnter(e);
        }

        /// <summary>
        /// Replaces the display text with the raw value for editing. For example, a value of 2.5
        /// with DecimalPlaces 2 gives "2.5", which AppendTrailingDecimals pads to "2.50"; an empty
        /// value with AllowNull false becomes "0.00".
        /// </summary>
        protected override void OnEditModeStarted(EditModeStartedEventArgs e)
        {
            var text = FlatValueToString(this.Value);

            // which components to render after the number?
            if ((string.IsNullOrEmpty(text) && AllowNull) || HideTrailingZeroDecimalPlaces)
            {
                // An empty nullable value stays empty instead of being padded to zero, and
                // HideTrailingZeroDecimalPlaces shows the value without padding.
                this.Text = text;
            }
            else
            {
                this.Text = AppendTrailingDecimals(text);
            }

            base.OnEditModeStarted(e);

            if (!_enteringEditModeFromDragDropAction)
            {
                // Selecting all lets the first keystroke replace the number; it is skipped during
                // a drag so the drop position is not lost.
                this.SelectAll();
            }
        }

        /// <summary>
        /// On an accepted edit, an out-of-range number is replaced by its bound's ToString, for
        /// example 150 with a MaxInclusive of 100 becomes "100". Then the optional ValidateCallback
        /// can veto the commit.
        /// </summary>
        protected override void OnEditModeEnding(EditModeEndingEventArgs e)
        {
            if (e.AcceptChanges)
            {
                // GetNumberValue reads the current Text; on empty text it returns the default
                // number, which ConstrainNumber also clamps.
                object number = this.ConstrainNumber(this.GetNumberValue());
                if (number != null)
                {
                    this.Text = number.ToString();
                }
                else if (string.IsNullOrWhiteSpace(this.Text) && !AllowNull)
                {
                    // required field
                    this.Value = GetDefaultNumber();
                }

                if (this.ValidateCallback != null)
                {
                    // The callback sees Value as it stands here, before the base class commits the
                    // edited text.
                    if (!this.ValidateCallback((object)this.Value, this))
                    {
                        e.AcceptChanges = false;
                    }
                }
            }

            base.OnEditModeEnding(e);
        }

        /// <summary>
        /// After the edit, a null value is replaced with the default when nulls are not allowed. A
        /// rejected edit on a standalone editor with no ValidateCallback puts focus back and
        /// re-enters edit mode.
        /// </summary>
        protected override void OnEditModeEnded(EditModeEndedEventArgs e)
        {
            if (this.Value == null && !AllowNull && e.ChangesAccepted)
            {
                this.Value = GetDefaultNumber();
            }

            base.OnEditModeEnded(e);

            if (e.ChangesAccepted == false && this.IsEmbedded == false && this.ValidateCallback == null)
            {
                // Not done when a ValidateCallback exists, because that callback's own rejection
                // would otherwise trap focus in the editor.
                this.Focus();
                this.SelectAll();
                this.StartEditMode();
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // A triple click selects the whole text.
            if (e.ClickCount == 3)
            {
                this.SelectAll();
            }
        }

        protected override void OnIsFocusWithinChanged(bool gotFocus)
        {
            base.OnIsFocusWithinChanged(gotFocus);

            // Selecting on focus gain matches the select-all done when edit mode starts.
            if (gotFocus)
            {
                this.SelectAll();
            }
        }

        #endregion // Base Class Overrides

        #region Methods

        /// <summary>
        /// Takes the first character of each culture string; a multi-character separator is
        /// therefore matched only by its first character.
        /// </summary>
        private void GetLocalizedSpecialCharacters()
        {
            CultureInfo info = CultureInfo.CurrentCulture;
            if (info != null)
            {
                var nfi = info.NumberFormat;
                if (nfi != null)
                {
                    if (!string.IsNullOrEmpty(nfi.NumberDecimalSeparator))
                    {
                        this.DecimalCharacter = nfi.NumberDecimalSeparator[0];
                    }
                    if (!string.IsNullOrEmpty(nfi.NumberGroupSeparator))
                    {
                        this.ThousandsSeparatorCharacter = nfi.NumberGroupSeparator[0];
                    }
                    if (!string.IsNullOrEmpty(nfi.NegativeSign))
                    {
                        this.NegativeSignCharacter = nfi.NegativeSign[0];
                    }
                }
            }
        }

        /// <summary>
        /// Reformats the displayed text from the text itself rather than from Value, using the
        /// current DecimalPlaces and separator settings.
        /// </summary>
        private void RefreshNumber()
        {
            if (this.IsLoaded && !this.IsInEditMode && !string.IsNullOrEmpty(this.Text))
            {
                this.Text = this.GetDisplayString(this.Text);
            }
        }

        /// <summary>
        /// Checks a whole candidate text. Digits are allowed anywhere, a sign only at index 0, the
        /// decimal character only at its first occurrence, and group separators anywhere when
        /// ShowThousandsSeparator is on. An empty string is valid.
        /// </summary>
        private bool IsValidNumberString(string rawString)
        {
            if (AllowScientificNotation && IsExponentString(rawString))
            {
                return IsValidExponentString(rawString);
            }

            // if this is an int, there will be no decimal character, and therefore decimal == -1
            int decimalIndex = AllowDecimals ? rawString.IndexOf(DecimalCharacter) : -1;
            for (int i = 0; i < rawString.Length; i++)
            {
                bool valid = false;

                var c = rawString[i];
                if (Char.IsNumber(c))
                {
                    // character is an integer
                    valid = true;
                }
                else if (c == NegativeSignCharacter && AllowNegativeNumbers && i == 0)
                {
                    // character is a negative sign at the first position
                    valid = true;
                }
                else if (i == decimalIndex && AllowDecimals)
                {
                    // character is the decimal point
                    valid = true;
                }
                else if (c == ThousandsSeparatorCharacter && ShowThousandsSeparator)
                {
                    // character is a comma
                    valid = true;
                }

                if (valid == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True whenever an E or e appears anywhere, so "12e" counts as an exponent string and goes
        /// to IsValidExponentString.
        /// </summary>
        private bool IsExponentString(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            // exponent is denoted by capital or lowercase E
            return text.Contains("E") || text.Contains("e");
        }

        /// <summary>
        /// Accepts only digits, E/e, '+' and the negative sign; a decimal character makes it
        /// invalid, so "1.5E3" fails.
        /// </summary>
        private bool IsValidExponentString(string text)
        {
            if (!IsExponentString(text))
            {
                return false;
            }

            // E+ and E- are legal but not +E and -E - make sure the sign is directly adjacent to the exponent character
            int? exponentIndex = null;
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (!char.IsNumber(c))
                {
                    if (c == 'E' || c == 'e')
                    {
                        exponentIndex = i;
                    }
                    else if (c == this.NegativeSignCharacter)
                    {
                        // The sign is allowed at index 0 when negatives are allowed, or right
                        // after the exponent letter: "-2E-5" passes, "2-E5" fails.
                        if ((i != 0 || !this.AllowNegativeNumbers) && (!exponentIndex.HasValue || exponentIndex.Value != i - 1))
                        {
                            return false;
                        }
                    }
                    else if (c == '+')
                    {
                        // '+' is allowed only right after the exponent letter: "2E+5" passes,
                        // "+2E5" and "2+E5" fail.
                        if (!exponentIndex.HasValue || exponentIndex.Value != i - 1)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the given text, or the current Text when none is given, into the type named by
        /// ValueType. Empty text yields GetDefaultNumber, and a parse failure or other ValueType
        /// yields the current Value.
        /// </summary>
        private object GetNumberValue(object rawText = null)
        {
            string text = rawText == null ? this.Text : rawText.ToString();

            if (string.IsNullOrEmpty(text))
            {
                return this.GetDefaultNumber();
            }

            switch (Type.GetTypeCode(this.ValueType))
            {
                case TypeCode.Double:
                    {
                        // The default double parse uses the current culture and accepts group
                        // separators, so "1,234.5" parses in a culture whose group separator is a
                        // comma.
                        if (!string.IsNullOrEmpty(text) && double.TryParse(text, out double doubleNumber))
                        {
                            return doubleNumber;
                        }
                        else
                        {
                            break;
                        }
                    }
                case TypeCode.Int32:
                    {
                        // The default int parse does not accept group separators, so "1,234" fails
                        // here and the current Value is returned instead.
                        if (!string.IsNullOrEmpty(text) && int.TryParse(text, out int intNumber))
                        {
                            return intNumber;
                        }
                        else
                        {
                            break;
                        }
                    }
                case TypeCode.String:
                    {
                        var str = text?.ToString() ?? string.Empty;
                        // String-typed editors keep the text, padded to DecimalPlaces when
                        // decimals are allowed.
                        return AppendTrailingDecimals(str);
                    }
            }

            return this.Value;
        }

        /// <summary>
        /// Null when nulls are allowed; otherwise DefaultNumber as a double, truncated to an int
        /// for Int32, or a zero string such as "0.00" for other types.
        /// </summary>
        private object GetDefaultNumber()
        {
            if (this.AllowNull)
            {
                return null;
            }

            switch (Type.GetTypeCode(this.ValueType))
            {
                case TypeCode.Double:
                    {
                        return DefaultNumber;
                    }
                case TypeCode.Int32:
                    {
                        return (int)DefaultNumber;
                    }
                default:
                    {
                        return AppendTrailingDecimals(string.Empty);
                    }
            }
        }

        /// <summary>
        /// Reads the lower bound from ValueConstraint, preferring MinInclusive over MinExclusive,
        /// and parses it through GetNumberValue so it matches the editor's value type.
        /// </summary>
        private object GetMinNumber()
        {
            if (this.ValueConstraint != null)
            {
                bool increment = false;
                string minStr = null;
                if (this.ValueConstraint.HasMinInclusive)
                {
                    minStr = this.ValueConstraint.MinInclusive.ToString();
                }
                else if (this.ValueConstraint.HasMinExclusive)
                {
                    minStr = this.ValueConstraint.MinExclusive.ToString();
                    increment = true;
                }

                if (!string.IsNullOrEmpty(minStr))
                {
                    object num = this.GetNumberValue(minStr);
                    // An exclusive bound is stepped up by one whole unit, so a MinExclusive of 0
                    // gives a minimum of 1 for both int and double values; string values are not
                    // stepped.
                    if (increment)
                    {
                        if (num is double)
                        {
                            num = (double)num + 1;
                        }
                        else if (num is int)
                        {
                            num = (int)num + 1;
                        }
                    }
                    return num;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetMinNumber for the upper bound: MaxInclusive is preferred, and a MaxExclusive
        /// of 100 gives a maximum of 99.
        /// </summary>
        private object GetMaxNumber()
        {
            if (this.ValueConstraint != null)
            {
                bool decrement = false;
                string maxStr = null;
                if (this.ValueConstraint.HasMaxInclusive)
                {
                    maxStr = this.ValueConstraint.MaxInclusive.ToString();
                }
                else if (this.ValueConstraint.HasMaxExclusive)
                {
                    maxStr = this.ValueConstraint.MaxExclusive.ToString();
                    decrement = true;
                }

                if (!string.IsNullOrEmpty(maxStr))
                {
                    object num = this.GetNumberValue(maxStr);
                    if (decrement)
                    {
                        if (num is double)
                        {
                            num = (double)num - 1;
                        }
                        else if (num is int)
                        {
                            num = (int)num - 1;
                        }
                    }
                    return num;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the bound a number violates, or null when it is in range, there are no bounds,
        /// or the number is null. Callers keep their own value on null.
        /// </summary>
        private object ConstrainNumber(object number)
        {
            if (number != null)
            {
                var minNumber = this.GetMinNumber();
                // The minimum is checked first and returned straight away, so the maximum is
                // checked only for values at or above the minimum.
                if (minNumber != null)
                {
                    if (number is double && minNumber is double)
                    {
                        if ((double)number < (double)minNumber)
                        {
                            return minNumber;
                        }
                    }
                    else if (number is int && minNumber is int)
                    {
                        if ((int)number < (int)minNumber)
                        {
                            return minNumber;
                        }
                    }
                    else if (double.TryParse(number.ToString(), out double numberDouble))
                    {
                        if (double.TryParse(minNumber.ToString(), out double minDouble))
                        {
                            if (numberDouble < minDouble)
                            {
                                return minNumber;
                            }
                        }
                    }
                }

                var maxNumber = this.GetMaxNumber();
                if (maxNumber != null)
                {
                    if (number is double && maxNumber is double)
                    {
                        if ((double)number > (double)maxNumber)
                        {
                            return maxNumber;
                        }
                    }
                    else if (number is int && maxNumber is int)
                    {
                        if ((int)number > (int)maxNumber)
                        {
                            return maxNumber;
                        }
                    }
                    else if (double.TryParse(number.ToString(), out double numberDouble))
                    {
                        if (double.TryParse(maxNumber.ToString(), out double maxDouble))
                        {
                            if (numberDouble > maxDouble)
                            {
                                return maxNumber;
                            }
                        }
                    }
                }
            }

            // number is within constraints or no constraints defined
            return null;
        }

        /// <summary>
        /// Steps the committed Value up or down: doubles by IncrementDecrementDouble, ints by 1,
        /// string values parsed as doubles. With negatives disallowed, the result is floored at
        /// zero and then clamped to the constraint bounds; for example 0.5 stepped down by 1
        /// becomes 0.0.
        /// </summary>
        private void IncrementDecrementNumber(bool increment)
        {
            // A null value is left alone; nothing is stepped from an empty editor.
            if (this.Value == null)
            {
                return;
            }

            var number = this.Value;

            if (number is double)
            {
                double inc = increment ? IncrementDecrementDouble : (-IncrementDecrementDouble);
                double num = (double)number + inc;
                if (AllowNegativeNumbers == false && num < 0.0)
                {
                    num = 0.0;
                }
                number = num;
            }
            else if (number is int) // Integers
            {
                int inc = increment ? 1 : (-1);
                int num = (int)number + inc;
                if (AllowNegativeNumbers == false && num < 0)
                {
                    num = 0;
                }
                number = num;
            }
            else if (double.TryParse(number.ToString(), out double num))
            {
                double inc = increment ? IncrementDecrementDouble : (-IncrementDecrementDouble);
                num = num + inc;
                if (AllowNegativeNumbers == false && num < 0.0)
                {
                    num = 0.0;
                }
                // A string-typed value comes back as a double here, and that double is written to
                // Value below.
                number = num;
            }

            // attempt to enforce the min / max limits before writing the result to the binding source - too many client errors related to this.
            var constrained = ConstrainNumber(number);
            if (constrained != null)
            {
                number = constrained;
            }

            this.Value = number;

            if (this.IsInEditMode)
            {
                // Keeps the edit text in step with the new value, since the arrow keys change
                // Value directly.
                var text = FlatValueToString(this.Value);
                if (this.Text != text)
                {
                    this.Text = text;
                }
            }
        }

        /// <summary>
        /// Builds the display text. Blank input falls back to Text; an exponent string is returned
        /// as typed. Otherwise the text is cleaned by CoerceNumberText, swapped for ReplacementText
        /// outside edit mode when it matches, shown in exponent form when out of range, or
        /// formatted to DecimalPlaces.
        /// </summary>
        private string GetDisplayString(string rawString)
        {
            if (string.IsNullOrWhiteSpace(rawString))
            {
                rawString = this.Text;
            }
            if (string.IsNullOrWhiteSpace(rawString))
            {
                return string.Empty;
            }

            if (AllowScientificNotation && IsExponentString(rawString))
            {
                return rawString;
            }

            string text = CoerceNumberText(rawString);

            // See if this number should appear as a completely different string:

            if (!string.IsNullOrEmpty(text))
            {
                // Replacement text is skipped while editing, so the user always edits the real
                // digits.
                if (!this.IsInEditMode && ReplaceText(text))
                {
                    return this.ReplacementText;
                }

                if (double.TryParse(text, out double number))
                {
                    if (AllowScientificNotation)
                    {
                        string exponentNumber = GetExponentNumberWhenNeeded(number);
                        if (!string.IsNullOrEmpty(exponentNumber))
                        {
                            return exponentNumber;
                        }
                    }

                    if (HideTrailingZeroDecimalPlaces && AllowDecimals)
                    {
                        // This is a little convoluted to ensure interoperability with other number display methods; whenever we round to trailing zeroes,
                        // display those native formatting round trip builds. Doing this here because FlatToValueString is basically just a full output ToString
                        if (Utils.NumberEqualsZero(number))
                        {
                            // Already extremely small, but treat it as zero
                            text = "0";
                        }
                        else
                        {
                            // With DecimalPlaces 2 and separators on, the format is "#,0.##", so
                            // 1234.5 shows as "1,234.5" and 1234 as "1,234".
                            var decimalZeroes = new string('#', DecimalPlaces);
                            var zeroesFormat = ShowThousandsSeparator ? "#,0." + decimalZeroes : "0." + decimalZeroes;
                            double rounded = Math.Round(number, DecimalPlaces);
                            text = rounded.ToString(zeroesFormat);
                        }
                    }
                    else
                    {
                        // "N" groups digits and "F" does not; with DecimalPlaces 2, 1234.5 becomes
                        // "1,234.50" or "1234.50". The culture's separators are used in both
                        // cases.
                        string format = this.ShowThousandsSeparator ? "N" : "F";
                        double rounded = Math.Round(number, DecimalPlaces);
                        text = rounded.ToString(format + DecimalPlaces.ToString());
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Decides whether the text matches ReplacementTextValue: doubles are compared within a
        /// tolerance, ints exactly, and any other mix by comparing their ToString results.
        /// </summary>
        private bool ReplaceText(string numberString)
        {
            bool replace = false;

            if (this.ReplacementTextValue != null)
            {
                var number = GetNumberValue(numberString);
                if (this.ReplacementTextValue is double && number is double)
                {
                    // Doubles are compared with a tolerance so that equal values are recognized as such
                    if (Utils.NumberEquals((double)this.ReplacementTextValue, (double)number, 1e-12))
                    {
                        replace = true;
                    }
                }
                else if (this.ReplacementTextValue is int && number is int)
                {
                    if ((int)this.ReplacementTextValue == (int)number)
                    {
                        replace = true;
                    }
                }
                else if (number != null && number.ToString() == this.ReplacementTextValue.ToString())
                {
                    replace = true;
                }
            }

            return replace;
        }

        /// <summary>
        /// Strips the text down to digits, one leading sign and the decimal character at its first
        /// position; group separators and other characters are dropped. When decimals are not
        /// allowed, the fraction is rounded into the integer part: "2.6" gives "3" and "-2.7" gives
        /// "-3".
        /// </summary>
        private string CoerceNumberText(string rawString)
        {
            if (string.IsNullOrWhiteSpace(rawString))
            {
                return string.Empty;
            }

            var text = string.Empty;
            var decimalIndex = rawString.IndexOf(DecimalCharacter);
            bool zeroNumber = false;
            string zeroString = null;
            char c;
            for (int i = 0; i < rawString.Length; i++)
            {
                c = rawString[i];
                if (Char.IsNumber(c))
                {
                    // character is an integer
                    if (zeroNumber)
                    {
                        if (string.IsNullOrEmpty(zeroString))
                        {
                            zeroString = "0.";
                        }
                        zeroString += c.ToString();
                    }
                    else
                    {
                        text += c.ToString();
                    }
                }
                else if (c == NegativeSignCharacter && AllowNegativeNumbers && text == string.Empty)
                {
                    // character is a negative sign at the first position
                    text += c.ToString();
                }
                else if (i == decimalIndex)
                {
                    // character is the decimal point
                    if (AllowDecimals)
                    {
                        text += DecimalCharacter.ToString();
                    }
                    else
                    {
                        // From here on, the digits are collected into zeroString as a fraction
                        // instead of being added to the integer text.
                        zeroNumber = true;
                    }
                }
            }

            if (zeroNumber && !string.IsNullOrEmpty(zeroString))
            {
                if (double.TryParse(zeroString, out double dLast))
                {
                    // The default Math.Round rounds half to even, so a fraction of exactly .5
                    // rounds to 0 and "2.5" stays "2".
                    dLast = Math.Round(dLast);
                    if (dLast > 0)
                    {
                        // Special case - once rounded up, remove the remaining decimal and move the integer output one away from zero.
                        int iValue = 0;
                        if (!string.IsNullOrEmpty(text) && int.TryParse(text, out iValue))
                        {
                            if (text[0] == NegativeSignCharacter)
                            {
                                --iValue;
                            }
                            else
                            {
                                ++iValue;
                            }
                            text = iValue.ToString();
                        }
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Pads the text to DecimalPlaces when decimals are allowed, adding the decimal character
        /// if it is missing; blank input starts from "0". With DecimalPlaces 2, "3" gives "3.00"
        /// and "3.1" gives "3.10". Longer fractions are not trimmed.
        /// </summary>
        private string AppendTrailingDecimals(string rawString)
        {
            string text = string.IsNullOrWhiteSpace(rawString) ? "0" : rawString;

            if (AllowDecimals)
            {
                // how many decimals are present
                var decimalIndex = rawString.IndexOf(DecimalCharacter);

                // add the decimal character
                if (decimalIndex < 0)
                {
                    text += DecimalCharacter.ToString();
                    decimalIndex = text.Length - 1;
                }

                // append zeroes according to decimal place
                int zeroes = (decimalIndex + 1 + this.DecimalPlaces) - text.Length;
                if (zeroes > 0)
                {
                    text += new string('0', zeroes);
                }
            }

            return text;
        }

        /// <summary>
        /// Gives a plain text form of the value: null becomes empty, and a double is written with
        /// up to 16 fractional digits and no grouping or exponent, so 1E-07 becomes "0.0000001".
        /// </summary>
        private string FlatValueToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is double)
            {
                return ((double)value).ToString("0.################");
            }

            return value.ToString();
        }

        private string GetExponentNumberWhenNeeded(double number)
        {
            // Zero never qualifies. Negative numbers use the mirrored ranges only when
            // AllowNegativeNumbers is on.
            if ((number > 0 && number <= ScientificNotationMin) || number > ScientificNotationMax ||
                (AllowNegativeNumbers && ((number < 0 && number >= (-ScientificNotationMin)) || number < (-ScientificNotationMax))))
            {
                // With the default limits, 2500000 is shown as "2.5E6".
                return number.ToString("#.####E0");
            }
            return null;
        }
        #endregion // Methods
    }
}
