/*
 * Reloads the main window's docked views for the current case and brings back the pane the user
 * had selected. ReloadViewCurrentCase loads the project views and, for a non-graph form, opens it
 * through GraphLoader. It then calls FinishReloadingView, looks up the matching pane and activates
 * it, all between MouseManager.StartTransaction and EndTransaction. The file also holds helpers
 * for ribbon context menus, scenario matching and the map import dialog.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using Caliburn.Micro;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using Infragistics.Windows.Ribbon.Internal;
using Infragistics.Windows.DockManager;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.Controls.Controls.Views;
using PRIVARA.Graphics;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources;
using PRIVARA.UiCore;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Enums;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Controls.Controls.ImportCenter;
using System.Windows.Input;
using PRIVARA.ViewModels.ScenarioManager;

using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows.Ink;
using System.Windows.Input;

namespace PRIVARA.PHDWin
{
    public partial class MainWindow : IMainWindow
    {
        #region View System

        public void FinishReloadingView(bool? doScroll)
        {
            // Pane layouts are applied first, so the case list and list refresh below work on the
            // restored layout.
            ViewsLoader.ApplyUnpinnedPanesLayouts();
            
            if (ucCaseList.Visibility == Visibility.Collapsed)
            {
                ucCaseList.Visibility = Visibility.Visible;
            }
            
            RefreshLists();
            Dm.FlyoutAnimation = PaneFlyoutAnimation.Fade;
        }

        private void AddRibbonMenuOpenedSetter(Style style)
        {
            // Every context menu that uses this style calls OnRibbonMenuOpened when it opens.
            style.Setters.Add(new EventSetter(System.Windows.Controls.ContextMenu.OpenedEvent,
                new RoutedEventHandler(OnRibbonMenuOpened)));
        }

        #endregion

        #region View System

        public void ReloadViewCurrentCase(int? selectedFormId, FormTypeEnum? selectedFormType)
        {
            MouseManager.StartTransaction();

            var stringMessage = "";

            ViewsLoader.LoadProjectViews();

            if (selectedFormType == FormTypeEnum.NonGraph && selectedFormId.HasValue)
            {
                this.GraphLoader(FormTypeEnum.NonGraph, selectedFormId.Value, "");
            }

            // True when the selected id equals the current case, scenario or target id, or is 0.
            FinishReloadingView((selectedFormId == CurrentUser.CurrentPhdCase || 
                                 selectedFormId == CurrentUser.CurrentPhdScenario || 
                                 selectedFormId == CurrentUser.CurrentPhdTarget || 
                                 selectedFormId == 0));

            if (selectedFormId.HasValue && selectedFormType.HasValue)
            {
                // Finds the open pane by both form type and id; entries whose Pane is null are
                // skipped.
                var dockPane = ViewManager.PanesInView.FirstOrDefault(x =>
                    x.Pane != null && x.AddedType == selectedFormType.Value && x.ControlId == selectedFormId.Value);

                if (dockPane != null)
                {
                    // A graph is looked up only when the form type is NonGraph; any other type
                    // leaves it null, so no graph is reselected.
                    var graph = selectedFormType.Value == FormTypeEnum.NonGraph
                        ? GraphManager.GetGraphFromTabItem(dockPane.Pane)
                        : null;

                    if (graph != null)
                    {
                        // Queued at Loaded priority so the reselection runs after the dispatcher
                        // has handled the layout work the reload queued.
                        Dispatcher.BeginInvoke(new Action(() => GraphManager.ReselectActiveGraph(graph)), DispatcherPriority.Loaded);
                    }

                    // Activation brings the restored pane to the front and gives it focus.
                    dockPane.Pane.ExecuteCommand(ContentPaneCommands.ActivatePane);
                }
            }

            MouseManager.EndTransaction();
            // The cursor is set back to the arrow once the mouse transaction has ended.
            Cursor = Cursors.Arrow;

            //if missing forms display message to user
            if (!string.IsNullOrEmpty(stringMessage))
            {
                ShowMissingForms(stringMessage);
            }

            // The flag is cleared after the reload, so later form openings load their content
            // without delay.
            UcEditForm.DelayLoadingContentOnOpeningView = false;  
        }

        #endregion

        #region Combos

        private bool IsCurrentScenario(ScenarioViewModel x)
        {
            // A scenario counts as current only when its Id equals CurrentUser.ScenarioId.
            return x.Id == CurrentUser.ScenarioId;
        }
        #endregion
        private void ImportMapData()
        {
            var control = new UcImportMapping();
            // The dialog runs the control's own loaded and closing handlers, and
            // ImportMapDataClosed runs once it has closed.
            DialogService.Instance.Show(control, ImportCenterMappingTitle, windowLoaded: control.WindowLoadedHandler,
                windowClosing: control.WindowClosingHandler, closed: ImportMapDataClosed);
        }
    }
}
