/*
 * Picks a style for each tree item by the exact runtime type of its data item, looking the style
 * up by a fixed resource name from the item container. Items of any other type, and containers
 * that are not FrameworkElements, get the base selector's style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIVARA.Controls.SearchTreeControl
{
  public class SearchTreeItemStyleSelector : StyleSelector
  {
    public const string ParentTreeItemStyleName = "SearchTreeControlParentTreeItemStyle";
    public const string ChildTreeItemStyleName = "SearchTreeControlChildTreeItemStyle";
    public Type ParentItemType { get; set; }
    public Type ChildItemType { get; set; }
    public override Style SelectStyle(object item, DependencyObject container)
    {
      var treeView = container as FrameworkElement;
      if (treeView == null) { return base.SelectStyle(item, container); }
      var styleName = string.Empty;
      var itemType = item.GetType();
      if (itemType == ParentItemType)
      {
        styleName = ParentTreeItemStyleName;
      }
      else if (itemType == ChildItemType)
      {
        styleName = ChildTreeItemStyleName;
      }
      // If the named resource is missing or is not a Style, this returns null rather than the base
      // style.
      return styleName != string.Empty ? treeView.TryFindResource(styleName) as Style : base.SelectStyle(item, container);
    }
  }
}
