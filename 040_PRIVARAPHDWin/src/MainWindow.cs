/*
 * Declares the instance state of the main ribbon window. This covers references to its ribbon
 * tools, dock panes and status bar, and flags and caches for scenarios, reports, import, chat,
 * login and pane pinning. It also holds one stored delegate per application event and a user32
 * GetWindowLong import for reading a window's extended style. Only fields and constants appear
 * here. No field has an initializer, so each starts at its default (null, false or zero) until a
 * constructor or other code of the partial class assigns it, and any reader must allow for that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Caliburn.Micro;
using EcoIface;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Ribbon;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Controls.Controls;
using PRIVARA.Converters;
using PRIVARA.EventManager;
using PRIVARA.Controls.Windows;
using PRIVARA.Controls.Controls.ImportCenter;
using PRIVARA.Converters;
using PRIVARA.Core;
using PRIVARA.Extensions;
using PRIVARA.Graphics.Projections;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : XamRibbonWindow, IMainWindow, IReloadCase, IGraphLoader, IDockParent, IDisposable, INotifyPropertyChanged, IDialogMainWindow, IMainWindowCaseList
    {
        #region private members

        /// <summary>
        /// Content panes held in a list, so order is kept and the same pane could be added more
        /// than once; the list itself is null until created.
        /// </summary>
        private List<ContentPane> _cachedViewTabsToUpdate;

        /// <summary>
        /// One ICommand per PaneLocation, because dictionary keys are unique: assigning through the
        /// indexer replaces an existing entry, while Add with an existing key throws. Reading a
        /// location that has no entry through the indexer throws KeyNotFoundException, whereas
        /// TryGetValue returns false.
        /// </summary>
        private Dictionary<PaneLocation, ICommand> _pinCommands;



        /// <summary>
        /// Readonly, so it can be assigned only in a constructor of this class, and the instance
        /// set there stays for the window's lifetime.
        /// </summary>
        private readonly UpdateShowTitles _setTitle;

        #endregion

        #region private properties

        /// <summary>
        /// Default document locations for the window; null until assigned.
        /// </summary>
        private DefaultDocumentLocations _defaultLocations;

        /// <summary>
        /// The two scenario flags are separate bools that both start false, so any combination of
        /// loaded and updating can be recorded.
        /// </summary>
        private bool _scenariosDataLoaded;

        private bool _updatingScenarios;

        /// <summary>
        /// The scenario view model held as active; null until one is assigned.
        /// </summary>
        private ScenarioViewModel _activeScenario;


        /// <summary>
        /// The ribbon tab held as selected; null until assigned.
        /// </summary>
        private RibbonTabItem _selectedRibbonTabItem;

        /// <summary>
        /// The three import titles are defined once as private constants, so every use in this
        /// class shares the same text.
        /// </summary>
        private const string ImportCenterTitle = "Import";
        private const string ImportCenterMappingTitle = "Import Mapping";
        private const string ImportCenterBuilderTitle = "Import Builder";

        #endregion

        #region private members

        /// <summary>
        /// Relative folder name for help files, written with no trailing separator.
        /// </summary>
        private const string defaultHelpFileFolder = "documentation";

        /// <summary>
        /// The leading backslash lets this name be appended to the folder by plain string
        /// concatenation. Path.Combine would treat it as a rooted path and drop the folder,
        /// returning the name alone.
        /// </summary>
        private const string defaultHelpFileName = @"\phdwin_v3.chm";

        /// <summary>
        /// Both objects start null and must be created before use.
        /// </summary>
        private phdMutexCl reportMutex;

        private PhdWaitHandle userWait;

        /// <summary>
        /// The popup and the chat control are held as two separate fields, each null until created.
        /// </summary>
        private Popup _chatWinPop;
        private UcChat _chatwin;

        /// <summary>
        /// A pane reference with a companion flag. Both start empty (null and false), so a false
        /// flag cannot be told apart from one that was never set.
        /// </summary>
        private ContentPane _maxedPane;
        private bool _maxedPaneWasDocked;

        #endregion

        #region private members

        /// <summary>
        /// The loaded flag starts false; the view model and login window start null until created.
        /// </summary>
        private bool _commandsLoaded;
        private UserViewsViewModel _lvm;
        private LoginWnd _loginScreen;

        #endregion
        #region Event Handling

        /// <summary>
        /// Protected, so classes deriving from MainWindow can read and replace these shared objects
        /// directly; nothing here keeps them from being null.
        /// </summary>
        protected PhdEventMgrCl EventMgr;
        protected localEventCl LclEvent;
        protected CurrentCaseCl CurrCase;
        protected CaseScenarioViewModel CaseScenarios;
        protected CurrentUserClass CurrentUser;

        /// <summary>
        /// Win32 import of GetWindowLong. SetLastError = true makes the runtime save the thread's
        /// last error, so Marshal.GetLastWin32Error can be read when the call returns 0.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// GWL_EXSTYLE selects the extended window style when passed as nIndex. WS_EX_TOPMOST is
        /// that style's topmost bit, so (GetWindowLong(hWnd, GWL_EXSTYLE) &amp; WS_EX_TOPMOST) != 0
        /// tests whether a window is topmost. For example, a style value of 0x108 has bit 0x8 set,
        /// so the test is true.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOPMOST = 0x8;

        /// <summary>
        /// Each event handler is stored in a readonly field, so there is one delegate instance per
        /// event. That same reference can be passed when subscribing and when unsubscribing.
        /// Handlers typed Func return a bool to the caller, while those typed Action return
        /// nothing.
        /// </summary>
        readonly Func<object, PhdEventArgs<string>, bool> _onLoginAttempt;
        readonly Func<object, PhdEventArgs<string>, bool> _onLoginCancelled;
        readonly Func<object, PhdEventArgs<string>, bool> _onLoginFailed;
        readonly Func<object, PhdEventArgs<string>, bool> _onLoginSuccess;
        readonly Func<object, PhdEventArgs<string>, bool> _onCurrentUserChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onSaveCurrentUser;
        readonly Func<object, PhdEventArgs<string>, bool> _onCaseListSelectionChanged;
        /// <summary>
        /// These Action handlers take the same string-carrying event arguments as the Func handlers
        /// but give no result back.
        /// </summary>
        readonly Action<object, PhdEventArgs<string>> _onStatVarListChanged;
        readonly Action<object, PhdEventArgs<string>> _onStatVarListRemoved;
        readonly Action<object, PhdEventArgs<string>> _onReportRunningChanged;
        readonly Action<object, PhdEventArgs<string>> _onRefreshAfterImport;
        readonly Action<object, PhdEventArgs<string>> _onEnterSingleUser;
        readonly Action<object, PhdEventArgs<string>> _onExitSingleUser;
        readonly Func<object, PhdEventArgs<string>, bool> _onTransferLogin;
        readonly Func<object, PhdEventArgs<string>, bool> _onGridEditorChangesCompleted;
        /// <summary>
        /// These three handlers receive an int payload rather than a string.
        /// </summary>
        readonly Func<object, PhdEventArgs<int>, bool> _onEcoEngineDown;
        readonly Func<object, PhdEventArgs<int>, bool> _onNetLicenseWarning;
        readonly Func<object, PhdEventArgs<int>, bool> _onNetLicenseShutdown;
        /// <summary>
        /// Case lifecycle handlers: saved, changed, end of edit and form reload all share the
        /// string-argument Func shape.
        /// </summary>
        readonly Func<object, PhdEventArgs<string>, bool> _onCaseSaved;
        readonly Func<object, PhdEventArgs<string>, bool> _onCaseChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onCaseEndEdit;
        readonly Func<object, PhdEventArgs<string>, bool> _onReloadForms;
        readonly Func<object, PhdEventArgs<string>, bool> _onGraphAddedToCase;
        readonly Func<object, PhdEventArgs<string>, bool> _onFilterChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onSortChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onExportModel;
        readonly Func<object, PhdEventArgs<string>, bool> _onImportModel;
        /// <summary>
        /// The new-view handler receives a string paired with an int. The rename handler just below
        /// receives two strings, read through Item1 and Item2.
        /// </summary>
        readonly Action<object, PhdEventArgs<Tuple<string, int>>> _onNewView;
        readonly Action<object, PhdEventArgs<Tuple<string, string>>> _onViewRenamed;
        readonly Action<object, PhdEventArgs<string>> _onViewDeleted;
        readonly Action<object, PhdEventArgs<string>> _onFiscalModelTaxChanged;
        readonly Action<object, PhdEventArgs<string>> _onAddingFormToview;
        readonly Action<object, PhdEventArgs<string>> _onAddingFormToview2;
        readonly Action<object, PhdEventArgs<string>> _onActiveGraphChanged;
        readonly Action<object, PhdEventArgs<string>> _onFormSaved;
        /// <summary>
        /// Three report request handlers, for a single report, multiple scenarios and a batch, kept
        /// as separate delegates so each can be subscribed on its own.
        /// </summary>
        readonly Action<object, PhdEventArgs<string>> _onReportRequested;
        readonly Action<object, PhdEventArgs<string>> _onMultiScenarioReportRequested;
        readonly Action<object, PhdEventArgs<string>> _onBatchReportRequested;
        readonly Action<object, PhdEventArgs<string>> _onRibbonSelectionChanged;
        readonly Action<object, PhdEventArgs<string>> _onRefreshUsed;
        /// <summary>
        /// Project, scenario and graph handlers all use the Func shape, so each hands a bool back
        /// to whoever raises the event.
        /// </summary>
        readonly Func<object, PhdEventArgs<string>, bool> _onProjectChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onScenarioChanging;
        readonly Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onScenarioListChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onProjectListChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onGraphOrderChanged;
        readonly Func<object, PhdEventArgs<string>, bool> _onGraphRemoved;

        #endregion

        #region private members

        /// <summary>
        /// A list of phase error strings with a flag beside it; the list is null and the flag false
        /// until set.
        /// </summary>
        private List<string> phaseErrors;
        private bool delayPhaseValidation;
        /// <summary>
        /// Import builder control and mapping connection info, both null until an import view
        /// creates them.
        /// </summary>
        private UcImportBuilder _impBuilder;
        private ImportConnectionInfo _mapimportInfo;
        /// <summary>
        /// Starts false until set.
        /// </summary>
        private bool _reportsStarted;
        /// <summary>
        /// Two pin flags, a current one and a stored one, both starting false. Holding a stored
        /// copy allows the current value to change and later be set back to what it was.
        /// </summary>
        private bool CaseListPinStatus;
        private bool StoredCaseListPinStatus;

        #endregion

        #region form controls
        /// <summary>
        /// Internal references to the window's named controls. Internal makes them reachable from
        /// any code in the same assembly, not only from this class. This first one is typed as
        /// MainWindow itself.
        /// </summary>
        internal MainWindow PHDwinMainWindow;
        internal System.Windows.Controls.Grid mainGrid;
        internal RibbonWindowContentHost mainGridcontentHost;
        internal Infragistics.Windows.Ribbon.XamRibbon RibbonControl;
        internal ApplicationMenu ApplicationMenu;
        internal QuickAccessToolbar QuickAccess;
        internal QatPlaceholderTool PreviousCaseQat;
        internal QatPlaceholderTool NextCaseQat;
        internal QatPlaceholderTool SaveCaseQat;
        internal QatPlaceholderTool RestoreCaseQat;
        /// <summary>
        /// Controls of the cases tab: database, import, case creation, scenario, case navigation,
        /// sort and filter, bookmarks and view layout tools.
        /// </summary>
        internal RibbonTabItem CasesTab;
        internal RibbonGroup ToolGroup;
        internal ButtonTool ChangeDatabasesButton;
        internal MenuTool AddImportMenu;
        internal ButtonTool AddNewCaseButton;
        internal MenuTool EconomicGroupCaseMenu;
        internal MenuTool NonEconomicGroupCaseMenu;
        internal ButtonTool ProspectsButton;
        internal ButtonTool ImportButton;
        internal ButtonTool MergeCasesButton;
        internal ButtonTool TransferButton;
        internal RibbonGroup ScenarioGroup;
        /// <summary>
        /// Scenario selection combo box on the cases tab.
        /// </summary>
        internal RibbonComboBox ScenarioBox;
        internal ButtonTool PreviousCaseButton;
        internal ButtonTool NextCaseButton;
        internal ButtonTool CaseSaveToolBarButton;
        internal ButtonTool CaseRestoreToolBarButton;
        internal RibbonGroup CaseListRibbonGroup;
        internal System.Windows.Controls.Grid CaseListGroupGrid;
        internal System.Windows.Controls.Grid SortFilterGrid;
        /// <summary>
        /// Sort and filter each pair a combo box with a button.
        /// </summary>
        internal RibbonComboBox SortBox;
        internal ButtonTool SortCasesButton;
        internal RibbonComboBox FilterBox;
        internal ButtonTool FilterCasesButton;
        internal ButtonTool SearchButton;
        internal ButtonTool RefreshButton;
        internal ButtonTool SelectActiveButton;
        internal ButtonTool InvertSelectionButton;
        internal ButtonTool PreviousBookmarkButton;
        internal MenuTool BookMarkMenuTool;
        internal ButtonTool AddBookmarkButton;
        internal ButtonTool RemoveBookmarkButton;
        internal ButtonTool ManageBookmarksButton;
        internal ButtonTool NextBookmarkButton;
        internal RibbonComboBox LayoutsEditor;
        internal ButtonTool RefreshCurrentViewButton;
        internal ButtonTool ManageViewsButton;
        internal MenuTool SaveViewButton;
        internal ButtonTool SaveAsButton;
        internal MenuTool FavoriteButton;
        internal ButtonTool SaveFavoriteButton;
        /// <summary>
        /// Forecast tab controls: product and segment selection, segment editors for begin, rate,
        /// decline, end and volume values, and formula, scheduled and deck segment editors.
        /// </summary>
        internal RibbonTabItem ForecastHeader;
        internal RibbonGroup ProdSegTypeGroup;
        internal System.Windows.Controls.Grid ProdSegTypeGrid;
        internal LabelTool ArpsSegType_Label;
        internal RibbonComboBox GraphProductsComboBox;
        internal ToggleButtonTool AddProductToggle;
        internal LabelTool SegSpinLabel;
        internal RibbonMultiColumnComboBox SegmentComboBox;
        internal RibbonDropDownButton AddSegButton;
        internal RibbonDropDownButton DelSegButton;
        internal ToggleButtonTool EurCheckToggle;
        internal RibbonComboBox SegmentTypeComboBox;
        internal ToggleButtonTool RefLineModeToggle;
        internal ToggleButtonTool ShowHideProjectionsView;
        internal System.Windows.Controls.Grid EntryDataGrid;
        internal LabelTool BegEditLabel;
        internal RibbonNumberEditor BegCumTextBox;
        internal RibbonDateTimeEditor BegDateXamEditor;
        internal RibbonLinkedDateButton BegLinkDateEditor;
        internal LabelTool QiEditLabel;
        internal RibbonNumberEditor QiTextBox;
        internal LabelTool DeEditLabel;
        internal LabelTool SEDMEditLabel;
        internal RibbonMultiColumnComboBox DeclineComboBox;
        internal ToggleButtonTool ConstDeclineLock;
        internal RibbonNumberEditor DeTextBox;
        internal TextBlock DeclinePercent;
        internal LabelTool CumfEditLabel;
        internal System.Windows.Controls.Grid EndDateEditor;
        internal RibbonDateTimeEditor EndDateXamEditor;
        internal RibbonNumberEditor EndCumTextBox;
        internal RibbonNumberEditor YearsTextBox;
        internal LabelTool QfEditLabel;
        internal RibbonNumberEditor QfTextBox;
        /// <summary>
        /// Declared with its full WPF name, unlike the Infragistics toggle tools around it. Unlike
        /// most of this group, it has no Qualifier counterpart below.
        /// </summary>
        internal System.Windows.Controls.Primitives.ToggleButton BFactorToggleButton;
        internal RibbonNumberEditor BFactTextBox;
        internal LabelTool VolEditLabel;
        internal RibbonNumberEditor VolTextBox;
        internal LabelTool DeclineMinEditLabel;
        internal RibbonNumberEditor DeclineMinTextBox;
        internal TextBlock DeclineMinPercent;
        internal System.Windows.Controls.TextBox DeclineMinDateTextBox;
        internal System.Windows.Controls.Grid FormulaGrid;
        internal UcFormulaSegmentEditor FormulaBox;
        internal System.Windows.Controls.Grid SchedGrid;
        internal UcScheduledSegmentEditor ScheduledSegmentControl;
        internal UcDeckSegmentEditor DeckSegmentControl;
        /// <summary>
        /// A second set of segment editing controls with a Qualifier prefix, matching most of the
        /// set above type for type.
        /// </summary>
        internal RibbonGroup QualifierProdSegTypeGroup;
        internal System.Windows.Controls.Grid QualifierProdSegTypeGrid;
        internal LabelTool QualifierArpsSegType_Label;
        internal RibbonComboBox QualifierGraphProductsComboBox;
        internal ToggleButtonTool QualifierAddProductToggle;
        internal LabelTool QualifierSegSpinLabel;
        internal RibbonMultiColumnComboBox QualifierSegmentComboBox;
        internal RibbonDropDownButton QualifierAddSegButton;
        internal RibbonDropDownButton QualifierDelSegButton;
        internal ToggleButtonTool QualifierRefLineModeToggle;
        internal ToggleButtonTool QualifierShowHideProjectionsView;
        internal System.Windows.Controls.Grid QualifierEntryDataGrid;
        internal LabelTool QualifierBegEditLabel;
        internal RibbonNumberEditor QualifierBegCumTextBox;
        internal RibbonDateTimeEditor QualifierBegDateXamEditor;
        internal RibbonLinkedDateButton QualifierBegLinkDateEditor;
        internal LabelTool QualifierQiEditLabel;
        internal RibbonNumberEditor QualifierQualifierQiTextBox;
        internal LabelTool QualifierDeEditLabel;
        internal LabelTool QualifierSEDMEditLabel;
        internal RibbonMultiColumnComboBox QualifierDeclineComboBox;
        internal ToggleButtonTool QualifierConstDeclineLock;
        internal RibbonNumberEditor QualifierDeTextBox;
        internal TextBlock QualifierDeclinePercent;
        internal LabelTool QualifierCumfEditLabel;
        internal System.Windows.Controls.Grid QualifierEndDateEditor;
        internal RibbonDateTimeEditor QualifierEndDateXamEditor;
        internal RibbonNumberEditor QualifierEndCumTextBox;
        internal RibbonNumberEditor QualifierYearsTextBox;
        internal LabelTool QualifierQfEditLabel;
        internal RibbonNumberEditor QualifierQfTextBox;
        internal RibbonNumberEditor QualifierBFactTextBox;
        internal LabelTool QualifierVolEditLabel;
        internal RibbonNumberEditor QualifierVolTextBox;
        internal LabelTool QualifierDeclineMinEditLabel;
        internal RibbonNumberEditor QualifierDeclineMinTextBox;
        internal TextBlock QualifierDeclineMinPercent;
        internal System.Windows.Controls.TextBox QualifierDeclineMinDateTextBox;
        internal System.Windows.Controls.Grid QualifierFormulaGrid;
        internal UcFormulaSegmentEditor QualifierFormulaBox;
        internal System.Windows.Controls.Grid QualifierSchedGrid;
        internal UcScheduledSegmentEditor QualifierScheduledSegmentControl;
        internal UcDeckSegmentEditor QualifierDeckSegmentControl;
        /// <summary>
        /// Volume group labels and buttons, with three unit labels for the values shown.
        /// </summary>
        internal RibbonGroup VolumeGroup;
        internal LabelTool AsOfCumLabel;
        internal LabelTool AsOfCumValue;
        internal System.Windows.Controls.Button REMTool;
        internal System.Windows.Controls.Button EURTool;
        internal LabelTool UnitLabel11;
        internal LabelTool UnitLabel21;
        internal LabelTool UnitLabel31;
        /// <summary>
        /// Handle group controls: actual and projected rate labels, a date spinner, a precedence
        /// combo box and remaining and total value buttons with their units.
        /// </summary>
        internal RibbonGroup HandleRibbonGroup;
        internal System.Windows.Controls.Grid BiggieSizeGrid;
        internal LabelTool QActLabelButton;
        internal LabelTool QActEntryBox;
        internal LabelTool QPrjLabel;
        internal LabelTool QPrjBox;
        internal LabelTool DPrjLabel;
        internal LabelTool DPrjBox;
        internal LabelTool WalkDateLabel;
        internal RibbonDateTimeEditor WalkProductDateSpinner;
        internal LabelTool PrecLabel;
        internal RibbonComboBox WalkPrecedenceComboBox;
        internal LabelTool WalkAsOfCumValue;
        internal LabelTool UnitLabel1;
        internal System.Windows.Controls.Button WalkREMButton;
        internal LabelTool WalkREMValue;
        internal LabelTool UnitLabel2;
        internal System.Windows.Controls.Button WalkEURButton;
        internal LabelTool WalkEURValue;
        internal LabelTool UnitLabel3;
        /// <summary>
        /// Autofit menus and buttons, mouse direction and lock toggles, printing and graph template
        /// tools.
        /// </summary>
        internal RibbonGroup AutoFitGroup;
        internal MenuTool AutofitButtonBlind;
        internal ButtonTool AutofitButtonExp;
        internal MenuTool AutofitButtonCull;
        internal MenuTool AutofitCullMultiPntButton;
        internal ButtonTool AutofitDialogButton;
        internal ToggleButtonTool HorizontalMouseButton;
        internal ToggleButtonTool VerticalMouseButton;
        internal ToggleButtonTool LockSegmentButton;
        internal ToggleButtonTool WalkToggleBtn;
        internal ButtonTool NewNoteTool;
        internal ToggleButtonTool BiggieSizeButton;
        internal ButtonTool SettingsButton;
        internal MenuTool PrintButton;
        internal ButtonTool PrintGraphButton;
        internal ButtonTool PrintGraphToFileButton;
        internal ButtonTool PrintGraphToClipboardButton;
        internal ButtonTool PrintAllGraphsButton;
        internal MenuTool TitlesMenu;
        internal ButtonTool TitlesButton;
        internal ButtonTool GraphTemplateRemoveButton;
        internal ButtonTool GraphTemplateSaveAsButton;
        internal ButtonTool GraphTemplateApplyButton;
        internal ButtonTool GraphManageModelsButton;
        internal LabelTool GraphTemplateAccessLabel1;
        internal LabelTool GraphTemplateAccessLevel1;
        /// <summary>
        /// Phase configuration and precedence combo boxes.
        /// </summary>
        internal RibbonGroup PhaseGroup;
        internal System.Windows.Controls.Grid PhaseGrid;
        internal RibbonComboBox PhaseConfigComboBox;
        internal LabelTool PrecedenceLabel;
        internal RibbonComboBox PrecedenceComboBox;
        internal RibbonGroup SegmentMoveGroup;
        internal RibbonTextBox Cum2DateMajorEdit;
        internal RibbonTextBox Cum2DateMinorEdit;
        /// <summary>
        /// Reports tab controls: definition, group, summarization, destination, revenue, unit and
        /// currency selectors, and run buttons for single, multi-scenario and batch reports.
        /// </summary>
        internal RibbonTabItem ReportsTabHeader;
        internal RibbonGroup ReportsRibbonGroup;
        internal LabelTool ReportDefLabel;
        internal RibbonComboBox ReportDefinitionComboBox;
        internal ButtonTool EditDefinitionButton;
        internal LabelTool RptGroupLabel;
        internal RibbonComboBox ReportGroupComboBox;
        internal ButtonTool EditGroupButton;
        internal LabelTool RptSumLabel;
        internal LabelTool RptDestLabel;
        internal RibbonComboBox SummarizationComboBox;
        internal RibbonComboBox DestinationComboBox;
        internal RibbonGroup RunGroup;
        internal ButtonTool RunReportButton;
        internal ButtonTool MultiScenarioRunReportButton;
        internal MenuTool MultiBatchRunReportMenu;
        internal ButtonTool MultiBatchRunReportButton;
        internal LabelTool RptRevenueLabel;
        internal RibbonComboBox RevenueComboBox;
        internal LabelTool RptUnitLabel;
        internal RibbonComboBox UnitComboBox;
        internal LabelTool RptCurrencyLabel;
        internal RibbonComboBox CurrencyComboBox;
        internal RibbonGroup PetroVisualGroup;
        internal ButtonTool PetroVisualButton;
        internal RibbonGroup IntegrationGroup;
        internal MenuTool IntegrationTool;
        internal ButtonTool EditTablesButton;
        internal ButtonTool ReportManagerButton;
        /// <summary>
        /// Database tab buttons for shared tables and dialogs, plus the single-user group with
        /// enter and cancel buttons.
        /// </summary>
        internal RibbonTabItem DatabaseTabHeader;
        internal ButtonTool CurrencyButton;
        internal ButtonTool PhaseConfigButton;
        internal ButtonTool ConvRibbonButton;
        internal ButtonTool IDCodesButton;
        internal ButtonTool ClassificationCategoriesButton;
        internal ButtonTool ZonesButton;
        internal ButtonTool StreamsButton;
        internal ButtonTool PWButton;
        internal ButtonTool DepreciationButton;
        internal ButtonTool ScenarioDialogButton;
        internal ButtonTool DBBackupDialogButton;
        internal ButtonTool DefaultGraphsButton;
        internal RibbonGroup SingleUserGroup;
        internal ButtonTool SingleUserModeCancelButton;
        internal ButtonTool SingleUserModeButton;
        /// <summary>
        /// User preferences tab: theme radio buttons, option check boxes, graph day selectors and
        /// settings, help, logging, import and template buttons.
        /// </summary>
        internal RibbonTabItem UserPreferencesHeader;
        internal MenuTool ThemeMenuSettings;
        internal RadioButtonTool DefaultThemeButtonSettings;
        internal RadioButtonTool BlueThemeButtonSettings;
        internal RadioButtonTool DayTraderThemeButtonSettings;
        internal RadioButtonTool HighContrastThemeButtonSettings;
        internal RadioButtonTool CustonThemeButtonSettings;
        internal ButtonTool ShowOptionsButton;
        internal CheckBoxTool RptECLDisplayLabel;
        internal CheckBoxTool TruncateForecastsLabel;
        internal RibbonNumberEditor GridLineTextBox;
        internal LabelTool GrphDailyDaysLabel;
        internal RibbonComboBox DailyDaysComboBox;
        internal LabelTool GrphSettingsTestDaysLabel;
        internal RibbonComboBox TestDaysComboBox;
        internal ButtonTool RegistrationSettingsButton;
        internal ButtonTool OpenHelpViewerSettingsMenu;
        internal ButtonTool LoggingSettingsButton;
        internal ButtonTool ImportRibbonButton;
        internal ButtonTool MergeButton;
        internal ButtonTool EventSpyButton;
        internal ButtonTool CompileGroupButton;
        internal ButtonTool ImpTemplateButton;
        internal ButtonTool ExpTemplateButton;
        /// <summary>
        /// The dock manager that hosts the case list, forms, graphs and forecast panes. Each is a
        /// split pane holding one content pane and its control.
        /// </summary>
        internal PRIVARA.UiCore.XamDockManagerEx XamDockManager1;
        internal SplitPane CaseListPane;
        internal ContentPane CaseListDock;
        internal UcCaseList ucCaseList;
        internal SplitPane FormsPane;
        internal ContentPane FormsDock;
        internal UcFormsList FormsList;
        internal SplitPane GraphsPane;
        internal ContentPane GraphsDock;
        internal UcGraphsList GraphList;
        internal SplitPane ForecastPane;
        internal ContentPane ForecastPaneDock;
        internal SplitPane SplitPane1;
        internal SplitPane SplitPane2;
        internal SplitPane SplitPane3;
        internal SplitPane SplitPane4;
        internal SplitPane SplitPane5;
        internal SplitPane SplitPane6;
        internal SplitPane SplitPane7;
        internal SplitPane SplitPaneRight;
        internal SplitPane SplitPaneLeft;
        internal SplitPane SplitPaneBottom;
        internal SplitPane SplitPaneTop;
        /// <summary>
        /// The document area splits into two sub split panes, each holding two tab groups, which
        /// gives four tab groups in all.
        /// </summary>
        internal DocumentContentHost MainContentHost;
        internal SplitPane MainDocumentSplitPane;
        internal SplitPane MainDocumentSubSplitPane1;
        internal TabGroupPane MainTabGroup;
        internal TabGroupPane SecondTabGroup;
        internal SplitPane MainDocumentSubSplitPane2;
        internal TabGroupPane ThirdTabGroup;
        internal TabGroupPane FourthTabGroup;
        /// <summary>
        /// PRIVARA.Controls.StatusBar is used as a namespace on the next line, and PRIVARA.Controls
        /// is imported, so a bare StatusBar here could be ambiguous. The full name selects the WPF
        /// primitive.
        /// </summary>
        internal System.Windows.Controls.Primitives.StatusBar AppStatusBar;
        internal PRIVARA.Controls.StatusBar.QualifierStatusBarSection QualifierStatusBarSection;
        internal System.Windows.Controls.Button StatusNote;
        /// <summary>
        /// Loader control, declared last with the status bar section and note button.
        /// </summary>
        internal PRIVARA.Controls.UcLoader Loader;
        #endregion
    }
}
