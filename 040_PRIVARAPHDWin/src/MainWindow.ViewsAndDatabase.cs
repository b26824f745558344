/*
 * Wires the main window's ribbon buttons, dock-manager panes and dialogs to the application's view
 * models. It covers theme loading, saving and selecting named dock layouts ("views"), opening
 * database setup and import dialogs, and maximizing or pinning panes. Several dialogs hand off to
 * each other by title: the import center opens the mapping dialog, and the mapping dialog opens
 * the builder, whose save writes back into the still-open mapping dialog. Maximized state lives in
 * _maxedPane, which MaximizeActiveForm sets and ResetMaximizedState clears; pinning, Escape and
 * ToggleMaximizeMode all check it first.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using EcoIface;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Controls;
using PRIVARA.Controls.Controls.ImportCenter;
using PRIVARA.Controls.Controls.Views;
using PRIVARA.Controls.Windows;
using PRIVARA.Converters;
using PRIVARA.Graphics;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Preferences;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent, IDisposable, INotifyPropertyChanged, IDialogMainWindow, IMainWindowCaseList
    {
        #region method: InitializeKeyboardFocus
        /// <summary>
        /// Gives the case list keyboard focus, but only while it is visible, so focus is never sent
        /// to a hidden control.
        /// </summary>
        private void InitializeKeyboardFocus()
        {
            if (ucCaseList.IsVisible)
            {
                ucCaseList.SetKeyboardFocus();
            }
        }
        #endregion

        #region method: void LoadThemes()
        /// <summary>
        /// Builds one theme radio button per file in the ./Themes folder next to the application
        /// and registers its resource dictionary with ThemeViewModel. Any exception is logged and
        /// swallowed, so themes added before the failure stay registered.
        /// </summary>
        private void LoadThemes()
        {
            try
            {
                if (Directory.Exists("./Themes"))
                {
                    foreach (var file in Directory.GetFiles("./Themes"))
                    {
                        // Only files whose name contains "Theme.xaml" become themes; other files
                        // in the folder are ignored.
                        if (!file.Contains("Theme.xaml"))
                        {
                            continue;
                        }

                        // The key is the current count, so themes get consecutive keys in file
                        // order. For example, with an empty list, DarkTheme.xaml and
                        // LightTheme.xaml get keys 0 and 1 and labels "Dark" and "Light".
                        var index = ThemeViewModel.Instance.Themes.Count;
                        var name = Path.GetFileName(file).Replace("Theme.xaml", "");
                        var rd = new ResourceDictionary
                        {
                            Source = new Uri("pack://siteoforigin:,,,/Themes/" + Path.GetFileName(file), UriKind.RelativeOrAbsolute)
                        };
                        var themeButton = new RadioButtonTool
                        {
                            Content = name,
                            Margin = new Thickness(0, 4, 0, 0),
                            Command = ThemeViewModel.Instance.SetThemeCommand,
                            CommandParameter = index
                        };
                        // One-way binding to ThemeInt: the converter compares it with this
                        // button's index, so only the active theme's button shows as checked.
                        themeButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("ThemeInt") { Mode = BindingMode.OneWay, Converter = new IntToBoolWithParameterConverter(), ConverterParameter = index.ToString() });
                        ThemeMenuSettings.Items.Add(themeButton);
                        ThemeViewModel.Instance.Themes.Add(index, rd);
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex.ExceptionInfo(true), true);
            }
        }
        #endregion

        #region ButtonReference Tooltips: NoItem, DetachItem, SelectorItem, NewItem, CloseItem, FormMaximize, ImportCenterClick, FileLoad, MakeOrSetFavorite, FileRecentZeroLabel, FileSaveAsLabel
        /// <summary>
        /// Commits any pending edit in the active pane before the toolbar command runs.
        /// </summary>
        private void OnCaseToolBarButtonClick(object sender, RoutedEventArgs e)
        {
            EndEditModeOnActiveForm(Dm.ActivePane);
        }
        #endregion

        #region DockManagerEvent: Dm_ActivePaneChanged, Dm_PaneDragStarting, Dm_PaneDragEnded
        /// <summary>
        /// Order matters here: graph handling sees the new pane first, then the previous pane's
        /// edits are committed, then the pane image is copied. A null new pane returns before the
        /// old pane is touched.
        /// </summary>
        private void OnDockManagerActivePaneChanged(object sender, RoutedPropertyChangedEventArgs<ContentPane> e)
        {
            var newPane = e.NewValue;
            if (newPane == null)
                return;

            GraphManager.OnContentPaneActivated(newPane);
            EndEditModeOnActiveForm(e.OldValue);
            CopyContentPaneImageToFloatingWindow(newPane);

            // Only edit forms carry a qualifier type; for any other content the status bar keeps
            // its previous qualifier.
            var pane = newPane.Content as UcEditForm;
            if (pane == null)
                return;

            var qualifierType = (CorpQualifierTypeEnum)pane.GetValue(FiscalFormEx.QualifierTypeIdProperty);

            AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType = qualifierType;
        }

        /// <summary>
        /// GraphManager.FormBeingDragged is true from drag start until drag end, so graph code can
        /// tell when a pane is mid-drag.
        /// </summary>
        private void OnDockManagerPaneDragStarting(object sender, PaneDragStartingEventArgs e)
        {
            GraphManager.FormBeingDragged = true;
        }

        private void OnDockManagerPaneDragEnded(object sender, PaneDragEndedEventArgs e)
        {
            GraphManager.FormBeingDragged = false;
        }
        #endregion

        #region PromptTo???: PromptToSaveFormOnClose
        /// <summary>
        /// If the form has changes prompt the user to save them
        /// </summary>
        /// <param name="pForm"></param>
        /// <param name="formLabel"></param>
        /// <returns>
        /// Returns false if Cancel selected indicating processing should be skipped
        /// </returns>
        private bool? PromptToSaveFormOnClose(ISaveableForm pForm, string formLabel)
        {
            if (pForm == null || pForm.HasChanges == false)
            {
                return null;
            }

            bool? result = null;
            string message = string.Format("The {0} form has pending changes. Save changes before closing?", formLabel);
            // A dialog result other than Yes, No or Cancel leaves the result null.
            switch (DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle,
                PrivaraMessageBoxButtons.YesNoCancel))
            {
                case PrivaraDialogResults.Yes:
                    pForm.SaveChanges(true);
                    result = true;
                    break;
                case PrivaraDialogResults.No:
                    pForm.CancelChanges();
                    result = true;
                    break;
                case PrivaraDialogResults.Cancel:
                    result = false;
                    break;
            }

            return result;
        }
        #endregion

        #region EndEdit methods: EndEditModeOnActiveForm
        /// <summary>
        /// Commits the focused text box's value and tells the form it has been deactivated. Panes
        /// whose form isn't an IPhdComponent are left untouched.
        /// </summary>
        private void EndEditModeOnActiveForm(ContentPane activeFormPane)
        {
            var pane = ViewManager.GetFormFromContentPane(activeFormPane) as IPhdComponent;

            if (pane == null)
            {
                return;
            }

            //prevent the textbox focus from hanging arround when it shouldn't
            if (FocusManager.GetIsFocusScope(activeFormPane))
            {
                var focus = FocusManager.GetFocusedElement(activeFormPane) as TextBox;
                if (focus != null)
                {
                    // A TextBox Text binding updates its source on lost focus by default, so text
                    // still being typed would not reach the view model without this explicit push.
                    BindingExpression exp = focus.GetBindingExpression(TextBox.TextProperty);
                    if (exp != null)
                        exp.UpdateSource();
                }
            }

            pane.OnFormDeactivated();
        }

        /// <summary>
        /// Clearing keyboard focus makes the focused element lose focus, which commits its
        /// bindings; focus is then given back to the same element after it is flagged selected.
        /// </summary>
        private void EndEditModeOnActiveForm(RibbonTabItem activeFormPane)
        {
            var focusedElement = Keyboard.FocusedElement as FrameworkElement;
            Keyboard.ClearFocus();

            if (focusedElement != null)
                DesignTime.SetIsSelected(focusedElement, true);
            focusedElement?.Focus();
        }

        #endregion

        #region Pinning and HideLightBox

        /// <summary>
        /// Pins a pane that is currently unpinned. It first flies the pane out, then toggles its
        /// pinned state 500 ms later. Panes that are null, already pinned, or in any location other
        /// than Unpinned are ignored.
        /// </summary>
        public void PinPaneFlyout(ContentPane pane)
        {
            if (pane == null || pane.IsPinned || pane.PaneLocation != PaneLocation.Unpinned)
                return;

            if (InMaximizedState)
                ResetMaximizedState();
            // Declared before assignment so the callback can dispose its own timer. The 500 ms due
            // time ensures the variable is set before the callback reads it.
            Timer flyoutTimer = null;
            // A period of 0 makes this a one-shot timer. The callback runs on a thread-pool
            // thread, so the pin toggle is marshalled onto the window's dispatcher.
            flyoutTimer = new Timer((object state) =>
            {
                if (flyoutTimer != null) { flyoutTimer.Dispose(); }
                ContentPane p = state as ContentPane;
                if (p != null)
                {
                    Dispatcher.Invoke(() => p.ExecuteCommand(ContentPaneCommands.TogglePinnedState), DispatcherPriority.Normal);
                }
            }, pane, 500, 0);

            pane.ExecuteCommand(ContentPaneCommands.Flyout);
        }




        #endregion

        #region Events: InstanceLightBoxStackEmpty, InstanceLightBoxStackPopulated
        /// <summary>
        /// When the last lightbox (overlay dialog) closes, floating panes and the ribbon are
        /// re-enabled and the ribbon takes focus.
        /// </summary>
        public void InstanceLightBoxStackEmpty(object sender, EventArgs e)
        {
            EnableDisableFloatingPanes(true);
            RibbonControl.IsEnabled = true;
            RibbonControl.Focus();
        }

        /// <summary>
        /// While any lightbox is open, floating panes and the ribbon are disabled so they can't be
        /// used behind the overlay.
        /// </summary>
        public void InstanceLightBoxStackPopulated(object sender, EventArgs e)
        {
            EnableDisableFloatingPanes(false);
            RibbonControl.IsEnabled = false;
        }
        #endregion

        #region Views

        #region ButtonReference Loads/Saves
        /// <summary>
        /// Makes the selected view the user's home layout and clears the flag on the view whose id
        /// matches the user's stored HomeViewId. The selected view is flagged before the old home
        /// is unflagged.
        /// </summary>
        private void SetFavoriteButtonClick(object sender, RoutedEventArgs e)
        {
            if (_lvm == null || _lvm.SelectedItem == null)
                return;

            //Clear the old Home
            int previousLayout = CurrentUserClass.Instance.HomeViewId;
            var oldHome = _lvm.WorkList.FirstOrDefault(v => v.ViewsXamlId == previousLayout);

            _lvm.SelectedItem.IsHomeLayout = true;
            if (oldHome != null)
                oldHome.IsHomeLayout = false;
        }

        /// <summary>
        /// Selects the first view flagged as home by its label. A selection must exist, and
        /// SelectViewLayout matches labels, so with duplicate labels the earliest match in WorkList
        /// is chosen.
        /// </summary>
        private void LoadFavoriteButtonClick(object sender, RoutedEventArgs e)
        {
            if (_lvm == null || _lvm.SelectedItem == null)
                return;

            var home = _lvm.WorkList.FirstOrDefault(v => v.IsHomeLayout);
            if (home != null)
                SelectViewLayout(home.Label);
        }

        private void SaveAsButtonClick(object sender, RoutedEventArgs e)
        {
            SaveNewSelectedViewLayout();
        }

        /// <summary>
        /// Callback handed to a new UserViewsCl. It stores the current dock layout as the view's
        /// XAML, falling back to the dock manager's own layout when the loader returns null or
        /// empty.
        /// </summary>
        private void SaveViewXml(UserViewsCl view)
        {
            string xaml = ViewsLoader.SaveCurrentViewDockLayout(Dm, MainContentHost, view.Label);
            if (string.IsNullOrEmpty(xaml))
                xaml = Dm.SaveLayout();

            view.ViewXaml = xaml;
        }

        private void SaveViewsButtonClick(object sender, RoutedEventArgs e)
        {
            SaveSelectedViewLayout();
        }

        /// <summary>
        /// Chooses among three save paths: no selection creates a new view; a view the user may not
        /// change (private to another user, or PRIVARA-protected) asks first and then creates a new
        /// view; otherwise the selected view is saved in place by its id.
        /// </summary>
        public void SaveSelectedViewLayout()
        {
            if (_lvm == null)
                return;

            if (_lvm.SelectedItem == null)
            {
                SaveNewSelectedViewLayout();
            }
            else if ((_lvm.SelectedItem.ProtectionLevel == ProtectionLevels.Private && _lvm.SelectedItem.UserId != CurrentUser.CurrentUserId) ||
                _lvm.SelectedItem.ProtectionLevel == ProtectionLevels.PRIVARA)
            {
                string message = string.Format("You don't have permission to change the {0} view.\r\nWould you like to create a new View?", _lvm.SelectedItem.Label);
                var result = DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle);
                if (result != PrivaraDialogResults.Yes)
                    return;

                SaveNewSelectedViewLayout();
            }
            else
            {
                SaveView(_lvm.SelectedItem.ViewsXamlId);
            }
        }

        /// <summary>
        /// Opens the dialog for a new view, seeded with the selected view's label (or empty when
        /// there is none). The view is public and marked for insert. Its layout XAML starts empty
        /// and is filled through SaveViewXml.
        /// </summary>
        public void SaveNewSelectedViewLayout()
        {
            DialogService dMgr = DialogService.Instance;

            // Reads _lvm.SelectedItem, so _lvm must already be set when this is called.
            UserViewsCl vm = new UserViewsCl(_lvm.SelectedItem == null ? string.Empty : _lvm.SelectedItem.Label, true, SaveViewXml)
            {
                ViewXaml = string.Empty,
                ProtectionLevel = ProtectionLevels.Public
            };
            vm.Dirty = RecordStatus.Insert;

            dMgr.Show(vm);
        }
        #endregion

        #region ComboBox Helpers
        /// <summary>
        /// Selects the first view whose label equals name exactly, using case-sensitive ordinal
        /// string comparison. Returns false when the view model or its list is missing, when user
        /// views are disabled, or when no label matches.
        /// </summary>
        public bool SelectViewLayout(string name)
        {
            if (_lvm == null || _lvm.WorkList == null || _lvm.UserViewsAreEnabled == false)
                return false;

            foreach (var l in _lvm.WorkList)
            {
                if (l.Label == name)
                {
                    _lvm.SelectedItem = l;
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region FavoriteButtons Control Logic
        private void RefreshViewButtonClick(object sender, RoutedEventArgs e)
        {
            LoadSelectedViewLayout(true);
        }

        /// <summary>
        /// Names are re-initialised before the shared dialog is shown, so it lists current views.
        /// NaN width and height let the dialog size to its content.
        /// </summary>
        private void ManageViewsButtonClick(object sender, RoutedEventArgs e)
        {
            UserViewsViewModel.Instance.InitializeNames();
            var dialog = ViewDialogViewModel.Instance;
            dialog.DialogTitle = UIResources.ManageViewsTitle;
            dialog.DefaultHeight = double.NaN;
            dialog.DefaultWidth = double.NaN;
            DialogService.Instance.Show(dialog);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Switches the ribbon to the tab with the given Name. Does nothing if that tab is already
        /// selected or no tab has that name.
        /// </summary>
        public void SetRibbonTabItem(string tabName)
        {
            if (RibbonControl.SelectedTab != null && RibbonControl.SelectedTab.Name == tabName)
                return;

            var tab = RibbonControl.Tabs.FirstOrDefault(t => t.Name == tabName);
            if (tab != null)
                RibbonControl.SelectedTab = tab;
        }

        /// <summary>
        /// Returns the selected tab's Name, or an empty string when no tab is selected.
        /// </summary>
        public string GetRibbonTabItem()
        {
            var tab = RibbonControl.SelectedTab;

            return tab == null ? string.Empty : tab.Name;
        }
        #endregion
        #endregion

        #region Database

        #region Events
        private void CurrencyButtonClick(object sender, RoutedEventArgs e)
        {
            var vm = new ViewModels.Currency.CurrencyDialogViewModel();
            DialogService.Instance.Show(vm, HelpId.Currency_Conversions);
        }

        /// <summary>
        /// The getter reads ViewManager.InDatabaseMode. Assigning any value only raises
        /// PropertyChanged, so bindings re-read that mode; the assigned value is not stored.
        /// </summary>
        public bool InSingleUser
        {
            get { return ViewManager.InDatabaseMode; }
            set
            {
                OnPropertyChanged("InSingleUser");
            }
        }

        private void ConvRibbonButtonClick(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.Show(CorpConventionViewModel.Instance, HelpId.Unit_Conventions);
        }

        private void UnitsButtonClick(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.Show(new ucCorpUnits
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            }, "Units", double.NaN, double.NaN, true, 250, 200);
        }

        private void ProductsButtonClick(object sender, RoutedEventArgs e)
        {
            // Closing the Products dialog saves the product view model, whatever the close reason.
            DialogService.Instance.Show(new ucCorpProducts
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            }, "Products", double.NaN, double.NaN, true, 250, 200,
                windowClosedHandler: (s, a) => CorpProductViewModel.Instance.Save());
        }

        private void RsvCategoryButtonClick(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.Show(new ucRsvCategory
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            }, "Reserve Category", double.NaN, double.NaN, true, 250, 200);
        }

        private void RsvClassButtonClick(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.Show(new ucRsvClass
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            }, "Reserve Class", double.NaN, double.NaN, true, 250, 200);
        }

        private void IdCodesButtonClick(object sender, RoutedEventArgs e)
        {
            // The control's own closing handler is passed in so it can act on the window's closing
            // event.
            var uc = new UcCorpIdCodes
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            DialogService.Instance.Show(uc, "ID Codes", 440, 400, true, 272, 380,
                windowClosingHandler: uc.WindowClosingHandler);
        }

        private void ProspectsRibbonButtonClick(object sender, RoutedEventArgs e)
        {
            OpenFormAsSidePane("ProspectsPane", PrivaraFormId.ProspectCaseCreator, FormTypeEnum.NonGraph);
        }


        #endregion

        #region Import AND change db

        #region Commands
        public ICommand ImportCommand { get; private set; }
        public Core.DelegateCommand ChangeDatabaseCommand { get; private set; }
        public ICommand TransferCommand { get; private set; }
        #endregion

        #region ButtonReference Import Analyzer Create
        private void ImportRibbonButtonClick(object sender, RoutedEventArgs e)
        {
            ImportCases();
        }

        /// <summary>
        /// Creates a fresh import center each time and hooks its map-data button to
        /// ImportMapDataClick. The ribbon then switches to the Cases tab.
        /// </summary>
        public void ImportCases()
        {
            UcImportCenter uc = new UcImportCenter();
            uc.ImportMapDataButtonReference.Click += ImportMapDataClick;
            DialogService.Instance.Show(uc, ImportCenterTitle, double.NaN, double.NaN, false, 250, 200,
                windowClosingHandler: uc.WindowClosingHandler);


            SetRibbonTabItem("CasesTab");
        }

        private void TransferExecute()
        {
            UcTransfer uc = new UcTransfer
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            DialogService.Instance.Show(uc, UIResources.TransferOutDialogTitle, double.NaN, double.NaN, false, 178, 200, windowClosedHandler: uc.OnTansferClosed);

            SetRibbonTabItem("CasesTab");
        }

        /// <summary>
        /// Transfer is unavailable while a report is running.
        /// </summary>
        private bool TransferCanExecute()
        {
            return ReportProgressTask.ReportRunning == false;
        }
        #endregion

        #region ButtonReference Import Mapping

        /// <summary>
        /// Moves from the import center to the mapping dialog. An existing mapping carried in the
        /// button's Tag has its connection data saved first; otherwise a new MappingInfo is used.
        /// </summary>
        private void ImportMapDataClick(object sender, RoutedEventArgs e)
        {
            var source = sender as Button;

            MappingInfo mapping = null;
            if (source != null && source.Tag is MappingInfo)
            {
                mapping = (MappingInfo)source.Tag;
                mapping.ConnectionData.Save();
            }
            UcImportMapping content = new UcImportMapping(mapping ?? new MappingInfo())
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            content.ImportBuilderButtonReference.Click += ImportBuilderClick;
            content.ImportMappingCancelButtonReference.Click += ImportMapDataCancel;

            // The import center is closed by its title before the mapping dialog is shown. The
            // show is queued on the dispatcher, so it runs only after this click handler has
            // returned.
            DialogService.Instance.CloseDialogByTitle(ImportCenterTitle);

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    DialogService.Instance.Show(content, ImportCenterMappingTitle, double.NaN, double.NaN, true, 250, 200);
                });
            }));
        }

        /// <summary>
        /// Returns to the import center only when the dialog host reports its close button was
        /// pressed.
        /// </summary>
        private void ImportMapDataClosed(object sender, EventArgs e)
        {
            var stack = sender as IDialogHostControl;

            if (stack == null)
                return;

            if (stack.CloseButtonPressed)
                ImportCases();
        }

        /// <summary>
        /// Cancelling the mapping dialog closes it and reopens the import center, giving a
        /// back-navigation path.
        /// </summary>
        private void ImportMapDataCancel(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.CloseDialogByTitle(ImportCenterMappingTitle);
            ImportCases();
        }

        #endregion

        #region ButtonReference Import Builder
        /// <summary>
        /// Opens the query builder only when the clicked button's Tag holds an
        /// ImportConnectionInfo. The builder and its info are kept in fields so the save and cancel
        /// handlers can reach them.
        /// </summary>
        private void ImportBuilderClick(object sender, RoutedEventArgs e)
        {
            ImportConnectionInfo importInfo = null;
            var source = sender as Button;
            if (source != null && source.Tag is ImportConnectionInfo)
            {
                importInfo = (ImportConnectionInfo)source.Tag;
            }
            if (importInfo != null)
            {
                _mapimportInfo = importInfo;
                _impBuilder = new UcImportBuilder(importInfo);
                _impBuilder.ImportBuilderSaveButtonReference.Click += ImportBuilderSave;
                _impBuilder.ImportBuilderCancelButtonReference.Click += ImportBuilderCancel;
                DialogService.Instance.Show(_impBuilder, ImportCenterBuilderTitle, 720, 800, true, 660,
                    800, windowClosingHandler: _impBuilder.WindowClosingHandler);
            }
        }

        /// <summary>
        /// Copies the builder's SQL into the open mapping dialog's connection info, then its XML,
        /// marks the query as saved and saves the layout. The builder dialog is closed and the
        /// field cleared even when the mapping dialog or its view model is not found.
        /// </summary>
        private void ImportBuilderSave(object sender, RoutedEventArgs e)
        {
            UcImportBuilder uib = _impBuilder.DataContext as UcImportBuilder;
            // sql first holds the query text and is then reused for the builder's XML; QueryString
            // must be assigned before the reassignment.
            string sql = uib?.SqlStr;

            if (uib != null)
            {
                UcImportMapping control = DialogService.Instance.GetDialogView(ImportCenterMappingTitle) as UcImportMapping;
                if (control != null)
                {
                    ImportCenterMappingViewModel controlVm = control.DataContext as ImportCenterMappingViewModel;
                    if (controlVm != null)
                    {
                        controlVm.ImportConnInfo.QueryString = sql;
                        sql = uib.GetXml();
                        controlVm.ImportConnInfo.XmlString = sql;
                        controlVm.ImportConnInfo.SavedQueryString = true;
                        controlVm.SaveLayout();
                    }
                }
            }

            DialogService.Instance.CloseDialogByTitle(ImportCenterBuilderTitle);
            _impBuilder = null;
        }

        /// <summary>
        /// Closing without saving leaves the mapping dialog's connection info unchanged.
        /// </summary>
        private void ImportBuilderCancel(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.CloseDialogByTitle(ImportCenterBuilderTitle);
            _impBuilder = null;
        }



        #endregion
        #endregion

        #region ButtonReference Stages/Options/QB2
        private void PhaseConfigButtonClick(object sender, RoutedEventArgs e)
        {
            OpenProductsConfigurationDialog();
        }

        /// <summary>
        /// Commits edits in the active pane before the configuration dialog opens, so it sees
        /// current values.
        /// </summary>
        public void OpenProductsConfigurationDialog()
        {
            EndEditModeOnActiveForm(Dm.ActivePane);
            openPhaseConfig();
        }

        private void openPhaseConfig()
        {
            // The busy cursor covers only the construction of the configuration control; it is
            // reset before the dialog is shown.
            MouseManager.SetCursor(true);
            SetRibbonTabItem("DatabaseTabHeader");


            UcProductConfiguration content = new UcProductConfiguration
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };


            MouseManager.SetCursor(false);

            DialogService.Instance.Show(content, "Products Configuration", 606, 1066, true, 390, 842, windowClosedHandler: content.WindowClosedHandler,
                windowClosingHandler: content.WindowClosingHandler);
        }

        /// <summary>
        /// show the merge connect dialog
        /// </summary>
        /// <returns></returns>
        public PhdSqlConnStrCl OpenMergeConnectDialog()
        {
            // ShowDialog blocks until the login window closes, and OnLoginWindowClosed runs from
            // its Closed event. Returns null when no connection data or connection string was
            // produced.
            LoginMerge mc = new LoginMerge();
            mc.Closed += (object o, EventArgs t) => { OnLoginWindowClosed(); };
            mc.ShowDialog();
            if (mc.MergeConnectData == null || mc.MergeConnectData.ConnStr == null)
                return null;
            return mc.MergeConnectData.ConnStr;
        }

        #endregion

        #region Options/Customize
        private void ShowOptionsClick(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog();
        }

        public void OpenOptionsDialog()
        {
            CustomizeKeysViewModel.ShowDialog(CustomizeKeysViewModel.HotKeysView);
        }

        #endregion

        #region Pin/UnpinHandler

        /// <summary>
        /// Handles two key cases before normal routing. Alt, or Ctrl+Tab, pressed while the key
        /// came from the ribbon moves focus back to the dock manager. Escape with no modifiers
        /// while maximized leaves maximized mode, unless an editing control (text box, value
        /// editor, combo box) has the key.
        /// </summary>
        private void OnMainWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            #region IMPORTANT: Set focus on dock control when alt key pressed after using ribbon
            if (PHDWinWPFHelper.AltKeyIsDown ||
                (PHDWinWPFHelper.ControlKeyIsDown && e.Key == Key.Tab))
            {
                // Applies only when the key came from a ribbon tool or something inside the
                // ribbon, so Alt in the docked forms is left alone.
                if (e.OriginalSource is IRibbonTool || PHDWinWPFHelper.GetVisualParent<XamRibbon>(e.OriginalSource as Visual) != null)
                {
                    Dm.Focus();
                    //prevent this from happening twice
                    return;
                }
            }
            #endregion

            #region Escape key on focused non-text editing control resets maximized state
            if (e.Key == Key.Escape && InMaximizedState && !PHDWinWPFHelper.AltKeyIsDown && !PHDWinWPFHelper.ControlKeyIsDown && !PHDWinWPFHelper.ShiftKeyIsDown &&
                (!(e.OriginalSource is TextBox) && !(e.OriginalSource is Infragistics.Windows.Editors.ValueEditor) && !(e.OriginalSource is ComboBox)))
            {
                ResetMaximizedState();
                return;
            }
            #endregion
        }

        #endregion

        #region TogglePin/Max/ResetMax
        /// <summary>
        /// Each toggle flips the dock's IsPinned, so two calls restore the original state.
        /// </summary>
        public void TogglePinCasesList()
        {
            CaseListDock.IsPinned = !CaseListDock.IsPinned;
        }

        public void TogglePinFormsList()
        {
            FormsDock.IsPinned = !FormsDock.IsPinned;
        }

        /// <summary>
        /// Leaves maximized mode if a pane is maximized; otherwise maximizes the active form.
        /// </summary>
        public void ToggleMaximizeMode()
        {
            if (InMaximizedState)
            {
                ResetMaximizedState();
                return;
            }

            MaximizeActiveForm();
        }

        /// <summary>
        /// The loading counter is raised around the graph update and lowered afterwards, so code
        /// checking the loading state sees this update as a load.
        /// </summary>
        public void RecompletionOffsetChanged(int pCaseId)
        {
            CurrentCaseCl.Instance.IncLoading();
            GraphManager.OnRecompletionOffsetChanged(pCaseId);
            CurrentCaseCl.Instance.DecLoading();
        }
        #endregion

        #region InMaximizedState/Maximize/Maximize

        /// <summary>
        /// Maximized state is derived only from _maxedPane being non-null; no separate flag is
        /// kept.
        /// </summary>
        private bool InMaximizedState { get { return _maxedPane != null; } }


        /// <summary>
        /// Maximizes the active pane by forcing it to full size inside the document area.
        /// _maxedPaneWasDocked records whether it had to be moved there from elsewhere. _maxedPane
        /// is set only when the forced-maximum flag actually takes effect, so InMaximizedState
        /// stays false on every early exit.
        /// </summary>
        private void MaximizeActiveForm()
        {
            _maxedPaneWasDocked = false;

            // Floating-only panes must become dockable before they can be moved into the document
            // area.
            var activePane = XamDockManager1.ActivePane;

            //early exit
            if (activePane == null) { return; }

            //if pane is floating, switch to docked
            if (activePane.PaneLocation == PaneLocation.FloatingOnly)
                activePane.ExecuteCommand(ContentPaneCommands.ChangeToDockable);


            // If the pane is not in the document area, put it there (also bring in flyout or flyout pinned panes)
            if (activePane.PaneLocation != PaneLocation.Document)
            {
                activePane.ExecuteCommand(ContentPaneCommands.ChangeToDocument);
                _maxedPaneWasDocked = true;
            }

            // The active pane is read again after the commands so that the following checks use
            // its current location.
            activePane = XamDockManager1.ActivePane;

            //early exit on non doc host
            if (activePane == null || activePane.PaneLocation != PaneLocation.Document) { return; }

            // A pane with no SplitPane ancestor can't be force-maximized, so it is left as it is.
            if (activePane.GetAncestorByType<SplitPane>() == null) { return; }

            //new forced maximum
            ForceItemMaximizeDockManager.SetIsForcedMaximum(activePane, true);

            // The flag is read back so _maxedPane is recorded only if the setting was accepted.
            if (ForceItemMaximizeDockManager.GetIsForcedMaximum(activePane))
            {
                _maxedPane = activePane;
            }
        }

        #endregion
        #endregion
    }
}
