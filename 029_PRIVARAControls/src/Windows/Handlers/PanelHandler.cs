/*
 * Keeps the designer's property panel and the selected design-surface controls in step through one
 * shared DesignerViewModel. The Set…Properties methods and SetTabOrderNumber read the selected
 * control (from SelectedObject or SurfaceModel.SelectedObject) and its DesignTime attached values
 * into view-model properties. The remaining public methods write panel edits back onto the
 * control. Font size always travels as the SelectedFontSize string: the step methods change it,
 * and OnSelectedFontSizeChanged parses it and applies it to every selected object. HandleFieldType
 * swaps the content control inside a FieldTextBox and rebinds the new control to the data item
 * behind the old content's binding.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Infragistics.Windows.Editors;
using PRIVARA.Converters;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Controls.Windows.Surface;

namespace PRIVARA.Controls.Windows.Handlers
{
    //this class handles the propery panel - the design panel of the UcDesigner
    public class PanelHandler
    {
        #region Fields

        /// <summary>
        /// The one view model this handler reads the panel state from and writes it back to; every
        /// method goes through it.
        /// </summary>
        private DesignerViewModel _designerViewModel;

        #endregion

        #region Constructors

        public PanelHandler(DesignerViewModel designerViewModel)
        {
            this._designerViewModel = designerViewModel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Steps down by 2 at 14 and above and by 1 below, so 14 becomes 12 and 13 becomes 12. A
        /// result under 6 is not stored, so 6 would give 5 and the size stays 6. Unparsable text
        /// returns before anything is applied.
        /// </summary>
        public void DecreaseFontSize()
        {
            double i;
            if (!double.TryParse(_designerViewModel.SelectedFontSize, out i)) return;

            //decrement smaller below 14
            if (i >= 14)
                i = i - 2;
            else
                i = i - 1;

            //6 is minimum font size
            if (i >= 6)
            {
                _designerViewModel.SelectedFontSize = i.ToString();
            }
            // Runs even when the size was not lowered, so the current value is re-applied to the
            // selection.
            OnSelectedFontSizeChanged();
        }

        /// <summary>
        /// Steps up by 1 below 12 and by 2 from 12 on, so 11 becomes 12 and 12 becomes 14; there is
        /// no upper limit.
        /// </summary>
        public void IncreaseFontSize()
        {
            double i;
            if (!double.TryParse(_designerViewModel.SelectedFontSize, out i)) return;

            //increment smaller until 12, then pairs
            if (i >= 12)
                i = i + 2;
            else
                i = i + 1;

            _designerViewModel.SelectedFontSize = i.ToString();

            OnSelectedFontSizeChanged();
        }

        /// <summary>
        /// Applies the panel's font size to the TextElement.FontSize attached property of each
        /// selected surface object. Unparsable text and 0 are ignored.
        /// </summary>
        public void OnSelectedFontSizeChanged()
        {
            if (!double.TryParse(_designerViewModel.SelectedFontSize, out var i))
            {
                return;
            }

            if (i == 0)
            {
                return;
            }

            _designerViewModel.SurfaceModel.SelectedObjects.SetAll(x => TextElement.SetFontSize(x, i));
        }

        /// <summary>
        /// Finds the element's font family in AvailableFonts by comparing ToString() values while
        /// counting positions. Every match overwrites selectedIndex, so the last match wins. With
        /// no font family set, or no match, the result is -1.
        /// </summary>
        private int GetFontIndex(DependencyObject element)
        {
            var i = -1;
            var selectionFont = TextElement.GetFontFamily(element);

            var selectedIndex = -1;
            if (selectionFont != null)
            {
                i = -1;
                _designerViewModel.AvailableFonts.ForEach(font =>
                    {
                        i++;
                        if (font.ToString() != selectionFont.ToString()) return;

                        selectedIndex = i;
                    }
                );
            }
            return selectedIndex;
        }

        /// <summary>
        /// The show-label and read-only getters handle FieldTextBox and UcMultiSegStatVar
        /// selections; only a UcMultiSegStatVar also supplies the expander state and label text.
        /// </summary>
        public void SetMultiStaticProperties()
        {
            _designerViewModel.SelectedFieldShowLabel = GetSelectedFieldShowLabelProperty();
            _designerViewModel.SelectedFieldReadOnly = GetFieldTextBoxReadOnlyProperty();

            if (_designerViewModel.SelectedObject is UcMultiSegStatVar multiStatic)
            {
                _designerViewModel.MultiStaticFieldIsExpanded = multiStatic.IsExpanded;
                _designerViewModel.MultiStaticFieldShowExpander = multiStatic.ShowExpander;
                _designerViewModel.LabelText = multiStatic.Label;
            }
        }

        /// <summary>
        /// The selected object must be a FieldTextBox with field content. The panel's field type is
        /// matched on the content's exact runtime type, and an unlisted type yields the
        /// FirstOrDefault default.
        /// </summary>
        public void SetFieldTextBoxProperties()
        {
            var selectedObjectType = DesignTime.FieldContent(_designerViewModel.SelectedObject.As<FieldTextBox>()).GetType();

            _designerViewModel.SelectedFieldType = _designerViewModel.ListOfFieldTypes.FirstOrDefault(x => x.Type == selectedObjectType);
            _designerViewModel.SelectedFieldShowLabel = GetSelectedFieldShowLabelProperty();
            _designerViewModel.SelectedFieldReadOnly = GetFieldTextBoxReadOnlyProperty();

            // Lookup settings are read only when the content is exactly a ComboBox; they are
            // stored on the combo box as DesignTime attached values.
            if (selectedObjectType == typeof(System.Windows.Controls.ComboBox))
            {
                var comboBox = DesignTime.FieldContent(_designerViewModel.SelectedObject.As<FieldTextBox>()).As<System.Windows.Controls.ComboBox>();

                _designerViewModel.SelectedDataSource = comboBox.GetValue(DesignTime.DataSourceTypeProperty).ToString();

                var tableName = comboBox.GetValue(DesignTime.TableNameProperty).ToString();
                var displayField = comboBox.GetValue(DesignTime.TableDisplayFieldProperty).ToString();
                var valueField = comboBox.GetValue(DesignTime.TableValueFieldProperty).ToString();

                // The table, display field and value field are shown only as a complete set.
                // Otherwise all three are cleared, so values from a previous selection or a
                // partial setup are not left in the panel.
                if (!tableName.NullOrEmpty() && !displayField.NullOrEmpty() && !valueField.NullOrEmpty())
                {
                    _designerViewModel.SelectedTableName = tableName;
                    _designerViewModel.SelectedDisplayFieldName = displayField;
                    _designerViewModel.SelectedValueFieldName = valueField;
                    return;
                }

                _designerViewModel.SelectedTableName = string.Empty;
                _designerViewModel.SelectedDisplayFieldName = string.Empty;
                _designerViewModel.SelectedValueFieldName = string.Empty;
            }
        }

        /// <summary>
        /// For a FieldTextBox, this changes the label TextBlock's visibility and also records the
        /// hidden flag. For a UcMultiSegStatVar, only the flag is recorded. Other selections are
        /// ignored.
        /// </summary>
        public void SetSelectedFieldShowLabelProperty(bool showLabel)
        {
            if (_designerViewModel.SelectedObject is FieldTextBox fieldTextBox)
            {
                //hide or show label
                if (DesignTime.LabelContent(fieldTextBox) is TextBlock textBlock)
                    textBlock.Visibility = showLabel ? Visibility.Visible : Visibility.Collapsed;

                //change property setting
                DesignTime.SetLabelContentIsHidden(fieldTextBox, !showLabel);
                return;
            }

            if (_designerViewModel.SelectedObject is UcMultiSegStatVar ucms)
            {
                DesignTime.SetLabelContentIsHidden(_designerViewModel.SelectedObject, !showLabel);
            }
        }

        /// <summary>
        /// Any selection other than the two field kinds reports the label as shown.
        /// </summary>
        public bool GetSelectedFieldShowLabelProperty()
        {
            if (_designerViewModel.SelectedObject is FieldTextBox || _designerViewModel.SelectedObject is UcMultiSegStatVar)
            {
                return !DesignTime.LabelContentIsHidden(_designerViewModel.SelectedObject);
            }

            return true;
        }

        /// <summary>
        /// Read-only is represented differently per content type: IsReadOnly on a TextBox or
        /// Infragistics editor, and inverted IsHitTestVisible on a CheckBox or ComboBox. For a
        /// UcMultiSegStatVar only the attached flag is set.
        /// </summary>
        public void SetFieldTextBoxReadOnlyProperty(bool readOnly)
        {
            if (_designerViewModel.SelectedObject is UcMultiSegStatVar)
            {
                DesignTime.SetFieldContentIsReadOnly(_designerViewModel.SelectedObject, readOnly);
                return;
            }

            if (!(_designerViewModel.SelectedObject is FieldTextBox)) return;


            var fieldTextBox = _designerViewModel.SelectedObject.As<FieldTextBox>();

            var change = false;
            var fieldContent = DesignTime.FieldContent(fieldTextBox);

            if (fieldContent is System.Windows.Controls.TextBox)
            {
                var textBox = fieldContent.As<System.Windows.Controls.TextBox>();
                if (textBox.IsReadOnly != readOnly)
                {
                    change = true;
                    textBox.IsReadOnly = readOnly;
                }
            }
            else if (fieldContent is XamDateTimeEditor || fieldContent is XamNumericEditor)
            {
                var textBox = fieldContent.As<ValueEditor>();
                if (textBox.IsReadOnly != readOnly)
                {
                    change = true;
                    textBox.IsReadOnly = readOnly;
                }
            }
            else if (fieldContent is CheckBox || fieldContent is System.Windows.Controls.ComboBox)
            {
                var textBox = fieldContent.As<UIElement>();
                // Hit-testing equal to readOnly means the control is in the opposite state. For
                // example, readOnly true with IsHitTestVisible true needs a change.
                if (textBox.IsHitTestVisible == readOnly)
                {
                    change = true;
                    textBox.IsHitTestVisible = !readOnly;
                }
            }

            // The attached flag and the FieldContent value are written only when a control state
            // actually changed; content of any other type never sets change.
            if (change)
            {
                DesignTime.SetFieldContentIsReadOnly(fieldTextBox, readOnly);

                DesignTime.SetFieldContent(fieldTextBox, fieldContent);
            }
        }

        /// <summary>
        /// For a FieldTextBox, the value comes from the content control's own state rather than the
        /// attached flag; for a UcMultiSegStatVar it comes from the flag. Any other selection gives
        /// false.
        /// </summary>
        public bool GetFieldTextBoxReadOnlyProperty()
        {
            if (_designerViewModel.SelectedObject is UcMultiSegStatVar)
            {
                return DesignTime.FieldContentIsReadOnly(_designerViewModel.SelectedObject);
            }

            if (!(_designerViewModel.SelectedObject is FieldTextBox)) return false;

            var fieldTextBox = _designerViewModel.SelectedObject.As<FieldTextBox>();

            if (fieldTextBox == null) return false;

            var isReadOnly = false;
            var fieldContent = DesignTime.FieldContent(fieldTextBox);

            if (fieldContent is TextBox)
            {
                isReadOnly = fieldContent.As<TextBox>().IsReadOnly;
            }
            else if (fieldContent is XamDateTimeEditor || fieldContent is XamNumericEditor)
            {
                isReadOnly = fieldContent.As<ValueEditor>().IsReadOnly;
            }
            else if (fieldContent is CheckBox || fieldContent is System.Windows.Controls.ComboBox)
            {
                isReadOnly = !fieldContent.As<UIElement>().IsHitTestVisible;
            }
            return isReadOnly;
        }

        /// <summary>
        /// UpdatingModel stays true while the view model is filled and is reset on both exit paths.
        /// </summary>
        public void SetLabelProperties()
        {
            //suppress change notification
            _designerViewModel.UpdatingModel = true;

            var selectedObject = _designerViewModel.SurfaceModel.SelectedObject;
            TextBlock textBlock = null;

            // The text source is the content TextBlock of a PRIVARALabel or Label, or the header
            // TextBlock of an annotation.
            if (selectedObject is PRIVARALabel lbl)
            {
                textBlock = lbl.Content.As<TextBlock>();
            }
            else if (selectedObject is Label label)
            {
                textBlock = label.Content.As<TextBlock>();
            }
            else if (selectedObject is PRIVARAAnnotation)
            {
                // An annotation also supplies its note text and a solid background colour; a
                // non-solid background leaves BackgroundColor unchanged.
                var aTag = selectedObject as PRIVARAAnnotation;

                textBlock = aTag.Header.As<TextBlock>();

                var textBox = (aTag.Content as TextBox);

                if (textBox != null) _designerViewModel.NoteText = textBox.Text;

                var brush = aTag.Background as SolidColorBrush;
                if (brush != null)
                    _designerViewModel.BackgroundColor = brush.Color;
            }

            // Selections without a TextBlock leave every text property in the panel as it was.
            if (textBlock == null)
            {
                _designerViewModel.UpdatingModel = false;
                return;
            }

            // Size and text come from the TextBlock. Weight, style and foreground are read from
            // the selected object itself through the TextElement and TextBlock attached
            // properties.
            _designerViewModel.SelectedFontSize = textBlock.FontSize.ToString();
            _designerViewModel.LabelText = textBlock.Text;
            _designerViewModel.SelectedFontBold = TextElement.GetFontWeight(_designerViewModel.SurfaceModel.SelectedObject) == FontWeights.Bold;
            _designerViewModel.SelectedFontItalic = TextElement.GetFontStyle(_designerViewModel.SurfaceModel.SelectedObject) == FontStyles.Italic;

            var solidBrush = TextBlock.GetForeground(_designerViewModel.SurfaceModel.SelectedObject) as SolidColorBrush;
            if (solidBrush != null)
                _designerViewModel.TextColor = solidBrush.Color;

            // Text wrapping is read only for labels, not annotations.
            if (!(selectedObject is PRIVARAAnnotation))
                _designerViewModel.SelectedTextCanWrap = _designerViewModel.SurfaceModel.SelectedObject.GetTextWrap();

            // The font index reflects the whole selection, not only this object.
            UpdateFontIndex();

            _designerViewModel.UpdatingModel = false;
        }

        /// <summary>
        /// Only the flag matching the tab strip placement is set to true; the other placement flags
        /// are not changed here.
        /// </summary>
        public void SetTabProperties()
        {
            var selectedObject = _designerViewModel.SelectedObject.As<Sections>();
            if (selectedObject == null) return;

            switch (selectedObject.TabStripPlacement)
            {
                case Dock.Top:
                    _designerViewModel.IsTopTabGroup = true;
                    break;
                case Dock.Bottom:
                    _designerViewModel.IsBottomTabGroup = true;
                    break;
                case Dock.Left:
                    _designerViewModel.IsLeftTabGroup = true;
                    break;
                case Dock.Right:
                    _designerViewModel.IsRightTabGroup = true;
                    break;
            }

            var brush = selectedObject.Background as SolidColorBrush;
            // A background that is not a solid brush shows as transparent in the panel.
            _designerViewModel.BackgroundColor = brush != null ? brush.Color : Colors.Transparent;

            // The border counts as shown if any side is non-zero; for example, Thickness(0,1,0,0)
            // gives ShowTabBorder true.
            bool transparent = selectedObject.BorderThickness.Left.NumberEqualsZero()
                               && selectedObject.BorderThickness.Top.NumberEqualsZero()
                               && selectedObject.BorderThickness.Right.NumberEqualsZero()
                               && selectedObject.BorderThickness.Bottom.NumberEqualsZero();

            _designerViewModel.ShowTabBorder = !transparent;

            // A non-solid border brush is likewise reported as transparent.
            brush = selectedObject.BorderBrush as SolidColorBrush;
            _designerViewModel.BorderColor = brush != null ? brush.Color : Colors.Transparent;
        }

        /// <summary>
        /// Replaces or reuses the FieldTextBox content to match the chosen field type. Existing
        /// content of the right type is kept; otherwise a new control is created and stored in
        /// FieldContentProperty. If the old content had a binding, the control is bound to
        /// "EditValue" on the same data item.
        /// </summary>
        public void HandleFieldType()
        {
            var fieldTextBox = _designerViewModel.SelectedObject.As<FieldTextBox>();

            // Captured before any content is replaced, so the old content's binding can still be
            // found and moved to the new control.
            var currentBinding = fieldTextBox?.GetValue(DesignTime.FieldContentProperty);

            if (fieldTextBox.IsNull() || _designerViewModel.SelectedFieldType.IsNull()) return;

            // Newly created controls take their read-only state from the stored flag, in the form
            // each type uses for read-only.
            bool isReadOnly = DesignTime.FieldContentIsReadOnly(fieldTextBox);

            if (_designerViewModel.SelectedFieldType.Type == typeof(XamDateTimeEditor))
            {
                //hide datasoure menu
                _designerViewModel.DataSourceVisibility = Visibility.Collapsed;

                var dateTimeEditor = DesignTime.FieldContent(fieldTextBox).As<XamDateTimeEditor>();

                if (dateTimeEditor == null)
                {
                    dateTimeEditor = new XamDateTimeEditor
                    {
                        IsEnabled = true,
                        IsReadOnly = isReadOnly,
                    };
                    fieldTextBox.SetValue(DesignTime.FieldContentProperty, dateTimeEditor);
                }

                var bindingExpression = Utilities.Utilities.GetBindingExpression(currentBinding);
                if (bindingExpression != null)
                {
                    // Updates reach the data item only when the editor loses focus.
                    var binding = new Binding("EditValue")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = bindingExpression.DataItem,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    dateTimeEditor.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
                }
            }
            else if (_designerViewModel.SelectedFieldType.Type == typeof(XamNumericEditor))
            {
                //hide datasoure menu
                _designerViewModel.DataSourceVisibility = Visibility.Collapsed;

                var numericEditor = DesignTime.FieldContent(fieldTextBox).As<XamNumericEditor>();
                if (numericEditor == null)
                {
                    // Numeric editors are fixed at 20 high with no margin.
                    numericEditor = new XamNumericEditor
                    {
                        IsEnabled = true,
                        IsReadOnly = isReadOnly,
                        MaxHeight = 20,
                        Height = 20,
                        Margin = new Thickness(0),
                    };
                    fieldTextBox.SetValue(DesignTime.FieldContentProperty, numericEditor);
                }

                var bindingExpression = Utilities.Utilities.GetBindingExpression(currentBinding);
                if (bindingExpression != null)
                {
                    var binding = new Binding("EditValue")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = bindingExpression.DataItem,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    numericEditor.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
                }
            }
            else if (_designerViewModel.SelectedFieldType.Type == typeof(System.Windows.Controls.ComboBox))
            {
                //show datasource menu
                _designerViewModel.DataSourceVisibility = Visibility.Visible;

                var comboBox = DesignTime.FieldContent(fieldTextBox).As<System.Windows.Controls.ComboBox>();
                if (comboBox == null)
                {
                    //create combobox
                    comboBox = new System.Windows.Controls.ComboBox
                    {
                        MinWidth = 200,
                        IsHitTestVisible = !isReadOnly
                    };

                    //set content
                    fieldTextBox.SetValue(DesignTime.FieldContentProperty, comboBox);
                }

                var bindingExpression = Utilities.Utilities.GetBindingExpression(currentBinding);
                if (bindingExpression != null)
                {
                    var binding = new Binding("EditValue")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = bindingExpression.DataItem,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    // A combo box binds EditValue to its selected item instead of text.
                    comboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, binding);
                }

                // When the panel has no data source selected, the literal "M" is stored as the
                // data source type.
                comboBox.SetValue(DesignTime.DataSourceTypeProperty, (string.IsNullOrEmpty(_designerViewModel.SelectedDataSource) ? "M" : _designerViewModel.SelectedDataSource));
            }
            else if (_designerViewModel.SelectedFieldType.Type == typeof(System.Windows.Controls.CheckBox))
            {
                //hide datasource menu
                _designerViewModel.DataSourceVisibility = Visibility.Collapsed;

                //hide label
                if (DesignTime.LabelContent(fieldTextBox) is TextBlock label)
                    label.Visibility = Visibility.Collapsed;

                var checkBox = DesignTime.FieldContent(fieldTextBox).As<System.Windows.Controls.CheckBox>();
                if (checkBox == null)
                {
                    // create checkbox
                    checkBox = new System.Windows.Controls.CheckBox { IsEnabled = false, IsHitTestVisible = !isReadOnly };
                    fieldTextBox.SetValue(DesignTime.FieldContentProperty, checkBox);
                }

                var bindingExpression = Utilities.Utilities.GetBindingExpression(currentBinding);
                if (bindingExpression != null)
                {
                    //check if current variable is a numeric
                    var defaultFieldType = fieldTextBox.GetValue(DesignTime.DefaultFieldTypeProperty) as Type;

                    // No UpdateSourceTrigger is set, so IsChecked uses its default trigger rather
                    // than LostFocus.
                    var binding = new Binding("EditValue")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = bindingExpression.DataItem,
                        Converter = new StringToBooleanConverter { IsNumeric = defaultFieldType == typeof(double) }
                    };

                    checkBox.SetBinding(
                        System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                        binding
                    );

                    // The label text is shown as the check box's own content, bound to "Label" on
                    // the data item, unless the label is flagged hidden.
                    if (!DesignTime.LabelContentIsHidden(fieldTextBox))
                    {
                        var labelBinding = new Binding("Label")
                        {
                            Mode = BindingMode.TwoWay,
                            Source = bindingExpression.DataItem,
                        };

                        checkBox.SetBinding(System.Windows.Controls.CheckBox.ContentProperty, labelBinding);
                    }
                }
            }
            else
            {
                //hide datasource menu
                _designerViewModel.DataSourceVisibility = Visibility.Collapsed;

                // Every other field type, including a plain text field, falls back to a TextBox.
                var textBox = DesignTime.FieldContent(fieldTextBox).As<System.Windows.Controls.TextBox>();
                if (textBox == null)
                {
                    //create textbox
                    textBox = new System.Windows.Controls.TextBox
                    {
                        IsReadOnly = isReadOnly
                    };

                    //set content
                    fieldTextBox.SetValue(DesignTime.FieldContentProperty, textBox);
                }

                var bindingExpression = Utilities.Utilities.GetBindingExpression(currentBinding);
                if (bindingExpression != null)
                {
                    var binding = new Binding("EditValue")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = bindingExpression.DataItem,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    textBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
                }
            }

            // The content control changed, so the breadcrumb list is rebuilt.
            _designerViewModel.SurfaceModel.UpdateSelectionBreadCrumbList();
        }

        /// <summary>
        /// Stops at the first null value, so a missing tab number leaves the previous TabOrder in
        /// place.
        /// </summary>
        public void SetTabOrderNumber()
        {
            if (_designerViewModel.SurfaceModel.SelectedObject.IsNull())
                return;

            var tab = _designerViewModel.SurfaceModel.SelectedObject.GetValue(DesignTime.CanBeTabbedProperty);

            if (tab.IsNull()) return;

            _designerViewModel.CanBeTabbed = (bool)tab;

            var tabNumber = _designerViewModel.SurfaceModel.SelectedObject.GetValue(DesignTime.TabNumberProperty);

            if (tabNumber.IsNull()) return;

            _designerViewModel.TabOrder = tabNumber.ToString();
        }

        /// <summary>
        /// An Image child shows the picture section with its stretch mode; any other child shows
        /// the rectangle section with its background colour. Selections that are not a
        /// SpecialBorder hide both sections.
        /// </summary>
        public void SetSpecialBorderProperties()
        {
            if (_designerViewModel.SurfaceModel.SelectedObject is SpecialBorder)
            {
                var child = _designerViewModel.SurfaceModel.SelectedObject.As<SpecialBorder>().Child;

                if (child is Image)
                {
                    _designerViewModel.PictureVisibility = Visibility.Visible;
                    _designerViewModel.RectangleVisibility = Visibility.Collapsed;
                }
                else
                {
                    _designerViewModel.PictureVisibility = Visibility.Collapsed;
                    _designerViewModel.RectangleVisibility = Visibility.Visible;
                }

                if (child as Image != null)
                {
                    var imageControl = ((Image)child).As<Image>();

                    if (imageControl != null)
                    {
                        if (_designerViewModel.StretchList != null)
                        {
                            // The stretch entry is found by comparing each entry's Data with the
                            // image's Stretch; no match gives the FirstOrDefault default.
                            _designerViewModel.PictureStretch = _designerViewModel.StretchList.FirstOrDefault(s => (Stretch)s.Data == imageControl.Stretch);
                        }
                    }
                }
                else
                {
                    var brush = _designerViewModel.SurfaceModel.SelectedObject.As<SpecialBorder>().Background as SolidColorBrush;
                    // A background that is not a solid brush shows as transparent.
                    _designerViewModel.BackgroundColor = brush != null ? brush.Color : Colors.Transparent;
                }
            }
            else
            {
                _designerViewModel.PictureVisibility = Visibility.Collapsed;
                _designerViewModel.RectangleVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Updates the font index position relative to the available fonts
        /// Note: This is not an index of the selected/active fonts
        /// </summary>
        private void UpdateFontIndex()
        {
            var firstTime = true;
            var isCommon = true;
            var fontIndex = -1;
            _designerViewModel.SurfaceModel.SelectedObjects.ForEach(x =>
            {
                if (firstTime)
                {
                    fontIndex = GetFontIndex(x);
                    firstTime = false;
                }
                else
                {
                    if (fontIndex != GetFontIndex(x)) isCommon = false;
                }
            });

            _designerViewModel.SelectedFontIndex = isCommon ? fontIndex : -1;
        }

        #endregion
    }
}
