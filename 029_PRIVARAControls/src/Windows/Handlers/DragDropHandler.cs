/*
 * Handles drag-and-drop onto the design surface for the GongSolutions drag-drop framework:
 * DragOver offers a copy with a highlight adorner, and Drop builds a control from the dragged
 * data. It places the control at the surface's current position. The surface owns the loading
 * flag, the drop position, the state check and insertion, and Drop calls them in that order.
 */
#region using

using GongSolutions.Wpf.DragDrop;

using Infragistics.Windows.DataPresenter;

using PRIVARA.Resources.Properties;

using System;
using System.IO.MemoryMappedFiles;
using System.Windows;

using PRIVARA.ViewModels;
using PRIVARA.Constants;
using PRIVARA.Core.Extensions;
using PRIVARA.Controls.Windows.ControlsFactory;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Controls.Windows.Interfaces;
using System.Collections.Generic;

#endregion

namespace PRIVARA.Controls.Windows.Handlers
{
  public class DragDropHandler
  {
    private readonly IDragAndDropSurface _surface;

    #region c'tor
    public DragDropHandler(IDragAndDropSurface surface)
    {
      _surface = surface;
    }
    #endregion

    public void DragOver(IDropInfo dropInfo)
    {
      dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
      dropInfo.Effects = GongSolutions.Wpf.DragDrop.DragDropEffects.Copy;
    }

    public void Drop(IDropInfo dropInfo)
    {
      // Loading is set to true for the whole drop. A control factory failure or a null control
      // takes an early return that resets it first.
      _surface.Loading = true;
      UIElement valuesControl = null;
      // Component entries are built by type through ControlFactory. Any other drag is treated as
      // coming from a XamDataGrid, whose active row becomes the IdCodeClass parameter of a new
      // FieldTextBox.
      var componentItemField = dropInfo.DragInfo.Data as ComponentsCl;
      if (componentItemField != null)
      {
        try
        {
          valuesControl = ControlFactory.CreateControl(componentItemField.TypeField, null);
          if (valuesControl == null) { _surface.Loading = false; return; }
        }
        catch (Exception ex)
        {
          LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "DragDropHandler.Drop", 0, ex.ExceptionInfo());
          _surface.Loading = false;
          return;
        }
      }
      else
      {
        #region IdCodeEntries

        var idCodeEntry = dropInfo.DragInfo.VisualSource.As<XamDataGrid>().ActiveDataItem.As<CaseIdCodeEntryCl>();
        var creationParameters = new Dictionary<string, object> { { "IdCodeClass", idCodeEntry } };
        valuesControl = ControlFactory.CreateControl(typeof(FieldTextBox), creationParameters);

        #endregion
      }

      var point = _surface.GetSurfacePosition();

      // With top and left alignment, the margin acts as an offset from the surface's top-left
      // corner.
      valuesControl.As<FrameworkElement>().Margin = new Thickness(point.X, point.Y, 0, 0);
      valuesControl.As<FrameworkElement>().VerticalAlignment = VerticalAlignment.Top;
      valuesControl.As<FrameworkElement>().HorizontalAlignment = HorizontalAlignment.Left;
      // The name is built from the hash code, so each dropped control gets an identifier without
      // needing a counter.
      valuesControl.As<FrameworkElement>().Name = "uiElement" + valuesControl.GetHashCode();
      ItemsContainer.SetIsManaged(valuesControl, true);
      _surface.CheckObjectState(valuesControl);
      _surface.AddControlToSurface(valuesControl);

      _surface.Loading = false;
    }

  }
}
