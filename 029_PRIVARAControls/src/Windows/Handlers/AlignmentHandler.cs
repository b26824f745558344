/*
 * Arranges the designer's current selection, read from the property sheet view model: text
 * alignment, stacking order within each parent, centring, edge alignment, equal sizing and stepped
 * gaps. Each operation reads SelectedObjects when it is called, and most take the first selected
 * item as the reference that the other items are moved or resized to match. Positions and sizes
 * change through extension helpers such as RepositionLeft and SetWidth. Several methods then call
 * Designer.RefreshViewModelFromUiElement so the view model picks up the new UI values. Z-order
 * commands renumber Panel.ZIndex across the children of each affected parent rather than nudging
 * single items.
 */
#region using

using Infragistics.Windows.Editors;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using PRIVARA.Controls.Windows.Interfaces;
using System.Windows.Controls;
using PRIVARA.Controls.Assets.DesignTime;
using PRIVARA.Core.Extensions;
using PRIVARA.Constants;

#endregion

namespace PRIVARA.Controls.Windows.Handlers
{

  public class AlignmentHandler
  {
    /// <summary>
    /// Supplies the selection, the selected text alignment and the designer; the selection is read
    /// on every call, never cached.
    /// </summary>
    private readonly IPropertySheetViewModel _propertySheetViewModel;

    #region c'tor
    public AlignmentHandler(IPropertySheetViewModel propertySheetViewModel)
    {
      _propertySheetViewModel = propertySheetViewModel;
    }
    #endregion

    #region methods

    public void OnSelectedTextAlignmentChanged()
    {
      // Only selected TextBlocks receive SelectedTextAlignment; other selected objects are
      // skipped.
      _propertySheetViewModel.SelectedObjects.SetAll(d => { if (d is TextBlock) ((TextBlock)d).TextAlignment = _propertySheetViewModel.SelectedTextAlignment; });
    }

    #region ZIndex

    public void ToBack()
    {
      // Grouping by Parent lets one call reorder a selection that spans several containers, each
      // within its own sibling set; selected items that are not FrameworkElements are ignored.
      var groups = _propertySheetViewModel.SelectedObjects.OfType<FrameworkElement>().GroupBy(s => s.Parent);

      foreach (var group in groups)
      {
        var selectedItems = group.OrderBy(Panel.GetZIndex).ToList();

        ToBack(selectedItems, group.Key);
      }
    }

    /// <summary>
    /// Renumbers the parent's non-Matrix children in their current ZIndex order: selected children
    /// take 0, 1, ... and the rest follow from selectedItems.Count upward, keeping their relative
    /// order. Example: siblings A, B, C, D at ZIndex 0..3 with C selected give C=0, A=1, B=2, D=3.
    /// A parent that is neither a Panel nor an ItemsContainer is left untouched.
    /// </summary>
    public void ToBack(List<FrameworkElement> selectedItems, DependencyObject parent)
    {
      List<UIElement> sortedChildren = null;

      if (parent is Panel)
        sortedChildren = ((Panel)parent).Children.Cast<UIElement>().Where(x => !(x is Matrix)).OrderBy(Panel.GetZIndex).ToList();
      else if (parent is ItemsContainer)
        sortedChildren = ((ItemsContainer)parent).Items.Cast<UIElement>().Where(x => !(x is Matrix)).OrderBy(Panel.GetZIndex).ToList();

      if (sortedChildren == null) return;

      var backCounter = 0;
      var frontCounter = 0;
      sortedChildren.OfType<UIElement>().ForEach(item =>
      {
        if (selectedItems.Contains(item))
          Panel.SetZIndex(item, frontCounter++);
        else
          Panel.SetZIndex(item, selectedItems.Count + backCounter++);
      });
    }

    public void ToFront()
    {
      var groups = _propertySheetViewModel.SelectedObjects.OfType<FrameworkElement>().GroupBy(s => s.Parent);

      foreach (var group in groups)
      {
        var selectedItems = group.OrderBy(Panel.GetZIndex).ToList();

        ToFront(selectedItems, group.Key);
      }
    }

    /// <summary>
    /// Mirror of ToBack: unselected children take 0, 1, ... in current order, and selected children
    /// take the top slots starting at Count - selectedItems.Count. Example: A, B, C, D at 0..3 with
    /// B selected give A=0, C=1, D=2, B=3. Here all children, Matrix ones included, are counted.
    /// </summary>
    public void ToFront(List<FrameworkElement> selectedItems, DependencyObject parent)
    {
      //get sorted children
      List<UIElement> sortedChildren = null;
      if (parent is Panel)
      {
        var children = ((Panel)parent).Children;
        sortedChildren = children.Cast<UIElement>().OrderBy(Panel.GetZIndex).ToList();
      }
      else if (parent is ItemsContainer)
      {
        var children = ((ItemsContainer)parent).Items;
        sortedChildren = children.Cast<UIElement>().OrderBy(Panel.GetZIndex).ToList();
      }
      //change positioning
      if (sortedChildren == null) return;
      var frontCounter = 0;
      var backCounter = 0;
      sortedChildren.ForEach(item =>
      {
        if (selectedItems.Contains(item))
          Panel.SetZIndex(item, sortedChildren.Count - selectedItems.Count + backCounter++);
        else
          Panel.SetZIndex(item, frontCounter++);
      });
    }
    #endregion

    #region CenterPositioning
    /// <summary>
    /// Centres each selected item on the midpoint of the horizontal span covered by the whole
    /// selection, so items of different widths share one centre line. Example: lefts 10 and 50 with
    /// widths 20 and 40 give span 10..90 and mid 50, so the new lefts are 40 and 30.
    /// </summary>
    public void CenterHorizontally()
    {
      // The first item is used only to find the container size and to return early when the
      // selection is empty or does not start with a FrameworkElement.
      var parentElement = _propertySheetViewModel.SelectedObjects.FirstOrDefault() as FrameworkElement;
      if (parentElement == null) return;
      var actualWidth = GetContainerActualWidth(parentElement);
      // The bounds start five container widths past the opposite side, so the first item always
      // replaces them.
      decimal minX = 5 * actualWidth, maxX = -5 * actualWidth;
      _propertySheetViewModel.SelectedObjects.ForEach(item =>
        {
          minX = Min(minX, (decimal)item.GetLeft());
          maxX = Max(maxX, (decimal)item.GetLeft() + (decimal)item.GetWidth());
        });
      var mid = (maxX - minX) / 2 + minX;
      _propertySheetViewModel.SelectedObjects.ForEach(item => item.RepositionLeft((double)mid - item.GetWidth() / 2));
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }

    /// <summary>
    /// Same as CenterHorizontally on the vertical axis, using tops and heights.
    /// </summary>
    public void CenterVertically()
    {
      var parentElement = _propertySheetViewModel.SelectedObjects.FirstOrDefault() as FrameworkElement;
      if (parentElement == null) return;
      var actualHeight = GetContainerActualHeight(parentElement);
      decimal minY = 5 * actualHeight, maxY = -5 * actualHeight;
      _propertySheetViewModel.SelectedObjects.ForEach(item =>
      {
        minY = Min(minY, (decimal)item.GetTop());
        maxY = Max(maxY, (decimal)item.GetTop() + (decimal)item.GetHeight());
      });
      var mid = (maxY - minY) / 2 + minY;
      _propertySheetViewModel.SelectedObjects.ForEach(item => item.RepositionTop((double)mid - item.GetHeight() / 2));
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }

    /// <summary>
    /// Aggregates from decimal.MinValue, so with the two arguments passed here it returns the
    /// larger one.
    /// </summary>
    private static decimal Max(params decimal[] values)
    {
      return values.Aggregate(decimal.MinValue, Math.Max);
    }
    private static decimal Min(params decimal[] values)
    {
      return values.Aggregate(decimal.MaxValue, Math.Min);
    }

    /// <summary>
    /// Returns the parent's ActualHeight. It returns 10 when the element or its FrameworkElement
    /// parent is missing, or when the parent is under 10 high, as it is while ActualHeight is still
    /// 0.
    /// </summary>
    private static decimal GetContainerActualHeight(FrameworkElement element)
    {
      if (element == null || element.Parent == null)
        return 10;
      var parent = element.Parent as FrameworkElement;
      if (parent == null || parent.ActualHeight < 10)
        return 10;
      else
        return (decimal)parent.ActualHeight;
    }
    /// <summary>
    /// Width counterpart of GetContainerActualHeight, with the same fallback of 10.
    /// </summary>
    private static decimal GetContainerActualWidth(FrameworkElement element)
    {
      if (element == null || element.Parent == null)
        return 10;
      var parent = element.Parent as FrameworkElement;
      if (parent == null || parent.ActualWidth < 10)
        return 10;
      else
        return (decimal)parent.ActualWidth;
    }
    #endregion

    #region AlignRight
    /// <summary>
    /// Aligns the right side of all selected objects to the right side of the first selected object
    /// </summary>
    public void AlignRightObject()
    {
      // With fewer than two selected items there is nothing to align against.
      if (_propertySheetViewModel.SelectedObjects.Count <= 1)
      {
        return;
      }
      var masterDependencyObject = _propertySheetViewModel.SelectedObjects.First();
      var originPoint = masterDependencyObject.GetPosition();
      // Right edge of the first item, its X plus its width; every other item is moved so its right
      // side lands there.
      var right = originPoint.X + masterDependencyObject.GetWidth();

      _propertySheetViewModel.SelectedObjects.Skip(1).ForEach(x => x.RepositionRight(right));
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }
    /// <summary>
    /// Alignment of multiple selected objects their vertical alignments are distributed according to the first one
    /// </summary>.
    /// <param name="alignment">Vertical alignment</param>
    public void AlignSelectionVertical(VerticalAlignment alignment)
    {
      // SetAll runs over the whole selection, the first item included, and a single selected item
      // is accepted.
      var firstFrameworkElement = _propertySheetViewModel.SelectedObjects.FirstOrDefault() as FrameworkElement;
      if (firstFrameworkElement == null) return;
      switch (alignment)
      {
        case VerticalAlignment.Top:
          var firstTop = firstFrameworkElement.GetTop();
          _propertySheetViewModel.SelectedObjects.SetAll(o => o.RepositionTop(firstTop));
          break;

        case VerticalAlignment.Center:
          // Uses rendered ActualHeight: each item's top becomes the first item's centre minus half
          // its own height. Example: first top 100 and height 40 give centre 120, so an item 20
          // high gets top 110.
          var firstCenter = firstFrameworkElement.GetTop() + firstFrameworkElement.ActualHeight / 2;
          _propertySheetViewModel.SelectedObjects.SetAll(o => o.RepositionTop(firstCenter - o.As<FrameworkElement>().ActualHeight / 2));
          break;

        case VerticalAlignment.Bottom:
          var firstBottom = firstFrameworkElement.GetBottom();
          _propertySheetViewModel.SelectedObjects.SetAll(o => o.RepositionBottom(firstBottom));
          break;
      }
    }

    /// <summary>
    /// Alignment of multiple selected objects their horizontal alignments are distributed according to the first one
    /// </summary>.
    /// <param name="alignment">Horizontal alignment</param>
    public void AlignSelectionHorizontal(HorizontalAlignment alignment)
    {
      var firstFrameworkElement = _propertySheetViewModel.SelectedObjects.FirstOrDefault() as FrameworkElement;
      if (firstFrameworkElement == null) return;
      switch (alignment)
      {
        case HorizontalAlignment.Left:
          var firstLeft = firstFrameworkElement.GetLeft();
          _propertySheetViewModel.SelectedObjects.SetAll(o => o.RepositionLeft(firstLeft));
          break;

        case HorizontalAlignment.Center:
          // Same centring rule as the vertical case, using ActualWidth and left positions.
          var w = firstFrameworkElement.ActualWidth;
          var firstCenter = firstFrameworkElement.GetLeft() + w / 2;
          _propertySheetViewModel.SelectedObjects.SetAll(o => o.RepositionLeft(firstCenter - o.As<FrameworkElement>().ActualWidth / 2));
          break;

        case HorizontalAlignment.Right:
          var firstRight = firstFrameworkElement.GetRight();
          _propertySheetViewModel.SelectedObjects.SetAll(o => o.RepositionRight(firstRight));
          break;
      }
    }

    /// <summary>
    /// Aligns the Top side of all selected objects to the Top side of the first selected object
    /// </summary>
    public void AlignTopObject()
    {
      if (_propertySheetViewModel.SelectedObjects.Count <= 1)
      {
        return;
      }

      var masterDependencyObject = _propertySheetViewModel.SelectedObjects.First();
      var originPoint = masterDependencyObject.GetPosition();

      // Every other item takes the first item's Y as its top.
      _propertySheetViewModel.SelectedObjects.Skip(1).ForEach(x => x.RepositionTop(originPoint.Y));
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }

    /// <summary>
    /// Gets the selected objects array.
    /// </summary>
    /// <param name="isHorizontal">if set to <c>true</c> [is horizontal].</param>
    private object[][] GetSelectedObjectsArray(bool isHorizontal = true)
    {
      // Builds one row per selected item: [0] its left, or its top when isHorizontal is false; [1]
      // the item; [2] empty until Gap and SetGapMargin store the new position. Rows are sorted
      // ascending by [0] through IComparable on the boxed doubles, so later steps walk the items
      // in on-screen order.
      var count = _propertySheetViewModel.SelectedObjects.Count;
      var selectedObjects = new object[count][];
      for (int i = 0; i < count; i++)
      {
        selectedObjects[i] = new object[3];
        selectedObjects[i][0] = !isHorizontal ? _propertySheetViewModel.SelectedObjects[i].GetTop() : _propertySheetViewModel.SelectedObjects[i].GetLeft();
        selectedObjects[i][1] = _propertySheetViewModel.SelectedObjects[i];
      }
      Array.Sort(selectedObjects, (x,y) => ((IComparable)x[0]).CompareTo(y[0]));
      return selectedObjects;
    }

    public double GetLastEdge(DependencyObject dependencyObject, bool isHorizontal)
    {
      // Far edge on the chosen axis: left plus width horizontally, top plus height vertically.
      return !isHorizontal ? (dependencyObject.GetTop() + dependencyObject.GetHeight()) : (dependencyObject.GetLeft() + dependencyObject.GetWidth());
    }

    /// <summary>
    /// Aligns the Bottom side of all selected objects to the Bottom side of the first selected object
    /// </summary>
    public void AlignBottomObject()
    {
      if (_propertySheetViewModel.SelectedObjects.Count <= 1)
      {
        return;
      }

      var masterDependencyObject = _propertySheetViewModel.SelectedObjects.First();
      var originPoint = masterDependencyObject.GetPosition();

      var bottom = originPoint.Y + masterDependencyObject.GetHeight();
      _propertySheetViewModel.SelectedObjects.Skip(1).ForEach(x => x.RepositionBottom(bottom));
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }

    /// <summary>
    /// Aligns the selected UiElements to the left
    /// </summary>     
    public void AlignLeftObject()
    {
      if (_propertySheetViewModel.SelectedObjects.Count <= 1)
      {
        return;
      }
      var masterDependencyObject = _propertySheetViewModel.SelectedObjects.First();
      var originPoint = masterDependencyObject.GetPosition();

      _propertySheetViewModel.SelectedObjects.Skip(1).ForEach(x =>
        x.RepositionLeft(originPoint.X));
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }

    /// <summary>
    /// Sets the width and height to the first selected item
    /// </summary>
    public void SameSize()
    {
      SetWidthHeightToFirstSelectedItem(true, true);
    }

    /// <summary>
    /// Sets the height to the first selected item
    /// </summary>
    public void SameHeight()
    {
      SetWidthHeightToFirstSelectedItem(false, true);
    }

    /// <summary>
    /// Sets the width to the first selected item
    /// </summary>
    public void SameWidth()
    {
      SetWidthHeightToFirstSelectedItem(true, false);
    }

    /// <summary>
    /// Sets the height and/or width to the first selected item
    /// </summary>
    /// <param name="setWidth">True/False to set the width</param>
    /// <param name="setHeight">True/False to set the height</param>
    private void SetWidthHeightToFirstSelectedItem(bool setWidth, bool setHeight)
    {
      if (_propertySheetViewModel.SelectedObjects.Count <= 1)
      {
        return;
      }

      // The unused dimension is 0, but it is never applied because the same flag guards its setter
      // below.
      var width = setWidth ? _propertySheetViewModel.SelectedObjects.First().GetWidth() : 0;
      var height = setHeight ? _propertySheetViewModel.SelectedObjects.First().GetHeight() : 0;

      _propertySheetViewModel.SelectedObjects.Skip(1).ForEach(x =>
                                                      {
                                                        if (setWidth)
                                                        {
                                                          x.SetWidth(width);
                                                        }
                                                        if (setHeight)
                                                        {
                                                          x.SetHeight(height);
                                                        }
                                                      });
      _propertySheetViewModel.Designer.RefreshViewModelFromUiElement();
    }

    /// <summary>
    /// Walks the sorted rows after the anchor row. Each enabled item moves to its old position plus
    /// (or minus) a shift that grows by 1 for every item at a new position, so Gap+ widens each gap
    /// by one unit and Gap- narrows it. Example, horizontal plus with lefts 0, 30, 60: the later
    /// items move to 31 and 62. An item at the same position as the last processed one reuses that
    /// result so stacked items stay together. Disabled or null items are not moved and pass the
    /// previous result on.
    /// </summary>
    private void SetGapMargin(bool isPlus, bool isHorizontal, object[][] selectedObjects, double lastValue, double lastEdge)
    {
      var indexShift = 0d;
      for (var i = 1; i < selectedObjects.GetLength(0); i++)
      {
        var dependencyObject = selectedObjects[i][1].As<DependencyObject>();
        var value = (double)selectedObjects[i][0];
        if (dependencyObject != null && (dependencyObject as FrameworkElement).IsEnabled)
        {
          double result;
          // Compares the element's live coordinate with the last processed position, allowing a
          // difference of up to double.Epsilon.
          if (isHorizontal && Math.Abs(dependencyObject.GetLeft() - lastValue) > double.Epsilon ||
              !isHorizontal && Math.Abs(dependencyObject.GetTop() - lastValue) > double.Epsilon)
          {
            indexShift += 1;
            result = isPlus ? value + indexShift : value - indexShift;
            // SetMargin clamps the result so it never falls more than one unit before the previous
            // item's far edge, then advances lastEdge for the next row.
            SetMargin(ref result, ref lastEdge, isHorizontal, dependencyObject.As<FrameworkElement>());
            selectedObjects[i][2] = result;
            lastValue = value;
          }
          else
          {
            // This relies on [2] of the previous row already being set. Row 0 is set by Gap, and
            // other rows when they were visited in an earlier step.
            result = (double)selectedObjects[i - 1][2];
            SetActualMargin(result, dependencyObject.As<FrameworkElement>(), isHorizontal);
            selectedObjects[i][2] = result;
            lastValue = value;
          }
        }
        else
          selectedObjects[i][2] = selectedObjects[i - 1][2];
      }
    }

    /// <summary>
    /// Gap the selected objects with "Gap" + PlusSign("+"/"-")
    /// </summary>
    public void Gap(bool isPlus = true, bool isHorizontal = true)
    {
      // Row 0, the item nearest the origin on the axis, is the fixed anchor: its result is its own
      // position, and its far edge seeds the overlap limit. An empty selection returns before row
      // 0 is read.
      var selectedObjects = GetSelectedObjectsArray(isHorizontal);
      if (selectedObjects.Length == 0) return;

      var lastValue = (double)selectedObjects[0][0];
      selectedObjects[0][2] = lastValue;
      var lastEdge = GetLastEdge(selectedObjects[0][1].As<DependencyObject>(), isHorizontal);
      SetGapMargin(isPlus, isHorizontal, selectedObjects, lastValue, lastEdge);
    }

    private static void SetActualMargin(double result, FrameworkElement element, bool isHorizontal)
    {
      // Positions the element only through Margin: the result becomes the left (or top) value, the
      // other axis keeps its current coordinate, and right and bottom are zeroed.
      element.Margin = isHorizontal ? new Thickness(result, element.GetTop(), 0, 0) :
        new Thickness(element.GetLeft(), result, 0, 0);
    }

    private void SetMargin(ref double result, ref double lastEdge, bool isHorizontal, FrameworkElement element)
    {
      result = GetResult(ref result, ref lastEdge);
      SetActualMargin(result, element.As<FrameworkElement>(), isHorizontal);
      // lastEdge is read back from the element after its margin has changed, so the next item is
      // limited by this item's new far edge.
      lastEdge = isHorizontal ? element.GetLeft() + element.GetWidth() : element.GetTop() + element.GetHeight();
    }

    private double GetResult(ref double result, ref double lastEdge)
    {
      // Lets an item overlap the previous one by at most one unit: result 15 with lastEdge 20
      // becomes 19, while 25 stays 25.
      if (result < (lastEdge - 1))
        result = lastEdge - 1;
      return result;
    }
    #endregion

    #endregion
  }
}
