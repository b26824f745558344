/*
 * Keeps ribbon tools that the ribbon copies into another toolbar in step with their originals, and
 * handles several window-level events. When a copied tool loads, InitializeCustomRibbonControl
 * asks the ribbon for the original, then routes the pair by control type to a helper that binds
 * the copy to the original control or to the view model the original uses, usually at a smaller
 * size. Scenario selection flows through the window's Scenarios and ActiveScenario properties,
 * which the ribbon box and its copies all bind to. A change is pushed to the project and reverted
 * if the project refuses it, with _updatingScenarios blocking re-entry. Other handlers save a
 * view's dock layout, rebuild fiscal-term form panes, close the login screen, react to a login
 * transfer, and show grid-editor results on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.DockManager.Layouts;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.Controls.Controls.Views;
using PRIVARA.Controls.ScenarioManager;
using PRIVARA.EventManager;
using PRIVARA.Extensions;
using PRIVARA.Graphics;
using PRIVARA.Graphics.Projections;
using PRIVARA.Merge;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.Resources;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.SortFilter;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Font = System.Drawing.Font;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using UserControl = System.Windows.Controls.UserControl;
using PRIVARA.Behaviors;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.ViewModels;
using Binding = System.Windows.Data.Binding;
using ComboBox = System.Windows.Controls.ComboBox;
using PRIVARA.UiCore;
using PRIVARA.UiCore.Interfaces;
using Brushes = System.Windows.Media.Brushes;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Timer = System.Threading.Timer;
using Infragistics.Windows.Editors.Events;

namespace PRIVARA.PHDWin
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IMainWindow
    {
        /// <summary>
        /// Stores the current dock layout into the view record whose ViewsXamlId equals pLayout,
        /// then saves that record through the loaded work list. Listeners get View_Saving before
        /// any lookup, so they hear of the save even when no record matches.
        /// </summary>
        private void SaveView(int pLayout)
        {
            // The event carries the current user's view id, which can differ from pLayout.
            EventMgr.Fire("View_Saving", this, new PhdEventArgs<int>("View Saving", CurrentUser.CurrentViewId));
            var vw = _lvm.WorkList.Find(af => af.ViewsXamlId == pLayout);
            // With no matching record the method leaves before the busy cursor is set, so there is
            // nothing to reset.
            if (vw == null) return;
            MouseManager.SetCursor(true);

            // Save custom layout controls to a single file
            string layout = ViewsLoader.SaveCurrentViewDockLayout(Dm, MainContentHost, vw.Label);
            // If the custom saver returns null or empty, the layout falls back to the dock
            // manager's own serialized layout, so ViewXaml is not left empty by that path.
            if (string.IsNullOrEmpty(layout)) layout = Dm.SaveLayout();
            vw.ViewXaml = layout;
            vw.Save(_lvm.WorkList);
            MouseManager.SetCursor(false);
        }

        /// <summary>
        /// Fills a fiscal-term pane with the form model its control id maps to. It does nothing
        /// while no case is loaded (CaseId of zero or less). A template not linked to the case gets
        /// empty content instead of a form.
        /// </summary>
        private void BuildFiscalTermForm(DockablePane addedPaneCl)
        {
            if (CurrentCaseCl.Instance.CaseId <= 0) return;          
            // ViewManager maps the pane's control id to a form model id. A negative result skips
            // the whole rebuild, so the pane keeps its current content.
            var modelId = CurrentCaseCl.Instance.CaseId <= 0 ? 0 : ViewManager.FiscalTermIdFromControlId(addedPaneCl.ControlId);
            if (modelId >= 0)
            {
                var model = ViewFormsViewModel.Instance.GetById(modelId);
                // A model that is missing or has no form XAML leaves the pane untouched.
                if (model?.FormXaml == null) return;
                if (CurrentCaseCl.Instance.TemplateIsLinked(model.ModelId) == false)
                {
                    SetEmptyFormContent(addedPaneCl.Pane);
                    return;
                }
                // The old content is disposed before BuildForm replaces it, so any resources it
                // holds are released before the new form takes the pane.
                if (((ContentControl)addedPaneCl.Pane).Content is IDisposable v) v?.Dispose();
                var control = BuildForm(model, null);
                // The model's Description is read as a number and stored as the pane's ModelId. A
                // non-numeric Description makes TryParse yield 0, so the pane's ModelId becomes 0.
                int.TryParse(model.Description, out var modelNoteId);
                addedPaneCl.ModelId = modelNoteId;
                // Content is only reassigned when BuildForm returned a different object, which
                // avoids re-setting the same element.
                if (((ContentControl)addedPaneCl.Pane).Content != control)
                {
                    ((ContentControl)addedPaneCl.Pane).Content = control;
                }
                ((HeaderedContentControl)addedPaneCl.Pane).Header = model.Label;
            }

        }

        /// <summary>
        /// Closes the login screen only once the main window is visible and a login screen exists.
        /// Otherwise the call does nothing.
        /// </summary>
        public void CloseLoginWindow()
        {
            if (Visibility == Visibility.Visible && _loginScreen != null)
            {
                _loginScreen.Close();
            }
        }

        /// <summary>
        /// Handles a login handed over through the event manager: e.Data holds the login name. The
        /// second argument to Login is true when no user is signed in yet or the user has no
        /// scenario label.
        /// </summary>
        private bool OnTransferLogin(object sender, PhdEventArgs<string> e)
        {
            if (e.Data == null) return false;
            var loginName = e.Data as string;
            Login(loginName, CurrentUser == null || string.IsNullOrEmpty(CurrentUser.ScenarioLabel));
            // Returning false lets the event continue to other handlers.
            return false;
        }

        /// <summary>
        /// Called when the forecast changes are completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PhdEventArgs{string}"/> instance containing the event data.</param>
        /// <returns>True to stop propagation.</returns>
        private bool OnGridEditorChangesCompleted(object sender, PhdEventArgs<string> e)
        {
            if (e.Data == null)
            {
                return false;
            }

            // The result is either a status text or the path of a results file written by the grid
            // editor.
            var result = e.Data.ToString();
            var dispatcher = Application.Current.Dispatcher;

            // An empty result, the text "No Errors", or a path to a file that does not exist all
            // count as success and only refresh the case list. For example, "No Errors" refreshes,
            // while a path such as an existing results file opens the results dialog instead.
            if (string.IsNullOrEmpty(result) ||
                result == "No Errors" ||
                !File.Exists(result))
            {
                // This check just ensures that we are on the main gui thread.
                // If we are not, we queue up the refresh in the main thread.
                if (dispatcher.CheckAccess())
                {
                    CaseListViewModel.Instance.Refresh();
                }
                else
                {
                    dispatcher.BeginInvoke(new Action(() => CaseListViewModel.Instance.Refresh()));
                }
            }
            else
            {
                // This check just ensures that we are on the main gui thread.
                // If we are not, we queue up the results request in the main thread.
                if (dispatcher.CheckAccess())
                {
                    ShowGridEditorResultsDialog(result);
                }
                else
                {
                    // The file name is passed as a BeginInvoke argument, so the queued call gets
                    // the same string later on the UI thread.
                    dispatcher.BeginInvoke(new Action<string>(ShowGridEditorResultsDialog), result);
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the results file in the shared results list under the "Grid Editor" heading.
        /// </summary>
        private void ShowGridEditorResultsDialog(string fileName)
        {
            ResultsListViewModel.Instance.ShowResults(fileName, "Grid Editor");
        }

        /// <summary>
        /// Gathers the four tab groups and four split panes into the default document locations,
        /// which _defaultLocations holds for later use.
        /// </summary>
        private void OnDockManagerLoaded(object sender, RoutedEventArgs e)
        {
            _defaultLocations = new Extensions.DefaultDocumentLocations(
                MainTabGroup,
                SecondTabGroup,
                ThirdTabGroup,
                FourthTabGroup,
                SplitPaneLeft,
                SplitPaneTop,
                SplitPaneRight,
                SplitPaneBottom);
        }

        /// <summary>
        /// Runs when a ribbon tool loads and wires it up when it is a copy of a tool placed
        /// elsewhere. XamRibbon.GetOriginalTool returns the tool it was copied from. The original
        /// itself, or a tool with no original, is left as is. For example, a copy of the combo
        /// named ScenarioBox goes to InitializeRibbonComboBoxClone and then InitializeScenarioBox,
        /// so it shares the window's scenario list and selection.
        /// </summary>
        private void InitializeCustomRibbonControl(object sender, RoutedEventArgs e)
        {
            // Only these tool types are handled. Any other sender returns at once.
            if (!(sender is RibbonComboBox) && !(sender is RibbonTextBox) && !(sender is RibbonNumberEditor) && !(sender is RibbonLinkedDateButton) 
                && !(sender is RibbonDateTimeEditor) && !(sender is DateTimeEditor) && !(sender is RibbonDropDownButton) && !(sender is RibbonCustomButton) && !(sender is RibbonMultiColumnComboBox)) return;
            try
            {
                var targetCombo = sender as FrameworkElement;
                var clone = XamRibbon.GetOriginalTool(targetCombo);
                
                // When the sender is its own original, or has none, it is not a copy and needs no
                // rebinding.
                if (clone == null || ReferenceEquals(targetCombo, clone)) return;
                // Only copies get this tighter margin. Originals keep their XAML layout.
                targetCombo.Margin = new Thickness(3, 0, 1, 0);

                if (targetCombo is RibbonComboBox || targetCombo is RibbonMultiColumnComboBox || targetCombo is RibbonDropDownButton)
                {
                    // Drop-down buttons take this path too. The as casts yield null for any tool
                    // that is not a ComboBox, and the helper then returns without change.
                    InitializeRibbonComboBoxClone(clone as ComboBox, targetCombo as System.Windows.Controls.ComboBox);
                }
                else if (targetCombo is RibbonTextBox)
                {
                    AddTextBoxBinding(clone as RibbonTextBox, targetCombo as RibbonTextBox);
                }
                else if (targetCombo is RibbonNumberEditor)
                {
                    InitializeRibbonNumberEditorClone(clone as RibbonNumberEditor, targetCombo as RibbonNumberEditor);
                }
                else if (targetCombo is RibbonDateTimeEditor)
                {
                    // The date editors are matched by their own Name in the helper, not by the
                    // original, so the original tool is not passed.
                    IinitializeDateTimeEditorClone(targetCombo as RibbonDateTimeEditor);
                }
                else if (targetCombo is DateTimeEditor)
                {
                    IinitializeDateTimeEditorClone(targetCombo as DateTimeEditor);
                }
                else if (targetCombo is RibbonLinkedDateButton)
                {
                    InitializeLinkedDateButtonClone(clone as RibbonLinkedDateButton, targetCombo as RibbonLinkedDateButton);
                }
                else if (targetCombo is RibbonCustomButton)
                {
                    InitializeButtonClone(clone as RibbonCustomButton, targetCombo as RibbonCustomButton);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binds a copied number editor to the segment property its original edits, chosen by the
        /// original's Name. The window field with that name, which is the original, is handed on as
        /// the source for Tag, IsEnabled and Visibility. A Name with no case gets no bindings but
        /// is still resized below.
        /// </summary>
        private void InitializeRibbonNumberEditorClone(RibbonNumberEditor sourceTextBox, RibbonNumberEditor targetTextBox)
        {
            if (sourceTextBox == null) return;
            switch (sourceTextBox.Name)
            {
                case "BegCumTextBox":
                    AddProjectionTextBoxBinding(BegCumTextBox, targetTextBox, "BegCum", true);
                    break;
                case "QiTextBox":
                    AddProjectionTextBoxBinding(QiTextBox, targetTextBox, "QiValue", true);
                    break;
                case "DeTextBox":
                    // DeclineString and DeclineMinString are text properties, so isValue is false
                    // and the editor's Text is bound instead of its Value.
                    AddProjectionTextBoxBinding(DeTextBox, targetTextBox, "DeclineString", false);
                    break;
                case "EndCumTextBox":
                    AddProjectionTextBoxBinding(EndCumTextBox, targetTextBox, "EndCum", true);
                    break;
                case "YearsTextBox":
                    AddProjectionTextBoxBinding(YearsTextBox, targetTextBox, "NumberOfYears", true);
                    break;
                case "QfTextBox":
                    AddProjectionTextBoxBinding(QfTextBox, targetTextBox, "QfValue", true);
                    break;
                case "BFactTextBox":
                    AddProjectionTextBoxBinding(BFactTextBox, targetTextBox, "BFactorValue", true);
                    break;
                case "VolTextBox":
                    AddProjectionTextBoxBinding(VolTextBox, targetTextBox, "VolumeValue", true);
                    break;
                case "DeclineMinTextBox":
                    AddProjectionTextBoxBinding(DeclineMinTextBox, targetTextBox, "DeclineMinString", false);
                    break;
            }
            // These size limits apply to every copied number editor, matched or not.
            targetTextBox.FontSize = 11;
            targetTextBox.MinWidth = 60;
            targetTextBox.MaxWidth = 100;
            targetTextBox.MaxHeight = 18;
        }


        /// <summary>
        /// Makes a copied text box mirror its original: the Tag is copied once, IsEnabled follows
        /// the original, and Text is bound two-way. Either null argument makes it a no-op.
        /// </summary>
        private static void AddTextBoxBinding(TextBox source, TextBox target)
        {
            if (source == null || target == null) return;
            target.Tag = source.Tag;
            target.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = source });
            // With PropertyChanged as trigger, each keystroke in the copy is written straight to
            // the original's Text, so both show the same text while typing.
            target.SetBinding(TextBox.TextProperty, new Binding("Text")
            {
                Source = source,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Tag, IsEnabled and Visibility follow the original editor, but the data comes from the
        /// forecast editor's selected segment, not from the original. For example, path "QiValue"
        /// with isValue true binds Value to GraphManager.Editor.SelectedSegmentEditor.QiValue.
        /// </summary>
        private void AddProjectionTextBoxBinding(RibbonNumberEditor source, RibbonNumberEditor target, string path, bool isValue)
        {
            target.Tag = source.Tag;
            target.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = source });
            target.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = source });

            if (isValue)
            {
                // The path goes through SelectedSegmentEditor on the editor object, so the binding
                // follows a change of selected segment. Edits are written back only when the field
                // loses focus, and data errors surface as validation errors on the copy.
                var b = new Binding(nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + path)
                {
                    Source = GraphManager.Editor,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                target.SetBinding(ValueEditor.ValueProperty, b);
            }
            else
            {
                // Same binding as above, but on Text, for segment properties exposed as strings.
                var b = new Binding(nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + path)
                {
                    Source = GraphManager.Editor,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                target.SetBinding(ValueEditor.TextProperty, b);
            }
        }

        /// <summary>
        /// Binds a copied ribbon date editor by its own Name. Begin and end dates bind to the
        /// selected segment object at the time of the call. The walk-date spinner binds to the
        /// forecast editor view model, which also supplies its spin step and allowed range. An
        /// editor whose Value is already bound is skipped, so repeated Loaded events do not stack
        /// bindings.
        /// </summary>
        private void IinitializeDateTimeEditorClone(RibbonDateTimeEditor editor)
        {
            if (editor == null || editor.GetBindingExpression(ValueEditor.ValueProperty) != null) return;

            string pathToPropertyToBind = null;
            object dataSource = null;
            switch (editor.Name)
            {
                case "BegDateXamEditor":
                    pathToPropertyToBind = nameof(ProjectionSegment.BegDate);
                    // dataSource is the segment object selected now, not a path through the
                    // editor, so this binding stays on that segment if the selection changes
                    // later.
                    dataSource = GraphManager.Editor.SelectedSegmentEditor;
                    break;
                case "EndDateXamEditor":
                    pathToPropertyToBind = nameof(ProjectionSegment.EndDate);
                    dataSource = GraphManager.Editor.SelectedSegmentEditor;
                    break;
                case "WalkProductDateSpinner":
                    pathToPropertyToBind = "WalkDate";
                    dataSource = ForecastEditorViewModel.Instance;
                    // The DataContext is set for this spinner only, next to the binding Sources
                    // set below.
                    editor.DataContext = dataSource;
                    editor.SetBinding(XamMaskedEditor.SpinIncrementProperty, new Binding("WalkIncrement") { Source = dataSource });
                    editor.SetBinding(ValueEditor.ValueConstraintProperty, new Binding("WalkConstraint") { Source = dataSource });
                    break;
            }

            // Names outside the three cases, or a null selected segment, leave the editor unbound
            // and at its XAML size.
            if (pathToPropertyToBind == null || dataSource == null) return;

            var binding = new Binding(pathToPropertyToBind)
            {
                Source = dataSource,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                NotifyOnSourceUpdated = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true,
            };

            // The DateTimeRule is looked up from the entry grid's resources. When it is not found
            // the binding works without that rule.
            var validationRule = EntryDataGrid.TryFindResource("DateTimeRule") as DateTimeRule;
            if (validationRule != null)
            {
                binding.ValidationRules.Add(validationRule);
            }

            editor.SetBinding(ValueEditor.ValueProperty, binding);
            // IsEnabled is taken from the data source's own IsEnabled property, not from the
            // original control.
            editor.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = dataSource });

            editor.FontSize = 11;
            editor.MinWidth = 100;
            editor.MaxWidth = 140;
            editor.MaxHeight = 19;
        }


        /// <summary>
        /// Same binding steps as the overload above, for a plain DateTimeEditor copy. The three
        /// names, sources, validation rule and size limits match.
        /// </summary>
        private void IinitializeDateTimeEditorClone(DateTimeEditor editor)
        {
            if (editor == null || editor.GetBindingExpression(ValueEditor.ValueProperty) != null) return;

            string pathToPropertyToBind = null;
            object dataSource = null;
            switch (editor.Name)
            {
                case "BegDateXamEditor":
                    pathToPropertyToBind = nameof(ProjectionSegment.BegDate);
                    dataSource = GraphManager.Editor.SelectedSegmentEditor;
                    break;
                case "EndDateXamEditor":
                    pathToPropertyToBind = nameof(ProjectionSegment.EndDate);
                    dataSource = GraphManager.Editor.SelectedSegmentEditor;
                    break;
                case "WalkProductDateSpinner":
                    pathToPropertyToBind = "WalkDate";
                    dataSource = ForecastEditorViewModel.Instance;
                    editor.DataContext = dataSource;
                    // The spin step and the allowed range come from the forecast editor view
                    // model, so the spinner's steps and limits follow that model.
                    editor.SetBinding(XamMaskedEditor.SpinIncrementProperty, new Binding("WalkIncrement") { Source = dataSource });
                    editor.SetBinding(ValueEditor.ValueConstraintProperty, new Binding("WalkConstraint") { Source = dataSource });
                    break;
            }

            // An unmatched name or a null selected segment leaves this editor without bindings.
            if (pathToPropertyToBind == null || dataSource == null) return;

            var binding = new Binding(pathToPropertyToBind)
            {
                Source = dataSource,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                NotifyOnSourceUpdated = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true,
            };

            DateTimeRule validationRule = EntryDataGrid.TryFindResource("DateTimeRule") as DateTimeRule;
            if (validationRule != null)
            {
                binding.ValidationRules.Add(validationRule);
            }

            editor.SetBinding(ValueEditor.ValueProperty, binding);
            editor.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = dataSource });

            editor.FontSize = 11;
            editor.MinWidth = 100;
            editor.MaxWidth = 140;
            editor.MaxHeight = 19;
        }

        /// <summary>
        /// Hack to support the fact that ribbon controls are cloned into the main tool bar when selected.
        /// The datacontext of the clone is preserved, but Id,Name properties are not, so we can not bind the actual control. 
        /// Instead, we bind some companion properties set xaml.
        /// When installed, it clones the original xaml control properties from xaml originals, and then sets it's own data context.
        /// </summary>
        /// <param name="sourceCombo">The original (cloned tool).</param>
        /// <param name="targetCombo">This intended clone recipient.</param>
        private void InitializeRibbonComboBoxClone(ComboBox sourceCombo, ComboBox targetCombo)
        {
            // Both boxes must be ComboBoxes. A drop-down button that is not one arrives here as
            // null and is left as it is.
            if (targetCombo == null || sourceCombo == null) return;

            switch (sourceCombo.Name)
            {
                case "ProjectBox":
                    InitializeProjectBox(targetCombo);
                    break;
                case "ScenarioBox":
                    InitializeScenarioBox(targetCombo);
                    break;
                case "SortBox":
                    InitializeSortBox(targetCombo);
                    break;
                case "FilterBox":
                    InitializeFilterBox(targetCombo);
                    break;
                case "LayoutsEditor":
                    // The layout and report boxes force a display path ("Label", "Text"), which
                    // overrides the original's DisplayMemberPath.
                    InitializeClonedComboBox(sourceCombo, targetCombo, "Label");
                    break;
                case "ReportDefinitionComboBox":
                    InitializeClonedComboBox(sourceCombo, targetCombo, "Text");
                    break;
                case "PhaseConfigComboBox":
                    InitializeQatPhaseConfigComboBox(targetCombo);
                    break;
                case "PrecedenceComboBox":
                    InitializePrecedenceComboBox(targetCombo);
                    break;
                case "AddSegButton":
                    InitializeClonedComboBox(sourceCombo, targetCombo);
                    targetCombo.FontSize = 11;
                    // The add-segment copy returns early, so it gets only the smaller font and
                    // keeps its own width and height limits.
                    return;
                default:
                    InitializeClonedComboBox(sourceCombo, targetCombo);
                    break;
            }

            // Every other branch ends here, so each copied combo box gets the same font and size
            // limits.
            targetCombo.FontSize = 11;
            targetCombo.MinWidth = 100;
            targetCombo.MaxWidth = 140;
            targetCombo.MaxHeight = 18;
        }

        /// <summary>
        /// The copy reads the project list from the window's Projects. Its SelectedItem binds to
        /// ActiveProjectItem on the project properties view model set as DataContext just before.
        /// </summary>
        private void InitializeProjectBox(ComboBox projectBox)
        {
            projectBox.DataContext = ProjectPropertiesViewModel.Instance;
            projectBox.ItemsSource = Projects;
            projectBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("ActiveProjectItem"));
            // Refreshes the item views so the copy shows the current projects when it first
            // appears.
            projectBox.Items.Refresh();
        }

        /// <summary>
        /// Bound by the scenario box and its copies. Setting a non-null scenario also tells the
        /// case list whether the scenario is linked: only when it is in links and is not the parent
        /// link. For example, IsInLinks true and IsParentLink false sets IsScenarioLinked to true.
        /// A null value keeps the old flag but still raises PropertyChanged.
        /// </summary>
        public ScenarioViewModel ActiveScenario
        {
            get { return _activeScenario; }

            set
            {
                _activeScenario = value;

                if (_activeScenario != null)
                {
                    CaseListViewModel.Instance.IsScenarioLinked = _activeScenario.IsInLinks && !_activeScenario.IsParentLink;
                }

                OnPropertyChanged(nameof(ActiveScenario));
            }
        }

        /// <summary>
        /// Update the current list of available scenarios
        /// </summary>        
        public ObservableCollection<ScenarioViewModel> Scenarios { get; private set; }

        /// <summary>
        /// Update current scenario collection bound to the UI
        /// </summary>
        /// <param name="collection">Scenarios collection</param>
        /// <param name="activeScenario">Active scenario object</param>
        public void GetActiveScenarioData(out IEnumerable collection, out object activeScenario)
        {
            // Scenarios may be null before the scenario data is loaded. Callers then get a null
            // collection.
            collection = Scenarios != null ? Scenarios : null;
            activeScenario = ActiveScenario;
        }

        /// <summary>
        /// Accepts only a ScenarioViewModel already in Scenarios. Anything else, or a call before
        /// Scenarios exists, is ignored.
        /// </summary>
        public void SetActiveScenario(object scenario)
        {
            if (Scenarios != null && scenario is ScenarioViewModel && Scenarios.Contains(scenario))
            {
                ActiveScenario = (ScenarioViewModel) scenario;
            }
        }

        /// <summary>
        /// Binds the main ribbon ScenarioBox on the first call only. _scenariosDataLoaded keeps
        /// later calls from binding it again.
        /// </summary>
        private void InitializeScenarioBox()
        {
            if (!_scenariosDataLoaded)
            {
                _scenariosDataLoaded = true;
                InitializeScenarioBox(ScenarioBox);
            }
        }

        /// <summary>
        /// Binds any scenario combo box, original or copy, to this window's Scenarios and
        /// ActiveScenario. Because all of them share one source, choosing in one shows the same
        /// selection in the others.
        /// </summary>
        private void InitializeScenarioBox(ComboBox projectBox)
        {
            projectBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Scenarios") { Source = this });
            projectBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("ActiveScenario") { Source = this, Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Passes a scenario picked in the box on to the active project. If the project refuses it,
        /// the box is set back to the scenario the project still has active.
        /// </summary>
        private void OnScenarioBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting ActiveScenario below changes the bound box's selection and raises this
            // handler again. The flag stops that nested call from running the logic a second time.
            if (_updatingScenarios) return;
            // Only a single newly selected ScenarioViewModel is acted on. Clearing the selection,
            // or any other item, returns at once.
            if (e.AddedItems == null || e.AddedItems.Count != 1) return;
            var scenario = e.AddedItems[0] as ScenarioViewModel;
            if (scenario == null) return;
            if (ProjectPropertiesViewModel.Instance.ActiveProject == null) return;
            var scenariosList = ProjectPropertiesViewModel.Instance.ActiveProject.ScenariosList;
            if (scenariosList == null) return;
            // The project's list is matched on CorpScenarioId. If the picked scenario is missing,
            // the project's first scenario is used instead. For example, picking Id 7 when the
            // project only lists 3 and 5 asks for 3.
            var projectScenarioItem = scenariosList.FirstOrDefault(t => t.CorpScenarioId == scenario.Id);
            if (projectScenarioItem == null && scenariosList.Any())
            {
                projectScenarioItem = scenariosList.First();
            }
            // A false result from the project means the switch did not happen, so the displayed
            // scenario must be put back to match the project.
            if (projectScenarioItem != null && !ProjectPropertiesViewModel.Instance.SetActiveScenario(projectScenarioItem.CorpScenarioId, false, true))
            {
                _updatingScenarios = true;
                try
                {
                    // Looks up the scenario whose Id equals the project's still-active
                    // CorpScenarioId. If none matches, the box keeps the refused choice.
                    var originalScenario = ScenarioManagerData.Instance.Scenarios.FirstOrDefault(
                    s => s.Id == ProjectPropertiesViewModel.Instance.ActiveScenario.CorpScenarioId);
                    if (originalScenario != null)
                    {
                        ActiveScenario = originalScenario;
                    }
                }
                finally
                {
                    // The flag is cleared in finally, so an exception cannot leave the box
                    // ignoring all later selections.
                    _updatingScenarios = false;
                }
            }
        }

        /// <summary>
        /// Binds a copied sort box to the shared sort manager's items and selected item. WPF binds
        /// SelectedItem two-way by default, so picking in the copy changes the shared selection.
        /// </summary>
        private void InitializeSortBox(ComboBox sortBox)
        {
            var sortBinding = new Binding("Items") { Source = SortManagerViewModel.Instance };
            sortBox.SetBinding(ItemsControl.ItemsSourceProperty, sortBinding);
            var selectedItemBinding = new Binding("SelectedItem") { Source = SortManagerViewModel.Instance };
            sortBox.SetBinding(ComboBox.SelectedItemProperty, selectedItemBinding);
            // An empty fixed-item hot key is set on the copy.
            AttachedProperties.SetFixedItemHotKey(sortBox, string.Empty);
            // WPF throws when both DisplayMemberPath and ItemTemplateSelector are set. The path is
            // cleared before the selector is removed, and only then is the "Text" path applied
            // below.
            if (sortBox.ItemTemplateSelector != null)
            {
                sortBox.DisplayMemberPath = null;
                sortBox.ItemTemplateSelector = null;
            }

            if (sortBox.DisplayMemberPath != "Text")
            {
                sortBox.DisplayMemberPath = "Text";
            }
        }

        /// <summary>
        /// Same binding steps as the sort box, against the shared filter manager: items and
        /// selection come from its Items and SelectedItem, and entries show their Text.
        /// </summary>
        private void InitializeFilterBox(ComboBox filterBox)
        {
            var filterBinding = new Binding("Items") { Source = FilterManagerViewModel.Instance };
            filterBox.SetBinding(ItemsControl.ItemsSourceProperty, filterBinding);
            var selectedItemBinding = new Binding("SelectedItem") { Source = FilterManagerViewModel.Instance };
            filterBox.SetBinding(ComboBox.SelectedItemProperty, selectedItemBinding);
            AttachedProperties.SetFixedItemHotKey(filterBox, string.Empty);
            // The template selector is dropped so the "Text" display path can be set without the
            // WPF conflict between the two.
            if (filterBox.ItemTemplateSelector != null)
            {
                filterBox.DisplayMemberPath = null;
                filterBox.ItemTemplateSelector = null;
            }

            if (filterBox.DisplayMemberPath != "Text")
            {
                filterBox.DisplayMemberPath = "Text";
            }
        }

        /// <summary>
        ///     Initializes the cloned combo box generically.
        ///
        ///     Warning: Any explicitly bound properties will not be copied to clone.
        /// Any unhandled properties should be added.
        /// </summary>
        /// <param name="originalBox">The original box.</param>
        /// <param name="clonedBox">The cloned box.</param>
        /// <param name="displayName">The Name of the item to display if not the default.</param>
        public static void InitializeClonedComboBox(ComboBox originalBox, ComboBox clonedBox, string displayName = null)
        {
            // DataContext and SelectedValuePath are copied once. Later changes to the original are
            // not followed.
            clonedBox.DataContext = originalBox.DataContext;
            clonedBox.SelectedValuePath = originalBox.SelectedValuePath;

            //Bind to the original ComboBox controls to ensure they don't show as null on first render
            clonedBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource") { Source = originalBox });
            // SelectedItem and SelectedIndex are both two-way bound to the original, so a pick in
            // either box updates the other.
            clonedBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("SelectedItem") { Source = originalBox, Mode = BindingMode.TwoWay });
            clonedBox.SetBinding(ComboBox.SelectedIndexProperty, new Binding("SelectedIndex") { Source = originalBox, Mode = BindingMode.TwoWay });
            clonedBox.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = originalBox });
            clonedBox.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = originalBox });

            AttachedProperties.SetFixedItemHotKey(clonedBox, string.Empty);

            // An explicit displayName wins. Otherwise the original's DisplayMemberPath is used.
            // For example, passing "Label" sets the copy's path to "Label" whatever the original
            // uses.
            string displayPath = !string.IsNullOrEmpty(displayName) ? displayName : originalBox.DisplayMemberPath;
            // The original's template selector is copied only when no display path was found and
            // the copy does not already use that selector. DisplayMemberPath is cleared first,
            // because WPF rejects both being set.
            if (originalBox.ItemTemplateSelector != null && displayPath == null
                && clonedBox.ItemTemplateSelector != originalBox.ItemTemplateSelector)
            {
                clonedBox.DisplayMemberPath = null;
                clonedBox.ItemTemplateSelector = originalBox.ItemTemplateSelector;
            }
            else
            {
                clonedBox.DisplayMemberPath = displayPath;
            }
        }

        /// <summary>
        ///     Hack to support the fact that ribbon controls are cloned into the main tool bar when selected.
        /// The datacontext of the clone is preserved, but Id,Name properties are not, so we can not bind the actual control.
        /// Instead, we bind some companion properties set xaml.
        /// When installed, it clones the original xaml control properties from xaml originals, and then sets it's own data context.
        /// </summary>
        /// <param name="sourceButton">The original (cloned tool).</param>
        /// <param name="targetButton">This intended clone recipient.</param>
        private void InitializeLinkedDateButtonClone(RibbonLinkedDateButton sourceButton, RibbonLinkedDateButton targetButton)
        {
            // Every binding below is one-way from the original button, so the copy shows the
            // original's visibility, enabled state, link date and link date type, and shares its
            // update handler.
            if (sourceButton == null || targetButton == null) return;

            //Bind to the original all controls to ensure they don't show as null on first render
            targetButton.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = sourceButton });
            targetButton.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = sourceButton });
            targetButton.SetBinding(LinkedDateButton.LinkDateTypeProperty, new Binding("LinkDateType") { Source = sourceButton });
            targetButton.SetBinding(LinkedDateButton.LinkDateProperty, new Binding("LinkDate") { Source = sourceButton });
            targetButton.SetBinding(LinkedDateButton.UpdateHandlerProperty, new Binding("UpdateHandler") { Source = sourceButton });

            // The copy's size is fixed here: font 11, width 100 to 140, height at most 19.
            targetButton.FontSize = 11;
            targetButton.MinWidth = 100;
            targetButton.MaxWidth = 140;
            targetButton.MaxHeight = 19;
        }
    }
}
