namespace PRIVARA.Resources.Properties
{
    
    public partial class UIResources {
        
        public static string IncrementalsDeleteAllCasesConfirmation {
            get {
                return ResourceManager.GetString("IncrementalsDeleteAllCasesConfirmation", resourceCulture);
            }
        }
        
        public static string IncrementalsDeleteBranchConfirmation {
            get {
                return ResourceManager.GetString("IncrementalsDeleteBranchConfirmation", resourceCulture);
            }
        }
        
        public static string IncrementalsDeleteChildCaseConfirmation {
            get {
                return ResourceManager.GetString("IncrementalsDeleteChildCaseConfirmation", resourceCulture);
            }
        }
        
        public static string IncrementalsLinkOptionsLabel {
            get {
                return ResourceManager.GetString("IncrementalsLinkOptionsLabel", resourceCulture);
            }
        }
        
        public static string IncrementalsMultipleCaseSelectionLabel {
            get {
                return ResourceManager.GetString("IncrementalsMultipleCaseSelectionLabel", resourceCulture);
            }
        }
        
        public static string IncrementalsReadOnlyMessage {
            get {
                return ResourceManager.GetString("IncrementalsReadOnlyMessage", resourceCulture);
            }
        }
        
        public static string IncrementalsSelectCaseLabel {
            get {
                return ResourceManager.GetString("IncrementalsSelectCaseLabel", resourceCulture);
            }
        }
        
        public static string IncrementYAxisLogCycles {
            get {
                return ResourceManager.GetString("IncrementYAxisLogCycles", resourceCulture);
            }
        }
        
        public static string IncrementYAxisLogCyclesDesc {
            get {
                return ResourceManager.GetString("IncrementYAxisLogCyclesDesc", resourceCulture);
            }
        }
        
        public static string IndicatorSourceText {
            get {
                return ResourceManager.GetString("IndicatorSourceText", resourceCulture);
            }
        }
        
        public static string InheritedRiskText {
            get {
                return ResourceManager.GetString("InheritedRiskText", resourceCulture);
            }
        }
        
        public static string InitialValueLabelText {
            get {
                return ResourceManager.GetString("InitialValueLabelText", resourceCulture);
            }
        }
        
        public static string InPhaseText {
            get {
                return ResourceManager.GetString("InPhaseText", resourceCulture);
            }
        }
        
        public static string InsertButtonText {
            get {
                return ResourceManager.GetString("InsertButtonText", resourceCulture);
            }
        }
        
        public static string InsertCopiedCells {
            get {
                return ResourceManager.GetString("InsertCopiedCells", resourceCulture);
            }
        }
        
        public static string InsertCopiedCellsAbove {
            get {
                return ResourceManager.GetString("InsertCopiedCellsAbove", resourceCulture);
            }
        }
        
        public static string InsertCopiedCellsBelow {
            get {
                return ResourceManager.GetString("InsertCopiedCellsBelow", resourceCulture);
            }
        }
        
        public static string InServiceLabelText {
            get {
                return ResourceManager.GetString("InServiceLabelText", resourceCulture);
            }
        }
        
        public static string InServiceToolTipText {
            get {
                return ResourceManager.GetString("InServiceToolTipText", resourceCulture);
            }
        }
        
        public static string InTangibleValueLabelText {
            get {
                return ResourceManager.GetString("InTangibleValueLabelText", resourceCulture);
            }
        }
        
        public static string IntegrationDescription {
            get {
                return ResourceManager.GetString("IntegrationDescription", resourceCulture);
            }
        }
        
        public static string InvertSelection {
            get {
                return ResourceManager.GetString("InvertSelection", resourceCulture);
            }
        }
        
        public static string InvertSelectionDesc {
            get {
                return ResourceManager.GetString("InvertSelectionDesc", resourceCulture);
            }
        }
        
        public static string InvestmentAmountText {
            get {
                return ResourceManager.GetString("InvestmentAmountText", resourceCulture);
            }
        }
        
        public static string InvestmentDateText {
            get {
                return ResourceManager.GetString("InvestmentDateText", resourceCulture);
            }
        }
        
        public static string InvestmentDeleteConfirmation {
            get {
                return ResourceManager.GetString("InvestmentDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string InvestmentDepreciationCategoryLabelText {
            get {
                return ResourceManager.GetString("InvestmentDepreciationCategoryLabelText", resourceCulture);
            }
        }
        
        public static string InvestmentDescriptionLabelText {
            get {
                return ResourceManager.GetString("InvestmentDescriptionLabelText", resourceCulture);
            }
        }
        
        public static string InvestmentEditorDuplicateDescriptionErrorMessage {
            get {
                return ResourceManager.GetString("InvestmentEditorDuplicateDescriptionErrorMessage", resourceCulture);
            }
        }
        
        public static string InvestmentEditorEmptyDescriptionErrorMessage {
            get {
                return ResourceManager.GetString("InvestmentEditorEmptyDescriptionErrorMessage", resourceCulture);
            }
        }
        
        public static string InvestmentEditorText {
            get {
                return ResourceManager.GetString("InvestmentEditorText", resourceCulture);
            }
        }
        
        public static string InvestmentLandscapeEditorEmptyInvestmentsLabel {
            get {
                return ResourceManager.GetString("InvestmentLandscapeEditorEmptyInvestmentsLabel", resourceCulture);
            }
        }
        
        public static string InvestmentLandscapeEditorText {
            get {
                return ResourceManager.GetString("InvestmentLandscapeEditorText", resourceCulture);
            }
        }
        
        public static string InvestmentMultiplierLabelText {
            get {
                return ResourceManager.GetString("InvestmentMultiplierLabelText", resourceCulture);
            }
        }
        
        public static string Investments {
            get {
                return ResourceManager.GetString("Investments", resourceCulture);
            }
        }
        
        public static string InvestmentsCategoryLabel {
            get {
                return ResourceManager.GetString("InvestmentsCategoryLabel", resourceCulture);
            }
        }
        
        public static string InvestmentsEditorAbove {
            get {
                return ResourceManager.GetString("InvestmentsEditorAbove", resourceCulture);
            }
        }
        
        public static string InvestmentsEditorBelow {
            get {
                return ResourceManager.GetString("InvestmentsEditorBelow", resourceCulture);
            }
        }
        
        public static string InvestmentsLabel {
            get {
                return ResourceManager.GetString("InvestmentsLabel", resourceCulture);
            }
        }
        
        public static string InvestmentsLinkDateLabel {
            get {
                return ResourceManager.GetString("InvestmentsLinkDateLabel", resourceCulture);
            }
        }
        
        public static string InvestmentsTabText {
            get {
                return ResourceManager.GetString("InvestmentsTabText", resourceCulture);
            }
        }
        
        public static string InvMultiplierLabelText {
            get {
                return ResourceManager.GetString("InvMultiplierLabelText", resourceCulture);
            }
        }
        
        public static string KBElevationLabelText {
            get {
                return ResourceManager.GetString("KBElevationLabelText", resourceCulture);
            }
        }
        
        public static string KeyOptionsActiveGraphDesc {
            get {
                return ResourceManager.GetString("KeyOptionsActiveGraphDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsAddCase {
            get {
                return ResourceManager.GetString("KeyOptionsAddCase", resourceCulture);
            }
        }
        
        public static string KeyOptionsBookmarkCase {
            get {
                return ResourceManager.GetString("KeyOptionsBookmarkCase", resourceCulture);
            }
        }
        
        public static string KeyOptionsBookmarkCaseDesc {
            get {
                return ResourceManager.GetString("KeyOptionsBookmarkCaseDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseCancelDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCaseCancelDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseNext {
            get {
                return ResourceManager.GetString("KeyOptionsCaseNext", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseNextDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCaseNextDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCasePrevious {
            get {
                return ResourceManager.GetString("KeyOptionsCasePrevious", resourceCulture);
            }
        }
        
        public static string KeyOptionsCasePreviousDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCasePreviousDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseSaveDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCaseSaveDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseSaveNext {
            get {
                return ResourceManager.GetString("KeyOptionsCaseSaveNext", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseSaveNextDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCaseSaveNextDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseSavePrevious {
            get {
                return ResourceManager.GetString("KeyOptionsCaseSavePrevious", resourceCulture);
            }
        }
        
        public static string KeyOptionsCaseSavePreviousDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCaseSavePreviousDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsCasesRefresh {
            get {
                return ResourceManager.GetString("KeyOptionsCasesRefresh", resourceCulture);
            }
        }
        
        public static string KeyOptionsCasesRefreshDesc {
            get {
                return ResourceManager.GetString("KeyOptionsCasesRefreshDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsClearHotKey {
            get {
                return ResourceManager.GetString("KeyOptionsClearHotKey", resourceCulture);
            }
        }
        
        public static string KeyOptionsClearKeyTip {
            get {
                return ResourceManager.GetString("KeyOptionsClearKeyTip", resourceCulture);
            }
        }
        
        public static string KeyOptionsComma {
            get {
                return ResourceManager.GetString("KeyOptionsComma", resourceCulture);
            }
        }
        
        public static string KeyOptionsControlKey {
            get {
                return ResourceManager.GetString("KeyOptionsControlKey", resourceCulture);
            }
        }
        
        public static string KeyOptionsCustom {
            get {
                return ResourceManager.GetString("KeyOptionsCustom", resourceCulture);
            }
        }
        
        public static string KeyOptionsDefault {
            get {
                return ResourceManager.GetString("KeyOptionsDefault", resourceCulture);
            }
        }
        
        public static string KeyOptionsDelete {
            get {
                return ResourceManager.GetString("KeyOptionsDelete", resourceCulture);
            }
        }
        
        public static string KeyOptionsDeleteCaseDesc {
            get {
                return ResourceManager.GetString("KeyOptionsDeleteCaseDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsDown {
            get {
                return ResourceManager.GetString("KeyOptionsDown", resourceCulture);
            }
        }
        
        public static string KeyOptionsDuplicateHotKey {
            get {
                return ResourceManager.GetString("KeyOptionsDuplicateHotKey", resourceCulture);
            }
        }
        
        public static string KeyOptionsDuplicateKeyTip {
            get {
                return ResourceManager.GetString("KeyOptionsDuplicateKeyTip", resourceCulture);
            }
        }
        
        public static string KeyOptionsEnd {
            get {
                return ResourceManager.GetString("KeyOptionsEnd", resourceCulture);
            }
        }
        
        public static string KeyOptionsFilters {
            get {
                return ResourceManager.GetString("KeyOptionsFilters", resourceCulture);
            }
        }
        
        public static string KeyOptionsFiltersDesc {
            get {
                return ResourceManager.GetString("KeyOptionsFiltersDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsFiltersTitleDesc {
            get {
                return ResourceManager.GetString("KeyOptionsFiltersTitleDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsFind {
            get {
                return ResourceManager.GetString("KeyOptionsFind", resourceCulture);
            }
        }
        
        public static string KeyOptionsFindDesc {
            get {
                return ResourceManager.GetString("KeyOptionsFindDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsForecastDesc {
            get {
                return ResourceManager.GetString("KeyOptionsForecastDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraph {
            get {
                return ResourceManager.GetString("KeyOptionsGraph", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraphNote {
            get {
                return ResourceManager.GetString("KeyOptionsGraphNote", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraphNoteDesc {
            get {
                return ResourceManager.GetString("KeyOptionsGraphNoteDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraphProperties {
            get {
                return ResourceManager.GetString("KeyOptionsGraphProperties", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraphPropertiesDesc {
            get {
                return ResourceManager.GetString("KeyOptionsGraphPropertiesDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraphSegments {
            get {
                return ResourceManager.GetString("KeyOptionsGraphSegments", resourceCulture);
            }
        }
        
        public static string KeyOptionsGraphSegmentsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsGraphSegmentsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsHelpDesc {
            get {
                return ResourceManager.GetString("KeyOptionsHelpDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsHome {
            get {
                return ResourceManager.GetString("KeyOptionsHome", resourceCulture);
            }
        }
        
        public static string KeyOptionsHotKeyAction {
            get {
                return ResourceManager.GetString("KeyOptionsHotKeyAction", resourceCulture);
            }
        }
        
        public static string KeyOptionsHotKeyErrors {
            get {
                return ResourceManager.GetString("KeyOptionsHotKeyErrors", resourceCulture);
            }
        }
        
        public static string KeyOptionsHotKeys {
            get {
                return ResourceManager.GetString("KeyOptionsHotKeys", resourceCulture);
            }
        }
        
        public static string KeyOptionsInsert {
            get {
                return ResourceManager.GetString("KeyOptionsInsert", resourceCulture);
            }
        }
        
        public static string KeyOptionsKeyTipErrors {
            get {
                return ResourceManager.GetString("KeyOptionsKeyTipErrors", resourceCulture);
            }
        }
        
        public static string KeyOptionsKeyTips {
            get {
                return ResourceManager.GetString("KeyOptionsKeyTips", resourceCulture);
            }
        }
        
        public static string KeyOptionsKeyTipTarget {
            get {
                return ResourceManager.GetString("KeyOptionsKeyTipTarget", resourceCulture);
            }
        }
        
        public static string KeyOptionsLeft {
            get {
                return ResourceManager.GetString("KeyOptionsLeft", resourceCulture);
            }
        }
        
        public static string KeyOptionsLinkToMajorPhase {
            get {
                return ResourceManager.GetString("KeyOptionsLinkToMajorPhase", resourceCulture);
            }
        }
        
        public static string KeyOptionsLinkToMajorPhaseDesc {
            get {
                return ResourceManager.GetString("KeyOptionsLinkToMajorPhaseDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsLockEndDate {
            get {
                return ResourceManager.GetString("KeyOptionsLockEndDate", resourceCulture);
            }
        }
        
        public static string KeyOptionsLockEndDateDesc {
            get {
                return ResourceManager.GetString("KeyOptionsLockEndDateDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsMaximizeForm {
            get {
                return ResourceManager.GetString("KeyOptionsMaximizeForm", resourceCulture);
            }
        }
        
        public static string KeyOptionsMaximizeFormDesc {
            get {
                return ResourceManager.GetString("KeyOptionsMaximizeFormDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsMinus {
            get {
                return ResourceManager.GetString("KeyOptionsMinus", resourceCulture);
            }
        }
        
        public static string KeyOptionsNextBookmarkedCase {
            get {
                return ResourceManager.GetString("KeyOptionsNextBookmarkedCase", resourceCulture);
            }
        }
        
        public static string KeyOptionsNextBookmarkedCaseDesc {
            get {
                return ResourceManager.GetString("KeyOptionsNextBookmarkedCaseDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenAddProjectionSegment {
            get {
                return ResourceManager.GetString("KeyOptionsOpenAddProjectionSegment", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenAddProjectionSegmentDesc {
            get {
                return ResourceManager.GetString("KeyOptionsOpenAddProjectionSegmentDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenOptionsDialog {
            get {
                return ResourceManager.GetString("KeyOptionsOpenOptionsDialog", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenOptionsDialogDesc {
            get {
                return ResourceManager.GetString("KeyOptionsOpenOptionsDialogDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenReportGroups {
            get {
                return ResourceManager.GetString("KeyOptionsOpenReportGroups", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenReportGroupsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsOpenReportGroupsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenReports {
            get {
                return ResourceManager.GetString("KeyOptionsOpenReports", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenReportsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsOpenReportsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenSelectedSegment {
            get {
                return ResourceManager.GetString("KeyOptionsOpenSelectedSegment", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenSelectedSegmentDesc {
            get {
                return ResourceManager.GetString("KeyOptionsOpenSelectedSegmentDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenSelectedSegmentType {
            get {
                return ResourceManager.GetString("KeyOptionsOpenSelectedSegmentType", resourceCulture);
            }
        }
        
        public static string KeyOptionsOpenSelectedSegmentTypeDesc {
            get {
                return ResourceManager.GetString("KeyOptionsOpenSelectedSegmentTypeDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsPageDown {
            get {
                return ResourceManager.GetString("KeyOptionsPageDown", resourceCulture);
            }
        }
        
        public static string KeyOptionsPageUp {
            get {
                return ResourceManager.GetString("KeyOptionsPageUp", resourceCulture);
            }
        }
        
        public static string KeyOptionsPeriod {
            get {
                return ResourceManager.GetString("KeyOptionsPeriod", resourceCulture);
            }
        }
        
        public static string KeyOptionsPhaseConfigurations {
            get {
                return ResourceManager.GetString("KeyOptionsPhaseConfigurations", resourceCulture);
            }
        }
        
        public static string KeyOptionsPhaseConfigurationsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsPhaseConfigurationsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsPlus {
            get {
                return ResourceManager.GetString("KeyOptionsPlus", resourceCulture);
            }
        }
        
        public static string KeyOptionsPrevBookmarkedCase {
            get {
                return ResourceManager.GetString("KeyOptionsPrevBookmarkedCase", resourceCulture);
            }
        }
        
        public static string KeyOptionsPrevBookmarkedCaseDesc {
            get {
                return ResourceManager.GetString("KeyOptionsPrevBookmarkedCaseDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsPrintGraph {
            get {
                return ResourceManager.GetString("KeyOptionsPrintGraph", resourceCulture);
            }
        }
        
        public static string KeyOptionsPrintGraphDesc {
            get {
                return ResourceManager.GetString("KeyOptionsPrintGraphDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsPrintGraphToClipboard {
            get {
                return ResourceManager.GetString("KeyOptionsPrintGraphToClipboard", resourceCulture);
            }
        }
        
        public static string KeyOptionsPrintGraphToClipboardDesc {
            get {
                return ResourceManager.GetString("KeyOptionsPrintGraphToClipboardDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsProductConfigDesc {
            get {
                return ResourceManager.GetString("KeyOptionsProductConfigDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsProducts {
            get {
                return ResourceManager.GetString("KeyOptionsProducts", resourceCulture);
            }
        }
        
        public static string KeyOptionsProductsConfiguration {
            get {
                return ResourceManager.GetString("KeyOptionsProductsConfiguration", resourceCulture);
            }
        }
        
        public static string KeyOptionsProductsConfigurationDesc {
            get {
                return ResourceManager.GetString("KeyOptionsProductsConfigurationDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsProductsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsProductsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsRemoveBookmarks {
            get {
                return ResourceManager.GetString("KeyOptionsRemoveBookmarks", resourceCulture);
            }
        }
        
        public static string KeyOptionsRemoveBookmarksDesc {
            get {
                return ResourceManager.GetString("KeyOptionsRemoveBookmarksDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsReserved {
            get {
                return ResourceManager.GetString("KeyOptionsReserved", resourceCulture);
            }
        }
        
        public static string KeyOptionsRight {
            get {
                return ResourceManager.GetString("KeyOptionsRight", resourceCulture);
            }
        }
        
        public static string KeyOptionsSaveViewAsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsSaveViewAsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsSaveViewDesc {
            get {
                return ResourceManager.GetString("KeyOptionsSaveViewDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsScenarios {
            get {
                return ResourceManager.GetString("KeyOptionsScenarios", resourceCulture);
            }
        }
        
        public static string KeyOptionsScenariosDesc {
            get {
                return ResourceManager.GetString("KeyOptionsScenariosDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsSearchHotKeys {
            get {
                return ResourceManager.GetString("KeyOptionsSearchHotKeys", resourceCulture);
            }
        }
        
        public static string KeyOptionsSearchRibbonItems {
            get {
                return ResourceManager.GetString("KeyOptionsSearchRibbonItems", resourceCulture);
            }
        }
        
        public static string KeyOptionsSelectAllDesc {
            get {
                return ResourceManager.GetString("KeyOptionsSelectAllDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsSelectForecast {
            get {
                return ResourceManager.GetString("KeyOptionsSelectForecast", resourceCulture);
            }
        }
        
        public static string KeyOptionsSelectForecastDesc {
            get {
                return ResourceManager.GetString("KeyOptionsSelectForecastDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsSelectNewConfiguration {
            get {
                return ResourceManager.GetString("KeyOptionsSelectNewConfiguration", resourceCulture);
            }
        }
        
        public static string KeyOptionsSetToDefault {
            get {
                return ResourceManager.GetString("KeyOptionsSetToDefault", resourceCulture);
            }
        }
        
        public static string KeyOptionsShiftKey {
            get {
                return ResourceManager.GetString("KeyOptionsShiftKey", resourceCulture);
            }
        }
        
        public static string KeyOptionsSorts {
            get {
                return ResourceManager.GetString("KeyOptionsSorts", resourceCulture);
            }
        }
        
        public static string KeyOptionsSortsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsSortsDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsSortsTitleDesc {
            get {
                return ResourceManager.GetString("KeyOptionsSortsTitleDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsTilde {
            get {
                return ResourceManager.GetString("KeyOptionsTilde", resourceCulture);
            }
        }
        
        public static string KeyOptionsTitle {
            get {
                return ResourceManager.GetString("KeyOptionsTitle", resourceCulture);
            }
        }
        
        public static string KeyOptionsToggleCasePin {
            get {
                return ResourceManager.GetString("KeyOptionsToggleCasePin", resourceCulture);
            }
        }
        
        public static string KeyOptionsToggleCasePinDesc {
            get {
                return ResourceManager.GetString("KeyOptionsToggleCasePinDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsToggleFormsPin {
            get {
                return ResourceManager.GetString("KeyOptionsToggleFormsPin", resourceCulture);
            }
        }
        
        public static string KeyOptionsToggleFormsPinDesc {
            get {
                return ResourceManager.GetString("KeyOptionsToggleFormsPinDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsUniversal {
            get {
                return ResourceManager.GetString("KeyOptionsUniversal", resourceCulture);
            }
        }
        
        public static string KeyOptionsUniversalDesc {
            get {
                return ResourceManager.GetString("KeyOptionsUniversalDesc", resourceCulture);
            }
        }
        
        public static string KeyOptionsUp {
            get {
                return ResourceManager.GetString("KeyOptionsUp", resourceCulture);
            }
        }
        
        public static string KeyOptionsViewsDesc {
            get {
                return ResourceManager.GetString("KeyOptionsViewsDesc", resourceCulture);
            }
        }
        
        public static string KeyTipsSetToDefaults {
            get {
                return ResourceManager.GetString("KeyTipsSetToDefaults", resourceCulture);
            }
        }
        
        public static string KillDateText {
            get {
                return ResourceManager.GetString("KillDateText", resourceCulture);
            }
        }
        
        public static string LateralLengthLabelText {
            get {
                return ResourceManager.GetString("LateralLengthLabelText", resourceCulture);
            }
        }
        
        public static string Latest {
            get {
                return ResourceManager.GetString("Latest", resourceCulture);
            }
        }
        
        public static string Latest_Tooltip {
            get {
                return ResourceManager.GetString("Latest_Tooltip", resourceCulture);
            }
        }
        
        public static string LatestProductEOP {
            get {
                return ResourceManager.GetString("LatestProductEOP", resourceCulture);
            }
        }
        
        public static string LatitudeLabelText {
            get {
                return ResourceManager.GetString("LatitudeLabelText", resourceCulture);
            }
        }
        
        public static string LaunchHelp {
            get {
                return ResourceManager.GetString("LaunchHelp", resourceCulture);
            }
        }
        
        public static string LaunchHelpButtonDescription {
            get {
                return ResourceManager.GetString("LaunchHelpButtonDescription", resourceCulture);
            }
        }
        
        public static string LaunchHelpButtonText {
            get {
                return ResourceManager.GetString("LaunchHelpButtonText", resourceCulture);
            }
        }
        
        public static string LaunchHelpDaysTimes {
            get {
                return ResourceManager.GetString("LaunchHelpDaysTimes", resourceCulture);
            }
        }
        
        public static string LaunchHelpEmail {
            get {
                return ResourceManager.GetString("LaunchHelpEmail", resourceCulture);
            }
        }
        
        public static string LaunchHelpEmailAddress {
            get {
                return ResourceManager.GetString("LaunchHelpEmailAddress", resourceCulture);
            }
        }
        
        public static string LaunchHelpEmailUrl {
            get {
                return ResourceManager.GetString("LaunchHelpEmailUrl", resourceCulture);
            }
        }
        
        public static string LaunchHelpHours {
            get {
                return ResourceManager.GetString("LaunchHelpHours", resourceCulture);
            }
        }
        
        public static string LaunchHelpPhone {
            get {
                return ResourceManager.GetString("LaunchHelpPhone", resourceCulture);
            }
        }
        
        public static string LaunchHelpPhoneNumber {
            get {
                return ResourceManager.GetString("LaunchHelpPhoneNumber", resourceCulture);
            }
        }
        
        public static string LaunchHelpSupport {
            get {
                return ResourceManager.GetString("LaunchHelpSupport", resourceCulture);
            }
        }
        
        public static string LaunchHelpSupportEmailInfo {
            get {
                return ResourceManager.GetString("LaunchHelpSupportEmailInfo", resourceCulture);
            }
        }
        
        public static string LaunchHelpSupportInfo {
            get {
                return ResourceManager.GetString("LaunchHelpSupportInfo", resourceCulture);
            }
        }
        
        public static string LaunchHelpTopicDatabase {
            get {
                return ResourceManager.GetString("LaunchHelpTopicDatabase", resourceCulture);
            }
        }
        
        public static string LicenseCheckoutDaysLabel {
            get {
                return ResourceManager.GetString("LicenseCheckoutDaysLabel", resourceCulture);
            }
        }
        
        public static string LicenseCheckoutText {
            get {
                return ResourceManager.GetString("LicenseCheckoutText", resourceCulture);
            }
        }
        
        public static string LicenseCheckoutText2 {
            get {
                return ResourceManager.GetString("LicenseCheckoutText2", resourceCulture);
            }
        }
        
        public static string LicenseEmail {
            get {
                return ResourceManager.GetString("LicenseEmail", resourceCulture);
            }
        }
        
        public static string LicenseGroupHeader {
            get {
                return ResourceManager.GetString("LicenseGroupHeader", resourceCulture);
            }
        }
        
        public static string LicenseKey {
            get {
                return ResourceManager.GetString("LicenseKey", resourceCulture);
            }
        }
        
        public static string LicenseKeyText {
            get {
                return ResourceManager.GetString("LicenseKeyText", resourceCulture);
            }
        }
        
        public static string LicenseStringText {
            get {
                return ResourceManager.GetString("LicenseStringText", resourceCulture);
            }
        }
        
        public static string LinearRegressionDateRangeError {
            get {
                return ResourceManager.GetString("LinearRegressionDateRangeError", resourceCulture);
            }
        }
        
        public static string LinkedCasesCasesLabel {
            get {
                return ResourceManager.GetString("LinkedCasesCasesLabel", resourceCulture);
            }
        }
        
        public static string LinkedData {
            get {
                return ResourceManager.GetString("LinkedData", resourceCulture);
            }
        }
        
        public static string LocationGroup {
            get {
                return ResourceManager.GetString("LocationGroup", resourceCulture);
            }
        }
        
        public static string LocationLabelText {
            get {
                return ResourceManager.GetString("LocationLabelText", resourceCulture);
            }
        }
        
        public static string LockEndPointTitle {
            get {
                return ResourceManager.GetString("LockEndPointTitle", resourceCulture);
            }
        }
        
        public static string LockPointsTextDesc {
            get {
                return ResourceManager.GetString("LockPointsTextDesc", resourceCulture);
            }
        }
        
        public static string LockPointsTextTitle {
            get {
                return ResourceManager.GetString("LockPointsTextTitle", resourceCulture);
            }
        }
        
        public static string LockSegment {
            get {
                return ResourceManager.GetString("LockSegment", resourceCulture);
            }
        }
        
        public static string logCycles {
            get {
                return ResourceManager.GetString("logCycles", resourceCulture);
            }
        }
        
        public static string LoggingButtonText {
            get {
                return ResourceManager.GetString("LoggingButtonText", resourceCulture);
            }
        }
        
        public static string LoggingToolTip {
            get {
                return ResourceManager.GetString("LoggingToolTip", resourceCulture);
            }
        }
        
        public static string LoginBuildLabel {
            get {
                return ResourceManager.GetString("LoginBuildLabel", resourceCulture);
            }
        }
        
        public static string LoginButtonText {
            get {
                return ResourceManager.GetString("LoginButtonText", resourceCulture);
            }
        }
    }
}
