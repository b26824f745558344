/*
 * Manages a graph's cull-data and multi-point modes, and collects the points the user places into
 * CullDataList. CullOrMultiPointModeOn enters a mode only when the graph is in forecast mode, the
 * shared HotSpotData event is free or already one of these two, and the current case is not a
 * recompletion or linked case; otherwise it drops back to Normal. Entering or leaving a mode
 * empties the list. While a mode is active, AddCullDataStruct turns screen positions into a date
 * and a denormalized rate and appends them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Common;

namespace PRIVARA.Graphics
{
  public class CullMultiPointCls
  {
    private readonly GraphViewModel _graph;

    /// <summary>
    /// One list serves both modes, so a switch between them must clear it first. The initial
    /// capacity of 100 only presizes it.
    /// </summary>
    public List<CullDataStruct> CullDataList { get; } = new List<CullDataStruct>(100);

    public CullMultiPointCls(GraphViewModel graph)
    {
      _graph = graph;
    }

    /// <summary>
    /// drill down on to multi/cull point mode from graph having falsh event
    /// </summary>
    public void CullOrMultiPointModeOn(GraphStateEnum newState)
    {
      // Leaving forecast mode, or asking for Normal, turns off an active cull or multi-point state
      // and never enters a new one.
      if (GraphManager.GraphMode != GraphModeEnum.Forecast || newState == GraphStateEnum.Normal)
      {
        if (_graph.GraphState == GraphStateEnum.CullDataMode || _graph.GraphState == GraphStateEnum.MultiPointMode)
          CullOrMultiPointModeOff();

        return;
      }

      if (!IsHotEventCullOrMultiPointorNone())
      {
        CullOrMultiPointModeOff();
        return;
      }

      if (GraphManager.CurrentCaseData.IsRecompletionOrLinked)
      {
        CullOrMultiPointModeOff();
        return;
      }

      // Clears what the current state collected, so switching from multi-point to cull starts with
      // an empty list.
      ClearCullMultiPointData(_graph.GraphState);
      // Claiming HotSpotData.EventType for this mode makes later calls pass
      // IsHotEventCullOrMultiPointorNone, while any other hot event keeps both modes off.
      if (newState == GraphStateEnum.CullDataMode)
        HotSpotData.EventType = HotEventTypeEnum.CullData;
      else if (newState == GraphStateEnum.MultiPointMode)
        HotSpotData.EventType = HotEventTypeEnum.MultiPoint;

      _graph.GraphState = newState;
    }

    private bool IsHotEventCullOrMultiPointorNone()
    {
      if(HotSpotData.EventType == HotEventTypeEnum.CullData ||
        HotSpotData.EventType == HotEventTypeEnum.MultiPoint ||
        HotSpotData.EventType == HotEventTypeEnum.None)
        return true;

      return false;
    }

    /// <summary>
    /// drill up from multi/cull point mode
    /// </summary>
    public void CullOrMultiPointModeOff()
    {
      if (_graph.GraphState != GraphStateEnum.Normal)
      {
        ClearCullMultiPointData(_graph.GraphState);
        // HotSpotData is reset only when it holds this feature's event, so another feature's hot
        // event is left untouched.
        if(HotSpotData.EventType == HotEventTypeEnum.CullData ||
          HotSpotData.EventType == HotEventTypeEnum.MultiPoint)
          HotSpotData.Clear();

        _graph.GraphState = GraphStateEnum.Normal;
      }
    }

    /// <summary>
    /// clear lists in multi/cull point mode so they can be accumulated one more time
    /// </summary>
    public void ClearCullMultiPointData(GraphStateEnum state)
    {
      switch (state)
      {
        case GraphStateEnum.CullDataMode:
          ClearCullData();
          break;
        case GraphStateEnum.MultiPointMode:
          ClearMultiPointData();
          break;
      }
    }

    public void ClearCullData()
    {
      if (CullDataList.Count > 0)
        CullDataList.Clear();
    }

    private void ClearMultiPointData()
    {
      if (CullDataList.Count > 0)
        CullDataList.Clear();
    }

    /// <summary>
    /// Returns false when no product is selected or the x position cannot be turned into a date. It
    /// returns true once the date is known, even if denormalizing fails and no point is stored.
    /// With updateInsteadOfAdd, the last point is overwritten rather than a new one appended, and
    /// an empty list still gets an append.
    /// </summary>
    public bool AddCullDataStruct(Point newDataPoint, bool updateInsteadOfAdd = false)
    {
      if (_graph.SelectedProduct == null) return false;

      var pt = default(CullDataStruct);
      // In rate-cum style, x is a cumulative volume, and the date is where the major-phase product
      // reaches that cumulative.
      if (_graph.GraphStyle == GraphStyleEnum.rateCum)
      {
        pt.xCoorCum = _graph.RCXPosToXCum(newDataPoint.X);
        var majorPhaseProduct = GraphManager.GetMajorPhaseProduct(_graph.SelectedProduct, _graph);
        if (majorPhaseProduct == null) return false;

        var xCumDate = CurrentUser.DefaultDate;
        if (!ProductsUtil.GetDateAtCumParametric(majorPhaseProduct, pt.xCoorCum, false, ref xCumDate)) return false;

        pt.xDate = xCumDate;
        pt.xCoorDate = xCumDate;
      }
      else
      {
        pt.xCoorCum = 0.0;
        DateTime gStartDate;
        if(!_graph.GraphData.GetGraphStartDate(out gStartDate))
          return false;

        pt.xDate = GraphViewModel.RTXPosToDate(newDataPoint.X, gStartDate, _graph.GraphData.RtAxisStyle, _graph.IsXAxisLinear());
        // CurrentUser.DefaultDate serves as the failed-conversion marker here and in the rate-cum
        // branch.
        if (pt.xDate == CurrentUser.DefaultDate)
          return false;

        pt.xCoorDate = pt.xDate;
      }

      // The y position is read as a monthly rate and then denormalized at the point's date, so the
      // stored yCoor matches the product's own rate units.
      var xValue = GraphViewModel.YPosToMonthlyRate(newDataPoint.Y, _graph.SelectedProduct, true);

      bool isSuccess;
      xValue = _graph.NormalizeRateHelper.DenormalizeRate(_graph.SelectedProduct, xValue, pt.xCoorDate, out isSuccess);
      if (isSuccess)
      {
        pt.yCoor = xValue;
        var lastIndex = CullDataList.Count - 1;
        if(updateInsteadOfAdd && lastIndex >=0)
          CullDataList[lastIndex] = pt;
        else
          CullDataList.Add(pt);
      }

      return true;
    }
  }
}
