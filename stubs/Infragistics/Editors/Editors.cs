// Stands in for the Infragistics WPF v21.2 Editors library: text, masked, numeric, date, combo and check editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Infragistics.Windows.Editors
{
    /// <summary>Editors that edit their value as text, with a selection inside the text.</summary>
    public abstract class TextEditorBase : ValueEditor
    {
        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register("NullText", typeof(string), typeof(TextEditorBase), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextEditorBase));

        private int selectionStart;
        private int selectionLength;

        /// <summary>The template: a text box (PART_FocusSite) editing Text on each keystroke.</summary>
        static TextEditorBase()
        {
            // In this stub every editor derived from this class gets the same template. That
            // includes the masked, numeric, currency and date editors, which get a plain TextBox
            // bound to Text and updated on each keystroke. In the library, masked editors edit
            // their value through a SectionsList of mask sections, so mask behaviour is not
            // reproduced here.
            var box = new FrameworkElementFactory(typeof(TextBox), "PART_FocusSite");
            box.SetBinding(TextBox.TextProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            box.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadOnly") { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(TextEditorBase), new FrameworkPropertyMetadata(new ControlTemplate(typeof(TextEditorBase)) { VisualTree = box }));
        }

        public string NullText { get => (string)GetValue(NullTextProperty); set => SetValue(NullTextProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }

        public int TextLength => Text?.Length ?? 0;

        public int SelectionStart
        {
            get => Math.Min(selectionStart, TextLength);
            set { selectionStart = Math.Max(0, Math.Min(value, TextLength)); selectionLength = Math.Min(selectionLength, TextLength - selectionStart); }
        }

        public int SelectionLength
        {
            get => Math.Max(0, Math.Min(selectionLength, TextLength - SelectionStart));
            set => selectionLength = Math.Max(0, Math.Min(value, TextLength - SelectionStart));
        }

        public string SelectedText
        {
            get => SelectionLength == 0 ? string.Empty : Text.Substring(SelectionStart, SelectionLength);
            set
            {
                string text = Text ?? string.Empty;
                int start = SelectionStart;
                Text = text.Substring(0, start) + (value ?? string.Empty) + text.Substring(start + SelectionLength);
                selectionStart = start;
                selectionLength = value?.Length ?? 0;
            }
        }

        public void SelectAll()
        {
            selectionStart = 0;
            selectionLength = TextLength;
        }

        public void Select(int start, int length)
        {
            SelectionStart = start;
            SelectionLength = length;
        }

        protected override void OnTextChanged(string previousValue, string currentValue)
        {
            if (selectionStart > TextLength) selectionStart = TextLength;
            base.OnTextChanged(previousValue, currentValue);
        }
    }

    public class XamTextEditor : TextEditorBase
    {
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(XamTextEditor));
        public static readonly DependencyProperty AcceptsTabProperty = DependencyProperty.Register("AcceptsTab", typeof(bool), typeof(XamTextEditor));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(XamTextEditor));

        public bool AcceptsReturn { get => (bool)GetValue(AcceptsReturnProperty); set => SetValue(AcceptsReturnProperty, value); }
        public bool AcceptsTab { get => (bool)GetValue(AcceptsTabProperty); set => SetValue(AcceptsTabProperty, value); }
        public TextWrapping TextWrapping { get => (TextWrapping)GetValue(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }

        public override bool CanEditType(Type type) => true;

        public override bool CanRenderType(Type type) => true;
    }

    /// <summary>The element in a masked editor's template that shows the mask sections and takes the keys.</summary>
    public class SectionsList : ItemsControl
    {
    }

    /// <summary>Text editor driven by a mask; spin commands step numeric and date values.</summary>
    public class XamMaskedEditor : TextEditorBase
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(XamMaskedEditor));
        public static readonly DependencyProperty SpinIncrementProperty = DependencyProperty.Register("SpinIncrement", typeof(object), typeof(XamMaskedEditor));
        public static readonly DependencyProperty TrimFractionalZerosProperty = DependencyProperty.Register("TrimFractionalZeros", typeof(bool), typeof(XamMaskedEditor));
        public static readonly DependencyProperty PromptCharProperty = DependencyProperty.Register("PromptChar", typeof(char), typeof(XamMaskedEditor), new FrameworkPropertyMetadata('_'));
        public static readonly DependencyProperty SpinButtonDisplayModeProperty = DependencyProperty.Register("SpinButtonDisplayMode", typeof(object), typeof(XamMaskedEditor));

        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        public object SpinIncrement { get => GetValue(SpinIncrementProperty); set => SetValue(SpinIncrementProperty, value); }
        public bool TrimFractionalZeros { get => (bool)GetValue(TrimFractionalZerosProperty); set => SetValue(TrimFractionalZerosProperty, value); }
        public char PromptChar { get => (char)GetValue(PromptCharProperty); set => SetValue(PromptCharProperty, value); }
        public object SpinButtonDisplayMode { get => GetValue(SpinButtonDisplayModeProperty); set => SetValue(SpinButtonDisplayModeProperty, value); }

        public override bool CanEditType(Type type) => true;

        public override bool CanRenderType(Type type) => true;

        /// <summary>Deletes the selected text, or the character after the caret.</summary>
        public void Delete()
        {
            if (IsReadOnly) return;
            if (SelectionLength > 0)
                SelectedText = string.Empty;
            else if (SelectionStart < TextLength)
            {
                int start = SelectionStart;
                Text = Text.Remove(start, 1);
                SelectionStart = start;
            }
        }

        /// <summary>Runs one of the MaskedEditorCommands; false when it does not apply.</summary>
        public virtual bool ExecuteCommand(RoutedCommand command)
        {
            if (command == MaskedEditorCommands.SelectAll || command == MaskedEditorCommands.SelectSection) { SelectAll(); return true; }
            if (command == MaskedEditorCommands.Delete) { Delete(); return true; }
            if (command == MaskedEditorCommands.SpinUp) return Spin(1);
            if (command == MaskedEditorCommands.SpinDown) return Spin(-1);
            if (command == MaskedEditorCommands.ToggleDropDown) return ToggleDropDown();
            if (command == MaskedEditorCommands.Copy) { if (SelectionLength > 0) Clipboard.SetText(SelectedText); return true; }
            if (command == MaskedEditorCommands.Cut) { if (SelectionLength > 0) { Clipboard.SetText(SelectedText); SelectedText = string.Empty; } return true; }
            if (command == MaskedEditorCommands.Paste) { if (Clipboard.ContainsText()) SelectedText = Clipboard.GetText(); return true; }
            return false;
        }

        protected virtual bool ToggleDropDown() => false;

        /// <summary>Steps the value by SpinIncrement (1 when unset) in the given direction.</summary>
        protected virtual bool Spin(int direction)
        {
            if (IsReadOnly) return false;
            double step = SpinIncrement == null ? 1d : Convert.ToDouble(SpinIncrement, CultureInfo.InvariantCulture);
            object current = Value;
            Type type = System.Nullable.GetUnderlyingType(ValueType ?? typeof(double)) ?? ValueType ?? typeof(double);
            if (current is DateTime date)
            {
                Value = date.AddDays(direction * step);
                return true;
            }
            if (current == null || current is IConvertible)
            {
                double number = current == null ? 0d : Convert.ToDouble(current, CultureInfo.CurrentCulture);
                number += direction * step;
                Value = type == typeof(string) || type == typeof(object) ? number : Convert.ChangeType(number, type, CultureInfo.CurrentCulture);
                return true;
            }
            return false;
        }
    }

    public class XamNumericEditor : XamMaskedEditor
    {
        static XamNumericEditor()
        {
            ValueTypeProperty.OverrideMetadata(typeof(XamNumericEditor), new FrameworkPropertyMetadata(typeof(double)));
        }

        public override bool CanEditType(Type type)
        {
            Type t = System.Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive && t != typeof(bool) && t != typeof(char) || t == typeof(decimal);
        }

        public override bool CanRenderType(Type type) => CanEditType(type);
    }

    public class XamCurrencyEditor : XamNumericEditor
    {
        static XamCurrencyEditor()
        {
            ValueTypeProperty.OverrideMetadata(typeof(XamCurrencyEditor), new FrameworkPropertyMetadata(typeof(decimal)));
        }
    }

    public class XamDateTimeEditor : XamMaskedEditor
    {
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(XamDateTimeEditor));

        static XamDateTimeEditor()
        {
            ValueTypeProperty.OverrideMetadata(typeof(XamDateTimeEditor), new FrameworkPropertyMetadata(typeof(DateTime)));
        }

        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }

        public DateTime? DateValue
        {
            get => Value as DateTime?;
            set => Value = value;
        }

        protected override bool ToggleDropDown()
        {
            IsDropDownOpen = !IsDropDownOpen;
            return true;
        }

        public override bool CanEditType(Type type) => (System.Nullable.GetUnderlyingType(type) ?? type) == typeof(DateTime);

        public override bool CanRenderType(Type type) => CanEditType(type);
    }

    public class XamCheckEditor : ValueEditor
    {
        static XamCheckEditor()
        {
            ValueTypeProperty.OverrideMetadata(typeof(XamCheckEditor), new FrameworkPropertyMetadata(typeof(bool)));
            var box = new FrameworkElementFactory(typeof(ValueEditorCheckBox), "PART_FocusSite");
            box.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Value") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            TemplateProperty.OverrideMetadata(typeof(XamCheckEditor), new FrameworkPropertyMetadata(new ControlTemplate(typeof(XamCheckEditor)) { VisualTree = box }));
        }

        public bool? IsChecked
        {
            get => Value as bool?;
            set => Value = value;
        }

        public override bool CanEditType(Type type) => (System.Nullable.GetUnderlyingType(type) ?? type) == typeof(bool);

        public override bool CanRenderType(Type type) => CanEditType(type);
    }

    /// <summary>Supplies the items of combo editors; one provider may be shared by many editors.</summary>
    public class ComboBoxItemsProvider : DependencyObjectNotifier
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ComboBoxItemsProvider));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ComboBoxItemsProvider));
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register("ValuePath", typeof(string), typeof(ComboBoxItemsProvider));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public string ValuePath { get => (string)GetValue(ValuePathProperty); set => SetValue(ValuePathProperty, value); }

        /// <summary>The items: ItemsSource when set, otherwise those added directly.</summary>
        public IList Items => ItemsSource != null ? ItemsSource.Cast<object>().ToList() : ownItems;

        private readonly List<object> ownItems = new List<object>();

        internal object GetValueOf(object item) => string.IsNullOrEmpty(ValuePath) || item == null ? item : TypeDescriptor.GetProperties(item)[ValuePath]?.GetValue(item);

        internal string GetTextOf(object item)
        {
            if (item == null) return string.Empty;
            object shown = string.IsNullOrEmpty(DisplayMemberPath) ? item : TypeDescriptor.GetProperties(item)[DisplayMemberPath]?.GetValue(item);
            return Convert.ToString(shown, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Editor choosing its value from a list (ItemsSource or an ItemsProvider).</summary>
    public class XamComboEditor : TextEditorBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(XamComboEditor), new FrameworkPropertyMetadata(null, OnItemsChanged));
        public static readonly DependencyProperty ItemsProviderProperty = DependencyProperty.Register("ItemsProvider", typeof(ComboBoxItemsProvider), typeof(XamComboEditor), new FrameworkPropertyMetadata(null, OnItemsChanged));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(XamComboEditor));
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register("ValuePath", typeof(string), typeof(XamComboEditor));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(XamComboEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(XamComboEditor), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedIndexPropertyChanged));
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(XamComboEditor));
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(XamComboEditor), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty DropDownButtonDisplayModeProperty = DependencyProperty.Register("DropDownButtonDisplayMode", typeof(DropDownButtonDisplayMode), typeof(XamComboEditor));
        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent("SelectedItemChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(XamComboEditor));

        private bool syncingSelection;

        /// <summary>The template: a combo box over Items (set by ShowItems), its selection bound both ways to SelectedItem.</summary>
        static XamComboEditor()
        {
            var box = new FrameworkElementFactory(typeof(ComboBox), "PART_FocusSite");
            box.SetBinding(ItemsControl.DisplayMemberPathProperty, new Binding("DisplayMemberPath") { RelativeSource = RelativeSource.TemplatedParent });
            box.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            TemplateProperty.OverrideMetadata(typeof(XamComboEditor), new FrameworkPropertyMetadata(new ControlTemplate(typeof(XamComboEditor)) { VisualTree = box }));
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public ComboBoxItemsProvider ItemsProvider { get => (ComboBoxItemsProvider)GetValue(ItemsProviderProperty); set => SetValue(ItemsProviderProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public string ValuePath { get => (string)GetValue(ValuePathProperty); set => SetValue(ValuePathProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }
        public bool IsEditable { get => (bool)GetValue(IsEditableProperty); set => SetValue(IsEditableProperty, value); }
        public DropDownButtonDisplayMode DropDownButtonDisplayMode { get => (DropDownButtonDisplayMode)GetValue(DropDownButtonDisplayModeProperty); set => SetValue(DropDownButtonDisplayModeProperty, value); }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged { add => AddHandler(SelectedItemChangedEvent, value); remove => RemoveHandler(SelectedItemChangedEvent, value); }

        /// <summary>The list the editor chooses from.</summary>
        public IList Items => ItemsProvider?.Items ?? (ItemsSource?.Cast<object>().ToList() ?? new List<object>());

        public override bool CanEditType(Type type) => true;

        public override bool CanRenderType(Type type) => true;

        private object ValueOf(object item)
        {
            if (ItemsProvider != null) return ItemsProvider.GetValueOf(item);
            return string.IsNullOrEmpty(ValuePath) || item == null ? item : TypeDescriptor.GetProperties(item)[ValuePath]?.GetValue(item);
        }

        private string TextOf(object item)
        {
            if (ItemsProvider != null) return ItemsProvider.GetTextOf(item);
            if (item == null) return string.Empty;
            object shown = string.IsNullOrEmpty(DisplayMemberPath) ? item : TypeDescriptor.GetProperties(item)[DisplayMemberPath]?.GetValue(item);
            return Convert.ToString(shown, CultureInfo.CurrentCulture);
        }

        protected override string ConvertValueToText(object value, bool forEditing)
        {
            object item = Items.Cast<object>().FirstOrDefault(i => Equals(ValueOf(i), value));
            return item != null ? TextOf(item) : base.ConvertValueToText(value, forEditing);
        }

        protected override bool TryConvertText(string text, out object value, out string error)
        {
            object item = Items.Cast<object>().FirstOrDefault(i => string.Equals(TextOf(i), text, StringComparison.CurrentCultureIgnoreCase));
            if (item != null)
            {
                value = ValueOf(item);
                error = null;
                return true;
            }
            return base.TryConvertText(text, out value, out error);
        }

        protected override void OnValueChanged(object previousValue, object currentValue)
        {
            SyncSelection(Items.Cast<object>().FirstOrDefault(i => Equals(ValueOf(i), currentValue)));
            base.OnValueChanged(previousValue, currentValue);
        }

        private void SyncSelection(object item)
        {
            if (syncingSelection) return;
            syncingSelection = true;
            try
            {
                object old = SelectedItem;
                SelectedItem = item;
                SelectedIndex = item == null ? -1 : Items.IndexOf(item);
                if (!Equals(old, item))
                    RaiseEvent(new RoutedPropertyChangedEventArgs<object>(old, item, SelectedItemChangedEvent));
            }
            finally { syncingSelection = false; }
        }

        protected override void OnFocusSiteChanged()
        {
            base.OnFocusSiteChanged();
            ShowItems();
        }

        private void ShowItems()
        {
            if (FocusSite is ComboBox box) box.ItemsSource = Items;
        }

        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var combo = (XamComboEditor)d;
            combo.ShowItems();
            combo.SyncSelection(combo.Items.Cast<object>().FirstOrDefault(i => Equals(combo.ValueOf(i), combo.Value)));
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var combo = (XamComboEditor)d;
            if (combo.syncingSelection) return;
            combo.Value = combo.ValueOf(e.NewValue);
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var combo = (XamComboEditor)d;
            if (combo.syncingSelection) return;
            int index = (int)e.NewValue;
            IList items = combo.Items;
            combo.Value = index >= 0 && index < items.Count ? combo.ValueOf(items[index]) : null;
        }
    }
}
