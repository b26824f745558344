using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Editors;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Controls.Views;
using PRIVARA.Graphics;
using PRIVARA.Graphics.Projections;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Contains static UI event handlers for PRIVARA application
    /// </summary>
    public static class UserInterfaceEvents
    {

        static readonly ExtendedHotKeyAction MultipleKeysAction = new ExtendedHotKeyAction(ProcessMultipleKeyAction, 3);

        /// <summary>
        /// The main load.
        /// </summary>
        public static void Load()
        {
            // The last argument, handledEventsToo, is true, so these handlers also run for key and
            // mouse events already marked handled by inner controls. They are class handlers and
            // run before instance handlers.
            System.Windows.EventManager.RegisterClassHandler(typeof(MainWindow), Keyboard.PreviewKeyDownEvent, (RoutedEventHandler)OnMainWindowKeyDown, true);
            System.Windows.EventManager.RegisterClassHandler(typeof(MainWindow), Keyboard.PreviewKeyUpEvent, (RoutedEventHandler)OnMainWindowKeyUp, true);
            System.Windows.EventManager.RegisterClassHandler(typeof(System.Windows.Controls.TextBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(TextBoxSelectivelyHandleMouseButton), true);
            System.Windows.EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(UiElementSelectivelyHandleMouseButton),
                true);
            System.Windows.EventManager.RegisterClassHandler(typeof(System.Windows.Controls.TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(TextBoxSelectAllTextOnFocus), true);
            System.Windows.EventManager.RegisterClassHandler(typeof(DataRecordPresenter), UIElement.PreviewMouseRightButtonDownEvent, (MouseButtonEventHandler)OnDataRecordPresenterPreviewMouseRightButtonDown, true);
            System.Windows.EventManager.RegisterClassHandler(typeof(DataRecordPresenter), UIElement.PreviewMouseLeftButtonDownEvent, (MouseButtonEventHandler)OnDataRecordPresenterPreviewMouseLeftButtonDown, true);
            System.Windows.EventManager.RegisterClassHandler(typeof(DataRecordPresenter), UIElement.PreviewMouseLeftButtonUpEvent, (MouseButtonEventHandler)OnDataRecordPresenterMouseLeftButtonUp, true);
            System.Windows.EventManager.RegisterClassHandler(typeof(XamDataGrid), DataPresenterBase.EditModeStartingEvent, (EventHandler<EditModeStartingEventArgs>)OnDataGridEditModeStarting, true);
            // The pane tab handlers are registered without handledEventsToo, so they do not run
            // for events already handled.
            System.Windows.EventManager.RegisterClassHandler(typeof(PaneTabItem), Mouse.PreviewMouseMoveEvent, (MouseEventHandler)OnPaneTabItemMouseMove);
            System.Windows.EventManager.RegisterClassHandler(typeof(PaneTabItem), Mouse.MouseLeaveEvent, (MouseEventHandler)OnPaneTabItemMouseLeave);
            System.Windows.EventManager.RegisterClassHandler(typeof(PaneTabItem), Mouse.PreviewMouseDownEvent, (MouseButtonEventHandler)OnPaneTabItemMouseDown);
            System.Windows.EventManager.RegisterClassHandler(typeof(AdvancedColorShadePicker), FrameworkElement.LoadedEvent, (RoutedEventHandler)OnColorPickerAdvancedOptionsLoaded);
            // This fires for every Window that loads. OnFloatingToolWindowLoaded filters down to
            // floating tool-window hosts.
            System.Windows.EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, (RoutedEventHandler)OnFloatingToolWindowLoaded);
            System.Windows.EventManager.RegisterClassHandler(typeof(XamDateTimeEditor), UIElement.PreviewMouseDownEvent, (MouseButtonEventHandler)OnDateTimeEditorMouseLeftButtonDown, true);
        }

        /// <summary>
        /// When a key is down somewhere in the Main Window. This handles hot key actions.
        /// This will be handled by every element in the main window tree except for special actions that
        /// take priority over others such as Ctrl + C, or F2.
        /// </summary>
        private static void OnMainWindowKeyDown(object sender, RoutedEventArgs e)
        {
            // Preview key events arrive as KeyEventArgs. Anything else is ignored.
            var keyEvent = e as KeyEventArgs;
            if (keyEvent == null)
            {
                return; // not ours
            }

            // modifier keys that chord other keys. don't process in ANY case
            switch (keyEvent.Key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                    return;
            }

            // Text editors keep clipboard, undo and navigation keys. The check must run before the
            // hot-key processing so that typing in a text box does not trigger shortcuts.
            if (IgnoreTextAction(keyEvent.Key, e.OriginalSource))
            {
                return;
            }

            // Ctrl+F inside a searchable component is consumed here, ahead of the multi-key
            // action, so it opens local search instead of the global shortcut.
            if (IsSearchableFormElementHotKey(keyEvent.Key, e.OriginalSource as DependencyObject))
            {
                e.Handled = true;
                return;
            }

            // If this is a navigation key, and the case list has keyboard focus,
            // None of these hot keys apply, just let the case list handle the keys
            if (keyEvent.Key == Key.Prior || keyEvent.Key == Key.Next
                || keyEvent.Key == Key.Home || keyEvent.Key == Key.End
                || keyEvent.Key == Key.Up || keyEvent.Key == Key.Down)
            {
                if (keyEvent.Source is UcCaseList)
                {
                    return;
                }
            }

            // The key is accumulated into the chord. A false result stops processing here, so
            // navigation keys that reach this point are consumed only when a universal-context hot
            // key is bound to them.
            if (!MultipleKeysAction.OnKeyDown(keyEvent.Key, e.OriginalSource))
            {
                return;
            }

            // page up, down, home, end key hot keys only. Home/End overlap with text editors and we must let them pass through
            if (keyEvent.Key == Key.Prior || keyEvent.Key == Key.Next || keyEvent.Key == Key.Home ||
                keyEvent.Key == Key.End || keyEvent.Key == Key.Up || keyEvent.Key == Key.Down)
            {
                var hk = CustomizeKeysViewModel.GetHotKeyItemId(MultipleKeysAction.Keys, MultipleKeysAction.ControlKey, MultipleKeysAction.ShiftKey);
                // Home, End and the arrow keys are marked handled only for universal-context hot
                // keys. Otherwise they still reach text editors and grids.
                if (hk != null && hk.IsUniversalContext) // if this is a global context to our UI window, do not let it pass
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// When a key is up somewhere in the Main Window. This will ensure we reset our multiple keys action.
        /// </summary>
        private static void OnMainWindowKeyUp(object sender, RoutedEventArgs e)
        {
            // Key up resets the chord state. The event is marked handled only when the action
            // reports that it consumed the release.
            if (MultipleKeysAction.OnKeyUp())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tells you if the source can receive text input.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if [is text input element] [the specified source]; otherwise, <c>false</c>.
        /// </returns>
        static bool IsTextInputElement(object source)
        {
            if (source == null)
            {
                return false;
            }

            // An editable ComboBox counts as a text input only when it is enabled. A disabled or
            // read-only combo lets hot keys through.
            return (source is System.Windows.Controls.Primitives.TextBoxBase)
                || (source is ValueEditor)
                || (source is SectionsList)
                || (source is XamSyntaxEditor)
                || (source is EditorDocumentViewPresenter)
                || (source is System.Windows.Controls.ComboBox && ((System.Windows.Controls.ComboBox)source).IsEditable && ((System.Windows.Controls.ComboBox)source).IsEnabled);
        }

        /// <summary>
        /// Activates the search of the enclosing searchable component when Ctrl+F is pressed.
        /// </summary>
        /// <param name="key">The key pressed</param>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if the search was activated; otherwise, <c>false</c>.
        /// </returns>
        static bool IsSearchableFormElementHotKey(Key key, DependencyObject source)
        {
            // This needs a non-null source and Ctrl held down. It returns ActivateSearch's result,
            // so a component that declines leaves the key to fall through.
            if (source != null && (key == Key.F && PHDWinWPFHelper.ControlKeyIsDown))
            {
                if (VisualTreeHelperExtensions.FindAncestor<ISearchableComponent>(source) is var searchComponent && searchComponent != null)
                {
                    return searchComponent.ActivateSearch();
                }
            }

            return false;
        }

        static bool IgnoreTextAction(Key key, object source)
        {
            // The source element, the keyboard-focused element and the source's focus scope
            // element are checked in turn. If none of them is a text input, the key is never
            // ignored.
            if (!IsTextInputElement(source))
            {
                if (!IsTextInputElement(Keyboard.FocusedElement))
                {
                    if (source is DependencyObject)
                    {
                        if (!IsTextInputElement(FocusManager.GetFocusedElement((DependencyObject)source)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // if we have control key down, then let's NOT perform the action and let the textbox take care of it
            if (PHDWinWPFHelper.ControlKeyIsDown)
            {
                // With Ctrl held, only these editing chords are left to the text control; any
                // other Ctrl chord goes on to hot-key processing.
                switch (key)
                {
                    case Key.Back:
                    case Key.Tab:
                    case Key.Escape:
                    case Key.End:
                    case Key.Home:
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down:
                    case Key.Insert:
                    case Key.Delete:
                    case Key.A:
                    case Key.C:
                    case Key.V:
                    case Key.X:
                    case Key.Y:
                    case Key.Z:
                        return true;
                }

                return false;
            }
            else
            {
                // In case this key is going to trigger our action, cancel the text editing here first.
                if (key == Key.Prior || key == Key.Next)
                {
                    // The cast assumes source is a DependencyObject. When only the focused element
                    // is a text input, a non-visual source would throw here.
                    var xamTextEditor = PHDWinWPFHelper.TryFindParent<XamTextEditor>((DependencyObject)source);
                    if (xamTextEditor is not null && xamTextEditor.IsInEditMode)
                    {
                        xamTextEditor.EndEditMode(true, true);
                    }
                    else if (source is System.Windows.Controls.TextBox sourceTextBox)
                    {
                        // A plain TextBox is sent a synthetic LostFocus event so that bindings
                        // that update on focus loss push their value before navigation.
                        sourceTextBox.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent, source));
                    }

                    return false;
                }
            }

            // Without Ctrl, any key other than Page Up or Page Down inside a text input is left to
            // the editor.
            return true;
        }

        /// <summary>
        /// Processes our multiple key action hot keys.
        /// </summary>
        static bool ProcessMultipleKeyAction()
        {
            // Hot-key lookup goes from the most specific context to the least: walk mode, the
            // active graph, forecast mode, graph segments, and then the main shell. The first
            // match wins.
            HotKeyDataItem hotKey = null;

            // active graph menus are specific to the graph and are most specific
            if (GraphManager.GraphHasKeyboardFocus)
            {
                if (GraphManager.Editor.InWalkMode)
                {
                    hotKey = CustomizeKeysViewModel.GetHotKeyItemId(MultipleKeysAction.Keys, MultipleKeysAction.ControlKey, MultipleKeysAction.ShiftKey, "WalkMode");
                }

                if (hotKey == null)
                {
                    hotKey = CustomizeKeysViewModel.GetHotKeyItemId(MultipleKeysAction.Keys, MultipleKeysAction.ControlKey, MultipleKeysAction.ShiftKey, "ActiveGraph");
                }
            }

            // And this menu is more specific than App Shell
            if (hotKey == null && GraphManager.IsGraphTabActive)
            {
                // forecast mode. if hot key fails, try also graph shortcuts in case they are the same
                hotKey = CustomizeKeysViewModel.GetHotKeyItemId(MultipleKeysAction.Keys, MultipleKeysAction.ControlKey, MultipleKeysAction.ShiftKey, "ForecastMode");
                if (hotKey == null && GraphManager.IsGraphTabActive)
                {
                    hotKey = CustomizeKeysViewModel.GetHotKeyItemId(MultipleKeysAction.Keys, MultipleKeysAction.ControlKey, MultipleKeysAction.ShiftKey, "GraphSegments");
                }
            }

            // Main shell hot keys
            if (hotKey == null)
            {
                hotKey = CustomizeKeysViewModel.GetHotKeyItemId(MultipleKeysAction.Keys, MultipleKeysAction.ControlKey, MultipleKeysAction.ShiftKey);
                // A main-shell lookup can return a graph-scoped item. Such an item is refused when
                // its graph context is not active, so shortcuts like Ctrl+E cannot take keys from
                // unrelated text boxes.
                if (IsGraphOnlyHotKey(hotKey))
                {
                    return false; // skip if outside of graph editor and found our graph only hot key, keyboard focus may be somewhere else and not in graph editor
                }
            }

            if (hotKey != null)
            {
                // Handlers are tried in order: dynamic actions, then graph actions, then universal
                // actions. The first one that reports handled stops the chain.
                if (CustomizeKeysViewModel.LaunchDynamicHotKeyAction(hotKey))
                {
                    return true;
                }

                if (GraphManager.OnGraphKeyAction(hotKey.Id, MultipleKeysAction.KeyDownElement))
                {
                    return true;
                }

                // None of the shortcuts were handled so check to handle the generic actions.
                if (OnUniversalAction(hotKey.Id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does not return non-null graph-related hotkeys if graph is not loaded. Concern is that hotkeys like (ctrl+E) can steal text from random text boxes, and the logic for that was not present here. 
        /// </summary>
        static bool IsGraphOnlyHotKey(HotKeyDataItem hotKey)
        {
            if (hotKey == null || string.IsNullOrEmpty(hotKey.ParentId))
            {
                return false;
            }

            // Check menu group then menu id against GraphManager states
            if (hotKey.ParentId == "ActiveGraph")
            {
                if (GraphManager.GraphHasKeyboardFocus == false)
                {
                    return true;
                }
            }
            else if (hotKey.ParentId == "ForecastMode")
            {
                if (GraphManager.IsGraphTabActive == false)
                {
                    // The forecast ribbon action is the one forecast-mode key allowed while the
                    // tab is closed, because running it opens the tab.
                    if (hotKey.Id == nameof(CustomizeKeysViewModel.ActivateForecastRibbonAction)) // Ctrl+F hot key does run the action even when the forecast tab is not loaded, which opens the tab for the user
                    {
                        return false;
                    }
                    return true;
                }
            }
            else if (hotKey.ParentId == "GraphSegments")
            {
                if (GraphManager.IsGraphTabActive == false)
                {
                    return true;
                }
            }
            else if (hotKey.ParentId == "WalkMode")
            {
                // Walk-mode keys need both graph focus and walk mode. Losing either one makes the
                // key graph-only and it is refused.
                if (!GraphManager.GraphHasKeyboardFocus || !GraphManager.Editor.InWalkMode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when a hot key is performed on the app UI
        /// </summary>
        /// <returns>Whether or not the action was handled</returns>
        static bool OnUniversalAction(string actionId)
        {
            ICommand applicationCommand = null;
            object parameter = null;

            // Process commands directly
            switch (actionId)
            {
                case nameof(CustomizeKeysViewModel.ImportCasesAction):
                case nameof(CustomizeKeysViewModel.RefreshViewAction):
                case nameof(CustomizeKeysViewModel.ToggleCasesListPinAction):
                case nameof(CustomizeKeysViewModel.ToggleFormsListPinAction):
                case nameof(CustomizeKeysViewModel.ToggleMaximizeFormAction):
                case nameof(CustomizeKeysViewModel.OpenProductConfigurationsAction):
                case nameof(CustomizeKeysViewModel.OpenScenariosMenuAction):
                case nameof(CustomizeKeysViewModel.OpenOptionsDialogAction):
                case nameof(CustomizeKeysViewModel.SaveViewAction):
                case nameof(CustomizeKeysViewModel.SaveViewAsAction):
                    // Window actions always report handled, even when the main window does not
                    // implement IMainWindow and nothing runs.
                    ExecuteWindowAction(actionId);
                    return true;
                case nameof(CustomizeKeysViewModel.NewStandardCaseAction):
                    if (CaseListViewModel.Instance.AddNewCaseCommand?.CanExecute(GroupTypesEnum.Standard) is true)
                    {
                        CaseListViewModel.Instance.AddNewCaseCommand.Execute(GroupTypesEnum.Standard);
                        return true;
                    }
                    else
                    {
                        return false; // not handled when the new case command cannot run
                    }
                case nameof(CustomizeKeysViewModel.OpenPhaseConfigurationDropDownAction):
                    OpenPhaseConfigurationDropDown();
                    // Opening the phase configuration breaks without setting a command, so it
                    // falls through to return false even though the dialog was shown.
                    break;
                case nameof(CustomizeKeysViewModel.SaveCaseAction):
                    applicationCommand = CurrentCaseCl.SaveCase;
                    break;
                case nameof(CustomizeKeysViewModel.CancelCaseAction):
                    applicationCommand = CurrentCaseCl.RestoreCase;
                    break;
                case nameof(CustomizeKeysViewModel.PreviousSaveCaseAction):
                    applicationCommand = CurrentCaseCl.PrevAndSaveCase;
                    break;
                case nameof(CustomizeKeysViewModel.NextSaveCaseAction):
                    applicationCommand = CurrentCaseCl.NextAndSaveCase;
                    break;
                case nameof(CustomizeKeysViewModel.PreviousCaseAction):
                    applicationCommand = CurrentCaseCl.PrevCase;
                    break;
                case nameof(CustomizeKeysViewModel.NextCaseAction):
                    applicationCommand = CurrentCaseCl.NextCase;
                    break;
                case nameof(CustomizeKeysViewModel.SearchCaseAction):
                    applicationCommand = CaseListViewModel.Instance.SearchCaseListCommand;
                    break;
                case nameof(CustomizeKeysViewModel.RefreshCaseAction):
                    applicationCommand = CaseListViewModel.Instance.RefreshCommand;
                    break;
                case nameof(CustomizeKeysViewModel.SelectActiveCaseAction):
                    applicationCommand = CaseListViewModel.Instance.SelectActiveCommand;
                    break;
                case nameof(CustomizeKeysViewModel.AddBookmarkAction):
                    applicationCommand = CaseListViewModel.Instance.AddBookmarkCommand;
                    break;
                case nameof(CustomizeKeysViewModel.NextBookmarkAction):
                    applicationCommand = CurrentCaseCl.NextBookmark;
                    break;
                case nameof(CustomizeKeysViewModel.PreviousBookmarkAction):
                    applicationCommand = CurrentCaseCl.PrevBookmark;
                    break;
                case nameof(CustomizeKeysViewModel.RemoveBookmarkAction):
                    applicationCommand = CaseListViewModel.Instance.RemoveBookmarkCommand;
                    break;
                case nameof(CustomizeKeysViewModel.ManageBookmarksAction):
                    applicationCommand = CaseListViewModel.Instance.OpenBookmarksCommand;
                    break;
                case nameof(CustomizeKeysViewModel.ToggleGraphTitlesAction):
                    applicationCommand = GraphManager.Editor.ToggleTitlesCommand;
                    break;
                // These three ids are matched as literal strings instead of nameof. They share one
                // command and differ only in the SetPrimQualEnum parameter.
                case "SetPrimQual":
                    applicationCommand = CurrentCaseCl.Instance.SetForecastPrimQualCommand;
                    parameter = SetPrimQualEnum.CopySave;
                    break;
                case "SetPrimQualNextCaseList":
                    applicationCommand = CurrentCaseCl.Instance.SetForecastPrimQualCommand;
                    parameter = SetPrimQualEnum.CopySaveAdvance;
                    break;
                case "SetPrimQualNextNotPrimary":
                    applicationCommand = CurrentCaseCl.Instance.SetForecastPrimQualCommand;
                    parameter = SetPrimQualEnum.CopySaveNextCaseNoPrimary;
                    break;
            }

            if (applicationCommand != null)
            {
                // A command that is found counts as handled even when CanExecute is false, so the
                // key is still swallowed while the command is disabled.
                if (applicationCommand.CanExecute(parameter))
                {
                    applicationCommand.Execute(parameter);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called to execute window action.
        /// </summary>
        static void ExecuteWindowAction(string actionId)
        {
            if (Application.Current.MainWindow is not IMainWindow window)
            {
                return;
            }

            switch (actionId)
            {
                case nameof(CustomizeKeysViewModel.ImportCasesAction):
                    window.ImportCases();
                    break;
                case nameof(CustomizeKeysViewModel.ToggleCasesListPinAction):
                    window.TogglePinCasesList();
                    break;
                case nameof(CustomizeKeysViewModel.ToggleFormsListPinAction):
                    window.TogglePinFormsList();
                    break;
                case nameof(CustomizeKeysViewModel.ToggleMaximizeFormAction):
                    window.ToggleMaximizeMode();
                    break;
                case nameof(CustomizeKeysViewModel.OpenProductConfigurationsAction):
                    window.OpenProductsConfigurationDialog();
                    break;
                case nameof(CustomizeKeysViewModel.OpenOptionsDialogAction):
                    window.OpenOptionsDialog();
                    break;
                case nameof(CustomizeKeysViewModel.OpenScenariosMenuAction):
                    OpenScenariosDropDown(window);
                    break;
                case nameof(CustomizeKeysViewModel.RefreshViewAction):
                    window.LoadSelectedViewLayout(true);
                    break;
                case nameof(CustomizeKeysViewModel.SaveViewAction):
                    window.SaveSelectedViewLayout();
                    break;
                case nameof(CustomizeKeysViewModel.SaveViewAsAction):
                    window.SaveNewSelectedViewLayout();
                    break;
            }
        }

        /// <summary>
        /// Opens the phase configuration drop down.
        /// </summary>
        static void OpenPhaseConfigurationDropDown()
        {
            // The selection is applied only when the dialog returns a DisplayPhaseConfig. A cancel
            // or a null result leaves the configuration unchanged.
            if (KeyItemsSelector.ShowDialog(UIResources.PhaseConfigurations, CurrentCaseCl.Instance.ModelPhaseConfigurationList, CurrentCaseCl.Instance.ModelPhaseConfig, "Label") is DisplayPhaseConfig config)
            {
                CurrentCaseCl.Instance.ModelPhaseConfig = config;
            }
        }

        /// <summary>
        /// Opens the scenarios drop down.
        /// </summary>
        static void OpenScenariosDropDown(IMainWindow window)
        {
            window.GetActiveScenarioData(out var items, out var activeScenario);
            // Without both the list and the active item there is nothing to choose from, so no
            // dialog is shown.
            if (items == null || activeScenario == null)
            {
                return;
            }
            if (KeyItemsSelector.ShowDialog(UIResources.RibbonScenariosLabel, items, activeScenario, "Label") is { } selectedItem)
            {
                window.SetActiveScenario(selectedItem);
            }
        }

        /// <summary>
        /// Used to process TextBox mouse messages.
        /// </summary>
        static void TextBoxSelectivelyHandleMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Select all the text in a TextBox on a triple click.
            var ob = sender as System.Windows.Controls.TextBox;
            if (ob is not null)
            {
                // A click on this element while the text box lacks focus is handled here and focus
                // is given explicitly, because visibility changes on focus would otherwise swallow
                // the click.
                if (!ob.IsKeyboardFocusWithin && e.OriginalSource.GetType().Name == "txtNextTabOrder")
                {
                    e.Handled = true; // else we will lose this button due to its visibility state changes
                    ob.Focus();
                }
                else if (e.ClickCount == 3 && CanSelectAllTextBoxText(ob))
                {
                    ob.SelectAll();
                }
            }
        }


        /// <summary>
        /// Handles UIElement PreviewMouseLeftButtonDownEvent
        /// </summary>
        /// <param name="sender">is object sender which could be Main Forms or Windows (with title bar) or other FrameworkElement objects</param>
        /// <param name="e">is MouseButtonEventArgs e</param>
        static void UiElementSelectivelyHandleMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Only IPhdComponent instances and TabItems drive the status bar qualifier. Edit forms
            // and the case list return early and leave it unchanged.
            if ((sender is not IPhdComponent) &&
                sender is not TabItem)
            {
                return;
            }

            if (sender is UcEditForm)
            {
                return;
            }

            if (sender is not UIElement ob)
            {
                return;
            }

            if (sender is TabItem tabItem)
            {
                if (tabItem.Content == null || tabItem.Content is not UIElement)
                {
                    return;
                }

                // A qualifier set on the tab itself takes priority over the one on its content.
                var interfaceQualifierTypeId = (CorpQualifierTypeEnum)tabItem.GetValue(FiscalFormEx.QualifierTypeIdProperty);
                if (interfaceQualifierTypeId != CorpQualifierTypeEnum.Default)
                {
                    AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = interfaceQualifierTypeId;
                    return;
                }

                ob = tabItem.Content as UIElement;
                // For a ContentPane tab, the pane's content supplies the qualifier. When neither
                // form nor user control sets one, it is reset to Default. Graph lists leave it
                // alone.
                switch (ob)
                {
                    case ContentPane pane:
                        switch (pane.Content)
                        {
                            case UcGraphsList:
                                return;
                            case UcEditForm editForm:
                                {
                                    interfaceQualifierTypeId = (CorpQualifierTypeEnum)editForm.GetValue(FiscalFormEx.QualifierTypeIdProperty);
                                    if (interfaceQualifierTypeId != CorpQualifierTypeEnum.Default)
                                    {
                                        AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = interfaceQualifierTypeId;
                                        return;
                                    }

                                    break;
                                }
                            case UserControl userControl:
                                {
                                    interfaceQualifierTypeId = (CorpQualifierTypeEnum)userControl.GetValue(FiscalFormEx.QualifierTypeIdProperty);
                                    if (interfaceQualifierTypeId != CorpQualifierTypeEnum.Default)
                                    {
                                        AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = interfaceQualifierTypeId;
                                        return;
                                    }

                                    break;
                                }
                        }

                        AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = CorpQualifierTypeEnum.Default;
                        return;
                }
            }

            if (sender is UcCaseList)
            {
                return;
            }

            // Any other component uses its own qualifier property. A null or empty value resets
            // the status bar to Default.
            var property = ob?.GetValue(FiscalFormEx.QualifierTypeIdProperty);
            if (property != null && !string.IsNullOrEmpty(property.ToString()))
            {
                AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = (CorpQualifierTypeEnum)property;
            }
            else
            {
                AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = CorpQualifierTypeEnum.Default;
            }
        }

        /// <summary>
        /// Used to process TextBox focus messages.
        /// </summary>
        static void TextBoxSelectAllTextOnFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.TextBox textBox && CanSelectAllTextBoxText(textBox))
            {
                // Need to delay this or else it doesn't work sometimes. Something to do with the InputManager. Who knows.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBox.SelectAll();
                }));
            }
        }

        static bool CanSelectAllTextBoxText(System.Windows.Controls.TextBox textBox)
        {
            // Empty text boxes, grid-cell editors tagged "DataGridCell" and text boxes inside a
            // NumberEditor never get select-all.
            if (textBox is not null && !string.IsNullOrEmpty(textBox.Text))
            {
                // Do not engage if this is a TextBox tagged as a data grid cell
                if (textBox.Tag is not null && textBox.Tag.ToString() == "DataGridCell")
                {
                    return false;
                }

                // Do not engage if this is a TextBox in a NumberEditor control
                if (PHDWinWPFHelper.TryFindParent<NumberEditor>(textBox) is not null)
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Prevents dragging of dataPresenterWidget's string items when clicked (instead of toggling any possible checkbox they have).
        /// This handles the left mouse down while both click and drag actions have not occurred yet with checkmark toggle
        /// </summary>
        static void OnDataRecordPresenterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var dataRecordPresenter = sender as DataRecordPresenter;
                if (dataRecordPresenter == null)
                {
                    e.Handled = false;
                    return;
                }

                // https://help.infragistics.com/Help/NetAdvantage/WPF/2012.3/CLR40/html/DataPresenter_Handling_Mouse_Events.html
                var position = Mouse.GetPosition(dataRecordPresenter);
                // A transform to its own visual is the identity, so this is the presenter's bounds
                // in local coordinates. A release outside them, such as after a drag, is ignored.
                var rect = dataRecordPresenter.TransformToVisual(dataRecordPresenter).TransformBounds(new Rect(dataRecordPresenter.RenderSize));
                if (!rect.Contains(position))
                {
                    return;
                }

                if (dataRecordPresenter.DataRecord == null)
                    return;

                // Data Item can be null initially .
                if (dataRecordPresenter.DataRecord is HeaderRecord)
                    return;

                // Ctrl + Click == move item in list to be selected list
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Ctrl+Click activates the row and clears its selection. When the backing row
                    // has an IsSelected column holding false, that value is written back with
                    // ManualSelection set.
                    dataRecordPresenter.IsActive = true;

                    if (dataRecordPresenter.FieldLayout is not null && dataRecordPresenter.FieldLayout.Settings.SelectionTypeRecord == SelectionType.None)
                    {
                        return;
                    }

                    if (dataRecordPresenter.DataRecord.DataItem is DataRowView dataRowView) // is null through design
                    {
                        if (DataGridHelper.HasColumn(dataRowView.Row, "IsSelected"))
                        {
                            if (dataRowView.Row["IsSelected"] is object rowValue && (bool)rowValue == false)
                            {
                                ReportViewModel.Instance.ManualSelection = true;
                                dataRowView.Row["IsSelected"] = false;
                            }
                        }

                        dataRecordPresenter.IsSelected = false;
                    }
                }

                // Use native selection handling of shift multi-clicks, plus check for null IsSelected column
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    return;
                }

                // If ctrl (regardless of record isselected value) is down (and it cannot be up like when then on !e.Handled above, since we would have exited by now), do not update the ctrl-pressed selection
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    return;
                }

                // Leave clicks on expansion indicators, buttons and check boxes to their own handling
                if (e.OriginalSource is DependencyObject originalSourceDependencyObject)
                {
                    if (originalSourceDependencyObject is ExpansionIndicator)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject is Button)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject is ValueEditorCheckBox)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject.GetAncestorByType<ExpansionIndicator, RecordPresenter>() != null)
                    {
                        e.Handled = false;
                        return;
                    }

                    if (originalSourceDependencyObject.GetAncestorByType<Button, RecordPresenter>() != null)
                    {
                        e.Handled = false;
                        return;
                    }
                }

                if (!dataRecordPresenter.IsActive)
                {
                    dataRecordPresenter.IsActive = true;
                }

                if (dataRecordPresenter.DataPresenter is XamDataGrid dataGrid)
                {
                    // Only the grid named PART_PrimaryGrid clears other selections and selects the
                    // clicked row on mouse up.
                    if (dataGrid.Name != "PART_PrimaryGrid")
                    {
                        return;
                    }

                    dataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                }

                ReportViewModel.Instance.ManualSelection = true;
                dataRecordPresenter.IsSelected = true;
                // Handled is left false so the grid's own click processing still runs after this
                // selection sync.
                e.Handled = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prevents dragging of dataPresenterWidget's string items when right clicked.
        /// </summary>
        static void OnDataRecordPresenterPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // https://help.infragistics.com/Help/Doc/WPF/2013.2/CLR40/html/DataRecordPresenter_Class.html
                if (sender is not DataRecordPresenter dataRecordPresenter || dataRecordPresenter.IsActive)
                {
                    e.Handled = false;
                    return;
                }

                // Do not engage dataGrid.Selection system
                if (dataRecordPresenter.DataPresenter != null && dataRecordPresenter.DataPresenter.Tag is string tagString && tagString == "GridDragFillBehaviorOverride")
                {
                    return;
                }

                if (dataRecordPresenter.DataRecord == null)
                    return;

                // Data Item can be null initially .
                if (dataRecordPresenter.DataRecord is HeaderRecord)
                    return;

                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    return;
                }

                // Use native selection handling of shift multi-clicks, plus check for null IsSelected column
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    return;
                }

                // Leave clicks on expansion indicators and buttons to their own handling
                if (e.OriginalSource is DependencyObject originalSourceDependencyObject)
                {
                    if (originalSourceDependencyObject is ExpansionIndicator)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject is Button)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject.GetAncestorByType<ExpansionIndicator, RecordPresenter>() != null)
                    {
                        e.Handled = false;
                        return;
                    }

                    if (originalSourceDependencyObject.GetAncestorByType<Button, RecordPresenter>() != null)
                    {
                        e.Handled = false;
                        return;
                    }
                }

                if (dataRecordPresenter.FieldLayout is not null && dataRecordPresenter.FieldLayout.Settings.SelectionTypeRecord == SelectionType.None)
                {
                    return;
                }

                ReportViewModel.Instance.ManualSelection = true;
                if (dataRecordPresenter.DataPresenter is XamDataGrid dataGrid)
                {
                    if (dataRecordPresenter.DataRecord.DataItem is DataRowView dataRowView && DataGridHelper.HasColumn(dataRowView.Row, "IsSelected"))
                    {
                        const string isSelected = "IsSelected";
                        // A row whose IsSelected value is false clears the other selections. For a
                        // checked row, only non-primary grids clear them, so the primary grid
                        // keeps its multi-selection on right click.
                        if (dataRowView.Row[isSelected] is object value && (bool)value == false)
                        {
                            dataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                        }
                        else
                        {
                            if (dataGrid.Name == "PART_PrimaryGrid")
                            {
                                return;
                            }

                            dataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                        }
                    }
                }

                dataRecordPresenter.IsSelected = true;
                e.Handled = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when mouse down on a data record presenter.
        /// </summary>
        static void OnDataRecordPresenterPreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is not DataRecordPresenter dataRecordPresenter)
                {
                    return;
                }

                // Do not engage dataGrid.Selection system
                if (dataRecordPresenter.DataPresenter != null && dataRecordPresenter.DataPresenter.Tag is string tagString && tagString == "GridDragFillBehaviorOverride")
                {
                    return;
                }

                if (dataRecordPresenter.DataRecord == null)
                    return;

                // Data Item can be null initially .
                if (dataRecordPresenter.DataRecord is HeaderRecord)
                    return;

                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    return;
                }

                // Use native selection handling of shift multi-clicks, plus check for null IsSelected column
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    return;
                }

                // Leave clicks on expansion indicators and buttons to their own handling
                if (e.OriginalSource is DependencyObject originalSourceDependencyObject)
                {
                    if (originalSourceDependencyObject is ExpansionIndicator)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject is Button)
                    {
                        return;
                    }

                    if (originalSourceDependencyObject.GetAncestorByType<ExpansionIndicator, RecordPresenter>() != null)
                    {
                        e.Handled = false;
                        return;
                    }

                    if (originalSourceDependencyObject.GetAncestorByType<Button, RecordPresenter>() != null)
                    {
                        e.Handled = false;
                        return;
                    }
                }

                if (dataRecordPresenter.FieldLayout is not null && dataRecordPresenter.FieldLayout.Settings.SelectionTypeRecord == SelectionType.None)
                {
                    return;
                }

                ReportViewModel.Instance.ManualSelection = true;
                // A row that is already selected is left as is, so a drag can start from an
                // existing multi-selection.
                if (dataRecordPresenter.IsSelected)
                {
                    return;
                }

                if (dataRecordPresenter.DataPresenter is XamDataGrid dataGrid)
                {
                    if (dataRecordPresenter.DataRecord.DataItem is DataRowView dataRowView && DataGridHelper.HasColumn(dataRowView.Row, "IsSelected"))
                    {
                        const string isSelected = "IsSelected";
                        if (dataRowView.Row[isSelected] is object rowValue)
                        {
                            // A row already marked IsSelected in data but not in the grid is left
                            // for the grid to resolve. Otherwise the data flag is set to true
                            // before the grid selection is synced.
                            if ((bool)rowValue && !dataRecordPresenter.IsSelected)
                            {
                                return;
                            }

                            dataRowView.Row[isSelected] = true;
                        }

                        if (!dataRecordPresenter.IsSelected)
                        {
                            dataGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                            dataRecordPresenter.IsSelected = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when a data grid is about to enter edit mode.
        /// </summary>
        static void OnDataGridEditModeStarting(object sender, EditModeStartingEventArgs editModeStartingEventArgs)
        {
            // Hook up the grid to accept its edits when the case is saved.
            if (sender is not XamDataGrid xamDataGrid)
            {
                return;
            }

            // only grids placed in a form
            if (!ItemIsInForm(xamDataGrid))
            {
                return;
            }

            var dataGridBehaviors = Interaction.GetBehaviors(xamDataGrid);
            if (dataGridBehaviors != null)
            {
                // The accept-on-save behavior is attached lazily on the first edit and at most
                // once per grid, checked by type.
                if (!dataGridBehaviors.Any(b => b is XamDataGridAcceptEditOnCaseSaveBehavior))
                {
                    dataGridBehaviors.Add(new XamDataGridAcceptEditOnCaseSaveBehavior());
                }
            }
        }

        static bool ItemIsInForm(DependencyObject item)
        {
            DependencyObject p = item;
            // The walk follows the logical tree up from the parent. It stops with true at the
            // first form builder component and false at the first Window or at the root.
            while (p != null)
            {
                p = LogicalTreeHelper.GetParent(p);
                if (p is IFormBuilderComponent)
                {
                    return true;
                }

                if (p is Window)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets or sets the pinned pane tab item.
        /// </summary>
        static PaneTabItem PinnedPaneTabItem { get; set; }

        /// <summary>
        /// Gets or sets the pinned pane tab item timer.
        /// </summary>
        static DispatcherTimer PinnedPaneTabItemTimer { get; set; }

        /// <summary>
        /// Assigns the pinned pane tab item.
        /// </summary>
        /// <param name="tabItem">The tab item.</param>
        static void AssignPinnedPaneTabItem(PaneTabItem tabItem)
        {
            PinnedPaneTabItem = tabItem;

            // Each pin creates a new timer. The pin expires after three seconds unless it is
            // cleared earlier by mouse leave or a new mouse down.
            PinnedPaneTabItemTimer = new DispatcherTimer();
            PinnedPaneTabItemTimer.Tick += ClearPinnedPaneTabItemTimerTick;
            PinnedPaneTabItemTimer.Interval = TimeSpan.FromSeconds(3);
            PinnedPaneTabItemTimer.Start();
        }

        /// <summary>
        /// Clears the pinned pane tab item.
        /// </summary>
        static void ClearPinnedPaneTabItem()
        {
            PinnedPaneTabItem = null;

            // The timer reference is cleared before stopping it, so a late Tick finds nothing left
            // to clear.
            var timer = PinnedPaneTabItemTimer;
            if (timer != null)
            {
                PinnedPaneTabItemTimer = null;
                if (timer.IsEnabled)
                {
                    timer.Stop();
                }
            }
        }

        static void ClearPinnedPaneTabItemTimerTick(object sender, EventArgs e)
        {
            ClearPinnedPaneTabItem();
        }

        /// <summary>
        /// The pane tab item mouse move.
        /// </summary>
        static void OnPaneTabItemMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is not PaneTabItem sendingTab)
            {
                return;
            }

            // hot track the pane item
            var sendingPane = sendingTab.Pane;
            // Hot tracking applies only to unpinned panes; a null pane or a pinned pane is
            // skipped.
            if (sendingPane?.IsPinned != false)
            {
                return;
            }

            // Hovering the UcArps pane clears any pin and suppresses hot-track flyout.
            if (sendingPane.Content is UcArps)
            {
                ClearPinnedPaneTabItem();
                e.Handled = true;
                return;
            }

            if (PinnedPaneTabItem == null)
            {
                return;
            }

            // While a tab is pinned, mouse moves over other unpinned tabs are swallowed so their
            // flyouts do not replace the pinned one.
            e.Handled = true;
        }

        /// <summary>
        /// The pane tab item mouse leave.
        /// </summary>
        static void OnPaneTabItemMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is not PaneTabItem tabItem)
            {
                return;
            }

            if (PinnedPaneTabItem != null && tabItem != PinnedPaneTabItem)
            {
                ClearPinnedPaneTabItem();
            }
        }

        /// <summary>
        /// The pane tab item mouse down.
        /// </summary>
        static void OnPaneTabItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press on a tab drops the current pin before the new one is evaluated.
            ClearPinnedPaneTabItem();

            if (sender is not PaneTabItem sendingTab)
            {
                return;
            }

            // pin the pane item
            var sendingPane = sendingTab.Pane;
            if (sendingPane?.IsPinned != false)
            {
                return;
            }

            // Clicks on the case list, forms and graphs docks close their flyout instead of
            // pinning it.
            if (Equals(sendingPane.Name, "CaseListDock")
                || Equals(sendingPane.Name, "FormsDock")
                || Equals(sendingPane.Name, "GraphsDock"))
            {
                ClosePaneFlyout(sendingPane);
                return;
            }

            // In graph editor mode, the forecast dock switches the ribbon to the forecast tab
            // instead of flying out.
            if (Equals(sendingPane.Name, "ForecastPaneDock") && GraphManager.GraphMode == GraphModeEnum.Forecast)
            {
                SetRibbonTabItem("ForecastHeader");
                return;
            }

            if (Application.Current.MainWindow is IDockParent dockParent)
            {
                dockParent.PinPaneFlyout(sendingPane);
                AssignPinnedPaneTabItem(sendingTab);
            }
        }

        static void SetRibbonTabItem(string tabName)
        {
            if (Application.Current.MainWindow is not IDockParent dockParent)
            {
                return;
            }

            dockParent.SetRibbonTabItem(tabName);
        }

        /// <summary>
        /// Closes a pane that is a flyout.
        /// </summary>
        public static void ClosePaneFlyout(ContentPane pane)
        {
            // Fly-in only applies to a pane that is both unpinned and in the unpinned location.
            // Any other pane is left alone.
            if (pane != null
                && pane.IsPinned == false
                && pane.PaneLocation == PaneLocation.Unpinned)
            {
                pane.ExecuteCommand(ContentPaneCommands.FlyIn);
            }
        }

        /// <summary>
        /// Called when the advanced options loads.
        /// </summary>
        static void OnColorPickerAdvancedOptionsLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not DependencyObject pickerShadeAdvanced)
            {
                return;
            }

            if (pickerShadeAdvanced.GetDescendantByName("alphaSlider") is not FrameworkElement alphaSlider)
            {
                return;
            }

            // The alpha slider is hidden in every advanced color shade picker, so transparency
            // cannot be chosen there.
            alphaSlider.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// On date time editor mouse left button down.
        /// </summary>
        /// <param name="sender">
        /// The date time editor.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        static void OnDateTimeEditorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Derived DateTimeEditor instances are excluded and keep their own click handling.
            if (sender is not XamDateTimeEditor editor || editor is DateTimeEditor)
            {
                return;
            }

            // This enables section selection on double click
            // Problem: This method would also select(highlight) text upon clicking the step button
            if (PHDWinWPFHelper.GetVisualParent<RepeatButton>(e.OriginalSource as Visual) is not null)  // for step buttons to not engage
                return;

            // A double click selects the current mask section and a triple click selects all.
            // Single clicks pass through to the editor.
            switch (e.ClickCount)
            {
                case 2:
                    editor.ExecuteCommand(MaskedEditorCommands.SelectSection);
                    e.Handled = true;
                    break;
                case 3:
                    editor.ExecuteCommand(MaskedEditorCommands.SelectAll);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// When a floating window with a title is loaded, we want to set some window properties and get the title bar system menu to work.
        /// </summary>
        static void OnFloatingToolWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not Window window)
            {
                return;
            }

            try
            {
                // floating tool windows with pane banners are displayed centered, and their banners look much better when less blurred
                // improve scaling here, or we get problems when moving the application from secondary monitor and after to primary monitor
                var windowPane = window.GetVisualChild<ContentPane>();
                // Windows with no title and no ContentPane are not floating panes, so they are
                // skipped before any styling.
                if (string.IsNullOrEmpty(window.Title) && windowPane == null)
                {
                    return;
                }

                // don't mess with other windows, including message boxes
                // Also note, this class can only exist in Infragistics.Windows.DockManager.
                if (sender.GetType().Name != "ToolWindowHostWindow")
                {
                    return;
                }

                if (windowPane is not null)
                {
                    RenderOptions.SetBitmapScalingMode(windowPane, BitmapScalingMode.HighQuality);
                    windowPane.UseLayoutRounding = true;
                }

                RenderOptions.SetBitmapScalingMode(window, BitmapScalingMode.HighQuality);
                window.UseLayoutRounding = true;

                // replace default window chrome control check marks with custom chrome
                window.Style = window.TryFindResource("CustomWindowStyle") as Style;
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowStyle = WindowStyle.None;

                // The handle is available here because Loaded runs after the window's HWND is
                // created. The hook is added on every load of the same window.
                var windowHandle = new WindowInteropHelper(window).Handle;
                var source = HwndSource.FromHwnd(windowHandle);
                if (source is not null)
                {
                    source.AddHook(ToolWindowHostWindowProc);
                }

                // add a lot of padding at the bottom to window border to allow title bar menu wiggle room to increase menu action item separation
                var adornerDecorator = window.GetVisualChild<AdornerDecorator>();
                if (adornerDecorator is null)
                {
                    return;
                }

                // The extra bottom margin of 28 and right margin of 4 widen the border area around
                // the content inside the custom chrome.
                adornerDecorator.Margin = new Thickness(0, 0, 4, 28);

                // The icon will be set separately to scaled version from the original image resources
                if (windowPane?.HasImage == true && windowPane.Header is string headerString && window.Title == headerString)
                {
                    window.Icon = windowPane.Image;
                }

                // The window style is set again after the current layout pass, at Render priority,
                // so the window stays borderless even if the style applied above resets
                // WindowStyle.
                window.Dispatcher.BeginInvoke((Action)(() => window.WindowStyle = WindowStyle.None), DispatcherPriority.Render);

                ViewsLoader.FixClassicView(window, window);

                // A graph pane that is not active is rebuilt later on the dispatcher, so that
                // state from the active graph does not carry over into a newly floated graph.
                if (windowPane is not null && windowPane.IsActivePane == false && windowPane.Style == GraphManager.GraphDocumentPaneStyle)
                {
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (ViewManager.GetFormIdAndType(windowPane, out var formTypeId, out _))
                        {
                            if (formTypeId == FormTypeEnum.Graph)
                            {
                                // else settings from active graph can carry onto new graphs
                                var graph = GraphManager.GetGraphFromTabItem(windowPane);
                                // The active graph is skipped, and only a graph that is dirty is
                                // rebuilt.
                                if (graph is not null && GraphManager.ActiveGraph != graph)
                                {
                                    graph.RebuildIfDirty();
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure while styling a window is logged and swallowed, so loading the
                // window never fails because of this handler.
                LogCl.Instance.GuiLogError(ex);
            }
        }

        static IntPtr ToolWindowHostWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // 0x24 is WM_GETMINMAXINFO; handling it lets the maximized size and position
                // follow the monitor the window is on, and the minimum track size is enforced
                // here. Other messages pass through unhandled.
                case 0x24:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }

            return (IntPtr)0;
        }

        static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The structure is copied out of the OS-owned buffer. Changes take effect only after
            // StructureToPtr below.
            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            var currentScreen = System.Windows.Forms.Screen.FromHandle(hwnd);

            var workingArea = currentScreen.WorkingArea;
            var monitorArea = currentScreen.Bounds;
            // Offsets are relative to the monitor's origin, not the virtual desktop. For example,
            // a taskbar 40 pixels tall docked at the top gives a working area Top of 40 against a
            // monitor Top of 0, so the maximized window is placed at Y = 40.
            mmi.ptMaxPosition.X = Math.Abs(workingArea.Left - monitorArea.Left);
            mmi.ptMaxPosition.Y = Math.Abs(workingArea.Top - monitorArea.Top);
            // The maximized size is the working area, so a maximized tool window never covers the
            // taskbar. For example, a 1920x1080 monitor with a 40 pixel taskbar gives 1920x1040.
            mmi.ptMaxSize.X = Math.Abs(workingArea.Right - workingArea.Left);
            mmi.ptMaxSize.Y = Math.Abs(workingArea.Bottom - workingArea.Top);

            // This is a fixed minimum drag size in device pixels; the window cannot be resized
            // below 200x170.
            mmi.ptMinTrackSize.X = 200;
            mmi.ptMinTrackSize.Y = 170;

            // This writes the changed structure back into the buffer the OS supplied, so the OS
            // reads the new limits when the handler returns.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        #region WmGetMinMaxInfo
        //http://msdn.microsoft.com/en-us/library/ms632605.aspx
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT : IEquatable<POINT>
        {
            internal int X;
            internal int Y;

            internal POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            internal Point Point => new Point(X, Y);

            public bool Equals(POINT other)
            {
                return this.X == other.X && this.Y == other.Y;
            }
        }

        //http://msdn.microsoft.com/en-us/library/dd145064.aspx
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };
        #endregion
    }
}
