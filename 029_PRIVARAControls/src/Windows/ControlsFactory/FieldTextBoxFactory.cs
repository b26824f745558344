/*
 * Builds the design-surface field for either a case id-code entry (key "IdCodeClass", checked
 * first) or a static variable (key "StaticVariableClass"). The result holds a caption TextBlock
 * and an editor in the DesignTime LabelContent and FieldContent attached properties. The caption
 * is bound to the source's label, and the editor is bound two-way to its EditValue. When the
 * current case stores markup for a static variable, the field is rebuilt from that markup and
 * returned early; otherwise the editor kind follows the variable's type. With no properties the
 * bare FieldTextBox is returned, and with neither key the result is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.ControlsFactory
{
    /// <summary>
    ///     Factory for generating FieldTextBox controls (these are the UI representations of a StaticVariable).
    /// </summary>
    public class FieldTextBoxFactory : IControlFactory
  {
    #region IControlFactory Members

    /// <summary>
    ///     Creates a new <see cref="UIElement"/> instance.
    /// </summary>
    /// <param name="properties">Properties to be  set into the new element.</param>
    public UIElement NewControl(Dictionary<string, object> properties = null)
    {
      // Starts as a FieldTextBox bound to the current case. The static-variable path may replace
      // it with a parsed element or a UcMultiSegStatVar, and the later stamping applies to
      // whichever control is current.
      FrameworkElement control = new FieldTextBox();
      var label = new TextBlock();
      control.DataContext = CurrentCaseCl.Instance;

      if (properties != null)
      {
        string editorType = string.Empty;
        Binding mainContentBinding = null;
        Binding labelContentBinding = null;
        var isResultReadOnly = false;
        StaticVariableDeckCl statVar = null;

        // When both keys are present, the id-code entry is used and the static variable is
        // ignored; the entry's three ids are stored as invariant-culture strings.
        if (properties.ContainsKey("IdCodeClass"))
        {
          var idCodeEntry = properties["IdCodeClass"].As<CaseIdCodeEntryCl>();
          DesignTime.SetFieldType(idCodeEntry, control);
          control.SetValue(IdCodesEx.CaseCaseIdProperty, idCodeEntry.CaseCaseId.ToString(CultureInfo.InvariantCulture));
          control.SetValue(IdCodesEx.CaseIdCodeEntryIdProperty, idCodeEntry.CaseIdCodeEntryId.ToString(CultureInfo.InvariantCulture));
          control.SetValue(IdCodesEx.CorpIdCodeIdProperty, idCodeEntry.CorpIdCodeId.ToString(CultureInfo.InvariantCulture));

          labelContentBinding = new Binding("CorpIdCodeLabel") { Source = idCodeEntry };
          // With LostFocus, the edited value is written back to the entry when the editor loses
          // focus rather than on every keystroke.
          mainContentBinding = new Binding("EditValue") { Mode = BindingMode.TwoWay, Source = idCodeEntry, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };

          isResultReadOnly = idCodeEntry.IsReadOnly;
        }

        else if (properties.ContainsKey("StaticVariableClass"))
        {
          statVar = properties["StaticVariableClass"].As<StaticVariableDeckCl>();
          DesignTime.SetFieldType(statVar, control);
          //try to get the xmal from the current case object.
          var currentStaticVariable = CurrentCaseCl.Instance.StaticVariables.FirstOrDefault(x => x.StaticVariableId == Convert.ToInt32(statVar.CorpStaticVariableId));

          // A case variable matches when its StaticVariableId equals CorpStaticVariableId
          // converted to int. Non-empty markup goes through XElement.Parse before
          // XamlReader.Parse, so malformed XML throws rather than yielding null.
          if (!string.IsNullOrEmpty(currentStaticVariable?.Xmal))
            {
            control = XamlReader.Parse(XElement.Parse(currentStaticVariable.Xmal).ToString()) as FrameworkElement;
            // On success the parsed element is wired to statVar and returned at once, which skips
            // the id stamping, the editor choice and the CanBeTabbed setting further down.
            if (control != null)
            {
              control.DataContext = statVar;
              labelContentBinding = new Binding("Label") { Source = statVar };
              label.SetBinding(TextBlock.TextProperty, labelContentBinding);
              control.SetValue(DesignTime.LabelContentProperty, label);

              mainContentBinding = new Binding("EditValue") { Mode = BindingMode.TwoWay, Source = statVar, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };

              // Only a FieldContent value that is a FrameworkElement gets the two-way binding; if
              // the markup supplies none, the field stays unbound.
              var field = control.GetValue(DesignTime.FieldContentProperty) as FrameworkElement;
              field?.SetBinding(ValueEditor.ValueProperty, mainContentBinding);

                return control;
            }
          }

            //remember to add new custom controls here
            if (statVar.TypeOf == StaticVarTypeEnum.MultiNumeric)
                control = new UcMultiSegStatVar() ;
            // Control is null here only when the markup's root is not a FrameworkElement and the
            // variable is not MultiNumeric; for a MultiNumeric variable, control is replaced in
            // either case.
            if (control == null)
            return null;

          // The variable id, the label and the form builder's current ModelTemplateId are stamped
          // on the control as invariant-culture strings.
          control.SetValue(StaticVarEx.CorpStaticVariableIdProperty, statVar.CorpStaticVariableId.ToString(CultureInfo.InvariantCulture));
          StaticVarEx.SetLabel(control, statVar.Label.ToString(CultureInfo.InvariantCulture));

          var modelTemplateId =FormbuilderViewModel.Instance.ModelTemplateId.ToString(CultureInfo.InvariantCulture);

          control.SetValue(FiscalFormEx.ModelTemplateIdProperty, modelTemplateId);

          labelContentBinding = new Binding("Label") { Source = statVar };
          mainContentBinding = new Binding("EditValue") { Mode = BindingMode.TwoWay, Source = statVar, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
          
          // Only SingleNumeric and Date choose a dedicated editor, and every other type keeps an
          // empty editorType and gets the TextBox default. For example, a Date variable yields a
          // XamDateTimeEditor formatted M/d/yyyy.
          switch (statVar.TypeOf)
          {
            case StaticVarTypeEnum.SingleNumeric:
              editorType = "Numeric";
              break;
            case StaticVarTypeEnum.Date:
              editorType = "Date";
              break;
          }
        }

        // The binding is still null only when properties held neither key, so nothing is built.
        if (labelContentBinding is null)
            return null;
        label.SetBinding(TextBlock.TextProperty, labelContentBinding);
        control.SetValue(DesignTime.LabelContentProperty, label);

        FrameworkElement editorControl = null;

        switch (editorType)
        {
          case "Model":
            var model = new TextBox
            {
              IsReadOnly = true,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              MaxHeight = 21,
              Height = 21,
              Margin = new Thickness(0)
            };
            model.SetBinding(TextBox.TextProperty, mainContentBinding);

            if (isResultReadOnly)
            {
              model.IsReadOnly = true;
            }

            editorControl = model;

            break;
          case "Date":
            var date = new XamDateTimeEditor();
            date.IsReadOnly = true;
            date.Format = "M/d/yyyy";
            date.Mask = "mm/dd/yyyy";
            date.MaxHeight = 21;
            date.Height = 21;
            date.HorizontalContentAlignment = HorizontalAlignment.Left;
            // Date values write back on every change instead of on lost focus. This must come
            // before SetBinding, because a WPF Binding is sealed once it has been applied.
            mainContentBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            date.SetBinding(ValueEditor.ValueProperty, mainContentBinding);
            editorControl = date;

            break;
          case "Numeric":
            var txt2 = new XamNumericEditor();
            txt2.IsReadOnly = true;
            txt2.Mask = "{double:13.8}";
            txt2.HorizontalContentAlignment = HorizontalAlignment.Left;
            txt2.MaxHeight = 21;
            txt2.Height = 21;
            txt2.Margin = new Thickness(0);

            txt2.SetBinding(ValueEditor.ValueProperty, mainContentBinding);

            if (isResultReadOnly)
            {
              txt2.IsReadOnly = true;
            }

            editorControl = txt2;
            break;
          default:
            // The fallback editor is a read-only TextBox that uses the same EditValue binding as
            // the other editors.
            var txt = new TextBox { IsReadOnly = true };
            txt.SetBinding(TextBox.TextProperty, mainContentBinding);

            if (isResultReadOnly)
            {
              txt.IsReadOnly = true;
            }

            editorControl = txt;
            break;
        }

        // Only the static-variable path sets the editor's DataContext; the id-code editor relies
        // on its binding's explicit Source.
        if(statVar !=null)
        editorControl.SetValue(FrameworkElement.DataContextProperty, statVar);


        // The editor is attached through FieldContent, the same property the markup path reads its
        // editor from.
        control.SetValue(DesignTime.FieldContentProperty, editorControl);

      }

      // Both the no-properties path and the full build end up tabbable; the markup path has
      // already returned before this point.
      control.SetValue(DesignTime.CanBeTabbedProperty, true);

      return control;
    }

    /// <summary>
    /// Sets control properties.
    /// </summary>
    /// <param name="element">The element to work with.</param>
    /// <param name="properties">The properties to set.</param>
    public void SetControlProperties(UIElement element, Dictionary<string, object> properties)
    {
      // This factory is registered in ControlFactory under typeof(FieldTextBox), so
      // ControlFactory.SetControlProperties with that type ends in this exception.
      throw new NotSupportedException();
    }

    #endregion
  }
}
