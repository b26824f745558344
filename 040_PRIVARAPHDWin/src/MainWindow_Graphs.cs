using Infragistics.Windows.Ribbon;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.UiCore;
using PRIVARA.UiCore.Extensions;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;
using Infragistics.Windows.DockManager.Events;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;


using PRIVARA.Constants;
using PRIVARA.Resources.Properties;
using Infragistics.Windows.DockManager;
using Button = System.Windows.Controls.Button;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using Binding = System.Windows.Data.Binding;

namespace PRIVARA.PHDWin
{
    public partial class MainWindow
    {  /// <summary>
        /// The OnTabSelected event is fired when the RibbonTabItems are clicked.
        /// In the XAML for both tabs (Graphs and Database), the XamDockManager isEnabled
        /// property's binding has been set to SelectedItem on this DataContext property. 
        /// </summary>
        private void RibbonTabItemSelected(object sender, Infragistics.Windows.Ribbon.Events.RibbonTabItemSelectedEventArgs e)
        {
           
            // Tab selection events can fire while the window is still being built, before the
            // graph manager and panes are ready, so they are ignored until the window has loaded.
            if (!IsLoaded)
                return;
            _selectedRibbonTabItem = e.NewSelectedRibbonTabItem;
            if (_selectedRibbonTabItem == null)
                return;
            // Only the tab named "ForecastHeader" counts as the graph tab. Every other tab, the
            // database tab included, leaves the graph tab marked as inactive.
            GraphManager.IsGraphTabActive = _selectedRibbonTabItem.Name == "ForecastHeader";
            // force the graph mode setting if not in walk mode.
            if (!GraphManager.Editor.InWalkMode)
            {
                // Outside walk mode the graph mode follows the tab: Forecast on the forecast tab,
                // Analog on any other tab. SetGraphMode is called only when the mode actually
                // changes.
                var newMode = (_selectedRibbonTabItem.Name == "ForecastHeader") ? GraphModeEnum.Forecast : GraphModeEnum.Normal;
                if (GraphManager.Editor.GraphMode != newMode)
                    GraphManager.Editor.SetGraphMode(newMode);
                // On a non-forecast tab the handler stops here and never pulls a graph pane into
                // view. If the graphs pane is active and unpinned, it is flown in first so it does
                // not stay expanded over the data.
                if (newMode == GraphModeEnum.Normal && _selectedRibbonTabItem.Name != "ForecastHeader")
                {
                    // we're showing the database tab because we're loading data - don't change graphs.
                    if (GraphsDock.IsActivePane && !GraphsDock.IsPinned) GraphsDock.ExecuteCommand(ContentPaneCommands.FlyIn);
                    return;
                }
            }
            // this: "The graph editor does not follow the selected tab" is because the selected tab is graph, but the selected pane
            // is data.  We need to be able to bring the selected graph pane into view in that case. - tab override.
            ContentPane explicitSelection = null;
            // Prefers the active graph's own pane. When no graphs exist at all, the empty graphs
            // dock is shown instead. If graphs exist but none is active with a pane, nothing is
            // brought forward.
            if (GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.WindowContentPane != null)
                explicitSelection = GraphManager.ActiveGraph.WindowContentPane;
            else if (!GraphManager.Graphs.Any())
            {
                explicitSelection = GraphsDock;
            }
            if (explicitSelection != null)
            {
                // Another instance of flying tab issue.  Handled depending on ribbon mode
                if (!RibbonControl.IsMinimized)
                {
                    // Activation is skipped while the ribbon is minimized. BringIntoView still
                    // runs in both cases.
                    explicitSelection.Activate();
                }
                explicitSelection.BringIntoView();
            }
        }
        public string SelectedRibbonTab
        {
            // Returns an empty string until a tab has been selected or while the selection is
            // null, so callers never receive null.
            get { return _selectedRibbonTabItem != null ? _selectedRibbonTabItem.Name : string.Empty; }
        }

        #region Tab Mode Icon

        /// <summary>
        /// Applies the provided icon resource resource to the Enter Walk Mode button.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void EnterWalkMode(object sender, RoutedEventArgs e)
        {
            // The walk toggle shows the exit icon and caption while walk mode is on. ExitWalkMode
            // restores the walk icon.
            SetToggleButtonIcon(WalkToggleBtn, "ExitButtonIcon", UIResources.ExitWalk);
        }

        /// <summary>
        /// Exits the walk mode and restores the original button icon.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void ExitWalkMode(object sender, RoutedEventArgs e)
        {
            SetToggleButtonIcon(WalkToggleBtn, "WalkModeIcon", UIResources.Walk);
        }

        /// <summary>
        /// Applies the provided icon resource resource to the Biggie mode button.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void EnterBiggieMode(object sender, RoutedEventArgs e)
        {
            // While the enlarged view is on, the button shows a zoom-out icon. ExitBiggieMode
            // restores the zoom-in icon.
            SetToggleButtonIcon(BiggieSizeButton, "ZoomOutIcon", UIResources.BiggieSizeOutCaption);
        }

        /// <summary>
        /// Exits the Biggie mode and restores the original button icon.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void ExitBiggieMode(object sender, RoutedEventArgs e)
        {
            SetToggleButtonIcon(BiggieSizeButton, "ZoomInIcon", UIResources.BiggieSizeCaption);
        }

        /// <summary>
        /// Sets the the custom icon and caption for the ToggelButton.
        /// </summary>
        /// <param name="iconResourceName">Name of the icon resource.</param>
        private void SetToggleButtonIcon(ToggleButtonTool button, string iconResourceName, string caption)
        {
            if (button == null)
                return;
            // The caption is set before the resource lookup, so the caption still changes even
            // when the icon resource cannot be found and the old icon remains.
            button.Caption = caption;
            var iconImage = TryFindResource(iconResourceName);
            if (iconImage == null)
                return; 
            button.SetContent(iconImage);
        }

        private void ForecastHeader_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the forecast header flies in an unpinned graphs pane that is currently
            // active, the same collapse the tab handler performs.
            if (GraphsDock.IsActivePane && !GraphsDock.IsPinned) GraphsDock.ExecuteCommand(ContentPaneCommands.FlyIn);
        }

       

        /// <summary>
        /// Renders the slot number as a small rounded badge for a pane header image. For example, a
        /// badge measured at 12x15 becomes a 12+6=18 by 15 pixel bitmap.
        /// </summary>
        private ImageSource GetGraphHeaderImage(int graphSlot)
        {
            Brush brush = TryFindResource("MainAccentBrush") as Brush;
            var maxWidth = 60;
            var maxHeight = 27;
            var border = new Border
            {
                CornerRadius = new CornerRadius(3),
                Width = Double.NaN,
                Height = 15,
                BorderBrush = brush,
                Background = Brushes.White,
                BorderThickness = new Thickness(1),
                Child = new TextBlock
                {
                    Text = graphSlot.ToString(),
                    Margin = new Thickness(1, 0, 1, 0),
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = brush
                }
            };

            // The layout pass must run by hand because the border is never placed in the visual
            // tree. Without it, DesiredSize would be zero and the bitmap would be empty.
            border.Measure(new Size(maxWidth, maxHeight));
            border.Arrange(new Rect(new Size((int)border.DesiredSize.Width + 6, (int)border.DesiredSize.Height)));

            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var vb = new VisualBrush(border);
                drawingContext.DrawRectangle(vb, null, new Rect(0, 0, (int)border.DesiredSize.Width + 6, (int)border.DesiredSize.Height));
                drawingContext.Close();
            }

            // The size here must match the arranged and drawn size, with the same +6 width and
            // truncation to int, or the badge is clipped or padded.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)border.DesiredSize.Width + 6, (int)border.DesiredSize.Height, 96d, 96d, PixelFormats.Pbgra32);
            bmp.Render(drawingVisual);

            return bmp;
        }

        // Copies tabpane image as icon for corresponding floating window
        private void CopyContentPaneImageToFloatingWindow(ContentPane pane)
        {
            try
            {
                // Only floating panes with an image get this treatment; docked panes have no
                // window icon of their own.
                if (pane != null && pane.PaneLocation == PaneLocation.Floating && pane.HasImage)
                {
                    Window floatingWindow = PHDWinWPFHelper.TryFindParent<Window>(pane);
                    // The icon is copied only when the parent window's title equals the pane's
                    // string header, which ties the window to this pane alone.
                    if (floatingWindow != null && pane.Header is string &&
                        floatingWindow.Title == pane.Header.ToString())
                    {
                        floatingWindow.Icon = pane.Image;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that a failed icon copy cannot interrupt the
                // graph refresh that called it.
                LogCl.Instance.GuiLogError(ex);
            }
        }
        #endregion
        private void OnPhaseConfigComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            // The data context is bound one way to the current case singleton, so the combo
            // follows case changes. It must be set before the shared ribbon initialization runs.
            PhaseConfigComboBox.SetBinding(FrameworkElement.DataContextProperty,
                new Binding { Mode = System.Windows.Data.BindingMode.OneWay, Source = CurrentCaseCl.Instance});

            InitializeCustomRibbonControl(sender, e);
        }

        /// <summary>
        /// Synchronizes all properties of PhaseConfig Ribbon Combobox to its replica Ribbon Combobox that is in Quick access toolbar.
        /// </summary>
        /// <param name="clonedBox">QuickAccessToolbar Phase Configuration Ribbon ComboBox</param>
        private void InitializeQatPhaseConfigComboBox(System.Windows.Controls.ComboBox clonedBox)
        {
            // Binds the copy's ItemsSource and SelectedItem to the ribbon combo, so a selection in
            // either control shows up in the other.
            clonedBox.DataContext = PhaseConfigComboBox.DataContext;

            clonedBox.DisplayMemberPath = PhaseConfigComboBox.DisplayMemberPath;
            clonedBox.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty,
                new Binding("ItemsSource") { Source = PhaseConfigComboBox });
            clonedBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty,
                new Binding("SelectedItem") { Source = PhaseConfigComboBox });

            // A template selector copied with the clone would take over the display. Clearing it
            // lets the plain "Label" member path below take effect.
            if (clonedBox.ItemTemplateSelector != null)
            {
                clonedBox.DisplayMemberPath = null;
                clonedBox.ItemTemplateSelector = null;
            }

            if (clonedBox.DisplayMemberPath != @"Label")
            {
                clonedBox.DisplayMemberPath = "Label";
            }
        }

        /// <summary>
        /// Synchronizes all properties of Precedence Ribbon Combobox to its replica Ribbon Combobox that is in Quick access toolbar.
        /// </summary>
        /// <param name="clonedBox">QuickAccessToolbar Phase Configuration Ribbon ComboBox</param>
        private void InitializePrecedenceComboBox(System.Windows.Controls.ComboBox clonedBox)
        {
            // Syncs through SelectedIndex, not SelectedItem, because the copy wraps each item in
            // its own ComboBoxItem, so the item objects differ while the positions match.
            clonedBox.DataContext = PrecedenceComboBox.DataContext;
            clonedBox.IsEditable = PrecedenceComboBox.IsEditable;
            clonedBox.SetBinding(System.Windows.Controls.ComboBox.SelectedIndexProperty,
                new Binding("SelectedIndex") { Source = PrecedenceComboBox });

            // Items are copied only once. On a later call the copy already has items, so nothing
            // is duplicated.
            if (!clonedBox.HasItems)
            {
                foreach (var borOrder in PrecedenceComboBox.Items)
                {
                    clonedBox.Items.Add(new ComboBoxItem { Content = borOrder });
                }
            }
        }
        private void PhaseGroup_OnSizeChanged(object sender, SizeChangedEventArgs e) {
  
        }
        /// <summary>
        /// Add some adjustmetn to the UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataGridSegmentLoaded(object sender, RoutedEventArgs e)
        {
            // Ignores senders that are not grid controls and grids whose inner DataGrid has not
            // been created yet.
            if (!(sender is IDataGridControl grid) || grid.DataGrid == null)
                return;
            var scrollViewer = grid.DataGrid.GetVisualChild<ScrollViewer>();
            if (scrollViewer != null)
            {
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
        }

        private void OnForecastPaneClosed(object sender, EventArgs e)
        {
            // Unhooks itself so a closed pane keeps no handler reference, then records that the
            // forecast pane is hidden.
            if (sender is ContentPane)
                ((ContentPane)sender).Closed -= OnForecastPaneClosed;

            GraphManager.ForecastPaneIsVisible = false;
        }

        /// <summary>
        /// Reload the Case.
        /// </summary>
        /// <param name="caseId">ID of the Case.</param>
        /// <param name="scenarioId">ID of the Scenario.</param>
        /// <param name="reloadGraphs">indicates Graph is to be Reloaded.</param>
        public void ReloadCaseId(int caseId, int scenarioId, bool reloadGraphs)
        {
            GraphManager.BeforeReloadCase(caseId, scenarioId, reloadGraphs);
        }

        /// <summary>
        /// Reload Graph.
        /// </summary>
        public void ReloadGraphs()
        {
            GraphManager.RebuildAllGraphs(true, true, false);
        }

        #region Graph Handling

        /// <summary>
        /// Remove a graph.
        /// </summary>
        /// <param name="graphId"></param>
        public void RemoveGraph(int graphId)
        {
            var graph = GraphManager.GetGraphFromGraphId(graphId);
            if (graph != null && graph.WindowContentPane != null) GraphManager.OnGraphTabClosed(graph.WindowContentPane, false);
        }

        /// <summary>
        /// Refresh Graph data.
        /// </summary>
        /// <param name="viewInfo"> AnalyzeViewInfoAllowedValues.</param>
        private void RefreshGraph(DockablePane viewInfo)
        {
            bool graphHandled = false;
            // Control ids start at zero and slots are shown starting at one, so control 0 gets the
            // badge "1".
            viewInfo.Pane.Image = GetGraphHeaderImage(viewInfo.ControlId + 1);
            CopyContentPaneImageToFloatingWindow(viewInfo.Pane);
            var graphStruc = ViewManager.GraphFromControlId(viewInfo.ControlId);
            if (graphStruc != null)
            {
                // If a graph is defined for this control and the pane already holds one, it is
                // reinitialized in place. If the pane holds none, the defined graph is removed
                // instead.
                var g = GraphManager.GetGraphFromTabItem(viewInfo.Pane);
                if (g != null)
                {
                    g.InitializeGraphData(graphStruc.Value.GraphId, graphStruc.Value.Label);
                    viewInfo.Pane.Header = @" " + g.Label;
                    graphHandled = true;
                    // No need to run commands, as these tabs are already in the collection.
                }
                else
                {
                    RemoveGraph(graphStruc.Value.GraphId);
                }
            }
            else
            {
                // When no graph is defined for this control, any graph still on the pane is
                // removed.
                var g = GraphManager.GetGraphFromTabItem(viewInfo.Pane);
                if (g != null)
                {
                    RemoveGraph(g.GraphId);
                }
            }
            // Every path except the in-place reinitialize ends in UpdateGraph for this control.
            if (!graphHandled)
            {
                UpdateGraph(viewInfo.ControlId);
            }
        }

        /// <summary>
        /// Add a default graph.
        /// </summary>
        public void AddDefaultGraph()
        {
            // Adds a Standard graph labelled "New Graph". A slot of -1, template 0 and product -1
            // appear to leave those choices to the graph manager. It is not saved as a template,
            // and unlike NewGraph it passes false for the fourth flag.
            GraphManager.NewGraph(GraphStyleEnum.rateTime, SpecialtyGraphEnum.None, "New Graph", false, -1, 0, -1, false);
        }

        /// <summary>
        /// Add a new graph.
        /// </summary>
        /// <param name="graphStyle"></param>
        /// <param name="specialtyGraphEnum"></param>
        /// <param name="label"></param>
        /// <param name="slotNumber"></param>
        public void NewGraph(GraphStyleEnum graphStyle, SpecialtyGraphEnum specialtyGraphEnum, string label, int slotNumber = -1)
        {
            GraphManager.NewGraph(graphStyle, specialtyGraphEnum, label, true, slotNumber, 0, -1, false);
        }

        /// <summary>
        /// Add a graph based on template.
        /// </summary>
        /// <param name="graphStyle">Graph Style to be used</param>
        /// <param name="graphTemplateId">ID of the Template Graph</param>
        /// <param name="label">Label or Name of Graph</param>
        /// <param name="slotNumber">Slot # to host graph</param>
        /// <param name="saveNewGraphAsTemplate">if TRUE, saves Graph as new template</param>
        public void NewTemplatedGraph(GraphStyleEnum graphStyle, int graphTemplateId, string label, int slotNumber, bool saveNewGraphAsTemplate)
        {
            // Passing a nonzero template id builds the graph from that template. A product id of
            // -1 means no normalized product.
            GraphManager.NewGraph(graphStyle, SpecialtyGraphEnum.None, label, true, slotNumber, graphTemplateId, -1, saveNewGraphAsTemplate);
        }

        /// <summary>
        /// Creates Normalized Curve graph from a product.
        /// </summary>
        /// <param name="label">Label of new graph</param>
        /// <param name="productId">Product ID</param>
        /// <param name="slotNumber">Graph Slot #</param>
        public void NewNormalizedCurveGraph(string label, int productId, int slotNumber)
        {
            // Uses the Normalized style with the given product id and no template (0).
            GraphManager.NewGraph(GraphStyleEnum.spaghettiPlot, SpecialtyGraphEnum.None, label, true, slotNumber, 0, productId, false);
        }
        /// <summary>
        /// Is the Graph Mode: Normalized Curve.
        /// </summary>
        /// <returns></returns>
        public bool InNormalizedCurveGraphsMode()
        {
            return SpaghettiPlotViewModel.Instance.UseNormalizedCurveGraphs;
        }

        #endregion Graph Handling

        #region Fiscal Model Event Handlers
        private void OnShowDefaultGraphsClick(object sender, RoutedEventArgs e)
        {
            GraphManager.EditDefaultGraphs();
        }

        private void ImpTemplateButtonClick(object sender, RoutedEventArgs e)
        {
            var impWindow = new UcFiscalImp { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            ShowFixedDialog(impWindow, "Import Model");
        }

        private void ExpTemplateButtonClick(object sender, RoutedEventArgs e)
        {
            var expWindow = new UcFiscalExp { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            ShowFixedDialog(expWindow, "Export Model");
        }
        /// <summary>
        /// Shows a dialog that cannot be resized.
        /// </summary>
        /// <param name="content">The content to display.</param>
        /// <param name="header">The dialog header.</param>
        private void ShowFixedDialog(FrameworkElement content, string header)
        {
            // NaN width and height let the dialog size itself to its content. The false flag gives
            // a fixed size, with minimums of 250 by 200.
            DialogService.Instance.Show(content, header, double.NaN, double.NaN, false, 250.0, 200.0);
        }
        private bool OnExportModel(object sender, PhdEventArgs<string> e)
        {
            var fiscalModel = e.Data as FiscalModelsCl;
            if (fiscalModel != null)
            {
                var expWindow = new UcFiscalExp
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Model = fiscalModel
                };
                ShowFixedDialog(expWindow, "Export Model");
                // Returns false once the export dialog is shown for a fiscal model. When the
                // payload is not a fiscal model, it returns true and shows nothing.
                return false;
            }

            return true;
        }

        private bool OnImportModel(object sender, PhdEventArgs<string> e)
        {
            var impWindow = new UcFiscalImp { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            ShowFixedDialog(impWindow, "Import Model");
            // Always shows the import dialog and returns false, regardless of the event data.
            return false;
        }
        #endregion
    }
}
