/*
 * Hosts the form designer: it builds a DesignerViewModel with its selection and keyboard handlers,
 * then turns drags, drops and palette double-clicks into new controls on the design surface.
 * During a drag, OnContentControlDragOver hit-tests the mouse position and stores the embeddable
 * container under it in _actualElement, outlining it with a single OutlineAdorner. On drop, the
 * payload is decoded into one of several item kinds, each item is built by ControlFactory, and
 * AddNewItem picks an embedding method by the container's type. _actualElement is the state shared
 * between drag-over, double-click and drop, and a drop clears it afterwards. Drag handlers are
 * attached only to the element passed to OnSurfaceChanged.
 */
using GongSolutions.Wpf.DragDrop;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Controls.Windows;
using PRIVARA.Controls.Windows.Adorners;
using PRIVARA.Controls.Windows.Handlers;
using PRIVARA.Converters;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using PRIVARA.Controls.Windows.ControlsFactory;
using PRIVARA.Constants;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Surface
{
  /// <summary>
  /// Interaction logic for DesignerView.xaml
  /// </summary>
  public partial class DesignerView : UserControl, IDesignerDragView
  {
    #region Data Members

    /// <summary>
    /// Overwritten by drag-over with the mouse position in surface coordinates, and by the
    /// ChildItemsContainer embed methods with a position relative to the target container.
    /// </summary>
    private Point _targetPosition;
    private SelectedObjectsHandler _selectedObjectsHandler;
    private KeyboardHandler _keyboardHandler;
    private DesignerViewModel _designerViewModel;
    private readonly ViewFormsCl _form;
    private readonly Boolean _isNew;
    #endregion

    #region Constants
    #endregion

    #region Dependency Properties
    #endregion

    #region Properties

    /// <summary>
    /// The container chosen for the next insertion, set by drag-over or double-click and read by
    /// AddNewItem. Null sends the item to AddToSurface, and each drop resets it to null in its
    /// finally block.
    /// </summary>
    private DependencyObject _actualElement;
    /// <summary>
    /// The one drag outline currently shown. Non-null means a highlight is on screen and must be
    /// removed through RemoveDragHighlight.
    /// </summary>
    private OutlineAdorner _dragItemAdorner;

    #endregion

    #region Constructors

    /// <summary>
    /// Configure reads _form and _isNew when it builds the view model, so both must be assigned
    /// before it runs.
    /// </summary>
    public DesignerView(ViewFormsCl form, Boolean isNew = false)
    {
      InitializeComponent();

      _form = form;
      _isNew = isNew;

      this.Configure();
      this.LayoutUpdated += this.OnDesignerViewLayoutUpdated;
      this.PreviewGotKeyboardFocus += this.OnDesignerViewPreviewGotKeyboardFocus;
    }

    /// <summary>
    /// Runs once: the handler unsubscribes itself, and BeginInvoke queues OnDesignerLoaded after
    /// the current layout pass so the surface already has its size.
    /// </summary>
    private void OnDesignerViewLayoutUpdated(Object sender, EventArgs e)
    {
      //
      // This NEEDS to happen after the layout update to initialize the size of the surface.
      //
      this.LayoutUpdated -= this.OnDesignerViewLayoutUpdated;

      this.Dispatcher.BeginInvoke(
        new Action(() =>
          {
            _designerViewModel.OnDesignerLoaded();
          }));
    }
    
    /// <summary>
    /// Force the selection of a textbox when it is tabbed in to.
    /// </summary>
    private void OnDesignerViewPreviewGotKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
    {
      if (e.NewFocus is System.Windows.Controls.TextBox)
      {
        (e.NewFocus as System.Windows.Controls.TextBox).SelectAll();
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The order matters because the view model must exist before the selection handler, and the
    /// keyboard handler wraps the selection handler. Delete removes the selected objects and Ctrl+A
    /// selects all root objects.
    /// </summary>
    void Configure()
    {
      _designerViewModel = new DesignerViewModel(_form, this, _isNew);
      _selectedObjectsHandler = new SelectedObjectsHandler(_designerViewModel);
      _keyboardHandler = new KeyboardHandler(_selectedObjectsHandler);
      _keyboardHandler.AddKeyShortcut(ModifierKeys.None, Key.Delete, _designerViewModel.SurfaceModel.DeleteSelectedObjects);
      _keyboardHandler.AddKeyShortcut(ModifierKeys.Control, Key.A, _designerViewModel.SurfaceModel.SelectAllRootObjects);
      DataContext = _designerViewModel;

      //
      // Distribute destructive changes throughout the views down the tree.
      //
      PreviewKeyDown += OnDesignerViewKeyDown;
      PreviewMouseUp += OnContentPreviewMouseUp;
    }

    /// <summary>
    /// Moves AllowDrop and the three drag handlers from the old surface to the new one. Detaching
    /// first keeps a replaced surface from still accepting drops or firing handlers; either
    /// argument may be null.
    /// </summary>
    public void OnSurfaceChanged(UIElement oldSurface, UIElement newSurface)
    {
      if (oldSurface != null)
      {
        oldSurface.AllowDrop = false;
        oldSurface.DragLeave -= OnContentControlDragLeave;
        oldSurface.DragOver -= OnContentControlDragOver;
        oldSurface.Drop -= OnContentControlDrop;
      }

      if (newSurface != null)
      {
        newSurface.AllowDrop = true;
        newSurface.DragLeave += OnContentControlDragLeave;
        newSurface.DragOver += OnContentControlDragOver;
        newSurface.Drop += OnContentControlDrop;
      }
    }

    //
    // Evaluates the keyboard focus to verify it belongs somewhere.
    // This fixes copying and pasting content after breadcrumbs,
    // the breadcrumb list is focusable.
    void OnDesignerViewKeyDown(Object sender, KeyEventArgs e)
    {
      // Shortcuts run when nothing is focused or the breadcrumb control is focused. Otherwise the
      // focused element must sit inside a DesignSurfaceView, and its nearest ScrollViewer, or
      // itself, must be the one named designSurfaceScrollViewer. In every other case the key is
      // left to normal handling.
      DependencyObject focusedContent = Keyboard.FocusedElement as DependencyObject;
      if (focusedContent != null && focusedContent != BreadcrumbControl)
      {
        DesignSurfaceView surfaceView = focusedContent.TryFindParent<DesignSurfaceView>();
        if (surfaceView == null)
          return;

        ScrollViewer scrollViewer = focusedContent is ScrollViewer ? focusedContent as ScrollViewer : focusedContent.TryFindParent<ScrollViewer>();
        if (scrollViewer == null
        || scrollViewer.Name != "designSurfaceScrollViewer")
          return;
      }
      
      _keyboardHandler.HandleKey(e);
    }

    void OnContentControlDragOver(Object sender, DragEventArgs e)
    {
      if (_designerViewModel == null)
        return;

      _targetPosition = _designerViewModel.GetSurfacePosition();

      DependencyObject previous = _actualElement;
      // Hit-tests the surface at the mouse position to find what the drag is over.
      _actualElement = SurfaceUtilities.GetClickedObject(_targetPosition, _designerViewModel.Surface, false);
      // Nothing under the mouse: SetDragHighlight treats null as the surface itself, so the whole
      // surface is outlined.
      if (_actualElement == null)
      {
        SetDragHighlight(null);
      }
      else
      {
        if (_actualElement.IsEmbeddableContainerElement())
        {
          // The outline is rebuilt only when the container changes, because DragOver fires
          // repeatedly while the mouse moves.
          if (previous != _actualElement)
            SetDragHighlight(_actualElement as FrameworkElement);
        }
        else
        {
          // Over a non-container element, the target is cleared, so a drop here goes straight to
          // AddAddToSurface through AddNewItem's last branch, and no outline is shown.
          _actualElement = null;
          RemoveDragHighlight();
        }
      }
    }

    void OnContentControlDragLeave(Object sender, DragEventArgs e)
    {
      // Without a highlight there is nothing to remove. DragLeave also fires when the mouse
      // crosses between child elements, so the position is checked before clearing.
      if (_designerViewModel == null || _dragItemAdorner == null)
        return;

      Point mousePosition = _designerViewModel.GetSurfacePosition();
      // Outside the surface bounds, for example X = -3 or Y greater than ActualHeight, the drag
      // has truly left and the outline goes.
      if (mousePosition.X < 0 || mousePosition.X > _designerViewModel.Surface.ActualWidth
      || mousePosition.Y < 0 || mousePosition.Y > _designerViewModel.Surface.ActualHeight)
      {
        RemoveDragHighlight();
        return;
      }

      DependencyObject draggedElement = SurfaceUtilities.GetClickedObject(mousePosition, _designerViewModel.Surface, false);
      if (draggedElement != null && !draggedElement.IsEmbeddableContainerElement())
        RemoveDragHighlight();
    }

    // This placerholder is here to catch highlights in the area that aren't identified as containers.
    void OnContentControlDrop(Object sender, DragEventArgs e)
    {
      this.RemoveDragHighlight();
      try
      {
        SetBusy(true);

        // Only the first data format is read. The payload is tried in order as a component list,
        // an id-code list, a static-variable list, then a single ControlInfo, and the first
        // non-null match is handled before returning.
        List<ComponentsCl> componentList = e.Data.GetData(e.Data.GetFormats()[0]).As<List<ComponentsCl>>();
        if (componentList != null)
        {
          try
          {
            // All dropped components go into the same container. Here, unlike the other branches,
            // a failure in creating or adding an item is caught and logged.
            componentList.ForEach(dropItem => AddNewItem(_actualElement, ControlFactory.CreateControl(dropItem.TypeField) as System.Windows.FrameworkElement));
          }
          catch (Exception exception)
          {
            Constants.LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "DesignerView.OnContentControlDrop", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), exception.ExceptionInfo(true));
          }
          // Returning from inside try still runs the finally block, so busy state and
          // _actualElement are reset.
          return;
        }

        List<CaseIdCodeEntryCl> entrylist = e.Data.GetData(e.Data.GetFormats()[0]).As<List<CaseIdCodeEntryCl>>();
        if (entrylist != null)
        {
          entrylist.ForEach(idCode =>
          {
            // Each id code becomes a FieldTextBox that receives the entry through the
            // "IdCodeClass" initialization property.
            Dictionary<String, Object> initalizeProperties = new Dictionary<String, Object> { { "IdCodeClass", idCode } };
            AddNewItem(_actualElement, ControlFactory.CreateControl(typeof(FieldTextBox), initalizeProperties) as System.Windows.FrameworkElement);
          });
          return;
        }

        List<StaticVariableDeckCl> svlist = e.Data.GetData(e.Data.GetFormats()[0]).As<List<StaticVariableDeckCl>>();
        if (svlist != null)
        {
          svlist.ForEach(statVar =>
          {
            Dictionary<String, Object> initalizeProperties = new Dictionary<String, Object> { { "StaticVariableClass", statVar } };
            // MultiNumeric static variables get a UcMultiSegStatVar. Every other type gets a
            // FieldTextBox.
            UIElement statVarField = statVar.TypeOf == StaticVarTypeEnum.MultiNumeric ? ControlFactory.CreateControl(typeof(UcMultiSegStatVar), initalizeProperties) : ControlFactory.CreateControl(typeof(FieldTextBox), initalizeProperties);
            AddNewItem(_actualElement, statVarField as FrameworkElement);
          });
          return;
        }

        Object dropItem2 = e.Data.GetData(e.Data.GetFormats()[0]);
        // Payloads of any other type are ignored.
        if (!(dropItem2 is ControlInfo))
          return;

        Dictionary<String, Object> initalizePrperties2 = new Dictionary<String, Object> { { "ControlInfo", dropItem2 } };
        AddNewItem(_actualElement, ControlFactory.CreateControl(typeof(ControlInfo), initalizePrperties2) as System.Windows.FrameworkElement);
      }
      finally
      {
        // Always ends the busy state and clears the drop target, so a later insertion cannot reuse
        // a stale container.
        SetBusy(false);
        _actualElement = null;
      }
    }

    void OnContentPreviewMouseUp(Object sender, MouseButtonEventArgs e)
    {
      // Releasing the mouse anywhere on the view also clears the drag outline, including when the
      // drag-leave checks did not.
      RemoveDragHighlight();
    }

    /// <summary>
    /// Takes the relative position of the drop event and embeds the item into the target.
    /// </summary>
    void AddNewItem(DependencyObject container, FrameworkElement newItem)
    {
      // A null item, which happens when the factory result is not a FrameworkElement, adds
      // nothing. The type tests run in order: a StackPanel qualifies only if it was marked
      // managed, and a PRIVARAAnnotation, like any unmatched or null container, falls through to
      // AddToSurface.
      if (newItem == null)
        return;

      if (container is Sections)
      {
        EmbedItemIntoSelectedSection(container as Sections, newItem);
      }
      else if (container is GridBorder)
      {
        EmbedItemIntoGridBorder(container as GridBorder, newItem);
      }
      else if (container is SpecialBorder)
      {
        EmbedItemIntoSelectedRectangle((SpecialBorder)container, newItem);
      }
      else if (container is PRIVARAGrid)
      {
        EmbedItemIntoPrivaraGrid(container as PRIVARAGrid, newItem);
      }
      else if (container is StackPanel && ItemsContainer.GetIsManaged(container as UIElement))
      {
        EmbedItemIntoStackPanel(container as StackPanel, newItem);
      }
      else if (container is PRIVARAExpander && !(container is PRIVARAAnnotation))
      {
        EmbedItemIntoExpander(container as PRIVARAExpander, newItem);
      }
      else
      {
        AddToSurface(newItem);
      }
    }

    /// <summary>
    /// Puts the element in the GridBorder's cell and then removes the GridBorder. That cell's row
    /// and column are resized to 100-star.
    /// </summary>
    void EmbedItemIntoGridBorder(GridBorder container, FrameworkElement element)
    {
      if (container == null || element == null)
        return;

      element.VerticalAlignment = VerticalAlignment.Center;
      element.HorizontalAlignment = HorizontalAlignment.Center;

      // The GridBorder's parent is taken to be a Grid, and the element copies its Grid.Row and
      // Grid.Column values.
      Grid parentGrid = container.Parent.As<Grid>();
      parentGrid.RowDefinitions[(int)container.GetValue(Grid.RowProperty)].Height = new GridLength(100, GridUnitType.Star);
      parentGrid.ColumnDefinitions[(int)container.GetValue(Grid.ColumnProperty)].Width = new GridLength(100, GridUnitType.Star);
      element.SetValue(Grid.RowProperty, container.GetValue(Grid.RowProperty));
      element.SetValue(Grid.ColumnProperty, container.GetValue(Grid.ColumnProperty));
      parentGrid.Children.Add(element);
      // Removal comes after the add, once the element already holds the cell.
      parentGrid.Children.Remove(container);
      // The grid-based embeds do not go through AddToSurface, so they assign the tab number,
      // select and focus the element themselves.
      _designerViewModel.SurfaceModel.AddNewTabNumber(element);
      _designerViewModel.SurfaceModel.Select(element, false);
      SetFocus(element);
    }

    void EmbedItemIntoSelectedSection(Sections container, FrameworkElement element)
    {
      if (container == null || element == null)
        return;

      ChildItemsContainer targetElement = container.GetContainerContentElement() as ChildItemsContainer;
      if (targetElement == null)
        return;

      // The element is placed by its top-left margin at the mouse offset inside the container. For
      // example, a mouse position of (30, 12) gives Margin(30, 12, 0, 0).
      _targetPosition = MouseUtilities.CorrectGetPosition(container);
      element.Margin = new Thickness(_targetPosition.X, _targetPosition.Y, 0, 0);
      this.AddToSurface(element, targetElement);
    }

    void EmbedItemIntoSelectedRectangle(SpecialBorder container, FrameworkElement element)
    {
      if (container == null || element == null)
        return;

      // Same placement as a section: an offset margin inside the container's ChildItemsContainer,
      // and nothing is added if the container exposes none.
      ChildItemsContainer targetElement = container.GetContainerContentElement() as ChildItemsContainer;
      if (targetElement == null)
        return;

      _targetPosition = MouseUtilities.CorrectGetPosition(container);
      element.Margin = new Thickness(_targetPosition.X, _targetPosition.Y, 0, 0);
      this.AddToSurface(element, targetElement);
    }

    void EmbedItemIntoPrivaraGrid(PRIVARAGrid container, FrameworkElement element)
    {
      if (container == null || element == null)
        return;

      // The Content of a PRIVARAGrid is used as a Grid, and the mouse position is taken relative
      // to it.
      Grid templateGrid = container.As<PRIVARAGrid>().Content.As<Grid>();
      Point relativePosition = MouseUtilities.CorrectGetPosition(templateGrid);

      templateGrid.Children.Add(element);
      element.VerticalAlignment = VerticalAlignment.Top;
      element.HorizontalAlignment = HorizontalAlignment.Left;

      Rect actualPosition = new Rect();
      actualPosition.X = relativePosition.X;
      actualPosition.Y = relativePosition.Y;
      // Width is at least 100: an element 40 wide is set to 100, and one 180 wide stays 180.
      // Height is kept as is.
      actualPosition.Width = Math.Max(100.0, element.GetWidth());
      actualPosition.Height = element.GetHeight();

      element.SetDimensions(actualPosition);
      _designerViewModel.SurfaceModel.AddNewTabNumber(element);
      _designerViewModel.SurfaceModel.Select(element, false);
      SetFocus(element);
    }

    void EmbedItemIntoStackPanel(StackPanel container, FrameworkElement element)
    {
      if (container == null || element == null)
        return;

      container.Children.Add(element);
      // A vertical panel stacks items top-aligned and centered across. A horizontal panel centers
      // them vertically and aligns them left.
      if (container.Orientation == Orientation.Vertical)
      {
        element.VerticalAlignment = VerticalAlignment.Top;
        element.HorizontalAlignment = HorizontalAlignment.Center;
      }
      else
      {
        element.VerticalAlignment = VerticalAlignment.Center;
        element.HorizontalAlignment = HorizontalAlignment.Left;
      }

      element.Margin = new Thickness(6.0);
      _designerViewModel.SurfaceModel.AddNewTabNumber(element);
      _designerViewModel.SurfaceModel.Select(element, false);
      SetFocus(element);
    }

    void EmbedItemIntoExpander(PRIVARAExpander container, FrameworkElement element)
    {
      if (container == null || element == null)
        return;

      // Same placement as a section, through the expander's content ChildItemsContainer.
      ChildItemsContainer targetElement = container.GetContainerContentElement() as ChildItemsContainer;
      if (targetElement == null)
        return;

      _targetPosition = MouseUtilities.CorrectGetPosition(container);
      element.Margin = new Thickness(_targetPosition.X, _targetPosition.Y, 0, 0);
      this.AddToSurface(element, targetElement);
    }

    /// <summary>
    /// The surface is focused first, then the element gets both logical and keyboard focus, so key
    /// shortcuts act on the new item.
    /// </summary>
    void SetFocus(FrameworkElement element)
    {
      _designerViewModel.SurfaceModel.Surface.Focus();
      element.Focus();
      Keyboard.Focus(element);
    }
    
    void SetDragHighlight(FrameworkElement element)
    {
      // Null means the whole surface.
      if (element == null)
        element = _designerViewModel.Surface;

      // Already outlining this element, so there is nothing to do.
      if (_dragItemAdorner != null && _dragItemAdorner.AdornedElement == element)
        return;

      // Any current selection is cleared so that only the drag outline marks the target.
      if (_designerViewModel.SelectedObjectCount > 0)
        _designerViewModel.SurfaceModel.Select(null, false);

      // Without an adorner layer no outline is drawn, and _dragItemAdorner keeps its previous
      // value.
      AdornerLayer tempAdornerLayer = AdornerLayer.GetAdornerLayer(_designerViewModel.Surface);
      if (tempAdornerLayer != null)
      {
        if (_dragItemAdorner != null)
          tempAdornerLayer.Remove(_dragItemAdorner);

        _dragItemAdorner = new OutlineAdorner(element, false);
        tempAdornerLayer.Add(_dragItemAdorner);
      }
    }

    void RemoveDragHighlight()
    {
      // Safe to call repeatedly: after the first call the field is null and the method does
      // nothing.
      if (_dragItemAdorner != null)
      {
        AdornerLayer tempAdornerLayer = AdornerLayer.GetAdornerLayer(_designerViewModel.Surface);
        if (tempAdornerLayer != null)
          tempAdornerLayer.Remove(_dragItemAdorner);
        _dragItemAdorner = null;
      }
    }

    class GridRowAndColumn
    {
      public Int32 Row { get; set; }
      public Int32 Column { get; set; }
      public Point AdjustedDropPosition { get; set; }
    }

    static GridRowAndColumn GetGridAdjustedDropSettings(Point dropPosition, Grid grid)
    {
      GridRowAndColumn rowCol = new GridRowAndColumn();
      Point remainingPosition = new Point(dropPosition.X, dropPosition.Y);

      Double knownHeight = 0;
      foreach (RowDefinition rowDef in grid.RowDefinitions)
      {
        if (remainingPosition.Y < knownHeight + rowDef.ActualHeight)
          break;

        knownHeight += rowDef.ActualHeight;
        remainingPosition.Y -= rowDef.ActualHeight;
        ++rowCol.Row;
      }

      Double knownWidth = 0;
      foreach (ColumnDefinition colDef in grid.ColumnDefinitions)
      {
        if (remainingPosition.X < knownWidth + colDef.ActualWidth)
          break;

        knownWidth += colDef.ActualWidth;
        remainingPosition.X -= colDef.ActualWidth;
        ++rowCol.Column;
      }

      rowCol.AdjustedDropPosition = remainingPosition;
      return rowCol;
    }
    void SetBusy(Boolean busy)
    {
      if (_designerViewModel == null)
        return;

      // The busy state is the surface model's Loading flag, set for the whole drop.
      _designerViewModel.SurfaceModel.Loading = busy;
    }

    /// <summary>
    /// Finishes every insertion that has no grid parent: design mode, base style, position,
    /// alignment, managed flag, then the view model adds the element and it receives focus.
    /// </summary>
    private void AddToSurface(UIElement addedObject, ItemsContainer itemsContainer = null)
    {
      if (_designerViewModel == null)
        return;

      // Items are marked as in design mode before being added.
      DesignTime.SetIsDesignMode(addedObject, true);
      Style style = Application.Current.TryFindResource("PHDWinUserControlBaseStyle") as Style;
      //
      // Set the style, unless it's a designer item (grid)
      //
      if (style != null && addedObject is UserControl && !(addedObject is PRIVARAGrid))
        (addedObject as UserControl).Style = style;

      // With no target container the element lands at the mouse, clamped so it stays inside the
      // surface. Surface width 800, element width 200 and mouse X 700 give X 600. If the element
      // is wider than the surface, Math.Max keeps the margin at 0.
      if (itemsContainer.IsNull())
      {
        Point position = _designerViewModel.GetSurfacePosition();
        double width = addedObject.GetWidth();
        if (position.X > _designerViewModel.Surface.ActualWidth - width)
        {
          position.X = _designerViewModel.Surface.ActualWidth - width;
        }
        double height = addedObject.GetHeight();
        if (position.Y > _designerViewModel.Surface.ActualHeight - height)
        {
          position.Y = _designerViewModel.Surface.ActualHeight - height;
        }
        (addedObject as FrameworkElement).Margin = new Thickness(Math.Max(0, position.X), Math.Max(0, position.Y), 0, 0);
      }

      FrameworkElement newElement = addedObject as FrameworkElement;
      // Each new element gets a name built from its hash code.
      newElement.Name = "uiElement" + addedObject.GetHashCode().ToString();

      if (addedObject is StackPanel)
      {
        newElement.VerticalAlignment = VerticalAlignment.Stretch;
        newElement.HorizontalAlignment = HorizontalAlignment.Stretch;
      }
      else
      {
        newElement.VerticalAlignment = VerticalAlignment.Top;
        newElement.HorizontalAlignment = HorizontalAlignment.Left;
      }

      // Marks the element as managed, which is what lets a StackPanel later qualify as a drop
      // target in AddNewItem.
      ItemsContainer.SetIsManaged(addedObject, true);
      _designerViewModel.CheckObjectState(addedObject, false, false);
      _designerViewModel.AddControlToSurface(addedObject, itemsContainer);
      SetFocus(newElement);
    }

    private void OnBreadCrumbItemSelected(object sender, SelectionChangedEventArgs e)
    {

      // A breadcrumb click only acts when a breadcrumb list exists and the click added a
      // selection.
      if (_designerViewModel == null || _designerViewModel.SurfaceModel == null || _designerViewModel.SurfaceModel.SelectionBreadCrumbList == null)
        return;

      ListView breadcrumbList=sender as ListView;
      if (breadcrumbList == null || e.AddedItems == null || e.AddedItems.Count == 0)
        return;
      //
      // move up in the hierarctchy; this is the Surface if there are no other breadcrumbs.
      //
      Tuple<String, DependencyObject> targetCrumb = (_designerViewModel.SurfaceModel.SelectionBreadCrumbList.Count > 1)
        ? _designerViewModel.SurfaceModel.SelectionBreadCrumbList[_designerViewModel.SurfaceModel.SelectionBreadCrumbList.Count - 1]
        : null;

      //
      // Select the element represented by the breadcrumb
      //
      Tuple<String, DependencyObject> addedItem = targetCrumb == null ? null : e.AddedItems[0] as Tuple<String, DependencyObject>;
      // With more than one crumb, clicking any crumb except the last one selects that crumb's
      // element. Clicking the last crumb, or clicking when only one crumb exists, just clears the
      // list selection.
      if (targetCrumb != null && addedItem != null && addedItem != targetCrumb)
      {
        _designerViewModel.SurfaceModel.Select(addedItem.Item2, false);

        //
        // Set focus on the element, so deleting by backspace or delete will not delete a control in the surface.
        //
        IInputElement lastSelectedObject = _designerViewModel.SurfaceModel.SelectedObject as IInputElement;
        if (lastSelectedObject != null)
        {
          Keyboard.Focus(lastSelectedObject);
          // Keyboard focus is always requested, but logical focus is set only on focusable
          // elements.
          if (lastSelectedObject.Focusable)
            lastSelectedObject.Focus();
        }
      }
      else
      {
        //
        // Reset the selection of the list
        //
        breadcrumbList.SelectedIndex = -1;
      }
    }

    #endregion

    #region Event Handlers

    void OnFormsHeaderedControlLoaded(Object sender, RoutedEventArgs e)
    {
      // The headered control's persisted state is overridden according to whether the form is new.
      FormsHeaderedControl.OverridePersistedState(_isNew);
    }
    #region Mouse and Keyboard

    /// <summary>
    /// Inserts the selected palette control without dragging. The target is the surface when
    /// nothing is selected, the selection itself when it is a container, and otherwise the
    /// container holding the selection. When the surface is the target, AddNewItem places the
    /// control at the mouse through AddToSurface.
    /// </summary>
    void OnControlsMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      ControlInfo selectedControl = lstControls.SelectedItem as ControlInfo;
      if (selectedControl == null)
        return;

      if (_designerViewModel.SelectedObject == null)
        _actualElement = _designerViewModel.Surface;
      else if (_designerViewModel.SelectedObject.IsContainerElement())
        _actualElement = _designerViewModel.SelectedObject;
      else
        _actualElement = (_designerViewModel.SelectedObject  as FrameworkElement).GetContainerElementFromContentElement();

      Dictionary<String, Object> initalizePrperties2 = new Dictionary<String, Object> { { "ControlInfo", selectedControl } };
      AddNewItem(_actualElement, ControlFactory.CreateControl(typeof(ControlInfo), initalizePrperties2) as System.Windows.FrameworkElement);
    }
    #endregion

    #endregion
  }
}
