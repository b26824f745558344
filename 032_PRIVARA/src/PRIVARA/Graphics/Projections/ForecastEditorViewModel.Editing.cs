using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using static PRIVARA.Constants.Extensions;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.Projections
{
    public partial class ForecastEditorViewModel : PhdBaseViewModel
    {
        public void UpdateEurLabel(bool canLockToEUR)
        {
            if (canLockToEUR)
            {
                EurFlagLabel = CreateEurLabel();
            }
            else
            {
                EurFlagLabel = Properties.Resources.CannotLockNoOverlap;
            }
        }

        /// <summary>
        /// Get the major phase id of the current case.
        /// </summary>
        public int CurrentCaseMajorPhaseId
        {
            get
            {
                try
                {
                    // If reading the major phase id throws, the error is logged and 0 is returned
                    // instead of letting the property getter fail.
                    return GraphManager.MajorPhaseProductId;
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GraphLogError(ex);
                }

                return 0;
            }
        }

        /// <summary>
        /// Indicates whether or not the currently selected segment in the forecast editor is the last segment
        /// </summary>
        private bool SelectedSegmentIsLastSegment => Segments.Any() && SelectedSegmentIndex == Segments.Count - 1;

        public bool EurFlagChanged { get; set; }

        /// <summary>
        /// Load the segment type.
        /// </summary>
        private void LoadSegmentType()
        {
            UpdateChangeSegmentTypesList();
        }

        /// <summary>
        /// Update the segment editor when a scale change occurs.
        /// </summary>
        public void UpdateEditorOnScaleChange()
        {
            var segmentEditor = SelectedSegmentEditor;
            if (segmentEditor != null)
            {
                segmentEditor.UpdateScaledValues();
            }

            // Volumes are not recalculated while the case is switching or while all panes are
            // closing.
            if (GraphManager.Editor != null && !GraphManager.CaseChangingToNewCase && !ViewManager.ClosingAllPanes)
            {
                GraphManager.Editor.UpdateVolumes();
            }

            UpdateProjectionsCaption();
        }

        /// <summary>
        /// Update the projections caption.
        /// </summary>
        private void UpdateProjectionsCaption()
        {
            if (SelectedProduct == null)
            {
                return;
            }

            var unitStr = GraphManager.GetUnitString(SelectedProduct, GraphManager.ActiveGraph);
            string newStr;

            var graphProductViewModel = SelectedProduct as GraphProductViewModel;
            if (graphProductViewModel != null)
            {
                // Products outside the phase configuration, or non-base products, show their own
                // label. The rest show the segment group caption.
                if (graphProductViewModel.NotInPhaseConfiguration || graphProductViewModel.IsNonBaseProduct)
                {
                    newStr = graphProductViewModel.Label.Trim() + " ";
                }
                else
                {
                    newStr = UIResources.SegmentGroup + " - ";
                }
            }
            else
            {
                if (SelectedProduct.IsNonBaseProduct)
                {
                    newStr = graphProductViewModel.Label.Trim() + " ";
                }
                else
                {
                    newStr = UIResources.SegmentGroup + " - ";
                }
            }

            switch (SelectedSegmentEditorType)
            {
                case ProjectionSegmentEditorType.Default:
                    {
                        newStr = newStr + GraphUtil.TypecurveToString(SelectedSegmentType);
                        break;
                    }
                case ProjectionSegmentEditorType.FormulaBox:
                    {
                        newStr = newStr + GraphUtil.TypecurveToString(Projection_TypesEnum.Proj_Formula);
                        break;
                    }
                case ProjectionSegmentEditorType.ProjSegment:
                    {
                        newStr = newStr + GraphUtil.TypecurveToString(Projection_TypesEnum.Proj_ProjSched);
                        break;
                    }
                case ProjectionSegmentEditorType.DeckSegment:
                    {
                        newStr = newStr + GraphUtil.TypecurveToString(Projection_TypesEnum.Proj_DeckProjection);
                        break;
                    }
            }

            // With no segment type the type text is empty, so the unit is appended without a
            // leading space.
            if (SelectedSegmentType == Projection_TypesEnum.None)
            {
                if (!string.IsNullOrEmpty(unitStr))
                {
                    newStr = newStr + "(" + unitStr + ")";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(unitStr))
                {
                    newStr = newStr + " (" + unitStr + ")";
                }
            }

            ProjectionsCaption = newStr;
        }

        /// <summary>
        /// Change the segment type
        /// </summary>
        /// <param name="newSegmentType">The new segment type</param>
        /// <returns>True if the segment type was changed.  Otherwise, false.</returns>
        private bool ChangeCurrentSegmentType(Projection_TypesEnum newSegmentType)
        {
            if (newSegmentType == Projection_TypesEnum.None)
            {
                return false;
            }

            if (SelectedProduct == null || SelectedSegment == null)
            {
                return false;
            }

            bool segmentWasChanged = false;

            try
            {
                // The cursor is set here and restored in finally, so it is reset even when the
                // type change throws.
                MouseManager.SetCursor();

                SegmentViewModel prevSegment = null;
                var currentEditor = SelectedSegmentEditor;
                if (currentEditor != null)
                {
                    prevSegment = currentEditor.Segment;
                    // The old editor is detached from its segment before the segment is replaced,
                    // so it does not keep writing to the old segment.
                    currentEditor.ClearSegmentData();
                }

                // Editor saves stay suspended while the list is rebuilt. The finally block always
                // lifts the suspension.
                SuspendEditorSaves(true);

                // A null result means the type could not be changed. In that case nothing else is
                // updated, and the method returns false.
                var newSegment = GraphUtil.ChangeSegmentType(prevSegment, newSegmentType);
                if (newSegment != null)
                {
                    segmentWasChanged = true;

                    GraphManager.UpdateProductInfoDates(SelectedProduct);
                    UpdateSegmentsList();
                    SelectedSegment = newSegment;

                    // Marks initialization as in progress while the new segment is pushed into the
                    // engine and the graphs. It is cleared in finally.
                    _initializingData = true;
                    GraphManager.IsDirty = true;

                    UpdateProjectionsInEcoEngine();

                    if (newSegment.IsSegmentOnGraph && LockPoints)
                    {
                        // Locks the new segment's mid point only when it is drawn on the graph and
                        // point locking is on.
                        SegmentUtils.LockDown(newSegment.GraphProduct, HotEventTypeEnum.MidProjectionPt, newSegment.SegmentIndex);
                    }
                    // Cached segment values are cleared before the graphs resync, so they do not
                    // read values from the old segment type.
                    CacheSegmentValues.ClearCachedSegmentValues();
                    SynchGraphsWithSegmentListChanges();
                    GraphManager.OnSegmentChanged(newSegment, false);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex.ExceptionInfo(true));
            }
            finally
            {
                SuspendEditorSaves(false);
                _initializingData = false;

                MouseManager.SetCursor(false);
            }

            return segmentWasChanged;
        }

        /// <summary>
        /// Gets a product with the specified id from the Products property
        /// whose SupportsSegmentEditing property is true
        /// </summary>
        /// <param name="productId">The Id of the product we're looking for.</param>
        /// <returns>ForecastProductViewModel</returns>
        private ForecastProductViewModel GetForecastData(int productId)
        {
            return Products.FirstOrDefault(p => p.SupportsSegmentEditing &&
                p.ProductId == productId);
        }

        /// <summary>
        /// Gets the major phase product from the Products property
        /// whose SupportsSegmentEditing property is true
        /// </summary>
        /// <returns>ForecastProductViewModel</returns>
        public ForecastProductViewModel GetMajorPhaseForecastData()
        {
            return Products.FirstOrDefault(p => p.SupportsSegmentEditing &&
                p.ProductId == CurrentCaseCl.Instance.ModelPhaseConfig.MajorPhaseId);
        }

        /// <summary>
        /// Initialize the data in this view model.
        /// </summary>
        public void Initialize()
        {
            _autofitOptions = null;

            CaseSelected = GraphManager.CurrentCaseId > 0;
            if (CaseSelected == false)
            {
                return;
            }

            OnGraphSelected();
            if (GraphManager.IsGraphTabActive)
            {
                SetGraphMode(GraphModeEnum.Forecast);
            }
            else
            {
                SetGraphMode(GraphModeEnum.Normal);
            }
        }

        /// <summary>
        /// Update the ribbon product list
        /// </summary>
        /// <param name="selectedProduct">The product do select.</param>
        public void UpdateRibbonProductsList(ForecastProductViewModel selectedProduct = null, bool reloadAll = false, bool forceUpdate = false)
        {
            if (GraphManager.SkipRibbonProductsListUpdate && !forceUpdate)
            {
                return;
            }
            try
            {
                GraphManager.UpdatingRibbonProductsList = true;

                // The key of the product selected before the list is cleared is stored, with -1
                // when there was none, so that product can be reselected afterwards.
                long previousSelectedProductKey = SelectedProduct == null ? -1 : SelectedProduct.GetUniqueProductKey();

                Products.Clear();

                if (SelectedGraph != null)
                {
                    foreach (GraphProductViewModel product in SelectedGraph.Products)
                    {
                        if (reloadAll)
                        {
                            // With reloadAll, each graph product is replaced by the ribbon product
                            // that has the same id. Graph products with no ribbon match are
                            // dropped.
                            var updatedList = GraphManager.RibbonProducts.FirstOrDefault(p => p.ProductId == product.ProductId);
                            if(updatedList != null)
                            {
                                if (updatedList.GetUniqueProductKey() == GraphManager.LockedProductUniqueKey)
                                {
                                    updatedList.ProductPinIsChecked = true;
                                }

                                var tempList = updatedList;
                                ValidateStreamCategoryId(ref tempList);

                                Products.Add(updatedList);
                            }
                        }
                        else
                        {
                            if (product.GetUniqueProductKey() == GraphManager.LockedProductUniqueKey)
                            {
                                product.ProductPinIsChecked = true;
                            }

                            Products.Add(product);
                        }
                    }
                }

                var addedNonPhaseProducts = false;
                foreach (var product in GraphManager.RibbonProducts)
                {
                    // Ribbon products not already listed are appended after the graph products. A
                    // single separator goes before them, and only when the list already has
                    // entries.
                    if (Products.All(p => p.ProductId != product.ProductId))
                    {
                        if (addedNonPhaseProducts == false)
                        {
                            if (Products.Any())
                            {
                                Products.Add(new RibbonProductSeparator());
                            }
                            addedNonPhaseProducts = true;
                        }

                        var tempProduct = product;
                        ValidateStreamCategoryId(ref tempProduct);

                        if (tempProduct.GetUniqueProductKey() == GraphManager.LockedProductUniqueKey)
                        {
                            tempProduct.ProductPinIsChecked = true;
                        }

                        Products.Add(tempProduct);
                    }
                }

                // An empty list leaves SelectedProduct as it was.
                if (Products.Any() == false)
                {
                    return;
                }

                // Set the selected product.
                if (selectedProduct != null)
                {
                    SetSelectedProduct(selectedProduct);
                    return;
                }

                var newSelectedProduct = Products.FirstOrDefault(p => p.GetUniqueProductKey() == previousSelectedProductKey);

                if (GraphManager.OpeningGraph && newSelectedProduct != null)
                {
                    SetSelectedProduct(newSelectedProduct);
                    return;
                }

                var productPinned = Products.FirstOrDefault(p => p.GetUniqueProductKey() == GraphManager.LockedProductUniqueKey);
                if (productPinned != null)
                {
                    SetSelectedProduct(productPinned);
                    return;
                }

                //Set selected product as Major Phase.
                ForecastProductViewModel product1 = GetMajorPhaseForecastData();
                if (product1 != null)
                {
                    SetSelectedProduct(product1);
                    return;
                }

                SetSelectedProduct(Products.First());
            }
            finally
            {
                // The updating flag is cleared on every path, including the early returns above.
                GraphManager.UpdatingRibbonProductsList = false;
            }
        }

        /// <summary>
        /// Sets the SelectedProduct property to the specified product
        /// </summary>
        /// <param name="selectedProduct">The newly selected forecast product.</param>
        public void SetSelectedProduct(ForecastProductViewModel selectedProduct)
        {
            // When the same product is chosen again while products are locked, nothing happens, so
            // the cached deck and segment indexes are kept.
            if (SelectedProduct == selectedProduct && SelectedProduct != null && GraphManager.IsProductLocked)
            {
                return;
            }

            // Cached deck and segment indexes are kept while a qualifier or case update is in
            // progress, and reset to 0 otherwise.
            if (GraphManager.QualifierChanging == false && GraphManager.CaseUpdating == false)
            {
                GraphManager.CachedDeckIndex = 0;
                GraphManager.CachedSegmentIndex = 0;
            }

            // A null argument falls back to the pinned product, then the major phase product, then
            // the first product. With an empty list the selection is left unchanged.
            if (selectedProduct == null)
            {
                ForecastProductViewModel pinnedProduct = Products.FirstOrDefault(p => p.GetUniqueProductKey() == GraphManager.LockedProductUniqueKey);
                if (pinnedProduct != null)
                {
                    SelectedProduct = pinnedProduct;
                }
                else
                {
                    ForecastProductViewModel forecastData = GetMajorPhaseForecastData();
                    if (forecastData != null)
                    {
                        SelectedProduct = forecastData;
                    }
                    else
                    {
                        if (Products.Any())
                        {
                            SelectedProduct = Products.First();
                        }
                    }
                }
            }
            else
            {
                SelectedProduct = selectedProduct;
            }

            // After a save or a cancel the chart's reference line selection is restored, but only
            // when the stored value is a defined ReferenceLineType.
            if (GraphManager.CaseSaving || GraphManager.CaseChangesCanceled)
            {
                if (GraphManager.ActiveGraph != null && GraphManager.SelectedReferenceLine >= 0 && Enum.IsDefined(typeof(ReferenceLineType), GraphManager.SelectedReferenceLine))
                {
                    GraphManager.ActiveGraph.FlexChartControl.SelectReferenceLine((ReferenceLineType)GraphManager.SelectedReferenceLine);
                }
            }
        }

        /// <summary>
        /// Validates the StreamCategoryId property. We need to ensure that the value is set to gas category
        /// when a null entry is present in the ribbon product list.
        /// </summary>
        /// <param name="matchingProduct">The product that we want to validate.</param>
        private void ValidateStreamCategoryId(ref RibbonForecastProduct matchingProduct)
        {
            if (matchingProduct == null)
            {
                return;
            }

            // A category of -1 together with a stream id of 0 is normalized to category 0.
            if (matchingProduct.StreamCategoryId == -1 && matchingProduct.StreamId == 0)
            {
                matchingProduct.StreamCategoryId = 0;
            }
        }

        /// <summary>
        /// Clear all the segment
        /// </summary>
        private void ClearSegments()
        {
            foreach (var segment in Segments)
            {
                if (segment.IsInitialized)
                {
                    segment.ClearSegmentData();
                }
            }
            if (Segments.Any())
            {
                // Editors are kept for reuse by GetNewEditor instead of being discarded.
                _cachedEditors.AddRange(Segments.ToList());
            }

            Segments.Clear();
        }

        /// <summary>
        /// Update the segments list.
        /// </summary>
        public void UpdateSegmentsList()
        {
            // The index is saved before clearing so the same position can be reselected after the
            // rebuild.
            var selectedIndex = SelectedSegmentIndex;

            // The selection is cleared first so that nothing stays bound to editors that are about
            // to be recycled.
            SelectedSegment = null;
            ClearSegments();

            if (SelectedProduct != null && SelectedProduct.Segments != null)
            {
                foreach (var segment in SelectedProduct.Segments)
                {
                    var newEditor = GetNewEditor(segment);
                    if (newEditor != null)
                    {
                        Segments.Add(newEditor);
                    }
                }

                // An index that is out of range, including -1, falls back to the last segment.
                // With no segments it becomes -1.
                if (selectedIndex < 0 || selectedIndex >= Segments.Count)
                {
                    selectedIndex = Segments.Count - 1;
                }

                SelectedSegmentIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Processing that needs to occur when the list of segments has been reloaded.
        /// </summary>
        public void OnSegmentsListReloaded(ForecastProductViewModel product)
        {
            if (product == null)
            {
                return;
            }

            // Verify that the new product is really selected
            if (product.ProductId != SelectedProduct.ProductId)
            {
                return;
            }

            // A different count or a changed segment type means the editors no longer match and
            // must be rebuilt. Otherwise each editor is only reloaded with its matching segment.
            if (Segments.Count != SelectedProduct.Segments.Count)
            {
                UpdateSegmentsList();
                return;
            }

            for (int i = 0; i < Segments.Count; i++)
            {
                if (Segments[i].Segment == null ||
                    Segments[i].Segment.SegmentType != SelectedProduct.Segments[i].SegmentType)
                {
                    UpdateSegmentsList();
                    return;
                }
            }

            for (var i = 0; i < Segments.Count; i++)
            {
                Segments[i].InitializeSegmentData(SelectedProduct.Segments[i]);
            }
        }

        /// <summary>
        /// Gets an editor object for the given segment type
        /// </summary>
        /// <param name="segment">The segment</param>
        /// <returns>A new editor</returns>
        /// <remarks>
        /// This routine instantiates an editor based on the current segment type but should not set up an initial
        /// segment.  It's very important for the editors to have no segment associated with them when they are created.
        /// </remarks>
        private ISegmentEditor GetNewEditor(SegmentViewModel segment)
        {
            // Segments that are null or have type None get no editor and are left out of the list.
            if (segment == null || segment.SegmentType == Projection_TypesEnum.None)
            {
                return null;
            }

            var editorType = GetEditorTypeFromSegmentType(segment.SegmentType);
            // A cached editor of the same kind is reused, removed from the cache, and given the
            // new segment.
            var editor = _cachedEditors.FirstOrDefault(e => e.EditorType == editorType);
            if (editor != null)
            {
                _cachedEditors.Remove(editor);
                editor.InitializeSegmentData(segment);
                return editor;
            }

            // Create a new segment editor
            switch (editorType)
            {
                case ProjectionSegmentEditorType.Default:
                    editor = new SegmentEditorViewModel(segment);
                    break;
                case ProjectionSegmentEditorType.ProjSegment:
                    editor = new ScheduledSegmentEditorViewModel(segment);
                    break;
                case ProjectionSegmentEditorType.DeckSegment:
                    editor = new DeckSegmentEditorViewModel(segment);
                    break;
                case ProjectionSegmentEditorType.FormulaBox:
                    editor = new FormulaSegmentEditorViewModel(segment);
                    break;
            }

            return editor;
        }

        /// <summary>
        /// Gets the EditorType for the specified SegmentType
        /// </summary>
        /// <param name="segmentType">The segment type to convert</param>
        /// <returns>ProjectionSegmentEditorType</returns>
        private ProjectionSegmentEditorType GetEditorTypeFromSegmentType(Projection_TypesEnum segmentType)
        {
            switch (segmentType)
            {
                    // Every parametric decline type shares the default editor.
                    case Projection_TypesEnum.Proj_ARPS:
                    case Projection_TypesEnum.Proj_SEDM:
                    case Projection_TypesEnum.Proj_LinCum:
                    case Projection_TypesEnum.Proj_LogCum:
                    case Projection_TypesEnum.Proj_MatBal:
                    case Projection_TypesEnum.Proj_LinTim:
                        return ProjectionSegmentEditorType.Default;
                    case Projection_TypesEnum.Proj_ProjSched:
                        return ProjectionSegmentEditorType.ProjSegment;
                    case Projection_TypesEnum.Proj_DeckProjection:
                        return ProjectionSegmentEditorType.DeckSegment;
                    case Projection_TypesEnum.Proj_Formula:
                        return ProjectionSegmentEditorType.FormulaBox;
                    default:
                        return ProjectionSegmentEditorType.None;
            }
        }

        /// <summary>
        /// Extend the production curve to the major phase formation month.
        /// </summary>
        /// <returns>If this is true, then the extension was successful.  Otherwise, it was not.</returns>
        public bool UpdateEndDateAndQf()
        {
            if (SelectedProduct == null)
            {
                return false;
            }

            // Fails when the case has no production dates for the major phase; the extension
            // target is always the major phase formation date, whichever product is selected.
            if (GraphManager.GetProdDates(GraphManager.CurrentCaseData, SelectedProduct.ScenarioId,
                    0, GraphManager.MajorPhaseProductId, false, out ProdDates prodDates) == false)
            {
                return false;
            }

            if (GraphUtil.DateIsValid(prodDates.maxFormDate) == false || SelectedSegment == null)
            {
                return false;
            }
            
            List<SegmentViewModel> segmentsToRemove =  new List<SegmentViewModel>();

            var eurPoint = false;
            foreach (SegmentViewModel segment in SelectedProduct.Segments)
            {
                // The segment whose date range contains the formation date becomes the one to
                // extend. The lower bound is exclusive and the upper bound inclusive, so a
                // formation date equal to a segment start matches the previous segment.
                if (prodDates.maxFormDate > segment.SegmentDate && prodDates.maxFormDate <= segment.SegmentEnd)
                {
                    // Use this segment to update the end date and qf
                    SelectedSegment = segment;
                    eurPoint = true;
                }
                else
                {
                    // Save the segments to remove.  We we don't want to delete them here since this will destroy the 
                    // collection that this for each is using.
                    if (eurPoint)
                    {
                        segmentsToRemove.Add(segment);
                    }
                }
            }

            // When no segment matches, SelectedSegment keeps its earlier value, and that segment
            // is extended instead.
            switch (SelectedSegment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ProjSched:
                    if (!SelectedSegment.ScheduledSegmentList.Any())
                    {
                        break;
                    }

                    var lastScheduledPoint = SelectedSegment.ScheduledSegmentList.Last();
                    // Dates are compared at month resolution by moving the formation date to the
                    // first of its month.
                    var formDate = new DateTime(prodDates.maxFormDate.Year, prodDates.maxFormDate.Month, 1);
                    // Whole-month difference, for example a last point in 2020-11 and a formation
                    // month of 2021-02 give (1 * 12) + (2 - 11) = 3 months.
                    int monthsToAdd = ((formDate.Year - lastScheduledPoint.ProductDate.Year) * 12) + 
                                      (formDate.Month - lastScheduledPoint.ProductDate.Month);

                    // Positive means new monthly points are appended, each copying the last
                    // point's value. Negative means trailing points are removed. Zero changes
                    // nothing and skips the save.
                    if (monthsToAdd > 0)
                    {
                        // Editor saves are held off while points are added one by one, so the
                        // editors do not react to every single add. The segment is then saved once
                        // afterwards.
                        SuspendEditorSaves(true);

                        var lastDate = lastScheduledPoint.ProductDate;
                        for (int i = 0; i < monthsToAdd; i++)
                        {
                            lastDate = lastDate.AddMonths(1);
                            var segStruc = new GraphSchedSegmentInfoStruc();
                            segStruc.Clear();
                            segStruc.ProdDate = lastDate;
                            segStruc.ProductValue = lastScheduledPoint.ProductValue;
                            segStruc.MonthOffset = 0;
                            segStruc.Status = RecordStatus.Insert;
                            SelectedSegment.AddScheduledSegment(segStruc);
                        }

                        SuspendEditorSaves(false);

                        SelectedSegment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
                    }
                    else if (monthsToAdd < 0)
                    {
                        SuspendEditorSaves(true);

                        var numberToRemove = Math.Abs(monthsToAdd);
                        for (int i = 0; i < numberToRemove; i++)
                        {
                            // Always removes the current last point, so the list shrinks from the
                            // end. It assumes the list holds at least as many points as are being
                            // removed.
                            SelectedSegment.DeleteScheduledSegment(SelectedSegment.ScheduledSegmentList.Last());
                        }

                        SuspendEditorSaves(false);

                        SelectedSegment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
                    }
                            
                    break;
                case Projection_TypesEnum.Proj_DeckProjection:
                    if (!SelectedSegment.DeckProjectionList.Any())
                    {
                        break;
                    }

                    var lastDeck = SelectedSegment.DeckProjectionList.Last();
                    var uploadFormDate = new DateTime(prodDates.maxFormDate.Year, prodDates.maxFormDate.Month, 1);
                    int monthOffset = ((uploadFormDate.Year - lastDeck.StartDate.Year) * 12) +
                                      (uploadFormDate.Month - lastDeck.StartDate.Month);
                    // A formation date that is not on the first of the month reaches into that
                    // month, so the offset is rounded up by one month.
                    if (prodDates.maxFormDate != uploadFormDate)
                    {
                        monthOffset++;
                    }

                    // A negative offset means the formation date falls before the last deck's
                    // start. The offset is then left unchanged.
                    if (monthOffset >= 0)
                    {
                        lastDeck.MonthOffset = monthOffset;
                    }
                    break;
                default:
                    //Update the cumulative value of the segment end:
                    //Need to call getcumvdate instead of rtcumq b/c segments decline. Need
                    //end value along the decline line
                    if (ProjectionBasis == ProjectionBasisEnum.CumBased &&
                        CaseEco.Instance.GetCumVDate(SelectedProduct.CaseId, SelectedProduct.ScenarioId, 0, CurrentCaseMajorPhaseId, prodDates.maxFormDate, Precedence.Case, out double begCumV))
                    {
                        SelectedSegment.EndCum = begCumV;
                    }

                    double endQ = 0.0;
                    bool calcSuccess = false;
                    // The end rate formula depends on the segment type. Cum-based types solve from
                    // the cum range, and the others use the Arps rate at the formation date.
                    switch (SelectedSegmentType)
                    {
                        case Projection_TypesEnum.Proj_LinCum:
                            calcSuccess = ParametricFunctions.GetLinCumQf(SelectedSegment.BegQ, SelectedSegment.BegCum, SelectedSegment.EndCum, SelectedSegment.Decline, ref endQ);
                            break;

                        case Projection_TypesEnum.Proj_LogCum:
                            calcSuccess = ParametricFunctions.GetLogCumQf(SelectedSegment.BegQ, SelectedSegment.BegCum, SelectedSegment.EndCum, SelectedSegment.Decline, ref endQ);
                            break;

                        default:
                            calcSuccess = ParametricFunctions.GetArpsQt(prodDates.maxFormDate, SelectedSegment.SegmentDate, SelectedSegment.BegQ, SelectedSegment.Decline, SelectedSegment.BFactor, SelectedSegment.MinDecline, ref endQ);
                            break;
                    }

                    if (calcSuccess)
                    {
                        SelectedSegment.EndQ = endQ;
                        if (ProjectionBasis == ProjectionBasisEnum.CumBased)
                        {
                            SelectedSegment.SetSegmentCums(SelectedSegment.BegCum, SelectedSegment.EndCum);
                        }
                        else
                        {
                            SelectedSegment.SetSegmentDates(SelectedSegment.SegmentDate, prodDates.maxFormDate);
                        }
                        SelectedSegment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
                    }
                    else
                    {
                        // A failed rate calculation returns before the trailing segments are
                        // deleted and before the list is rebuilt.
                        return false;
                    }

                    break;
            }

            // Deleting happens only after the loop over SelectedProduct.Segments, because removing
            // items while enumerating would invalidate that loop.
            foreach (var seg in segmentsToRemove)
            {
                seg.Delete();
            }

            // Editors are rebuilt because segments were deleted and the selected segment's values
            // changed.
            UpdateSegmentsList();
            return true;
        }

        public void SelectNextProduct(bool reverse)
        {
            var newProduct = GetNextProduct(SelectedProduct, reverse);
            if (newProduct == null)
            {
                return;
            }

            if (newProduct is RibbonProductSeparator)
            {
                // Skips over a separator. Consecutive separators are not expected, because only
                // one is ever added.
                newProduct = GetNextProduct(newProduct, reverse);
                if (newProduct == null)
                {
                    return;
                }
            }
            SelectedProduct = newProduct;
        }

        private ForecastProductViewModel GetNextProduct(ForecastProductViewModel currentProduct, bool reverse)
        {
            if (currentProduct == null)
            {
                return null;
            }

            var currentIndex = Products.IndexOf(currentProduct);
            if (currentIndex < 0)
            {
                return null;
            }

            ForecastProductViewModel newProduct;
            if (reverse)
            {
                // Navigation wraps around at both ends of the list.
                if (currentIndex > 0)
                {
                    newProduct = Products[currentIndex - 1];
                }
                else
                {
                    newProduct = Products[Products.Count - 1];
                }
            }
            else
            {
                if (currentIndex < Products.Count - 1) //is not last product
                {
                    newProduct = Products[currentIndex + 1];
                }
                else
                {
                    newProduct = Products[0];//set to first product
                }
            }

            return newProduct;
        }

        /// <summary>
        /// Suspend editor saves.
        /// </summary>
        /// <param name="updateFlag">Indicates whether to update the flag or not.</param>
        public void SuspendEditorSaves(bool updateFlag)
        {
            foreach (var editor in Segments)
            {
                editor.UpdatingSegment = updateFlag;
            }
        }

        public void SyncLinkDateWithDal()
        {
            if (SelectedSegment == null)
            {
                return;
            }

            var editor = SelectedSegmentEditor;
            if (editor == null)
            {
                return;
            }

            editor.SyncLinkDateWithDal();
        }

        public void UpdateHotPoints(SegmentViewModel segment)
        {
            if (SelectedGraph == null || SelectedSegment == null || GraphManager.ActiveGraph != SelectedGraph ||
                SelectedSegment != segment)
            {
                return;
            }

            GraphManager.DrawSegmentHotPoints();
        }

        /// <summary>
        /// Toggles the MultiEditorViewState property value
        /// </summary>
        /// <param name="reverse">Reverses the state of the setting.</param>
        private void ToggleMultiEditorView(bool reverse)
        {
            // Cycles through three states: forward is null, true, false, null, and reverse is
            // null, false, true, null.
            if (reverse)
            {
                if (MultiEditorViewState == null)
                {
                    MultiEditorViewState = false;
                }
                else if (MultiEditorViewState == false)
                {
                    MultiEditorViewState = true;
                }
                else
                {
                    MultiEditorViewState = null;
                }
            }
            else
            {
                if (MultiEditorViewState == null)
                {
                    MultiEditorViewState = true;
                }
                else if (MultiEditorViewState == true)
                {
                    MultiEditorViewState = false;
                }
                else
                {
                    MultiEditorViewState = null;
                }
            }
        }

        #region Properties

        /// <summary>
        /// The forecast is read-only when there are no products or when the case is read-only.
        /// </summary>
        public bool ForecastIsReadOnly => Products.Any() == false || CurrentCaseIsReadOnly;

        public bool CurrentCaseIsReadOnly
        {
            get => _currentCaseIsReadOnly;
            set
            {
                // Every flag that depends on the read-only state is notified here, along with the
                // commands, so their enabled state refreshes.
                _currentCaseIsReadOnly = value;
                OnPropertyChanged(nameof(CurrentCaseIsReadOnly));
                OnPropertyChanged(nameof(ForecastIsReadOnly));
                OnPropertyChanged(nameof(AutoFitIsEnabled));
                OnPropertyChanged(nameof(MultiPointModeIsEnabled));
                OnPropertyChanged(nameof(CanEditSegments));
                OnPropertyChanged(nameof(CanDeleteSegment));
                OnPropertyChanged(nameof(CanAddSegment));
                AutofitCommand.RaiseCanExecuteChanged();
                MultiPointAutofitCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand ToggleWalkModeCommand { get; private set; }
        
        #endregion
    }
}
