/*
 * Creates any element type through its public parameterless constructor and returns null for types
 * that are not UIElement. It sets CanBeTabbed from the tabbed argument, and ControlFactory falls
 * back to this class for types with no registered factory.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;
using System.Globalization;
using PRIVARA.Common;
using System.Windows.Markup;

namespace PRIVARA.Controls.Windows.ControlsFactory
{
  public class ElementFactory
  {

    public static UIElement NewControl(Type t, Dictionary<string, object> properties = null, bool tabbed = true)
    {
      var obj = Activator.CreateInstance(t);
      var ret = obj as UIElement;
      if (ret == null)
        return null;
      DesignTime.SetCanBeTabbed(ret, tabbed);
      var fc = obj as IFiscalFormComponent;
      if (fc != null)
      {
        // Form components get the form builder's current ModelTemplateId twice: as a typed
        // property and as an invariant-culture string attached property.
        var modelTemplateId = FormbuilderViewModel.Instance.ModelTemplateId.ToString(CultureInfo.InvariantCulture);

        fc.ModelTemplateId = FormbuilderViewModel.Instance.ModelTemplateId;

        ret.SetValue(FiscalFormEx.ModelTemplateIdProperty, modelTemplateId);
      }


      return ret;
    }

    
  }
}
