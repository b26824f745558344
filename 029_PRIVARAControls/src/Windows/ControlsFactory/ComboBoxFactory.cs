using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.ControlsFactory
{
    /// <summary>
    ///     Factory for generating <see cref="ComboBox"/> controls.
    /// </summary>
    public class ComboBoxFactory : IControlFactory
  {
    #region IControlFactory Members

    /// <summary>
    /// Creates a new instance of a <see cref="ComboBox"/> control.
    /// </summary>
    /// <param name="properties">Properties to be used on this instance.</param>
    public UIElement NewControl(Dictionary<string, object> properties = null)
    {
      // Combo boxes are never created by this factory and are left to callers; this always returns
      // null.
      return null;
    }

    /// <summary>
    ///     Sets the control properties.
    /// </summary>   
    /// <param name="element">The element to which the properties are to be applied.</param>
    /// <param name="properties">The properties to set on the element.</param>
    public void SetControlProperties(UIElement element, Dictionary<string, object> properties)
    {
      // Needs a "ListItems" key holding a list of CustomListItem.
      var comboBox = element.As<ComboBox>();
      var listItems = properties["ListItems"].As<IList<CustomListItem>>();
      try
      {
            // Clearing Items throws once an ItemsSource is set; that failure is caught so the
            // source can be replaced on later calls.
            comboBox.Items.Clear();

      }
      catch {
            }
      comboBox.SetValue(ItemsControl.ItemsSourceProperty, listItems);

      // The template shows only the Display text. The value and separator blocks are built but
      // never added to the panel.
      var factory = new FrameworkElementFactory(typeof(StackPanel)) { Name = "CustomCombo" };

      factory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);


      var valueText = new FrameworkElementFactory(typeof(TextBlock));
      valueText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Value"));
      valueText.SetValue(FrameworkElement.MarginProperty, new Thickness(5));


      var seperator=  new FrameworkElementFactory(typeof(TextBlock));
      seperator.SetValue(TextBlock.TextProperty, " - ");
      seperator.SetValue(FrameworkElement.MarginProperty, new Thickness(5));


        var descriptionText = new FrameworkElementFactory(typeof(TextBlock));
        descriptionText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Display"));


        factory.AppendChild(descriptionText);



        var dataTemplate = new DataTemplate { DataType = typeof(CustomListItem), VisualTree = factory };

        comboBox.ItemTemplate = dataTemplate;
    }

    #endregion
  }
}
