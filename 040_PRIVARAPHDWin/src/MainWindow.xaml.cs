/*
 * Restores saved dock layouts and opens document views into dock panes. During a layout restore,
 * FindDockContainerPane supplies a split or tab container for each saved pane, InitializeSplitPane
 * applies its saved geometry, and InitializeViewContentItem places each saved content item into it
 * through AddPane. New views take one of two paths. The drag/drop OpenDocumentView overload
 * activates an already-open pane or creates and places a new one. It then hands off to the
 * ContentPane overload, which builds the content, header, style and graph state. When the dock
 * manager rebuilds panes itself, OnXamDockManagerInitializePaneContent refills them and records
 * any failures in _missingForms. View create, rename and delete events all end by rebuilding the
 * view hotkeys.
 */
using Infragistics.DragDrop;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Controls.Views;
using PRIVARA.EventManager;
using PRIVARA.Extensions;
using PRIVARA.UiCore;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Interfaces;
using static PRIVARA.Controls.Controls.Views.ViewsLoader;

namespace PRIVARA.PHDWin
{
    /// <summary>PHDWin 3.1 MainWindow</summary>
    public partial class MainWindow : IMainWindow, IReloadCase, IGraphLoader
    {
        #region DockManager View Layout Methods

        /// <summary>
        ///     Initialize the properties of a SplitPane using the attributes read from the serialized file through the ViewsLoader.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="splitPane"></param>
        private void InitializeSplitPane(DockSplitPaneInfo info, SplitPane splitPane)
        {
            // A null info or pane makes this a no-op; nothing is applied.
            if (info == null || splitPane == null) return;

            // isFloating decides whether the saved width and height become the floating window
            // size or the pane's own size and relative size.
            var isFloating = false;
            // The outer catch swallows every exception, so a failure part-way keeps the properties
            // already set and skips the rest.
            try
            {
                if (info.SplitterOrientation != null)
                    splitPane.SplitterOrientation = (Orientation)info.SplitterOrientation;
                if (info.Location != null)
                {
                    // A failure while setting the initial location is ignored on its own, so the
                    // floating position and sizes below are still applied.
                    try
                    {
                        // The location is written only when it differs from the current one.
                        if (XamDockManager.GetInitialLocation(splitPane) != (InitialPaneLocation)info.Location)
                            XamDockManager.SetInitialLocation(splitPane, (InitialPaneLocation)info.Location);
                    }
                    catch (Exception)
                    {
                    }

                    // Both floating locations count as floating; the saved Position is then used
                    // as the floating window location rather than as a relative size.
                    if (info.Location == InitialPaneLocation.DockableFloating
                        || info.Location == InitialPaneLocation.FloatingOnly)
                    {
                        isFloating = true;
                        if (info.Position != null)
                            XamDockManager.SetFloatingLocation(splitPane, info.Position);
                    }
                }

                if (isFloating)
                {
                    // A floating size is set only when both dimensions are present and positive;
                    // if either is missing or zero, the default floating size stays.
                    if (info.Width != null && info.Width > 0 && info.Height != null && info.Height > 0)
                        XamDockManager.SetFloatingSize(splitPane, new Size((double)info.Width, (double)info.Height));
                }
                else
                {
                    // For docked panes, each dimension is applied on its own, so a saved width
                    // with no height still sets the width.
                    if (info.Width != null && info.Width > 0) splitPane.Width = (double)info.Width;
                    if (info.Height != null && info.Height > 0) splitPane.Height = (double)info.Height;
                    // Relative size defaults to 100 by 100; for docked panes the saved Position
                    // holds relative weights, so a Position of (30, 70) gives a relative size of
                    // 30 by 70.
                    var relativeSize = new Size(100, 100);
                    if (info.Position != null)
                    {
                        relativeSize.Width = ((Point)info.Position).X;
                        relativeSize.Height = ((Point)info.Position).Y;
                    }

                    // Relative size is set on every non-floating pane, even when no Position was
                    // saved.
                    SplitPane.SetRelativeSize(splitPane, relativeSize);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Loads the layout of one DockableWindow.
        ///     Calling this method again for a previously laid out view removes previous items with
        ///     <paramref name="pane" /> Name id.
        /// </summary>
        /// <param name="pane">Saved pane information.</param>
        /// <param name="view">Pre-processed saved layout.</param>
        /// <returns>SplitPane or TabGroupPane.</returns>
        private FrameworkElement FindDockContainerPane(DockPaneInfo pane, ViewDockLayout view)
        {
            // A container already known under the saved name is reused, but first detached from
            // its current parent so the caller can insert it at its new place.
            var dockWindowPane = view.GetCurrentContainer(pane.Name);
            if (dockWindowPane != null)
                try
                {
                    // The parent split pane is tried first, then the parent tab group; if neither
                    // is found the container is reused as it is.
                    var splitPane = DockManagerUtilities.GetParentPane(dockWindowPane);
                    if (splitPane == null)
                    {
                        var tabGroupPane = DockManagerUtilities.GetParentTabGroupPane(dockWindowPane);
                        if (tabGroupPane != null) tabGroupPane.Items.Remove(dockWindowPane);
                    }
                    else
                    {
                        splitPane.Panes.Remove(dockWindowPane);
                    }
                }
                catch
                {
                    // If detaching throws, the old container is dropped and a 32-digit hex GUID is
                    // appended to the saved name, so the new container's name does not clash with
                    // the old one's; the caller's DockPaneInfo keeps the changed name.
                    dockWindowPane = null;
                    pane.Name += Guid.NewGuid().ToString("N");
                }

            if (dockWindowPane == null)
            {
                // The split-pane flag is checked before the tab-group flag, so a pane flagged as
                // both becomes a SplitPane.
                if (pane.IsSplitPane)
                    dockWindowPane = new SplitPane { Name = pane.Name };
                else if (pane.IsTabGroup)
                    dockWindowPane = new TabGroupPane { Name = pane.Name };

                // The automation id matches the (possibly suffixed) name.
                dockWindowPane.SetValue(AutomationProperties.AutomationIdProperty, pane.Name);
            }

            return dockWindowPane;
        }

        /// <summary>
        ///     Opens a saved pane instance.
        ///     Chart panes and FormsList panes do not require an open document associated.
        /// </summary>
        /// <param name="parent">SplitPane or TabGroupPane container.</param>
        /// <param name="contentItem">Pane info object.</param>
        /// <param name="view">Pre-processed saved layout.</param>
        /// <returns></returns>
        private bool InitializeViewContentItem(FrameworkElement parent, DockContentPaneInfo contentItem, ViewDockLayout view)
        {
            // Only split panes and tab groups can take content items; anything else returns false
            // before any pane is created.
            if (contentItem == null || !(parent is SplitPane || parent is TabGroupPane))
                return false;

            var isStaticPane = false;
            IDocumentViewInfo viewInfo = null;
            ContentPane contentPane = null;

            // Form, Tranche and Graph names become document views built from the saved id. The
            // four dock names select panes that already exist on the window. Any other name leaves
            // both viewInfo and contentPane null and returns false below.
            switch (contentItem.Name)
            {
                case "Form":
                    viewInfo = ViewFormsViewModel.Instance.GetById(contentItem.Id);
                    break;

                case "Tranche":
                    // A tranche id is mapped to its fiscal term id for the lookup; if no form is
                    // found, a placeholder with the original id, Tranche type and a fixed label is
                    // used so the pane can still open.
                    var id = ViewManager.FiscalTermIdFromControlId(contentItem.Id);
                    viewInfo = ViewFormsViewModel.Instance.GetById(id);
                    if (viewInfo == null)
                        viewInfo = new ViewFormsCl
                        {
                            FormsXamlId = contentItem.Id,
                            FormType = FormTypeEnum.Tranche,
                            Label = "Not Applicable"
                        };
                    break;

                case "Graph":
                    // Graph view info is built straight from the id with no lookup, so it is never
                    // null here.
                    viewInfo = new Graphics.GraphDocumentInfo(contentItem.Id);
                    break;

                case "CaseListDock":
                    contentPane = CaseListDock;
                    isStaticPane = true;
                    break;

                case "FormsDock":
                    contentPane = FormsDock;
                    isStaticPane = true;
                    break;

                case "GraphsDock":
                    contentPane = GraphsDock;
                    isStaticPane = true;

                    break;

                case "ForecastPaneDock":
                    contentPane = ForecastPaneDock;
                    // Only the forecast pane takes its saved hidden state at this point; the other
                    // static panes keep their current visibility.
                    ForecastPaneDock.Visibility =
                        contentItem.IsHidden ? Visibility.Collapsed : Visibility.Visible;
                    isStaticPane = true;
                    break;
            }

            if (isStaticPane)
            {
                // A static pane whose field is null cannot be placed, so the item is reported as
                // failed.
                if (contentPane == null) return false;
            }
            else
            {
                if (viewInfo == null) return false;

                // Document items always get a fresh ContentPane, pinned as saved.
                contentPane = new ContentPane { IsPinned = contentItem.IsPinned };

                if (contentItem.IsHidden) contentPane.Visibility = Visibility.Collapsed;

                // A matching view in the pre-processed layout is reused through OpenCachedView;
                // otherwise the document is opened fresh, and a failed open abandons this item.
                var cachedItem = view.GetMatchingContentItem(viewInfo.ControlId, viewInfo.FormType);
                if (cachedItem != null)
                {
                    OpenCachedView(viewInfo, cachedItem, contentPane);
                }
                else if (!OpenDocumentView(viewInfo, contentPane))
                {
                    return false;
                }
            }

            try
            {
                // Static panes may already be hosted elsewhere in the window, so they are moved
                // only when needed instead of being added again.
                if (isStaticPane && contentPane.Parent != null)
                {
                    // Already in the target container: only the pin state is refreshed.
                    if (contentPane.Parent == parent)
                    {
                        contentPane.IsPinned = contentItem.IsPinned;
                        return true;
                    }
                    // A static pane in an unpinned tab area is pinned and moved out with a dock
                    // command when its location differs from the target's. A target at DockedLeft
                    // becomes dockable and a target at FloatingOnly becomes floating-only; other
                    // locations get no command.
                    if (contentPane.Parent is UnpinnedTabArea)
                    {
                        var parentsLocation = XamDockManager.GetInitialLocation(parent);
                        var paneLocation = XamDockManager.GetInitialLocation(contentPane.Parent);
                        if (parentsLocation != paneLocation)
                        {
                            contentPane.IsPinned = true;
                            switch (parentsLocation)
                            {
                                case InitialPaneLocation.DockedLeft:
                                case InitialPaneLocation.DockedTop:
                                case InitialPaneLocation.DockedRight:
                                case InitialPaneLocation.DockedBottom:
                                    contentPane.ExecuteCommand(ContentPaneCommands.ChangeToDockable);
                                    break;
                                case InitialPaneLocation.DockableFloating:
                                case InitialPaneLocation.FloatingOnly:
                                    contentPane.ExecuteCommand(ContentPaneCommands.ChangeToFloatingOnly);
                                    break;
                            }
                        }
                    }

                    // If the pane is still in the target or still unpinned after the command, the
                    // saved pin state is applied and the pane is left there.
                    if (contentPane.Parent == parent || contentPane.Parent is UnpinnedTabArea)
                    {
                        contentPane.IsPinned = contentItem.IsPinned;
                        return true;
                    }
                    // Otherwise the pane is detached from its old parent; if detaching fails, the
                    // method still returns true and the pane stays where it was.
                    if (contentPane.Parent != null && !ViewManager.DetachPane(contentPane)) return true;
                }

                contentPane.IsPinned = contentItem.IsPinned;
                // AddPane adds nothing if the pane still has a parent, so every path reaching here
                // must have a detached or new pane.
                AddPane(parent, contentPane, contentItem.IsPinned);
            }
            catch
            {
                // Any exception while moving or adding the pane marks the item as failed.
                return false;
            }

            return true;
        }

        private void AddPane(FrameworkElement parent, ContentPane pane, bool isPinned)
        {
            // A pane that still has a parent is left untouched; adding it again would give it two
            // parents.
            if (pane.Parent != null) return;
            if (parent is SplitPane)
            {
                var splitParent = (SplitPane)parent;
                // An unpinned pane in a split pane with an explicit width is registered with
                // ViewsLoader before being added; an auto (NaN) width skips that step.
                if (!isPinned && !double.IsNaN(splitParent.Width))
                    ViewsLoader.AddUnpinnedPaneLayout(splitParent, pane);
                splitParent.Panes.Add(pane);
            }
            else if (parent is TabGroupPane)
            {
                ((TabGroupPane)parent).Items.Add(pane);
            }
        }

        /// <summary>
        ///     XamDockmanager event to initialize the docked pane content as any of the document view controls.
        ///     Also used for static panes that do not require an open document associated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnXamDockManagerInitializePaneContent(object sender, InitializePaneContentEventArgs e)
        {
            // Exceptions here are logged under the GUI subsystem rather than thrown back into the
            // dock manager.
            try
            {
                //the forecasting pane doesn't need an open document.
                if (e.NewPane.Name == "ForecastPaneDock")
                {
                    // The forecast pane is set up by GraphManager and returns before the
                    // serialization id check, because it needs no open document.
                    Graphics.GraphManager.InitializeForecastPane(e.NewPane);
                    return;
                }

                // Panes without a serialization id carry no form identity and are left empty.
                if (string.IsNullOrEmpty(e.NewPane.SerializationId)) return;

                FormTypeEnum formType;
                int controlId;
                // The pane's form type and control id are decoded from the pane; panes that cannot
                // be decoded are skipped.
                if (!ViewManager.GetFormIdAndType(e.NewPane, out formType, out controlId))
                    return;

                IDocumentViewInfo viewInfo = null;
                switch (formType)
                {
                    case FormTypeEnum.NonGraph:
                        viewInfo = ViewFormsViewModel.Instance.GetById(controlId);
                        break;

                    case FormTypeEnum.Tranche:
                        // The decoded tranche id is replaced by its fiscal term id before the
                        // lookup.
                        controlId = ViewManager.FiscalTermIdFromControlId(controlId);
                        viewInfo = ViewFormsViewModel.Instance.GetById(controlId);
                        break;

                    case FormTypeEnum.Graph:
                        viewInfo = new Graphics.GraphDocumentInfo(controlId);
                        break;
                }

                // A pane cached by ViewManager for this type and id gives its view to the new
                // pane; otherwise the document is opened fresh.
                var cachedPane = ViewManager.GetCachedPane(viewInfo.FormType, viewInfo.ControlId);
                if (cachedPane != null && cachedPane.Pane != null)
                {
                    OpenViewManagerCachedView(viewInfo, cachedPane, e.NewPane);
                }
                else if (!OpenDocumentView(viewInfo, e.NewPane) && !_missingForms.Any(p => p.Item2 == e.NewPane))
                {
                    var s = e.NewPane.Header is string ? e.NewPane.Header.ToString() : null;
                    _missingForms.Add(new Tuple<string, ContentPane>(s, e.NewPane));
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0,
                    "MainWindow.OnXamDockManagerInitializePaneContent",
                    new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }
        }

        private void RefreshUsed(FormTypeEnum addedType, int controlId)
        {
            // Graphs refresh the graph list; NonGraph and Tranche both refresh the forms list;
            // other types refresh nothing.
            switch (addedType)
            {
                case FormTypeEnum.Graph:
                    GraphList.SearchableView.RefreshUsed(addedType, controlId);
                    break;
                case FormTypeEnum.NonGraph:
                case FormTypeEnum.Tranche:
                    FormsList.SearchableView.RefreshUsed(addedType, controlId);
                    break;
            }
        }

        /// <summary>
        ///     Called when adding a new view from the view creation dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void OnNewView(object sender, PhdEventArgs<Tuple<string, int>> ea)
        {
            if (ea.Data is Tuple<string, int>)
            {
                var view = (Tuple<string, int>)ea.Data;
                // A blank view name is ignored.
                if (string.IsNullOrWhiteSpace(view.Item1)) return;

                // The trimmed name is matched against the reloaded labels, so surrounding spaces
                // from the dialog do not block the match.
                var newViewName = view.Item1.Trim();

                // The list is reloaded so the new view is present. The selection and current view
                // id are then set between IncrementLoading and DecrementLoading, which must stay
                // paired.
                _lvm.Load();
                PhdBaseCl<UserViewsCl>.IncrementLoading();
                // Find returns the first view with that label; if none matches, the current view
                // id is left unchanged.
                _lvm.SelectedItem = _lvm.WorkList.Find(af => af.Label == newViewName);
                if (_lvm.SelectedItem != null)
                    CurrentUserClass.Instance.CurrentViewId = _lvm.SelectedItem.ViewsXamlId;
                PhdBaseCl<UserViewsCl>.DecrementLoading();

                // Hotkeys are rebuilt after the list changes so they refer to the current set of
                // views.
                UpdateViewsHotKeys();
            }
        }

        private void OnViewRenamed(object sender, PhdEventArgs<Tuple<string, string>> ea)
        {
            var args = ea.Data as Tuple<string, string>;
            if (args == null) return;

            // Both names from the event tuple are passed to ViewsLoader in tuple order.
            ViewsLoader.RenameView(args.Item1, args.Item2);

            UpdateViewsHotKeys();
        }

        private void OnViewDeleted(object sender, PhdEventArgs<string> ea)
        {
            var viewName = ea.Data as string;
            // A null or empty name deletes nothing and leaves the hotkeys unchanged.
            if (string.IsNullOrEmpty(viewName)) return;

            ViewsLoader.DeleteView(viewName);

            UpdateViewsHotKeys();
        }

        /// <summary>
        ///     Opens the main view content for the passend document type.
        /// </summary>
        /// <param name="viewInfo"></param>
        /// <param name="dropEventArgs"></param>
        /// <returns></returns>
        private bool OpenDocumentView(IDocumentViewInfo viewInfo, DragDropEventArgs dropEventArgs = null)
        {
            // Without an open case (CaseId not positive) only the Models form may open.
            if (viewInfo == null) return false;
            if (CurrentCaseCl.Instance.CaseId <= 0 && viewInfo.ControlId != PrivaraFormId.Models)
                return false;

            var isValidContainer = false;
            // The current override cursor is saved so the finally block can restore it; if there
            // was none, MouseManager clears the busy cursor instead.
            var cursor = Mouse.OverrideCursor;
            MouseManager.SetCursor(true);
            ContentPane contentPane = null;
            try
            {
                // An already-open pane is activated and the method returns false, since no new
                // container was filled; for graphs the pane is looked up so the finally block can
                // still focus its chart.
                if (ViewManager.ActivatePane(viewInfo.ControlId, viewInfo.FormType, false))
                {
                    if (viewInfo.FormType == FormTypeEnum.Graph)
                    {
                        var pane = ViewManager.PanesInView.FirstOrDefault(p =>
                            p.AddedType == viewInfo.FormType && p.ControlId == viewInfo.ControlId);
                        if (pane != null) contentPane = pane.Pane;
                    }

                    return false;
                }

                // The dock manager first tries to create the document at the drop position; when
                // it returns null, a plain pane is created and placed by DockContentPane.
                contentPane = Dm.CreateDocumentFromDrag(viewInfo.Label, "Loading...", dropEventArgs, _defaultLocations);
                if (contentPane == null)
                {
                    contentPane = new ContentPane();
                    DockContentPane(contentPane, viewInfo.FormType);
                }

                // The result of the ContentPane overload becomes the return value; an exception in
                // this block is swallowed and leaves false.
                isValidContainer = OpenDocumentView(viewInfo, contentPane);
                contentPane.Activate();
                contentPane.BringIntoView();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (cursor == null)
                    MouseManager.SetCursor(false);
                else
                    Mouse.OverrideCursor = cursor;
                // Dock indicators are cleared only for drag-and-drop opens, and a failure there is
                // logged without affecting the result.
                if (dropEventArgs != null)
                    try
                    {
                        XamDockManager1.ClearDockIndicators();
                    }
                    catch (Exception e)
                    {
                        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "MainWindow.OpenGraph",
                            new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
                    }
                // When the active graph lives in this pane, its chart gets focus and forecast mode
                // is selected; this also runs on the already-open path.
                if (viewInfo.FormType == FormTypeEnum.Graph && contentPane != null &&
                    Graphics.GraphManager.ActiveGraph != null &&
                    Graphics.GraphManager.ActiveGraph.WindowContentPane == contentPane)
                {
                    Graphics.GraphManager.ActiveGraph.SetChartFocus();
                    Graphics.GraphManager.SelectForecastMode();
                }
            }

            return isValidContainer;
        }

        /// <summary>
        ///     Determines the corresponding content pane to be used based on the document type and auto-pinning settings.
        /// </summary>
        /// <param name="contentPane"></param>
        /// <param name="formType"></param>
        private void DockContentPane(ContentPane contentPane, FormTypeEnum formType)
        {
            // Classic layout placement wins when it handles the pane. Otherwise the modifier keys
            // choose the tab group: Ctrl+Shift the fourth, Shift the third, Ctrl the second, none
            // the main. The combined check must come first or it would never be reached.
            if (ViewsLoader.DockClassicPane(contentPane, formType)) return;

            if (PHDWinWPFHelper.ControlKeyIsDown && PHDWinWPFHelper.ShiftKeyIsDown) {
                FourthTabGroup.Items.Add(contentPane);
                return;
            }
            if (PHDWinWPFHelper.ShiftKeyIsDown) {
                ThirdTabGroup.Items.Add(contentPane);
                return;
            }
            if (PHDWinWPFHelper.ControlKeyIsDown) {
                SecondTabGroup.Items.Add(contentPane);
                return;
            }
            MainTabGroup.Items.Add(contentPane);
        }

        private void OpenFormAsSidePane(string containerPaneName, int formId, FormTypeEnum formType = FormTypeEnum.NonGraph)
        {
            try
            {
                // An existing pane for the form is activated instead of opening a second one.
                if (ViewManager.ActivatePane(formId, formType, true)) return;
                IDocumentViewInfo viewInfo = null;
                switch (formType)
                {
                    case FormTypeEnum.NonGraph:
                        viewInfo = ViewFormsViewModel.Instance.GetById(formId);
                        break;

                    case FormTypeEnum.Tranche:
                        var id = ViewManager.FiscalTermIdFromControlId(formId);
                        viewInfo = ViewFormsViewModel.Instance.GetById(id);
                        break;

                    case FormTypeEnum.Graph:
                        viewInfo = new Graphics.GraphDocumentInfo(formId);
                        break;
                }

                // Unknown forms are ignored before any pane is created.
                if (viewInfo == null) return;

                var contentPane = new ContentPane { IsPinned = true };
                // A pane whose document fails to open is never added to the window.
                if (!OpenDocumentView(viewInfo, contentPane)) return;

                var style = TryFindResource("FlyoutContentPaneStyle") as Style;
                if (style != null)
                    contentPane.Style = style;

                // Flyout animation is turned off while the side pane is placed; the finally block
                // always sets it back to Resize.
                Dm.FlyoutAnimation = PaneFlyoutAnimation.None;
                // The container is matched by name prefix because new containers get a GUID
                // suffix.
                var splitPane = Dm.Panes.FirstOrDefault(p => p.Name.StartsWith(containerPaneName));
                if (splitPane == null)
                {
                    var name = containerPaneName + Guid.NewGuid().ToString("N");
                    // A new container is 500 wide, docked left, and inserted at index 1 of the
                    // dock manager's panes; an existing one is reset to width 500.
                    splitPane = new SplitPane { Width = 500, Name = name };
                    // The automation id keeps the base name without the GUID, so it stays the same
                    // across runs.
                    splitPane.SetValue(AutomationProperties.AutomationIdProperty, containerPaneName);
                    XamDockManager.SetInitialLocation(splitPane, InitialPaneLocation.DockedLeft);
                    Dm.Panes.Insert(1, splitPane);
                }
                else
                {
                    splitPane.Width = 500;
                }

                splitPane.Panes.Add(contentPane);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e.ExceptionInfo(true), true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0,
                    "OpenFormAsSidePane");
            }
            finally
            {
                Dm.FlyoutAnimation = PaneFlyoutAnimation.Resize;
            }
        }

        /// <summary>
        ///     Opens the main view content for the passend document type.
        /// </summary>
        /// <param name="viewInfo"></param>
        /// <param name="contentPane"></param>
        /// <returns></returns>
        private bool OpenDocumentView(IDocumentViewInfo viewInfo, ContentPane contentPane)
        {
            // Both arguments are required; the same open-case rule as the drag/drop overload
            // applies.
            if (viewInfo == null || contentPane == null) return false;
            if (CurrentCaseCl.Instance.CaseId <= 0 && viewInfo.ControlId != PrivaraFormId.Models)
                return false;

            var valid = false;
            var cursor = Mouse.OverrideCursor;
            MouseManager.SetCursor(true);
            try
            {
                // ViewManager registers the pane for this form, and OnPaneAddedToView runs before
                // any content is built.
                var dockablePane = ViewManager.InitializeFormId(viewInfo, contentPane);
                OnPaneAddedToView(dockablePane, contentPane);

                var label = viewInfo.Label;
                var content = CreateDocumentView(viewInfo);
                // Missing content leaves a text placeholder and an invalid result, but the header,
                // close action and event handlers below are still set.
                if (content == null)
                {
                    contentPane.Content = "Form data not found";
                    valid = false;
                }
                else
                {
                    contentPane.Content = content;
                    // A string Tag on the content overrides the catalogue label in the header.
                    if (content.Tag is string && label != content.Tag.ToString())
                        label = (string)content.Tag;
                }

                contentPane.Header = $" {label}";
                // Closing the pane removes it instead of hiding it.
                contentPane.CloseAction = PaneCloseAction.RemovePane;
                switch (viewInfo.FormType)
                {
                    case FormTypeEnum.Graph:
                        content?.SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.Primary);

                        // Graph panes count as valid even when content is null.
                        valid = true;
                        // The header image index passed is ControlId + 1.
                        contentPane.Image = GetGraphHeaderImage(viewInfo.ControlId + 1);

                        contentPane?.SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.Primary);

                        CopyContentPaneImageToFloatingWindow(contentPane);
                        // A graph id of 0 skips graph initialisation. Otherwise OpeningGraph is
                        // true only while SetActiveGraph runs.
                        var graphId = ViewManager.GraphIdFromControlId(viewInfo.ControlId);
                        if (graphId != 0)
                        {
                            Graphics.GraphManager.InitializeGraphDocument(graphId, contentPane);
                            Graphics.GraphManager.OpeningGraph = true;
                            Graphics.GraphManager.SetActiveGraph(graphId);
                            Graphics.GraphManager.OpeningGraph = false;
                        }

                        break;

                    default:
                        // Empty form content keeps the default pane style; other forms get the
                        // document style, and only non-null content is valid.
                        if (!(content is EmptyFormContent))
                            contentPane.Style = TryFindResource("FormDocumentContentPaneStyle") as Style;
                        valid = content != null;
                        break;
                }

                // A help topic is applied only to valid panes, while the event handlers are
                // attached in every case.
                if (valid) ApplyHelpTopicId(contentPane, viewInfo);
                AddContentPaneEventHandlers(contentPane);
            }
            finally
            {
                if (cursor == null)
                    MouseManager.SetCursor(false);
                else
                    Mouse.OverrideCursor = cursor;
            }

            return valid;
        }
        #endregion
    }
}
