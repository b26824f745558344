using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;
using PRIVARA.Controls;
using PRIVARA.Controls.StatusBar;
using PRIVARA.Graphics.Projections;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Creates the named elements of the main window and attaches their event handlers.
        /// </summary>
        private void BuildLayout()
        {
            // Set before any handler is attached, so handlers that reach the window through
            // PHDwinMainWindow can find it once they run.
            PHDwinMainWindow = this;
            // Loaded fires only after the window enters the visual tree, so everything created
            // below already exists when OnMainWindowLoaded runs.
            Loaded += OnMainWindowLoaded;
            // Preview events tunnel from the window down, so these handlers see every key press
            // and wheel turn before the focused child does and can mark it handled.
            PreviewKeyDown += OnMainWindowPreviewKeyDown;
            PreviewMouseWheel += OnMainWindowPreviewMouseWheel;

            mainGrid = new Grid();
            mainGridcontentHost = new RibbonWindowContentHost();

            // Ribbon
            RibbonControl = new XamRibbon();
            // Raised whenever the user switches ribbon tabs; the Forecast, Reports, Database and
            // Preferences tabs built below all pass through this handler.
            RibbonControl.RibbonTabItemSelected += RibbonTabItemSelected;
            RibbonControl.PreviewGotKeyboardFocus += OnRibbonPreviewGotKeyboardFocus;

            // Only the double-click is handled here; single clicks keep the ribbon's default
            // application menu behaviour.
            ApplicationMenu = new ApplicationMenu();
            ApplicationMenu.MouseDoubleClick += ApplicationMenu_MouseDoubleClick;

            QuickAccess = new QuickAccessToolbar();
            QuickAccess.QuickCustomizeMenuOpening += OnQuickCustomizeMenuOpening;
            // The four placeholders stand for Quick Access Toolbar slots for the case navigation
            // and save/restore tools created in the Scenario group.
            PreviousCaseQat = new QatPlaceholderTool();
            NextCaseQat = new QatPlaceholderTool();
            SaveCaseQat = new QatPlaceholderTool();
            RestoreCaseQat = new QatPlaceholderTool();

            // Cases tab
            CasesTab = new RibbonTabItem();
            ToolGroup = new RibbonGroup();
            ChangeDatabasesButton = new ButtonTool();
            AddImportMenu = new MenuTool();
            // Loaded runs each time the element is added to a loaded tree, so OnMenuToolLoaded and
            // the other Loaded handlers in this method can run more than once and must tolerate
            // that.
            AddImportMenu.Loaded += OnMenuToolLoaded;
            AddNewCaseButton = new ButtonTool();
            EconomicGroupCaseMenu = new MenuTool();
            NonEconomicGroupCaseMenu = new MenuTool();
            ProspectsButton = new ButtonTool();
            ProspectsButton.Click += ProspectsRibbonButtonClick;
            ImportButton = new ButtonTool();
            MergeCasesButton = new ButtonTool();
            MergeCasesButton.Click += MergeButtonClick;
            TransferButton = new ButtonTool();

            ScenarioGroup = new RibbonGroup();
            ScenarioBox = new RibbonComboBox();
            // InitializeCustomRibbonControl is shared by most ribbon editors and combo boxes in
            // this method, so it has to work out from the sender which control it is setting up.
            ScenarioBox.Loaded += InitializeCustomRibbonControl;
            // Sort, filter and scenario boxes each have their own DropDownOpened handler, so their
            // item lists are filled when the drop-down opens rather than here.
            ScenarioBox.DropDownOpened += ScenarioBox_DropDownOpened;
            ScenarioBox.SelectionChanged += OnScenarioBoxSelectionChanged;
            PreviousCaseButton = new ButtonTool();
            NextCaseButton = new ButtonTool();
            CaseSaveToolBarButton = new ButtonTool();
            // Save and Restore share one Click handler, which must tell the two buttons apart by
            // sender.
            CaseSaveToolBarButton.Click += OnCaseToolBarButtonClick;
            CaseRestoreToolBarButton = new ButtonTool();
            CaseRestoreToolBarButton.Click += OnCaseToolBarButtonClick;

            CaseListRibbonGroup = new RibbonGroup();
            CaseListGroupGrid = new Grid();
            SortFilterGrid = new Grid();
            SortBox = new RibbonComboBox();
            SortBox.Loaded += InitializeCustomRibbonControl;
            SortBox.DropDownOpened += SortBox_DropDownOpened;
            SortCasesButton = new ButtonTool();
            FilterBox = new RibbonComboBox();
            FilterBox.Loaded += InitializeCustomRibbonControl;
            FilterBox.DropDownOpened += FilterBox_DropDownOpened;
            FilterBox.SelectionChanged += FilterBox_OnSelectionChanged;
            FilterCasesButton = new ButtonTool();
            SearchButton = new ButtonTool();
            RefreshButton = new ButtonTool();
            SelectActiveButton = new ButtonTool();
            InvertSelectionButton = new ButtonTool();
            PreviousBookmarkButton = new ButtonTool();
            BookMarkMenuTool = new MenuTool();
            AddBookmarkButton = new ButtonTool();
            RemoveBookmarkButton = new ButtonTool();
            ManageBookmarksButton = new ButtonTool();
            NextBookmarkButton = new ButtonTool();

            LayoutsEditor = new RibbonComboBox();
            LayoutsEditor.Loaded += InitializeCustomRibbonControl;
            RefreshCurrentViewButton = new ButtonTool();
            RefreshCurrentViewButton.Click += RefreshViewButtonClick;
            ManageViewsButton = new ButtonTool();
            SaveViewButton = new MenuTool();
            // SaveViewButton and FavoriteButton are MenuTools with a Click handler, so the
            // top-level click runs an action while the drop-down still offers the menu items.
            SaveViewButton.Click += SaveViewsButtonClick;
            SaveViewButton.Loaded += OnMenuToolLoaded;
            SaveAsButton = new ButtonTool();
            SaveAsButton.Click += SaveAsButtonClick;
            FavoriteButton = new MenuTool();
            FavoriteButton.Click += LoadFavoriteButtonClick;
            FavoriteButton.Loaded += OnMenuToolLoaded;
            SaveFavoriteButton = new ButtonTool();
            SaveFavoriteButton.Loaded += OnButtonToolLoaded;
            SaveFavoriteButton.Click += SetFavoriteButtonClick;

            // Forecast tab
            ForecastHeader = new RibbonTabItem();
            // PreviewMouseDown tunnels, so this handler sees a click on the Forecast tab header
            // before the ribbon selects the tab.
            ForecastHeader.PreviewMouseDown += ForecastHeader_OnMouseDown;

            ProdSegTypeGroup = new RibbonGroup();
            ProdSegTypeGrid = new Grid();
            ArpsSegType_Label = new LabelTool();
            GraphProductsComboBox = new RibbonComboBox();
            GraphProductsComboBox.Loaded += InitializeCustomRibbonControl;
            AddProductToggle = new ToggleButtonTool();
            SegSpinLabel = new LabelTool();
            SegmentComboBox = new RibbonMultiColumnComboBox();
            SegmentComboBox.Loaded += InitializeCustomRibbonControl;
            AddSegButton = new RibbonDropDownButton();
            AddSegButton.Loaded += InitializeCustomRibbonControl;
            DelSegButton = new RibbonDropDownButton();
            DelSegButton.Loaded += InitializeCustomRibbonControl;
            EurCheckToggle = new ToggleButtonTool();
            SegmentTypeComboBox = new RibbonComboBox();
            SegmentTypeComboBox.Loaded += InitializeCustomRibbonControl;
            RefLineModeToggle = new ToggleButtonTool();
            ShowHideProjectionsView = new ToggleButtonTool();

            EntryDataGrid = new Grid();
            BegEditLabel = new LabelTool();
            BegCumTextBox = new RibbonNumberEditor();
            BegCumTextBox.Loaded += InitializeCustomRibbonControl;
            BegDateXamEditor = new RibbonDateTimeEditor();
            BegLinkDateEditor = new RibbonLinkedDateButton();
            BegLinkDateEditor.Loaded += InitializeCustomRibbonControl;
            QiEditLabel = new LabelTool();
            QiTextBox = new RibbonNumberEditor();
            QiTextBox.Loaded += InitializeCustomRibbonControl;
            DeEditLabel = new LabelTool();
            SEDMEditLabel = new LabelTool();
            DeclineComboBox = new RibbonMultiColumnComboBox();
            DeclineComboBox.Loaded += InitializeCustomRibbonControl;
            ConstDeclineLock = new ToggleButtonTool();
            DeTextBox = new RibbonNumberEditor();
            DeTextBox.Loaded += InitializeCustomRibbonControl;
            DeclinePercent = new TextBlock();
            CumfEditLabel = new LabelTool();
            EndDateEditor = new Grid();
            EndDateXamEditor = new RibbonDateTimeEditor();
            EndDateXamEditor.Loaded += InitializeCustomRibbonControl;
            EndCumTextBox = new RibbonNumberEditor();
            EndCumTextBox.Loaded += InitializeCustomRibbonControl;
            YearsTextBox = new RibbonNumberEditor();
            YearsTextBox.Loaded += InitializeCustomRibbonControl;
            QfEditLabel = new LabelTool();
            QfTextBox = new RibbonNumberEditor();
            QfTextBox.Loaded += InitializeCustomRibbonControl;
            BFactorToggleButton = new ToggleButton();
            BFactTextBox = new RibbonNumberEditor();
            BFactTextBox.Loaded += InitializeCustomRibbonControl;
            VolEditLabel = new LabelTool();
            VolTextBox = new RibbonNumberEditor();
            VolTextBox.Loaded += InitializeCustomRibbonControl;
            DeclineMinEditLabel = new LabelTool();
            DeclineMinTextBox = new RibbonNumberEditor();
            DeclineMinTextBox.Loaded += InitializeCustomRibbonControl;
            DeclineMinPercent = new TextBlock();
            DeclineMinDateTextBox = new TextBox();
            DeclineMinDateTextBox.Loaded += InitializeCustomRibbonControl;

            FormulaGrid = new Grid();
            // The formula, scheduled and deck editors are alternative entry areas for segment
            // types that the number editors above do not cover.
            FormulaBox = new UcFormulaSegmentEditor();
            SchedGrid = new Grid();
            ScheduledSegmentControl = new UcScheduledSegmentEditor();
            // All scheduled and deck segment editors, named or local, share
            // OnDataGridSegmentLoaded, so that handler must not assume which instance raised it.
            ScheduledSegmentControl.Loaded += OnDataGridSegmentLoaded;
            // A local instance is reachable only through its handlers and whatever tree it is
            // later placed in; no field holds it.
            var scheduledSegmentEditor = new UcScheduledSegmentEditor();
            scheduledSegmentEditor.Loaded += OnDataGridSegmentLoaded;
            DeckSegmentControl = new UcDeckSegmentEditor();
            DeckSegmentControl.Loaded += OnDataGridSegmentLoaded;
            var deckSegmentEditor = new UcDeckSegmentEditor();
            deckSegmentEditor.Loaded += OnDataGridSegmentLoaded;

            // Qualifier segment group
            QualifierProdSegTypeGroup = new RibbonGroup();
            QualifierProdSegTypeGrid = new Grid();
            QualifierArpsSegType_Label = new LabelTool();
            QualifierGraphProductsComboBox = new RibbonComboBox();
            QualifierGraphProductsComboBox.Loaded += InitializeCustomRibbonControl;
            QualifierAddProductToggle = new ToggleButtonTool();
            QualifierSegSpinLabel = new LabelTool();
            QualifierSegmentComboBox = new RibbonMultiColumnComboBox();
            QualifierSegmentComboBox.Loaded += InitializeCustomRibbonControl;
            QualifierAddSegButton = new RibbonDropDownButton();
            QualifierAddSegButton.Loaded += InitializeCustomRibbonControl;
            QualifierDelSegButton = new RibbonDropDownButton();
            QualifierDelSegButton.Loaded += InitializeCustomRibbonControl;
            QualifierRefLineModeToggle = new ToggleButtonTool();
            QualifierShowHideProjectionsView = new ToggleButtonTool();

            QualifierEntryDataGrid = new Grid();
            QualifierBegEditLabel = new LabelTool();
            QualifierBegCumTextBox = new RibbonNumberEditor();
            QualifierBegCumTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierBegDateXamEditor = new RibbonDateTimeEditor();
            QualifierBegLinkDateEditor = new RibbonLinkedDateButton();
            QualifierBegLinkDateEditor.Loaded += InitializeCustomRibbonControl;
            QualifierQiEditLabel = new LabelTool();
            // The doubled "Qualifier" prefix is the field's actual name, and references elsewhere
            // must use it as spelled.
            QualifierQualifierQiTextBox = new RibbonNumberEditor();
            QualifierQualifierQiTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierDeEditLabel = new LabelTool();
            QualifierSEDMEditLabel = new LabelTool();
            QualifierDeclineComboBox = new RibbonMultiColumnComboBox();
            QualifierDeclineComboBox.Loaded += InitializeCustomRibbonControl;
            QualifierConstDeclineLock = new ToggleButtonTool();
            QualifierDeTextBox = new RibbonNumberEditor();
            QualifierDeTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierDeclinePercent = new TextBlock();
            QualifierCumfEditLabel = new LabelTool();
            QualifierEndDateEditor = new Grid();
            QualifierEndDateXamEditor = new RibbonDateTimeEditor();
            QualifierEndDateXamEditor.Loaded += InitializeCustomRibbonControl;
            QualifierEndCumTextBox = new RibbonNumberEditor();
            QualifierEndCumTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierYearsTextBox = new RibbonNumberEditor();
            QualifierYearsTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierQfEditLabel = new LabelTool();
            QualifierQfTextBox = new RibbonNumberEditor();
            QualifierQfTextBox.Loaded += InitializeCustomRibbonControl;
            // Unlike the Forecast group, no toggle button is created next to
            // QualifierBFactTextBox.
            QualifierBFactTextBox = new RibbonNumberEditor();
            QualifierBFactTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierVolEditLabel = new LabelTool();
            QualifierVolTextBox = new RibbonNumberEditor();
            QualifierVolTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierDeclineMinEditLabel = new LabelTool();
            QualifierDeclineMinTextBox = new RibbonNumberEditor();
            QualifierDeclineMinTextBox.Loaded += InitializeCustomRibbonControl;
            QualifierDeclineMinPercent = new TextBlock();
            QualifierDeclineMinDateTextBox = new TextBox();
            QualifierDeclineMinDateTextBox.Loaded += InitializeCustomRibbonControl;

            QualifierFormulaGrid = new Grid();
            QualifierFormulaBox = new UcFormulaSegmentEditor();
            QualifierSchedGrid = new Grid();
            QualifierScheduledSegmentControl = new UcScheduledSegmentEditor();
            QualifierScheduledSegmentControl.Loaded += OnDataGridSegmentLoaded;
            var qualifierScheduledSegmentEditor = new UcScheduledSegmentEditor();
            qualifierScheduledSegmentEditor.Loaded += OnDataGridSegmentLoaded;
            QualifierDeckSegmentControl = new UcDeckSegmentEditor();
            QualifierDeckSegmentControl.Loaded += OnDataGridSegmentLoaded;
            var qualifierDeckSegmentEditor = new UcDeckSegmentEditor();
            qualifierDeckSegmentEditor.Loaded += OnDataGridSegmentLoaded;

            // Volume group
            VolumeGroup = new RibbonGroup();
            AsOfCumLabel = new LabelTool();
            AsOfCumValue = new LabelTool();
            REMTool = new Button();
            EURTool = new Button();
            UnitLabel11 = new LabelTool();
            UnitLabel21 = new LabelTool();
            UnitLabel31 = new LabelTool();

            // Handle group
            HandleRibbonGroup = new RibbonGroup();
            BiggieSizeGrid = new Grid();
            QActLabelButton = new LabelTool();
            QActEntryBox = new LabelTool();
            QPrjLabel = new LabelTool();
            QPrjBox = new LabelTool();
            DPrjLabel = new LabelTool();
            DPrjBox = new LabelTool();
            WalkDateLabel = new LabelTool();
            WalkProductDateSpinner = new RibbonDateTimeEditor();
            WalkProductDateSpinner.Loaded += InitializeCustomRibbonControl;
            PrecLabel = new LabelTool();
            WalkPrecedenceComboBox = new RibbonComboBox();
            WalkPrecedenceComboBox.Loaded += InitializeCustomRibbonControl;
            WalkAsOfCumValue = new LabelTool();
            UnitLabel1 = new LabelTool();
            WalkREMButton = new Button();
            WalkREMValue = new LabelTool();
            UnitLabel2 = new LabelTool();
            WalkEURButton = new Button();
            WalkEURValue = new LabelTool();
            UnitLabel3 = new LabelTool();

            // Autofit group
            AutoFitGroup = new RibbonGroup();
            AutofitButtonBlind = new MenuTool();
            AutofitButtonBlind.Loaded += OnMenuToolLoaded;
            AutofitButtonExp = new ButtonTool();
            // This button has its own Loaded handler instead of OnMenuToolLoaded, because it is a
            // ButtonTool rather than a MenuTool.
            AutofitButtonExp.Loaded += OnForceExpButtonLoaded;
            AutofitButtonCull = new MenuTool();
            AutofitButtonCull.Loaded += OnMenuToolLoaded;
            AutofitCullMultiPntButton = new MenuTool();
            AutofitCullMultiPntButton.Loaded += OnMenuToolLoaded;
            AutofitDialogButton = new ButtonTool();
            HorizontalMouseButton = new ToggleButtonTool();
            VerticalMouseButton = new ToggleButtonTool();
            LockSegmentButton = new ToggleButtonTool();
            WalkToggleBtn = new ToggleButtonTool();
            // Checked and Unchecked are paired, so every entry into walk mode has a matching exit
            // when the toggle is cleared, including when it is cleared from code.
            WalkToggleBtn.Checked += EnterWalkMode;
            WalkToggleBtn.Unchecked += ExitWalkMode;
            NewNoteTool = new ButtonTool();
            BiggieSizeButton = new ToggleButtonTool();
            // Same pairing as walk mode: ExitBiggieMode runs whenever the toggle is unchecked by
            // any route.
            BiggieSizeButton.Checked += EnterBiggieMode;
            BiggieSizeButton.Unchecked += ExitBiggieMode;
            SettingsButton = new ButtonTool();

            // Print and graph templates
            PrintButton = new MenuTool();
            PrintGraphButton = new ButtonTool();
            PrintGraphToFileButton = new ButtonTool();
            PrintGraphToClipboardButton = new ButtonTool();
            PrintAllGraphsButton = new ButtonTool();
            TitlesMenu = new MenuTool();
            TitlesMenu.Loaded += OnMenuToolLoaded;
            TitlesButton = new ButtonTool();
            GraphTemplateRemoveButton = new ButtonTool();
            GraphTemplateSaveAsButton = new ButtonTool();
            GraphTemplateApplyButton = new ButtonTool();
            GraphManageModelsButton = new ButtonTool();
            GraphTemplateAccessLabel1 = new LabelTool();
            GraphTemplateAccessLevel1 = new LabelTool();

            // Phase group
            PhaseGroup = new RibbonGroup();
            // The Phase group reacts to its own size changes, so the layout of PhaseGrid can
            // follow ribbon resizing and group collapse.
            PhaseGroup.SizeChanged += PhaseGroup_OnSizeChanged;
            PhaseGrid = new Grid();
            PhaseConfigComboBox = new RibbonComboBox();
            PhaseConfigComboBox.Loaded += OnPhaseConfigComboBoxLoaded;
            PrecedenceLabel = new LabelTool();
            PrecedenceComboBox = new RibbonComboBox();
            PrecedenceComboBox.Loaded += InitializeCustomRibbonControl;

            SegmentMoveGroup = new RibbonGroup();
            Cum2DateMajorEdit = new RibbonTextBox();
            Cum2DateMinorEdit = new RibbonTextBox();

            // Reports tab
            ReportsTabHeader = new RibbonTabItem();
            ReportsRibbonGroup = new RibbonGroup();
            ReportDefLabel = new LabelTool();
            ReportDefinitionComboBox = new RibbonComboBox();
            // Report definition and report group share one SelectionChanged handler; a change in
            // either box re-evaluates the same report state.
            ReportDefinitionComboBox.SelectionChanged += OnReportStatesOnSelectionChanged;
            ReportDefinitionComboBox.Loaded += InitializeCustomRibbonControl;
            EditDefinitionButton = new ButtonTool();
            RptGroupLabel = new LabelTool();
            ReportGroupComboBox = new RibbonComboBox();
            // The report group box uses its own Loaded handler instead of the shared
            // InitializeCustomRibbonControl.
            ReportGroupComboBox.Loaded += OnReportGroupComboBoxLoaded;
            ReportGroupComboBox.SelectionChanged += OnReportStatesOnSelectionChanged;
            EditGroupButton = new ButtonTool();
            RptSumLabel = new LabelTool();
            RptDestLabel = new LabelTool();
            SummarizationComboBox = new RibbonComboBox();
            SummarizationComboBox.Loaded += InitializeCustomRibbonControl;
            DestinationComboBox = new RibbonComboBox();
            DestinationComboBox.Loaded += InitializeCustomRibbonControl;

            RunGroup = new RibbonGroup();
            RunReportButton = new ButtonTool();
            MultiScenarioRunReportButton = new ButtonTool();
            MultiBatchRunReportMenu = new MenuTool();
            // Batch report and integration menus are filled in Opening, so their items reflect
            // state at the moment the menu opens.
            MultiBatchRunReportMenu.Opening += OnBatchReportsMenuOpening;
            MultiBatchRunReportButton = new ButtonTool();
            RptRevenueLabel = new LabelTool();
            RevenueComboBox = new RibbonComboBox();
            RevenueComboBox.Loaded += InitializeCustomRibbonControl;
            RptUnitLabel = new LabelTool();
            UnitComboBox = new RibbonComboBox();
            UnitComboBox.Loaded += InitializeCustomRibbonControl;
            RptCurrencyLabel = new LabelTool();
            CurrencyComboBox = new RibbonComboBox();
            CurrencyComboBox.Loaded += InitializeCustomRibbonControl;

            PetroVisualGroup = new RibbonGroup();
            PetroVisualButton = new ButtonTool();
            IntegrationGroup = new RibbonGroup();
            IntegrationTool = new MenuTool();
            IntegrationTool.Opening += OnIntegrationsMenuOpening;
            EditTablesButton = new ButtonTool();
            ReportManagerButton = new ButtonTool();

            // Database tab
            DatabaseTabHeader = new RibbonTabItem();
            CurrencyButton = new ButtonTool();
            CurrencyButton.Click += CurrencyButtonClick;
            PhaseConfigButton = new ButtonTool();
            PhaseConfigButton.Click += PhaseConfigButtonClick;
            ConvRibbonButton = new ButtonTool();
            ConvRibbonButton.Click += ConvRibbonButtonClick;
            IDCodesButton = new ButtonTool();
            IDCodesButton.Click += IdCodesButtonClick;
            ClassificationCategoriesButton = new ButtonTool();
            ZonesButton = new ButtonTool();
            ZonesButton.Click += ZoneButtonClick;
            StreamsButton = new ButtonTool();
            StreamsButton.Click += StreamsButtonClick;
            PWButton = new ButtonTool();
            PWButton.Click += OnManageManagePortfolios;
            DepreciationButton = new ButtonTool();
            ScenarioDialogButton = new ButtonTool();
            DBBackupDialogButton = new ButtonTool();
            DBBackupDialogButton.Command = PRIVARA.ViewModels.DatabaseManager.DatabaseManagerRibbonCommand.ShowDatabaseManagerCommand;
            DefaultGraphsButton = new ButtonTool();
            DefaultGraphsButton.Click += OnShowDefaultGraphsClick;

            SingleUserGroup = new RibbonGroup();
            SingleUserModeCancelButton = new ButtonTool();
            // Both single-user buttons share OnToggleDatabaseModeButtonClick; one handler switches
            // the mode in either direction.
            SingleUserModeCancelButton.Click += OnToggleDatabaseModeButtonClick;
            var testingRibbonGroup = new RibbonGroup();
            // The testing group's Loaded handler decides at run time what happens to this group,
            // and the debug memory button belongs to it.
            testingRibbonGroup.Loaded += OnTestingRibbonGroupLoaded;
            var debugMemoryButton = new ButtonTool();
            debugMemoryButton.Click += OnDebugMemoryButtonClick;
            SingleUserModeButton = new ButtonTool();
            SingleUserModeButton.Click += OnToggleDatabaseModeButtonClick;

            // User preferences tab
            UserPreferencesHeader = new RibbonTabItem();
            ThemeMenuSettings = new MenuTool();
            DefaultThemeButtonSettings = new RadioButtonTool();
            BlueThemeButtonSettings = new RadioButtonTool();
            DayTraderThemeButtonSettings = new RadioButtonTool();
            HighContrastThemeButtonSettings = new RadioButtonTool();
            CustonThemeButtonSettings = new RadioButtonTool();
            ShowOptionsButton = new ButtonTool();
            ShowOptionsButton.Click += ShowOptionsClick;
            RptECLDisplayLabel = new CheckBoxTool();
            TruncateForecastsLabel = new CheckBoxTool();
            GridLineTextBox = new RibbonNumberEditor();
            GrphDailyDaysLabel = new LabelTool();
            DailyDaysComboBox = new RibbonComboBox();
            DailyDaysComboBox.Loaded += InitializeCustomRibbonControl;
            GrphSettingsTestDaysLabel = new LabelTool();
            TestDaysComboBox = new RibbonComboBox();
            TestDaysComboBox.Loaded += InitializeCustomRibbonControl;
            RegistrationSettingsButton = new ButtonTool();
            // The registration button opens the same handler as the About command.
            RegistrationSettingsButton.Click += AboutPhdwinClick;
            OpenHelpViewerSettingsMenu = new ButtonTool();
            LoggingSettingsButton = new ButtonTool();
            LoggingSettingsButton.Click += LoggingBtn_Click;
            var firstTutorialButton = new ButtonTool();
            // The three tutorial buttons share OpenTutorialClick, which must tell them apart by
            // sender.
            firstTutorialButton.Click += OpenTutorialClick;
            var secondTutorialButton = new ButtonTool();
            secondTutorialButton.Click += OpenTutorialClick;
            var thirdTutorialButton = new ButtonTool();
            thirdTutorialButton.Click += OpenTutorialClick;

            ImportRibbonButton = new ButtonTool();
            MergeButton = new ButtonTool();
            // MergeButton and MergeCasesButton on the Cases tab both run MergeButtonClick.
            MergeButton.Click += MergeButtonClick;
            EventSpyButton = new ButtonTool();
            EventSpyButton.Click += EventSpyButtonClick;
            CompileGroupButton = new ButtonTool();
            CompileGroupButton.Click += CompileGroupButtonClick;
            ImpTemplateButton = new ButtonTool();
            ImpTemplateButton.Click += ImpTemplateButtonClick;
            ExpTemplateButton = new ButtonTool();
            ExpTemplateButton.Click += ExpTemplateButtonClick;

            // Dock manager
            XamDockManager1 = new PRIVARA.UiCore.XamDockManagerEx();
            XamDockManager1.Loaded += OnDockManagerLoaded;
            // InitializePaneContent is raised when the dock manager restores or creates panes, so
            // pane contents are supplied there instead of being fixed here.
            XamDockManager1.InitializePaneContent += OnXamDockManagerInitializePaneContent;
            XamDockManager1.SizeChanged += OnXamDockManagerSizeChanged;
            XamDockManager1.ActivePaneChanged += OnDockManagerActivePaneChanged;
            // Drag start and end are handled as a pair; work begun in the starting handler relies
            // on the ended handler to finish it.
            XamDockManager1.PaneDragStarting += OnDockManagerPaneDragStarting;
            XamDockManager1.PaneDragEnded += OnDockManagerPaneDragEnded;

            CaseListPane = new SplitPane();
            CaseListDock = new ContentPane();
            // The four side panes share the same options menu and command handlers, so those
            // handlers must identify the pane from the sender.
            CaseListDock.OptionsMenuOpening += OnSidePaneOptionsMenuOpening;
            CaseListDock.ExecutingCommand += OnContentExecutingCommand;
            CaseListDock.ExecutedCommand += OnContentPaneExecutedCommand;
            ucCaseList = new UcCaseList();
            // Visibility of the case list, not of its pane, is tracked, so hiding the control by
            // any route is seen.
            ucCaseList.IsVisibleChanged += OnCasesListVisibilityChanged;

            FormsPane = new SplitPane();
            FormsDock = new ContentPane();
            FormsDock.OptionsMenuOpening += OnSidePaneOptionsMenuOpening;
            FormsDock.ExecutingCommand += OnContentExecutingCommand;
            FormsDock.ExecutedCommand += OnContentPaneExecutedCommand;
            FormsList = new UcFormsList();

            GraphsPane = new SplitPane();
            GraphsDock = new ContentPane();
            GraphsDock.OptionsMenuOpening += OnSidePaneOptionsMenuOpening;
            GraphsDock.ExecutingCommand += OnContentExecutingCommand;
            GraphsDock.ExecutedCommand += OnContentPaneExecutedCommand;
            GraphList = new UcGraphsList();

            ForecastPane = new SplitPane();
            ForecastPaneDock = new ContentPane();
            ForecastPaneDock.OptionsMenuOpening += OnSidePaneOptionsMenuOpening;
            // Only the forecast pane reacts to being closed; the other side panes have no Closed
            // handler.
            ForecastPaneDock.Closed += OnForecastPaneClosed;
            ForecastPaneDock.ExecutingCommand += OnContentExecutingCommand;
            ForecastPaneDock.ExecutedCommand += OnContentPaneExecutedCommand;

            SplitPane1 = new SplitPane();
            SplitPane2 = new SplitPane();
            SplitPane3 = new SplitPane();
            SplitPane4 = new SplitPane();
            SplitPane5 = new SplitPane();
            SplitPane6 = new SplitPane();
            SplitPane7 = new SplitPane();
            SplitPaneRight = new SplitPane();
            SplitPaneLeft = new SplitPane();
            SplitPaneBottom = new SplitPane();
            SplitPaneTop = new SplitPane();

            MainContentHost = new DocumentContentHost();
            MainDocumentSplitPane = new SplitPane();
            MainDocumentSubSplitPane1 = new SplitPane();
            MainTabGroup = new TabGroupPane();
            SecondTabGroup = new TabGroupPane();
            MainDocumentSubSplitPane2 = new SplitPane();
            ThirdTabGroup = new TabGroupPane();
            FourthTabGroup = new TabGroupPane();

            // Status bar
            AppStatusBar = new StatusBar();
            QualifierStatusBarSection = new QualifierStatusBarSection();
            StatusNote = new Button();
            StatusNote.Click += ChatClick;

            Loader = new UcLoader();
            // Start and completion of the main loader are handled as a pair, so any state set when
            // loading starts is undone when it completes.
            Loader.LoaderStarted += OnMainLoaderStarted;
            Loader.LoaderCompleted += OnMainLoaderCompleted;
        }
    }
}
