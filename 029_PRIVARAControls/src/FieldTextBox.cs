/*
 * A text box used as a form field. Once loaded, it wires its template's delete button to the field
 * content and can lock that content when it is bound to a read-only code entry. Its other
 * properties read and write the shared keyboard navigation and DesignTime attached properties,
 * turning null values into false, Local, 0 or an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.Editors;
using PRIVARA.ViewModels;
using PRIVARA.Controls.Windows.Interfaces;

namespace PRIVARA.Controls
{
    public class FieldTextBox : TextBox,IFieldItem
    {

        public FieldTextBox()
        {
            Loaded += OnFieldTextBoxLoaded;
        }

        private void OnFieldTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            // The handler unhooks itself at once, so the setup below runs on the first Loaded
            // event only.
            Loaded -= OnFieldTextBoxLoaded;

            var idCodeId = IdCodesEx.CorpIdCodeId(this);
            var fieldContent = DesignTime.FieldContent(this) as FrameworkElement;

            // If the field content is not a FrameworkElement, nothing is set up, not even the
            // delete button.
            if (fieldContent == null)
                return;

            var deleteButton = (Button)GetTemplateChild("PART_DeleteButton");
            if (deleteButton != null)
            {
                // The delete button acts on the content's data context and is disabled when the
                // content is marked read-only.
                deleteButton.SetValue(DataContextProperty, fieldContent.DataContext);
                deleteButton.IsEnabled = !DesignTime.FieldContentIsReadOnly(this);
            }

            // Without a corp id code, the read-only check below is skipped.
            if (string.IsNullOrEmpty(idCodeId))
                return;

            if (fieldContent is TextBox)
            {
                var tb = fieldContent as TextBox;
                var binding = tb?.GetBindingExpression(TextBox.TextProperty);
                // Only content bound to a CaseIdCodeEntryCl source whose IsReadOnly is true gets
                // locked. Any other binding leaves the content editable.
                if (binding?.ParentBinding.Source is CaseIdCodeEntryCl && ((CaseIdCodeEntryCl)binding.ParentBinding.Source).IsReadOnly)
                {
                    tb.IsReadOnly = true;
                }
            }
            else if (fieldContent is XamNumericEditor)
            {
                var tb = fieldContent as XamNumericEditor;
                // The same rule applies to a numeric editor, whose value binding sits on
                // ValueEditor.ValueProperty.
                var binding = tb?.GetBindingExpression(ValueEditor.ValueProperty);
                if (binding?.ParentBinding.Source is CaseIdCodeEntryCl && ((CaseIdCodeEntryCl)binding.ParentBinding.Source).IsReadOnly)
                {
                    tb.IsReadOnly = true;
                }
            }
        }


        /// <summary>
        /// Gives other code in this assembly access to the protected GetTemplateChild.
        /// </summary>
        internal DependencyObject GetTemplateItem(string v)
        {
            return GetTemplateChild(v);
        }

        public KeyboardNavigationMode TabNavigation
        {
            // Falls back to Local when the stored value is null.
            get => (KeyboardNavigationMode?)GetValue(KeyboardNavigation.TabNavigationProperty) ??
                   KeyboardNavigationMode.Local;
            set => SetValue(KeyboardNavigation.TabNavigationProperty, value);
        }

        public int KeyboardTabIndex
        {
            get => (int?) GetValue(KeyboardNavigation.TabIndexProperty) ?? 0;
            set => SetValue(KeyboardNavigation.TabIndexProperty, value);
        }

        public bool CanBeTabbed
        {
            get
            {
                // A null value reads as false, and the same holds for the flags below.
                var value = GetValue(DesignTime.CanBeTabbedProperty);
                return value != null && (bool) value;
            }
            set => SetValue(DesignTime.CanBeTabbedProperty, value);
        }
        public bool CanBeMoved
        {
            get
            {
                var value = GetValue(DesignTime.CanBeMovedProperty);
                return value != null && (bool)value;
            }
            set => SetValue(DesignTime.CanBeMovedProperty, value);
        }
        public bool CanBeAdorned
        {
            get
            {
                var value = GetValue(DesignTime.CanBeAdornedProperty);
                return value != null && (bool)value;
            }
            set => SetValue(DesignTime.CanBeAdornedProperty, value);
        }

        public bool CanBeResized
        {
            get
            {
                var value = GetValue(DesignTime.CanBeResizedProperty);
                return value != null && (bool)value;
            }
            set => SetValue(DesignTime.CanBeResizedProperty, value);
        }

        public bool IsTabSet
        {
            get
            {
                var value = GetValue(DesignTime.IsTabSetProperty);
                return value != null && (bool)value;
            }
            set => SetValue(DesignTime.IsTabSetProperty, value);
        }


        public string TabNumber
        {
            get
            {
                var value = GetValue(DesignTime.TabNumberProperty);
                // Both null and empty come back as an empty string.
                return !string.IsNullOrEmpty((string) value) ? (string) value : string.Empty;
            }
            set => SetValue(DesignTime.TabNumberProperty, value);
        }



    }
}
