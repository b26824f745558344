/*
 * Binds form fields inside a WPF element tree to case data, once for the running application and
 * once for the form designer, and defines the attached properties that the designer and the fields
 * read. Each public entry point recurses through panels, decorators, items controls and content
 * controls. It hands each field-style element to a setter that finds its static variable or
 * identification code, builds a label and an editor matching the declared field content, and binds
 * both. Fields that resolve to nothing usable go into a shared static queue, and they leave their
 * parents only at the end of the runtime entry point. Fields whose variable carries its own XAML
 * also get a replacement field, which is recorded in ElementsToReplace. The remaining members are
 * extension-method getters and setters for the attached properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Xml.Linq;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Behaviors;
using PRIVARA.Converters;
using PRIVARA.Controls.Windows;
using PRIVARA.Controls.Windows.ControlsFactory;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Every member is static, so the removal queue and the replacement list are shared by all
    /// trees processed in the application, not held per form.
    /// </summary>
    public static class DesignTime
    {
        /// <summary>
        /// Backing store for ElementsToReplace; it stays null until the property getter first runs.
        /// </summary>
        private static List<ReplaceableElement> _elementsToReplace;
        /// <summary>
        /// Elements to detach from their parents once a runtime pass finishes. Setters add to it
        /// while traversing. Only RemoveUnusedElements takes entries out, so anything queued during
        /// a design-time pass waits until the next runtime pass.
        /// </summary>
        private static readonly List<FrameworkElement> unusedElements = new List<FrameworkElement>();
        
        /// <summary>
        /// Pairs of an original field and the field built from its variable's XAML. The getter
        /// creates the list on first read, so assigning null makes the next read start a fresh
        /// empty list. This class only adds to the list; swapping the elements is left to whoever
        /// reads it.
        /// </summary>
        public static List<ReplaceableElement> ElementsToReplace 
        { 
            get { return _elementsToReplace ?? (_elementsToReplace = new List<ReplaceableElement>()); }
            set { _elementsToReplace = value; }
        }

        /// <summary>
        /// Typed as a SortableObservableCollection with a null default, so ConstructorParameters
        /// returns null on any element that never had a collection assigned.
        /// </summary>
        public static readonly DependencyProperty ConstructorParametersProperty =
           DependencyProperty.RegisterAttached("ConstructorParameters",
               typeof(SortableObservableCollection<ConstructorParameters>),
              typeof(DesignTime), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsVerticalOrientationProperty =
           DependencyProperty.RegisterAttached("IsVerticalOrientation",
              typeof(bool),
              typeof(DesignTime), new UIPropertyMetadata(false));

        /// <summary>
        /// Holds the label element a field shows. The binding setters put a TextBlock here, with
        /// its Text bound to the variable's Label or the code's CorpIdCodeLabel.
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.RegisterAttached("LabelContent",
               typeof(object),
              typeof(DesignTime), new UIPropertyMetadata(null));

        /// <summary>
        /// Read through LabelContentIsHidden. When true, the setters collapse the generated label
        /// TextBlock and do not give a CheckBox the label as its content.
        /// </summary>
        public static readonly DependencyProperty LabelContentIsHiddenProperty =
            DependencyProperty.RegisterAttached("LabelContentIsHidden",
               typeof(bool),
              typeof(DesignTime), new UIPropertyMetadata(false));

        /// <summary>
        /// Read through FieldContentIsReadOnly. It becomes IsReadOnly on text and Xam editors, and
        /// the inverse of IsHitTestVisible on CheckBox and ComboBox editors.
        /// </summary>
        public static readonly DependencyProperty FieldContentIsReadOnlyProperty =
            DependencyProperty.RegisterAttached("FieldContentIsReadOnly",
               typeof(bool),
              typeof(DesignTime), new UIPropertyMetadata(false));

        /// <summary>
        /// Declared as object but defaults to an empty string. GetImageBase64 turns any stored
        /// value into a string, and SetImageSource decodes that string into a bitmap.
        /// </summary>
        public static readonly DependencyProperty ImageBase64Property =
            DependencyProperty.RegisterAttached("ImageBase64",
               typeof(object),
              typeof(DesignTime), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The editor control of a field. Before binding it holds the control declared in XAML, and
        /// that control's type decides which editor is built. Afterwards it holds the freshly
        /// created, bound editor.
        /// </summary>
        public static readonly DependencyProperty FieldContentProperty =
            DependencyProperty.RegisterAttached("FieldContent",
               typeof(object),
              typeof(DesignTime), new UIPropertyMetadata(null));

        /// <summary>
        /// Set by the SetFieldType overloads to double, DateTime or string. The CheckBox branches
        /// read it to decide whether the boolean converter treats values as numbers.
        /// </summary>
        public static readonly DependencyProperty DefaultFieldTypeProperty =
            DependencyProperty.RegisterAttached("DefaultFieldType",
               typeof(Type),
              typeof(DesignTime), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.RegisterAttached("Caption", 
            typeof(string), 
            typeof(DesignTime), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Read and written as a string through MiniGridName and SetMiniGridName; an element that
        /// never set it reads back the empty-string default.
        /// </summary>
        public static readonly DependencyProperty MiniGridProperty =
            DependencyProperty.RegisterAttached("MiniGrid",
                typeof(string),
                typeof(DesignTime),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty UsePcsColorProperty =
           DependencyProperty.RegisterAttached("UsePcsColor", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        public static readonly DependencyProperty DrawBorderProperty =
           DependencyProperty.RegisterAttached("DrawBorder", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        /// <summary>
        /// The movement, resizing, adorning, embedding and tabbing flags default to true, so an
        /// element is allowed those actions unless told otherwise. The other boolean flags here
        /// default to false.
        /// </summary>
        public static readonly DependencyProperty CanBeMovedProperty =
            DependencyProperty.RegisterAttached("CanBeMoved", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanBeResizedProperty =
          DependencyProperty.RegisterAttached("CanBeResized", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanBeAdornedProperty =
            DependencyProperty.RegisterAttached("CanBeAdorned", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanBeShownProperty =
           DependencyProperty.RegisterAttached("CanBeShown", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        /// <summary>
        /// Default false, so IsDesignMode reports false on any element that never had the flag set.
        /// </summary>
        public static readonly DependencyProperty IsDesignModeProperty =
            DependencyProperty.RegisterAttached("IsDesignMode", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        /// <summary>
        /// NaN is the default for both design-mode sizes and means no size was recorded. The
        /// getters pass NaN through unchanged.
        /// </summary>
        public static readonly DependencyProperty DesignModeWidthProperty =
           DependencyProperty.RegisterAttached("DesignModeWidth", typeof(double), typeof(DesignTime), 
               new UIPropertyMetadata(double.NaN));

        public static readonly DependencyProperty DesignModeHeightProperty =
           DependencyProperty.RegisterAttached("DesignModeHeight", typeof(double), typeof(DesignTime),
               new UIPropertyMetadata(double.NaN));

        public static readonly DependencyProperty IsLockedProperty =
          DependencyProperty.RegisterAttached("IsLocked", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        public static readonly DependencyProperty CanBeEmbeddedProperty =
            DependencyProperty.RegisterAttached("CanBeEmbedded", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsTabSetProperty =
            DependencyProperty.RegisterAttached("IsTabSet", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(false));

        public static readonly DependencyProperty CanBeTabbedProperty =
           DependencyProperty.RegisterAttached("CanBeTabbed", typeof(bool), typeof(DesignTime), 
               new UIPropertyMetadata(true));

        /// <summary>
        /// Stored as text. SetTabNumber writes an invariant-culture integer string, and
        /// GetTabNumber parses it back, using 0 when the text is empty or not numeric.
        /// </summary>
        public static readonly DependencyProperty TabNumberProperty =
            DependencyProperty.RegisterAttached("TabNumber", typeof(string), typeof(DesignTime), 
                new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// This property and the three table properties below are copied from a declared ComboBox
        /// onto the new ComboBox. The new box therefore carries the same data-source settings as
        /// the one written in XAML.
        /// </summary>
        public static readonly DependencyProperty DataSourceTypeProperty =
            DependencyProperty.RegisterAttached("DataSourceType",
                typeof(string),
                typeof(DesignTime),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty TableNameProperty =
            DependencyProperty.RegisterAttached("TableName",
                typeof(string),
                typeof(DesignTime),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty TableValueFieldProperty =
            DependencyProperty.RegisterAttached("TableValueField",
                typeof(string),
                typeof(DesignTime),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty TableDisplayFieldProperty =
            DependencyProperty.RegisterAttached("TableDisplayField",
                typeof(string),
                typeof(DesignTime),
                new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to -1, so ConstructorId returns -1 for an element that was never assigned an
        /// id, rather than 0.
        /// </summary>
        public static readonly DependencyProperty ConstructorIdProperty =
            DependencyProperty.RegisterAttached("ConstructorId",
                typeof(int),
                typeof(DesignTime),
                new UIPropertyMetadata(-1));

        /// <summary>
        /// Runtime entry point. Each type test runs on its own, with no early return, so an element
        /// matching several tests is handled by each matching branch. For example, a content
        /// control that is also a fiscal form component gets its model id applied and its content
        /// walked. After the whole subtree is done, the queued elements are removed.
        /// </summary>
        public static void SetRuntimeValues(UIElement container)
        {
            // A null root is accepted and does nothing; in that case queued elements are not
            // removed either.
            if (container == null) return;

            if (container is Panel)
                SetRuntimeValues(container.As<Panel>());
            if (container is IFiscalFormComponent)
                SetFiscalFormValues(container.As<IFiscalFormComponent>());
            // These two tests compare the exact runtime type, so a subclass of FieldTextBox or
            // UcMultiSegStatVar is not bound here; it is reached only through the broader
            // container tests.
            if (container.GetType() == typeof(FieldTextBox))
                SetFieldTextBoxValues(container.As<FieldTextBox>());
            if (container.GetType() == typeof(UcMultiSegStatVar))
                SetStatVarValues(container.As<UcMultiSegStatVar>());
            if (container is Decorator)
                SetRuntimeValues(container.As<Decorator>());
            if (container is ItemsControl)
                SetRuntimeValues(container.As<ItemsControl>());
            if (container is ContentControl)
                SetRuntimeValues(container.As<ContentControl>());
            if (container is SpecialBorder)
                SetImageSource(container.As<SpecialBorder>());

            // Removal runs once, after the walk, so the Children and Items collections being
            // enumerated by the recursive overloads do not change underneath them.
            RemoveUnusedElements();
        }

        /// <summary>
        /// Detaches each queued element from a StackPanel or ItemsContainer parent, then takes it
        /// off the queue. Walking from the end keeps the remaining indexes valid while entries are
        /// removed. An element whose parent is another kind of panel is taken off the queue but
        /// stays in the tree.
        /// </summary>
        private static void RemoveUnusedElements()
        {
            for (var i = unusedElements.Count - 1; i >= 0; i--)
            {
                var element = unusedElements[i];
                // A null entry is skipped and not removed from the queue.
                if (element == null) continue;
                // The parent is tested against both types with null-conditional calls, so an
                // element with no parent, or a parent of another type, is left where it is.
                var stackPanel = element.Parent as StackPanel;
                stackPanel?.Children.Remove(element);
                var itemsContainer = element.Parent as ItemsContainer;
                itemsContainer?.Items.Remove(element);
                unusedElements.Remove(element);
            }
        }

        /// <summary>
        /// Applies the entry point's dispatch to the control's Content, and does not empty the
        /// removal queue; that stays with the public entry point. Content that is not a UIElement
        /// matches none of the tests and is ignored.
        /// </summary>
        private static void SetRuntimeValues(ContentControl container)
        {
            // Null content ends this branch; the GetType calls below need a non-null Content.
            if (container.Content == null) return;

            if (container.Content is Panel)
                SetRuntimeValues(container.Content.As<Panel>());
            if (container.Content is IFiscalFormComponent)
                SetFiscalFormValues(container.Content.As<IFiscalFormComponent>());
            if (container.Content.GetType() == typeof(FieldTextBox))
                SetFieldTextBoxValues(container.Content.As<FieldTextBox>());
            if (container.Content.GetType() == typeof(UcMultiSegStatVar))
                SetStatVarValues(container.Content.As<UcMultiSegStatVar>());
            if (container.Content is Decorator)
                SetRuntimeValues(container.Content.As<Decorator>());
            if (container.Content is ItemsControl)
                SetRuntimeValues(container.Content.As<ItemsControl>());
            if (container.Content is ContentControl)
                SetRuntimeValues(container.Content.As<ContentControl>());
            if (container.Content is SpecialBorder)
                SetImageSource(container.Content.As<SpecialBorder>());
        }

        /// <summary>
        /// Same dispatch as the ContentControl overload, applied to a decorator's single Child. A
        /// missing child ends the branch.
        /// </summary>
        private static void SetRuntimeValues(Decorator container)
        {
            if (container.Child == null) return;

            if (container.Child is Panel)
                SetRuntimeValues(container.Child.As<Panel>());
            if (container.Child is IFiscalFormComponent)
                SetFiscalFormValues(container.Child.As<IFiscalFormComponent>());
            if (container.Child.GetType() == typeof(FieldTextBox))
                SetFieldTextBoxValues(container.Child.As<FieldTextBox>());
            if (container.Child.GetType() == typeof(UcMultiSegStatVar))
                SetStatVarValues(container.Child.As<UcMultiSegStatVar>());
            if (container.Child is Decorator)
                SetRuntimeValues(container.Child.As<Decorator>());
            if (container.Child is ItemsControl)
                SetRuntimeValues(container.Child.As<ItemsControl>());
            if (container.Child is ContentControl)
                SetRuntimeValues(container.Child.As<ContentControl>());
            if (container.Child is SpecialBorder)
                SetImageSource(container.Child.As<SpecialBorder>());
        }

        /// <summary>
        /// Processes only items that are themselves elements of the listed types; OfType skips
        /// plain data items. Each statement filters the full Items collection again, so an item
        /// matching several types is visited once per match, in the order written. Panels are
        /// walked last.
        /// </summary>
        private static void SetRuntimeValues(ItemsControl container)
        {
            // OfType matches subclasses too, so any FieldTextBox or UcMultiSegStatVar subclass in
            // the items is bound here, unlike the exact-type test in the entry point.
            container.Items.OfType<IFiscalFormComponent>().ForEach(SetFiscalFormValues);
            container.Items.OfType<FieldTextBox>().ForEach(SetFieldTextBoxValues);
            container.Items.OfType<UcMultiSegStatVar>().ForEach(SetStatVarValues);
            container.Items.OfType<Decorator>().ForEach(SetRuntimeValues);
            container.Items.OfType<ItemsControl>().ForEach(SetRuntimeValues);
            container.Items.OfType<ContentControl>().ForEach(SetRuntimeValues);
            container.Items.OfType<SpecialBorder>().ForEach(SetImageSource);
            container.Items.OfType<Panel>().ForEach(SetRuntimeValues);
        }

        /// <summary>
        /// Same sequence as the ItemsControl overload, over a panel's Children. Direct field
        /// children are bound before nested decorators, items controls, content controls and panels
        /// are descended into.
        /// </summary>
        private static void SetRuntimeValues(Panel container)
        {
            container.Children.OfType<IFiscalFormComponent>().ForEach(SetFiscalFormValues);
            container.Children.OfType<FieldTextBox>().ForEach(SetFieldTextBoxValues);
            container.Children.OfType<UcMultiSegStatVar>().ForEach(SetStatVarValues);
            container.Children.OfType<Decorator>().ForEach(SetRuntimeValues);
            container.Children.OfType<ItemsControl>().ForEach(SetRuntimeValues);
            container.Children.OfType<ContentControl>().ForEach(SetRuntimeValues);
            container.Children.OfType<SpecialBorder>().ForEach(SetImageSource);
            container.Children.OfType<Panel>().ForEach(SetRuntimeValues);
        }


        /// <summary>
        /// Always stores the id on the attached property as an invariant-culture string, so
        /// SetFiscalFormValues can parse it back later. The component's ModelTemplateId is set only
        /// for a positive id. For example, 15 stores "15" and sets ModelTemplateId to 15, while 0
        /// stores "0" and leaves ModelTemplateId as it was. The cast requires the component to be a
        /// UserControl.
        /// </summary>
        public static void SetFiscalFormProperty(IFiscalFormComponent fiscalForm, int pModelId)
        {
            ((UserControl)fiscalForm).SetValue(FiscalFormEx.ModelTemplateIdProperty,
                pModelId.ToString(CultureInfo.InvariantCulture));

            if (pModelId <= 0) return;
            fiscalForm.ModelTemplateId = pModelId;
        }

        /// <summary>
        /// Reads the stored model-template id back, accepting any value whose ToString parses as an
        /// int. A missing, unparsable or non-positive value leaves the component unchanged. For
        /// example, "42" sets ModelTemplateId to 42, and "abc" parses to 0 and returns. Unlike the
        /// static-variable setter, this never queues the component for removal.
        /// </summary>
        public static void SetFiscalFormValues(IFiscalFormComponent fiscalForm)
        {
            // The cast to UserControl is a precondition: a component of another type throws
            // InvalidCastException here.
            object modelId = ((UserControl)fiscalForm).GetValue(FiscalFormEx.ModelTemplateIdProperty);
            var parsedModelId = 0;
            // TryParse writes 0 on failure, so the positive check below covers unparsable text as
            // well as an explicit zero.
            if (modelId != null) int.TryParse(modelId.ToString(), out parsedModelId);
            if (parsedModelId <= 0) return;
            fiscalForm.ModelTemplateId = parsedModelId;
        }

        /// <summary>
        /// Binds a multi-segment static-variable control to the matching variable of the current
        /// case, or queues it for removal. It needs a positive model id, a positive corporate
        /// variable id, that variable in CurrentCaseCl.Instance.StaticVariables, and
        /// StatVarFunc.CanOverride allowing it. Trace: ids "7" and "31" set ModelTemplateId 7 and
        /// CorpStaticVariableId 31, then look up variable 31. If it is found and overridable it
        /// becomes the control's StatVar; otherwise the control is queued.
        /// </summary>
        public static void SetStatVarValues(UcMultiSegStatVar statVarControl)
        {
            var modelId = statVarControl.GetValue(FiscalFormEx.ModelTemplateIdProperty);
            var parsedModelId = 0;
            // When the model-id property holds null, parsedModelId stays 0, and the combined check
            // further down queues the control anyway.
            if (modelId != null)
            {
                int.TryParse(modelId.ToString(), out parsedModelId);
                if (parsedModelId <= 0)
                {
                    unusedElements.Add(statVarControl);
                    return;
                }
                statVarControl.ModelTemplateId = parsedModelId;
            }

            // The same local is reused to read the corporate variable id from its own attached
            // property.
            modelId = statVarControl.GetValue(StaticVarEx.CorpStaticVariableIdProperty);
            var parsedCorpVarId = 0;
            if (modelId != null)
                int.TryParse(modelId.ToString(), out parsedCorpVarId);

            // Both ids must be positive. A non-positive corporate id queues the control after
            // ModelTemplateId may already have been assigned.
            if (parsedModelId <= 0 || parsedCorpVarId <= 0)
            {
                unusedElements.Add(statVarControl);
                return;
            }
            statVarControl.CorpStaticVariableId = parsedCorpVarId;
            // The case is matched on StaticVariableId; FirstOrDefault takes the first match and
            // gives null when none exists.
            var statVar = CurrentCaseCl.Instance.StaticVariables
                .FirstOrDefault(x => x.StaticVariableId == parsedCorpVarId);
            if (statVar != null)
            {
                // A variable the case may not override queues the control instead of binding it.
                if (!StatVarFunc.CanOverride(statVar.StaticVariableId))
                {
                    unusedElements.Add(statVarControl);
                    return;
                }
                // The label is filled from StatVarFunc only when the variable has none yet. The
                // field-text-box path below refreshes it every time instead.
                if (string.IsNullOrEmpty(statVar.Label))
                {
                    var labelValue = StatVarFunc.Label(statVar.StaticVariableId);
                    // Assigns only when the value actually differs.
                    if (statVar.Label != labelValue)
                        statVar.Label = labelValue;
                }
                statVarControl.StatVar = statVar;
                return;
            }
            // Reached only when no variable with that id exists in the current case.
            unusedElements.Add(statVarControl);
        }

        /// <summary>
        /// Builds a replacement field from the XAML stored on a case static variable and records it
        /// in ElementsToReplace. The original field stays where it is and is configured further by
        /// the caller. The result must be a FieldTextBox whose FieldContent is a FrameworkElement;
        /// otherwise nothing is recorded. A numeric variable, or declared CheckBox or ComboBox
        /// content, is required for a replacement to be made.
        /// </summary>
        private static void CreateOverride(CaseOverStaticVarCl statvar, FieldTextBox fieldTextBox)
        {
            var dataType = string.Empty;

            // No stored XAML means no replacement, and the method returns before any work.
            if (string.IsNullOrEmpty(statvar.Xmal)) return;
            try
            {
                // Only numeric and date variables set dataType. Other variable types leave it
                // empty, so they can reach an editor only through the CheckBox or ComboBox
                // branches.
                switch (statvar.TypeOf)
                {
                    case StaticVarTypeEnum.SingleNumeric:
                        dataType = "Numeric";
                        break;
                    case StaticVarTypeEnum.Date:
                        dataType = "Date";
                        break;
                }

                if (fieldTextBox == null || string.IsNullOrEmpty(statvar.Xmal)) return;
                // The text is parsed by XElement first, so malformed XML throws and is logged by
                // the catch block. The `as` cast gives null when the XAML root is not a
                // FieldTextBox.
                var newFieldText = XamlReader.Parse(XElement.Parse(statvar.Xmal).ToString()) as FieldTextBox;
                if (newFieldText == null) return;
                var newlabel = new TextBlock();
                // Uses the binding's default mode, so the new label follows later changes to the
                // variable's Label.
                var labelBinding = new Binding("Label") { Source = statvar };
                newlabel.SetBinding(TextBlock.TextProperty, labelBinding);
                newFieldText.SetValue(LabelContentProperty, newlabel);

                // The hidden-label flag is read from the parsed element, not from the original
                // field.
                var hideLabel = LabelContentIsHidden(newFieldText);
                if (hideLabel) newlabel.Visibility = Visibility.Collapsed;

                // Two-way on EditValue with LostFocus, so the editor writes back when focus leaves
                // it. The CheckBox branch switches this to PropertyChanged.
                var fieldBinding = new Binding("EditValue")
                {
                    Mode = BindingMode.TwoWay,
                    Source = statvar,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                // Must run before the CheckBox branch reads DefaultFieldTypeProperty. For this
                // type SingleNumeric maps to double, Date to DateTime and everything else to
                // string.
                SetFieldType(statvar, newFieldText);

                var isReadOnly = FieldContentIsReadOnly(newFieldText);
                // The declared editor is captured before FieldContent is overwritten. It is bound
                // to the same EditValue binding near the end.
                var fieldControl = newFieldText.GetValue(FieldContentProperty) as FrameworkElement;
                if (fieldControl == null) return;

                var oldFieldContentProperty = newFieldText.GetValue(FieldContentProperty);
                FrameworkElement newFieldControl;
                // A numeric variable gets a new XamNumericEditor when its declared content is a
                // numeric editor. Any other declared content is judged by its own type in the
                // branches below. For example, a date variable whose declared content is a
                // XamDateTimeEditor falls to the final else, and no replacement is recorded.
                if ((dataType == "Numeric" && (oldFieldContentProperty == null ||
                    oldFieldContentProperty is XamNumericEditor)))
                {
                    // Fixed at 20 pixels high with no margin and left-aligned content. The mask is
                    // applied only when dataType is "Numeric", which is always the case inside
                    // this branch.
                    newFieldControl = new XamNumericEditor
                    {
                        IsReadOnly = isReadOnly,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        MaxHeight = 20,
                        Height = 20,
                        Margin = new Thickness(0),
                        Mask = dataType == "Numeric" ? "{double:-13.8}" : string.Empty
                    };
                    // Binds the editor's Value to the variable's EditValue.
                    newFieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
                }
                else if (oldFieldContentProperty is CheckBox)
                {
                    // Read after SetFieldType, so it reflects this variable's type rather than
                    // anything declared in XAML.
                    var defaultDataType = newFieldText.GetValue(DefaultFieldTypeProperty) as Type;
                    newFieldControl = new CheckBox
                    {
                        IsHitTestVisible = !isReadOnly
                    };
                    // A check box writes back on every toggle instead of waiting for focus to
                    // leave.
                    fieldBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    // IsNumeric is true only when the default field type is double. For example, a
                    // SingleNumeric variable maps to double here, so the converter is told the
                    // stored value is numeric.
                    fieldBinding.Converter = new StringToBooleanConverter
                    {
                        IsNumeric = defaultDataType == typeof(double)
                    };

                    newFieldControl.SetBinding(ToggleButton.IsCheckedProperty, fieldBinding);

                    // The check box shows the variable's label as its own content, and the
                    // separate TextBlock is always collapsed. With the hidden flag set, no label
                    // appears at all.
                    if (!hideLabel) newFieldControl.SetBinding(ContentControl.ContentProperty, labelBinding);
                    newlabel.Visibility = Visibility.Collapsed;
                    // The replacement keeps the original field's margin so it lines up where the
                    // original sat.
                    newFieldText.Margin = fieldTextBox.Margin;
                }
                else if (oldFieldContentProperty is ComboBox)
                {
                    // Read-only is enforced by turning off hit testing rather than through an
                    // IsReadOnly setting.
                    newFieldControl = new ComboBox
                    {
                        MinWidth = 100,
                        // Always enabled, IsReadOnly is not supported by the control
                        IsHitTestVisible = !FieldContentIsReadOnly(newFieldText)
                    };
                    // These four copies carry the declared box's data-source and table settings
                    // onto the new box.
                    newFieldControl.SetValue(DataSourceTypeProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(DataSourceTypeProperty));
                    newFieldControl.SetValue(TableDisplayFieldProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(TableDisplayFieldProperty));
                    newFieldControl.SetValue(TableNameProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(TableNameProperty));
                    newFieldControl.SetValue(TableValueFieldProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(TableValueFieldProperty));

                    // Cannot be null here, because this branch is entered only when the declared
                    // content is a ComboBox.
                    var currentFieldConent = oldFieldContentProperty as ComboBox;
                    var currentItems = currentFieldConent.Items;

                    var customItems = new List<CustomListItem>();

                    // If the declared box holds any CustomListItem, those are copied field by
                    // field. Otherwise each ComboBoxItem becomes one, with Tag as Value and
                    // Content as Display, so an item with Tag 2 and Content "Yes" becomes Value
                    // "2" and Display "Yes". A ComboBoxItem with a null Tag or Content throws, and
                    // the catch block logs it. Items of other types are skipped.
                    if (!currentItems.OfType<CustomListItem>().Any())
                        currentItems.OfType<ComboBoxItem>().ForEach(x =>
                            customItems.Add(new CustomListItem
                            {
                                Value = x.Tag.ToString(),
                                Display = x.Content.ToString()
                            }));
                    else
                        currentItems.OfType<CustomListItem>().ForEach(x =>
                            customItems.Add(new CustomListItem
                            {
                                Value = x.Value,
                                Display = x.Display
                            }));
                    
                    // The converter gets the copied list as its parameter and sits between the
                    // box's SelectedItem and the variable's EditValue.
                    fieldBinding.Converter = new CustomItemListConverter();
                    fieldBinding.ConverterParameter = customItems;
                    ((Control)newFieldControl).SetBinding(Selector.SelectedItemProperty, fieldBinding);
                    // The factory receives the same copied list under the "ListItems" key.
                    var combo = new ComboBoxFactory();
                    var comboProperties = new Dictionary<string, object>()
                    {
                        {"ListItems", customItems}
                    };
                    // Called after the SelectedItem binding is set, so the box is already bound
                    // when the factory applies the list.
                    combo.SetControlProperties(newFieldControl, comboProperties);
                }
                else
                    return;

                // Puts the new editor into the parsed field, binds the editor captured earlier,
                // and points the field's DataContext at the variable.
                newFieldText.SetValue(FieldContentProperty, newFieldControl);
                fieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
                newFieldText.DataContext = statvar;
                newFieldText.PreviewKeyDown += FieldTextBox_PreviewKeyDown;
                // RemoveElement is false for every pair recorded here; the pair links the original
                // field to its XAML-built counterpart.
                ElementsToReplace.Add(new ReplaceableElement
                {
                    SourceElement = fieldTextBox,
                    TargetElement = newFieldText,
                    RemoveElement = false
                });
            }
            catch (Exception e)
            {
                // Any exception while building the replacement is logged at error level under the
                // database subsystem and then swallowed, so the caller goes on configuring the
                // original field. The line number comes from the current stack frame and is 0 when
                // no symbol information is available.
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0,
                    "PRIVARA.Controls.DesignTime.CreateOverride", new StackFrame(0, true).GetFileLineNumber(),
                    e.ExceptionInfo(true));
            }
        }

        /// <summary>
        /// Runtime binding of one field. A positive corporate static-variable id takes priority
        /// over an identification-code id, and the matching case object supplies a label binding
        /// and a two-way EditValue binding. The declared FieldContent control, or the variable's
        /// type when nothing is declared, picks the editor: a date editor, numeric editor,
        /// CheckBox, ComboBox, or a plain TextBox. The results replace LabelContent and
        /// FieldContent. A field with neither id positive is queued for removal.
        /// </summary>
        public static void SetFieldTextBoxValues(FieldTextBox fieldTextBox)
        {
            var corpVariableId = fieldTextBox.GetValue(StaticVarEx.CorpStaticVariableIdProperty);
            var parsedCorpVarId = 0;
            // Unparsable or missing ids become 0, and 0 selects neither branch below.
            if (corpVariableId != null) int.TryParse(corpVariableId.ToString(), out parsedCorpVarId);
            var corpCodeId = fieldTextBox.GetValue(IdCodesEx.CorpIdCodeIdProperty);
            var parsedCorpCodeId = 0;
            if (corpCodeId != null) int.TryParse(corpCodeId.ToString(), out parsedCorpCodeId);

            // The current case is the default DataContext; it is replaced by the variable when one
            // is found.
            fieldTextBox.DataContext = CurrentCaseCl.Instance;
            var dataType = string.Empty;
            Binding labelBinding = null;
            Binding fieldBinding = null;
            // Variable branch. Bindings are built here whether or not the variable was found, so
            // the code branch below is never used for a field that carries a positive variable id.
            if (parsedCorpVarId > 0)
            {
                var statvar = CurrentCaseCl.Instance.StaticVariables.FirstOrDefault(x =>
                    x.StaticVariableId == parsedCorpVarId);
                if (statvar != null)
                {
                    if (!StatVarFunc.CanOverride(statvar.StaticVariableId ))
                    {
                        // A non-overridable variable queues the field, but the bindings and editor
                        // below are still built for it.
                        unusedElements.Add(fieldTextBox);
                    }
                    else
                    {
                        // Unlike the multi-segment setter, the label is recomputed from
                        // StatVarFunc on every pass.
                        var labelValue = StatVarFunc.Label(statvar.StaticVariableId );
                        if (statvar.Label != labelValue)
                            statvar.Label = labelValue;

                        // Called before this field's own bindings are built. Any replacement is
                        // recorded separately, and this field is configured in full either way.
                        CreateOverride(statvar, fieldTextBox);
                        fieldTextBox.DataContext = statvar;
                        switch (statvar.TypeOf)
                        {
                            case StaticVarTypeEnum.SingleNumeric:
                                dataType = "Numeric";
                                break;
                            case StaticVarTypeEnum.Date:
                                dataType = "Date";
                                break;
                            // A model-type variable gets a ModelStaticVariableDropBehavior. The
                            // Any check keeps repeated passes from attaching a second one.
                            case StaticVarTypeEnum.Model:
                                {
                                    var behaviorCollection = Interaction.GetBehaviors(fieldTextBox);
                                    if (null != behaviorCollection)
                                    {
                                        if (!behaviorCollection.Any(b => b is ModelStaticVariableDropBehavior))
                                        {
                                            behaviorCollection.Add(new ModelStaticVariableDropBehavior());
                                        }
                                    }
                                }//NOSONAR
                                break;
                        }
                        // Each pass over the same field adds another subscription of the handler.
                        fieldTextBox.PreviewKeyDown += FieldTextBox_PreviewKeyDown;
                    }
                }
                else
                {
                    // The variable is missing from the current case, so the field is queued. The
                    // bindings below then have a null source.
                    unusedElements.Add(fieldTextBox);
                }

                labelBinding = new Binding("Label")
                {
                    Source = statvar,
                    Mode = BindingMode.OneWay
                };

                fieldBinding = new Binding("EditValue")
                {
                    Mode = BindingMode.TwoWay,
                    Source = statvar,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                SetFieldType(statvar, fieldTextBox);
            }
            else if (parsedCorpCodeId > 0)
            {
                // SingleOrDefault returns null when no entry matches, and throws
                // InvalidOperationException when two work-list entries share the id.
                var code = CurrentCaseCl.Instance.IdCodesList.WorkList
                    .SingleOrDefault(codeEntryCl => codeEntryCl.CorpIdCodeId == parsedCorpCodeId);

                // Identification codes show CorpIdCodeLabel rather than Label as their caption.
                labelBinding = new Binding("CorpIdCodeLabel")
                {
                    Source = code,
                    Mode = BindingMode.OneWay
                };

                fieldBinding = new Binding("EditValue")
                {
                    Mode = BindingMode.TwoWay,
                    Source = code,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                // For codes, Double maps to double, DateTime to DateTime and every other type to
                // string. dataType stays empty on this path, so only the declared content can
                // select the date or numeric editors.
                SetFieldType(code, fieldTextBox);
            }
            // Null only when neither id was positive.
            if (labelBinding == null)
            {
                unusedElements.Add(fieldTextBox);
                return;
            }
            var label = new TextBlock();
            label.SetBinding(TextBlock.TextProperty, labelBinding);
            fieldTextBox.SetValue(LabelContentProperty, label);

            // Both flags are read from the field being bound. Attached-property defaults make them
            // false when unset.
            var isReadOnly = FieldContentIsReadOnly(fieldTextBox);
            var hideLabel = LabelContentIsHidden(fieldTextBox);
            if (hideLabel) label.Visibility = Visibility.Collapsed;

            // The declared control is inspected only for its type, plus its items and table
            // settings in the ComboBox case. It is replaced wholesale.
            var oldFieldContentProperty = fieldTextBox.GetValue(FieldContentProperty);

            FrameworkElement newFieldControl;
            // Trace: a declared XamDateTimeEditor, or no declared content on a Date variable,
            // selects this editor.
            if (oldFieldContentProperty is XamDateTimeEditor ||
                (oldFieldContentProperty == null && dataType == "Date"))
            {
                newFieldControl = new XamDateTimeEditor
                {
                    IsReadOnly = isReadOnly,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                // The date editor writes back on every change instead of on focus loss.
                fieldBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                newFieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
                // Format and mask are set only for Date variables. A code field with a declared
                // date editor keeps the editor's own defaults.
                if (dataType == "Date")
                {
                    ((XamDateTimeEditor)newFieldControl).Format = "M/d/yyyy";
                    ((XamDateTimeEditor)newFieldControl).Mask = "mm/dd/yyyy";
                }
            }
            else if (oldFieldContentProperty is XamNumericEditor ||
                (oldFieldContentProperty == null && dataType == "Numeric"))
            {
                // Same fixed 20-pixel numeric editor as in CreateOverride. For a code field with a
                // declared numeric editor, dataType is empty, so the mask is set to an empty
                // string.
                newFieldControl = new XamNumericEditor
                {
                    IsReadOnly = isReadOnly,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    MaxHeight = 20,
                    Height = 20,
                    Margin = new Thickness(0),
                    Mask = dataType == "Numeric" ? "{double:-13.8}" : string.Empty
                };
                newFieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
            }
            else if (oldFieldContentProperty is CheckBox)
            {
                // Filled by SetFieldType above. It is null when no case object was found, and
                // IsNumeric then ends up false.
                var defaultDataType = fieldTextBox.GetValue(DefaultFieldTypeProperty) as Type;
                newFieldControl = new CheckBox
                {
                    IsHitTestVisible = !isReadOnly
                };
                // Toggles are written back immediately.
                fieldBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                fieldBinding.Converter = new StringToBooleanConverter
                {
                    IsNumeric = defaultDataType == typeof(double)
                };

                newFieldControl.SetBinding(ToggleButton.IsCheckedProperty, fieldBinding);

                // The check box carries the label as its content unless the label is hidden, and
                // the separate TextBlock is collapsed in both cases.
                if (!hideLabel) newFieldControl.SetBinding(ContentControl.ContentProperty, labelBinding);
                label.Visibility = Visibility.Collapsed;
            }
            else if (oldFieldContentProperty is ComboBox)
            {
                // Read-only is enforced by disabling hit testing.
                newFieldControl = new ComboBox
                {
                    MinWidth = 100,
                    // Always enabled, IsReadOnly is not supported by the control
                    IsHitTestVisible = !isReadOnly
                };
                // The four table settings move from the declared box to the new one.
                newFieldControl.SetValue(DataSourceTypeProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(DataSourceTypeProperty));
                newFieldControl.SetValue(TableDisplayFieldProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(TableDisplayFieldProperty));
                newFieldControl.SetValue(TableNameProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(TableNameProperty));
                newFieldControl.SetValue(TableValueFieldProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(TableValueFieldProperty));

                var currentFieldConent = oldFieldContentProperty as ComboBox;
                var currentItems = currentFieldConent.Items;

                var customItems = new List<CustomListItem>();

                // Same item copy as in CreateOverride. Here there is no catch block, so a
                // ComboBoxItem with a null Tag or Content throws out of this method.
                if (!currentItems.OfType<CustomListItem>().Any())
                    currentItems.OfType<ComboBoxItem>().ForEach(x =>
                        customItems.Add(new CustomListItem
                        {
                            Value = x.Tag.ToString(),
                            Display = x.Content.ToString()
                        }));
                else
                    currentItems.OfType<CustomListItem>().ForEach(x =>
                        customItems.Add(new CustomListItem
                        {
                            Value = x.Value,
                            Display = x.Display
                        }));
                
                // The selected item is bound through the converter, with the copied item list as
                // its parameter.
                fieldBinding.Converter = new CustomItemListConverter();
                fieldBinding.ConverterParameter = customItems;
                ((Control)newFieldControl).SetBinding(Selector.SelectedItemProperty, fieldBinding);
                // The factory gets the copied list under the "ListItems" key.
                var combo = new ComboBoxFactory();
                var comboProperties = new Dictionary<string, object>()
                {
                    {"ListItems", customItems}
                };
                combo.SetControlProperties(newFieldControl, comboProperties);
            }
            else
            {
                // Fallback for any other declared control, and for undeclared content on variables
                // that are neither date nor numeric. For example, a model-type variable with
                // nothing declared gets a TextBox whose Text is bound to EditValue and written
                // back on focus loss.
                newFieldControl = new TextBox
                {
                    IsReadOnly = isReadOnly
                };
                ((TextBox)newFieldControl).SetBinding(TextBox.TextProperty, fieldBinding);
            }

            // Installed last, once the new editor is fully bound.
            fieldTextBox.SetValue(FieldContentProperty, newFieldControl);
        }

        /// <summary>
        /// Decodes the Base64 text stored on the border's Image child and uses it as the image
        /// source. It acts only when the child is an Image whose Source is still null, so a
        /// repeated pass or an image set elsewhere is left alone. The text is read from the Image,
        /// not from the border.
        /// </summary>
        public static void SetImageSource(SpecialBorder imageBorder)
        {
            var imageControl = imageBorder.Child as Image;
            if (imageControl != null && imageControl.Source == null)
            {
                var bitmap = SurfaceUtilities.GetBitmapFromBase64(imageControl.GetImageBase64());
                imageControl.Source = bitmap;
            }
        }

        #region FieldTextbox Methods
        private static void FieldTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Maps an identification code's data type to the CLR type stored in
        /// DefaultFieldTypeProperty: Double becomes double, DateTime becomes DateTime, and anything
        /// else becomes string. A null code or element leaves the property unchanged.
        /// </summary>
        public static void SetFieldType(CaseIdCodeEntryCl idCode, FrameworkElement fieldTextBox)
        {
            if (idCode == null || fieldTextBox == null) return;

            Type fieldType;
            switch (idCode.Type)
            {
                case DataType.Double:
                    fieldType = typeof(double);
                    break;
                case DataType.DateTime:
                    fieldType = typeof(DateTime);
                    break;
                default:
                    fieldType = typeof(string);
                    break;
            }
            fieldTextBox.SetValue(DefaultFieldTypeProperty, fieldType);
        }

        /// <summary>
        /// Maps a deck static variable's type to a CLR type. Besides the two direct cases, any
        /// member whose underlying value lies strictly between SingleNumeric and Date is treated as
        /// double, so the result depends on the enum's declaration order.
        /// </summary>
        public static void SetFieldType(StaticVariableDeckCl statVar, FrameworkElement fieldTextBox)
        {
            if (statVar == null || fieldTextBox == null) return;

            Type fieldType;
            switch (statVar.TypeOf)
            {
                case StaticVarTypeEnum.SingleNumeric:
                    fieldType = typeof(double);
                    break;
                case StaticVarTypeEnum.Date:
                    fieldType = typeof(DateTime);
                    break;
                default:
                    // Members before SingleNumeric, or after Date, fall to string.
                    fieldType = statVar.TypeOf > StaticVarTypeEnum.SingleNumeric && statVar.TypeOf < StaticVarTypeEnum.Date
                        ? typeof(double)
                        : typeof(string);
                    break;
            }
            fieldTextBox.SetValue(DefaultFieldTypeProperty, fieldType);
        }

        /// <summary>
        /// Same mapping for case static variables, but without the range rule, so only
        /// SingleNumeric gives double.
        /// </summary>
        public static void SetFieldType(CaseOverStaticVarCl idCode, FrameworkElement fieldTextBox)
        {
            if (idCode == null || fieldTextBox == null) return;

            Type fieldType;
            switch (idCode.TypeOf)
            {
                case StaticVarTypeEnum.SingleNumeric:
                    fieldType = typeof(double);
                    break;
                case StaticVarTypeEnum.Date:
                    fieldType = typeof(DateTime);
                    break;
                default:
                    fieldType = typeof(string);
                    break;
            }
            fieldTextBox.SetValue(DefaultFieldTypeProperty, fieldType);
        }
        #endregion

        #region ContructorProperty Methods
        /// <summary>
        /// Returns the stored id, which is -1 from the property metadata when none was assigned.
        /// </summary>
        public static int ConstructorId(this DependencyObject obj)
        {
            var constructorId = obj.GetValue(ConstructorIdProperty);
            return constructorId != null ? (int)constructorId : 0;
        }

        public static void SetConstructorId(this DependencyObject obj, int value)
        {
            obj.SetValue(ConstructorIdProperty, value);
        }

        /// <summary>
        /// This getter, like the other string getters here, returns an empty string instead of null
        /// when nothing is stored.
        /// </summary>
        public static string GetTableDisplayField(this DependencyObject obj)
        {
            var dataSourceValue = obj.GetValue(TableDisplayFieldProperty);
            return dataSourceValue != null ? dataSourceValue.ToString() : string.Empty;
        }

        public static void SetTableDisplayField(this DependencyObject obj, string value)
        {
            obj.SetValue(TableDisplayFieldProperty, value);
        }


        /// <summary>
        /// Converts whatever was stored with ToString. SetImageSource uses the result as Base64
        /// input.
        /// </summary>
        public static string GetImageBase64(this DependencyObject obj)
        {
            var val = obj.GetValue(ImageBase64Property);
            return val != null ? val.ToString() : string.Empty;
        }

        public static void SetImageBase64(this DependencyObject obj, string value)
        {
            obj.SetValue(ImageBase64Property, value);
        }
        public static string GetTableValueField(this DependencyObject obj)
        {
            var dataSourceValue = obj.GetValue(TableValueFieldProperty);
            return dataSourceValue != null ? dataSourceValue.ToString() : string.Empty;
        }

        public static void SetTableValueField(this DependencyObject obj, string value)
        {
            obj.SetValue(TableValueFieldProperty, value);
        }

        public static string GetTableName(this DependencyObject obj)
        {
            var dataSourceValue = obj.GetValue(TableNameProperty);
            return dataSourceValue != null ? dataSourceValue.ToString() : string.Empty;
        }

        public static void SetTableName(this DependencyObject obj, string value)
        {
            obj.SetValue(TableNameProperty, value);
        }

        /// <summary>
        /// Direct cast of the stored collection; it returns null when nothing was assigned.
        /// </summary>
        public static SortableObservableCollection<ConstructorParameters> ConstructorParameters(
            this DependencyObject obj)
        {
            return (SortableObservableCollection<ConstructorParameters>)obj.GetValue(ConstructorParametersProperty);
        }

        public static void SetConstructorParameters(this DependencyObject obj,
            SortableObservableCollection<ConstructorParameters> value)
        {
            obj.SetValue(ConstructorParametersProperty, value);
        }

        /// <summary>
        /// Like the other boolean getters, this returns false for a null stored value.
        /// </summary>
        public static bool GetIsSelected(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(IsSelectedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static string GetDataSourceType(this DependencyObject obj)
        {
            var dataSourceValue = obj.GetValue(DataSourceTypeProperty);
            return dataSourceValue != null ? dataSourceValue.ToString() : string.Empty;
        }

        public static void SetDataSourceType(this DependencyObject obj, string value)
        {
            obj.SetValue(DataSourceTypeProperty, value);
        }

        public static void SetIsVerticalOrientation(this DependencyObject obj, bool value)
        {
            obj.SetValue(IsVerticalOrientationProperty, value);
        }

        public static bool IsVerticalOrientation(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(IsVerticalOrientationProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetLabelContent(this DependencyObject obj, object value)
        {
            obj.SetValue(LabelContentProperty, value);
        }

        public static void SetLabelContentIsHidden(this DependencyObject obj, bool value)
        {
            obj.SetValue(LabelContentIsHiddenProperty, value);
        }

        public static void SetFieldContentIsReadOnly(this DependencyObject obj, bool value)
        {
            obj.SetValue(FieldContentIsReadOnlyProperty, value);
        }

        public static void SetFieldContent(this DependencyObject obj, object value)
        {
            obj.SetValue(FieldContentProperty, value);
        }

        public static object FieldContent(this DependencyObject obj)
        {
            return obj.GetValue(FieldContentProperty);
        }

        public static object LabelContent(this DependencyObject obj)
        {
            return obj.GetValue(LabelContentProperty);
        }


        /// <summary>
        /// Used by every binding setter to decide whether the generated label is collapsed.
        /// </summary>
        public static bool LabelContentIsHidden(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(LabelContentIsHiddenProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        /// <summary>
        /// Used by every binding setter as the read-only switch for the generated editor.
        /// </summary>
        public static bool FieldContentIsReadOnly(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(FieldContentIsReadOnlyProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        /// <summary>
        /// Limited to FieldLabel receivers, unlike the other accessors, which accept any
        /// DependencyObject.
        /// </summary>
        public static void SetCaption(this FieldLabel obj, string value)
        {
            obj.SetValue(CaptionProperty, value);
        }

        public static string Caption(this FieldLabel obj)
        {
            var captionValue = obj.GetValue(CaptionProperty);
            return captionValue != null ? captionValue.ToString() : string.Empty;
        }

        /// <summary>
        /// The only setter with a null guard; the other extension setters throw
        /// NullReferenceException when called on a null element.
        /// </summary>
        public static void SetIsSelected(this DependencyObject obj, bool value)
        {
            if (obj.IsNotNull()) obj.SetValue(IsSelectedProperty, value);
        }

        public static bool CanBeMoved(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(CanBeMovedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static bool CanBeResized(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(CanBeResizedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static bool UsePcsColor(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(UsePcsColorProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static bool DrawBorder(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(DrawBorderProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        /// <summary>
        /// Cast straight to string, which matches the property's declared type; an unset element
        /// returns the empty-string default.
        /// </summary>
        public static string MiniGridName(this DependencyObject obj)
        {
            return (string)obj.GetValue(MiniGridProperty);
        }

        public static void SetUsePcsColor(this DependencyObject obj, bool value)
        {
            obj.SetValue(UsePcsColorProperty, value);
        }

        public static void SetDrawBorder(this DependencyObject obj, bool value)
        {
            obj.SetValue(DrawBorderProperty, value);
        }

        public static void SetCanBeMoved(this DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeMovedProperty, value);
        }

        public static void SetCanBeResized(this DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeResizedProperty, value);
        }

        public static bool CanBeAdorned(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(CanBeAdornedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetMiniGridName(this DependencyObject obj, string value)
        {
            obj.SetValue(MiniGridProperty, value);
        }

        public static void SetCanBeAdorned(this DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeAdornedProperty, value);
        }

        public static bool IsLocked(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(IsLockedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetIsLocked(this DependencyObject obj, bool value)
        {
            obj.SetValue(IsLockedProperty, value);
        }

        public static bool CanBeEmbedded(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(CanBeEmbeddedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetCanBeEmbedded(this DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeEmbeddedProperty, value);
        }

        public static bool IsTabSet(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(IsTabSetProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetIsTabSet(this DependencyObject obj, bool value)
        {
            obj.SetValue(IsTabSetProperty, value);
        }

        public static bool CanBeTabbed(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(CanBeTabbedProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetCanBeTabbed(this DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeTabbedProperty, value);
        }

        /// <summary>
        /// Raw stored text, empty when unset.
        /// </summary>
        public static string TabNumber(this DependencyObject obj)
        {
            var tabNumberValue = obj.GetValue(TabNumberProperty);
            return tabNumberValue != null ? tabNumberValue.ToString() : string.Empty;
        }

        /// <summary>
        /// Trace: "7" gives 7, while "" and "abc" both give 0.
        /// </summary>
        public static int GetTabNumber(this DependencyObject obj)
        {
            int val;
            return string.IsNullOrEmpty(TabNumber(obj)) ||
                   !int.TryParse(TabNumber(obj), out val)
                ? 0
                : val;
        }

        public static void SetTabNumber(this DependencyObject obj, int value)
        {
            // Written with the invariant culture, so GetTabNumber can parse it back under any UI
            // culture.
            obj.SetValue(TabNumberProperty, value.ToString(CultureInfo.InvariantCulture));
        }

        public static bool IsDesignMode(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(IsDesignModeProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetIsDesignMode(this DependencyObject obj, bool value)
        {
            obj.SetValue(IsDesignModeProperty, value);
        }

        /// <summary>
        /// A boxed double unboxes to double? directly. An unset element returns the NaN default.
        /// </summary>
        public static double DesignModeWidth(this DependencyObject obj)
        {
            var val = (double?)obj.GetValue(DesignModeWidthProperty);
            return val ?? double.NaN;
        }

        public static void SetDesignModeWidth(this DependencyObject obj, double value)
        {
            obj.SetValue(DesignModeWidthProperty, value);
        }

        public static double DesignModeHeight(this DependencyObject obj)
        {
            var val = (double?)obj.GetValue(DesignModeHeightProperty);
            return val ?? double.NaN;
        }

        public static void SetDesignModeHeight(this DependencyObject obj, double value)
        {
            obj.SetValue(DesignModeHeightProperty, value);
        }

        public static bool CanBeShown(this DependencyObject obj)
        {
            var obtainedValue = obj.GetValue(CanBeShownProperty);
            return obtainedValue != null && (bool)obtainedValue;
        }

        public static void SetCanBeShown(this DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeShownProperty, value);
        }
        #endregion

        #region Designtime override Methods
        /// <summary>
        /// Design-time entry point. Most branches return after handling the element, so each
        /// element is treated as one kind of container. The FieldTextBox call has no return and
        /// falls through to the later tests. Nothing is removed here; fields queued during this
        /// pass stay queued until the next runtime pass.
        /// </summary>
        public static void SetDesigntimeValues(UIElement container)
        {
            if (container == null) return;
            // Panels are tested first and return at once.
            if (container is Panel)
            {
                SetDesigntimeValuesPanel(container.As<Panel>());
                return;
            }
            if (container.GetType() == typeof(IFiscalFormComponent))
                SetFiscalFormValues(container.As<IFiscalFormComponent>());
            if (container.GetType() == typeof(FieldTextBox))
                SetDesignFieldTextBoxValues(container.As<FieldTextBox>());
            if (container.GetType() == typeof(UcMultiSegStatVar))
            {
                SetDesigntimeStatVarValues(container.As<UcMultiSegStatVar>());
                return;
            }
            // Recurses through this public method on the decorator's child, so a null child stops
            // at the null check at the top.
            if (container is Decorator)
            {
                SetDesigntimeValues((container.As<Decorator>()).Child);
                return;
            }
            if (container is ItemsControl)
            {
                SetDesigntimeValuesItemsControl(container.As<ItemsControl>());
                return;
            }
            // Only UIElement content is walked; other content, such as a plain string, is ignored.
            if (container is ContentControl)
            {
                var tempContainer = container.As<ContentControl>();
                if (tempContainer.Content is UIElement) SetDesigntimeValues(tempContainer.Content as UIElement);
                return;
            }
            if (container is SpecialBorder)
            {
                SetImageSource(container.As<SpecialBorder>());
            }
        }

        /// <summary>
        /// Field children get their setters directly, while nested containers go back through
        /// SetDesigntimeValues, which picks one branch for each of them.
        /// </summary>
        private static void SetDesigntimeValuesItemsControl(ItemsControl container)
        {
            container.Items.OfType<IFiscalFormComponent>().ForEach(SetFiscalFormValues);
            container.Items.OfType<FieldTextBox>().ForEach(SetDesignFieldTextBoxValues);
            container.Items.OfType<UcMultiSegStatVar>().ForEach(SetDesigntimeStatVarValues);
            container.Items.OfType<Decorator>().ForEach(SetDesigntimeValues);
            container.Items.OfType<ItemsControl>().ForEach(SetDesigntimeValues);
            container.Items.OfType<ContentControl>().ForEach(SetDesigntimeValues);
            container.Items.OfType<SpecialBorder>().ForEach(SetImageSource);
            container.Items.OfType<Panel>().ForEach(SetDesigntimeValues);
        }

        /// <summary>
        /// Panel version of the same dispatch, over Children.
        /// </summary>
        private static void SetDesigntimeValuesPanel(Panel container)
        {
            container.Children.OfType<IFiscalFormComponent>().ForEach(SetFiscalFormValues);
            container.Children.OfType<FieldTextBox>().ForEach(SetDesignFieldTextBoxValues);
            container.Children.OfType<UcMultiSegStatVar>().ForEach(SetDesigntimeStatVarValues);
            container.Children.OfType<Decorator>().ForEach(SetDesigntimeValues);
            container.Children.OfType<ItemsControl>().ForEach(SetDesigntimeValues);
            container.Children.OfType<ContentControl>().ForEach(SetDesigntimeValues);
            container.Children.OfType<SpecialBorder>().ForEach(SetImageSource);
            container.Children.OfType<Panel>().ForEach(SetDesigntimeValues);
        }


        /// <summary>
        /// Design-time counterpart of SetStatVarValues. It looks the variable up in
        /// MctStaticVariablesViewModel by model id and variable id instead of in the current case.
        /// It gives the control a placeholder case variable with one segment of value 0, whose
        /// Parent points back at it. Controls that fail the checks are left as they are rather than
        /// queued.
        /// </summary>
        public static void SetDesigntimeStatVarValues(UcMultiSegStatVar statVarControl)
        {
            var modelId = statVarControl.GetValue(FiscalFormEx.ModelTemplateIdProperty);
            var parsedModelId = 0;
            if (modelId != null)
            {
                int.TryParse(modelId.ToString(), out parsedModelId);
                // A stored but non-positive model id ends processing without queuing the control.
                if (parsedModelId <= 0) return;
                statVarControl.ModelTemplateId = parsedModelId;
            }

            modelId = statVarControl.GetValue(StaticVarEx.CorpStaticVariableIdProperty);
            var parsedCorpVarId = 0;
            if (modelId != null)
                int.TryParse(modelId.ToString(), out parsedCorpVarId);

            // A missing model-id property leaves parsedModelId at 0, so this check returns as
            // well.
            if (parsedModelId <= 0 || parsedCorpVarId <= 0) return;
            statVarControl.CorpStaticVariableId = parsedCorpVarId;

            var statVar = MctStaticVariablesViewModel.Instance.GetById(parsedModelId, parsedCorpVarId);
            if (statVar != null)
            {
                // The label is refreshed from the corporate variable id, and assigned only when it
                // differs.
                var labelValue = StatVarFunc.Label(statVar.CorpStaticVariableId);
                if (statVar.Label != labelValue)
                    statVar.Label = labelValue;

                // The placeholder is new and unrelated to the found variable apart from the label
                // refresh; it only provides one segment for the control to display.
                var caseStatVar = new CaseOverStaticVarCl
                {
                    Segments = new SortableObservableCollection<CaseOverSegmentsCl>()
                };
                caseStatVar.Segments.Add(new CaseOverSegmentsCl
                {
                    SegmentValue = 0,
                    Parent = caseStatVar
                });
                statVarControl.StatVar = caseStatVar;
            }
        }

        /// <summary>
        /// Design-time counterpart of SetFieldTextBoxValues. Variables come from
        /// MctStaticVariablesViewModel rather than the current case, and numeric and date variables
        /// get placeholder edit values. It skips the overridability check, and a missing variable
        /// does not queue the field. A stored but non-positive model id returns before any binding.
        /// </summary>
        public static void SetDesignFieldTextBoxValues(FieldTextBox fieldTextBox)
        {
            var corpStatVarId = fieldTextBox.GetValue(StaticVarEx.CorpStaticVariableIdProperty);
            var parsedCorpStatVarId = 0;
            if (corpStatVarId != null) int.TryParse(corpStatVarId.ToString(), out parsedCorpStatVarId);

            var corpCodeId = fieldTextBox.GetValue(IdCodesEx.CorpIdCodeIdProperty);
            var parsedCorpCodeId = 0;
            if (corpCodeId != null) int.TryParse(corpCodeId.ToString(), out parsedCorpCodeId);

            // The current case remains the DataContext unless a variable is found below.
            fieldTextBox.DataContext = CurrentCaseCl.Instance;
            var dataType = string.Empty;
            Binding labelBinding = null;
            Binding fieldBinding = null;
            if (parsedCorpStatVarId > 0)
            {
                var modelId = fieldTextBox.GetValue(FiscalFormEx.ModelTemplateIdProperty);
                var parsedModelId = 0;
                if (modelId != null)
                {
                    int.TryParse(modelId.ToString(), out parsedModelId);
                    if (parsedModelId <= 0) return;
                }

                // Loads the view model's variables before the lookup that follows.
                MctStaticVariablesViewModel.Instance.Load(false);
                var statVar = MctStaticVariablesViewModel.Instance.GetById(parsedCorpStatVarId);
                if (statVar != null)
                {
                    var labelValue = StatVarFunc.Label(parsedCorpStatVarId);
                    if (statVar.Label != labelValue)
                        statVar.Label = labelValue;
                   
                    // Runs before the placeholder values below are assigned to EditValue.
                    CreateDesignOverride(statVar, fieldTextBox);

                    fieldTextBox.DataContext = statVar;
                    switch (statVar.TypeOf)
                    {
                        case StaticVarTypeEnum.SingleNumeric:
                            dataType = "Numeric";
                            // Placeholder values that give the editor something to show: 0.0 for
                            // numeric variables and January 1, 2000 for date variables.
                            statVar.EditValue = 0.0;
                            break;
                        case StaticVarTypeEnum.Date:
                            dataType = "Date";
                            statVar.EditValue = new DateTime(2000, 1, 1);
                            break;
                        case StaticVarTypeEnum.Model:
                            {
                                // Attaches the drop behavior at most once, as in the runtime path.
                                var behaviorCollection = Interaction.GetBehaviors(fieldTextBox);
                                if (null != behaviorCollection)
                                {
                                    if (!behaviorCollection.Any(b => b is ModelStaticVariableDropBehavior))
                                    {
                                        behaviorCollection.Add(new ModelStaticVariableDropBehavior());
                                    }
                                }
                                break;
                            }//NOSONAR
                    }
                    fieldTextBox.PreviewKeyDown += FieldTextBox_PreviewKeyDown;
                }
                // The bindings are built even when no variable was found, in which case their
                // source is null.
                labelBinding = new Binding("Label")
                {
                    Source = statVar,
                    Mode = BindingMode.OneWay
                };

                fieldBinding = new Binding("EditValue")
                {
                    Mode = BindingMode.TwoWay,
                    Source = statVar,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                SetFieldType(statVar, fieldTextBox);
            }
            else if (parsedCorpCodeId > 0)
            {
                // SingleOrDefault gives null for no match and throws when the work list holds
                // duplicate ids.
                var code = CurrentCaseCl.Instance.IdCodesList.WorkList
                    .SingleOrDefault(codeEntryCl => codeEntryCl.CorpIdCodeId == parsedCorpCodeId);

                labelBinding = new Binding("CorpIdCodeLabel")
                {
                    Source = code,
                    Mode = BindingMode.OneWay
                };

                fieldBinding = new Binding("EditValue")
                {
                    Mode = BindingMode.TwoWay,
                    Source = code,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                SetFieldType(code, fieldTextBox);
            }

            // Queued only when neither id was positive. Removal waits for the next runtime pass,
            // because the design-time entry point never empties the queue.
            if (labelBinding == null)
            {
                unusedElements.Add(fieldTextBox);
                return;
            }

            var label = new TextBlock();
            label.SetBinding(TextBlock.TextProperty, labelBinding);
            fieldTextBox.SetValue(LabelContentProperty, label);

            var isReadOnly = FieldContentIsReadOnly(fieldTextBox);
            var hideLabel = LabelContentIsHidden(fieldTextBox);
            if (hideLabel) label.Visibility = Visibility.Collapsed;

            var oldFieldContentProperty = fieldTextBox.GetValue(FieldContentProperty);

            FrameworkElement newFieldControl;
            if (oldFieldContentProperty is XamDateTimeEditor ||
                (oldFieldContentProperty == null && dataType == "Date"))
            {
                newFieldControl = new XamDateTimeEditor
                {
                    IsReadOnly = isReadOnly,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                // The date editor writes back on every change.
                fieldBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                newFieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
                // Format and mask apply only to Date variables.
                if (dataType == "Date")
                {
                    ((XamDateTimeEditor)newFieldControl).Format = "M/d/yyyy";
                    ((XamDateTimeEditor)newFieldControl).Mask = "mm/dd/yyyy";
                }
            }
            else if (oldFieldContentProperty is XamNumericEditor ||
                (oldFieldContentProperty == null && dataType == "Numeric"))
            {
                // Same fixed-height numeric editor; the mask is empty when dataType is not
                // "Numeric".
                newFieldControl = new XamNumericEditor
                {
                    IsReadOnly = isReadOnly,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    MaxHeight = 20,
                    Height = 20,
                    Margin = new Thickness(0),
                    Mask = dataType == "Numeric" ? "{double:-13.8}" : string.Empty
                };
                newFieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
            }
            else if (oldFieldContentProperty is CheckBox)
            {
                // Filled by SetFieldType above, which for deck variables may also map mid-range
                // types to double.
                var defaultDataType = fieldTextBox.GetValue(DefaultFieldTypeProperty) as Type;
                newFieldControl = new CheckBox
                {
                    IsHitTestVisible = !isReadOnly
                };
                // In this design-time branch the binding keeps its LostFocus trigger; only the
                // converter is added.
                fieldBinding.Converter = new StringToBooleanConverter
                {
                    IsNumeric = defaultDataType == typeof(double)
                };

                newFieldControl.SetBinding(ToggleButton.IsCheckedProperty, fieldBinding);

                // The check box shows the label as its content unless the label is hidden.
                if (!hideLabel) newFieldControl.SetBinding(ContentControl.ContentProperty, labelBinding);
                label.Visibility = Visibility.Collapsed;
            }
            else if (oldFieldContentProperty is ComboBox)
            {
                // Read-only is enforced by disabling hit testing.
                newFieldControl = new ComboBox
                {
                    MinWidth = 100,
                    // Always enabled, IsReadOnly is not supported by the control
                    IsHitTestVisible = !isReadOnly
                };
                newFieldControl.SetValue(DataSourceTypeProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(DataSourceTypeProperty));
                newFieldControl.SetValue(TableDisplayFieldProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(TableDisplayFieldProperty));
                newFieldControl.SetValue(TableNameProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(TableNameProperty));
                newFieldControl.SetValue(TableValueFieldProperty,
                    ((FrameworkElement)oldFieldContentProperty).GetValue(TableValueFieldProperty));
                
                var currentFieldConent = oldFieldContentProperty as ComboBox;
                var currentItems = currentFieldConent.Items;

                var customItems = new List<CustomListItem>();

                // Copies CustomListItems when any exist, otherwise converts ComboBoxItems using
                // Tag and Content. Null values throw, with no catch block here.
                if (!currentItems.OfType<CustomListItem>().Any())
                    currentItems.OfType<ComboBoxItem>().ForEach(x =>
                        customItems.Add(new CustomListItem
                        {
                            Value = x.Tag.ToString(),
                            Display = x.Content.ToString()
                        }));
                else
                    currentItems.OfType<CustomListItem>().ForEach(x =>
                        customItems.Add(new CustomListItem
                        {
                            Value = x.Value,
                            Display = x.Display
                        }));
                
                fieldBinding.Converter = new CustomItemListConverter();
                fieldBinding.ConverterParameter = customItems;
                ((Control)newFieldControl).SetBinding(Selector.SelectedItemProperty, fieldBinding);
                var combo = new ComboBoxFactory();
                var comboProperties = new Dictionary<string, object>()
                {
                    {"ListItems", customItems}
                };
                combo.SetControlProperties(newFieldControl, comboProperties);
            }
            else
            {
                // Fallback TextBox bound to EditValue, written back on focus loss.
                newFieldControl = new TextBox
                {
                    IsReadOnly = isReadOnly
                };
                ((TextBox)newFieldControl).SetBinding(TextBox.TextProperty, fieldBinding);
            }

            fieldTextBox.SetValue(FieldContentProperty, newFieldControl);
        }


        /// <summary>
        /// Design-time counterpart of CreateOverride, fed from a deck variable's
        /// CorpStaticVariable.xmal. When that text is empty, the original field itself is
        /// configured as the target, so a recorded pair has the same element as source and target.
        /// A null CorpStaticVariable throws, and the catch block logs it.
        /// </summary>
        private static void CreateDesignOverride(StaticVariableDeckCl statvar, FieldTextBox fieldTextBox)
        {
            var dataType = string.Empty;
            try
            {
                switch (statvar.TypeOf)
                {
                    case StaticVarTypeEnum.SingleNumeric:
                        dataType = "Numeric";
                        break;
                    case StaticVarTypeEnum.Date:
                        dataType = "Date";
                        break;
                }

                var newlabel = new TextBlock();
                var labelBinding = new Binding("Label") { Source = statvar };
                newlabel.SetBinding(TextBlock.TextProperty, labelBinding);
                FieldTextBox newFieldText;
                // Non-empty XAML is parsed through XElement and then XamlReader; a root that is
                // not a FieldTextBox ends the method.
                if (!string.IsNullOrEmpty(statvar.CorpStaticVariable.xmal))
                {
                    newFieldText = XamlReader.Parse(XElement
                        .Parse(statvar.CorpStaticVariable.xmal).ToString()) as FieldTextBox;
                    if (newFieldText == null) return;
                }
                else
                {
                    // With no XAML, the following steps modify the original field directly,
                    // including its LabelContent.
                    newFieldText = fieldTextBox;
                }

                newFieldText.SetValue(LabelContentProperty, newlabel);
                var hideLabel = LabelContentIsHidden(newFieldText);
                if (hideLabel) newlabel.Visibility = Visibility.Collapsed;

                var fieldBinding = new Binding("EditValue")
                {
                    Mode = BindingMode.TwoWay,
                    Source = statvar,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                // The deck overload is used, so mid-range variable types map to double for the
                // CheckBox branch.
                SetFieldType(statvar, newFieldText);

                var isReadOnly = FieldContentIsReadOnly(newFieldText);
                var fieldControl = newFieldText.GetValue(FieldContentProperty) as FrameworkElement;
                // Returns when the target has no FrameworkElement content. By then LabelContent
                // has already been replaced, which matters when the target is the original field.
                if (fieldControl == null) return;

                var oldFieldContentProperty = newFieldText.GetValue(FieldContentProperty);
                FrameworkElement newFieldControl;
                // A numeric variable with a declared numeric editor gets a new one. Date
                // variables, or other content, need the CheckBox or ComboBox branch, or the method
                // returns without recording anything.
                if ((dataType == "Numeric" && (oldFieldContentProperty == null ||
                    oldFieldContentProperty is XamNumericEditor)))
                {
                    newFieldControl = new XamNumericEditor
                    {
                        IsReadOnly = isReadOnly,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        MaxHeight = 20,
                        Height = 20,
                        Margin = new Thickness(0),
                        Mask = dataType == "Numeric" ? "{double:-13.8}" : string.Empty
                    };
                    newFieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
                }
                else if (oldFieldContentProperty is CheckBox)
                {
                    var defaultDataType = newFieldText.GetValue(DefaultFieldTypeProperty) as Type;
                    newFieldControl = new CheckBox
                    {
                        IsHitTestVisible = !isReadOnly
                    };
                    // Toggles write back immediately in this branch.
                    fieldBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    fieldBinding.Converter = new StringToBooleanConverter
                    {
                        IsNumeric = defaultDataType == typeof(double)
                    };

                    newFieldControl.SetBinding(ToggleButton.IsCheckedProperty, fieldBinding);

                    if (!hideLabel) newFieldControl.SetBinding(ContentControl.ContentProperty, labelBinding);
                    newlabel.Visibility = Visibility.Collapsed;
                    // Copies the original's margin, which changes nothing when the target is the
                    // original field.
                    newFieldText.Margin = fieldTextBox.Margin;
                }
                else if (oldFieldContentProperty is ComboBox)
                {
                    newFieldControl = new ComboBox
                    {
                        MinWidth = 100,
                        // Always enabled, IsReadOnly is not supported by the control
                        IsHitTestVisible = !FieldContentIsReadOnly(newFieldText)
                    };
                    newFieldControl.SetValue(DataSourceTypeProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(DataSourceTypeProperty));
                    newFieldControl.SetValue(TableDisplayFieldProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(TableDisplayFieldProperty));
                    newFieldControl.SetValue(TableNameProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(TableNameProperty));
                    newFieldControl.SetValue(TableValueFieldProperty,
                        ((FrameworkElement)oldFieldContentProperty).GetValue(TableValueFieldProperty));

                    var currentFieldConent = oldFieldContentProperty as ComboBox;
                    var currentItems = currentFieldConent.Items;

                    var customItems = new List<CustomListItem>();

                    // Same item copy as CreateOverride. A null Tag or Content throws here and is
                    // logged by the catch block.
                    if (!currentItems.OfType<CustomListItem>().Any())
                        currentItems.OfType<ComboBoxItem>().ForEach(x =>
                            customItems.Add(new CustomListItem
                            {
                                Value = x.Tag.ToString(),
                                Display = x.Content.ToString()
                            }));
                    else
                        currentItems.OfType<CustomListItem>().ForEach(x =>
                            customItems.Add(new CustomListItem
                            {
                                Value = x.Value,
                                Display = x.Display
                            }));

                    fieldBinding.Converter = new CustomItemListConverter();
                    fieldBinding.ConverterParameter = customItems;
                    ((Control)newFieldControl).SetBinding(Selector.SelectedItemProperty, fieldBinding);
                    var combo = new ComboBoxFactory();
                    var comboProperties = new Dictionary<string, object>()
                    {
                        {"ListItems", customItems}
                    };
                    combo.SetControlProperties(newFieldControl, comboProperties);
                }
                else
                    return;
                // Installs the new editor, binds the previously declared one, and sets DataContext
                // to the deck variable before recording the pair.
                newFieldText.SetValue(FieldContentProperty, newFieldControl);
                fieldControl.SetBinding(ValueEditor.ValueProperty, fieldBinding);
                newFieldText.DataContext = statvar;
                newFieldText.PreviewKeyDown += FieldTextBox_PreviewKeyDown;
                ElementsToReplace.Add(new ReplaceableElement
                {
                    SourceElement = fieldTextBox,
                    TargetElement = newFieldText,
                    RemoveElement = false
                });
            }
            catch (Exception e)
            {
                // Exceptions are logged at error level under the database subsystem with the
                // current frame's line number, then swallowed, so SetDesignFieldTextBoxValues
                // continues with the original field.
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Error, 0, 0,
                    "PRIVARA.Controls.DesignTime.CreateOverride", new StackFrame(0, true).GetFileLineNumber(),
                    e.ExceptionInfo(true));
            }
        }
        #endregion
    }
}
