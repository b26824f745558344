/*
 * Creates graph windows and their chart controls, tracks which graph is active, and keeps
 * selections, segment edits, hot points and cached production data in step across every open
 * graph. CreateGraph and GetPrintGraph build a chart through InitializeChartControl, or reuse one
 * found by GetExistingChartControls, and wrap it in a GraphViewModel; only CreateGraph adds the
 * model to Graphs. OnGraphSelected carries the product and segment selected on the previous active
 * graph over to the new one, then redraws hot points and reference lines and resets graph state.
 * Segment and product handlers push edits to matching segments on the other graphs, and the
 * extension helpers fill and read per-case caches of dependency products and production dates from
 * the eco engine.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using BralaNor;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Graphics.Utility;
using System.Windows.Threading;
#endregion

namespace PRIVARA.Graphics
{
  public static partial class GraphManager
  {
    #region Public methods

    #region CreateGraph
    /// <summary>
    /// Returns the user control that hosts the graph, or the caller's control unchanged when no
    /// definition exists for the id and label. A graph id that is already in Graphs is never added
    /// twice; its pane is brought forward instead.
    /// </summary>
    public static UserControl CreateGraph(int graphId, string label, UserControl graphUserControl = null)
    {
      // Get DB graph structure definition data.
      GraphStruc? graphData = CurrentCaseData.GetGraphDefinition(graphId, label);

      // If graph structure not found, get out.
      if(graphData == null)
      {
        // The caller's control goes back as passed, which is null when none was supplied.
        return graphUserControl;
      }
      
      // If graph already exists, activate it and get out.
      GraphViewModel existingGraph = Graphs.FirstOrDefault(g => g.GraphId == graphData.Value.GraphId);
      if(existingGraph != null)
      {
          if(existingGraph.WindowContentPane != null)
          {
              existingGraph.WindowContentPane.Activate();
              // The returned control is the one already docked in the pane. If the existing graph
              // has no pane, the caller's own control (possibly null) is returned.
              graphUserControl = existingGraph.WindowContentPane.Content as UserControl;
          }
        return graphUserControl;
      }
      
      FlexChartControl newFlexChartControl = null;

      // Without a supplied control, a fresh control gets a new chart. A supplied control, for
      // example one restored from a saved layout, must already hold a chart in the layout that
      // GetExistingChartControls expects.
      if(graphUserControl == null)
      {
        // Create new graph and setup its default properties
        // Create a new UserControl.
        graphUserControl = new UserControl();
        // Create initial FlexChart controls.
        var (outerFrameworkElement, flexChartCntrl) = InitializeChartControl(graphUserControl);
        // ReSharper disable once RedundantCheckBeforeAssignment
        if (outerFrameworkElement != null)
        {
          newFlexChartControl = flexChartCntrl;
        }
      }
      else
      {
        // Otherwise, use loaded usercontrol's existing FlexChart
        newFlexChartControl = GetExistingChartControls(graphUserControl);
      }

      // If we couldn't find an appropriate FlexChart control for this graph, get out.
      if(newFlexChartControl == null)
      {
        return null;
      }

      try
      {
        // Instantiate new GraphViewModel using FlexChartControl and adding to Graphs collection.
        var graphModel = new GraphViewModel(graphId, GraphOutputMode.Default, newFlexChartControl, CurrentCaseData, graphLabel: label);
        // The tag carries the label taken from the view model, not the label argument.
        graphUserControl.Tag = graphModel.Label;
        Graphs.Add(graphModel);
      }
      catch(Exception ex)
      {
        // When the view model cannot be built, the caller gets null and the graph is not in
        // Graphs.
        graphUserControl = null;
        LogCl.Instance.GuiLogMsg(PRIVARA.Constants.Extensions.ExceptionInfo(ex));
      }

      return graphUserControl;
    }
    #endregion // CreateGraph

    #region Printer Graph
    /// <summary>
    /// Builds a graph for printing. With useOpenGraph, an open graph with this id is returned as
    /// is; otherwise a separate printer-mode chart and view model are built and not added to
    /// Graphs. Returns null when the chart cannot be created or building fails.
    /// </summary>
    public static GraphViewModel GetPrintGraph(int graphId, bool useOpenGraph)
    {
      if(useOpenGraph)
      {
        var graph = GetGraphFromGraphId(graphId);
        if(graph != null)
        {
          return graph;
        }
      }

      try
      {
        var (outerFrameworkElement, flexChartCntrl) = InitializeChartControl(new UserControl(), GraphOutputMode.Printer);

        if(outerFrameworkElement == null)
        {
          return null;
        }

        // ReSharper disable once InconsistentlySynchronizedField
        GraphViewModel printGraph = new GraphViewModel(
          graphId,
          GraphOutputMode.Printer,
          flexChartCntrl,
          CurrentCaseData);

        // _activePrintGraph is set only while BuildPrintGraph runs; the finally block clears it
        // again on success and on failure alike.
        _activePrintGraph = printGraph;

        printGraph.BuildPrintGraph();
        return printGraph;
      }
      catch(Exception ex)
      {
        // Logging goes through the UI dispatcher, so a print graph may be requested off the UI
        // thread.
        Application.Current.Dispatcher.Invoke(() => LogCl.Instance.GraphLogError(ex));
      }
      finally
      {
        _activePrintGraph = null;
      }
      return null;
    }
    #endregion Printer Graph

    #region Initialize Chart Control
    /// <summary>
    /// Adds one more chart to the control's outer grid. The outer grid is created when the control
    /// has none, so repeated calls stack charts in rows. Returns the new inner grid and the chart,
    /// or (null, null) when anything throws.
    /// </summary>
    public static (FrameworkElement, FlexChartControl) InitializeChartControl(UserControl outerControl, GraphOutputMode outputMode = GraphOutputMode.Default)
    {
      Grid grid = null;
      FlexChartControl newFlexChartControl = null;

      try
      {
        // Check to see if this controlshell already has a content and add it to it if it doesn't
        var gridOuter = outerControl.Content as Grid;
        if (gridOuter ==null)
        {
          gridOuter = new Grid();
          outerControl.Content = gridOuter;
        }

        // Create Grid container for this FlexChartControl & its context menu
        grid = new Grid();
        // add row to original container grid
        grid.RowDefinitions.Add(new RowDefinition 
        { 
          Height = new GridLength(1, GridUnitType.Star),
          MinHeight = 120
        });

        // Create and add new FlexChartControl to cell 0
        newFlexChartControl = new FlexChartControl(outputMode);
        // The chart's visual element sits in the inner grid's only row, whose MinHeight keeps it
        // at least 120 units tall.
        FrameworkElement frameWorkElement =newFlexChartControl.GetContent();
        grid.Children.Add(frameWorkElement);
        Grid.SetRow(frameWorkElement, 0);

        // add grid to container
        gridOuter.Children.Add(grid);
        // The row index equals the row count before this chart's row is added below. First call:
        // count is 0, so row 0, then one row is added. Second call: row 1, then two rows.
        Grid.SetRow(grid, gridOuter.RowDefinitions.Count);

        // add row to container grid for next potential grid
        gridOuter.RowDefinitions.Add(new RowDefinition
        {
          Height = new GridLength(1, GridUnitType.Star),
        });
      }
      catch(Exception ex)
      {
        Application.Current.Dispatcher.Invoke(() => LogCl.Instance.GraphLogError(ex));
        newFlexChartControl = null;
        grid = null;
      }

      return (grid, newFlexChartControl);
    }

    /// <summary>
    /// Reads back a chart from a control laid out by InitializeChartControl: outer grid, then its
    /// first child grid, whose first element carries the FlexChartControl as its DataContext.
    /// Returns null when any step of that shape is missing.
    /// </summary>
    public static FlexChartControl GetExistingChartControls(UserControl outerControl)
    {
        FlexChartControl flexChartControl = null;
      
      if(outerControl.Content is Grid gridOuter && gridOuter.Children.Count>0)
      {
        // The inner grid must hold at least two children here. A grid holding only the chart
        // element is not accepted.
        if( gridOuter.Children[0] is Grid gridCellCntrl && gridCellCntrl.Children.Count > 0 && gridCellCntrl.Children.Count>1)
        {
            if (gridCellCntrl.Children[0] is FrameworkElement frameworkElement && frameworkElement.DataContext is FlexChartControl)
            {
                flexChartControl = (FlexChartControl)frameworkElement.DataContext;
            }
        }
      }
      return flexChartControl;
    }
    #endregion // Initialize Chart Control
  
    #endregion Public Methods

    #region Private methods

    /// <summary>
    /// Reselects a graph even when it is already active and forces a rebuild, keeping the product
    /// and segment ids from the current active graph. A graph that is not in Graphs is ignored.
    /// </summary>
    public static void ReselectActiveGraph(GraphViewModel graph)
    {
        if(graph == null || !Graphs.Any(g => g == graph))
        {
            return;
        }

        int? productId = null;
        int? segmentIndex = null;

        // These ids are captured before the field is cleared. With _activeGraph null,
        // OnGraphSelected skips its own capture, so these passed values are the ones the editor
        // receives.
        if(_activeGraph != null)
        {
            if(_activeGraph.SelectedProduct != null)
            {
                productId = _activeGraph.SelectedProduct.ProductId;
            }

            if(_activeGraph.SelectedSegment != null)
            {
                segmentIndex = _activeGraph.SelectedSegment.SegmentIndex;
            }
        }

        _activeGraph = null;
        // selectSegments true bypasses OnGraphSelected's early return for a graph that is already
        // active.
        OnGraphSelected(graph, productId: productId, segmentindex: segmentIndex, selectSegments: true, rebuildGraphs: true);
        Editor.SetGraphMode(GraphModeEnum.Forecast);
    }

    /// <summary>
    /// Makes graph the active graph and brings the editor, hot points, reference lines and graph
    /// state in line with it. The steps run in order: capture the previous selection, switch
    /// ActiveGraph, notify the editor, redraw points against the old graph, draw reference lines,
    /// then reset state and raise ActiveGraph_Changed.
    /// </summary>
    public static void OnGraphSelected(GraphViewModel graph, int? productId = null, int? segmentindex = null, bool selectSegments = false, bool rebuildGraphs = true)
    {
      try
      {
        if(graph == null)
        {
          return;
        }
        
        // Selecting the graph that is already active does nothing unless segments are to be
        // reselected.
        if(!selectSegments && ActiveGraph == graph)
        {
          return;
        }
        
        // The finally block restores the cursor on every exit path, including the two early
        // returns above.
        SetWaitCursor(true);       

        // Use the ids of the selected product and segment on the previously
        // selected graph to select the same on the newly selected graph

        GraphViewModel oldGraph = ActiveGraph;
        
        // The previous graph's selection wins over the arguments. Example: a call with productId
        // 5, while the old graph has product 3 selected, passes 3 to the editor. Arguments are
        // used only where the old graph has no selection.
        if(_activeGraph != null)
        {
          // if the previous selected graph is not null
          // use ids for the selected product and the selected segment on the previous selected graph
          if(graph != null)
          {
            if (_activeGraph.SelectedProduct != null)
            {
              productId = _activeGraph.SelectedProduct.ProductId;
            }

            if (_activeGraph.SelectedSegment != null)
            {
              segmentindex = _activeGraph.SelectedSegment.SegmentIndex;
            }
          }
        }

        ActiveGraph = graph;

        Editor.OnGraphSelected(productId, segmentindex);

        // The previous graph is passed so its beta-bend and walk point state can be cleared before
        // the new graph's hot points are drawn.
        DrawActiveGraphPoints(oldGraph);
        DrawReferenceLines();
        ResetActiveGraphState(rebuildGraphs);

        if(ActiveGraph != null)
        {
          // The event carries the new active graph and its id.
          EventManager.Fire("ActiveGraph_Changed", ActiveGraph, new PhdEventArgs<string>("ActiveGraph_Changed", ActiveGraph.GraphId));
        }
        // ReSharper disable once RedundantJumpStatement
        return;
      }
      catch(Exception ex)
      {
        LogCl.Instance.GraphLogError(ex);
      }
      finally
      {
        SetWaitCursor(false);
      }
    }

    /// <summary>
    /// Draws each reference line that is switched on for the active graph and whose x-axis type
    /// matches the graph's axis style. Lines with no data yet are drawn with a forced redraw;
    /// nothing is drawn when the graph cannot draw reference lines.
    /// </summary>
    public static void DrawReferenceLines()
    {
      if(ActiveGraph != null && GraphReferenceLines != null)
      {
        foreach(ReferenceLine line in GraphReferenceLines)
        {
          if(ActiveGraph.IsRefLineActiveOnGraph(line.LineType) && line.XAxisType == ActiveGraph.GraphData.RtAxisStyle)
          {
            bool forceRedraw = false;

            if(ActiveGraph.CanDrawReferenceLines)
            {
              if(!line.HasData)
              {
                forceRedraw = true;
              }

              GraphManager.DrawReferenceLine(line, forceRedraw, true);
            }
          }
        }
      }
    }

    /// <summary>
    /// Forwards a new product selection to the editor and clears segment locks. Reselecting the
    /// product that is already selected leaves the locks as they are.
    /// </summary>
    public static void OnProductSelected(ForecastProductViewModel product)
    {
      if(product == null)
      {
        return; 
      }
      
      if(Editor.SelectedProduct != product)
      {
        Editor.SetSelectedProduct(product);
        ClearSegmentLocks(true);
      }
    }

    /// <summary>
    /// Selects a segment in the editor. A new segment, or a segment of a different product, goes
    /// through Editor.OnProductSelected, which switches the product and targets the segment by
    /// index; the method then returns without the lock restore below.
    /// </summary>
    public static void SelectSegment(SegmentViewModel segment, bool isNewSegment = false, bool deckSelectionChanged = false)
    {
      if (segment == null)
      {
        return;
      }

      if (isNewSegment || Editor.SelectedProduct != segment.ForecastProduct)
      {
        // For a new segment the previous product and segment are passed as null, so nothing from
        // the old selection carries over.
        Editor.OnProductSelected(segment.ForecastProduct, isNewSegment ? null : Editor.SelectedProduct, isNewSegment ? null : Editor.SelectedSegment, segment.SegmentIndex);
        return;
      }
      else
      {
        Editor.SelectedSegment = segment;
        
        // Hot points on every graph are refreshed only when the deck selection changed.
        if(deckSelectionChanged)
        {
          UpdateFlexChartHotPoints();
        }
      }
      

      // Restore the segment's deline and lock setting
      if(Editor.SelectedSegmentEditor != null && Editor.SelectedSegmentEditor is SegmentEditorViewModel)
      {
        var editor = (SegmentEditorViewModel)Editor.SelectedSegmentEditor;
        editor.ConstDeclineLockIsChecked = ForecastDeclineMode;
      }
    }

    /// <summary>
    /// Pushes an edited segment to the matching segment on each graph; bypassActiveGraph skips the
    /// active graph and the final hot point refresh.
    /// </summary>
    public static void OnSegmentChanged(SegmentViewModel segment, bool bypassActiveGraph = false)
    {
      if(segment == null)
      {
        return;
      }
      
      foreach(GraphViewModel graph in Graphs)
      {
        if(bypassActiveGraph && graph == ActiveGraph)
        {
          continue;
        }

        SegmentViewModel matchingSegment = graph.HasMatchingSegment(segment);
        if(matchingSegment == null)
        {
          continue;
        }
        
        // Good change
        if(matchingSegment == segment && segment.SegmentCount > 1)
        {
          graph.MoveProjections.UpdateGraphAfterSegmentChange(matchingSegment, !ActiveGraph.DraggingSegment);
          continue;
        }
        
        // This is required to update products such as composite phases after editing the dependent segment.
        // A recalc of the graph scale is needed when dragging a forecast segment, otherwise the segment 
        // could disappear off the graph without recalcing.
        UpdateProductInfoDates(matchingSegment.ForecastProduct);
        
        if (DraggingSegment)
        {
          // Setting min to double.MaxValue and max to double.MinValue lets any real plotted value
          // replace them, so the y-range is recomputed from scratch by UpdateGraph while dragging.
          matchingSegment.GraphProduct.MinPlotY = double.MaxValue;
          matchingSegment.GraphProduct.MaxPlotY = double.MinValue;
          graph.UpdateGraph(matchingSegment);
        }

        // Volumes are updated only for matching segments that have a graph product.
        if (matchingSegment.GraphProduct != null)
        {
          UpdateSegmentVolume(graph, matchingSegment.GraphProduct, segment, true);
        }
      }  

      if(!bypassActiveGraph)
      {
        UpdateAllGraphsHotPoints();
      }
    }

    /// <summary>
    /// Reloads the segment list of the changed product: first in the case data, then in every graph
    /// that shows the product, matching on ForecastData. Without a selected graph the current case
    /// data is used; ignoreSelectedGraph leaves the selected graph's own product as it is.
    /// </summary>
    public static void SynchGraphsWithSegmentListChanges(GraphViewModel selectedGraph, ForecastProductViewModel selectedProduct, bool ignoreSelectedGraph = false)
    {
        if (selectedProduct == null)
        {
            return;
        }

        //Update only the Segments List for the ribbonproduct
        var product = (selectedGraph == null ? CurrentCaseData.RibbonProducts : selectedGraph.CaseData.RibbonProducts)
            .FirstOrDefault(p => p.ForecastData == selectedProduct.ForecastData);
        if (product != null)
        {
            product.ReloadSegmentData();
            UpdateProductInfoDates(product);

            Editor.OnSegmentsListReloaded(product);
        } 

        foreach (var g in Graphs)
        {
            if(ignoreSelectedGraph && g.GraphId == selectedGraph.GraphId)
            {
                continue;
            }

            var graphProduct = g.Products.FirstOrDefault(p => p.ForecastData == selectedProduct.ForecastData);
            if (graphProduct != null)
            {
                // The graph product's segment data is cleared before reload; the case data product
                // at 439 is reloaded without a clear.
                graphProduct.ClearSegmentData();
                graphProduct.ReloadSegmentData();
                UpdateProductInfoDates(graphProduct);

                Editor.OnSegmentsListReloaded(graphProduct);
            }
        }
    }

    /// <summary>
    /// Lets each graph refresh its chart for the new selection; UpdateAllGraphsHotPoints below
    /// instead draws on the active graph and clears the others.
    /// </summary>
    public static void UpdateFlexChartHotPoints()
    {
      foreach (var graph in Graphs)
      {
        graph.UpdateFlexChartOnSelectionChange();
      }
    }

    /// <summary>
    /// Reports the active graph id and order, plus the selected product id and segment index, with
    /// null where unknown. The graph's selection comes first; the editor's selection replaces it
    /// when the product ids differ.
    /// </summary>
    public static void GetGraphsSelectionInfo(out int? activeGraphId, out int? activeGraphSlot, out int? selectedProduct, out int? selectedSegment)
    {
      activeGraphId = null;
      activeGraphSlot = null;
      selectedProduct = null;
      selectedSegment = null;
      if(ActiveGraph != null)
      {
        activeGraphId = ActiveGraph.GraphId;
        activeGraphSlot = ActiveGraph.GraphData.GraphOrder;

        // A product id of -1 means no product; a negative segment index means no segment.
        if (ActiveGraph.SelectedProductId != -1)
        {
          selectedProduct = ActiveGraph.SelectedProductId;

          if (ActiveGraph.SelectedSegmentIndex >= 0)
          {
            selectedSegment = ActiveGraph.SelectedSegmentIndex;
          }
        }
      }

      // Now use information in the Forecast Editor, which by now is properly synched up, to determine 
      // the latest selected Product and Segment.
      if(Editor.SelectedProduct != null)
      {
        // If no Active Graph, or the Active Graph's Selected Product doesn't match the Editor's selected  
        // product, update with editor's selected product/segment
        if(!selectedProduct.HasValue || Editor.SelectedProduct.ProductId != selectedProduct.Value)
        {
          // Example: the graph reports product 7, segment 2, while the editor has product 9,
          // segment 0, so 9 and 0 are returned. If the editor also has product 7, the graph's 7
          // and 2 stand.
          selectedProduct = Editor.SelectedProduct.ProductId;
          selectedSegment = null;

          if(Editor.SelectedSegment != null)
          {
            selectedSegment = Editor.SelectedSegment.SegmentIndex;
          }
        }
      }
    }

    /// <summary>
    /// Switches to forecast mode and its ribbon tab only from normal mode while the graph tab is
    /// not active; any other state is left alone.
    /// </summary>
    public static void SelectForecastMode()
    {
      if(GraphMode == GraphModeEnum.Normal && !IsGraphTabActive)
      {
        Editor.SetGraphMode(GraphModeEnum.Forecast);

        SelectForecastTab();
      }
    }

    /// <summary>
    /// Without a dock parent no tab is selected.
    /// </summary>
    public static void SelectForecastTab()
    {
      IDockParent dockParent = GetDockParent();
      if (dockParent == null)
      {
        return;
      }

      dockParent.SetRibbonTabItem("ForecastHeader");
    }
    #endregion Private methods

    #region Helpers    
    /// <summary>
    /// Refreshes the case's dependency products from the eco engine for the active scenario, keyed
    /// by product id. With a major phase id of 0 or more, only that entry is replaced or added;
    /// otherwise the whole table is cleared and rebuilt for every non-scalar ribbon product.
    /// </summary>
    public static bool UpdateDependencyProducts(this GraphsCaseDataModel caseData, int majorPhaseId = -1)
    {
      if(majorPhaseId >= 0)
      {
        if(CaseEcoInstance.GetDependentProducts(caseData.CaseId, ActiveScenario, 0, majorPhaseId, out int[] depProductIds, DepBasis.Projection))  //Arps and Segmented use DepBasis.Projection
        {
          // A null id array leaves any entry already stored for this phase unchanged.
          if(depProductIds != null)
          {
            if (caseData.DependencyProducts.ContainsKey(majorPhaseId))
            {
              caseData.DependencyProducts[majorPhaseId] = depProductIds.ToList();
            }
            else
            {
              caseData.DependencyProducts.Add(majorPhaseId, depProductIds.ToList());
            }
          }
        }
        else
        {
          // False is returned only when the single-phase lookup fails; in the full rebuild a
          // failed product just gets no entry and the method still returns true.
          return false;
        }
      }
      else
      {
        caseData.DependencyProducts.Clear();
        foreach(RibbonForecastProduct ribbonProduct in caseData.RibbonProducts.Where(p => p.ProductType != Product_TypesEnum.Scalar).ToList())
        {
          if(CaseEcoInstance.GetDependentProducts(caseData.CaseId, ActiveScenario, 0, ribbonProduct.ProductId, out int[] depProductIds, DepBasis.Projection))  //Arps and Segmented use DepBasis.Projection
          {
            if(depProductIds != null)
            {
              if (caseData.DependencyProducts.ContainsKey(ribbonProduct.ProductId))
              {
                caseData.DependencyProducts[ribbonProduct.ProductId] = depProductIds.ToList();
              }
              else
              {
                caseData.DependencyProducts.Add(ribbonProduct.ProductId, depProductIds.ToList());
              }
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so changes by the caller affect the cached
    /// entry. An unknown product id gets a new empty list.
    /// </summary>
    public static List<int> GetDependencyProducts(this GraphsCaseDataModel caseData, int corpProductId)
    {
      if (caseData.DependencyProducts.ContainsKey(corpProductId))
      {
        return caseData.DependencyProducts[corpProductId];
      }
      else
      {
        return new List<int>();
      }
    }

    /// <summary>
    /// Replaces the cached production dates of every product for the active scenario. On engine
    /// failure the old cache is kept and a fatal error is shown.
    /// </summary>
    private static void UpdateAllProdDates(this GraphsCaseDataModel caseData)
    {
      if(CaseEcoInstance.GetAllProdDates(caseData.CaseId, ActiveScenario, 0, out Dictionary<int, ProdDates> prodDates))
      {
        caseData.AllBaseProdDates.Clear();
        foreach (KeyValuePair<int, ProdDates> pair in prodDates)
        {
          caseData.AllBaseProdDates.Add(pair.Key, pair.Value);
        }        
      }
      else
      {
        ShowFatalError($"Eco Engine GetAllProdDates error: {CaseEcoInstance.LastError}");
      }
    }

    /// <summary>
    /// Gets a product's production dates, using the per-case cache only for the active scenario
    /// with qualifier 0 or the active qualifier. Example: active scenario 1 and a request for
    /// scenario 2 always calls the engine, and the result is not stored. Returns false after
    /// showing a fatal error when the engine call fails.
    /// </summary>
    public static bool GetProdDates(this GraphsCaseDataModel caseData, int scenarioId, int qualifierId, int productId, bool ignoreHist, out ProdDates prodDates, bool forceGetNew = false)
    {
      if(caseData.AllBaseProdDates.ContainsKey(productId) && scenarioId == ActiveScenario && (qualifierId == 0 || qualifierId == ActiveQualifier))
      {
        // forceGetNew refetches a cached entry and overwrites it.
        if (forceGetNew)
        {
          if (CaseEcoInstance.GetProdDates(caseData.CaseId, scenarioId, qualifierId, productId, ignoreHist, out prodDates))
          {
            caseData.AllBaseProdDates[productId] = prodDates;
          }
          else
          {
            ShowFatalError(string.Format("Eco Engine GetProdDates error: {0}", CaseEcoInstance.LastError));
            return false;
          }
        }
        else
        {
          prodDates = caseData.AllBaseProdDates[productId];
        }
      }
      else
      {
        if (CaseEcoInstance.GetProdDates(caseData.CaseId, scenarioId, qualifierId, productId, ignoreHist, out prodDates))
        {
          // This test repeats the cache test above, so Add runs only when the product is not
          // cached yet and cannot hit a duplicate key.
          if (scenarioId == ActiveScenario && (qualifierId == 0 || qualifierId == ActiveQualifier))
          {
            caseData.AllBaseProdDates.Add(productId, prodDates);
          }
        }
        else
        {
          ShowFatalError(string.Format("Eco Engine GetProdDates error: {0}", CaseEcoInstance.LastError));
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Marks the case class data for update and drops every cached product date entry and the
    /// pre-cum cache, across all scenarios.
    /// </summary>
    private static void ForceUpdateOfProductInfoAllScenarios()
    {
      var classData = CurrentCaseData.GetCurrentCaseClassData();
      if (classData!=null)
        classData.SetNeedsUpdateTrue();

      ProductDateDictList.Clear();

      ProductsUtil.ClearPreCumCache();
    }

    /// <summary>
    /// Invalidates the active scenario's entry with qualifier 0.
    /// </summary>
    public static void UpdateProductDateDictList(this GraphsCaseDataModel caseData)
    {
      ForceUpdateOfProductDateDictList(caseData, ActiveScenario, 0);
    }

    private static void ForceUpdateOfProductDateDictList(GraphsCaseDataModel caseData, int scenarioId, int qualifierId)
    {
      var classData = CurrentCaseData.GetCurrentCaseClassData();
      if (classData != null)
        classData.SetNeedsUpdateTrue();

      // Only the case, scenario and qualifier are filled in; the search looks up the entry with
      // these keys.
      CaseScenarioProductDateStruct newProductDate = new CaseScenarioProductDateStruct()
      {
        CaseCaseId = caseData.CaseId,
        CorpScenarioId = scenarioId,
        CorpQualifierId = qualifierId,
      };

      // BinarySearch needs ProductDateDictList kept sorted by this comparer. A negative index
      // means no entry exists, and nothing is removed.
      int index = ProductDateDictList.BinarySearch(newProductDate, CaseScenarioProductDateStructComparer);
      if (index >= 0)
      {
        ProductDateDictList.RemoveAt(index);
      }

      ProductsUtil.ClearPreCumCache();
    }

    /// <summary>
    /// Recomputes each graph's history date range before redrawing its history, so the drawing uses
    /// current ranges.
    /// </summary>
    private static void RefreshHistory()
    {
      foreach(GraphViewModel graph in Graphs)
      {
        UpdateMinMaxHistDates(graph);
        graph.DrawHistory();
      }
    }
    private static void UpdateTestData()
    {
      // Test data is read once for all graphs and then handed to each; null means nothing to
      // update.
      var testData = ProductionHistoryData.ReadTestData(Graphs);

      if (testData == null)
        return;

      foreach(var graph in Graphs)
      {
        graph.UpdateTestData(testData);
      }
    }

    private static void UpdateDailyHistory()
    {
      foreach(GraphViewModel graph in Graphs)
      {
        graph.PlotRenderer.DrawDailyData(CurrentCaseId);
      }
    }
    private static void UpdateMonthlyHistory()
    {
      foreach(GraphViewModel graph in Graphs)
      {
        foreach(GraphProductViewModel foreCastProduct in graph.Products)
        {
          // In a normalized curve case only the Ratio product's monthly history is drawn; in other
          // cases every product's is drawn.
          if(!CurrentCaseData.IsNormalizedCurveCase || foreCastProduct.ProductId == (int)Product_TypesEnum.Ratio)
          {
            graph.PlotRenderer.DrawMonthlyHistory(foreCastProduct);
          }
        }
      }
    }

    private static void UpdateMinMaxHistDates(GraphViewModel graph)
    {
      foreach (GraphProductViewModel gData in graph.Products)
        gData.UpdateMinMaxHistDates();
    }

    /// <summary>
    /// Reloads all graphs after the current case changes. ReloadingOnCurrentCaseChange stays true
    /// for the whole reload and is reset in finally, even when a step throws.
    /// </summary>
    public static void ReloadGraphsOnCaseChange(GraphViewModel activeGraph, int? productId, int? segmentindex)
    {
      try
      {
        ReloadingOnCurrentCaseChange = true;
        foreach(GraphViewModel g in Graphs)
        {
          g.YAxisLabelsData.IsInitializing = true;
          g.WatermarkText = string.Empty;
        }

        BFactorBendDate = CurrentUser.DefaultDate;

        // selectSegments true forces the reselect even for an already active graph, and
        // rebuildGraphs false skips its rebuild because RebuildAllGraphs runs below.
        OnGraphSelected(activeGraph, productId, segmentindex, true, false);

        // This is to cover the cases where OnGraphSelected will not do a rebuild
        // no need to make graphs dirty asWalkDate is handled there
        if (ActiveGraph != null)
        {
          ActiveGraph.WalkData.WalkDate = CurrentUser.DefaultDate;
        }

        RebuildAllGraphs(false, true, true);

        if(GraphSettingsViewModel.Instance.DispRptECLIsChecked)
        {
          foreach(GraphViewModel g in Graphs)
          {
            g.DrawReportEclLines();
          }
        }

        foreach(GraphViewModel g in Graphs)
        {
          // Context menus are added last, after every graph has been rebuilt.
          g.AddFlexChartContextMenus();
        }
      }
      finally
      {
        ReloadingOnCurrentCaseChange = false;
      }
    }

    public static void UpdateActiveGraphPoints()
    {
      DrawActiveGraphPoints(ActiveGraph);
    }

    /// <summary>
    /// oldGraph is the previously active graph: its beta-bend mode is switched off and, in walk
    /// mode, its walk point is cleared. Then all hot points are cleared and redrawn for the active
    /// graph only.
    /// </summary>
    private static void DrawActiveGraphPoints(GraphViewModel oldGraph)
    {
      if(oldGraph != null)
      {
        oldGraph.BetaBendMode = false;
        
        // WalkData.WalkPointProduct is not cleared when switching graphs, so clear it here
        if (GraphMode == GraphModeEnum.Walk)
        {
          oldGraph.WalkData.ClearWalkPoint();
        }
      }

      ClearAllHotPoints();

      if(ActiveGraph != null)
      {
        UpdateGraphWalkMode(ActiveGraph);
        UpdateHotPoints(ActiveGraph);

        // Only day and month offset axis styles record the focused axis style and the major
        // phase's minimum y.
        if(ActiveGraph.GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysOfs || ActiveGraph.GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
        {
          FocusedGraphXAxisStyle = ActiveGraph.GraphData.RtAxisStyle;
          if(ActiveGraph.MajorPhaseProduct != null)
          {
            FocusedGraphMajPhaseYMin = ActiveGraph.MajorPhaseProduct.MinY;
          }
        }

      }
    }

    /// <summary>
    /// Draws hot points on the selected segment
    /// </summary>
    private static void UpdateHotPoints(GraphViewModel graph)
    {
      if(graph == null)
      {
        return;
      }

      // DrawSegmentHotPoints takes no graph, so a graph that is not the active graph, or has no
      // selected segment, only has its hot points cleared.
      if(graph.IsActiveGraph && graph.HasSelectedSegment)
      {
        DrawSegmentHotPoints();
      }
      else
      {
        graph.ClearHotPoints();
      }
    }

    /// <summary>
    /// The active graph draws hot points for its selected segment; every other graph is cleared.
    /// </summary>
    public static void UpdateAllGraphsHotPoints()
    {
      foreach (var graph in Graphs)
      {
        if (ActiveGraph == graph)
        {
          ActiveGraph.DrawHotPoints(ActiveGraph.SelectedSegment);
        }
        else
        {
          graph.ClearHotPoints();
        }        
      }
    }

    /// <summary>
    /// Runs after a graph selection: updates the cached case and scenario ids, resets border
    /// highlights and flags end point labels for update.
    /// </summary>
    private static void ResetActiveGraphState(bool rebuildGraphs = true)
    {
      ResetCacheOnCaseOrScenarioChange();

      ResetGraphBorderVisualHighlights();
      UpdateEndPointLabelsVisibility = true;

      // A rebuild needs a visible pane and rebuildGraphs set. RedrawAllQualifiers is true only
      // around this rebuild and start/end refresh.
      if(ActiveGraph != null && ActiveGraph.WindowContentPane != null && ActiveGraph.WindowContentPane.IsVisible && rebuildGraphs)
      {
        RedrawAllQualifiers = true;
        ActiveGraph.RebuildIfDirty(true, false);
        ActiveGraph.RefreshGraphStartEnd();
        RedrawAllQualifiers = false;
      }

      BetaBendModeEnabled = false;
      if(ActiveGraph != null)
      {
        try
        {
          ActiveGraph.GraphData.UpdateScenarioTree();
        }
        catch(Exception ex)
        {
          // A failed scenario tree update is logged later through the dispatcher instead of
          // stopping the selection.
          Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(a =>
          {
              LogCl.Instance.GraphLogError(ex);
              return null;
          }
          ), null);
        }
      }
    }

    /// <summary>
    /// Walk mode starts only on the active graph with a selected segment, and only while the graph
    /// mode is Walk.
    /// </summary>
    private static void UpdateGraphWalkMode(GraphViewModel graph)
    {
      if(GraphMode == GraphModeEnum.Walk && graph.IsActiveGraph && graph.HasSelectedSegment)
      {
        graph.WalkData.InitWalkMode(graph.SelectedSegment);
      }
    }

    public static void RefreshActiveGraph()
    {
      if(ActiveGraph == null)
      {
        return;
      }

      ActiveGraph.FlexChartControl.Refresh();
    }

    /// <summary>
    /// Stores the case and scenario about to load, so ResetCacheOnCaseOrScenarioChange treats them
    /// as current. forceGraphsReload marks every graph dirty so later rebuilds redraw them.
    /// </summary>
    public static void BeforeReloadCase(int caseId, int scenarioId, bool forceGraphsReload)
    {
      _cachedCaseId = caseId;
      _cachedScenarioId = scenarioId;

      if(forceGraphsReload)
      {
        foreach(GraphViewModel graphVM in Graphs)
        {
          graphVM.MakeDirty();
        }
      }
    }

    private static void ResetCacheOnCaseOrScenarioChange()
    {
      // With the same case and scenario nothing changes; otherwise the current ids become the
      // cached ones. Example: a call after BeforeReloadCase with those same ids returns here.
      if(_cachedCaseId == CurrentCaseId && _cachedScenarioId == ActiveScenario)
      {
        return;
      }

      _cachedCaseId = CurrentCaseId;
      _cachedScenarioId = ActiveScenario;
    }

    #endregion Private Methods
  }
}
