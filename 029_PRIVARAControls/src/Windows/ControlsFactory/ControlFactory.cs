using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.ControlsFactory
{
    /// <summary>
    /// Factory for generating UIElement instances.
    /// </summary>
    public static class ControlFactory
  {
    /// <summary>
    /// Maps a requested type to its factory; any type not listed goes to ElementFactory.
    /// </summary>
    static readonly Dictionary<Type, IControlFactory> Factories;


    static ControlFactory()
    {
      Factories = new Dictionary<Type, IControlFactory>();

      SetFactories();
    }

    private static void SetFactories()
    {
      //control info factory for making a temporary control to drag from our list
      Factories.Add(typeof(ControlInfo), new ControlInfoFactory());
      Factories.Add(typeof (System.Windows.Controls.ComboBox), new ComboBoxFactory());
      Factories.Add(typeof(FieldTextBox), new FieldTextBoxFactory());
        Factories.Add(typeof(UcMultiSegStatVar), new MultiSegStatVarFactory());
    }

    /// <summary>
    /// Creates an instance of a <see cref="UIElement"/> control of the specified type.
    /// </summary>
    /// <param name="type">The type of control to be created.</param>
    /// <param name="properties">Properties to be set on the control.</param>
    public static UIElement CreateControl(Type type, Dictionary<string, object> properties = null)
    {
      UIElement ret;

      // Lookup is by exact type, so subclasses of a listed type do not use its factory.
      if (Factories.ContainsKey(type))
        ret = Factories[type].NewControl(properties);
      else
        ret = ElementFactory.NewControl(type, properties);

      if (ret == null)
        return null;
      // Assumes every created element is a FrameworkElement.
      ret.As<FrameworkElement>().VerticalAlignment = VerticalAlignment.Top;
      ret.As<FrameworkElement>().HorizontalAlignment = HorizontalAlignment.Left;
      ret.Visibility = Visibility.Visible;
      // The name comes from the hash code, so it is not guaranteed unique or stable between
      // sessions.
      ret.As<FrameworkElement>().Name = "uiElement" + ret.GetHashCode();
      ret.Opacity = 1;
      // Every other element gets a transparent background so it does not cover the surface behind
      // it.
      if(!(ret is PRIVARAAnnotation))
        ret.SetValue(Control.BackgroundProperty, Brushes.Transparent);

      ItemsContainer.SetIsManaged(ret,true);


      return ret;
    }
    /// <summary>
    /// Sets properties on a <see cref="UIElement"/> control.
    /// </summary>
    /// <param name="element">The element to be set.</param>
    /// <param name="type">The type of control to be created.</param>
    /// <param name="properties">Properties to be set on the control.</param>
    public static void SetControlProperties(UIElement element, Type type,
                                            Dictionary<string, object> properties)
    {
      // Throws KeyNotFoundException for types not in the factory table.
      Factories[type].SetControlProperties(element, properties);
    }
  }
}
