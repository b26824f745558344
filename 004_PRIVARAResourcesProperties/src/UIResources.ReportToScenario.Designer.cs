namespace PRIVARA.Resources.Properties {
    public partial class UIResources {
        
        public static string ReportManagerDeleteConfirm {
            get {
                return ResourceManager.GetString("ReportManagerDeleteConfirm", resourceCulture);
            }
        }
        
        public static string ReportManagerDeleteSelected {
            get {
                return ResourceManager.GetString("ReportManagerDeleteSelected", resourceCulture);
            }
        }
        
        public static string ReportManagerDeleteSelectedConfirm {
            get {
                return ResourceManager.GetString("ReportManagerDeleteSelectedConfirm", resourceCulture);
            }
        }
        
        public static string ReportManagerDeleteTooltip {
            get {
                return ResourceManager.GetString("ReportManagerDeleteTooltip", resourceCulture);
            }
        }
        
        public static string ReportManagerDescriptionLabel {
            get {
                return ResourceManager.GetString("ReportManagerDescriptionLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerDialogTitle {
            get {
                return ResourceManager.GetString("ReportManagerDialogTitle", resourceCulture);
            }
        }
        
        public static string ReportManagerEmptyReportsLabel {
            get {
                return ResourceManager.GetString("ReportManagerEmptyReportsLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerOutputTypeLabel {
            get {
                return ResourceManager.GetString("ReportManagerOutputTypeLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerReportLabel {
            get {
                return ResourceManager.GetString("ReportManagerReportLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerRunDateLabel {
            get {
                return ResourceManager.GetString("ReportManagerRunDateLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerScenarioLabel {
            get {
                return ResourceManager.GetString("ReportManagerScenarioLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerSelectAll {
            get {
                return ResourceManager.GetString("ReportManagerSelectAll", resourceCulture);
            }
        }
        
        public static string ReportManagerUserNameLabel {
            get {
                return ResourceManager.GetString("ReportManagerUserNameLabel", resourceCulture);
            }
        }
        
        public static string ReportManagerUsersLabel {
            get {
                return ResourceManager.GetString("ReportManagerUsersLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonAddNewDefinitionLabel {
            get {
                return ResourceManager.GetString("ReportRibbonAddNewDefinitionLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonAddNewGroupLabel {
            get {
                return ResourceManager.GetString("ReportRibbonAddNewGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonAdHocDescription {
            get {
                return ResourceManager.GetString("ReportRibbonAdHocDescription", resourceCulture);
            }
        }
        
        public static string ReportRibbonAdHocLabel {
            get {
                return ResourceManager.GetString("ReportRibbonAdHocLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonAdHocLabelSingleCase {
            get {
                return ResourceManager.GetString("ReportRibbonAdHocLabelSingleCase", resourceCulture);
            }
        }
        
        public static string ReportRibbonAllCasesDescription {
            get {
                return ResourceManager.GetString("ReportRibbonAllCasesDescription", resourceCulture);
            }
        }
        
        public static string ReportRibbonCurrencyDesc {
            get {
                return ResourceManager.GetString("ReportRibbonCurrencyDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonCurrencyLabel {
            get {
                return ResourceManager.GetString("ReportRibbonCurrencyLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonCurrentCaseDescription {
            get {
                return ResourceManager.GetString("ReportRibbonCurrentCaseDescription", resourceCulture);
            }
        }
        
        public static string ReportRibbonDestinationDesc {
            get {
                return ResourceManager.GetString("ReportRibbonDestinationDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonDestinationLabel {
            get {
                return ResourceManager.GetString("ReportRibbonDestinationLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonEditDefinitionButtonLabel {
            get {
                return ResourceManager.GetString("ReportRibbonEditDefinitionButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonEditGroupButtonLabel {
            get {
                return ResourceManager.GetString("ReportRibbonEditGroupButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonEditSelectedDefinition {
            get {
                return ResourceManager.GetString("ReportRibbonEditSelectedDefinition", resourceCulture);
            }
        }
        
        public static string ReportRibbonHurdlesDesc {
            get {
                return ResourceManager.GetString("ReportRibbonHurdlesDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonHurdlesLabel {
            get {
                return ResourceManager.GetString("ReportRibbonHurdlesLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportDefinitionDesc {
            get {
                return ResourceManager.GetString("ReportRibbonReportDefinitionDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportDefinitionLabel {
            get {
                return ResourceManager.GetString("ReportRibbonReportDefinitionLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportGroupDesc {
            get {
                return ResourceManager.GetString("ReportRibbonReportGroupDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportGroupLabel {
            get {
                return ResourceManager.GetString("ReportRibbonReportGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportManagerButtonDesc {
            get {
                return ResourceManager.GetString("ReportRibbonReportManagerButtonDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportManagerButtonLabel {
            get {
                return ResourceManager.GetString("ReportRibbonReportManagerButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportManagerGroupLabel {
            get {
                return ResourceManager.GetString("ReportRibbonReportManagerGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonReportsGroupLabel {
            get {
                return ResourceManager.GetString("ReportRibbonReportsGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonRevenueDesc {
            get {
                return ResourceManager.GetString("ReportRibbonRevenueDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonRevenueLabel {
            get {
                return ResourceManager.GetString("ReportRibbonRevenueLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonRunButtonLabel {
            get {
                return ResourceManager.GetString("ReportRibbonRunButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonSettingsGroupLabel {
            get {
                return ResourceManager.GetString("ReportRibbonSettingsGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonShortcutsButtonLabel {
            get {
                return ResourceManager.GetString("ReportRibbonShortcutsButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonSummarizationDesc {
            get {
                return ResourceManager.GetString("ReportRibbonSummarizationDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonSummarizationLabel {
            get {
                return ResourceManager.GetString("ReportRibbonSummarizationLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonTablesButtonDesc {
            get {
                return ResourceManager.GetString("ReportRibbonTablesButtonDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonTablesButtonLabel {
            get {
                return ResourceManager.GetString("ReportRibbonTablesButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonTablesGroupLabel {
            get {
                return ResourceManager.GetString("ReportRibbonTablesGroupLabel", resourceCulture);
            }
        }
        
        public static string ReportRibbonTabTitle {
            get {
                return ResourceManager.GetString("ReportRibbonTabTitle", resourceCulture);
            }
        }
        
        public static string ReportRibbonUnitDesc {
            get {
                return ResourceManager.GetString("ReportRibbonUnitDesc", resourceCulture);
            }
        }
        
        public static string ReportRibbonUnitLabel {
            get {
                return ResourceManager.GetString("ReportRibbonUnitLabel", resourceCulture);
            }
        }
        
        public static string ReportRunButtonLabel {
            get {
                return ResourceManager.GetString("ReportRunButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportRunningDisabled {
            get {
                return ResourceManager.GetString("ReportRunningDisabled", resourceCulture);
            }
        }
        
        public static string ReportsHotKeysDesc {
            get {
                return ResourceManager.GetString("ReportsHotKeysDesc", resourceCulture);
            }
        }
        
        public static string ReportTablesAddColumnButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesAddColumnButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesAddTableButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesAddTableButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesAllTablesLabel {
            get {
                return ResourceManager.GetString("ReportTablesAllTablesLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesCancelButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesCancelButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesColumnNameEmptyError {
            get {
                return ResourceManager.GetString("ReportTablesColumnNameEmptyError", resourceCulture);
            }
        }
        
        public static string ReportTablesColumnNameExistsError {
            get {
                return ResourceManager.GetString("ReportTablesColumnNameExistsError", resourceCulture);
            }
        }
        
        public static string ReportTablesConfirmAllLabel {
            get {
                return ResourceManager.GetString("ReportTablesConfirmAllLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesConfirmAllTitle {
            get {
                return ResourceManager.GetString("ReportTablesConfirmAllTitle", resourceCulture);
            }
        }
        
        public static string ReportTablesConfirmSaveLabel {
            get {
                return ResourceManager.GetString("ReportTablesConfirmSaveLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesCopyColumnButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesCopyColumnButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesCopyTableButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesCopyTableButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesDeleteColumnButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesDeleteColumnButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesDeleteTableButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesDeleteTableButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesDialogTitle {
            get {
                return ResourceManager.GetString("ReportTablesDialogTitle", resourceCulture);
            }
        }
        
        public static string ReportTablesOkButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesOkButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesProtectColumnButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesProtectColumnButtonLabel", resourceCulture);
            }
        }
        
        public static string ReportTablesTableNameEmptyError {
            get {
                return ResourceManager.GetString("ReportTablesTableNameEmptyError", resourceCulture);
            }
        }
        
        public static string ReportTablesTableNameExistsError {
            get {
                return ResourceManager.GetString("ReportTablesTableNameExistsError", resourceCulture);
            }
        }
        
        public static string ReportTablesTableNameInvalid {
            get {
                return ResourceManager.GetString("ReportTablesTableNameInvalid", resourceCulture);
            }
        }
        
        public static string ReportTablesUnprotectColumnButtonLabel {
            get {
                return ResourceManager.GetString("ReportTablesUnprotectColumnButtonLabel", resourceCulture);
            }
        }
        
        public static string Request {
            get {
                return ResourceManager.GetString("Request", resourceCulture);
            }
        }
        
        public static string RequiredTextBackground {
            get {
                return ResourceManager.GetString("RequiredTextBackground", resourceCulture);
            }
        }
        
        public static string ReserveMethodText {
            get {
                return ResourceManager.GetString("ReserveMethodText", resourceCulture);
            }
        }
        
        public static string ReservoirLabelText {
            get {
                return ResourceManager.GetString("ReservoirLabelText", resourceCulture);
            }
        }
        
        public static string ReservoirPressureLabelText {
            get {
                return ResourceManager.GetString("ReservoirPressureLabelText", resourceCulture);
            }
        }
        
        public static string ReservoirTemperatureLabelText {
            get {
                return ResourceManager.GetString("ReservoirTemperatureLabelText", resourceCulture);
            }
        }
        
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        public static string RevenueInterestLabelText {
            get {
                return ResourceManager.GetString("RevenueInterestLabelText", resourceCulture);
            }
        }
        
        public static string ReversionTypeLabelText {
            get {
                return ResourceManager.GetString("ReversionTypeLabelText", resourceCulture);
            }
        }
        
        public static string ReversionValueLabelText {
            get {
                return ResourceManager.GetString("ReversionValueLabelText", resourceCulture);
            }
        }
        
        public static string Revert {
            get {
                return ResourceManager.GetString("Revert", resourceCulture);
            }
        }
        
        public static string RibbonCaseMembershipDesc {
            get {
                return ResourceManager.GetString("RibbonCaseMembershipDesc", resourceCulture);
            }
        }
        
        public static string RibbonCaseMembershipLabel {
            get {
                return ResourceManager.GetString("RibbonCaseMembershipLabel", resourceCulture);
            }
        }
        
        public static string RibbonClassificationCategoriesDesc {
            get {
                return ResourceManager.GetString("RibbonClassificationCategoriesDesc", resourceCulture);
            }
        }
        
        public static string RibbonClassificationCategoriesLabel {
            get {
                return ResourceManager.GetString("RibbonClassificationCategoriesLabel", resourceCulture);
            }
        }
        
        public static string RibbonConventionsDesc {
            get {
                return ResourceManager.GetString("RibbonConventionsDesc", resourceCulture);
            }
        }
        
        public static string RibbonConventionsLabel {
            get {
                return ResourceManager.GetString("RibbonConventionsLabel", resourceCulture);
            }
        }
        
        public static string RibbonCurrencyDesc {
            get {
                return ResourceManager.GetString("RibbonCurrencyDesc", resourceCulture);
            }
        }
        
        public static string RibbonCurrencyLabel {
            get {
                return ResourceManager.GetString("RibbonCurrencyLabel", resourceCulture);
            }
        }
        
        public static string RibbonDBManagerLabel {
            get {
                return ResourceManager.GetString("RibbonDBManagerLabel", resourceCulture);
            }
        }
        
        public static string RibbonDBManagerTag {
            get {
                return ResourceManager.GetString("RibbonDBManagerTag", resourceCulture);
            }
        }
        
        public static string RibbonDBManagerTooltip {
            get {
                return ResourceManager.GetString("RibbonDBManagerTooltip", resourceCulture);
            }
        }
        
        public static string RibbonExportFiscalModelDesc {
            get {
                return ResourceManager.GetString("RibbonExportFiscalModelDesc", resourceCulture);
            }
        }
        
        public static string RibbonExportFiscalModelLabel {
            get {
                return ResourceManager.GetString("RibbonExportFiscalModelLabel", resourceCulture);
            }
        }
        
        public static string RibbonFieldsReservoirsZonesDesc {
            get {
                return ResourceManager.GetString("RibbonFieldsReservoirsZonesDesc", resourceCulture);
            }
        }
        
        public static string RibbonFieldsReservoirsZonesLabel {
            get {
                return ResourceManager.GetString("RibbonFieldsReservoirsZonesLabel", resourceCulture);
            }
        }
        
        public static string RibbonIDCodesDesc {
            get {
                return ResourceManager.GetString("RibbonIDCodesDesc", resourceCulture);
            }
        }
        
        public static string RibbonIDCodesLabel {
            get {
                return ResourceManager.GetString("RibbonIDCodesLabel", resourceCulture);
            }
        }
        
        public static string RibbonImportDesc {
            get {
                return ResourceManager.GetString("RibbonImportDesc", resourceCulture);
            }
        }
        
        public static string RibbonImportFiscalModelDesc {
            get {
                return ResourceManager.GetString("RibbonImportFiscalModelDesc", resourceCulture);
            }
        }
        
        public static string RibbonImportFiscalModelLabel {
            get {
                return ResourceManager.GetString("RibbonImportFiscalModelLabel", resourceCulture);
            }
        }
        
        public static string RibbonMergeDesc {
            get {
                return ResourceManager.GetString("RibbonMergeDesc", resourceCulture);
            }
        }
        
        public static string RibbonProductsConfigurationDesc {
            get {
                return ResourceManager.GetString("RibbonProductsConfigurationDesc", resourceCulture);
            }
        }
        
        public static string RibbonProductsConfigurationLabel {
            get {
                return ResourceManager.GetString("RibbonProductsConfigurationLabel", resourceCulture);
            }
        }
        
        public static string RibbonProductsDesc {
            get {
                return ResourceManager.GetString("RibbonProductsDesc", resourceCulture);
            }
        }
        
        public static string RibbonProductsLabel {
            get {
                return ResourceManager.GetString("RibbonProductsLabel", resourceCulture);
            }
        }
        
        public static string RibbonQualifierDesc {
            get {
                return ResourceManager.GetString("RibbonQualifierDesc", resourceCulture);
            }
        }
        
        public static string RibbonQualifierLabel {
            get {
                return ResourceManager.GetString("RibbonQualifierLabel", resourceCulture);
            }
        }
        
        public static string RibbonReserveCategoryDesc {
            get {
                return ResourceManager.GetString("RibbonReserveCategoryDesc", resourceCulture);
            }
        }
        
        public static string RibbonReserveCategoryLabel {
            get {
                return ResourceManager.GetString("RibbonReserveCategoryLabel", resourceCulture);
            }
        }
        
        public static string RibbonReserveClassDesc {
            get {
                return ResourceManager.GetString("RibbonReserveClassDesc", resourceCulture);
            }
        }
        
        public static string RibbonReserveClassLabel {
            get {
                return ResourceManager.GetString("RibbonReserveClassLabel", resourceCulture);
            }
        }
        
        public static string RibbonScenariosDesc {
            get {
                return ResourceManager.GetString("RibbonScenariosDesc", resourceCulture);
            }
        }
        
        public static string RibbonScenariosLabel {
            get {
                return ResourceManager.GetString("RibbonScenariosLabel", resourceCulture);
            }
        }
        
        public static string RibbonScenariosManagerDesc {
            get {
                return ResourceManager.GetString("RibbonScenariosManagerDesc", resourceCulture);
            }
        }
        
        public static string RibbonScenariosManagerLabel {
            get {
                return ResourceManager.GetString("RibbonScenariosManagerLabel", resourceCulture);
            }
        }
        
        public static string RibbonStreamsDesc {
            get {
                return ResourceManager.GetString("RibbonStreamsDesc", resourceCulture);
            }
        }
        
        public static string RibbonStreamsLabel {
            get {
                return ResourceManager.GetString("RibbonStreamsLabel", resourceCulture);
            }
        }
        
        public static string RibbonUnitsDesc {
            get {
                return ResourceManager.GetString("RibbonUnitsDesc", resourceCulture);
            }
        }
        
        public static string RibbonUnitsLabel {
            get {
                return ResourceManager.GetString("RibbonUnitsLabel", resourceCulture);
            }
        }
        
        public static string RiskTreeAllCasesConfirmation {
            get {
                return ResourceManager.GetString("RiskTreeAllCasesConfirmation", resourceCulture);
            }
        }
        
        public static string RiskTreeAllCasesLabel {
            get {
                return ResourceManager.GetString("RiskTreeAllCasesLabel", resourceCulture);
            }
        }
        
        public static string RiskTreeDeleteAllCasesConfirmation {
            get {
                return ResourceManager.GetString("RiskTreeDeleteAllCasesConfirmation", resourceCulture);
            }
        }
        
        public static string RiskTreeDeleteBranchConfirmation {
            get {
                return ResourceManager.GetString("RiskTreeDeleteBranchConfirmation", resourceCulture);
            }
        }
        
        public static string RiskTreeDeleteChildCaseConfirmation {
            get {
                return ResourceManager.GetString("RiskTreeDeleteChildCaseConfirmation", resourceCulture);
            }
        }
        
        public static string RiskTreeText {
            get {
                return ResourceManager.GetString("RiskTreeText", resourceCulture);
            }
        }
        
        public static string RsvCategoryLabelText {
            get {
                return ResourceManager.GetString("RsvCategoryLabelText", resourceCulture);
            }
        }
        
        public static string RsvClassLabelText {
            get {
                return ResourceManager.GetString("RsvClassLabelText", resourceCulture);
            }
        }
        
        public static string RsvSubCategoryLabelText {
            get {
                return ResourceManager.GetString("RsvSubCategoryLabelText", resourceCulture);
            }
        }
        
        public static string RunButtonText {
            get {
                return ResourceManager.GetString("RunButtonText", resourceCulture);
            }
        }
        
        public static string RunMultiReportDesc {
            get {
                return ResourceManager.GetString("RunMultiReportDesc", resourceCulture);
            }
        }
        
        public static string RunMultiReportLabel {
            get {
                return ResourceManager.GetString("RunMultiReportLabel", resourceCulture);
            }
        }
        
        public static string RunReportDesc {
            get {
                return ResourceManager.GetString("RunReportDesc", resourceCulture);
            }
        }
        
        public static string RunReportLabel {
            get {
                return ResourceManager.GetString("RunReportLabel", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }
        
        public static string SaveChangesBeforeRunningReport {
            get {
                return ResourceManager.GetString("SaveChangesBeforeRunningReport", resourceCulture);
            }
        }
        
        public static string SaveChangesForAllCasesReport {
            get {
                return ResourceManager.GetString("SaveChangesForAllCasesReport", resourceCulture);
            }
        }
        
        public static string SaveChangesForSelectedCasesReport {
            get {
                return ResourceManager.GetString("SaveChangesForSelectedCasesReport", resourceCulture);
            }
        }
        
        public static string SaveCurrentCaseAndConventionsChangesLabel {
            get {
                return ResourceManager.GetString("SaveCurrentCaseAndConventionsChangesLabel", resourceCulture);
            }
        }
        
        public static string SaveCurrentCaseAndIdCodeChangesLabel {
            get {
                return ResourceManager.GetString("SaveCurrentCaseAndIdCodeChangesLabel", resourceCulture);
            }
        }
        
        public static string SaveCurrentCaseBeforeSortFilterChange {
            get {
                return ResourceManager.GetString("SaveCurrentCaseBeforeSortFilterChange", resourceCulture);
            }
        }
        
        public static string SaveGraphToFileDesc {
            get {
                return ResourceManager.GetString("SaveGraphToFileDesc", resourceCulture);
            }
        }
        
        public static string SaveTemplateDesc {
            get {
                return ResourceManager.GetString("SaveTemplateDesc", resourceCulture);
            }
        }
        
        public static string SaveToClipboard {
            get {
                return ResourceManager.GetString("SaveToClipboard", resourceCulture);
            }
        }
        
        public static string SaveToClipboardDesc {
            get {
                return ResourceManager.GetString("SaveToClipboardDesc", resourceCulture);
            }
        }
        
        public static string SaveToFile {
            get {
                return ResourceManager.GetString("SaveToFile", resourceCulture);
            }
        }
        
        public static string SaveView {
            get {
                return ResourceManager.GetString("SaveView", resourceCulture);
            }
        }
        
        public static string SaveViewAs {
            get {
                return ResourceManager.GetString("SaveViewAs", resourceCulture);
            }
        }
        
        public static string SaveViewAsTitle {
            get {
                return ResourceManager.GetString("SaveViewAsTitle", resourceCulture);
            }
        }
        
        public static string SaveViewDesc {
            get {
                return ResourceManager.GetString("SaveViewDesc", resourceCulture);
            }
        }
        
        public static string Scenario {
            get {
                return ResourceManager.GetString("Scenario", resourceCulture);
            }
        }
        
        public static string ScenarioBox {
            get {
                return ResourceManager.GetString("ScenarioBox", resourceCulture);
            }
        }
        
        public static string ScenarioBoxDesc {
            get {
                return ResourceManager.GetString("ScenarioBoxDesc", resourceCulture);
            }
        }
        
        public static string ScenarioDeleteConfirmation {
            get {
                return ResourceManager.GetString("ScenarioDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string ScenarioEmptyCasesLabel {
            get {
                return ResourceManager.GetString("ScenarioEmptyCasesLabel", resourceCulture);
            }
        }
        
        public static string ScenarioGroup {
            get {
                return ResourceManager.GetString("ScenarioGroup", resourceCulture);
            }
        }
        
        public static string ScenarioManagerAddScenarioToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerAddScenarioToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerApplyChangesButtonLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerApplyChangesButtonLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerCasesHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerCasesHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerCasesLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerCasesLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerCashAccrualHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerCashAccrualHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerChangeConfirmationTitle {
            get {
                return ResourceManager.GetString("ScenarioManagerChangeConfirmationTitle", resourceCulture);
            }
        }
        
        public static string ScenarioManagerCopyScenarioLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerCopyScenarioLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDeleteCaseToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerDeleteCaseToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDeleteHurdleToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerDeleteHurdleToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDeleteLinkToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerDeleteLinkToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDeleteQualifierToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerDeleteQualifierToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDeleteScenarioQualifierToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerDeleteScenarioQualifierToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDeleteScenarioToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerDeleteScenarioToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDiscountDateHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerDiscountDateHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDiscountFactorHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerDiscountFactorHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDiscountingMethodHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerDiscountingMethodHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerDiscountsPerYearHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerDiscountsPerYearHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerEmptyHurdlesLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerEmptyHurdlesLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerEmptyLinksLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerEmptyLinksLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerHurdlesGroupCasesHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerHurdlesGroupCasesHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerHurdlesHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerHurdlesHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerHurdlesLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerHurdlesLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerInflationModelHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerInflationModelHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinkIndentToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerLinkIndentToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksGroupCasesHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksGroupCasesHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksIncrementalsHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksIncrementalsHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksRecompletionsHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksRecompletionsHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksRiskTreeHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksRiskTreeHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksScenarioHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksScenarioHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinksSettingsHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerLinksSettingsHeaderLabel", resourceCulture);
            }
        }
        
        public static string ScenarioManagerLinkUnindentToolTip {
            get {
                return ResourceManager.GetString("ScenarioManagerLinkUnindentToolTip", resourceCulture);
            }
        }
        
        public static string ScenarioManagerMaxEcoLifeHeaderLabel {
            get {
                return ResourceManager.GetString("ScenarioManagerMaxEcoLifeHeaderLabel", resourceCulture);
            }
        }
    }
}
