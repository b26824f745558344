/*
 * Builds the main window's visual tree in code. BuildLayout creates each ribbon tool, dock pane
 * and status bar element, stores it in a field and attaches its event handlers, then hands off to
 * JoinLayout. JoinLayout nests those elements into ribbon tabs and groups, the dock manager's
 * panes and the window content, and binds the forecast tools to the forecast editor view model
 * read from GraphManager.Editor. The small static helpers (Fill, Arrange, AddTab, SegmentGroup,
 * ShowFor, ClickTool, Bind) each do one placing or binding step. JoinLayout ends by naming each
 * internal element field after itself through reflection, so every field must already be assigned
 * by then.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using PRIVARA.Common;
using PRIVARA.Controls;
using PRIVARA.Controls.StatusBar;
using PRIVARA.Converters;
using PRIVARA.Graphics;
using PRIVARA.Graphics.Projections;
using PRIVARA.Resources;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.DatabaseManager;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.ViewModels.Depreciation;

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
            // PHDwinMainWindow is assigned before any element below is created, so anything that
            // reaches the window through it while the layout is built finds this instance.
            PHDwinMainWindow = this;
            // Loaded runs once the window is in the tree. By then JoinLayout has already run,
            // because BuildLayout calls it at its end.
            Loaded += OnMainWindowLoaded;
            // Preview events tunnel from the window down to the focused element, so these handlers
            // see every key press and wheel turn before any ribbon tool, pane or editor does.
            PreviewKeyDown += OnMainWindowPreviewKeyDown;
            PreviewMouseWheel += OnMainWindowPreviewMouseWheel;

            // mainGrid becomes the host's content and holds the dock manager and the loader
            // overlay. The content host carries the ribbon and status bar; JoinLayout assembles
            // both.
            mainGrid = new Grid();
            mainGridcontentHost = new RibbonWindowContentHost();

            // Ribbon
            RibbonControl = new XamRibbon();
            // Raised when the user switches ribbon tabs. The tabs are the four RibbonTabItems that
            // AddTab adds to this ribbon.
            RibbonControl.RibbonTabItemSelected += RibbonTabItemSelected;
            // Tunnels before any ribbon tool takes keyboard focus, so the handler can react to
            // focus moving into the ribbon.
            RibbonControl.PreviewGotKeyboardFocus += OnRibbonPreviewGotKeyboardFocus;

            ApplicationMenu = new ApplicationMenu();
            // A double click on the application menu is handled here. Its other behaviour comes
            // from the ribbon, which receives the menu in JoinLayout.
            ApplicationMenu.MouseDoubleClick += ApplicationMenu_MouseDoubleClick;

            QuickAccess = new QuickAccessToolbar();
            // Raised as the quick access toolbar's customize menu opens.
            QuickAccess.QuickCustomizeMenuOpening += OnQuickCustomizeMenuOpening;
            // The four placeholders get their TargetId in JoinLayout from nameof the case
            // navigation and save tools. They find those tools through the ribbon Ids that the
            // naming loop sets from the same field names.
            PreviousCaseQat = new QatPlaceholderTool();
            NextCaseQat = new QatPlaceholderTool();
            SaveCaseQat = new QatPlaceholderTool();
            RestoreCaseQat = new QatPlaceholderTool();

            // Cases tab
            CasesTab = new RibbonTabItem();
            ToolGroup = new RibbonGroup();
            ChangeDatabasesButton = new ButtonTool();
            AddImportMenu = new MenuTool();
            // OnMenuToolLoaded is shared by every MenuTool that has a Loaded handler here:
            // AddImportMenu, SaveViewButton, FavoriteButton, the autofit menus and TitlesMenu.
            AddImportMenu.Loaded += OnMenuToolLoaded;
            AddNewCaseButton = new ButtonTool();
            EconomicGroupCaseMenu = new MenuTool();
            NonEconomicGroupCaseMenu = new MenuTool();
            ProspectsButton = new ButtonTool();
            // Of the tools in the cases group, only the prospects and merge buttons get click
            // handlers. JoinLayout gives the change database, import and transfer tools commands
            // instead.
            ProspectsButton.Click += ProspectsRibbonButtonClick;
            ImportButton = new ButtonTool();
            MergeCasesButton = new ButtonTool();
            // MergeButtonClick also serves MergeButton on the tools tab, so both buttons start the
            // same merge.
            MergeCasesButton.Click += MergeButtonClick;
            TransferButton = new ButtonTool();

            ScenarioGroup = new RibbonGroup();
            ScenarioBox = new RibbonComboBox();
            // InitializeCustomRibbonControl is attached to the Loaded event of most combo boxes
            // and editors. WPF can raise Loaded again when an element re-enters the tree, so it
            // may run more than once for the same element.
            ScenarioBox.Loaded += InitializeCustomRibbonControl;
            // The scenario box has three handlers: one for opening the drop down, one for a
            // changed selection, and the binding below that enables or disables it.
            ScenarioBox.DropDownOpened += ScenarioBox_DropDownOpened;
            ScenarioBox.SelectionChanged += OnScenarioBoxSelectionChanged;
            // The scenario box and the run report tools are disabled while reports run.
            Bind(ScenarioBox, IsEnabledProperty, this, nameof(ScenariosEnabled), BindingMode.OneWay);
            PreviousCaseButton = new ButtonTool();
            NextCaseButton = new ButtonTool();
            CaseSaveToolBarButton = new ButtonTool();
            // Save and restore share one click handler, which has to tell them apart by the
            // sender.
            CaseSaveToolBarButton.Click += OnCaseToolBarButtonClick;
            CaseRestoreToolBarButton = new ButtonTool();
            // JoinLayout makes the quick access restore placeholder point at this button by its
            // field name.
            CaseRestoreToolBarButton.Click += OnCaseToolBarButtonClick;

            CaseListRibbonGroup = new RibbonGroup();
            CaseListGroupGrid = new Grid();
            SortFilterGrid = new Grid();
            SortBox = new RibbonComboBox();
            SortBox.Loaded += InitializeCustomRibbonControl;
            // The sort box handles only the opening of its drop down. The filter box below also
            // handles selection changes.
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
            // The bookmark menu gets its add, remove and manage items in JoinLayout, between the
            // previous and next bookmark buttons.
            BookMarkMenuTool = new MenuTool();
            AddBookmarkButton = new ButtonTool();
            RemoveBookmarkButton = new ButtonTool();
            ManageBookmarksButton = new ButtonTool();
            NextBookmarkButton = new ButtonTool();

            // The views box is bound without a source in JoinLayout, so it shows nothing until its
            // DataContext is set.
            LayoutsEditor = new RibbonComboBox();
            LayoutsEditor.Loaded += InitializeCustomRibbonControl;
            RefreshCurrentViewButton = new ButtonTool();
            RefreshCurrentViewButton.Click += RefreshViewButtonClick;
            ManageViewsButton = new ButtonTool();
            ManageViewsButton.Click += ManageViewsButtonClick;
            SaveViewButton = new MenuTool();
            // SaveViewButton is a MenuTool whose own click saves the view. JoinLayout adds
            // SaveAsButton as its drop-down item.
            SaveViewButton.Click += SaveViewsButtonClick;
            SaveViewButton.Loaded += OnMenuToolLoaded;
            SaveAsButton = new ButtonTool();
            SaveAsButton.Click += SaveAsButtonClick;
            // FavoriteButton works the same way: clicking it loads the favorite, and its drop down
            // holds SaveFavoriteButton.
            FavoriteButton = new MenuTool();
            FavoriteButton.Click += LoadFavoriteButtonClick;
            FavoriteButton.Loaded += OnMenuToolLoaded;
            SaveFavoriteButton = new ButtonTool();
            // SaveFavoriteButton is the only ButtonTool with OnButtonToolLoaded attached.
            SaveFavoriteButton.Loaded += OnButtonToolLoaded;
            SaveFavoriteButton.Click += SetFavoriteButtonClick;

            // Forecast tab
            ForecastHeader = new RibbonTabItem();
            // PreviewMouseDown tunnels through the tab header before the ribbon acts on the press,
            // so this handler runs before the forecast tab is selected by mouse.
            ForecastHeader.PreviewMouseDown += ForecastHeader_OnMouseDown;

            ProdSegTypeGroup = new RibbonGroup();
            ProdSegTypeGrid = new Grid();
            ArpsSegType_Label = new LabelTool();
            // The products box is bound to the forecast editor's product list and selected product
            // in JoinLayout, and it also has a selection handler there.
            GraphProductsComboBox = new RibbonComboBox();
            GraphProductsComboBox.Loaded += InitializeCustomRibbonControl;
            AddProductToggle = new ToggleButtonTool();
            SegSpinLabel = new LabelTool();
            // In JoinLayout, the segment box's items and selected index are bound to the forecast
            // editor's segment list and index.
            SegmentComboBox = new RibbonMultiColumnComboBox();
            SegmentComboBox.Loaded += InitializeCustomRibbonControl;
            // The add and delete drop downs act as menus. JoinLayout runs the command of the
            // picked entry and then clears the selection.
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
            // The beginning cum, date, Qi, Qf, b-factor, years and end cum editors are bound two
            // way to the selected segment editor in JoinLayout.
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
            // ConstDeclineLock's checked state is bound two way to the segment's
            // ConstDeclineLockIsChecked.
            ConstDeclineLock = new ToggleButtonTool();
            // The decline text boxes bind their Text, not their Value, and push it only on lost
            // focus.
            DeTextBox = new RibbonNumberEditor();
            DeTextBox.Loaded += InitializeCustomRibbonControl;
            DeclinePercent = new TextBlock();
            CumfEditLabel = new LabelTool();
            // EndDateEditor is a small grid that stacks the end date, end cum and years editors in
            // one column. The grid itself then fills one cell of EntryDataGrid.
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
            // A plain ToggleButton, not a ribbon tool. The naming loop gives it a Name but no
            // ribbon Id or caption. Its click toggles GraphManager's b-factor mode.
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
            // DeclineMinDateTextBox is bound one way, so what is typed there never reaches the
            // segment.
            DeclineMinDateTextBox = new TextBox();
            DeclineMinDateTextBox.Loaded += InitializeCustomRibbonControl;

            FormulaGrid = new Grid();
            // FormulaBox, ScheduledSegmentControl and DeckSegmentControl get their DataContext in
            // JoinLayout from the selected segment editor, through ForecastEditorContentConverter.
            FormulaBox = new UcFormulaSegmentEditor();
            SchedGrid = new Grid();
            ScheduledSegmentControl = new UcScheduledSegmentEditor();
            // OnDataGridSegmentLoaded is shared by every scheduled and deck segment editor created
            // here.
            ScheduledSegmentControl.Loaded += OnDataGridSegmentLoaded;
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
            // The doubled prefix in QualifierQualifierQiTextBox is part of the field name. The
            // naming loop uses field names as element names and ribbon Ids, so renaming this field
            // changes that Id too.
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
            // The as-of cum captions are bound to the forecast editor. The REM and EUR buttons
            // share its ForceVolumesCommand and differ only by their parameter.
            AsOfCumLabel = new LabelTool();
            AsOfCumValue = new LabelTool();
            REMTool = new Button();
            EURTool = new Button();
            UnitLabel11 = new LabelTool();
            UnitLabel21 = new LabelTool();
            UnitLabel31 = new LabelTool();

            // Handle group
            HandleRibbonGroup = new RibbonGroup();
            // BiggieSizeGrid holds the walk mode values. Its eighteen elements fill six full
            // columns of three.
            BiggieSizeGrid = new Grid();
            QActLabelButton = new LabelTool();
            QActEntryBox = new LabelTool();
            QPrjLabel = new LabelTool();
            QPrjBox = new LabelTool();
            DPrjLabel = new LabelTool();
            DPrjBox = new LabelTool();
            WalkDateLabel = new LabelTool();
            // The walk date spinner is bound two way to the forecast editor's WalkDate.
            WalkProductDateSpinner = new RibbonDateTimeEditor();
            WalkProductDateSpinner.Loaded += InitializeCustomRibbonControl;
            PrecLabel = new LabelTool();
            // The walk precedence box and PrecedenceComboBox share one two-item source, but each
            // binds its selected index to a separate editor property.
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
            // AutofitButtonExp is the only tool with OnForceExpButtonLoaded attached. JoinLayout
            // gives it the autofit command with the parameter "forceExp".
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
            // WalkToggleBtn reacts to a click in two ways: the Checked and Unchecked handlers
            // here, and ToggleWalkModeCommand, which JoinLayout assigns.
            WalkToggleBtn.Checked += EnterWalkMode;
            WalkToggleBtn.Unchecked += ExitWalkMode;
            NewNoteTool = new ButtonTool();
            BiggieSizeButton = new ToggleButtonTool();
            // BiggieSizeButton is also given ToggleZoomModeCommand in JoinLayout besides these two
            // handlers.
            BiggieSizeButton.Checked += EnterBiggieMode;
            BiggieSizeButton.Unchecked += ExitBiggieMode;
            SettingsButton = new ButtonTool();

            // Print and graph templates
            PrintButton = new MenuTool();
            PrintGraphButton = new ButtonTool();
            PrintGraphToFileButton = new ButtonTool();
            PrintGraphToClipboardButton = new ButtonTool();
            PrintAllGraphsButton = new ButtonTool();
            // TitlesMenu runs ToggleTitlesCommand when clicked, and its single item edits the
            // titles.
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
            // PhaseGroup's size changes are handled here. The group holds PhaseGrid with the phase
            // configuration and precedence boxes.
            PhaseGroup.SizeChanged += PhaseGroup_OnSizeChanged;
            PhaseGrid = new Grid();
            PhaseConfigComboBox = new RibbonComboBox();
            // This handler gives the phase configuration box its DataContext. The bindings
            // JoinLayout sets on the box have no source and resolve against that DataContext.
            PhaseConfigComboBox.Loaded += OnPhaseConfigComboBoxLoaded;
            PrecedenceLabel = new LabelTool();
            PrecedenceComboBox = new RibbonComboBox();
            PrecedenceComboBox.Loaded += InitializeCustomRibbonControl;

            SegmentMoveGroup = new RibbonGroup();
            // The two cum-to-date text boxes are the only content of SegmentMoveGroup.
            Cum2DateMajorEdit = new RibbonTextBox();
            Cum2DateMinorEdit = new RibbonTextBox();

            // Reports tab
            ReportsTabHeader = new RibbonTabItem();
            ReportsRibbonGroup = new RibbonGroup();
            ReportDefLabel = new LabelTool();
            ReportDefinitionComboBox = new RibbonComboBox();
            // The definition box and the group box share OnReportStatesOnSelectionChanged, so a
            // change in either one goes through one handler.
            ReportDefinitionComboBox.SelectionChanged += OnReportStatesOnSelectionChanged;
            ReportDefinitionComboBox.Loaded += InitializeCustomRibbonControl;
            EditDefinitionButton = new ButtonTool();
            RptGroupLabel = new LabelTool();
            ReportGroupComboBox = new RibbonComboBox();
            // ReportGroupComboBox uses its own Loaded handler in place of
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
            Bind(RunReportButton, IsEnabledProperty, this, nameof(ScenariosEnabled), BindingMode.OneWay);
            Bind(MultiScenarioRunReportButton, IsEnabledProperty, this, nameof(ScenariosEnabled), BindingMode.OneWay);
            MultiBatchRunReportMenu = new MenuTool();
            // Opening is handled as the batch menu is about to show. In JoinLayout the menu gets
            // MultiBatchRunReportButton as its item.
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
            // The integration menu also handles its opening and gets no fixed items in JoinLayout.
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
            // PWButton opens portfolio management through OnManageManagePortfolios.
            PWButton.Click += OnManageManagePortfolios;
            DepreciationButton = new ButtonTool();
            ScenarioDialogButton = new ButtonTool();
            DBBackupDialogButton = new ButtonTool();
            DefaultGraphsButton = new ButtonTool();
            DefaultGraphsButton.Click += OnShowDefaultGraphsClick;

            SingleUserGroup = new RibbonGroup();
            SingleUserModeCancelButton = new ButtonTool();
            // The cancel button and SingleUserModeButton share OnToggleDatabaseModeButtonClick, so
            // both flip the database mode through one handler.
            SingleUserModeCancelButton.Click += OnToggleDatabaseModeButtonClick;
            // The testing group and the buttons created as locals are passed to JoinLayout to be
            // placed. Because they are not fields, the naming loop never gives them a Name, Id or
            // caption.
            var testingRibbonGroup = new RibbonGroup();
            testingRibbonGroup.Loaded += OnTestingRibbonGroupLoaded;
            var debugMemoryButton = new ButtonTool();
            debugMemoryButton.Click += OnDebugMemoryButtonClick;
            SingleUserModeButton = new ButtonTool();
            SingleUserModeButton.Click += OnToggleDatabaseModeButtonClick;

            // User preferences tab
            UserPreferencesHeader = new RibbonTabItem();
            ThemeMenuSettings = new MenuTool();
            // The five theme buttons get SetThemeCommand with their Theme in JoinLayout. Their
            // checked state is bound one way to the theme view model.
            DefaultThemeButtonSettings = new RadioButtonTool();
            BlueThemeButtonSettings = new RadioButtonTool();
            DayTraderThemeButtonSettings = new RadioButtonTool();
            HighContrastThemeButtonSettings = new RadioButtonTool();
            CustonThemeButtonSettings = new RadioButtonTool();
            ShowOptionsButton = new ButtonTool();
            ShowOptionsButton.Click += ShowOptionsClick;
            // The two CheckBoxTools are bound two way to the graph settings view model's ECL
            // flags.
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
            // RegistrationSettingsButton opens AboutPhdwinClick.
            RegistrationSettingsButton.Click += AboutPhdwinClick;
            OpenHelpViewerSettingsMenu = new ButtonTool();
            LoggingSettingsButton = new ButtonTool();
            LoggingSettingsButton.Click += LoggingBtn_Click;
            // Each tutorial button's Tag is read when it is clicked, so the URL resource is fixed
            // when the button is created.
            var firstTutorialButton = new ButtonTool { Tag = UIResources.OnlineTutorials1Url };
            // The three tutorial buttons share OpenTutorialClick, which opens the link in the
            // sender's Tag.
            firstTutorialButton.Click += OpenTutorialClick;
            var secondTutorialButton = new ButtonTool { Tag = UIResources.OnlineTutorials2Url };
            secondTutorialButton.Click += OpenTutorialClick;
            var thirdTutorialButton = new ButtonTool { Tag = UIResources.OnlineTutorials3Url };
            thirdTutorialButton.Click += OpenTutorialClick;

            ImportRibbonButton = new ButtonTool();
            MergeButton = new ButtonTool();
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
            XamDockManager1.InitializePaneContent += OnXamDockManagerInitializePaneContent;
            XamDockManager1.SizeChanged += OnXamDockManagerSizeChanged;
            XamDockManager1.ActivePaneChanged += OnDockManagerActivePaneChanged;
            // Drag start and end are both handled, so state set when a drag starts can be cleared
            // when it ends.
            XamDockManager1.PaneDragStarting += OnDockManagerPaneDragStarting;
            XamDockManager1.PaneDragEnded += OnDockManagerPaneDragEnded;
            // Forms and graphs dragged from their panes dock where they are dropped.
            System.Windows.Interactivity.Interaction.GetBehaviors(XamDockManager1).Add(new PRIVARA.Behaviors.XamDockManagerDragFormBehavior());

            // Each side pane is a SplitPane wrapping one ContentPane. The cases, forms, graphs and
            // forecast panes all follow this pattern.
            CaseListPane = new SplitPane();
            CaseListDock = new ContentPane();
            // All four content panes share these three handlers, so the handlers must work out
            // from the sender or the event which pane raised them.
            CaseListDock.OptionsMenuOpening += OnSidePaneOptionsMenuOpening;
            CaseListDock.ExecutingCommand += OnContentExecutingCommand;
            CaseListDock.ExecutedCommand += OnContentPaneExecutedCommand;
            ucCaseList = new UcCaseList();
            // Changes to the case list's visibility, for example when its pane is hidden or shown,
            // are handled here.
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
            // The forecast pane is the only content pane with a Closed handler.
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
            // JoinLayout gives the right, bottom and top panes initial dock locations and adds
            // these four edge panes to the dock manager after the four side panes.
            SplitPaneRight = new SplitPane();
            SplitPaneLeft = new SplitPane();
            SplitPaneBottom = new SplitPane();
            SplitPaneTop = new SplitPane();

            // The document area is one split pane holding two sub split panes of two tab groups
            // each, so forms can open in four tab groups.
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
            // The status bar gets the qualifier section and the note button, in that order.
            QualifierStatusBarSection = new QualifierStatusBarSection();
            StatusNote = new Button();
            StatusNote.Click += ChatClick;

            // Loader is added to mainGrid after the dock manager. With equal Z indexes a later
            // child draws on top, so the loader covers the dock area.
            Loader = new UcLoader();
            Loader.LoaderStarted += OnMainLoaderStarted;
            Loader.LoaderCompleted += OnMainLoaderCompleted;

            // Runs last so that every field and local above exists before it is placed, bound and
            // named.
            JoinLayout(testingRibbonGroup, debugMemoryButton, firstTutorialButton, secondTutorialButton, thirdTutorialButton);
        }

        /// <summary>
        /// Puts the elements BuildLayout created into the window: the ribbon's tabs, groups and
        /// tools, the dock manager's panes and the status bar, joins each tool to its command or
        /// handler, and names every element after its field, as the code compares those names.
        /// </summary>
        private void JoinLayout(RibbonGroup testingRibbonGroup, ButtonTool debugMemoryButton,
            ButtonTool firstTutorialButton, ButtonTool secondTutorialButton, ButtonTool thirdTutorialButton)
        {
            // Read once. Every binding made here with editor as Source stays on this instance even
            // if GraphManager.Editor is later set to another object, whereas ShowFor reads it
            // again at each call.
            var editor = GraphManager.Editor;

            // Window content: the template shows the host's ribbon, status bar and content.
            mainGridcontentHost.Ribbon = RibbonControl;
            // The ribbon window content host supplies the ribbon and status bar. Assigning it to
            // Content replaces any earlier window content.
            mainGridcontentHost.StatusBar = AppStatusBar;
            mainGridcontentHost.Content = mainGrid;
            Content = mainGridcontentHost;
            mainGrid.Children.Add(XamDockManager1);
            // Loader is added after XamDockManager1 so it draws over it in the same grid cell.
            mainGrid.Children.Add(Loader);
            Fill(AppStatusBar, QualifierStatusBarSection, StatusNote);

            // Ribbon
            RibbonControl.ApplicationMenu = ApplicationMenu;
            // Fill returns the toolbar it filled, so it can be assigned straight to the ribbon.
            RibbonControl.QuickAccessToolbar = Fill(QuickAccess, PreviousCaseQat, NextCaseQat, SaveCaseQat, RestoreCaseQat);
            // Each TargetId is nameof a field. The naming loop makes each of those fields' Id
            // equal to its name, so renaming a field keeps the pair matched.
            PreviousCaseQat.TargetId = nameof(PreviousCaseButton);
            NextCaseQat.TargetId = nameof(NextCaseButton);
            SaveCaseQat.TargetId = nameof(CaseSaveToolBarButton);
            RestoreCaseQat.TargetId = nameof(CaseRestoreToolBarButton);

            // Cases tab
            Fill(AddImportMenu, AddNewCaseButton, EconomicGroupCaseMenu, NonEconomicGroupCaseMenu, ImportButton, MergeCasesButton, TransferButton);
            Fill(ToolGroup, ChangeDatabasesButton, AddImportMenu, ProspectsButton);
            Fill(ScenarioGroup, ScenarioBox, PreviousCaseButton, NextCaseButton, CaseSaveToolBarButton, CaseRestoreToolBarButton);
            // Arrange fills columns three at a time: SortBox goes to row 0 column 0,
            // SortCasesButton to row 1 column 0, FilterBox to row 2 column 0 and FilterCasesButton
            // to row 0 column 1.
            Arrange(SortFilterGrid, SortBox, SortCasesButton, FilterBox, FilterCasesButton);
            Fill(BookMarkMenuTool, AddBookmarkButton, RemoveBookmarkButton, ManageBookmarksButton);
            // SortFilterGrid is itself the first cell here. The eight elements take three columns,
            // with two in the last one.
            Arrange(CaseListGroupGrid, SortFilterGrid, SearchButton, RefreshButton, SelectActiveButton, InvertSelectionButton,
                PreviousBookmarkButton, BookMarkMenuTool, NextBookmarkButton);
            Fill(CaseListRibbonGroup, CaseListGroupGrid);
            Fill(SaveViewButton, SaveAsButton);
            Fill(FavoriteButton, SaveFavoriteButton);
            // The views group is created inline and is not a field, so it gets no Name from the
            // naming loop.
            var viewsGroup = Fill(new RibbonGroup(), LayoutsEditor, RefreshCurrentViewButton, ManageViewsButton, SaveViewButton, FavoriteButton);
            // Groups show on the tab in the order they are passed.
            AddTab(CasesTab, UIResources.Cases, ToolGroup, ScenarioGroup, CaseListRibbonGroup, viewsGroup);
            // The views box shows the user's views once PrepareViews gives it their view model.
            LayoutsEditor.DisplayMemberPath = "Label";
            // This binding has no Source and resolves against LayoutsEditor's DataContext. TwoWay
            // sends the user's choice back to the view model's SelectedItem.
            LayoutsEditor.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
            ChangeDatabasesButton.Command = ChangeDatabaseCommand;
            ImportButton.Command = ImportCommand;
            TransferButton.Command = TransferCommand;

            // Forecast tab: the segment entry groups show for the type of the selected segment.
            Arrange(ProdSegTypeGrid, ArpsSegType_Label, GraphProductsComboBox, AddProductToggle, SegSpinLabel, SegmentComboBox,
                AddSegButton, DelSegButton, EurCheckToggle, SegmentTypeComboBox, RefLineModeToggle, ShowHideProjectionsView);
            Fill(ProdSegTypeGroup, ProdSegTypeGrid);
            // EndDateEditor fills one column and then becomes a single cell of EntryDataGrid.
            Arrange(EndDateEditor, EndDateXamEditor, EndCumTextBox, YearsTextBox);
            // Twenty-four elements make eight columns. EndDateEditor, at index 13, lands in row 1
            // of column 4.
            Arrange(EntryDataGrid, BegEditLabel, BegCumTextBox, BegDateXamEditor, BegLinkDateEditor, QiEditLabel, QiTextBox,
                DeEditLabel, SEDMEditLabel, DeclineComboBox, ConstDeclineLock, DeTextBox, DeclinePercent, CumfEditLabel, EndDateEditor,
                QfEditLabel, QfTextBox, BFactorToggleButton, BFactTextBox, VolEditLabel, VolTextBox, DeclineMinEditLabel,
                DeclineMinTextBox, DeclineMinPercent, DeclineMinDateTextBox);
            Arrange(FormulaGrid, FormulaBox);
            Arrange(SchedGrid, ScheduledSegmentControl);
            // These groups are locals, so their names are passed here; the naming loop only names
            // fields.
            var entryDataGroup = SegmentGroup("EntryDataGroup", ProjectionSegmentEditorType.Default, EntryDataGrid);
            var formulaGroup = SegmentGroup("FormulaGroup", ProjectionSegmentEditorType.FormulaBox, FormulaGrid);
            var scheduledGroup = SegmentGroup("ScheduledGroup", ProjectionSegmentEditorType.ProjSegment, SchedGrid);
            // The deck editor goes into its group directly, with no grid around it.
            var deckGroup = SegmentGroup("DeckProjectionGroup", ProjectionSegmentEditorType.DeckSegment, DeckSegmentControl);
            Arrange(QualifierProdSegTypeGrid, QualifierArpsSegType_Label, QualifierGraphProductsComboBox, QualifierAddProductToggle,
                QualifierSegSpinLabel, QualifierSegmentComboBox, QualifierAddSegButton, QualifierDelSegButton,
                QualifierRefLineModeToggle, QualifierShowHideProjectionsView);
            Arrange(QualifierEndDateEditor, QualifierEndDateXamEditor, QualifierEndCumTextBox, QualifierYearsTextBox);
            Arrange(QualifierEntryDataGrid, QualifierBegEditLabel, QualifierBegCumTextBox, QualifierBegDateXamEditor,
                QualifierBegLinkDateEditor, QualifierQiEditLabel, QualifierQualifierQiTextBox, QualifierDeEditLabel,
                QualifierSEDMEditLabel, QualifierDeclineComboBox, QualifierConstDeclineLock, QualifierDeTextBox,
                QualifierDeclinePercent, QualifierCumfEditLabel, QualifierEndDateEditor, QualifierQfEditLabel, QualifierQfTextBox,
                QualifierBFactTextBox, QualifierVolEditLabel, QualifierVolTextBox, QualifierDeclineMinEditLabel,
                QualifierDeclineMinTextBox, QualifierDeclineMinPercent, QualifierDeclineMinDateTextBox);
            Arrange(QualifierFormulaGrid, QualifierFormulaBox);
            Arrange(QualifierSchedGrid, QualifierScheduledSegmentControl);
            // The qualifier copies show, in one group, while a qualifier other than the primary one is selected.
            Fill(QualifierProdSegTypeGroup, QualifierProdSegTypeGrid, ShowFor(QualifierEntryDataGrid, ProjectionSegmentEditorType.Default),
                ShowFor(QualifierFormulaGrid, ProjectionSegmentEditorType.FormulaBox), ShowFor(QualifierSchedGrid, ProjectionSegmentEditorType.ProjSegment),
                ShowFor(QualifierDeckSegmentControl, ProjectionSegmentEditorType.DeckSegment));
            // The group's own visibility depends on the primary qualifier flag, while the
            // visibility of its grids inside depends on segment type. Both must allow a grid for
            // it to show.
            Bind(QualifierProdSegTypeGroup, VisibilityProperty, editor, nameof(ForecastEditorViewModel.PrimaryQualifierSelected), BindingMode.OneWay,
                new BoolToCollapsedVisibilityConverter(), "ReverseLogic");
            Fill(VolumeGroup, AsOfCumLabel, AsOfCumValue, REMTool, EURTool, UnitLabel11, UnitLabel21, UnitLabel31);
            Arrange(BiggieSizeGrid, QActLabelButton, QActEntryBox, QPrjLabel, QPrjBox, DPrjLabel, DPrjBox, WalkDateLabel,
                WalkProductDateSpinner, PrecLabel, WalkPrecedenceComboBox, WalkAsOfCumValue, UnitLabel1, WalkREMButton,
                WalkREMValue, UnitLabel2, WalkEURButton, WalkEURValue, UnitLabel3);
            Fill(HandleRibbonGroup, BiggieSizeGrid);
            // The autofit group takes twelve tools as items in this order.
            Fill(AutoFitGroup, AutofitButtonBlind, AutofitButtonExp, AutofitButtonCull, AutofitCullMultiPntButton,
                AutofitDialogButton, HorizontalMouseButton, VerticalMouseButton, LockSegmentButton, WalkToggleBtn, NewNoteTool,
                BiggieSizeButton, SettingsButton);
            Fill(PrintButton, PrintGraphButton, PrintGraphToFileButton, PrintGraphToClipboardButton, PrintAllGraphsButton);
            Fill(TitlesMenu, TitlesButton);
            // The output group is an inline local holding the print and titles menus and the graph
            // template tools.
            var outputGroup = Fill(new RibbonGroup(), PrintButton, TitlesMenu, GraphTemplateRemoveButton, GraphTemplateSaveAsButton,
                GraphTemplateApplyButton, GraphManageModelsButton, GraphTemplateAccessLabel1, GraphTemplateAccessLevel1);
            // Three elements fill a single column.
            Arrange(PhaseGrid, PhaseConfigComboBox, PrecedenceLabel, PrecedenceComboBox);
            Fill(PhaseGroup, PhaseGrid);
            Fill(SegmentMoveGroup, Cum2DateMajorEdit, Cum2DateMinorEdit);
            // Thirteen groups, shown in this order. The four segment groups and the qualifier
            // group collapse according to their bindings.
            AddTab(ForecastHeader, UIResources.Forecast, ProdSegTypeGroup, entryDataGroup, formulaGroup, scheduledGroup, deckGroup,
                QualifierProdSegTypeGroup, VolumeGroup, HandleRibbonGroup, AutoFitGroup, outputGroup, PhaseGroup, SegmentMoveGroup);

            // The segment editors edit the selected segment when it is of their type.
            foreach (var (segmentEditor, editorType) in new (FrameworkElement, ProjectionSegmentEditorType)[]
            {
                (FormulaBox, ProjectionSegmentEditorType.FormulaBox), (QualifierFormulaBox, ProjectionSegmentEditorType.FormulaBox),
                (ScheduledSegmentControl, ProjectionSegmentEditorType.ProjSegment), (QualifierScheduledSegmentControl, ProjectionSegmentEditorType.ProjSegment),
                (DeckSegmentControl, ProjectionSegmentEditorType.DeckSegment), (QualifierDeckSegmentControl, ProjectionSegmentEditorType.DeckSegment)
            })
            {
                // The main editor and its qualifier copy of each type get the same path and
                // parameter. The converter decides, from the editor type passed as a string, what
                // DataContext each receives.
                Bind(segmentEditor, DataContextProperty, editor, nameof(ForecastEditorViewModel.SelectedSegmentEditor), BindingMode.OneWay,
                    new ForecastEditorContentConverter(), editorType.ToString());
            }

            Bind(GraphProductsComboBox, ItemsControl.ItemsSourceProperty, editor, nameof(ForecastEditorViewModel.Products));
            Bind(GraphProductsComboBox, Selector.SelectedItemProperty, editor, nameof(ForecastEditorViewModel.SelectedProduct), BindingMode.TwoWay);
            // Besides the two-way binding, the selection handler also runs when the product
            // changes.
            GraphProductsComboBox.SelectionChanged += GraphProductsComboBox_SelectionChanged;
            Bind(SegmentComboBox, ItemsControl.ItemsSourceProperty, editor, nameof(ForecastEditorViewModel.Segments));
            // Selection is synchronized by index, so SelectedSegmentIndex must stay in range of
            // Segments for the box to show a selection.
            Bind(SegmentComboBox, Selector.SelectedIndexProperty, editor, nameof(ForecastEditorViewModel.SelectedSegmentIndex), BindingMode.TwoWay);
            Bind(SegmentTypeComboBox, ItemsControl.ItemsSourceProperty, editor, nameof(ForecastEditorViewModel.ChangeSegmentTypes));
            Bind(SegmentTypeComboBox, Selector.SelectedItemProperty, editor, nameof(ForecastEditorViewModel.SelectedSegmentTypeValue), BindingMode.TwoWay);
            AddProductToggle.Command = editor.AddRemoveGraphProductCommand;
            // The EUR, reference line and multi-editor toggles bind their checked state two way,
            // so the view model can also set them.
            Bind(EurCheckToggle, ToggleButton.IsCheckedProperty, editor, nameof(ForecastEditorViewModel.EurFlagIsChecked), BindingMode.TwoWay);
            Bind(RefLineModeToggle, ToggleButton.IsCheckedProperty, editor, nameof(ForecastEditorViewModel.ReferenceLineModeIsActive), BindingMode.TwoWay);
            Bind(ShowHideProjectionsView, ToggleButton.IsCheckedProperty, editor, nameof(ForecastEditorViewModel.MultiEditorViewState), BindingMode.TwoWay);
            // The entry editors edit the selected segment, as their quick access copies do.
            foreach (var (entryEditor, property, path) in new (FrameworkElement, DependencyProperty, string)[]
            {
                (BegDateXamEditor, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.BegDate)),
                (EndDateXamEditor, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.EndDate)),
                (QiTextBox, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.QiValue)),
                (QfTextBox, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.QfValue)),
                (BFactTextBox, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.BFactorValue)),
                (BegCumTextBox, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.BegCum)),
                (EndCumTextBox, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.EndCum)),
                (YearsTextBox, ValueEditor.ValueProperty, nameof(SegmentEditorViewModel.NumberOfYears)),
                (ConstDeclineLock, ToggleButton.IsCheckedProperty, nameof(SegmentEditorViewModel.ConstDeclineLockIsChecked))
            })
            {
                // The path goes through SelectedSegmentEditor, so the editors follow it when it
                // changes and notifies. While it is null they get no value from the segment.
                Bind(entryEditor, property, editor, nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + path, BindingMode.TwoWay);
            }
            // The decline texts reach the segment when the box is left, as their quick access copies do, not at each keystroke.
            foreach (var (declineBox, path) in new[] { (DeTextBox, nameof(SegmentEditorViewModel.DeclineString)), (DeclineMinTextBox, nameof(SegmentEditorViewModel.DeclineMinString)) })
            {
                // Text is bound rather than Value, so the view model receives the typed string as
                // is.
                declineBox.SetBinding(ValueEditor.TextProperty, new Binding(nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + path)
                    { Source = editor, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            }
            // VolTextBox uses the default update trigger, unlike the two decline boxes above.
            Bind(VolTextBox, ValueEditor.ValueProperty, editor, nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + nameof(SegmentEditorViewModel.VolumeValue), BindingMode.TwoWay);
            Bind(DeclineMinDateTextBox, TextBox.TextProperty, editor, nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + nameof(SegmentEditorViewModel.DeclineMinDate), BindingMode.OneWay);
            // The decline box lists three fixed values. SelectedItem is bound to DeclineType and
            // matches one of these entries.
            DeclineComboBox.ItemsSource = new[] { DeclineCurveType.TangentEffective, DeclineCurveType.Nominal, DeclineCurveType.SecantEffective };
            Bind(DeclineComboBox, Selector.SelectedItemProperty, editor, nameof(ForecastEditorViewModel.SelectedSegmentEditor) + "." + nameof(SegmentEditorViewModel.DeclineType), BindingMode.TwoWay);
            // Both precedence choices: index 0 history, index 1 forecast.
            PrecedenceComboBox.ItemsSource = WalkPrecedenceComboBox.ItemsSource = new[] { UIResources.ForecastTabHistory, UIResources.ForecastTabForecast };
            // Both precedence boxes bind by index, so swapping the two entries would swap history
            // and forecast for both.
            Bind(PrecedenceComboBox, Selector.SelectedIndexProperty, editor, nameof(ForecastEditorViewModel.PrecedenceComboSelectedIndex), BindingMode.TwoWay);
            Bind(WalkPrecedenceComboBox, Selector.SelectedIndexProperty, editor, nameof(ForecastEditorViewModel.WalkPrecedenceSelectedIndex), BindingMode.TwoWay);
            // The phase configuration combo's data context is the current case (OnPhaseConfigComboBoxLoaded).
            PhaseConfigComboBox.DisplayMemberPath = nameof(DisplayPhaseConfig.Label);
            // Neither binding has a Source, so both read from the box's DataContext.
            PhaseConfigComboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(CurrentCaseCl.ModelPhaseConfigurationList)));
            PhaseConfigComboBox.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(CurrentCaseCl.ModelPhaseConfig)) { Mode = BindingMode.TwoWay });
            // The add and delete segment drop downs offer what the forecast editor's own buttons do;
            // picking an entry runs its command.
            Bind(AddSegButton, ItemsControl.ItemsSourceProperty, editor, nameof(ForecastEditorViewModel.AddSegmentTypes));
            Bind(AddSegButton, IsEnabledProperty, editor, nameof(ForecastEditorViewModel.CanAddSegment));
            Bind(AddSegButton, VisibilityProperty, editor, nameof(ForecastEditorViewModel.AddSegmentButtonIsVisible), BindingMode.OneWay,
                new BoolToCollapsedVisibilityConverter());
            // The delete menu has five fixed entries, each running one of the forecast editor's
            // delete commands.
            DelSegButton.ItemsSource = new[]
            {
                new MenuItemViewModel { Description = UIResources.DeleteProjectionSegmentCurrent, Command = editor.DeleteCurrentSegmentCommand },
                new MenuItemViewModel { Description = UIResources.DeleteProjectionSegmentCurrentToLast, Command = editor.DeleteCurrentToLastSegmentsCommand },
                new MenuItemViewModel { Description = UIResources.DeleteProjectionSegmentCurrentToStart, Command = editor.DeleteStartToCurrentSegmentCommand },
                new MenuItemViewModel { Description = UIResources.DeleteProjectionSegmentsAllOnProduct, Command = editor.DeleteAllSegmentsOnProductCommand },
                new MenuItemViewModel { Description = UIResources.DeleteProjectionSegmentsOnAllProducts, Command = editor.DeleteSegmentsOnAllProductsCommand }
            };
            // DelSegButton is enabled by CanDeleteSegment, as AddSegButton is by CanAddSegment.
            Bind(DelSegButton, IsEnabledProperty, editor, nameof(ForecastEditorViewModel.CanDeleteSegment));
            foreach (var segmentButton in new ComboBox[] { AddSegButton, DelSegButton })
            {
                segmentButton.DisplayMemberPath = nameof(MenuItemViewModel.Description);
                // Picking an entry runs its command if it can execute, then sets SelectedIndex to
                // -1. That second change raises SelectionChanged again with no item, and the null
                // check stops there. Clearing the selection lets the same entry be picked again,
                // since choosing the already selected item raises no event.
                segmentButton.SelectionChanged += (s, e) =>
                {
                    var button = (ComboBox)s;
                    // An entry whose command cannot execute is still cleared by the step below.
                    if (button.SelectedItem is MenuItemViewModel item && item.Command.CanExecute(item.CommandParameter))
                        item.Command.Execute(item.CommandParameter);
                    if (button.SelectedItem != null)
                        button.SelectedIndex = -1;
                };
            }
            Bind(WalkProductDateSpinner, ValueEditor.ValueProperty, editor, nameof(ForecastEditorViewModel.WalkDate), BindingMode.TwoWay);
            foreach (var (label, path) in new (LabelTool, string)[]
            {
                (AsOfCumLabel, nameof(ForecastEditorViewModel.CumDateLabel)),
                (AsOfCumValue, nameof(ForecastEditorViewModel.CumDateValueString)),
                (WalkAsOfCumValue, nameof(ForecastEditorViewModel.CumDateValueString)),
                (WalkREMValue, nameof(ForecastEditorViewModel.RemValueString)),
                (WalkEURValue, nameof(ForecastEditorViewModel.EurValueString)),
                (QActEntryBox, nameof(ForecastEditorViewModel.WalkQAct)),
                (QPrjBox, nameof(ForecastEditorViewModel.WalkQProj)),
                (DPrjBox, nameof(ForecastEditorViewModel.WalkDProj))
            })
            {
                // These captions are bound, so the naming loop's IsDataBound check leaves them in
                // place rather than writing the field name over them.
                Bind(label, LabelTool.CaptionProperty, editor, path, BindingMode.OneWay);
            }
            // This lambda is the b-factor toggle's only link to the graph; its checked state is
            // bound to nothing.
            BFactorToggleButton.Click += (s, e) => GraphManager.ToggleBFactorMode();
            // REM and EUR, in both the volume group and the walk grid, share one command and are
            // told apart by the parameter.
            REMTool.Command = WalkREMButton.Command = editor.ForceVolumesCommand;
            REMTool.CommandParameter = WalkREMButton.CommandParameter = "rem";
            EURTool.Command = WalkEURButton.Command = editor.ForceVolumesCommand;
            EURTool.CommandParameter = WalkEURButton.CommandParameter = "eur";
            // The blind autofit, the cull and the multi-point tools all pass "blind". Only
            // AutofitButtonExp passes "forceExp".
            AutofitButtonBlind.Command = editor.AutofitCommand;
            AutofitButtonBlind.CommandParameter = "blind";
            AutofitButtonExp.Command = editor.AutofitCommand;
            AutofitButtonExp.CommandParameter = "forceExp";
            AutofitButtonCull.Command = editor.CullDataAutofitCommand;
            AutofitButtonCull.CommandParameter = "blind";
            AutofitCullMultiPntButton.Command = editor.MultiPointAutofitCommand;
            AutofitCullMultiPntButton.CommandParameter = "blind";
            AutofitDialogButton.Command = editor.OpenAutofitOptionsCommand;
            // The horizontal-only, vertical-only and lock toggles bind their checked state two way
            // to the editor's mouse move flags.
            Bind(HorizontalMouseButton, ToggleButton.IsCheckedProperty, editor, nameof(ForecastEditorViewModel.HorzMoveOnly), BindingMode.TwoWay);
            Bind(VerticalMouseButton, ToggleButton.IsCheckedProperty, editor, nameof(ForecastEditorViewModel.VertMoveOnly), BindingMode.TwoWay);
            Bind(LockSegmentButton, ToggleButton.IsCheckedProperty, editor, nameof(ForecastEditorViewModel.LockPoints), BindingMode.TwoWay);
            WalkToggleBtn.Command = editor.ToggleWalkModeCommand;
            NewNoteTool.Command = editor.AddNewNoteCommand;
            BiggieSizeButton.Command = editor.ToggleZoomModeCommand;
            // Opens the graph properties dialog on its SelectProducts page.
            SettingsButton.Click += (s, e) => GraphManager.OpenGraphPropertiesDialog(GraphPropertiesViewModelId.SelectProducts);
            PrintGraphButton.Command = editor.PrintGraphCommand;
            PrintGraphToFileButton.Command = editor.PrintGraphToFileCommand;
            PrintGraphToClipboardButton.Command = editor.PrintGraphToClipboardCommand;
            PrintAllGraphsButton.Command = editor.PrintAllGraphsForCaseCommand;
            // TitlesMenu itself toggles the titles, and its item edits them.
            TitlesMenu.Command = editor.ToggleTitlesCommand;
            TitlesButton.Command = editor.EditTitlesCommand;
            GraphTemplateRemoveButton.Command = editor.RemoveGraphTemplateCommand;
            GraphTemplateSaveAsButton.Command = editor.SaveGraphTemplateCommand;
            GraphTemplateApplyButton.Command = editor.ApplyGraphTemplateCommand;
            GraphManageModelsButton.Command = editor.ManageModelsCommand;

            // Reports tab (its tools are bound to the report view model in LoadReports)
            Fill(ReportsRibbonGroup, ReportDefLabel, ReportDefinitionComboBox, EditDefinitionButton, RptGroupLabel, ReportGroupComboBox,
                EditGroupButton, RptSumLabel, SummarizationComboBox, RptDestLabel, DestinationComboBox, EditTablesButton, ReportManagerButton);
            Fill(MultiBatchRunReportMenu, MultiBatchRunReportButton);
            Fill(RunGroup, RunReportButton, MultiScenarioRunReportButton, MultiBatchRunReportMenu, RptRevenueLabel, RevenueComboBox,
                RptUnitLabel, UnitComboBox, RptCurrencyLabel, CurrencyComboBox);
            Fill(PetroVisualGroup, PetroVisualButton);
            Fill(IntegrationGroup, IntegrationTool);
            // The reports tab takes its header from the RibbonTool resources, not from
            // UIResources.
            AddTab(ReportsTabHeader, RibbonTool.ReportsTabToolTipHeader, ReportsRibbonGroup, RunGroup, PetroVisualGroup, IntegrationGroup);

            // Database tab
            var databaseGroup = Fill(new RibbonGroup(), CurrencyButton, PhaseConfigButton, ConvRibbonButton, IDCodesButton,
                ClassificationCategoriesButton, ZonesButton, StreamsButton, PWButton, DepreciationButton, ScenarioDialogButton,
                DBBackupDialogButton, DefaultGraphsButton, SingleUserModeButton,
                ClickTool(UIResources.Products, ProductsButtonClick), ClickTool("Units", UnitsButtonClick),
                ClickTool("Reserve Category", RsvCategoryButtonClick), ClickTool("Reserve Class", RsvClassButtonClick));
            Fill(SingleUserGroup, SingleUserModeCancelButton);
            Fill(testingRibbonGroup, debugMemoryButton);
            // The database tab holds the database group, the single-user group and the testing
            // group built from locals.
            AddTab(DatabaseTabHeader, DataBaseLocalizedStrings.Database, databaseGroup, SingleUserGroup, testingRibbonGroup);
            // These three commands come from shared instances, so the buttons act on the same
            // managers as the rest of the application.
            DepreciationButton.Command = DepreciationManager.Instance.ShowDepreciationCommand;
            ScenarioDialogButton.Command = ScenarioManagerCommands.ShowScenarioManagerCommand;
            DBBackupDialogButton.Command = DatabaseManagerRibbonCommand.ShowDatabaseManagerCommand;

            // User preferences tab
            Fill(ThemeMenuSettings, DefaultThemeButtonSettings, BlueThemeButtonSettings, DayTraderThemeButtonSettings,
                HighContrastThemeButtonSettings, CustonThemeButtonSettings);
            var settingsGroup = Fill(new RibbonGroup(), ThemeMenuSettings, ShowOptionsButton, RptECLDisplayLabel, TruncateForecastsLabel,
                GridLineTextBox, GrphDailyDaysLabel, DailyDaysComboBox, GrphSettingsTestDaysLabel, TestDaysComboBox);
            // The help group ends with the three tutorial buttons and an inline tech support
            // ClickTool.
            var helpGroup = Fill(new RibbonGroup(), RegistrationSettingsButton, OpenHelpViewerSettingsMenu, LoggingSettingsButton,
                firstTutorialButton, secondTutorialButton, thirdTutorialButton, ClickTool("Tech Support Email", OpenTechSupportEmailClick));
            var toolsGroup = Fill(new RibbonGroup(), ImportRibbonButton, MergeButton, EventSpyButton, CompileGroupButton,
                ImpTemplateButton, ExpTemplateButton);
            // UserPreferencesHeader is shown with the Tools header.
            AddTab(UserPreferencesHeader, UIResources.Tools, settingsGroup, helpGroup, toolsGroup);
            ThemeMenuSettings.DataContext = ThemeViewModel.Instance;
            // Each theme button sends its Theme to SetThemeCommand. Its checked state comes one
            // way from ThemeInt compared with the theme's integer value passed as a string, so a
            // theme set elsewhere also moves the check mark.
            foreach (var (themeButton, theme) in new[]
            {
                (DefaultThemeButtonSettings, Theme.Default), (BlueThemeButtonSettings, Theme.Blue), (DayTraderThemeButtonSettings, Theme.Gamer),
                (HighContrastThemeButtonSettings, Theme.HighContrast), (CustonThemeButtonSettings, Theme.Custom)
            })
            {
                themeButton.Command = ThemeViewModel.Instance.SetThemeCommand;
                themeButton.CommandParameter = theme;
                Bind(themeButton, ToggleButton.IsCheckedProperty, ThemeViewModel.Instance, nameof(ThemeViewModel.ThemeInt), BindingMode.OneWay,
                    new IntToBoolWithParameterConverter(), ((int)theme).ToString());
            }
            // The graph settings instance is shared. The two checkboxes and the grid line editor
            // write their values back to it.
            var graphSettings = GraphSettingsViewModel.Instance;
            Bind(RptECLDisplayLabel, ToggleButton.IsCheckedProperty, graphSettings, nameof(GraphSettingsViewModel.DispRptECLIsChecked), BindingMode.TwoWay);
            Bind(TruncateForecastsLabel, ToggleButton.IsCheckedProperty, graphSettings, nameof(GraphSettingsViewModel.TruncateAtECLIsChecked), BindingMode.TwoWay);
            Bind(GridLineTextBox, ValueEditor.ValueProperty, graphSettings, nameof(GraphSettingsViewModel.GridLineDarknessPercentage), BindingMode.TwoWay);
            // ApplicationCommands.Help is a routed command, so the button is enabled only while a
            // CommandBinding up the focus route handles it.
            OpenHelpViewerSettingsMenu.Command = ApplicationCommands.Help;
            ImportRibbonButton.Click += ImportRibbonButtonClick;

            // Dock manager: the side panes dock left, forms open in the side split panes or in the
            // document area's four tab groups.
            CaseListDock.Content = ucCaseList;
            FormsDock.Content = FormsList;
            GraphsDock.Content = GraphList;
            // GraphManager fills the forecast pane itself. The three other panes get their list
            // controls directly.
            GraphManager.InitializeForecastPane(ForecastPaneDock);
            CaseListDock.Header = UIResources.Cases;
            FormsDock.Header = UIResources.Forms;
            GraphsDock.Header = UIResources.Graphs;
            ForecastPaneDock.Header = UIResources.Forecast;
            Fill(CaseListPane, CaseListDock);
            Fill(FormsPane, FormsDock);
            Fill(GraphsPane, GraphsDock);
            Fill(ForecastPane, ForecastPaneDock);
            // Only the top, right and bottom edge panes get an initial location here; the others
            // take the dock manager's default.
            XamDockManager.SetInitialLocation(SplitPaneTop, InitialPaneLocation.DockedTop);
            XamDockManager.SetInitialLocation(SplitPaneRight, InitialPaneLocation.DockedRight);
            XamDockManager.SetInitialLocation(SplitPaneBottom, InitialPaneLocation.DockedBottom);
            // The order of addition is the order in which the dock manager receives the panes.
            foreach (var splitPane in new[] { CaseListPane, FormsPane, GraphsPane, ForecastPane, SplitPaneLeft, SplitPaneTop, SplitPaneRight, SplitPaneBottom })
                XamDockManager1.Panes.Add(splitPane);
            Fill(MainDocumentSubSplitPane1, MainTabGroup, SecondTabGroup);
            Fill(MainDocumentSubSplitPane2, ThirdTabGroup, FourthTabGroup);
            Fill(MainDocumentSplitPane, MainDocumentSubSplitPane1, MainDocumentSubSplitPane2);
            MainContentHost.Panes.Add(MainDocumentSplitPane);
            // The document host becomes the dock manager's content, so the side panes dock around
            // the four tab groups.
            XamDockManager1.Content = MainContentHost;

            // Each element takes its field's name (tabs, groups, panes and tools are found by
            // name, quick access tools by Id); tools with no caption, set or bound, show that name.
            foreach (var field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                // Only internal fields holding a FrameworkElement are taken. A null field fails
                // the type test, and a field referring to the window itself is skipped so the
                // window is not renamed.
                if (!field.IsAssembly || !(field.GetValue(this) is FrameworkElement element) || ReferenceEquals(element, this))
                    continue;
                element.Name = field.Name;
                // Only ribbon tools get an Id and a fallback caption. Grids, panes, text blocks
                // and plain buttons get just a Name.
                if (!(element is IRibbonTool))
                    continue;
                RibbonToolHelper.SetId(element, field.Name);
                // A tool whose caption is empty and unbound shows its field name: a field named
                // RefreshButton would show "RefreshButton". Bound captions, such as the walk value
                // labels, are left alone.
                if (string.IsNullOrEmpty(RibbonToolHelper.GetCaption(element)) && !BindingOperations.IsDataBound(element, RibbonToolHelper.CaptionProperty))
                    RibbonToolHelper.SetCaption(element, field.Name);
            }
            // The quick access toolbar's database mode placeholder stands for this button.
            RibbonToolHelper.SetId(SingleUserModeButton, "DATABASEMODE_BUTTON");
        }

        /// <summary>
        /// Adds the items in the order given and returns the same control, so groups created inline
        /// can be filled and passed on in one expression. An element that already has a parent
        /// cannot be added again.
        /// </summary>
        private static T Fill<T>(T itemsControl, params object[] items) where T : ItemsControl
        {
            foreach (var item in items)
                itemsControl.Items.Add(item);
            return itemsControl;
        }

        /// <summary>
        /// SplitPane keeps its children in Panes, so this overload adds to that collection and
        /// returns the pane for the same inline use.
        /// </summary>
        private static SplitPane Fill(SplitPane splitPane, params FrameworkElement[] panes)
        {
            foreach (var pane in panes)
                splitPane.Panes.Add(pane);
            return splitPane;
        }

        /// <summary>
        /// Lays the elements out three to a column, the way a ribbon group stacks its small tools.
        /// </summary>
        private static void Arrange(Grid grid, params UIElement[] elements)
        {
            // Assumes an empty grid: rows are added only for the first three elements, and a
            // column for every third. Seven elements give three rows and three columns, with
            // element 6 at row 0, column 2. No elements leave the grid unchanged.
            for (var i = 0; i < elements.Length; i++)
            {
                if (i < 3)
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                if (i % 3 == 0)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Element i goes to row i % 3 and column i / 3; for example i = 4 goes to row 1,
                // column 1.
                Grid.SetRow(elements[i], i % 3);
                Grid.SetColumn(elements[i], i / 3);
                grid.Children.Add(elements[i]);
            }
        }

        private void AddTab(RibbonTabItem tab, string header, params RibbonGroup[] groups)
        {
            // The header is set from a localized string here, while the naming loop gives the tab
            // its field name as Name.
            tab.Header = header;
            foreach (var group in groups)
                tab.RibbonGroups.Add(group);
            // Tabs appear in the order AddTab is called: cases, forecast, reports, database, then
            // tools.
            RibbonControl.Tabs.Add(tab);
        }

        /// <summary>
        /// A forecast group holding a segment editor, shown while the selected segment is of the
        /// editor's type.
        /// </summary>
        private static RibbonGroup SegmentGroup(string name, ProjectionSegmentEditorType editorType, UIElement content)
        {
            // The group is named explicitly because it is a local, and its visibility follows the
            // editor type through ShowFor.
            return ShowFor(Fill(new RibbonGroup { Name = name }, content), editorType);
        }

        private static T ShowFor<T>(T element, ProjectionSegmentEditorType editorType) where T : FrameworkElement
        {
            // GraphManager.Editor is read at each call. The converter turns the selected editor
            // type and this editor type's name into the element's visibility.
            Bind(element, VisibilityProperty, GraphManager.Editor, nameof(ForecastEditorViewModel.SelectedSegmentEditorType), BindingMode.OneWay,
                new ForecastEditorVisibilityConverter(), editorType.ToString());
            return element;
        }

        private static ButtonTool ClickTool(string caption, RoutedEventHandler click)
        {
            // The caption is set here, and these tools are not fields, so they keep this caption.
            var tool = new ButtonTool { Caption = caption };
            tool.Click += click;
            return tool;
        }

        private static void Bind(FrameworkElement target, DependencyProperty property, object source, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null)
        {
            // Default mode lets each property use its own default binding mode. A null converter
            // passes the value through unchanged.
            target.SetBinding(property, new Binding(path) { Source = source, Mode = mode, Converter = converter, ConverterParameter = converterParameter });
        }
    }
}
