namespace PRIVARA.Resources.Properties {
    public partial class UIResources {
        
        public static string PHDProductNameAboutDescription {
            get {
                return ResourceManager.GetString("PHDProductNameAboutDescription", resourceCulture);
            }
        }
        
        public static string PHDwinMenuLabel {
            get {
                return ResourceManager.GetString("PHDwinMenuLabel", resourceCulture);
            }
        }
        
        public static string PHDwinRegistration {
            get {
                return ResourceManager.GetString("PHDwinRegistration", resourceCulture);
            }
        }
        
        public static string PickModelButtonText {
            get {
                return ResourceManager.GetString("PickModelButtonText", resourceCulture);
            }
        }
        
        public static string PinProductHeader {
            get {
                return ResourceManager.GetString("PinProductHeader", resourceCulture);
            }
        }
        
        public static string PinProductTooltip {
            get {
                return ResourceManager.GetString("PinProductTooltip", resourceCulture);
            }
        }
        
        public static string PlotMethod_Area {
            get {
                return ResourceManager.GetString("PlotMethod_Area", resourceCulture);
            }
        }
        
        public static string PlotMethod_Line {
            get {
                return ResourceManager.GetString("PlotMethod_Line", resourceCulture);
            }
        }
        
        public static string PlotMethod_Points {
            get {
                return ResourceManager.GetString("PlotMethod_Points", resourceCulture);
            }
        }
        
        public static string PlotMethod_PointsplusBFC {
            get {
                return ResourceManager.GetString("PlotMethod_PointsplusBFC", resourceCulture);
            }
        }
        
        public static string PlotMethod_PointsplusBFL {
            get {
                return ResourceManager.GetString("PlotMethod_PointsplusBFL", resourceCulture);
            }
        }
        
        public static string PlotMethod_PointsplusLine {
            get {
                return ResourceManager.GetString("PlotMethod_PointsplusLine", resourceCulture);
            }
        }
        
        public static string PluggedDateLabelText {
            get {
                return ResourceManager.GetString("PluggedDateLabelText", resourceCulture);
            }
        }
        
        public static string PointSizeEnum_Large {
            get {
                return ResourceManager.GetString("PointSizeEnum_Large", resourceCulture);
            }
        }
        
        public static string PointSizeEnum_Medium {
            get {
                return ResourceManager.GetString("PointSizeEnum_Medium", resourceCulture);
            }
        }
        
        public static string PointSizeEnum_Micro {
            get {
                return ResourceManager.GetString("PointSizeEnum_Micro", resourceCulture);
            }
        }
        
        public static string PointSizeEnum_Small {
            get {
                return ResourceManager.GetString("PointSizeEnum_Small", resourceCulture);
            }
        }
        
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        public static string PortfolioScenario {
            get {
                return ResourceManager.GetString("PortfolioScenario", resourceCulture);
            }
        }
        
        public static string PreferencesTab {
            get {
                return ResourceManager.GetString("PreferencesTab", resourceCulture);
            }
        }
        
        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        public static string PreviousCaseDesc {
            get {
                return ResourceManager.GetString("PreviousCaseDesc", resourceCulture);
            }
        }
        
        public static string Prices {
            get {
                return ResourceManager.GetString("Prices", resourceCulture);
            }
        }
        
        public static string PricesTabText {
            get {
                return ResourceManager.GetString("PricesTabText", resourceCulture);
            }
        }
        
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        public static string PrintActiveGraph {
            get {
                return ResourceManager.GetString("PrintActiveGraph", resourceCulture);
            }
        }
        
        public static string PrintActiveGraphDesc {
            get {
                return ResourceManager.GetString("PrintActiveGraphDesc", resourceCulture);
            }
        }
        
        public static string PrintActiveGraphOptionsDesc {
            get {
                return ResourceManager.GetString("PrintActiveGraphOptionsDesc", resourceCulture);
            }
        }
        
        public static string PrintAllGraphs {
            get {
                return ResourceManager.GetString("PrintAllGraphs", resourceCulture);
            }
        }
        
        public static string PrintAllGraphsDescription {
            get {
                return ResourceManager.GetString("PrintAllGraphsDescription", resourceCulture);
            }
        }
        
        public static string PrintCaseList {
            get {
                return ResourceManager.GetString("PrintCaseList", resourceCulture);
            }
        }
        
        public static string PrintCurrentGraphForAllCases {
            get {
                return ResourceManager.GetString("PrintCurrentGraphForAllCases", resourceCulture);
            }
        }
        
        public static string PrintGraph {
            get {
                return ResourceManager.GetString("PrintGraph", resourceCulture);
            }
        }
        
        public static string PrintGraphDescription {
            get {
                return ResourceManager.GetString("PrintGraphDescription", resourceCulture);
            }
        }
        
        public static string PrintGraphToClipboard {
            get {
                return ResourceManager.GetString("PrintGraphToClipboard", resourceCulture);
            }
        }
        
        public static string PrintGraphToClipboardDescription {
            get {
                return ResourceManager.GetString("PrintGraphToClipboardDescription", resourceCulture);
            }
        }
        
        public static string PrintGraphToFile {
            get {
                return ResourceManager.GetString("PrintGraphToFile", resourceCulture);
            }
        }
        
        public static string PrintGraphToFileDescription {
            get {
                return ResourceManager.GetString("PrintGraphToFileDescription", resourceCulture);
            }
        }
        
        public static string PrivateRadioText {
            get {
                return ResourceManager.GetString("PrivateRadioText", resourceCulture);
            }
        }
        
        public static string PRMS {
            get {
                return ResourceManager.GetString("PRMS", resourceCulture);
            }
        }
        
        public static string Product {
            get {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }
        
        public static string ProductAttributesHeader {
            get {
                return ResourceManager.GetString("ProductAttributesHeader", resourceCulture);
            }
        }
        
        public static string ProductCountLabel {
            get {
                return ResourceManager.GetString("ProductCountLabel", resourceCulture);
            }
        }
        
        public static string ProductDesc {
            get {
                return ResourceManager.GetString("ProductDesc", resourceCulture);
            }
        }
        
        public static string ProductionEditorDuplicateDateError {
            get {
                return ResourceManager.GetString("ProductionEditorDuplicateDateError", resourceCulture);
            }
        }
        
        public static string ProductionEditorErrorHeader {
            get {
                return ResourceManager.GetString("ProductionEditorErrorHeader", resourceCulture);
            }
        }
        
        public static string ProductionEditorSelectWellNumber {
            get {
                return ResourceManager.GetString("ProductionEditorSelectWellNumber", resourceCulture);
            }
        }
        
        public static string ProductionEditorSelectWellNumberOnCopy {
            get {
                return ResourceManager.GetString("ProductionEditorSelectWellNumberOnCopy", resourceCulture);
            }
        }
        
        public static string ProductionEditorSelectWellNumbersPrompt {
            get {
                return ResourceManager.GetString("ProductionEditorSelectWellNumbersPrompt", resourceCulture);
            }
        }
        
        public static string ProductionEditorWellNumbers {
            get {
                return ResourceManager.GetString("ProductionEditorWellNumbers", resourceCulture);
            }
        }
        
        public static string ProductionTestsTabText {
            get {
                return ResourceManager.GetString("ProductionTestsTabText", resourceCulture);
            }
        }
        
        public static string ProductionTypeLabelText {
            get {
                return ResourceManager.GetString("ProductionTypeLabelText", resourceCulture);
            }
        }
        
        public static string ProductLicenseLabelText {
            get {
                return ResourceManager.GetString("ProductLicenseLabelText", resourceCulture);
            }
        }
        
        public static string Products {
            get {
                return ResourceManager.GetString("Products", resourceCulture);
            }
        }
        
        public static string ProductsAndProjectionsLabel {
            get {
                return ResourceManager.GetString("ProductsAndProjectionsLabel", resourceCulture);
            }
        }
        
        public static string ProductsCountLabel {
            get {
                return ResourceManager.GetString("ProductsCountLabel", resourceCulture);
            }
        }
        
        public static string ProductsDesc {
            get {
                return ResourceManager.GetString("ProductsDesc", resourceCulture);
            }
        }
        
        public static string ProductsDialogTitle {
            get {
                return ResourceManager.GetString("ProductsDialogTitle", resourceCulture);
            }
        }
        
        public static string ProgramDescriptionText {
            get {
                return ResourceManager.GetString("ProgramDescriptionText", resourceCulture);
            }
        }
        
        public static string ProjectDeleteConfirmation {
            get {
                return ResourceManager.GetString("ProjectDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string ProjectDeleteConfirmationText {
            get {
                return ResourceManager.GetString("ProjectDeleteConfirmationText", resourceCulture);
            }
        }
        
        public static string ProjectDragCasesMessage {
            get {
                return ResourceManager.GetString("ProjectDragCasesMessage", resourceCulture);
            }
        }
        
        public static string Projection {
            get {
                return ResourceManager.GetString("Projection", resourceCulture);
            }
        }
        
        public static string Projections {
            get {
                return ResourceManager.GetString("Projections", resourceCulture);
            }
        }
        
        public static string ProjectionsLabel {
            get {
                return ResourceManager.GetString("ProjectionsLabel", resourceCulture);
            }
        }
        
        public static string ProjectionsOverlap {
            get {
                return ResourceManager.GetString("ProjectionsOverlap", resourceCulture);
            }
        }
        
        public static string ProjectionsViewShowHide {
            get {
                return ResourceManager.GetString("ProjectionsViewShowHide", resourceCulture);
            }
        }
        
        public static string ProjectionsViewShowHideDescription {
            get {
                return ResourceManager.GetString("ProjectionsViewShowHideDescription", resourceCulture);
            }
        }
        
        public static string ProjectionUnitButtonText {
            get {
                return ResourceManager.GetString("ProjectionUnitButtonText", resourceCulture);
            }
        }
        
        public static string ProjectionUnitTooltip {
            get {
                return ResourceManager.GetString("ProjectionUnitTooltip", resourceCulture);
            }
        }
        
        public static string ProjectLinkSelectedCases {
            get {
                return ResourceManager.GetString("ProjectLinkSelectedCases", resourceCulture);
            }
        }
        
        public static string ProjectLinkSelectedCasesDesc {
            get {
                return ResourceManager.GetString("ProjectLinkSelectedCasesDesc", resourceCulture);
            }
        }
        
        public static string ProjectManagerAddChildCasesPrompt {
            get {
                return ResourceManager.GetString("ProjectManagerAddChildCasesPrompt", resourceCulture);
            }
        }
        
        public static string ProjectManagerAddChildCasesPromptTitle {
            get {
                return ResourceManager.GetString("ProjectManagerAddChildCasesPromptTitle", resourceCulture);
            }
        }
        
        public static string ProjectManagerCannotAddDuplicateCasesError {
            get {
                return ResourceManager.GetString("ProjectManagerCannotAddDuplicateCasesError", resourceCulture);
            }
        }
        
        public static string ProjectManagerCaseAlreadyAddedError {
            get {
                return ResourceManager.GetString("ProjectManagerCaseAlreadyAddedError", resourceCulture);
            }
        }
        
        public static string ProjectManagerCasesAlreadyAddedError {
            get {
                return ResourceManager.GetString("ProjectManagerCasesAlreadyAddedError", resourceCulture);
            }
        }
        
        public static string ProjectManagerMultipleCasesPerScenarioMessage {
            get {
                return ResourceManager.GetString("ProjectManagerMultipleCasesPerScenarioMessage", resourceCulture);
            }
        }
        
        public static string ProjectManagerNewProjectName {
            get {
                return ResourceManager.GetString("ProjectManagerNewProjectName", resourceCulture);
            }
        }
        
        public static string ProjectManagerNumberOfCasesAlreadyAddedError {
            get {
                return ResourceManager.GetString("ProjectManagerNumberOfCasesAlreadyAddedError", resourceCulture);
            }
        }
        
        public static string ProjectManagerOneCasePerScenarioMessage {
            get {
                return ResourceManager.GetString("ProjectManagerOneCasePerScenarioMessage", resourceCulture);
            }
        }
        
        public static string ProjectManagerSaveChangesPrompt {
            get {
                return ResourceManager.GetString("ProjectManagerSaveChangesPrompt", resourceCulture);
            }
        }
        
        public static string ProjectManagerSaveChangesTitle {
            get {
                return ResourceManager.GetString("ProjectManagerSaveChangesTitle", resourceCulture);
            }
        }
        
        public static string ProjectManagerWillNotAddCaseMessage {
            get {
                return ResourceManager.GetString("ProjectManagerWillNotAddCaseMessage", resourceCulture);
            }
        }
        
        public static string ProjectManagerWillNotAddCasesMessage {
            get {
                return ResourceManager.GetString("ProjectManagerWillNotAddCasesMessage", resourceCulture);
            }
        }
        
        public static string ProjectsAddSeriesTooltip {
            get {
                return ResourceManager.GetString("ProjectsAddSeriesTooltip", resourceCulture);
            }
        }
        
        public static string ProjectsAddTooltip {
            get {
                return ResourceManager.GetString("ProjectsAddTooltip", resourceCulture);
            }
        }
        
        public static string ProjectsAllProjects {
            get {
                return ResourceManager.GetString("ProjectsAllProjects", resourceCulture);
            }
        }
        
        public static string ProjectsCaseSaveConfirmation {
            get {
                return ResourceManager.GetString("ProjectsCaseSaveConfirmation", resourceCulture);
            }
        }
        
        public static string ProjectScenarioIsLinkedMessage {
            get {
                return ResourceManager.GetString("ProjectScenarioIsLinkedMessage", resourceCulture);
            }
        }
        
        public static string ProjectsLinkAllCases {
            get {
                return ResourceManager.GetString("ProjectsLinkAllCases", resourceCulture);
            }
        }
        
        public static string ProjectsLinkAllCasesDesc {
            get {
                return ResourceManager.GetString("ProjectsLinkAllCasesDesc", resourceCulture);
            }
        }
        
        public static string ProjectsUnlinkAllCases {
            get {
                return ResourceManager.GetString("ProjectsUnlinkAllCases", resourceCulture);
            }
        }
        
        public static string ProjectsUnlinkAllCasesDesc {
            get {
                return ResourceManager.GetString("ProjectsUnlinkAllCasesDesc", resourceCulture);
            }
        }
        
        public static string ProjectUnlinkSelectedCases {
            get {
                return ResourceManager.GetString("ProjectUnlinkSelectedCases", resourceCulture);
            }
        }
        
        public static string ProjectUnlinkSelectedCasesDesc {
            get {
                return ResourceManager.GetString("ProjectUnlinkSelectedCasesDesc", resourceCulture);
            }
        }
        
        public static string ProjHistPrecedence {
            get {
                return ResourceManager.GetString("ProjHistPrecedence", resourceCulture);
            }
        }
        
        public static string ProjHistPrecedenceToolTip {
            get {
                return ResourceManager.GetString("ProjHistPrecedenceToolTip", resourceCulture);
            }
        }
        
        public static string ProjScenAbbr {
            get {
                return ResourceManager.GetString("ProjScenAbbr", resourceCulture);
            }
        }
        
        public static string ProjScenAddFailed {
            get {
                return ResourceManager.GetString("ProjScenAddFailed", resourceCulture);
            }
        }
        
        public static string ProjScenDeleteFailed {
            get {
                return ResourceManager.GetString("ProjScenDeleteFailed", resourceCulture);
            }
        }
        
        public static string ProjScenLoadFailed {
            get {
                return ResourceManager.GetString("ProjScenLoadFailed", resourceCulture);
            }
        }
        
        public static string ProjScenMainHeader {
            get {
                return ResourceManager.GetString("ProjScenMainHeader", resourceCulture);
            }
        }
        
        public static string ProjScenNewProject {
            get {
                return ResourceManager.GetString("ProjScenNewProject", resourceCulture);
            }
        }
        
        public static string ProjScenTitle {
            get {
                return ResourceManager.GetString("ProjScenTitle", resourceCulture);
            }
        }
        
        public static string ProjScenUpdateFailed {
            get {
                return ResourceManager.GetString("ProjScenUpdateFailed", resourceCulture);
            }
        }
        
        public static string Prospects {
            get {
                return ResourceManager.GetString("Prospects", resourceCulture);
            }
        }
        
        public static string ProspectsWindowTitle {
            get {
                return ResourceManager.GetString("ProspectsWindowTitle", resourceCulture);
            }
        }
        
        public static string PublishedRadioText {
            get {
                return ResourceManager.GetString("PublishedRadioText", resourceCulture);
            }
        }
        
        public static string PWDesc {
            get {
                return ResourceManager.GetString("PWDesc", resourceCulture);
            }
        }
        
        public static string PWLabel {
            get {
                return ResourceManager.GetString("PWLabel", resourceCulture);
            }
        }
        
        public static string QActDesc {
            get {
                return ResourceManager.GetString("QActDesc", resourceCulture);
            }
        }
        
        public static string QActEntryBoxDesc {
            get {
                return ResourceManager.GetString("QActEntryBoxDesc", resourceCulture);
            }
        }
        
        public static string QActLabel {
            get {
                return ResourceManager.GetString("QActLabel", resourceCulture);
            }
        }
        
        public static string QfDescription {
            get {
                return ResourceManager.GetString("QfDescription", resourceCulture);
            }
        }
        
        public static string QfLabel {
            get {
                return ResourceManager.GetString("QfLabel", resourceCulture);
            }
        }
        
        public static string QiDescription {
            get {
                return ResourceManager.GetString("QiDescription", resourceCulture);
            }
        }
        
        public static string QiLabel {
            get {
                return ResourceManager.GetString("QiLabel", resourceCulture);
            }
        }
        
        public static string QPrjBoxDesc {
            get {
                return ResourceManager.GetString("QPrjBoxDesc", resourceCulture);
            }
        }
        
        public static string QPrjDesc {
            get {
                return ResourceManager.GetString("QPrjDesc", resourceCulture);
            }
        }
        
        public static string QPrjLabel {
            get {
                return ResourceManager.GetString("QPrjLabel", resourceCulture);
            }
        }
        
        public static string Qualifiedcasedata {
            get {
                return ResourceManager.GetString("Qualifiedcasedata", resourceCulture);
            }
        }
        
        public static string QualifieroDeleteConfirmation {
            get {
                return ResourceManager.GetString("QualifieroDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string Qualifiers {
            get {
                return ResourceManager.GetString("Qualifiers", resourceCulture);
            }
        }
        
        public static string QualifiersDesc {
            get {
                return ResourceManager.GetString("QualifiersDesc", resourceCulture);
            }
        }
        
        public static string RecentPortfolios {
            get {
                return ResourceManager.GetString("RecentPortfolios", resourceCulture);
            }
        }
        
        public static string Recompletion {
            get {
                return ResourceManager.GetString("Recompletion", resourceCulture);
            }
        }
        
        public static string Recompletions {
            get {
                return ResourceManager.GetString("Recompletions", resourceCulture);
            }
        }
        
        public static string RecompletionsCasesLabel {
            get {
                return ResourceManager.GetString("RecompletionsCasesLabel", resourceCulture);
            }
        }
        
        public static string RecompletionsDeleteAllCasesConfirmation {
            get {
                return ResourceManager.GetString("RecompletionsDeleteAllCasesConfirmation", resourceCulture);
            }
        }
        
        public static string RecompletionsDeleteBranchConfirmation {
            get {
                return ResourceManager.GetString("RecompletionsDeleteBranchConfirmation", resourceCulture);
            }
        }
        
        public static string RecompletionsDeleteChildCaseConfirmation {
            get {
                return ResourceManager.GetString("RecompletionsDeleteChildCaseConfirmation", resourceCulture);
            }
        }
        
        public static string RecompletionsEmptyCasesLabel {
            get {
                return ResourceManager.GetString("RecompletionsEmptyCasesLabel", resourceCulture);
            }
        }
        
        public static string RecompletionsOffsetDaysLabel {
            get {
                return ResourceManager.GetString("RecompletionsOffsetDaysLabel", resourceCulture);
            }
        }
        
        public static string RecompletionsReadOnlyMessage {
            get {
                return ResourceManager.GetString("RecompletionsReadOnlyMessage", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string RefreshDesc {
            get {
                return ResourceManager.GetString("RefreshDesc", resourceCulture);
            }
        }
        
        public static string Registration {
            get {
                return ResourceManager.GetString("Registration", resourceCulture);
            }
        }
        
        public static string RegistrationFormDeleteLicenseConfirm {
            get {
                return ResourceManager.GetString("RegistrationFormDeleteLicenseConfirm", resourceCulture);
            }
        }
        
        public static string RegistrationFormDeleteLicenseConfirmTitle {
            get {
                return ResourceManager.GetString("RegistrationFormDeleteLicenseConfirmTitle", resourceCulture);
            }
        }
        
        public static string RegistrationHeader {
            get {
                return ResourceManager.GetString("RegistrationHeader", resourceCulture);
            }
        }
        
        public static string RegressionEquation1 {
            get {
                return ResourceManager.GetString("RegressionEquation1", resourceCulture);
            }
        }
        
        public static string RegressionEquation2 {
            get {
                return ResourceManager.GetString("RegressionEquation2", resourceCulture);
            }
        }
        
        public static string RegressionEquation3 {
            get {
                return ResourceManager.GetString("RegressionEquation3", resourceCulture);
            }
        }
        
        public static string RegressionEquation4 {
            get {
                return ResourceManager.GetString("RegressionEquation4", resourceCulture);
            }
        }
        
        public static string RegressionEquation5 {
            get {
                return ResourceManager.GetString("RegressionEquation5", resourceCulture);
            }
        }
        
        public static string RegressionEquation6 {
            get {
                return ResourceManager.GetString("RegressionEquation6", resourceCulture);
            }
        }
        
        public static string RemainingLabel {
            get {
                return ResourceManager.GetString("RemainingLabel", resourceCulture);
            }
        }
        
        public static string RemButtonDesc {
            get {
                return ResourceManager.GetString("RemButtonDesc", resourceCulture);
            }
        }
        
        public static string RemLabelDesc {
            get {
                return ResourceManager.GetString("RemLabelDesc", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveAttributeToolTip {
            get {
                return ResourceManager.GetString("RemoveAttributeToolTip", resourceCulture);
            }
        }
        
        public static string RemoveFormulaToolTip {
            get {
                return ResourceManager.GetString("RemoveFormulaToolTip", resourceCulture);
            }
        }
        
        public static string RemoveProductToolTip {
            get {
                return ResourceManager.GetString("RemoveProductToolTip", resourceCulture);
            }
        }
        
        public static string RemoveQualifierToolTip {
            get {
                return ResourceManager.GetString("RemoveQualifierToolTip", resourceCulture);
            }
        }
        
        public static string RemoveSegmentToolTip {
            get {
                return ResourceManager.GetString("RemoveSegmentToolTip", resourceCulture);
            }
        }
        
        public static string RemoveStaticVariableToolTip {
            get {
                return ResourceManager.GetString("RemoveStaticVariableToolTip", resourceCulture);
            }
        }
        
        public static string RemoveSubtotalToolTip {
            get {
                return ResourceManager.GetString("RemoveSubtotalToolTip", resourceCulture);
            }
        }
        
        public static string RemoveTemplateDesc {
            get {
                return ResourceManager.GetString("RemoveTemplateDesc", resourceCulture);
            }
        }
        
        public static string RenameGraphTitle {
            get {
                return ResourceManager.GetString("RenameGraphTitle", resourceCulture);
            }
        }
        
        public static string ReportCategoryLabelText {
            get {
                return ResourceManager.GetString("ReportCategoryLabelText", resourceCulture);
            }
        }
        
        public static string ReportContent {
            get {
                return ResourceManager.GetString("ReportContent", resourceCulture);
            }
        }
        
        public static string ReportDate {
            get {
                return ResourceManager.GetString("ReportDate", resourceCulture);
            }
        }
        
        public static string ReportDateText {
            get {
                return ResourceManager.GetString("ReportDateText", resourceCulture);
            }
        }
        
        public static string ReportDefinitionAddGraphDescription {
            get {
                return ResourceManager.GetString("ReportDefinitionAddGraphDescription", resourceCulture);
            }
        }
        
        public static string ReportDefinitionAddGraphsLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionAddGraphsLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionAddTitle {
            get {
                return ResourceManager.GetString("ReportDefinitionAddTitle", resourceCulture);
            }
        }
        
        public static string ReportDefinitionCancelLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionCancelLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionCategoryEmptyError {
            get {
                return ResourceManager.GetString("ReportDefinitionCategoryEmptyError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionCategoryLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionCategoryLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionDefaultTitle {
            get {
                return ResourceManager.GetString("ReportDefinitionDefaultTitle", resourceCulture);
            }
        }
        
        public static string ReportDefinitionDeleteLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionDeleteLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionDevExpressTypeError {
            get {
                return ResourceManager.GetString("ReportDefinitionDevExpressTypeError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionEconomicsGroupLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionEconomicsGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionEconomicsLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionEconomicsLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionEditTitle {
            get {
                return ResourceManager.GetString("ReportDefinitionEditTitle", resourceCulture);
            }
        }
        
        public static string ReportDefinitionExportError {
            get {
                return ResourceManager.GetString("ReportDefinitionExportError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionExportLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionExportLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionFeaturesLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionFeaturesLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionFileLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionFileLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionImportError {
            get {
                return ResourceManager.GetString("ReportDefinitionImportError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionImportLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionImportLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionImportWarning {
            get {
                return ResourceManager.GetString("ReportDefinitionImportWarning", resourceCulture);
            }
        }
        
        public static string ReportDefinitionInvalidMonthError {
            get {
                return ResourceManager.GetString("ReportDefinitionInvalidMonthError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionInvalidYearError {
            get {
                return ResourceManager.GetString("ReportDefinitionInvalidYearError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionLoadingError {
            get {
                return ResourceManager.GetString("ReportDefinitionLoadingError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionMonthLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionMonthLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionNameEmptyError {
            get {
                return ResourceManager.GetString("ReportDefinitionNameEmptyError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionNameExistsError {
            get {
                return ResourceManager.GetString("ReportDefinitionNameExistsError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionNameLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionNameLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionsAllDefinitionsLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionsAllDefinitionsLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionSaveError {
            get {
                return ResourceManager.GetString("ReportDefinitionSaveError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionSaveFileLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionSaveFileLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionSaveLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionSaveLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionShowGraphs {
            get {
                return ResourceManager.GetString("ReportDefinitionShowGraphs", resourceCulture);
            }
        }
        
        public static string ReportDefinitionTablesButtonLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionTablesButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionTablesLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionTablesLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionTypeDevExpress {
            get {
                return ResourceManager.GetString("ReportDefinitionTypeDevExpress", resourceCulture);
            }
        }
        
        public static string ReportDefinitionTypeLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionTypeLabel", resourceCulture);
            }
        }
        
        public static string ReportDefinitionXmlEmptyError {
            get {
                return ResourceManager.GetString("ReportDefinitionXmlEmptyError", resourceCulture);
            }
        }
        
        public static string ReportDefinitionYearsLabel {
            get {
                return ResourceManager.GetString("ReportDefinitionYearsLabel", resourceCulture);
            }
        }
        
        public static string ReportDescriptionDialogLabel {
            get {
                return ResourceManager.GetString("ReportDescriptionDialogLabel", resourceCulture);
            }
        }
        
        public static string ReportDescriptionDialogTitle {
            get {
                return ResourceManager.GetString("ReportDescriptionDialogTitle", resourceCulture);
            }
        }
        
        public static string ReportGroupCaseCountCaseLabel {
            get {
                return ResourceManager.GetString("ReportGroupCaseCountCaseLabel", resourceCulture);
            }
        }
        
        public static string ReportGroupDeleteCaseConfirmation {
            get {
                return ResourceManager.GetString("ReportGroupDeleteCaseConfirmation", resourceCulture);
            }
        }
        
        public static string ReportGroupDeleteCasesConfirmation {
            get {
                return ResourceManager.GetString("ReportGroupDeleteCasesConfirmation", resourceCulture);
            }
        }
        
        public static string ReportGroupDeleteGroupConfirmation {
            get {
                return ResourceManager.GetString("ReportGroupDeleteGroupConfirmation", resourceCulture);
            }
        }
        
        public static string ReportGroups {
            get {
                return ResourceManager.GetString("ReportGroups", resourceCulture);
            }
        }
        
        public static string ReportGroupsGroupNameEmptyError {
            get {
                return ResourceManager.GetString("ReportGroupsGroupNameEmptyError", resourceCulture);
            }
        }
        
        public static string ReportGroupsGroupNameExistsError {
            get {
                return ResourceManager.GetString("ReportGroupsGroupNameExistsError", resourceCulture);
            }
        }
        
        public static string ReportGroupsReportGroupNameInvalidError {
            get {
                return ResourceManager.GetString("ReportGroupsReportGroupNameInvalidError", resourceCulture);
            }
        }
        
        public static string ReportManagerControlIdLabel {
            get {
                return ResourceManager.GetString("ReportManagerControlIdLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerDatabaseLabel {
            get {
                return ResourceManager.GetString("ReportManagerDatabaseLabel", resourceCulture);
            }
        }
    }
}
