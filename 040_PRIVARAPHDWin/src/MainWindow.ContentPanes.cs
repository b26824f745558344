/*
 * Manages the document panes of the main window's dock manager: it builds form and graph content
 * for views, moves existing content into new panes, caches content across layout changes and tears
 * panes down when they close. AddContentPaneEventHandlers wires each pane to ContentPaneClosing,
 * which prompts to save, disposes edit forms and reports the pane as removed.
 * ViewManager.PanesInView is the shared record of open panes, and OnPaneAddedToView and
 * OnPaneRemovedFromView keep it, the user view model and the used markers in step. Event handlers
 * also rebuild open forms after a save or a static variable change. Layout loading caches panes,
 * loads the saved XAML and then clears the cache.
 */
#nullable enable
#pragma warning disable CS8625
#pragma warning disable CS8618
#pragma warning disable CS8622
#pragma warning disable CS8609
#pragma warning disable CS8604
#pragma warning disable CS8610
namespace PRIVARA.PHDWin;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using Infragistics.DragDrop;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using PRIVARA.Behaviors.Form;
using PRIVARA.Common;
using HelpProvider = PRIVARA.Common.HelpProvider;
using PRIVARA.Constants;
using PRIVARA.Controls;
using static PRIVARA.Controls.Controls.Views.ViewsLoader;
using PRIVARA.EventManager;
using PRIVARA.Graphics;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore.Extensions;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using DialogResult = System.Windows.Forms.DialogResult;

public partial class MainWindow : IMainWindow, IReloadCase, IGraphLoader, IDockParent, INotifyPropertyChanged, IDialogMainWindow
{
    /// <summary>
    /// Picks a help topic for the pane. Every graph gets the Graphs topic, and other views are
    /// matched by control id against screen keys and form ids. An id with no matching case leaves
    /// topicId null, so the pane's current topic is not touched.
    /// </summary>
    private void ApplyHelpTopicId(ContentPane pane, IDocumentViewInfo viewInfo)
    {
        HelpId? topicId = null;

        if (viewInfo.FormType == FormTypeEnum.Graph)
        {
            topicId = HelpId.Graphs;
        }
        else
        {
            switch (viewInfo.ControlId)
            {
                case ScreenKeys.SCREEN_PROJECT_REVIEW:
                    topicId = HelpId.PRMS_Projects;
                    break;
                case ScreenKeys.SCREEN_COMPANY_RESULTS:
                    topicId = HelpId.Reports;
                    break;
                case ScreenKeys.SCREEN_OTHER_CORP_FACTORS:
                    topicId = HelpId.Eco_Options;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_ASSUMPTIONS:
                    topicId = HelpId.General_Scenario_Settings;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_SETTINGS:
                    topicId = HelpId.General_Scenario_Settings;
                    break;
                case ScreenKeys.SCREEN_CAPITAL_RECOVERY:
                    topicId = HelpId.Investments_Depreciation;
                    break;
                case ScreenKeys.SCREEN_BONUS_DEPRECIATION:
                    topicId = HelpId.Depreciation_Methods;
                    break;
                case ScreenKeys.SCREEN_WORKING_CAPITAL:
                    topicId = HelpId.Investments;
                    break;
                case ScreenKeys.SCREEN_OTHER_CORP_TAXES:
                    topicId = HelpId.State_Tax_Template;
                    break;
                case ScreenKeys.SCREEN_ES_ASSUMPTIONS:
                    topicId = HelpId.Eco_Options;
                    break;
                case ScreenKeys.SCREEN_ES_SECTION:
                    topicId = HelpId.Entering_Case_Data;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_CONSTANTS:
                    topicId = HelpId.Static_Variables;
                    break;
                case ScreenKeys.SCREEN_ECON_SECTION:
                    topicId = HelpId.Prices;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_ASSUMPTIONS_DELETED:
                    topicId = HelpId.General_Scenario_Settings;
                    break;

                case ScreenKeys.SCREEN_PROJECT:
                    topicId = HelpId.PRMS_Projects;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_EQUATIONS:
                    topicId = HelpId.Cash_Formulas;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_VALUES_SVS:
                    topicId = HelpId.Scenario_Explanation;
                    break;
                case ScreenKeys.SCREEN_GLOBAL_VALUES_EVS:
                    topicId = HelpId.Scenario_Links;
                    break;
                case ScreenKeys.SCREEN_USER_CONSTANTS:
                    topicId = HelpId.Static_Variables;
                    break;
                case ScreenKeys.SCREEN_EXTERNAL_VALUES:
                    topicId = HelpId.Static_Variables;
                    break;
                case PrivaraFormId.WellboreCompletion:
                    topicId = HelpId.PRMS_Projects;
                    break;
                case PrivaraFormId.ProspectCaseCreator:
                    topicId = HelpId.Prospect_Rig_Scheduler;
                    break;
                case PrivaraFormId.ProjectManager:
                    topicId = HelpId.Prospect_Rig_Scheduler;
                    break;
                case PrivaraFormId.Memo:
                    topicId = HelpId.Prospect_Rig_Scheduler;
                    break;
            }
        }

        if (topicId.HasValue)
        {
            HelpProvider.Help.SetTopicId(pane, topicId.Value);
        }
    }

    /// <summary>
    /// For each open pane whose view appears in the layout's ContentPanes, stores its content,
    /// header and image in viewInfo.CachedContent and strips them from the pane so the same objects
    /// can be placed in a new pane later. Every pane, cached or not, is then closed. Cached panes
    /// have their handlers removed first, so ContentPaneClosing does not run for them and their
    /// cached edit forms are not disposed.
    /// </summary>
    private void CacheOpenViews(ViewDockLayout viewInfo)
    {
        var panesToClose = new List<ContentPane>();

        foreach (var item in ViewManager.PanesInView)
        {
            if (item.Pane == null)
            {
                continue;
            }

            // Panes that do not match are still closed below but lose their content through the
            // normal close path.
            if (viewInfo.ContentPanes.Any(p => p.IsMatch(item)))
            {
                var cachedItem = new CachedContentItem(item.ControlId, item.AddedType, item.Pane.Content, item.Pane.Header, item.Pane.Image);
                viewInfo.CachedContent.Add(cachedItem);

                var pane = item.Pane;
                this.RemoveContentPaneEventHandlers(pane);
                HelpProvider.Help.ClearTopicId(pane);
                pane.Header = null;
                pane.Content = null;
                pane.Image = null;

                // Graph panes are detached from GraphManager. Edit forms are told they are cached,
                // and OpenCachedView later calls OnFormUncached on them.
                if (item.AddedType == FormTypeEnum.Graph)
                {
                    GraphManager.DetachGraphPane(pane);
                }
                else if (cachedItem.Content is UcEditForm editForm)
                {
                    editForm.OnFormCached();
                }
            }

            panesToClose.Add(item.Pane);
        }

        // Closing is deferred to a second loop. ContentPaneClosing, which still runs for uncached
        // panes, calls ViewManager.RemovePane, so the list is not changed while it is being
        // enumerated.
        ViewManager.PanesInView.Clear();

        foreach (var pane in panesToClose)
        {
            pane.ExecuteCommand(ContentPaneCommands.Close);
        }
    }

    /// <summary>
    /// Reattaches content saved by CacheOpenViews to a fresh pane, reversing the caching steps.
    /// Graphs get their icon back when it is an ImageSource, are bound to GraphManager again and
    /// get the Graphs help topic. Real forms, but not the empty placeholder, get the form document
    /// style and are told they are uncached.
    /// </summary>
    private void OpenCachedView(IDocumentViewInfo viewInfo, CachedContentItem cachedContent, ContentPane contentPane)
    {
        contentPane.Header = cachedContent.Header;
        contentPane.Content = cachedContent.Content;
        // With RemovePane, closing the pane removes it rather than keeping it hidden, and
        // ContentPaneClosing handles the cleanup.
        contentPane.CloseAction = PaneCloseAction.RemovePane;
        this.AddContentPaneEventHandlers(contentPane);

        if (viewInfo.FormType == FormTypeEnum.Graph)
        {
            if (cachedContent.Icon is ImageSource icon)
            {
                contentPane.Image = icon;
            }

            this.CopyContentPaneImageToFloatingWindow(contentPane);

            var graphId = ViewManager.GraphIdFromControlId(viewInfo.ControlId);
            // A zero graph id skips graph initialisation, leaving the restored content as is.
            if (graphId != 0)
            {
                GraphManager.InitializeGraphDocument(graphId, contentPane);
            }

            HelpProvider.Help.SetTopicId(contentPane, HelpId.Graphs);
        }
        else if (!(contentPane.Content is EmptyFormContent))
        {
            contentPane.Style = this.TryFindResource("FormDocumentContentPaneStyle") as Style;

            if (contentPane.Content is UcEditForm editForm)
            {
                editForm.OnFormUncached();
            }
        }

        // InitializeFormId must run first because its result is the view pane registered by
        // OnPaneAddedToView.
        var viewPane = ViewManager.InitializeFormId(viewInfo, contentPane);
        this.OnPaneAddedToView(viewPane, contentPane);
    }

    /// <summary>
    /// Moves header, content and, for graphs, image from a pane ViewManager already holds into a
    /// new pane. Each property is copied and then nulled on the old pane, so the content ends up
    /// with only one owner. The old pane's handlers and help topic are removed before the move, so
    /// it no longer reports to this window.
    /// </summary>
    private void OpenViewManagerCachedView(IDocumentViewInfo viewInfo, DockablePane existingPane, ContentPane contentPane)
    {
        var oldPane = existingPane.Pane;
        this.RemoveContentPaneEventHandlers(oldPane);
        HelpProvider.Help.ClearTopicId(oldPane);

        contentPane.Header = oldPane.Header;
        oldPane.Header = null;
        contentPane.Content = oldPane.Content;
        oldPane.Content = null;
        contentPane.CloseAction = PaneCloseAction.RemovePane;
        this.AddContentPaneEventHandlers(contentPane);

        if (viewInfo.FormType == FormTypeEnum.Graph)
        {
            contentPane.Image = oldPane.Image;
            oldPane.Image = null;
            // The old pane is detached from GraphManager before the new one is initialised for the
            // same graph id.
            GraphManager.DetachGraphPane(oldPane);
            this.CopyContentPaneImageToFloatingWindow(contentPane);

            var graphId = ViewManager.GraphIdFromControlId(viewInfo.ControlId);
            if (graphId != 0)
            {
                GraphManager.InitializeGraphDocument(graphId, contentPane);
            }

            HelpProvider.Help.SetTopicId(contentPane, HelpId.Graphs);
        }
        else if (!(contentPane.Content is EmptyFormContent))
        {
            contentPane.Style = this.TryFindResource("FormDocumentContentPaneStyle") as Style;
        }

        var viewPane = ViewManager.InitializeFormId(viewInfo, contentPane);
        this.OnPaneAddedToView(viewPane, contentPane);
    }

    /// <summary>
    /// Builds the control for a view by form type. Any form type not listed returns null.
    /// </summary>
    private UserControl? CreateDocumentView(IDocumentViewInfo viewInfo)
    {
        UserControl? control = null;

        switch (viewInfo.FormType)
        {
            case FormTypeEnum.Graph:
                // If the control id maps to no graph, or CreateGraph returns null, an empty graph
                // control takes its place.
                var graph = ViewManager.GraphFromControlId(viewInfo.ControlId);
                if (graph.HasValue)
                {
                    control = GraphManager.CreateGraph(graph.Value.GraphId, graph.Value.Label, null);
                }

                if (control == null)
                {
                    control = ViewManager.GetEmptyGraphControl(viewInfo.ControlId);
                }

                break;
            case FormTypeEnum.Tranche:
                var formsCl = viewInfo as ViewFormsCl;
                // A tranche form is only built for a ViewFormsCl whose ModelId is positive and
                // whose template is linked in the current case. For example, ModelId 0 or an
                // unlinked template gets the empty form labelled with viewInfo.Label.
                if (formsCl != null && formsCl.ModelId > 0 && CurrentCaseCl.Instance.TemplateIsLinked(formsCl.ModelId))
                {
                    control = this.BuildForm(viewInfo, null);
                }
                else
                {
                    control = ViewManager.GetEmptyFormControl(viewInfo.Label, null);
                }

                break;
            case FormTypeEnum.NonGraph:
                control = this.BuildForm(viewInfo, null);
                break;
        }

        return control;
    }

    /// <summary>
    /// Replaces a pane's content with the empty-form placeholder, disposing the old content if it
    /// is IDisposable. The placeholder label is the pane's header text. A null or empty header
    /// becomes "Not Applicable", which is used for both the header and the label.
    /// </summary>
    private void SetEmptyFormContent(ContentPane pane)
    {
        if (pane.Content is IDisposable disposable)
        {
            disposable.Dispose();
        }

        var label = "Not Applicable";
        var header = pane.Header?.ToString();
        if (string.IsNullOrEmpty(header))
        {
            pane.Header = label;
        }
        else
        {
            label = header;
        }

        pane.Content = ViewManager.GetEmptyFormControl(label, null);
    }

    /// <summary>
    /// Registers the pane with ViewManager and the user view model, then refreshes the used marker
    /// for that form or graph id.
    /// </summary>
    private void OnPaneAddedToView(DockablePane viewPane, ContentPane contentPane)
    {
        ViewManager.AddPane(viewPane);
        UserViewsViewModel.Instance.AddViewContent(viewPane);
        this.RefreshUsed(viewPane.AddedType, viewPane.ControlId);
    }

    /// <summary>
    /// Clears the record of the maximised pane if it is this one, then undoes OnPaneAddedToView. A
    /// pane that ViewManager cannot resolve to a form type and id is left out of the view lists.
    /// </summary>
    private void OnPaneRemovedFromView(ContentPane contentPane)
    {
        if (this._maxedPane == contentPane)
        {
            this._maxedPane = null;
            this._maxedPaneWasDocked = false;
        }

        if (!ViewManager.GetFormIdAndType(contentPane, out var formType, out int controlId))
        {
            return;
        }

        ViewManager.RemovePane(formType, controlId);
        UserViewsViewModel.Instance.RemoveViewContent(formType, controlId);
        this.RefreshUsed(formType, controlId);
    }

    /// <summary>
    /// Reuses editForm when one is given and otherwise creates one titled with the view label. In
    /// both cases AssignFormContent loads the view, so OnFormSaved can refresh a form in place.
    /// </summary>
    private UcEditForm BuildForm(IDocumentViewInfo formInfo, UcEditForm? editForm = null)
    {
        if (editForm == null)
        {
            editForm = new UcEditForm(formInfo.Label);
        }

        editForm.AssignFormContent(formInfo);
        return editForm;
    }

    /// <summary>
    /// Opens a view requested by event. A ViewFormsCl is opened directly, and a GraphStruc is
    /// wrapped in GraphDocumentInfo. No drop event is passed, and other data is ignored.
    /// </summary>
    private void OnOpenDocument(object sender, PhdEventArgs<string> ea)
    {
        if (ea.Data is ViewFormsCl formsCl)
        {
            this.OpenDocumentView(formsCl, (DragDropEventArgs?)null);
            return;
        }

        if (ea.Data is GraphStruc graph)
        {
            this.OpenDocumentView(new GraphDocumentInfo(graph.GraphId, graph.GraphOrder, graph.Label), (DragDropEventArgs?)null);
        }
    }

    /// <summary>
    /// Opens a view dropped on the dock manager, but only when a case is open (CaseId above zero).
    /// A view already shown is not opened again.
    /// </summary>
    private void OnDragDropOpenDocument(object sender, PhdEventArgs<string> ea)
    {
        if (CurrentCaseCl.Instance.CaseId <= 0)
        {
            return;
        }

        if (!(ea.Data is FormToDockManagerDragData dragData))
        {
            return;
        }

        if (dragData.Form is ViewFormsCl formsCl)
        {
            // Forms are checked by ControlId among non-graph panes, and graphs by GraphOrder among
            // graph panes, because a graph pane's ControlId holds the graph order.
            if (ViewManager.PanesInView.Any(x => x.ControlId == formsCl.ControlId && x.AddedType != FormTypeEnum.Graph))
            {
                return;
            }

            this.OpenDocumentView(formsCl, dragData.DropEvent);
            return;
        }

        if (dragData.Form is GraphStruc graphData)
        {
            if (ViewManager.PanesInView.Any(x => x.ControlId == graphData.GraphOrder && x.AddedType == FormTypeEnum.Graph))
            {
                return;
            }

            this.OpenDocumentView(new GraphDocumentInfo(graphData.GraphId, graphData.GraphOrder, graphData.Label), dragData.DropEvent);
        }
    }

    private bool OnGraphAddedToCase(object sender, PhdEventArgs<string> ea)
    {
        // The event data must be a boxed int graph control id; any other type makes this cast
        // throw.
        this.UpdateGraph((int)ea.Data);
        return false;
    }

    /// <summary>
    /// Refreshes a graph only where a pane already shows it. With no open case or no matching pane
    /// nothing happens, and otherwise the view is reopened into that existing pane.
    /// </summary>
    public void UpdateGraph(int controlId)
    {
        if (CurrentCaseCl.Instance.CaseId <= 0)
        {
            return;
        }

        var graphInfo = new GraphDocumentInfo(controlId);
        var viewPane = ViewManager.GetPane(graphInfo);
        if (viewPane == null)
        {
            return;
        }

        this.OpenDocumentView(graphInfo, viewPane.Pane);
    }

    /// <summary>
    /// Runs when a pane is closing. It first gives a saveable form a chance to save, then handles
    /// the maximised state and the Project Manager prompt, and finally tears the pane down and
    /// reports it as removed.
    /// </summary>
    private void ContentPaneClosing(object sender, PaneClosingEventArgs e)
    {
        if (!(sender is ContentPane pane))
        {
            return;
        }

        // While ViewManager is closing all panes, this per-form prompt is skipped.
        if (!ViewManager.ClosingAllPanes && pane.Header is string header)
        {
            var form = ViewManager.GetFormFromContentPane(pane);
            if (form is ISaveableForm saveableForm)
            {
                var result = this.PromptToSaveFormOnClose(saveableForm, header);
                // Only an explicit false result cancels the close and leaves the pane intact.
                if (result == false)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        if (this.InMaximizedState && this._maxedPane == pane)
        {
            this.ResetMaximizedState();
        }

        // The Project Manager pane is recognised by its trimmed header text. Yes saves and No
        // closes without saving. Cancel keeps the pane open except during close-all.
        if (pane.Header.ToString().Trim() == "Project Manager" && ProjectsViewModel.CanSave())
        {
            var saveAction = SaveActions.Save;
            var message = "There are unsaved changes in the Project Manager.\r\n \r\nDo you want to apply your changes?\r\n";
            switch (DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle, PrivaraMessageBoxButtons.YesNoCancel, PrivaraMessageBoxModes.Question))
            {
                case PrivaraDialogResults.Yes:
                    saveAction = SaveActions.Save;
                    break;
                case PrivaraDialogResults.No:
                    saveAction = SaveActions.No;
                    break;
                case PrivaraDialogResults.Cancel:
                    // Closing all panes cannot be cancelled pane by pane, so there Cancel only
                    // skips the save.
                    if (!ViewManager.ClosingAllPanes)
                    {
                        e.Cancel = true;
                        return;
                    }
                    saveAction = SaveActions.Cancel;
                    break;
            }

            if (saveAction == SaveActions.Save)
            {
                ProjectsViewModel.Instance.Save();
            }
        }

        // Handlers go first so the pane raises no further events into this window. The pane then
        // leaves the main tab group, and its edit form is disposed and detached.
        this.RemoveContentPaneEventHandlers(pane);
        HelpProvider.Help.ClearTopicId(pane);

        if (this.MainTabGroup.Items.Contains(pane))
        {
            this.MainTabGroup.Items.Remove(pane);
        }

        if (pane.Content is UcEditForm editForm)
        {
            editForm.Dispose();
            pane.Content = null;
        }

        // A pane without a SerializationId stops here and is not passed to OnPaneRemovedFromView.
        if (pane.SerializationId == null)
        {
            return;
        }

        this.OnPaneRemovedFromView(pane);
    }

    private void AddContentPaneEventHandlers(ContentPane pane)
    {
        // Removing first means repeated calls on the same pane leave each handler attached once.
        this.RemoveContentPaneEventHandlers(pane);
        pane.OptionsMenuOpening += this.OnContentPaneOptionsMenuOpening;
        pane.ExecutingCommand += this.OnContentExecutingCommand;
        pane.ExecutedCommand += this.OnContentPaneExecutedCommand;
        pane.Closing += this.ContentPaneClosing;
    }

    private void RemoveContentPaneEventHandlers(ContentPane pane)
    {
        // Unsubscribing a handler that is not attached has no effect, so this can be called on any
        // pane.
        pane.OptionsMenuOpening -= this.OnContentPaneOptionsMenuOpening;
        pane.ExecutingCommand -= this.OnContentExecutingCommand;
        pane.ExecutedCommand -= this.OnContentPaneExecutedCommand;
        pane.Closing -= this.ContentPaneClosing;
    }

    /// <summary>
    /// Acts only when no user load and no login is in progress. It then refreshes titles on all
    /// graphs and persists the ribbon settings. Both arguments are ignored.
    /// </summary>
    public void SetShowTitles(object sneder, object data)
    {
        if (CurrentUserClass.Loading == 0L && this._loggingIn == 0)
        {
            GraphManager.UpdateTitlesOnAllGraphs();
            this.PersistRibbonSettings();
        }
    }

    private void OnActiveGraphChanged(object arg1, PhdEventArgs<string> ea)
    {
        if (!(ea.Data is int graphId))
        {
            return;
        }

        // Records the graph's control id as the active form of the selected user view. Data that
        // is not an int is ignored.
        UserViewsViewModel.Instance.SelectedItem.ActiveForm = ViewManager.ControlIdFromGraphId(graphId);
    }

    /// <summary>
    /// Refreshes every open non-graph pane that shows the saved form. The id is read from the last
    /// underscore-separated part of the pane name.
    /// </summary>
    private void OnFormSaved(object o, PhdEventArgs<string> phdEventArgs)
    {
        if (!(phdEventArgs.Data is ViewFormsCl formsCl))
        {
            return;
        }

        foreach (var viewPane in ViewManager.PanesInView.Where(x => x.AddedType != FormTypeEnum.Graph))
        {
            var pane = viewPane.Pane;
            if (pane == null)
            {
                continue;
            }

            var nameParts = pane.Name.Split(Convert.ToChar("_"));
            if (!nameParts.Any())
            {
                continue;
            }

            var lastPart = nameParts[nameParts.Length - 1];
            // Tranche panes compare the fiscal term mapped from the numeric name part. Other panes
            // compare the text itself, so "Form_12" matches a FormsXamlId of 12.
            if (formsCl.FormType == FormTypeEnum.Tranche)
            {
                if (ViewManager.FiscalTermIdFromControlId(Convert.ToInt32(lastPart)) != formsCl.FormsXamlId)
                {
                    continue;
                }
            }
            else if (lastPart != formsCl.FormsXamlId.ToString(CultureInfo.InvariantCulture))
            {
                continue;
            }

            var editForm = pane.Content as UcEditForm;
            // An edit form that is not initialised is not reused, so BuildForm creates a fresh
            // one.
            if (editForm != null && !editForm.FormIsInitialized)
            {
                editForm = null;
            }

            editForm = this.BuildForm(formsCl, editForm);
            // Content is only replaced when BuildForm returned a new form. The header always takes
            // the possibly renamed label.
            if (pane.Content != editForm)
            {
                pane.Content = editForm;
            }

            pane.Header = formsCl.Label;
        }
    }

    /// <summary>
    /// Rebuilds the fiscal-term form of each open tranche pane. It is skipped while a dialog is
    /// open and for the "StaticVariables_Loaded" notification. The lock on FiscalTerms is taken for
    /// each pane, not for the whole loop.
    /// </summary>
    private void SetStatVarValues(object sender, PhdEventArgs<string> phdEventArgs)
    {
        if (DialogService.Instance.DialogOpen())
        {
            return;
        }

        if (phdEventArgs.SenderLabel == "StaticVariables_Loaded")
        {
            return;
        }

        foreach (var viewPane in ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.Tranche))
        {
            lock (CurrentCaseCl.Instance.FiscalTerms)
            {
                this.BuildFiscalTermForm(viewPane);
            }
        }
    }

    /// <summary>
    /// Performs the same tranche rebuild as SetStatVarValues without the sender-label check, and is
    /// likewise skipped while a dialog is open.
    /// </summary>
    private void ResetSVForms(object sender, PhdEventArgs<string> phdEventArgs)
    {
        if (DialogService.Instance.DialogOpen())
        {
            return;
        }

        foreach (var viewPane in ViewManager.PanesInView.Where(x => x.AddedType == FormTypeEnum.Tranche))
        {
            lock (CurrentCaseCl.Instance.FiscalTerms)
            {
                this.BuildFiscalTermForm(viewPane);
            }
        }
    }

    /// <summary>
    /// Applies a saved user view. A null layout is ignored. Open forms are offered a save and the
    /// used markers in both lists are cleared before the dock layout changes.
    /// </summary>
    private void LoadLayout(UserViewsCl pLayout)
    {
        if (pLayout == null)
        {
            return;
        }

        ViewManager.PromptToSaveAllForms(false);
        this.GraphList.SearchableView.ClearUsed();
        this.FormsList.SearchableView.ClearUsed();

        try
        {
            LoadingViewModel.Instance.StartLoading(this);
            MouseManager.SetCursor(true);
            // Panes are cached before the XAML load and the cache is cleared after it. If the load
            // throws, the clearing is skipped; the error is logged and not rethrown.
            ViewManager.CachePanes();
            this.Dm.LoadLayout(pLayout.ViewXaml, true);
            this.Dm.AllowMaximizeFloatingWindows = true;
            ViewManager.ClearCachePanes();
        }
        catch (Exception ex)
        {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "MainWindow.LoadLayout", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
        }
        finally
        {
            // The loading indicator and the busy cursor are reset whether or not the load
            // succeeded.
            LoadingViewModel.Instance.StopLoading(this, null, 10);
            MouseManager.SetCursor(false);
        }
    }

    private void OnXamDockManagerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Any size change of the dock manager refreshes the lists.
        this.RefreshLists();
    }
}
