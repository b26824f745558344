using Infragistics.Windows.DockManager;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Resources;
using PRIVARA.UiCore;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        #region Private Methods: Event Handlers

        /// <summary>
        /// Validate the segments of a graph against the graph's data after the case is loaded.
        /// </summary>
        /// <param name="graph">The graph.</param>
        private static void ValidateSegmentReferences(GraphViewModel graph)
        {
            // Any exception ends relinking for every remaining product and is swallowed, so a case
            // load is never stopped by this step.
            try
            {
                foreach (var prod in graph.Products)
                {
                    if (prod?.ForecastData?.Segments == null || prod.Segments == null) continue;
                    // Constant-basis products carry no date chain to rebuild.
                    if (prod.ProjectionBasis == ProjectionBasisEnum.Formula) continue;
                    if (prod.ProjectionStartDate == null) continue;

                    // Segments are chained end to end from the product's projection start: each
                    // segment starts at the previous one's end. For example, two segments of 86400
                    // and 172800 seconds starting at midnight end one day and three days later.
                    var linkDate = prod.ProjectionStartDate.LinkDate;
                    if (!GraphUtil.DateIsValid(linkDate)) continue;

                    foreach (var seg in prod.Segments)
                    {
                        if (seg.Segment == null) continue;
                        // Segments are matched to forecast data by index, not by position, so a
                        // gap in SegNdx skips that segment without moving the link date.
                        var segStruc = prod.ForecastData.Segments.FirstOrDefault(s => s.SegNdx == seg.SegmentIndex);
                        if (segStruc == null) continue;
                        // A non-positive length would give a segment that ends at or before its
                        // start and stops the chain from advancing, so the product is left partly
                        // relinked and the rest of its segments keep their old dates.
                        if (segStruc.SegmentLength <= 0)
                        {
                            DialogService.Instance.Error($"Segment {segStruc.SegNdx + 1} for product '{Utils.SafeTrim(prod.Label)}' was reloaded with invalid data.{Environment.NewLine}Please contact technical support if this error persists.", "Error");
                            break;
                        }

                        segStruc.SegmentDate = linkDate;
                        segStruc.SegmentEnd = linkDate.AddSeconds(segStruc.SegmentLength);
                        // The view segment is pointed at the reloaded struct so later edits go to
                        // the reloaded data rather than the stale copy.
                        seg.Segment = segStruc;
                        linkDate = segStruc.SegmentEnd;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the <see cref="Projection_TemplateDataCl.TemplatesSavedEvent"/> event.
        /// </summary>
        /// <returns>Returns <c>true</c> on success, otherwise <c>false</c>.</returns>
        private static bool SaveNewTemplates()
        {
            // Each queued graph id is looked up in the current case's graphs; ids whose graph is
            // no longer in the case are skipped.
            for (int i = 0; i < GraphIdsToCreateTemplatesFrom.Count; i++)
            {
                var graphIndex = -1;
                for (var j = 0; j < CurrentCaseData.Graphs.Count; j++)
                {
                    if (CurrentCaseData.Graphs[j].GraphId == GraphIdsToCreateTemplatesFrom[i])
                    {
                        graphIndex = j;
                        break;
                    }
                }

                if (graphIndex == -1)
                    continue;

                var graph = CurrentCaseData.Graphs[graphIndex];
                var newTemplateId = -1;
                var result = GraphTemplateManager.CopyGraphStructToTemplate(graph, graph.Label.Trim(), ProtectionLevels.All, ref newTemplateId);
                // A failed copy is only logged; the graph still receives the template id returned
                // through the ref argument, which starts at -1.
                if (!result)
                {
                    Constants.LogCl.Instance.Error(LogSubsysEnum.Graphics, "GraphManager.OnSaseSaving", "CopyGraphStructToTemplate failed to save to DAL", true);
                }

                graph.GraphTemplateId = newTemplateId;
                // Writing the graph back by index keeps the change if the list holds value copies.
                CurrentCaseData.Graphs[graphIndex] = graph;
            }

            // The queue is always cleared and true is always returned, even when a copy failed, so
            // failed graphs are not retried.
            GraphIdsToCreateTemplatesFrom.Clear();
            return true;
        }

        /// <summary>
        /// Validates deck and split projection statuses.
        /// This handles the case where the graph was activated, and a projection was modified and then a case was
        /// -> saved w/o deactivating the graph.  This is a normal workflow and something we need to handle
        /// </summary>
        private static void ValidateStatusOnSegments()
        {
            foreach (var graph in Graphs)
            {
                foreach (var prod in graph.Products)
                {
                    if (prod.HasSegments)
                    {
                        foreach (var seg in prod.Segments)
                        {
                            // Every segment is forced back to Good so that a save made while the
                            // graph was still active does not leave segments marked as pending
                            // changes.
                            if (seg.Segment.Status != RecordStatus.Clean)
                            {
                                seg.Segment.Status = RecordStatus.Clean;
                            }

                            switch (seg.SegmentType)
                            {
                                case Projection_TypesEnum.Proj_ProjSched:
                                    {
                                        // Split and deck children are only reset when they are
                                        // modified-transferred, or when they are new but already
                                        // have a database id. New records without an id keep their
                                        // status so they are still inserted.
                                        if (seg.Segment.SchedSegList != null)
                                            foreach (var split in seg.Segment.SchedSegList)
                                            {
                                                // modified and/or transferred splits can make it here
                                                if (split.Status == RecordStatus.Change)
                                                {
                                                    split.Status = RecordStatus.Clean;
                                                }
                                                else if (split.Status == RecordStatus.Insert && split.ProjectionSegId > 0)
                                                {
                                                    split.Status = RecordStatus.Clean;
                                                }
                                            }

                                        break;
                                    }
                                case Projection_TypesEnum.Proj_DeckProjection:
                                    {
                                        if (seg.Segment.DeckProjectionList != null)
                                            foreach (var deck in seg.Segment.DeckProjectionList)
                                            {
                                                // modified and/or transferred decks can make it here
                                                if (deck.Status == RecordStatus.Change)
                                                {
                                                    deck.Status = RecordStatus.Clean;
                                                }
                                                else if (deck.Status == RecordStatus.Insert && deck.ProjectionSegId > 0)
                                                {
                                                    deck.Status = RecordStatus.Clean;
                                                }
                                            }

                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }

        private static void OnCaseReadOnlyChanged(object sender, PhdEventArgs<string> ea)
        {
            // The work is queued on the UI thread because the event can arrive from another thread
            // and touches editor and graph state.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(a =>
                {
                    // While projections are linked, the incremental properties are read again
                    // before the read-only flag is applied.
                    if (CurrentCaseData.IsProjectionsLinked) // we need to read these properties in case we are in Projections Edit
                    {
                        CurrentCaseData.ReadIncrementalProperties();
                    }

                    Editor.CurrentCaseIsReadOnly = GraphsAreReadOnly;
                    // A read-only case cannot stay in beta-bend editing mode.
                    if (Editor.CurrentCaseIsReadOnly)
                    {
                        BetaBendModeEnabled = false;
                    }

                    return null;
                }), null);

        }

        private static bool OnEclChanged(object sender, PhdEventArgs<EcoStatusStruct> ea)
        {
            //do not run through this process since we are currently batch processing graphs and the ECL
            //injection will cause issues
            if (ProcessingBatchGraphPrint)
            {
                UpdateUnresolvedWatermark();
                return false;
            }

            if (ea.Data is EcoStatusStruct)
            {
                // Send priority runs this ahead of queued normal-priority work, so the title
                // values and watermark are current before other graph updates run.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var data = (EcoStatusStruct)ea.Data;
                    var ccClass = CurrentCaseData.GetCurrentCaseClassData();
                    ccClass?.Graph.readTitleValues();
                    UpdateUnresolvedWatermark();
                    RefreshAfterEcoEngineEvent(data);
                }), DispatcherPriority.Send);

            }

            // The handler always returns false, whether or not work was queued.
            return false;
        }

        public static void UpdateUnresolvedWatermark()
        {
            foreach (var graphViewModel in Graphs)
            {
                graphViewModel.UpdateWatermark();
            }
        }


        private static bool OnProductDisplayListChanged(object sender, PhdEventArgs<string> ea)
        {
            CurrentCaseData.UpdateProductDisplayList();

            foreach (var graph in Graphs)
            {
                foreach (var prod in graph.Products)
                {
                    prod.LoadProductSettings();
                }
            }

            // Products have been toggled per dependent group.  Rebuild graphs if we are not dirty.  If we are dirty keep the change
            // ... this is like a temp save where it affects any subsequent graph setup changes/saves.  This is really not a supported
            //  work flow.  The case is still considered dirty.
            // Importantly... we must rebuild the graphs BEFORE reloading the productDisplayList.  If we didn't,
            // reload would rebuild the graphs BEFORE EcoEngine had a chance to evaluate the phases we have turned off.
            RebuildAllGraphs(false, true);

            CurrentCaseData.ReloadProductDisplayList();

            return false;
        }

        /// <summary>
        /// Handles the <see cref="GraphReportsData.GraphReportProcessRequestEvent"/>
        /// </summary>
        /// <param name="graphData">The graph data.</param>
        private static void ProcessReportGraphs(GraphReportsData graphData)
        {
            // Processing is set before the generation is queued so callers see the request as in
            // progress right away.
            graphData.Processing = true;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(a =>
                {
                    BatchPrintGraphViewModel.GenerateReportGraphs(graphData);
                    return null;
                }), null);
        }

        /// <summary>
        /// Handles the <see cref="GraphReportsData.GraphReportProcessRequestEvent"/>
        /// </summary>
        /// <param name="graphData">The graph data.</param>
        private static void CancelReportGraphs(GraphReportsData graphData)
        {
            // Setting Cancelled only raises a flag; the work already queued is expected to check
            // it.
            graphData.Cancelled = true;
        }


        public static GraphReportsData GetGraphReportData(int reportId, List<int> caseIds, ReportNamesStruc reportDefinition,
            double imageWidth, double imageHeight, double imageDpi, List<(int caseId, int scenarioId, string scenarioLabel)> scenarios = null)
        {
            // Null is returned whenever there is nothing to print: no definition, no case list,
            // graphs turned off, no usable case ids, or no usable graph entries.
            if (reportDefinition == null || caseIds == null)
                return null;

            if (!reportDefinition.ShowGraphs)
                return null;

            // Maybe we can take care of this in the Case List at save so we dont have to do this lookup but there are scenarios/qualifiers
            // ... that we dont currently update the CL for so I didnt really want to pre-filter the case ids -> you can have graphs from scenario 2
            // ... and graphs for scenario 1 and nothing for case two and a lot of other permutations

            // Lets always build cases from the CaseList
            if (!caseIds.Any())
            {
                // We are not trusting that graph reports are always coming from the Case List.  Although this would be the best approach...
                // ...and I wanted to put this check in because I was worried about which CaseList had all of the scenarios and qualifiers in the multi-scenario...
                // .. case.  Turns out, the ClTableData on the CaseList will work fine.
                try
                {
                    if (scenarios is { Count: > 1 } && CaseListCl.Instance.multiScenCaseIds is { Count: > 0 })
                    {
                        caseIds = CaseListCl.Instance.multiScenCaseIds;
                    }
                    else
                    {
                        foreach (DataRow row in CaseListViewModel.Instance.ClTableData.Rows)
                        {
                            var caseId = CaseListDataUtilities.Instance.GetCaseIdByRow(row);

                            // Rows that resolve to a case id of zero or less are skipped.
                            if (caseId > 0)
                            {
                                caseIds.Add(caseId);
                            }
                        }
                    }
                }
                catch
                {

                    // Do nothing
                }

            }

            if (!caseIds.Any())
                return null;

            List<(int slotNumber, string graphLabel, int reportPosition)> graphs = new List<(int, string, int)>();
            foreach (var reportStructGraphse in reportDefinition.ReportGraphs)
            {
                // -1 = any graph; use graph name
                // else use slot number

                if (reportStructGraphse.SlotNumber < 0 && string.IsNullOrEmpty(reportStructGraphse.GraphName))
                    continue;

                graphs.Add((reportStructGraphse.SlotNumber, reportStructGraphse.GraphName, reportStructGraphse.reportPosition));
            }

            if (!graphs.Any())
                return null;

            return new GraphReportsData(reportId, caseIds, scenarios, graphs, ProcessReportGraphs, CancelReportGraphs, imageWidth, imageHeight, imageDpi);
        }

        private static bool OnCaseMonthlyHistoryChanged(object sender, PhdEventArgs<string> ea)
        {
            // Calls made off the UI thread are ignored rather than marshalled, so only
            // notifications raised on the UI thread update the graphs.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return false;
            }

            // Product dates are updated before the history and spaghetti data are refreshed, so
            // those redraw against the new dates.
            UpdateAllProdDates(CurrentCaseData);

            //Swap GWR spaghetti history data
            if (CurrentCaseData.IsNormalizedCurveCase)
            {
                LoadSpaghettiData(false);

                RefreshSpaghettiPlot();
            }

            UpdateMonthlyHistory();

            foreach (var graph in Graphs)
            {
                if (graph == null)
                    continue;

                if (graph.CanDrawReferenceLineIndicators)
                {
                    graph.DisplayProjections.DrawReferenceLineIndicators(!graph.DrawReferenceLineIndicators);
                }
            }

            return false;
        }

        private static bool OnCaseDailyHistoryChanged(object sender, PhdEventArgs<string> ea)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return false;
            }

            if (!Graphs.Any())
                return false;

            UpdateDailyHistory();

            return false;
        }

        private static bool OnCaseTestHistoryChanged(object sender, PhdEventArgs<string> ea)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return false;
            }

            if (!Graphs.Any())
                return false;

            UpdateTestData();

            return false;
        }

        private static bool OnEcoStartChanged(object sender, PhdEventArgs<string> ea)
        {
            // Phases already moved are tracked by UniqueKey so a product shown on several graphs
            // is moved and recalculated only once.
            var donePhases = new List<long>();

            foreach (GraphViewModel graph in Graphs)
            {
                if (graph.Products != null)
                {
                    foreach (var prod in graph.Products)
                    {
                        // we have to handle the eco start automatically when phases are not configured
                        // Patch fix: we have to do it across products
                        if (!prod.NotInPhaseConfiguration && prod.ProjectionStartDate != null &&
                            !donePhases.Contains(prod.UniqueKey) &&
                            prod.ProjectionStartDate.LinkType == Link_DatesEnum.Link_FProd &&
                            prod.ProjectionStartDate.LinkDate != CurrentCaseData.StartDate &&
                            prod.Segments.Count > 0)
                        {
                            prod.Segments[0].SetStartDate(CurrentCaseData.StartDate);
                            ProjectionChanged(prod);
                            donePhases.Add(prod.UniqueKey);
                        }
                    }
                }
            }

            return true;
        }


        private static bool OnCurrentThemeChanged(object sender, PhdEventArgs<string> ea)
        {
            foreach (GraphViewModel graph in Graphs)
            {
                graph.UpdateOnThemeChange();
            }

            return true;
        }


        private static void OnGraphContentPaneClosed(object sender, EventArgs e)
        {
            // Panes closing during shutdown are not processed one by one.
            if (ViewManager.ShuttingDown)
                return;

            // When all panes are closing, the next graph is not selected after each close.
            OnGraphTabClosed(sender as ContentPane, !ViewManager.ClosingAllPanes);
        }

        #endregion


        #region Methods --> Public (used by GraphManager) --> Event Handlers

        /// <summary>
        /// Called when the graph tab is selected.  We do not want OnGraphSelected called for all
        /// graph tab changes as we need to differentiate between a graph being selected and the Forecast
        /// or WalkModes form becoming active.  In the former we need to call OnGraphSelected and in the latter
        /// we do not.  The two contentPanes have a property named Key that we need to look at.
        /// </summary>
        /// Infragistics.Windows.DockManager | ContentPane
        /// <param name="contentPane"> The content pane. </param>
        public static void OnContentPaneActivated(ContentPane contentPane)
        {

            if (FormBeingDragged)
                return;

            // our buttons have custom aliases now; we need to find the contentPane they are carrying to
            // determine whether or not this is a graph alias
            if (contentPane != null && !(contentPane.Header is string))
            {
                contentPane = contentPane.GetAncestorByType<ContentPane>();
            }

            if (contentPane == null)
                return;

            if (!ViewManager.PanesInView.Any(x => x.Pane == contentPane))
                return;

            DockablePane dockablePane = ViewManager.PanesInView.FirstOrDefault(p => p.Pane == contentPane);
            // Activating a pane that is not a graph clears the active graph so the editor stops
            // showing graph scale.
            if (dockablePane?.AddedType != FormTypeEnum.Graph)
            {
                if (ActiveGraph != null)
                {
                    ActiveGraph = null;
                    Editor?.UpdateEditorOnScaleChange();
                }
                return;
            }

            GraphViewModel graph = GetGraphFromTabItem(contentPane);
            if (graph == null)
                return;

            //this function filters the graph-specific contentPanes only
            OnGraphSelected(graph);
        }

        /// <summary>
        /// Called when [graph tab visibility changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnGraphTabVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ContentPane contentPane = sender as ContentPane;
            if (contentPane == null)
                return;

            // Only the change to visible is handled; hiding a graph does nothing.
            if ((bool)e.NewValue == false)
                return;

            GraphViewModel graph = GetGraphFromTabItem(contentPane);
            if (graph == null)
                return;

            // Rebuild immediately if graph is dirty so flex chart instance is up-to-date.
            // ... this is important for scenario/qualifier and other mass refreshes
            if (ActiveGraph != graph && Graphs.Contains(graph))
            {
                graph.RebuildIfDirty(false, false);
                graph.RefreshGraphStartEnd();
            }

            // While a pane is being dragged, the graph is neither selected nor reset, and its
            // context menus are not added again.
            if (FormBeingDragged)
                return;

            // This part is in charge of Resetting graph state. This function is also called when the user moves
            // the graph tab to another dock section.

            // 1) our active graph is not null and we selected the active graph
            // 2) our active graph is this graph
            if (ActiveGraph == graph)
            {
                // simple check to see if we have closed the last graph
                // or if we are shutting down.  We should not call 
                // state init if this is the case
                ResetActiveGraphState(true);
            }

            // 1) active graph is null or we task switched
            // 2) active is not the active graph (task switching)
            else if (ActiveGraph == null || ActiveGraph != graph)
            {
                // just update the ActiveGraph
                OnGraphSelected(graph);
            }


            graph.AddFlexChartContextMenus();
        }

        /// <summary>
        /// Called when a tab is closed.  We do not want OnGraphSelected called for all
        /// graph tab changes as we need to differentiate between a graph being selected and the Forecast
        /// or WalkModes form becoming active.  In the former we need to call OnGraphSelected and in the latter
        /// we do not.  The two contentPanes have a property named Key that we need to look at.
        ///
        /// Now that we are no longer closing all Graph PropView Menu items from the MainMenu and we are using...
        /// ...the same method of removing graphs from the ViewManager (and not deleting the ContentPanes - thus
        /// ...preventing the PaneClosing order issue) we need to handle the graph shutdown in this OnGraphTabClosed
        /// function.
        /// </summary>
        /// Infragistics.Windows.DockManager | ContentPane
        /// <param name="contentPane">The event arguments.</param>
        /// <param name="selectNextGraph"></param>
        public static void OnGraphTabClosed(ContentPane contentPane, bool selectNextGraph)
        {
            GraphViewModel closedGraph = GetGraphFromTabItem(contentPane);
            if (closedGraph == null)
                return;

            // It may also be a consideration that we should not call this method unless the thing closing is a graph
            DetachGraphPane(contentPane);
            RemoveGraph(closedGraph);

            if (selectNextGraph)
            {
                if (ActiveGraph == closedGraph)
                    OnGraphSelected();

                // We cannot be in walk mode w/o a graph, we will set it back to forecast mode
                if (GraphMode == GraphModeEnum.Walk)
                    Editor.SetGraphMode(GraphModeEnum.Forecast);
            }
            else
            {
                if (Graphs.Any() == false && ActiveGraph != null)
                {
                    if (ViewManager.ShuttingDown)
                    {
                        // During shutdown the active graph is cleared instead of selecting
                        // another, so the next case load starts without a graph selected.
                        ActiveGraph = null;     // fail-safe, so manual notes can pick up on the first case load
                    }
                    else
                    {
                        OnGraphSelected();
                    }
                }
            }

            ForecastEditorViewModel.Instance.UpdateEditorOnScaleChange();
        }

        #endregion


        #region Methods --> Public, Event Handlers ==> (No Direct Callers)

        /// <summary>
        /// Called when the recompletion offset is changed.
        /// </summary>
        /// <param name="caseId">The case identifier.</param>
        public static void OnRecompletionOffsetChanged(int caseId)
        {
            // Cached base production dates are cleared so they are recomputed with the new offset.
            CurrentCaseData.AllBaseProdDates.Clear();

            DateTime projectionStartDate;
            int currentOffset;
            CurrentGraphClass.CurrentGraphClassInstance.RecompStartDateOffset(ActiveScenario, caseId, out projectionStartDate, out currentOffset);

            if (GraphUtil.DateIsValid(projectionStartDate) == false)
                return;

            // The offset is in days and is added to the recompletion start. For example, a start
            // of March 1 with an offset of 10 gives March 11.
            projectionStartDate = projectionStartDate.AddDays(currentOffset);

            UpdateRibbonProductStartDates(projectionStartDate);

            // EcoEngine is only told of the change for the currently open case.
            if (caseId == CurrentCaseId)
            {
                CaseEco.Instance.RecompletionOffsetChanged(caseId, projectionStartDate);
            }
        }

        private static void UpdateRibbonProductStartDates(DateTime newProjectionStartDate)
        {
            // NotifyEcoEngine is turned off for the loop and back on after it. An exception inside
            // the loop would leave it off.
            NotifyEcoEngine = false;    // This is done to indicate that changing the segment start date should not propagate to the EcoEngine. segment start date is an informational variable.
            foreach (RibbonForecastProduct ribbonProduct in RibbonProducts)
            {
                // Only time-based products have their first segment moved.
                if (ribbonProduct.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                {
                    if (ribbonProduct.Segments.Count > 0)
                    {
                        ribbonProduct.Segments[0].SetStartDate(newProjectionStartDate);
                        if (Editor?.SelectedSegmentEditor != null)
                        {
                            Editor.SelectedSegmentEditor.SaveChanges();
                        }
                    }
                }
            }
            NotifyEcoEngine = true;
        }

        /// <summary>
        /// Called when display qualifier is changed.
        /// </summary>
        /// <param name="ea">The <see cref="PhdEventArgs{T}"/> instance containing the event data.</param>
        private static void OnDisplayQualifierChanged(object sender, PhdEventArgs<string> ea)
        {
            if (ea.Data == null)
                return;

            if (!(ea.Data is QualifierStatusBarCl displayQualifier))
                return;

            ForecastEditorViewModel.Instance.AppStatusBarVMInitialized = true;

            // Any qualifier other than well information is treated as primary: segments from other
            // qualifiers are removed and primary projections are shown undimmed.
            if (displayQualifier.QualifierType != CorpQualifierTypeEnum.WellInformation)
            {
                if (Editor != null)
                {
                    Editor.PrimaryQualifierSelected = true;
                }

                foreach (var graph in Graphs)
                {
                    graph.RemoveNonSelectedQualifierSegments();
                    graph.FlexChartControl.PrimaryQualifierSelected = true;
                    graph.FlexChartControl.Refresh(false);
                    // new Primary qualifier drawing logic
                    if (graph.FlexChartControl != null)
                    {
                        foreach (var prod in graph.Products)
                            graph.FlexChartControl.DimPrimaryQualifierProjections(false, prod);
                    }
                }

                // The return skips the CaseChangesCanceled and CaseSaving resets at the end of the
                // method, so only the well-information path clears those flags.
                return;
            }
            else // wellInformation (cond1-3)
            {
                DrawDisplayQualifier(displayQualifier, null);

                if (Editor != null)
                {
                    // QualifierChanging is held true while the ribbon products are rebuilt, so
                    // handlers can tell this rebuild apart from a user edit.
                    QualifierChanging = true;
                    UpdateQualifierRibbonProducts(displayQualifier.QualifierId);
                    Editor.UpdateRibbonProductsList(Editor.SelectedProduct, !displayQualifier.IsPrimary);
                    QualifierChanging = false;
                }
            }

            CaseChangesCanceled = false;
            CaseSaving = false;
        }

        private static void OnReloadQualifier(object sender, PhdEventArgs<string> ea)
        {
            // Case data is reloaded first, then each graph is reinitialized, marked dirty and
            // forced to rebuild from the fresh data.
            CurrentCaseData.LoadCaseData(CurrentCaseId);
            foreach (var graph in Graphs)
            {
                graph.InitializeGraphData(graph.GraphId, graph.Label);
                graph.MakeDirty();
                graph.RebuildIfDirty(true, false);
            }
        }

        public static void DrawDisplayQualifier(QualifierStatusBarCl displayQualifier, GraphViewModel graphToUpdate)
        {
            if (Editor != null)
            {
                Editor.PrimaryQualifierSelected = displayQualifier.IsPrimary;
                if (Editor.PrimaryQualifierSelected == false)
                {
                    // A non-primary qualifier is opened in EcoEngine only for the time it takes to
                    // draw, then closed. A failure to open or close is logged but drawing still
                    // goes ahead.
                    if (CaseEco.Instance.OpenCase(CurrentCaseId, ActiveScenario, displayQualifier.QualifierId, false) == false)
                    {
                        Constants.LogCl.Instance.GraphLogError($"OnDisplayQualifierChanged OpenCase failed. EcoEngine error: {CaseEco.Instance.LastError}", true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
                    }
                }

                // A null graphToUpdate applies the qualifier to every graph; otherwise only to
                // that graph.
                if (graphToUpdate == null)
                {
                    foreach (var graph in Graphs)
                    {
                        graph.FlexChartControl.PrimaryQualifierSelected = Editor.PrimaryQualifierSelected;
                        graph.FlexChartControl.Refresh(false);
                        graph.AddDisplayQualifier(displayQualifier.QualifierId);
                    }
                }
                else
                {
                    graphToUpdate.FlexChartControl.PrimaryQualifierSelected = Editor.PrimaryQualifierSelected;
                    graphToUpdate.FlexChartControl.Refresh(false);
                    graphToUpdate.AddDisplayQualifier(displayQualifier.QualifierId);
                }

                if (Editor.PrimaryQualifierSelected == false)
                {
                    if (CaseEco.Instance.CloseCase(CurrentCaseId, ActiveScenario, displayQualifier.QualifierId) == false)
                    {
                        Constants.LogCl.Instance.GraphLogError($"OnDisplayQualifierChanged CloseCase failed. EcoEngine error: {CaseEco.Instance.LastError}", true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
                    }
                }
            }
        }

        #endregion

        #region Key/Mouse Callbacks For Action Keys/Trigger Keys Defined by Eco REACH (_addonaction.mdb)

        public static bool OnGraphKeyAction(string actionId, UIElement originalSource)
        {
            // No key action runs without an open case.
            if (CurrentCaseId <= 0) return false;

            // This first group of actions works without the graph core having focus. The save-case
            // pair only sets a flag and then falls through to the focused-graph actions.
            switch (actionId)
            {
                // note that there is also a Group associated with this action... the group is triggered first (before the key) if the graph core has focused
                case "OpenGraphProductsDropDownAction":
                    OpenGraphProductsDropDown();
                    return true;
                case "OpenGraphSegmentsDropDownAction":
                    OpenGraphSegmentsDropDown();
                    return true;
                case "OpenAddSegmentDropDownAction":
                    OpenAddSegmentDropDown();
                    return true;
                case "OpenSegmentTypeDropDownAction":
                    OpenSegmentTypeDropDown();
                    return true;
                case "ActivateForecastRibbonAction":
                    SelectForecastMode();
                    return true;
                case "SelectNextProductAction":
                    Editor.SelectNextProduct(false);
                    return true;
                case "SelectPrevGraphProduct":
                case "SelectPreviousProductAction":
                    Editor.SelectNextProduct(true);
                    return true;
                case "PreviousSaveCaseAction":
                case "NextSaveCaseAction":
                    // NextPreviousCaseAction is flagged only when there are unsaved changes.
                    if (IsDirty)
                    {
                        NextPreviousCaseAction = true;
                    }
                    break;

            }

            // The actions below edit, zoom or print the active graph, so they need the graph core
            // to have focus and not the forecast or walk-mode form.
            if (!GraphHasKeyboardFocus)
                return false;

            switch (actionId)
            {
                // IMPORTANT: Many of these need to check graph.UserInputEnabled
                // ... Leaving them unchecked can cause an infinite loop.  Example: Segment Menu Delete item cannot
                // ... be clicked and the infinite loop IMO has something to do with the focused segment on the RHS.
                case "DeleteCurrentSegmentAction":
                    DeleteCurrentSegment(originalSource);
                    return true;
                case "InertSegmentAction":
                    InsertSegment();
                    return true;
                case "LockEndDateAction":
                    LockEndDate();
                    return true;
                case "LinkToMajorPhaseAction":
                    LinkToMajorPhase();
                    return true;
                case "ForceExponentialProjectionLabel":
                    ForceExponentialProjection();
                    return true;
                case "ToggleConstDeclineLockAction":
                    ToggleConstDeclineLockIsChecked();
                    return true;
                case "ToggleBFactorModeAction":
                    OnToggleBFactorMode();
                    return true;
                case "TruncateSegmentAtEopAction":
                    TruncateSegmentAtEop();
                    return true;
                case "IncrementYLogCyclesAction":
                    IncrementDecrementYLogCycles(true);
                    return true;
                case "DecrementYLogCyclesAction":
                    IncrementDecrementYLogCycles(false);
                    return true;
                case "ZoomInGraphAction":
                    ZoomGraph(true, true, true);
                    return true;
                case "ZoomOutGraphAction":
                    ZoomGraph(false, true, true);
                    return true;
                case "ZoomInGraphXAxisAction":
                    ZoomGraph(true, true, false);
                    return true;
                case "ZoomOutGraphXAxisAction":
                    ZoomGraph(false, true, false);
                    return true;
                case "ZoomInGraphYAxisAction":
                    ZoomGraph(true, false, true);
                    return true;
                case "ZoomOutGraphYAxisAction":
                    ZoomGraph(false, false, true);
                    return true;
                case "ScrollZoomedGraphLeftAction":
                    ScrollZoomedGraph(Key.Left);
                    return true;
                case "ScrollZoomedGraphUpAction":
                    ScrollZoomedGraph(Key.Up);
                    return true;
                case "ScrollZoomedGraphRightAction":
                    ScrollZoomedGraph(Key.Right);
                    return true;
                case "ScrollZoomedGraphDownAction":
                    ScrollZoomedGraph(Key.Down);
                    return true;
                case "ToggleWalkModeAction":
                    ToggleWalkMode();
                    return true;
                case "SelectPreviousSegmentAction":
                    if (Editor.SelectPrecedingSegmentCommand.CanExecute(null))
                    {
                        Editor.SelectPrecedingSegmentCommand.Execute(null);
                        return true;
                    }

                    // Returning false when the command cannot run leaves the key free for other
                    // handlers.
                    return false;
                case "SelectNextSegmentAction":
                    if (Editor.SelectNextSegmentCommand.CanExecute(null))
                    {
                        Editor.SelectNextSegmentCommand.Execute(null);
                        return true;
                    }

                    return false;
                case "PrintGraphAction":
                    PrintGraph();
                    return true;
                case "PrintGraphToClipboardAction":
                    PrintGraphToClipboard();
                    return true;
                case "AddGraphNoteAction":
                    AddNote();
                    return true;
                case "OpenGraphPropertiesAction":
                    OpenGraphPropertiesDialog(GraphPropertiesViewModelId.SelectProducts);
                    return true;
                default:
                    return false;
            }
        }

        private static void OnGraphKeyDown(object sender, KeyEventArgs e)
        {
            // If the graph does not have focus, then do not handle the action.  This prevents the action to be also handled by
            // another active graph and make a case change twice in same case (once for itself and once for that other graph).
            if (!GraphHasKeyboardFocus)
            {
                return;
            }

            if (PHDWinWPFHelper.AltKeyIsDown)
            {
                return;
            }

            if (IgnoreKeyDownOnElement(e.OriginalSource))
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Escape:

                    // Escape undoes one step at a time: beta bend first, then cull or multi-point,
                    // then segment hot points, then zoom mode.
                    if (ActiveGraph.BetaBendMode)
                    {
                        ActiveGraph.BetaBend.RedrawHotPoints();
                        BetaBendModeEnabled = false;
                        e.Handled = true;
                        return;
                    }

                    if (ActiveGraph.GraphState != GraphStateEnum.Normal)
                    {
                        // a little sloppy amidst our sexy code.  Two conditions results in a cancellation of a filled/starting multi-point.
                        // Two conditions in three out of three states (maybe) results in 6 different behaviors.  Its moot really
                        // ... not having multi point (checking .Count > 0) was a bug with no consequence
                        int keyToCheck = ActiveGraph.GraphState == GraphStateEnum.CullDataMode ? 2 : 1;

                        if (ActiveGraph.CullMultiPointData.CullDataList.Count <= keyToCheck)
                        {
                            ActiveGraph.CullOrMultiPointModeOff(false);
                            e.Handled = true;
                        }
                        else
                        {
                            ActiveGraph.CullOrMultiPointModeOn(ActiveGraph.GraphState);
                            e.Handled = true;
                        }

                        return;
                    }

                    // Illuminate any hot points if we have a segment
                    if (Editor.SelectedSegment != null)
                    {
                        switch (Editor.SelectedSegmentType)
                        {
                            case Projection_TypesEnum.Proj_ProjSched:
                                if (ActiveGraph != null)
                                {
                                    if (!ActiveGraph.ZoomMode)
                                    {
                                        DrawSegmentHotPoints();
                                        e.Handled = true;
                                        return;
                                    }
                                }

                                break;
                            case Projection_TypesEnum.Proj_DeckProjection:
                                Editor.SelectedSegment.SelectedDeck = null;
                                ActiveGraph.UpdateFlexChartSelection();
                                DrawSegmentHotPoints();
                                e.Handled = true;
                                return;
                        }
                    }

                    // no segment had hotpoints, check for zoomMode
                    if (ActiveGraph.GraphState == GraphStateEnum.Normal && Editor.InZoomMode)
                    {
                        Editor.ToggleZoomMode();
                        e.Handled = true;
                        return;
                    }

                    break;
                // Used for zoom handling in the graph area
                case Key.Left:
                case Key.Right:
                case Key.Down:
                case Key.Up:
                    OnArrowKeyAction(e.Key);
                    e.Handled = true;
                    break;
            }
        }

        private static void OnGraphKeyUp(object sender, KeyEventArgs e)
        {
            // disable the speed when the key is released; we need to count key's pressed so we dont accidentally
            // clear it if they are pressing keys simultaneously... this should be fool-proof based on current testing
            _arrowKeyActionCount = 0;

            if (!GraphHasKeyboardFocus)
                return;

            if (PHDWinWPFHelper.AltKeyIsDown || PHDWinWPFHelper.ControlKeyIsDown)
            {
                return;
            }

            if (IgnoreKeyDownOnElement(e.OriginalSource))
            {
                return;
            }


            //The user was able to snap a product to the tabular data when the graph was in walkmode.
            //This was not suppose to happen so added this code to prevent it from happening. Caused by actions getting shown during walkmode.
            if ((ActiveGraph != null) && (ActiveGraph.GraphMode == GraphModeEnum.Walk))
            {
                return;
            }


            switch (e.Key)
            {
                // the arrow keys will be used to control the zoom, the arrow keys will be used to control the zoom depending on the ZoomMode.
                //  Zoom Mode = All; then the graph will be zoomed in both the Linear and Log axis, both axises will be effected by the zoom.
                //  Zoom Mode = XAxis; only the Linear axis will be zoomed in.
                //  Zoom Mode = YAxis; only the (Linear) Log Axis will be zoomed in.
                //  Zoom Mode = Other; the graph will be left in its current state when an arrow key is pressed.
                case Key.Left:
                case Key.Right:
                case Key.Down:
                case Key.Up:
                    // The end of the arrow action is deferred through the dispatcher so it runs
                    // after the key-up event finishes. It reads e.Key when it runs, after the
                    // handler has returned.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new DispatcherOperationCallback(a =>
                        {
                            OnArrowKeyActionCompleted(e.Key);
                            return null;
                        }), null);
                    e.Handled = true;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Queries whether the graph "core" has focus - a graph will be active even when the forecast or walkmode dialog has focus
        /// It is important to use this flag when processing action Keys that are referenced globally in the eco_addaction.mdb
        /// If we can verify that the graph active pane is the one having focus, then we should be in "The call stack pattern/ behaviour we are looking for".
        /// We can decide to be more specific on the internal graph behaviour is needed.
        /// </summary>
        public static bool GraphHasKeyboardFocus
        {
            get
            {
                // The graph counts as having keyboard focus only while its own content pane is the
                // active pane. It does not have it when only the forecast or walk-mode form is
                // active.
                return (ActiveGraph != null && ActiveGraph.WindowContentPane != null && ActiveGraph.WindowContentPane.IsActivePane);
            }
        }

    }
}
