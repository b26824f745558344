/*
 * Runs the life cycle of one production graph. It loads case and linked data, rebuilds the chart
 * when it is marked dirty, and keeps the selected product, segment and deck in step with the chart
 * control. LoadGraphData resets state and marks the graph dirty. RebuildIfDirty,
 * RebuildIfDirtyAndVisible and BuildPrintGraph reach BuildGraph, which lays out axes, projections,
 * history, annotations and reference lines in a fixed order. SetActiveSegment and
 * UpdateFlexChartOnSelectionChange work out a selection and push it to the chart through
 * UpdateFlexChartSelection. Reference line check states are copied between the stored graph
 * definition and the view model.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;
using BralaNor;

namespace PRIVARA.Graphics;

public partial class GraphViewModel : NotifiableDataViewModel
{
    #region Event Handlers

    /// <summary>
    /// Prepares the graph after case data is loaded. It resets the graph state, marks the graph
    /// dirty for on-screen output, rebuilds or clears the incremental and recompletion lists,
    /// registers the case for a spaghetti plot when that style is active, and refreshes the
    /// scenario and qualifier abbreviations. It does not rebuild the chart itself. The next
    /// RebuildIfDirty call does that.
    /// </summary>
    private void LoadGraphData()
    {
        GraphInit();

        // Only on-screen output is marked dirty here. For other output modes the dirty flag is
        // left as it was, so a later RebuildIfDirty rebuilds only if something else dirtied the
        // graph.
        if (Output==GraphOutputMode.Default)
        {
            MakeDirty();
        }
        // Linked data matters only when the case is incremental or a recompletion. For any other
        // case, both lists are emptied so that no entries from a previous case get drawn.
        if (CaseData.IsIncremental || CaseData.IsRecompletionCase)
        {
            FillLinkedData();
        }
        else
        {
            Incrementals.Clear();
            Recompletions.Clear();
        }
        DisplayProjections.RefreshQualifierCheckStates = true;

        #region Spagetti plot

        if (GraphStyle == GraphStyleEnum.spaghettiPlot)
        {
            // Takes the ProductId of the first product whose id is not 4. If every product has id
            // 4, or there are no products, the result is null and nothing is registered for the
            // spaghetti plot.
            int? spagettiPlotProductId = Products.FirstOrDefault(p => p.ProductId != 4)?.ProductId;
            if (spagettiPlotProductId.HasValue)
            {
                int productId = spagettiPlotProductId.Value;
                // The product list on the shared spaghetti plot instance stays free of duplicates,
                // so several graphs with the same product add it only once.
                if (!SpaghettiPlotViewModel.Instance.ProductsToPlot.Contains(productId))
                {
                    SpaghettiPlotViewModel.Instance.ProductsToPlot.Add(productId);
                }

                // A case entry is added only when the product has no entry yet. If another graph
                // already created the dictionary for this product, this CaseId is not added to it.
                // For example, a second case with the same product leaves
                // ProductDataToDraw[productId] holding only the first case's key.
                if (!SpaghettiPlotViewModel.Instance.ProductDataToDraw.ContainsKey(productId))
                {
                    SortedDictionary<int, List<double>> caseData = new SortedDictionary<int, List<double>>();
                    caseData.Add(CaseId, new List<double>()); // new List<double> is temporary as data will be updated once we get the completion range for a well.
                    SpaghettiPlotViewModel.Instance.ProductDataToDraw.Add(productId, caseData);
                }
            }
        }

        #endregion

        UpdateScenQualLabels();
    }
    #endregion

    #region Interface
    /// <summary>
    /// Resolves which product and segment are selected. Inputs are the segment that should be
    /// active and, as a fallback, a product id. The finally block runs on every exit path, early
    /// returns included. So the chart selection is always pushed and the beta bend mode is always
    /// turned off, whichever branch decides the selection.
    /// </summary>
    public void SetActiveSegment(SegmentViewModel segment, int productId)
    {
        try
        {
            
            //we will come here for following cases
            // in debug mode when mouse enters 
            //when primary qualifier changes
            //when Graph starts

            if (segment == null)
            {
                // With no segment, only a product can be selected. It must match productId and
                // support segment editing. A productId of zero or less clears the product.
                SelectedSegment = null;
                // In Debug mode, we will not know which segment is selected and if product chosen if any does not support segment , we will select nothing
                // In normal mode, we know which segment is selcted so we can select the correct product if possible
                if (productId > 0)
                {
                    var selectedProduct = Products.Where(p => p.ProductId == productId && p.SupportsSegmentEditing).ToList();
                    if (selectedProduct.Any())
                    {
                        SelectedProduct = selectedProduct.First();
                    }
                    else
                    {
                        SelectedProduct = null;
                    }
                }
                else
                {
                    SelectedProduct = null;
                }
                return;
            }

            // Skipping here avoids re-resolving the same selection. The finally block still
            // refreshes the chart selection.
            if (SelectedSegment == segment && SelectedProduct == segment.ForecastProduct)
            {
                // nothing needs to be done, we are already showing the correct segment
                return;
            }

            var selectedSegment = HasMatchingSegment(segment);
            // HasMatching Segment may return null if primary qualifier changes and current selected segment is replaced by a new set of segments with new segment indexes 
            // If latest set of segments do not have a segment which matches the previously selected segment then selected segment will be null
            // If primary qualifier changes first time, selected segment will be null anyway
            if (selectedSegment == null)
            {                
                // Product fallback order: first the segment's own ProductId, then the productId
                // argument if it is positive. Both must support segment editing. If neither
                // matches, no product is selected.
                SelectedSegment = null;

                // at startup or when primary qualifier changes and no qualifiers is selected ( default primary qualifier may have different id)
                // we may choose the first supported product with virtually no hot points

                //first choose the fcproduct that corresponds to the segment, in case we do not find any valid product then use ProductId if provided
                int segmentProductId = segment.ProductId; // may be updated below if needed
                var selectedProduct = Products.Where(p => p.ProductId == segmentProductId && p.SupportsSegmentEditing).ToList();

                if (!selectedProduct.Any() && productId > 0)
                {
                    // this may happen if we are switching from primary qualifier = none to some qualifier
                    // new case list may include graph products based on another product type in which case we need to use first graph
                    // product based on the specified product id
                    selectedProduct = Products.Where(p => p.ProductId == productId && p.SupportsSegmentEditing).ToList();

                }
                if (selectedProduct.Any())
                {
                    SelectedProduct = selectedProduct.First();
                }
                else
                {
                    SelectedProduct = null;
                }
                return;
            }            

            // The product is taken from the matched segment rather than from the caller. This
            // keeps SelectedProduct and SelectedSegment consistent with each other. The product is
            // set before the segment.
            SelectedProduct = selectedSegment.GraphProduct;            
            SelectedSegment = selectedSegment;

        }
        finally
        {
            UpdateFlexChartSelection(); // in debug mode hotpoints do not break into segments so after selecting product/segment we need to call this.
            BetaBendMode = false;
        }
    }

    /// <summary>
    /// Compares the view model's selection with what the chart control currently shows, in a fixed
    /// order: segment presence, product, then deck index and segment index. A full reselection runs
    /// only when one of them differs. Otherwise the chart is only refreshed.
    /// </summary>
    public void UpdateFlexChartOnSelectionChange()
    {
        bool updateNeeded = false;

        // x is selected segment (SelectedSegment) , y is the selected segment of the flexchart == previously selected segment 
        // x is the selected product (SelectedProduct) , y is the selected fcproduct (SelectedProduct) == previously selected product 
        // x is the selected deck (SelectedSegment.SelectedDeck) , y is the selected deck in flexchart (SelectedDeckIndex)  == previously selected deck
        if (SelectedSegment == null && FlexChartControl.SelectedSegment != null)
        {
            updateNeeded = true;
        }
        else if (SelectedSegment != null && FlexChartControl.SelectedSegment == null)
        {
            updateNeeded = true;
        }
        else if (SelectedProduct != FlexChartControl.SelectedProduct)
        {
            updateNeeded = true;
        }
        else if (SelectedSegment != null)
        {

            // A chart with no deck index and a segment with a deck index of 0 or more counts as a
            // change. A chart with no deck index and a segment index below 0 counts as matching.
            if (!FlexChartControl.SelectedDeckIndex.HasValue && SelectedSegment.SelectedDeckIndex >= 0)
            {
                updateNeeded = true;
            }
            else if (FlexChartControl.SelectedDeckIndex.HasValue && FlexChartControl.SelectedDeckIndex.Value != SelectedSegment.SelectedDeckIndex)
            {
                updateNeeded = true;
            }
            else if (SelectedSegment != null && FlexChartControl.SelectedSegment !=null &&  SelectedSegment.SegmentIndex != FlexChartControl.SelectedSegment.SegmentIndex)
            {
                updateNeeded = true;
            }
        }


        if(updateNeeded)
        {
            UpdateFlexChartSelection();
        }
        else
        {
            FlexChartControl.Refresh(false);
        }
    }
    /// <summary>
    /// Pushes the current product, segment and deck selection into the chart control. The segment's
    /// position in SelectedProduct.Segments is used as an index into the parallel
    /// GraphSegmentDataPoints list. For example, the third segment (index 2) uses
    /// GraphSegmentDataPoints[2], but only if that list has at least three entries.
    /// </summary>
    public void UpdateFlexChartSelection()
    {
        BralaNor.GraphSegmentData graphSegmentData = null;
        if (SelectedSegment != null && SelectedProduct !=null)
        {
            int index = SelectedProduct.Segments.IndexOf(SelectedSegment);
            if (index >= 0 && index < SelectedProduct.GraphSegmentDataPoints.Count)
            {
                graphSegmentData = SelectedProduct.GraphSegmentDataPoints[index];
            }
        }
        // The segment is selected, but it has no drawable data at the matching position. For
        // formula segments, only the product's forecast is selected. For other segment types, the
        // chart keeps its current selection.
        if (SelectedSegment !=null && graphSegmentData == null)
        {
            // this may happen when the selected segment does not exist in created later because primary qualifier has changed
            // then lets just show the forecast in the product
            if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_Formula && SelectedProduct != null)
            {
                FlexChartControl.SelectForecast(null, SelectedProduct, null);
            }
            return;
        }
        int? selectedDeckIndex = null;
        // A deck index is passed only for deck projection segments that have a deck chosen and an
        // index of 0 or more. In every other case the chart gets null, including when no segment
        // is selected. In that case SelectForecast receives null segment data and only the
        // product.
        if (SelectedSegment != null && SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && SelectedSegment.SelectedDeck != null)
        {
            if (SelectedSegment.SelectedDeckIndex >= 0)
            {
                selectedDeckIndex = SelectedSegment.SelectedDeckIndex;
            }            
        }
        FlexChartControl.SelectForecast(graphSegmentData, SelectedProduct, selectedDeckIndex);
    }


    /// <summary>
    /// Applies the linked template to the graph definition, but only for on-screen output. Rate-cum
    /// graphs are forced onto the reference cumulative scenario before the template is copied. Any
    /// exception is reported through GraphError and leaves the template fields as they were at that
    /// point.
    /// </summary>
    public void UpdateTemplate()
    {
        // Permananetly replace the current template with the NewTemplate. If there is no NewTemplate this will have no effect.

        if (Output != GraphOutputMode.Default) 
        {
            return;
        }

        try
        {

            // Sets the template data layer to work with child records during the copy below.
            GraphTemplateManager.DalTemplate.WithChildren = true;
            
            if (GraphData.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (GraphData.RCXProd != (int)KnownReferences.RefCumScenarioReference)
                {
                    GraphData.RCXProd = (int)KnownReferences.RefCumScenarioReference;
                }
            }

            if (IsModelApplied)
            {
                
                // Copies the template settings into the graph definition. The template name, user
                // id and protection level come back through out parameters. Only the copied and
                // no-copy-needed results update the displayed template details. Any other result
                // value leaves them unchanged.
                var result = GraphTemplateManager.CopyTemplateToGraphStruct(GraphData.GraphDefinitionData, GraphData.GraphTemplateId, out string templateName, out int templateUserId, out ProtectionLevels protectionLevel, false, Output != GraphOutputMode.Default, out var graphTemplateStruc, false);
                switch (result)
                {
                    case GraphTemplateManager.CopyTemplateResult.TemplateCopied:
                    case GraphTemplateManager.CopyTemplateResult.DoNotNeedToCopy:
                        GraphTemplateName = templateName;
                        GraphTemplateUserId = templateUserId;
                        GraphTemplateProtectionLevel = protectionLevel;
                        break;
                    // Resetting the id and version and then saving makes the stored definition
                    // forget the broken template link. The template settings are then ignored on
                    // later loads.
                    case GraphTemplateManager.CopyTemplateResult.TemplateIdNotValid:
                        // clear the template id in graph definition , which will cause template settings to be ignored
                        GraphData.GraphTemplateId = 0;
                        GraphData.TemplateVersion = Guid.Empty;
                        GraphData.SaveGraphDefinitionData();
                        GraphTemplateName = string.Empty;
                        break;
                }
            }
            else
            {
                GraphTemplateName = string.Empty;
            }

        }
        catch (Exception ex)
        {
            GraphError("Error reading graph data in graphClass.LoadGraphDefinitionData " + ex.Message);
        }
    }

    public void MakeDirty()
    {
        IsDirty = true;
    }
    /// <summary>
    /// Rebuilds the graph when it is dirty or when ignoreDirtyflag is set. When forceDataReload is
    /// true, it first reloads the graph data by Label, even if no rebuild follows. It returns true
    /// whenever a rebuild ran, whatever BuildGraph itself returned.
    /// </summary>
    public bool RebuildIfDirty(bool forceDataReload = false, bool ignoreDirtyflag = false)
    {
        bool rebuiltIfDirty = false;
        if (forceDataReload)
        {
            GraphData.Reload(Label);
        }
        if (IsDirty | ignoreDirtyflag)
        {
            GraphManager.RedrawAllQualifiers = true; // ability to reduce redraws when appropriate
            // Start and end dates are worked out before BuildGraph so that the axes are built over
            // the updated range.
            RefreshGraphStartEnd();
            BuildGraph();
            GraphManager.RedrawAllQualifiers = false;
            rebuiltIfDirty = true;
        }
        return rebuiltIfDirty;
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so a hidden graph neither reloads its data nor rebuilds, and
    /// the dirty flag stays set until it becomes visible.
    /// </summary>
    public bool RebuildIfDirtyAndVisible(bool forceDataReload = false)
    {
        return IsVisible && RebuildIfDirty(forceDataReload);
    }

    /// <summary>
    /// Print output always reloads and rebuilds, ignoring the dirty flag. Report lines are drawn
    /// before the rebuild, and BuildGraph draws them again near its end.
    /// </summary>
    public void BuildPrintGraph()
    {
        DrawReportEclLines();
        RebuildIfDirty(true, true);
    }

    /// <summary>
    /// Build the graph
    /// </summary>
    public bool BuildGraph(BuildGraphOptions buildGraphOptions = null)
    {
        // Builds the whole chart in order: init and setup, axes and scales, projections and
        // non-base products, history, annotations, selection updates, state restore, reference
        // lines and titles. It returns false only when the Y-axis scales cannot be set. That early
        // return skips clearing IsDirty and every later step. An exception inside the main block
        // is reported, and the build then continues with the finishing steps.
        if (buildGraphOptions == null)
        {
            buildGraphOptions = new BuildGraphOptions();
        }
        // GraphInit resets GraphState to Normal. The previous state is saved first so that a cull
        // or multi-point mode can be turned back on after the rebuild.
        var tmpGraphState = GraphState;
        // Holds FitToWindow as it was before the build. At the end, for on-screen output, if the
        // build changed FitToWindow, MakeBiggieSize is called with this earlier value.
        bool doubleClick = GraphData.FitToWindow;// this is our definition of "autoSize" stored on the graph
        GraphInit();

        GraphData.GridColor = FontsColorsViewModel.Instance.GridLineColor;
        if (Output != GraphOutputMode.Default)
        {
            // Graph scrunching code
            MakeBiggieSize(false, false);
            // Non-default output is sized here. Setting the flag to false keeps the end-of-build
            // comparison from acting on it; that comparison runs only for on-screen output anyway.
            doubleClick = false;
        }

        DisplayProjections.BuildScenariosList(null, Output == GraphOutputMode.Default);
        try
        {
            ClearNonEditableSegments();
            ApplyCustomBackground();
            SetReferenceLineCheckStatesFromDAL();
            // The watermark appears only when the graph has a template id above zero but no
            // products. For example, template id 12 with an empty product list shows the message,
            // while template id 0 with no products shows nothing.
            if (Products.Any() || GraphData.GraphTemplateId <= 0)
            {
                WatermarkText = string.Empty;
            }
            else
            {
                WatermarkText = "Model linked contains" + Environment.NewLine + "no valid products";
            }
            UpdateWatermark();
            ValidateAxisTiTles();
            // The stored start and end dates are applied from GraphStartEndData only on the first
            // build. The flag is cleared further down in this method.
            if (FirstTimeFlag)
            {

                GraphData.UpdateGraphStartEnd(GraphStartEndData);

            }
            GraphDataUpdates();
            FlexChartControl?.UpdateXAxisLogBase(this.IsXAxisLog());
            X_Labels(buildGraphOptions);
            // If the Y-axis scales cannot be set, the build stops here. Projections and history
            // are never drawn, and the graph stays dirty.
            if (!YAxisLabelsData.SetScales(null, false))
            {
                return false;
            }
            DisplayProjections.HistDaysOffset = int.MinValue; // lowest possibly dayOffset means nothing in the chart is visible
            // Gives a first build a default selection: the first product and, if it has any
            // segments, its first segment.
            if (SelectedProduct == null && Products.Any())
            {
                SelectedProduct = Products.First();
                if (SelectedProduct.Segments.Count > 0)
                {
                    SelectedSegment = SelectedProduct.Segments[0];
                }

            }
            DisplayProjections.DrawProjections(-1, -1, true, SelectedProduct, true, DateTime.Now, false);

            if (!DrawNonBaseProducts(true, -1))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Graphics, LogLevelEnum.Info, 0, 0, "GraphViewModel.BuildGraph", -1, "DrawNonBaseProducts returned false");
            }



            // On screen, history is drawn by a dispatcher callback that runs after this method
            // returns. For other output it is drawn synchronously, so it exists before annotations
            // and later steps run.
            if (Output == GraphOutputMode.Default)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    DrawHistory(false);
                }));
            }
            else
            {
                DrawHistory(false);
            }
            LoadAnnotations();
            
            // The segment and qualifier refreshes below apply only to the graph the GraphManager
            // holds as active. Other graphs skip them.
            if (GraphManager.ActiveGraph != null && this == GraphManager.ActiveGraph)
            {
                if (SelectedSegment != null)
                {
                    // Deck and scheduled segment values are scaled again so they match the axes
                    // that were just rebuilt.
                    if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && SelectedSegment.DeckProjectionList != null)
                    {
                        // loop thru the visible deck and make sure it updates
                        foreach (DeckSegmentViewModel deckSegment in SelectedSegment.DeckProjectionList)
                        {
                            deckSegment.UpdateScaledDeckValue();
                        }
                    }

                    if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
                    {
                        if (SelectedSegment.ScheduledSegmentList != null)
                        {
                            for (int i = 0; i < SelectedSegment.ScheduledSegmentList.Count; i++)
                            {
                                SelectedSegment.ScheduledSegmentList[i].UpdateScaledProductValue();
                            }
                        }
                    }

                    if (FlexChartControl != null && GraphManager.Editor != null)
                    {
                        // The chart takes its primary qualifier selection from the editor. The
                        // status bar's displayed qualifier is redrawn only when it is a primary
                        // qualifier.
                        FlexChartControl.PrimaryQualifierSelected = GraphManager.Editor.PrimaryQualifierSelected;

                        if (AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier != null)
                        {
                            if (AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.QualifierType == CorpQualifierTypeEnum.Primary)
                            {
                                GraphManager.DrawDisplayQualifier(AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier, GraphManager.ActiveGraph);
                            }
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            GraphError(ex);
        }
        // Cleared even after a caught exception, so a failing build is not retried on every
        // RebuildIfDirty call.
        IsDirty = false;
        // Restores the cull or multi-point mode that was active before GraphInit reset it. This
        // happens only on the active graph.
        if (tmpGraphState != GraphStateEnum.Normal && this == GraphManager.ActiveGraph)
        {
            CullOrMultiPointModeOn(tmpGraphState);
        }
		//2020-05-12 Always resize graph to its normal state if the model autoresizes to 'full window'
        // (only do this if it's not as expected here since double click fits the graph to window.)
        if (Output == GraphOutputMode.Default && doubleClick != GraphData.FitToWindow)
        {
            // Action is to expand bottom edge of graph panel
            MakeBiggieSize(doubleClick, true);
        }

        DrawReportEclLines();
        if ((GraphMode != GraphModeEnum.Normal) && (this == GraphManager.ActiveGraph))
        {
            GraphManager.DrawActiveWalkPoint();
        }


        // After this point, later builds no longer push the stored start and end dates into the
        // graph data.
        if (FirstTimeFlag)
        {

            FirstTimeFlag = false;
        }

        // Collects the names of the reference lines drawn in this build. Any line not in this list
        // is then removed from the chart. When CanDrawReferenceLines is false the list stays
        // empty, so every reference line is removed.
        var refLinesTypesDrawn = new List<string>();
        if (CanDrawReferenceLines)
        {
            foreach (var line in ReferenceLines)
            {
                // A line is drawn only when its type is active on this graph and its X-axis type
                // matches the graph's rate-time axis style.
                if (IsRefLineActiveOnGraph(line.LineType) && line.XAxisType == GraphData.RtAxisStyle)
                {
                    var product = MajorPhaseProduct as GraphProductViewModel;
                    if (DisplayProjections.DrawReferenceLine(product, line, false, CanDrawReferenceLines))
                    {
                        refLinesTypesDrawn.Add(line.Name);
                    }
                }
            }
            DisplayProjections.SetHistProjOpacity(true);
            DisplayProjections.DrawReferenceLineHotPoints();
        }
        foreach (var line in ReferenceLines)
        {
            if (!refLinesTypesDrawn.Contains(line.Name))
            {
                FlexChartControl.RemoveReferenceLine(line.LineType);
            }
        }

        if (CanDrawReferenceLineIndicators)
        {
            DisplayProjections.DrawReferenceLineIndicators(false);
        }
        

        // On screen, titles are updated by a Render-priority callback on the current thread's
        // dispatcher. For other output they are updated before the method returns true.
        if (Output == GraphOutputMode.Default)
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                UpdateTitles();
            }));
        }
        else
        {
            UpdateTitles();
        }
        return true;
    }

    /// <summary>
    /// Re-evaluates the start and end rules into a fresh options object and applies the result to
    /// the graph data. Graphs set to fit the window skip this step completely.
    /// </summary>
    public void RefreshGraphStartEnd()
    {
        if (GraphData.FitToWindow)
        {
            return;
        }
        BuildGraphOptions buildGraphOptions = new BuildGraphOptions();

        GraphStartEndData.ValidateStartEndRules();
        GraphStartEndData.EvaluateRules(buildGraphOptions);
        GraphData.UpdateGraphStartEnd(buildGraphOptions);
    }




    #endregion

    #region Support Methods

   

    /// <summary>
    /// Empties each product's non-editable segment list at the start of every build, so that
    /// segments from the previous build are not carried over.
    /// </summary>
    private void ClearNonEditableSegments()
    {
        foreach (var fcProduct in Products)
        {
            fcProduct.NonEditableSegments.Clear();
        }
    }

    public void ClearGraphContextMenu()
    {
        FlexChartControl.DefaultContextMenu = null;
        FlexChartControl.HotPointContextMenu = null;
    }
    /// <summary>
    /// Does nothing when Titles is null. Otherwise it updates the case's global titles with -1 as
    /// the argument and then reinitializes the title view model.
    /// </summary>
    public void UpdateTitles()
    {
        // update the graph titles if they are visible
        // Just update the visible titles

        if (Titles == null)
        {
            return;
        }

        CaseData.UpdateGlobalTitles(-1);

        Titles.Initialize();

    }


    /// <summary>
    /// Copies the six slope and shade flags and the indicator source from the stored graph
    /// definition into the check-state view model. SaveReferenceLineCheckStatesToDAL writes the
    /// same seven values back.
    /// </summary>
    private void SetReferenceLineCheckStatesFromDAL()
    {
        ReferenceLineCheckState.QuarterSlopeIsChecked = GraphData.GraphDefinitionData.ReflineCheckedState.QuarterSlopeIsChecked;
        ReferenceLineCheckState.HalfSlopeIsChecked = GraphData.GraphDefinitionData.ReflineCheckedState.HalfSlopeIsChecked;
        ReferenceLineCheckState.UnitSlopeIsChecked = GraphData.GraphDefinitionData.ReflineCheckedState.UnitSlopeIsChecked;
        ReferenceLineCheckState.QuarterSlopeShadeIsChecked = GraphData.GraphDefinitionData.ReflineCheckedState.QuarterSlopeShadeIsChecked;
        ReferenceLineCheckState.HalfSlopeShadeIsChecked = GraphData.GraphDefinitionData.ReflineCheckedState.HalfSlopeShadeIsChecked;
        ReferenceLineCheckState.UnitSlopeShadeIsChecked = GraphData.GraphDefinitionData.ReflineCheckedState.UnitSlopeShadeIsChecked;
        ReferenceLineCheckState.IndicatorSource = (int)GraphData.GraphDefinitionData.ReflineCheckedState.IndicatorSource;
    }

    /// <summary>
    /// Writes each of the seven reference line settings into the stored definition, but only where
    /// it differs. If any value differed, it returns RebuildGraph and marks the record as changed;
    /// otherwise SaveSuccessful is returned and nothing is written. For example, if only
    /// halfSlopeIsChecked changed, that one field is set and RebuildGraph is returned.
    /// </summary>
    public GraphPropertyViewModelSaveFlag SaveReferenceLineCheckStatesToDAL(bool quarterSlopeIsChecked, bool halfSlopeIsChecked, bool unitSlopeIsChecked, bool quarterSlopeShadeIsChecked, bool halfSlopeShadeIsChecked, bool unitSlopeShadeIsChecked, int indicatorSource)
    {
        GraphPropertyViewModelSaveFlag gpvms = GraphPropertyViewModelSaveFlag.SaveSuccessful;

        if (GraphData.GraphDefinitionData.ReflineCheckedState.QuarterSlopeIsChecked != quarterSlopeIsChecked)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.QuarterSlopeIsChecked = quarterSlopeIsChecked;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (GraphData.GraphDefinitionData.ReflineCheckedState.HalfSlopeIsChecked != halfSlopeIsChecked)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.HalfSlopeIsChecked = halfSlopeIsChecked;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (GraphData.GraphDefinitionData.ReflineCheckedState.UnitSlopeIsChecked != unitSlopeIsChecked)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.UnitSlopeIsChecked = unitSlopeIsChecked;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (GraphData.GraphDefinitionData.ReflineCheckedState.QuarterSlopeShadeIsChecked != quarterSlopeShadeIsChecked)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.QuarterSlopeShadeIsChecked = quarterSlopeShadeIsChecked;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (GraphData.GraphDefinitionData.ReflineCheckedState.HalfSlopeShadeIsChecked != halfSlopeShadeIsChecked)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.HalfSlopeShadeIsChecked = halfSlopeShadeIsChecked;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (GraphData.GraphDefinitionData.ReflineCheckedState.UnitSlopeShadeIsChecked != unitSlopeShadeIsChecked)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.UnitSlopeShadeIsChecked = unitSlopeShadeIsChecked;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (GraphData.GraphDefinitionData.ReflineCheckedState.IndicatorSource != (ReferenceLineIndicatorEnum)indicatorSource)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.IndicatorSource = (ReferenceLineIndicatorEnum)indicatorSource;
            gpvms = GraphPropertyViewModelSaveFlag.RebuildGraph;
        }
        if (gpvms == GraphPropertyViewModelSaveFlag.RebuildGraph)
        {
            GraphData.GraphDefinitionData.ReflineCheckedState.Status = RecordStatus.Change;
        }

        return gpvms;
    }

    /// <summary>
    /// Moves the chart's reference line selection forward. When the flag is set, this happens only
    /// if a line is already selected; otherwise it needs at least one active reference line on the
    /// graph. It returns whether the selection moved.
    /// </summary>
    public bool SelectNextReferenceLine(bool onlySelectIfRefLineIsAlreadySelected)
    {
        if (onlySelectIfRefLineIsAlreadySelected)
        {
            if (FlexChartControl.ReferenceLineIsSelected)
            {
                FlexChartControl.SelectNextReferenceLine();
                return true;
            }
        }
        else
        {
            if (AnyActiveRefLinesOnGraph())
            {
                FlexChartControl.SelectNextReferenceLine();
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Works like SelectNextReferenceLine, but moves the selection backwards through the reference
    /// lines.
    /// </summary>
    public bool SelectPreviousReferenceLine(bool onlySelectIfRefLineIsAlreadySelected)
    {
        if (onlySelectIfRefLineIsAlreadySelected)
        {
            if (FlexChartControl.ReferenceLineIsSelected)
            {
                FlexChartControl.SelectPreviousReferenceLine();
                return true;
            }
        }
        else
        {
            if (AnyActiveRefLinesOnGraph())
            {
                FlexChartControl.SelectPreviousReferenceLine();
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// A missing check state falls back to the same axis as an unrecognised indicator source.
    /// </summary>
    public RTXAxisStyleEnum GetIndicatorSourceAxis()
    {
        if (ReferenceLineCheckState == null)
        {
            return RTXAxisStyleEnum.MonthsOfs;
        }

        // 0 (delta days) maps to time, 1 (MBT) maps to cumulative; any other value gives MonthsOfs,
        // on which no indicators are drawn.
        var rt = ReferenceLineCheckState.IndicatorSource;
        switch (rt)
        {
            case (int)ReferenceLineViewModel.IndicatorSourceEnum.DeltaDays:     //time
                return RTXAxisStyleEnum.DaysOfs;

            case (int)ReferenceLineViewModel.IndicatorSourceEnum.MBT:     //cumulative
                return RTXAxisStyleEnum.MatBalTime;


        }
        return RTXAxisStyleEnum.MonthsOfs;
    }

    /// <summary>
    /// The X-axis properties below pass straight through to the chart control with no local copy.
    /// Reading or writing them needs FlexChartControl to be set.
    /// </summary>
    public bool ChartXAxisIsLog
    {
        get { return FlexChartControl.IsXAxisLog; }
        set
        {
            FlexChartControl.UpdateXAxisLogBase(value);
        }
    }

    public double ChartXAxisMin
    {
        get { return FlexChartControl.XAxisMin; }
        set
        {
            FlexChartControl.XAxisMin = value;
        }
    }

    public double ChartXAxisMax
    {
        get { return FlexChartControl.XAxisMax; }
        set
        {
            FlexChartControl.XAxisMax = value;
        }
    }

    public double ChartXAxisMinorUnit
    {
        get { return FlexChartControl.XAxisMinorUnit; }
        set
        {
            FlexChartControl.XAxisMinorUnit = value;
        }
    }
    public double ChartXAxisMajorUnit
    {
        get { return FlexChartControl.XAxisMajorUnit; }
        set
        {
            FlexChartControl.XAxisMajorUnit = value;
        }
    }

    public ObservableCollection<AxisLabel> ChartXAxisLabels
    {
        get { return FlexChartControl.XAxisLabels; }
    }

    #endregion


    /// <summary>
    /// Rebuilds the incremental and recompletion lists from the graph's linked data. Entries for
    /// this case are removed first. Each remaining linked case becomes an IncRecLinkedData, and the
    /// incrementals then get their draw flags.
    /// </summary>
    private void FillLinkedData()
    {
        Incrementals.Clear();
        Recompletions.Clear();

        List<double> opacity = new List<double>();
        // Builds 20 opacity choices, from 1.0 down to 0.05 in steps of 0.05 (100/100, 95/100, ...,
        // 5/100). Every linked item gets the same list instance.
        for (int i = 100; i > 0; i = i - 5)
        {
            opacity.Add((double)i / 100);
        }

        var linkedData = GraphData.GetLinkedData();
        // In each linked data group, the first entry whose CaseId equals this case is removed.
        // This keeps the graph from listing itself as a linked case.
        for (var i = linkedData.Count - 1; i >= 0; i--)
        {
            LinkedDataStruc ld = linkedData[i];
            for (var j = ld.linkedDataList.Count - 1; j >= 0; j--)
            {
                IncRecLinkedDataStruct linkedItem = ld.linkedDataList[j];
                if (linkedItem.CaseId == CaseId)
                {
                    ld.linkedDataList.Remove(linkedItem);
                    break;
                }
            }
        }
        LinkedData = linkedData;
        if (LinkedData?.Count > 0)
        {
            // Only the first incremental group and the first recompletion group are used. Selected
            // opacities above 1 are capped at 1, so 1.4 becomes 1.
            var incremental = LinkedData.FirstOrDefault(d => d.TypeId == Incr_RecomEnum.Incremental);
            if (incremental != null)
            {
                for (var i = 0; i < incremental.linkedDataList.Count; i++)
                {
                    IncRecLinkedDataStruct linkedItem = incremental.linkedDataList[i];
                    if (linkedItem.CaseId != CaseId)
                    {
                        IncRecLinkedData incRecData = new IncRecLinkedData()
                        {
                            CaseId = linkedItem.CaseId,
                            CaseLabel = linkedItem.CaseLabel,
                            CaseName = linkedItem.CaseName,
                            Display = linkedItem.Display,
                            IncrRecomp = incremental.TypeId,
                            SelectedOpacity = linkedItem.SelectedOpacity > 1 ? 1 : linkedItem.SelectedOpacity,
                            Tier = linkedItem.Tier,
                            OpacityList = opacity,
                            IsLinkedOnHistory = linkedItem.LinkedMonthlyHistory,
                            IsLinkedOnProjections = linkedItem.LinkedProjections
                        };
                        Incrementals.Add(incRecData);
                    }
                }
            }

            var recompletion = LinkedData.FirstOrDefault(d => d.TypeId == Incr_RecomEnum.Recompletion);
            if (recompletion != null)
            {
                for (var i = 0; i < recompletion.linkedDataList.Count; i++)
                {
                    IncRecLinkedDataStruct linkedItem = recompletion.linkedDataList[i];
                    if (linkedItem.CaseId != CaseId)
                    {
                        // Recompletion entries do not copy the linked-on-history or
                        // linked-on-projections flags, and they get no draw flags from
                        // SetupIncDrawFlags.
                        IncRecLinkedData incRecData = new IncRecLinkedData()
                        {
                            CaseId = linkedItem.CaseId,
                            CaseLabel = linkedItem.CaseLabel,
                            CaseName = linkedItem.CaseName,
                            Display = linkedItem.Display,
                            IncrRecomp = recompletion.TypeId,
                            SelectedOpacity = linkedItem.SelectedOpacity > 1 ? 1 : linkedItem.SelectedOpacity,
                            Tier = linkedItem.Tier,
                            OpacityList = opacity,
                        };
                        Recompletions.Add(incRecData);
                    }
                }
            }
            SetupIncDrawFlags();
        }
    }

    /// <summary>
    /// Works backwards through the incrementals. The last one takes its flags from the current
    /// case, and each earlier one takes them from the entry after it. For example, with three
    /// incrementals, index 2 uses CaseData's flags, index 1 uses index 2's flags, and index 0 uses
    /// index 1's. An entry's history is drawn only when the next entry is not linked on history.
    /// </summary>
    private void SetupIncDrawFlags()
    {
        for(int i = Incrementals.Count -1; i >= 0; i--)
        {
            //set draw flags - if inside, set all to true. If last one, hist=!islinkedmon, proj=!islinkedproj
            //if not inside set hist = !linkedmon(i+1), proj=!linkedproj(i+1)
            if (i == Incrementals.Count - 1)
            {
                Incrementals[i].DrawHistory = !CaseData.IsLinkedOnHistory;
                Incrementals[i].DrawProjection = !CaseData.IsLinkedOnProjections;
            }
            else
            {
                Incrementals[i].DrawHistory = !Incrementals[i + 1].IsLinkedOnHistory;
                Incrementals[i].DrawProjection = !Incrementals[i + 1].IsLinkedOnProjections;
            }
        }
    }
    /// <summary>
    /// BuildGraph saves GraphState before calling this, so that it can put back a non-normal state
    /// afterwards.
    /// </summary>
    public void GraphInit()
    {
        GraphState = GraphStateEnum.Normal;


    }

    /// <summary>
    /// Sets the GraphManager scenario abbreviation from the scenario tree entry whose
    /// CorpScenarioId matches the active scenario. The qualifier abbreviation is set from that
    /// scenario's default qualifier. If any link in the chain is null or not found, the earlier
    /// abbreviations are kept.
    /// </summary>
    public void UpdateScenQualLabels()
    {
        //attempt to fix issue where the scenario name won't be updated to the scenario used to create the forecast on startup.

        if (CaseData != null)
        {
            if (CaseData.ScenarioTreeList != null)
            {
                if (CaseData.ActiveScenario != null)
                {
                    var scenario = CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.CorpScenarioId == CaseData.ActiveScenario.CorpScenarioId);
                    if (scenario != null)
                    {
                        // Abbreviations are trimmed before storing, so padded values such as "BASE
                        // " are stored as "BASE".
                        GraphManager.ScenarioAbbr = scenario.ScenarioAbbr.Trim();
                        if (scenario.QualifierList.Any())
                        {
                            var qualifier = scenario.QualifierList.FirstOrDefault(q => q.IsDefault);
                            if (qualifier != null)
                            {
                                GraphManager.QualAbbr = qualifier.QualifierAbbr.Trim();
                            }
                        }

                    }

                }
            }

        }

    }
}
