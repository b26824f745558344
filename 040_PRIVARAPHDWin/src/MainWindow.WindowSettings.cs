/*
 * These MainWindow members keep the window's ribbon and dialogs tied to user preferences and to
 * the background report process. Startup code restores the saved window geometry from Preferences,
 * falling back to the primary screen when the saved rectangle no longer overlaps any monitor.
 * Shutdown runs SaveApplicationSettings, then PersistApplicationSettings, then
 * PersistRibbonSettings, which ends in Preferences.Save; a nonzero _loggingIn skips the event, the
 * table cleanup and the ribbon save. InitializePreviewer and CloseReports form a pair that share
 * userWait, reportMutex and _reportsStarted. The remaining handlers adjust ribbon context menus,
 * quick access toolbar sizing, mouse activation, focus and mouse-wheel behaviour.
 */
namespace PRIVARA.PHDWin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Infragistics.Windows.Ribbon;
    using Infragistics.Windows.Ribbon.Events;
    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.Controls;
    using Infragistics.Windows.DockManager;
    using PRIVARA.Common;
    using PRIVARA.Constants;
    using PRIVARA.Controls;
    using PRIVARA.Core.Interfaces;
    using PRIVARA.EventManager;
    using PRIVARA.Graphics;
    using PRIVARA.GlobalEditor;
    using PRIVARA.Merge;
    using PRIVARA.PhdSql.CaseList;
    using PRIVARA.PhdSql.CreateDal;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.Resources.Properties;
    using PRIVARA.UiCore.Interfaces;
    using PRIVARA.Utilities;
    using PRIVARA.Utilities.Extensions;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.CaseList;
    using PRIVARA.ViewModels.Classes;
    using PRIVARA.ViewModels.Dialog;
    using PRIVARA.ViewModels.Interfaces;
    using PRIVARA.ViewModels.MergeWizard;
    using PRIVARA.ViewModels.Preferences;
    using PRIVARA.ViewModels.Reports;
    using Screen = System.Windows.Forms.Screen;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent, IDisposable, INotifyPropertyChanged, IDialogMainWindow, IMainWindowCaseList
    {
        #region Private Methods

        /// <summary>
        /// Looks up the current key binding for each named action and writes it into ribbon tooltip
        /// headers, case list menu items and static GraphViewModel properties. The case list menu
        /// items are null-checked because they may not exist yet. Calling this again overwrites
        /// every header and hotkey with the current binding.
        /// </summary>
        private void UpdateRibbonLabelsWithHotKeys()
        {
            var hotKey = "";

            // One refresh binding is shared by both the case refresh and the blind refresh menu
            // items.
            hotKey = CustomizeKeysViewModel.GetHotKeyString("RefreshCaseAction");
            RibbonOverride.SetScreenToolTipHeader(RefreshButton, GetFormattedLabel(UIResources.Refresh, hotKey));
            if (CaseListViewModel.Instance.CaseRefreshMenuItem != null)
            {
                CaseListViewModel.Instance.CaseRefreshMenuItem.HotKey = hotKey;
            }

            if (CaseListViewModel.Instance.BlindRefreshMenuItem != null)
            {
                CaseListViewModel.Instance.BlindRefreshMenuItem.HotKey = hotKey;
            }

            hotKey = CustomizeKeysViewModel.GetHotKeyString("AddBookmarkAction");
            RibbonOverride.SetScreenToolTipHeader(AddBookmarkButton, GetFormattedLabel(UIResources.BookmarksAdd, hotKey));
            // The main bookmark title is updated only when the add-bookmark menu item exists,
            // before its hotkey is assigned.
            if (CaseListViewModel.Instance.CaseAddBookmarkMenuItem != null)
            {
                CaseListViewModel.Instance.UpdateMainBookmarkTitle();
                CaseListViewModel.Instance.CaseAddBookmarkMenuItem.HotKey = hotKey;
            }

            hotKey = CustomizeKeysViewModel.GetHotKeyString("RemoveBookmarkAction");
            RibbonOverride.SetScreenToolTipHeader(RemoveBookmarkButton, GetFormattedLabel(UIResources.BookmarksRemove, hotKey));
            if (CaseListViewModel.Instance.CaseRemoveBookmarkMenuItem != null)
            {
                CaseListViewModel.Instance.CaseRemoveBookmarkMenuItem.HotKey = hotKey;
            }

            // The segment navigation and beta bend bindings have no ribbon tooltip here; they are
            // stored only on static GraphViewModel properties.
            hotKey = CustomizeKeysViewModel.GetHotKeyString("SelectPreviousSegmentAction");
            GraphViewModel.GlobalSelectPreviousSegmentHotKey = hotKey;

            hotKey = CustomizeKeysViewModel.GetHotKeyString("SelectNextSegmentAction");
            GraphViewModel.GlobalSelectNextSegmentHotKey = hotKey;

            hotKey = CustomizeKeysViewModel.GetHotKeyString("ToggleBFactorModeAction");
            GraphViewModel.GlobalBetaBendHotKey = hotKey;

            // set up the ribbon and toolbar stuff
            RibbonOverride.SetScreenToolTipHeader(ShowOptionsButton, GetUpdatedLabel(UIResources.KeyOptionsTitle, "OpenOptionsDialogAction"));
            // From here each call uses GetUpdatedLabel, which does the hotkey lookup itself from
            // the action name.
            RibbonOverride.SetScreenToolTipHeader(CaseSaveToolBarButton, GetUpdatedLabel(UIResources.Apply, "SaveCaseAction"));
            RibbonOverride.SetScreenToolTipHeader(CaseRestoreToolBarButton, GetUpdatedLabel(UIResources.Cancel, "CancelCaseAction"));
            RibbonOverride.SetScreenToolTipHeader(ScenarioBox, GetUpdatedLabel(UIResources.ScenarioBox, "OpenScenariosMenuAction"));
            RibbonOverride.SetScreenToolTipHeader(PreviousBookmarkButton, GetUpdatedLabel(UIResources.BookmarksPrevious, "PreviousBookmarkAction"));
            RibbonOverride.SetScreenToolTipHeader(NextBookmarkButton, GetUpdatedLabel(UIResources.BookmarksNext, "NextBookmarkAction"));
            RibbonOverride.SetScreenToolTipHeader(ManageBookmarksButton, GetUpdatedLabel(UIResources.BookmarksManage, "ManageBookmarksAction"));
            RibbonOverride.SetScreenToolTipHeader(AddNewCaseButton, GetUpdatedLabel(UIResources.StandardCase, "NewStandardCaseAction"));
            RibbonOverride.SetScreenToolTipHeader(ImportButton, GetUpdatedLabel(UIResources.Import, "ImportCasesAction"));
            RibbonOverride.SetScreenToolTipHeader(SaveViewButton, GetUpdatedLabel(UIResources.SaveView, "SaveViewAction"));
            RibbonOverride.SetScreenToolTipHeader(SaveAsButton, GetUpdatedLabel(UIResources.SaveViewAsTitle, "SaveViewAsAction"));
            RibbonOverride.SetScreenToolTipHeader(RefreshCurrentViewButton, GetUpdatedLabel(UIResources.ViewRefreshTitle, "RefreshViewAction"));
            RibbonOverride.SetScreenToolTipHeader(PhaseConfigComboBox, GetUpdatedLabel(UIResources.GraphPhaseConfigurationTitle, "OpenPhaseConfigurationDropDownAction"));
            RibbonOverride.SetScreenToolTipHeader(PhaseConfigButton, GetUpdatedLabel(UIResources.RibbonProductsConfigurationLabel, "OpenProductConfigurationsAction"));
            RibbonOverride.SetScreenToolTipHeader(GraphProductsComboBox, GetUpdatedLabel(UIResources.Product, "OpenGraphProductsDropDownAction"));
            RibbonOverride.SetScreenToolTipHeader(TitlesMenu, GetUpdatedLabel(UIResources.ToggleGraphTitles, "ToggleGraphTitlesAction"));
            RibbonOverride.SetScreenToolTipHeader(EurCheckToggle, GetUpdatedLabel(UIResources.LockEndPointTitle, "LockEndDateAction"));
            RibbonOverride.SetScreenToolTipHeader(AutofitButtonExp, GetUpdatedLabel(UIResources.ForceExponentialProjection, "ForceExponentialProjectionLabel"));
            RibbonOverride.SetScreenToolTipHeader(PrintGraphButton, GetUpdatedLabel(UIResources.PrintGraph, "PrintGraphAction"));
            RibbonOverride.SetScreenToolTipHeader(NewNoteTool, GetUpdatedLabel(UIResources.NewGraphAnnotation, "AddGraphNoteAction"));
            RibbonOverride.SetScreenToolTipHeader(SettingsButton, GetUpdatedLabel(UIResources.GraphSettings, "OpenGraphPropertiesAction"));
            RibbonOverride.SetScreenToolTipHeader(SegmentComboBox, GetUpdatedLabel(UIResources.SegmentsComboListLabel, "OpenGraphSegmentsDropDownAction"));
            RibbonOverride.SetScreenToolTipHeader(AddSegButton, GetUpdatedLabel(UIResources.AddSegmentToolTip, "OpenAddSegmentDropDownAction"));
            RibbonOverride.SetScreenToolTipHeader(SegmentTypeComboBox, GetUpdatedLabel(UIResources.SegmentType, "OpenSegmentTypeDropDownAction"));
            RibbonOverride.SetScreenToolTipHeader(WalkToggleBtn, GetUpdatedLabel(UIResources.Walk, "ToggleWalkModeAction"));
        }

        /// <summary>
        /// Resolves the action's hotkey and formats it like GetFormattedLabel. For example, label
        /// "Import" with hotkey "F5" gives "Import (F5)". A null or empty hotkey returns the label
        /// unchanged.
        /// </summary>
        private string GetUpdatedLabel(string label, string action)
        {
            var hotKey = CustomizeKeysViewModel.GetHotKeyString(action);
            return !string.IsNullOrEmpty(hotKey) ? $"{label} ({hotKey})" : label;
        }

        /// <summary>
        /// Applies the same "label (hotKey)" format when the caller already holds the hotkey
        /// string, so one lookup can serve a tooltip and menu items.
        /// </summary>
        private string GetFormattedLabel(string label, string hotKey)
        {
            return !string.IsNullOrEmpty(hotKey) ? $"{label} ({hotKey})" : label;
        }

        /// <summary>
        /// Applies the saved size, position and state to the application's main window. It does
        /// nothing when there is no main window or preferences are not loaded yet. A saved width or
        /// height of zero or less leaves the window at its defaults. Any exception is logged and
        /// not rethrown.
        /// </summary>
        private void LoadMainWindowState()
        {
            try
            {
                var window = Application.Current.MainWindow;
                if (window == null || !Preferences.Loaded) { return; }

                // WPF ignores Left and Top for any startup location other than Manual, so this
                // must be set before the saved coordinates are assigned.
                window.WindowStartupLocation = WindowStartupLocation.Manual;

                if (Preferences.Instance.WindowWidth > 0 && Preferences.Instance.WindowHeight > 0)
                {
                    var newState = (WindowState)Preferences.Instance.WindowState;
                    var width = Preferences.Instance.WindowWidth;
                    // Saved sizes are raised to the window minimums. For example, with a MinWidth
                    // of 800, a saved width of 300 opens at 800.
                    if (width < MinWidth) { width = (int)MinWidth; }
                    var height = Preferences.Instance.WindowHeight;
                    if (height < MinHeight) { height = (int)MinHeight; }

                    var left = Preferences.Instance.WindowLeft;
                    var top = Preferences.Instance.WindowTop;
                    var intersects = false;

                    // The rectangle uses integer pixel coordinates so it can be compared with
                    // WinForms Screen working areas. Any overlap, even a partial one, counts as
                    // visible.
                    var windowRect = new Rectangle { X = left, Y = top, Width = width, Height = height };
                    foreach (var screen in Screen.AllScreens.ToList())
                    {
                        if (windowRect.IntersectsWith(screen.WorkingArea))
                        {
                            intersects = true;
                            break;
                        }
                    }

                    // When the saved rectangle overlaps no screen, for example after a monitor is
                    // removed, the offset saved relative to its screen is reapplied to the primary
                    // screen. For example, with a primary area of 0,0,1920x1040 and a relative
                    // offset of 100,50, a 1200-wide window is placed at 100,50. A 2000-wide window
                    // is wider than the area, so it is maximized instead.
                    if (!intersects)
                    {
                        var rect = Screen.PrimaryScreen.WorkingArea;

                        left = rect.Left + Preferences.Instance.RelativeLeft;
                        top = rect.Top + Preferences.Instance.RelativeTop;

                        if (left < rect.Left || left >= rect.Right ||
                            top < rect.Top || top >= rect.Bottom ||
                            width > rect.Width || height > rect.Height)
                        {
                            newState = WindowState.Maximized;
                        }
                    }

                    // Only Normal and Maximized survive. Minimized, or any other saved integer,
                    // becomes Maximized, so the window never opens minimized.
                    switch (newState)
                    {
                        case WindowState.Normal:
                        case WindowState.Maximized:
                            break;

                        default:
                            newState = WindowState.Maximized;
                            break;
                    }
                    // The bounds are assigned before WindowState, so a maximized window still gets
                    // these values as the size it returns to when restored.
                    window.Left = left;
                    window.Top = top;
                    window.Width = width;
                    window.Height = height;
                    window.WindowState = newState;
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Runs the shutdown sequence. While _loggingIn is nonzero, the sort-order event and the
        /// work-table cleanup are skipped, but settings persistence and _ni disposal still run. The
        /// event fires before persisting, so anything its handlers store in Preferences can be part
        /// of the save that follows.
        /// </summary>
        private void SaveApplicationSettings()
        {
            // Save preferences that could be effected by the last case viewed.
            if (_loggingIn == 0)
            {
                CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderPersistsCurrent", this, new PhdEventArgs<string>("CaseList_SortOrderPersistsCurrent"));
            }

            PersistApplicationSettings();
            // This is placed before the early return, so _ni is disposed on every path through
            // this method.
            _ni.Dispose();

            if (_loggingIn != 0) return;

            // Drops the global editor table and deletes the current user's work tables. A failure
            // is logged so that shutdown continues.
            try
            {
                GlobalEditors.Instance.DropTable();
                TableIdCl.DeleteWorkTables(phdSqlDalCl.CreatePhdSqlDal(false), CurrentUser.CurrentUserId);
            }
            catch (Exception x1)
            {
                LogCl.Instance.GuiLogError(x1.ExceptionInfo());
            }
        }

        /// <summary>
        /// Copies the window's geometry into Preferences, then hands off to the ribbon save. The
        /// offset relative to the window's screen is computed only in the Normal state; maximized
        /// or minimized windows store 0,0. For example, a window at Left 2020 on a screen whose
        /// bounds start at 1920 stores RelativeLeft 100. LoadMainWindowState uses these values when
        /// the absolute position is off-screen.
        /// </summary>
        private void PersistApplicationSettings()
        {
            var relLeft = 0;
            var relTop = 0;
            if (WindowState == WindowState.Normal)
            {
                try
                {
                    var bounds = PHDWinWPFHelper.GetScreenBounds(this);
                    relLeft = (int)(Left - bounds.Left);
                    relTop = (int)(Top - bounds.Top);
                }
                catch (Exception generalException)
                {
                    LogCl.Instance.GuiLogError(generalException);
                }
            }
            Preferences.Instance.RelativeLeft = relLeft;
            Preferences.Instance.RelativeTop = relTop;

            // Save window state
            Preferences.Instance.WindowState = (int)WindowState;

            // The absolute position comes from the helper rather than from Left and Top. The int
            // casts truncate, so a width of 1023.6 is stored as 1023.
            var windowLoc = PHDWinWPFHelper.GetWindowLocation(this);
            Preferences.Instance.WindowLeft = (int)windowLoc.X;
            Preferences.Instance.WindowTop = (int)windowLoc.Y;
            Preferences.Instance.WindowWidth = (int)Width;
            Preferences.Instance.WindowHeight = (int)Height;

            PersistRibbonSettings();
        }

        /// <summary>
        /// Writes theme, graph title, multi-segment editor and report customization settings, then
        /// the ribbon layout, then saves Preferences. While _loggingIn is nonzero this method
        /// returns before Preferences.Save, so nothing is written to storage here.
        /// </summary>
        private void PersistRibbonSettings()
        {
            if (_loggingIn != 0) return;

            Preferences.Instance.CurrentTheme = CurrentUserClass.Instance.CurrentTheme;
            Preferences.Instance.ShowGraphTitles = CurrentUserClass.Instance.ShowGraphTitles;
            Preferences.Instance.GraphsMultiSegmentEditorViewState = GraphManager.Editor.MultiEditorViewState;
            Preferences.Instance.ReportDefinitionCustomizations = ReportViewModel.Instance.DefinitionCustomizationString;
            // The ribbon layout is captured before the final Save call so it is written in the
            // same save.
            Preferences.SaveRibbonPreferences(RibbonControl);
            Preferences.Save();
        }

        /// <summary>
        /// Opens the zones control stretched to fill its dialog, passing fixed minimum and initial
        /// sizes. Unlike the streams editor, it does not read a saved size from Preferences.
        /// </summary>
        private void ZoneButtonClick(object sender, RoutedEventArgs e)
        {
            var control = new UcZones();
            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            control.VerticalAlignment = VerticalAlignment.Stretch;
            const double minWidth = 460;
            const double minHeight = 650;
            DialogService.Instance.Show(control, "Fields, Reservoirs & Zones", minWidth, minHeight, true, 256, 522);
        }

        /// <summary>
        /// Opens the streams editor at its last saved size, raised to the minimums. For example, a
        /// saved width of 200 opens at 360. The control's WindowClosingHandler is passed to the
        /// dialog service.
        /// </summary>
        private void StreamsButtonClick(object sender, RoutedEventArgs e)
        {
            var streamsControl = new UcCorpStream {HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch};
            const double minWidth = 360;
            const double minHeight = 606;
            var width = Preferences.Instance.PrefStreamWidth;
            if (width < minWidth) { width = minWidth; }
            var height = Preferences.Instance.PrefStreamHeight;
            if (height < minHeight) { height = minHeight; }
            DialogService.Instance.Show(streamsControl, "Streams Editor", minWidth, minHeight, true, width, height, null, null, streamsControl.WindowClosingHandler);
        }

        /// <summary>
        /// Prepares the named synchronisation objects, registers the logged-in user and starts the
        /// report process. Names are built from AppId with the hyphens removed, so "UserMutex" is
        /// followed by 32 hex digits. userWait is reset to unsignalled and stays that way until
        /// CloseReports sets it. _reportsStarted records that CloseReports must kill the reports.
        /// </summary>
        private void InitializePreviewer()
        {
            // set up our guids for testing our state
            var uGuid = Guid.NewGuid();
            userWait = new PhdWaitHandle($"UserMutex{TableIdCl.AppId.ToString().Replace("-", "")}");
            userWait.Reset(); // reset the signal
            if (reportMutex == null)
            {
                // A fresh mutex is created with initial ownership requested. If reportMutex
                // already exists, the call below blocks the calling thread until it is acquired.
                reportMutex = new phdMutexCl($"reportMutex{TableIdCl.AppId.ToString().Replace("-", "")}", true);
            }
            else
            {
                reportMutex.waitForEver();
            }
            // start it up
            var lu = new PhdSql.Tables.Users.LoggedInUser();
            try
            {
                // A failure to register the logged-in user is swallowed, and report startup
                // continues.
                lu.setLoggedInUser(TableIdCl.AppId);
            }
            catch { } // don't care if it fails.
            // A new GUID is generated on each call and passed to StartReports.
            PhdSql.CaseList.CaseListCl.StartReports(0, 0, uGuid);
            _reportsStarted = true;
        }

        /// <summary>
        /// Undoes InitializePreviewer: it signals userWait, releases and clears the mutex so a
        /// later start creates a new one, and kills the reports only if they were started.
        /// Resetting _reportsStarted makes a second call skip the kill. Any exception skips the
        /// remaining steps. The message filtered out is the one .NET uses when a mutex is released
        /// by a thread that does not own it; only that exception goes unlogged.
        /// </summary>
        public void CloseReports()
        {
            try
            {
                userWait.Set();
                if (reportMutex != null)
                {
                    reportMutex.release();
                    reportMutex = null;
                }
                if (_reportsStarted)
                {
                    CaseListCl.Instance?.KillReports();
                    _reportsStarted = false;
                }
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains("Object synchronization method was called from an unsynchronized block of code"))
                {
                    LogCl.Instance.GuiLogError(ex);
                }
            }
        }

        /// <summary>
        /// Merge requires the logged-in database version to match exactly. The incompatibility
        /// message is queued with BeginInvoke, so the method returns before the dialog appears.
        /// </summary>
        private void MergeButtonClick(object sender, RoutedEventArgs e)
        {
            if (MsConnectData.CompareVersion(CurrentUser.DatabaseVersion) != VersionDiff.IsEqual)
            {
                var message = DatabasePrefix.RemovePhdFromName(CurrentUser.DatabaseName) + " is incompatible with this version of Merge." + Environment.NewLine + "You must be logged in to a database with a version of " + MsConnectData.GetVersion();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                {
                    DialogService.Instance.ShowConfirmationDialog(message, "Database Version Incompatible", PrivaraMessageBoxButtons.Ok);
                    return null;
                }), null);
                return;
            }
            // The static merge manager is assigned before the wizard is shown, so the wizard opens
            // with a new MergeCls in place.
            IMergeMgr.iMerge = new MergeCls();
            DialogService.Instance.Show(new MergeWizardViewModel(), showProgressCircle: false);
        }

        /// <summary>
        /// Adds the key-tips customisation entries only when the opening tool is a MenuTool; any
        /// other tool is ignored.
        /// </summary>
        private void OnQuickCustomizeMenuOpening(object sender, ToolOpeningEventArgs e)
        {
            if (e.Tool is not MenuTool contextMenu)
            {
                return;
            }

            Preferences.AddCustomizeKeyTipsMenu(contextMenu);
        }

        /// <summary>
        /// FilterMessage answers mouse activation with no-activate, so a right-click does not
        /// activate the window; it is activated here explicitly. The Add to Quick Access Toolbar
        /// entry is then disabled for the excluded ribbon groups.
        /// </summary>
        private void OnRibbonMenuOpened(object sender, RoutedEventArgs e)
        {
            if (!IsActive) { Activate(); }
            if (sender is not RibbonContextMenu contextMenu) { return; }
            Preferences.AddCustomizeKeyTipsMenu(contextMenu);
            var addToQatMenuItem = GetAddToQatMenu(contextMenu);
            if (addToQatMenuItem == null) { return; }
            // When the command parameter is not a RibbonGroup, the item's enabled state is left as
            // it is.
            if (addToQatMenuItem.CommandParameter is RibbonGroup ribbonGroup)
            {
                addToQatMenuItem.IsEnabled = CanAddRibbonGroupToQat(ribbonGroup.Name);
            }
        }

        /// <summary>
        /// Returns the first ToolMenuItem whose header text is exactly the English "Add to Quick
        /// Access Toolbar". It returns null for a null menu or when there is no match.
        /// </summary>
        private ToolMenuItem GetAddToQatMenu(RibbonContextMenu? contextMenu)
        {
            if (contextMenu == null) { return null; }
            foreach (var item in contextMenu.Items)
            {
                if (item is not ToolMenuItem toolMenuItem) { continue; }
                if (toolMenuItem.Header == null || toolMenuItem.Header.ToString() != "Add to Quick Access Toolbar") { continue; }
                return toolMenuItem;
            }
            return null;
        }

        /// <summary>
        /// Nine group names are excluded. Any other name, including null or empty, may be added.
        /// </summary>
        private bool CanAddRibbonGroupToQat(string groupName)
        {
            // Cannot add report case dependent 
            return (groupName != "ToolGroup" && groupName != "CaseTypesGroup" && groupName != "ProductsAndProjectionsGroup"
                    && groupName != "CaseUnitGroup" && groupName != "ProdSegTypeGroup" && groupName != "EntryDataGroup"
                    && groupName != "FormulaGroup" && groupName != "ScheduledGroup" && groupName != "DeckProjectionGroup");
        }

        private void OnRibbonPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Fix for issue where the Ribbon becomes unresponsive after keying into a TextBox/ ValueEditor after changing
            // Layout in a specific way.
            if (e.NewFocus is TextBoxBase || e.NewFocus is Infragistics.Windows.Editors.ValueEditor || e.NewFocus is XamDataGrid) { return; }
            // Marking the preview event handled cancels the focus change. This happens only when
            // the active pane is visible and docked at the bottom or right, and only for targets
            // other than text boxes, value editors and grids.
            if (Dm.ActivePane != null && Dm.ActivePane.IsVisibleResolved)
            {
                if (Dm.ActivePane.PaneLocation == PaneLocation.DockedBottom || Dm.ActivePane.PaneLocation == PaneLocation.DockedRight)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The window handle exists from this point on, so it is the earliest place the message
        /// hook can be attached.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (PresentationSource.FromVisual(this) is HwndSource source)
            {
                source.AddHook(FilterMessage);
            }
        }

        /// <summary>
        /// Answers every WM_MOUSEACTIVATE as handled with the no-activate result. All other
        /// messages pass through unhandled and return zero.
        /// </summary>
        private IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // By default Window use MA_ACTIVATE, we need to change to MA_NOACTIVATE and mark the message as handled
            if (msg == 0x21 /*WM_MOUSEACTIVATE*/)
            {
                handled = true;
                return new IntPtr(0x0003) /*MA_NOACTIVATE*/;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// While a combo box's drop-down is open, the wheel scrolls its list and cannot change the
        /// selection. The combo box is either the event source or the first ComboBox found among
        /// the source's visual children.
        /// </summary>
        private void OnMainWindowPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // We need to find out if mouse hit the combo box and if the combobox drop down list is open.
            // allow the mouse wheel to scroll the dropdown list and prevent it from changing the selection of the combo box.
            // This will be easier with some knowledge of the VTH(painful, long)

            if (e.Source is not ComboBox cb)
            {
                // The source in print preview combo box mouse wheel is HeaderedContentControl, we need to drive to the combobox
                if (e.Source is not Visual visualSource)
                {
                    return;
                }
                cb = VisualTreeHelperExtensions.GetVisualChild<ComboBox>(visualSource);
            }

            if (cb == null)
            {
                return;
            }

            if (!cb.IsDropDownOpen)
            {
                return;
            }

            // Original Source for a mouse event will always be the individual element that was hit and it could be a decendent
            // of what we are looking for.
            if (e.OriginalSource is Visual originalSource && PHDWinWPFHelper.ElementIsInPopup(originalSource))
            {
                var scrollViewer = PHDWinWPFHelper.GetVisualParent<ScrollViewer>(originalSource);
                // Moves one unit per wheel event: with an offset of 10, a positive delta gives 9
                // and a negative delta gives 11.
                scrollViewer?.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta > 0 ? 1 : -1)); // The default is 48, this should be +/-1
            }

            // Prevent mouse wheel from selecting the GraphProductsComboBox.
            e.Handled = true;
        }

        /// <summary>
        /// Names the application from the executable's file name without its extension; for
        /// example, "C:\\App\\PRIVARA.PHDWin.exe" gives "PRIVARA.PHDWin". An empty assembly
        /// Location yields an empty name, which falls back to the fixed name just as an exception
        /// does.
        /// </summary>
        private void InitializeTaskbarDescription()
        {
            // We're going to find exe name
            string? execName = null;
            try
            {
                execName = Path.GetFileNameWithoutExtension(Application.ResourceAssembly.Location);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
                execName = null;
            }
            if (string.IsNullOrEmpty(execName)) { execName = "PRIVARA.PHDWin"; }
            LoadingViewModel.Instance.ApplicationName = execName;
        }

        /// <summary>
        /// Only buttons placed in the quick access toolbar are changed. The first AutoDisabledImage
        /// found is set to 29 by 29, and buttons elsewhere on the ribbon keep their template size.
        /// </summary>
        private void OnButtonToolLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not DependencyObject obj) { return; }
            if (XamRibbon.GetLocation(obj) != ToolLocation.QuickAccessToolbar) { return; }
            var image = PHDWinWPFHelper.FindVisualChild<AutoDisabledImage>(obj);
            if (image == null) { return; }
            image.Width = 29;
            image.Height = 29;
        }

        /// <summary>
        /// For menus in the quick access toolbar, the ResizeTarget grid is sized by menu name: 29
        /// or 21. Unlisted names keep their size, and the position of the default case in the
        /// switch does not matter. The drop-down toggle width is then set to 12 for every such
        /// menu, whatever its name.
        /// </summary>
        private void OnMenuToolLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuTool menu) { return; }
            if (XamRibbon.GetLocation(menu) != ToolLocation.QuickAccessToolbar) { return; }
            var resizeTarget = PHDWinWPFHelper.GetDescendantByName(menu, "ResizeTarget");
            if (resizeTarget is Grid)
            {
                var target = resizeTarget as Grid;
                switch (menu.Name)
                {
                    case "SaveViewButton":
                    case "FavoriteButton":
                        target!.Width = 29;
                        target.Height = 29;
                        break;
                    default:
                        break;
                    case "TitlesMenu":
                    case "AutofitButtonBlind":
                    case "AutofitButtonCull":
                    case "AutofitCullMultiPntButton":
                        target!.Width = 21;
                        target.Height = 21;
                        break;
                }
            }
            var visualTarget = PHDWinWPFHelper.GetDescendantByName(menu, "dropDownBtn");
            if (visualTarget == null) { return; }
            if (visualTarget is not DropDownToggle toggle) { return; }
            toggle.Width = 12;
        }
        #endregion
    }
}
