/*
 * Code-behind for the graph properties dialog. It maps each property area to a shared view model
 * and initializes a view model only the first time its tab is visited, recording visits in
 * _selectedViews. Apply saves only visited view models, stops at the first that refuses or fails,
 * and switches to that tab. A successful save asking for a rebuild redraws the active graph once.
 * Cancel and the close button roll several view models back, and unloading clears both collections
 * and disposes the child views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Graphics
{
    public partial class UcGraphProperties
    {
        /// <summary>
        /// IDs whose view model has been initialized since the dialog opened or since the last
        /// successful Apply; only these are saved, reloaded or checked on cancel.
        /// </summary>
        private readonly List<GraphPropertiesViewModelId> _selectedViews;
        /// <summary>
        /// ProductSettings and YAxis have no entry, and YAxisProductSettings serves both tab 1 and
        /// tab 3.
        /// </summary>
        private readonly Dictionary<GraphPropertiesViewModelId, IGraphPropertyViewModel> _viewModels;

        public UcGraphProperties(GraphPropertiesViewModelId initialTab)
        {
            this.InitializeComponent();
            this.DataContext = new DialogViewModel { DialogTitle = UIResources.GraphProperties };
            _selectedViews = new List<GraphPropertiesViewModelId>();
            _viewModels = new Dictionary<GraphPropertiesViewModelId, IGraphPropertyViewModel>
            {
                 { GraphPropertiesViewModelId.SelectProducts, SelectProductViewModel.Instance },
                  { GraphPropertiesViewModelId.YAxisProductSettings, YAxisAttributesViewModel.Instance },
                  { GraphPropertiesViewModelId.XAxis, XAxisLimitsViewModel.Instance },
                  { GraphPropertiesViewModelId.Qualifiers, ScenarioTreeViewModel.Instance },
                  { GraphPropertiesViewModelId.LinkedData, LinkedDataViewModel.Instance },
                  { GraphPropertiesViewModelId.ReferenceLines, ReferenceLineViewModel.Instance },
                  { GraphPropertiesViewModelId.Notes, AnnotationsViewModel.Instance }
            };

            // The cast assumes each enum value equals its tab position.
            GraphPropertiesTabControl.SelectedIndex = (int)initialTab;

            // Remapped after the tab index is set, so the tab shown still follows the original
            // value while the view model actually initialized is the combined one.
            if (initialTab == GraphPropertiesViewModelId.ProductSettings ||
                initialTab == GraphPropertiesViewModelId.YAxis)
            {
                initialTab = GraphPropertiesViewModelId.YAxisProductSettings;
            }
            OnSelectView(initialTab);
            // OnTabItemLoaded gives each tab item this same value of 1 when it loads.
            this.SetValue(FiscalFormEx.QualifierTypeIdProperty, 1);
        }

        #region Events
        /// <summary>
        /// Clears both collections and disposes every child view, including YAxisLimitsView, which
        /// has no view model entry.
        /// </summary>
        private void OnGraphPropertiesUnloaded(object sender, RoutedEventArgs e)
        {
            if (_selectedViews != null)
                _selectedViews.Clear();

            if (_viewModels != null)
                _viewModels.Clear();

            SelectProductView.Dispose();
            YAxisAttributesView.Dispose();
            XAxisLimitsView.Dispose();
            YAxisLimitsView.Dispose();
            ScenariosQualifiersControl.Dispose();
            ReferenceLineEditorView.Dispose();
            AnnotationsView.Dispose();
            LinkedDataView.Dispose();
        }

        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside the tabs, so only the tab
            // control's own change is handled.
            if (sender != e.Source)
                return;

            //if we are moving to any but the first tab, if the first tab has an issue, don't move and don't do the rest
            if (GraphPropertiesTabControl.SelectedIndex != 0 && _viewModels[GraphPropertiesViewModelId.SelectProducts].TabHasError(out string strOut))
            {
                // Setting index 0 raises SelectionChanged again, and that nested call skips this
                // check because the index is 0.
                GraphPropertiesTabControl.SelectedIndex = 0;
                DialogService.Instance.ShowMessage(strOut.TrimEnd(), "Error", false);
                return;
            }

            // Tabs 1 and 3 share one view model. An already initialized one reloads its product
            // list to pick up product changes; an unvisited one is fully initialized by
            // OnSelectView below instead.
            if (GraphPropertiesTabControl.SelectedIndex == 1 || GraphPropertiesTabControl.SelectedIndex == 3)
            {
                GraphPropertiesViewModelId? productId = GetIdFromTabIndex(3);

                if (productId.HasValue && ViewWasSelected(productId.Value))
                {
                    _viewModels[productId.Value].ReloadProductList();
                }
            }

            // SelectedIndex is −1 when no tab is selected.
            if (GraphPropertiesTabControl.SelectedIndex < 0)
                return;

            GraphPropertiesViewModelId? id = GetIdFromTabIndex(GraphPropertiesTabControl.SelectedIndex);
            if (id.HasValue)
            {
                OnSelectView(id.Value);
            }
        }

        private void OnTabItemLoaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is TabItem)
            {
                (sender as TabItem).SetValue(FiscalFormEx.QualifierTypeIdProperty, 1);
            }
        }

        /// <summary>
        /// The legend and info panels follow the current tab on every call. Initialize runs once
        /// per ID until _selectedViews is cleared, and IDs without a dictionary entry are still
        /// recorded.
        /// </summary>
        private void OnSelectView(GraphPropertiesViewModelId id)
        {
            ShowHideProductLegend();

            if (ViewWasSelected(id))
                return;

            _selectedViews.Add(id);
            if (_viewModels.ContainsKey(id))
            {
                _viewModels[id].Initialize();
            }
        }

        /// <summary>
        /// After a successful save the visited list is cleared, so every view model is initialized
        /// afresh on its next visit. The current tab is initialized at once, falling back to the
        /// first tab when the index has no ID.
        /// </summary>
        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            if (ApplyChanges())
            {
                _selectedViews.Clear();
                GraphPropertiesViewModelId? id = GetIdFromTabIndex(GraphPropertiesTabControl.SelectedIndex);
                if (!id.HasValue)
                {
                    id = GraphPropertiesViewModelId.SelectProducts;
                    GraphPropertiesTabControl.SelectedIndex = 0;
                }
                OnSelectView(id.Value);
            }
        }

        /// <summary>
        /// On failure the dialog stays open; ApplyChanges has already switched tabs and shown the
        /// message.
        /// </summary>
        private void OnApplyAndCloseClick(object sender, RoutedEventArgs e)
        {
           if( ApplyChanges())
            {
                DialogService.Instance.CloseDialogView(this);
            }
        }

        private bool ApplyChanges()
        {
            GraphPropertiesViewModelId? failureId = SaveChanges();
            if (failureId.HasValue)
            {
                // Example: a failure in YAxisProductSettings selects tab 3, even if the user was
                // on tab 1.
                int? index = GetTabIndexFromId(failureId.Value);
                if (index.HasValue)
                    GraphPropertiesTabControl.SelectedIndex = index.Value;

                DialogService.Instance.ShowMessage(UIResources.GraphPropertiesErrorMessage, UIResources.GraphProperties, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the ID of the first visited view model that cannot save or whose save fails, or
        /// null when all succeed. View models saved earlier in the same pass keep their saved
        /// changes.
        /// </summary>
        private GraphPropertiesViewModelId? SaveChanges()
        {
            try
            {
                bool redrawGraph = false;
                MouseManager.SetCursor(true);
                foreach (KeyValuePair<GraphPropertiesViewModelId, IGraphPropertyViewModel> pair in _viewModels)
                {
                    if (ViewWasSelected(pair.Key))
                    {
                        if (pair.Value.CanSaveChanges())
                        {
                            switch (pair.Value.SaveChanges())
                            {
                                case GraphPropertyViewModelSaveFlag.SaveFailed:
                                    // Returning here skips the graph redraw; the finally block
                                    // still restores the cursor.
                                    return pair.Key;
                                case GraphPropertyViewModelSaveFlag.RebuildGraph:
                                    redrawGraph = true;
                                    break;
                            }
                        }
                        else
                        {
                            return pair.Key;
                        }
                    }
                }

                // Any view reporting RebuildGraph leads to a single redraw, and only after every
                // visited view saved without failure.
                if (redrawGraph && GraphManager.ActiveGraph != null)
                {
                    GraphManager.IsDirty = true;
                    GraphManager.RefreshGraphMinMax = true;
                    GraphManager.ActiveGraph.MakeDirty();

                    //getting rid of label issues
                    GraphManager.ActiveGraph.RebuildIfDirty(true, false);

                    // Turned off right after the rebuild, so the min/max refresh applies only to
                    // this rebuild.
                    GraphManager.RefreshGraphMinMax = false;

                    // Only an SQL_MODALFRM qualifier is redrawn on the rebuilt graph.
                    if (AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier != null && AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.QualifierType == CorpQualifierTypeEnum.SQL_MODALFRM)
                    {

                        GraphManager.DrawDisplayQualifier(AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier, GraphManager.ActiveGraph);
                    }
                    GraphManager.Editor.OnGraphSelected();
                }
            }
            finally
            {
                MouseManager.SetCursor(false);

                // TempYLogCycles is reset whether the save succeeded or failed.
                if(GraphManager.ActiveGraph != null)
                    GraphManager.ActiveGraph.YAxisLabelsData.TempYLogCycles = 0;
            }

            return null;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // A true result means the annotations refused to cancel, so the dialog stays open.
            if (CancelClose())
                return;

            DialogService.Instance.CloseDialogView(this);
        }

        public void OnGraphPropertiesClosing(object sender, CancelEventArgs e)
        {
            // Rolls back only when the host reports its close button was pressed; other closings
            // go through without calling CancelClose.
            if (sender is IDialogHostControl && ((IDialogHostControl)sender).CloseButtonPressed && CancelClose())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Method called when the dialog is closed either through the 
        /// X button or by canceling all changes made.
        /// Returns true when closing must be stopped.
        /// </summary>
        private bool CancelClose()
        {
            // Annotations are checked first, so if they refuse nothing else is rolled back. The
            // remaining view models are rolled back even if their tabs were never visited.
            if (ViewWasSelected(GraphPropertiesViewModelId.Notes) && !AnnotationsViewModel.Instance.CancelChanges())
                return true;

            ReferenceLineViewModel.Instance.CancelChanges();

            if (ScenarioTreeViewModel.Instance != null)
                ScenarioTreeViewModel.Instance.ScenarioQualifierDisplayList.Clear();

            YAxisAttributesViewModel.Instance.UpdateHistoryPlotList(true);
            XAxisLimitsViewModel.Instance.ResetXAxisTypeOnCancel();

            return false;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Tabs 1 and 3 both give YAxisProductSettings, so this is not the inverse of
        /// GetTabIndexFromId: index 1 maps back to 3. Any other index, including −1, gives null.
        /// </summary>
        private GraphPropertiesViewModelId? GetIdFromTabIndex(int index)
        {
          switch (index)
            {
                case 0:
                    return GraphPropertiesViewModelId.SelectProducts;
                case 1:
                    return GraphPropertiesViewModelId.YAxisProductSettings;
                case 2:
                    return GraphPropertiesViewModelId.XAxis;
                case 3:
                    return GraphPropertiesViewModelId.YAxisProductSettings;
                case 4:
                    return GraphPropertiesViewModelId.Qualifiers;
                case 5:
                    return GraphPropertiesViewModelId.LinkedData;
                case 6:
                    return GraphPropertiesViewModelId.ReferenceLines;
                case 7:
                    return GraphPropertiesViewModelId.Notes;
                default:
                    return null;
            }
        }

        /// <summary>
        /// ProductSettings maps to 1, but YAxis and YAxisProductSettings map to 3.
        /// </summary>
        private int? GetTabIndexFromId(GraphPropertiesViewModelId id)
        {
            switch (id)
            {
                case GraphPropertiesViewModelId.SelectProducts:
                    return 0;
                case GraphPropertiesViewModelId.ProductSettings:
                    return 1;
                case GraphPropertiesViewModelId.XAxis:
                    return 2;
                case GraphPropertiesViewModelId.YAxis:
                case GraphPropertiesViewModelId.YAxisProductSettings:
                    return 3;
                case GraphPropertiesViewModelId.Qualifiers:
                    return 4;
                case GraphPropertiesViewModelId.LinkedData:
                    return 5;
                case GraphPropertiesViewModelId.ReferenceLines:
                    return 6;
                case GraphPropertiesViewModelId.Notes:
                    return 7;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Works from the selected tab rather than the ID passed to OnSelectView, so tabs 1 and 3
        /// both show ProductSettingsInfo.
        /// </summary>
        private void ShowHideProductLegend()
        {
            GraphPropertiesViewModelId? id = GetIdFromTabIndex(GraphPropertiesTabControl.SelectedIndex);

            if (!id.HasValue)
                return;

            ProductLegend.Visibility = (id == GraphPropertiesViewModelId.SelectProducts) ? Visibility.Visible : Visibility.Collapsed;
            ProductSettingsInfo.Visibility = (id == GraphPropertiesViewModelId.YAxisProductSettings) ? Visibility.Visible : Visibility.Collapsed;
            ScenariosQualifiersInfo.Visibility = (id == GraphPropertiesViewModelId.Qualifiers) ? Visibility.Visible : Visibility.Collapsed;

            // The Related Cases notice appears only on the LinkedData tab, with an active graph
            // whose style is not rateTime. spaghettiPlot is named "Normalized Curve", and every
            // other style "Rate Cum".
            if (id.Value == GraphPropertiesViewModelId.LinkedData && GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.GraphStyle != GraphStyleEnum.rateTime)
            {
                RelatedCasesInfo.Visibility = Visibility.Visible;
                string graphStyle = (GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.spaghettiPlot) ? "Normalized Curve" : "Rate Cum";
                RelatedCasesInfoTextBlock.Text = graphStyle + " graphs do not support display of Related Cases.";
            }
            else
            {
                RelatedCasesInfo.Visibility = Visibility.Collapsed;
                RelatedCasesInfoTextBlock.Text = string.Empty;
            }
        }

        private bool ViewWasSelected(GraphPropertiesViewModelId id)
        {
            // A linear search, which stays small since the list holds at most one entry per ID.
            return _selectedViews.Contains(id);
        }
        #endregion
    }
}
