namespace PRIVARA.Resources.Properties {
    public partial class UIResources {
        
        public static string DeleteProjectToolTip {
            get {
                return ResourceManager.GetString("DeleteProjectToolTip", resourceCulture);
            }
        }
        
        public static string DeleteQualifierToolTip {
            get {
                return ResourceManager.GetString("DeleteQualifierToolTip", resourceCulture);
            }
        }
        
        public static string DeleteQualifierTypeToolTip {
            get {
                return ResourceManager.GetString("DeleteQualifierTypeToolTip", resourceCulture);
            }
        }
        
        public static string DeleteReportGroupCaseToolTip {
            get {
                return ResourceManager.GetString("DeleteReportGroupCaseToolTip", resourceCulture);
            }
        }
        
        public static string DeleteReportGroupToolTip {
            get {
                return ResourceManager.GetString("DeleteReportGroupToolTip", resourceCulture);
            }
        }
        
        public static string DeleteReserviorToolTip {
            get {
                return ResourceManager.GetString("DeleteReserviorToolTip", resourceCulture);
            }
        }
        
        public static string DeleteScenarioLabel {
            get {
                return ResourceManager.GetString("DeleteScenarioLabel", resourceCulture);
            }
        }
        
        public static string DeleteScenariosLabel {
            get {
                return ResourceManager.GetString("DeleteScenariosLabel", resourceCulture);
            }
        }
        
        public static string DeleteSegmentDescription {
            get {
                return ResourceManager.GetString("DeleteSegmentDescription", resourceCulture);
            }
        }
        
        public static string DeleteSelectedCases {
            get {
                return ResourceManager.GetString("DeleteSelectedCases", resourceCulture);
            }
        }
        
        public static string DeleteSelectedPhaseConfigurationProductsPrompt {
            get {
                return ResourceManager.GetString("DeleteSelectedPhaseConfigurationProductsPrompt", resourceCulture);
            }
        }
        
        public static string DeleteSelectedPhaseConfigurationProductsTitle {
            get {
                return ResourceManager.GetString("DeleteSelectedPhaseConfigurationProductsTitle", resourceCulture);
            }
        }
        
        public static string DeleteSelectedRows {
            get {
                return ResourceManager.GetString("DeleteSelectedRows", resourceCulture);
            }
        }
        
        public static string DeleteSeriesToolTip {
            get {
                return ResourceManager.GetString("DeleteSeriesToolTip", resourceCulture);
            }
        }
        
        public static string DeleteShrinkageDeckConfirmation {
            get {
                return ResourceManager.GetString("DeleteShrinkageDeckConfirmation", resourceCulture);
            }
        }
        
        public static string DeleteSortToolTip {
            get {
                return ResourceManager.GetString("DeleteSortToolTip", resourceCulture);
            }
        }
        
        public static string DeleteStaticVariableToolTip {
            get {
                return ResourceManager.GetString("DeleteStaticVariableToolTip", resourceCulture);
            }
        }
        
        public static string DeleteStreamToolTip {
            get {
                return ResourceManager.GetString("DeleteStreamToolTip", resourceCulture);
            }
        }
        
        public static string DeleteTableToolTip {
            get {
                return ResourceManager.GetString("DeleteTableToolTip", resourceCulture);
            }
        }
        
        public static string DeleteTemplateToolTip {
            get {
                return ResourceManager.GetString("DeleteTemplateToolTip", resourceCulture);
            }
        }
        
        public static string DeleteTemplateToolTipModelApplied {
            get {
                return ResourceManager.GetString("DeleteTemplateToolTipModelApplied", resourceCulture);
            }
        }
        
        public static string DeleteThisFollowingSegments {
            get {
                return ResourceManager.GetString("DeleteThisFollowingSegments", resourceCulture);
            }
        }
        
        public static string DeleteThisPreviousSegments {
            get {
                return ResourceManager.GetString("DeleteThisPreviousSegments", resourceCulture);
            }
        }
        
        public static string DeleteThisSegment {
            get {
                return ResourceManager.GetString("DeleteThisSegment", resourceCulture);
            }
        }
        
        public static string DeleteTitleToolTip {
            get {
                return ResourceManager.GetString("DeleteTitleToolTip", resourceCulture);
            }
        }
        
        public static string DeleteTrancheToolTip {
            get {
                return ResourceManager.GetString("DeleteTrancheToolTip", resourceCulture);
            }
        }
        
        public static string DeleteViewToolTip {
            get {
                return ResourceManager.GetString("DeleteViewToolTip", resourceCulture);
            }
        }
        
        public static string DeleteWellboreCompletion {
            get {
                return ResourceManager.GetString("DeleteWellboreCompletion", resourceCulture);
            }
        }
        
        public static string DeleteZoneToolTip {
            get {
                return ResourceManager.GetString("DeleteZoneToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationButtonDesc {
            get {
                return ResourceManager.GetString("DepreciationButtonDesc", resourceCulture);
            }
        }
        
        public static string DepreciationButtonLabel {
            get {
                return ResourceManager.GetString("DepreciationButtonLabel", resourceCulture);
            }
        }
        
        public static string DepreciationCannotDeleteMessage {
            get {
                return ResourceManager.GetString("DepreciationCannotDeleteMessage", resourceCulture);
            }
        }
        
        public static string DepreciationCannotDeleteMultiMessage {
            get {
                return ResourceManager.GetString("DepreciationCannotDeleteMultiMessage", resourceCulture);
            }
        }
        
        public static string DepreciationConfirmationInvestmentCategory {
            get {
                return ResourceManager.GetString("DepreciationConfirmationInvestmentCategory", resourceCulture);
            }
        }
        
        public static string DepreciationConfirmationModel {
            get {
                return ResourceManager.GetString("DepreciationConfirmationModel", resourceCulture);
            }
        }
        
        public static string DepreciationConfirmationReportCategory {
            get {
                return ResourceManager.GetString("DepreciationConfirmationReportCategory", resourceCulture);
            }
        }
        
        public static string DepreciationConventionColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationConventionColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationCumulativeError {
            get {
                return ResourceManager.GetString("DepreciationCumulativeError", resourceCulture);
            }
        }
        
        public static string DepreciationDeleteConfirmation {
            get {
                return ResourceManager.GetString("DepreciationDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationEclColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationEclColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationForLifeLabel {
            get {
                return ResourceManager.GetString("DepreciationForLifeLabel", resourceCulture);
            }
        }
        
        public static string DepreciationGroupLabel {
            get {
                return ResourceManager.GetString("DepreciationGroupLabel", resourceCulture);
            }
        }
        
        public static string DepreciationInUseHeader {
            get {
                return ResourceManager.GetString("DepreciationInUseHeader", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoriesFilterLabel {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoriesFilterLabel", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoriesHeader {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoriesHeader", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoriesLabel {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoriesLabel", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoryAddToolTip {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoryAddToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoryColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoryColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoryDeleteToolTip {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoryDeleteToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoryEmptyError {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoryEmptyError", resourceCulture);
            }
        }
        
        public static string DepreciationInvestmentCategoryExistsError {
            get {
                return ResourceManager.GetString("DepreciationInvestmentCategoryExistsError", resourceCulture);
            }
        }
        
        public static string DepreciationInvReportCategoryColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationInvReportCategoryColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationMethodColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationMethodColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationModelColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationModelColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationModelEmptyError {
            get {
                return ResourceManager.GetString("DepreciationModelEmptyError", resourceCulture);
            }
        }
        
        public static string DepreciationModelExistsError {
            get {
                return ResourceManager.GetString("DepreciationModelExistsError", resourceCulture);
            }
        }
        
        public static string DepreciationModelsFilterLabel {
            get {
                return ResourceManager.GetString("DepreciationModelsFilterLabel", resourceCulture);
            }
        }
        
        public static string DepreciationModelsHeader {
            get {
                return ResourceManager.GetString("DepreciationModelsHeader", resourceCulture);
            }
        }
        
        public static string DepreciationModelsLabel {
            get {
                return ResourceManager.GetString("DepreciationModelsLabel", resourceCulture);
            }
        }
        
        public static string DepreciationMultiConfirmationInvestmentCategory {
            get {
                return ResourceManager.GetString("DepreciationMultiConfirmationInvestmentCategory", resourceCulture);
            }
        }
        
        public static string DepreciationMultiConfirmationModel {
            get {
                return ResourceManager.GetString("DepreciationMultiConfirmationModel", resourceCulture);
            }
        }
        
        public static string DepreciationMultiConfirmationModels {
            get {
                return ResourceManager.GetString("DepreciationMultiConfirmationModels", resourceCulture);
            }
        }
        
        public static string DepreciationMultiConfirmationReportCategory {
            get {
                return ResourceManager.GetString("DepreciationMultiConfirmationReportCategory", resourceCulture);
            }
        }
        
        public static string DepreciationMultiDeleteConfirmation {
            get {
                return ResourceManager.GetString("DepreciationMultiDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationNewInvestmentCategoryName {
            get {
                return ResourceManager.GetString("DepreciationNewInvestmentCategoryName", resourceCulture);
            }
        }
        
        public static string DepreciationNewModelCategoryName {
            get {
                return ResourceManager.GetString("DepreciationNewModelCategoryName", resourceCulture);
            }
        }
        
        public static string DepreciationNewNameIterator {
            get {
                return ResourceManager.GetString("DepreciationNewNameIterator", resourceCulture);
            }
        }
        
        public static string DepreciationNewReportCategoryName {
            get {
                return ResourceManager.GetString("DepreciationNewReportCategoryName", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesAddCashTemplateToolTip {
            get {
                return ResourceManager.GetString("DepreciationPurposesAddCashTemplateToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesAddInvestmentCategoryToolTip {
            get {
                return ResourceManager.GetString("DepreciationPurposesAddInvestmentCategoryToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesAddPurposeToolTip {
            get {
                return ResourceManager.GetString("DepreciationPurposesAddPurposeToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesCashTemplateColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationPurposesCashTemplateColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesCategoriesTabHeader {
            get {
                return ResourceManager.GetString("DepreciationPurposesCategoriesTabHeader", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteCashTemplateConfirmation {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteCashTemplateConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteCashTemplateMultiConfirmation {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteCashTemplateMultiConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteCashTemplateToolTip {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteCashTemplateToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteInvestmentCategoryConfirmation {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteInvestmentCategoryConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeletePurposeConfirmation {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeletePurposeConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteSelectedInvestmentCategoriesConfirmation {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteSelectedInvestmentCategoriesConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteTemplateMultiConfirmation {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteTemplateMultiConfirmation", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesDeleteTemplateToolTip {
            get {
                return ResourceManager.GetString("DepreciationPurposesDeleteTemplateToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesFilterLabel {
            get {
                return ResourceManager.GetString("DepreciationPurposesFilterLabel", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesHeader {
            get {
                return ResourceManager.GetString("DepreciationPurposesHeader", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesIntangible {
            get {
                return ResourceManager.GetString("DepreciationPurposesIntangible", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesInvestmentColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationPurposesInvestmentColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesLabel {
            get {
                return ResourceManager.GetString("DepreciationPurposesLabel", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesLabelEmptyError {
            get {
                return ResourceManager.GetString("DepreciationPurposesLabelEmptyError", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesLabelExistsError {
            get {
                return ResourceManager.GetString("DepreciationPurposesLabelExistsError", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesModelsTabHeader {
            get {
                return ResourceManager.GetString("DepreciationPurposesModelsTabHeader", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesNewPurposeLabel {
            get {
                return ResourceManager.GetString("DepreciationPurposesNewPurposeLabel", resourceCulture);
            }
        }
        
        public static string DepreciationPurposesTangible {
            get {
                return ResourceManager.GetString("DepreciationPurposesTangible", resourceCulture);
            }
        }
        
        public static string DepreciationRateColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationRateColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationRecoveryColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationRecoveryColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoriesFilterLabel {
            get {
                return ResourceManager.GetString("DepreciationReportCategoriesFilterLabel", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoriesHeader {
            get {
                return ResourceManager.GetString("DepreciationReportCategoriesHeader", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoriesLabel {
            get {
                return ResourceManager.GetString("DepreciationReportCategoriesLabel", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoryAddToolTip {
            get {
                return ResourceManager.GetString("DepreciationReportCategoryAddToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoryColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationReportCategoryColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoryDeleteToolTip {
            get {
                return ResourceManager.GetString("DepreciationReportCategoryDeleteToolTip", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoryEmptyError {
            get {
                return ResourceManager.GetString("DepreciationReportCategoryEmptyError", resourceCulture);
            }
        }
        
        public static string DepreciationReportCategoryExistsError {
            get {
                return ResourceManager.GetString("DepreciationReportCategoryExistsError", resourceCulture);
            }
        }
        
        public static string DepreciationStraightlineColumnLabel {
            get {
                return ResourceManager.GetString("DepreciationStraightlineColumnLabel", resourceCulture);
            }
        }
        
        public static string DepreciationText {
            get {
                return ResourceManager.GetString("DepreciationText", resourceCulture);
            }
        }
        
        public static string DepreciationWindowTitle {
            get {
                return ResourceManager.GetString("DepreciationWindowTitle", resourceCulture);
            }
        }
        
        public static string DepreciationYearsLabel {
            get {
                return ResourceManager.GetString("DepreciationYearsLabel", resourceCulture);
            }
        }
        
        public static string DescriptionLabelText {
            get {
                return ResourceManager.GetString("DescriptionLabelText", resourceCulture);
            }
        }
        
        public static string DescriptionTextBackground {
            get {
                return ResourceManager.GetString("DescriptionTextBackground", resourceCulture);
            }
        }
        
        public static string DetailsCheckBoxText {
            get {
                return ResourceManager.GetString("DetailsCheckBoxText", resourceCulture);
            }
        }
        
        public static string DialogAddToFavoritesMenuString {
            get {
                return ResourceManager.GetString("DialogAddToFavoritesMenuString", resourceCulture);
            }
        }
        
        public static string DialogConfirmationTitle {
            get {
                return ResourceManager.GetString("DialogConfirmationTitle", resourceCulture);
            }
        }
        
        public static string DialogDoNotShowAgainLabel {
            get {
                return ResourceManager.GetString("DialogDoNotShowAgainLabel", resourceCulture);
            }
        }
        
        public static string DialogErrorTitle {
            get {
                return ResourceManager.GetString("DialogErrorTitle", resourceCulture);
            }
        }
        
        public static string DialogFavoritesMaxedErrorMessage {
            get {
                return ResourceManager.GetString("DialogFavoritesMaxedErrorMessage", resourceCulture);
            }
        }
        
        public static string DialogNoButtonLabel {
            get {
                return ResourceManager.GetString("DialogNoButtonLabel", resourceCulture);
            }
        }
        
        public static string DialogRemoveFromFavoritesMenuString {
            get {
                return ResourceManager.GetString("DialogRemoveFromFavoritesMenuString", resourceCulture);
            }
        }
        
        public static string DialogYesButtonLabel {
            get {
                return ResourceManager.GetString("DialogYesButtonLabel", resourceCulture);
            }
        }
        
        public static string DisabledNotApplicableCellLabel {
            get {
                return ResourceManager.GetString("DisabledNotApplicableCellLabel", resourceCulture);
            }
        }
        
        public static string DiscountFactor {
            get {
                return ResourceManager.GetString("DiscountFactor", resourceCulture);
            }
        }
        
        public static string DisplayAttributesEmptyLabel {
            get {
                return ResourceManager.GetString("DisplayAttributesEmptyLabel", resourceCulture);
            }
        }
        
        public static string DisplayOptions {
            get {
                return ResourceManager.GetString("DisplayOptions", resourceCulture);
            }
        }
        
        public static string DPrjBoxDesc {
            get {
                return ResourceManager.GetString("DPrjBoxDesc", resourceCulture);
            }
        }
        
        public static string DPRJLabel {
            get {
                return ResourceManager.GetString("DPRJLabel", resourceCulture);
            }
        }
        
        public static string DrillingScheduleHeader {
            get {
                return ResourceManager.GetString("DrillingScheduleHeader", resourceCulture);
            }
        }
        
        public static string Duplicate {
            get {
                return ResourceManager.GetString("Duplicate", resourceCulture);
            }
        }
        
        public static string DuplicateScenarioLabel {
            get {
                return ResourceManager.GetString("DuplicateScenarioLabel", resourceCulture);
            }
        }
        
        public static string DuplicateScenariosLabel {
            get {
                return ResourceManager.GetString("DuplicateScenariosLabel", resourceCulture);
            }
        }
        
        public static string DuplicateSelectedScenario {
            get {
                return ResourceManager.GetString("DuplicateSelectedScenario", resourceCulture);
            }
        }
        
        public static string Earliest {
            get {
                return ResourceManager.GetString("Earliest", resourceCulture);
            }
        }
        
        public static string Earliest_Tooltip {
            get {
                return ResourceManager.GetString("Earliest_Tooltip", resourceCulture);
            }
        }
        
        public static string EarliestProductSOP {
            get {
                return ResourceManager.GetString("EarliestProductSOP", resourceCulture);
            }
        }
        
        public static string EclCellText {
            get {
                return ResourceManager.GetString("EclCellText", resourceCulture);
            }
        }
        
        public static string EcLLabelText {
            get {
                return ResourceManager.GetString("EcLLabelText", resourceCulture);
            }
        }
        
        public static string EcLYearsLabelText {
            get {
                return ResourceManager.GetString("EcLYearsLabelText", resourceCulture);
            }
        }
        
        public static string EcoCutOffNote {
            get {
                return ResourceManager.GetString("EcoCutOffNote", resourceCulture);
            }
        }
        
        public static string EcoIndicatorsCheckText {
            get {
                return ResourceManager.GetString("EcoIndicatorsCheckText", resourceCulture);
            }
        }
        
        public static string EcoIndicatorsGroup {
            get {
                return ResourceManager.GetString("EcoIndicatorsGroup", resourceCulture);
            }
        }
        
        public static string EcoLimitText {
            get {
                return ResourceManager.GetString("EcoLimitText", resourceCulture);
            }
        }
        
        public static string EconomicCutOffsText {
            get {
                return ResourceManager.GetString("EconomicCutOffsText", resourceCulture);
            }
        }
        
        public static string EconomicGroupCaseMenuText {
            get {
                return ResourceManager.GetString("EconomicGroupCaseMenuText", resourceCulture);
            }
        }
        
        public static string EconomicModelsLabelText {
            get {
                return ResourceManager.GetString("EconomicModelsLabelText", resourceCulture);
            }
        }
        
        public static string EconomicsGroup {
            get {
                return ResourceManager.GetString("EconomicsGroup", resourceCulture);
            }
        }
        
        public static string EcoOptions {
            get {
                return ResourceManager.GetString("EcoOptions", resourceCulture);
            }
        }
        
        public static string EcoOptionsTabText {
            get {
                return ResourceManager.GetString("EcoOptionsTabText", resourceCulture);
            }
        }
        
        public static string EditCopy {
            get {
                return ResourceManager.GetString("EditCopy", resourceCulture);
            }
        }
        
        public static string EditCut {
            get {
                return ResourceManager.GetString("EditCut", resourceCulture);
            }
        }
        
        public static string EditFiscalFormTooltip {
            get {
                return ResourceManager.GetString("EditFiscalFormTooltip", resourceCulture);
            }
        }
        
        public static string EditFormTitle {
            get {
                return ResourceManager.GetString("EditFormTitle", resourceCulture);
            }
        }
        
        public static string EditGraphTitle {
            get {
                return ResourceManager.GetString("EditGraphTitle", resourceCulture);
            }
        }
        
        public static string EditGraphTitleMenu {
            get {
                return ResourceManager.GetString("EditGraphTitleMenu", resourceCulture);
            }
        }
        
        public static string EditPaste {
            get {
                return ResourceManager.GetString("EditPaste", resourceCulture);
            }
        }
        
        public static string EditRedo {
            get {
                return ResourceManager.GetString("EditRedo", resourceCulture);
            }
        }
        
        public static string EditReportDesc {
            get {
                return ResourceManager.GetString("EditReportDesc", resourceCulture);
            }
        }
        
        public static string EditReportGroupNameDesc {
            get {
                return ResourceManager.GetString("EditReportGroupNameDesc", resourceCulture);
            }
        }
        
        public static string EditReportGroupNameLabel {
            get {
                return ResourceManager.GetString("EditReportGroupNameLabel", resourceCulture);
            }
        }
        
        public static string EditReportLabel {
            get {
                return ResourceManager.GetString("EditReportLabel", resourceCulture);
            }
        }
        
        public static string EditSelectAll {
            get {
                return ResourceManager.GetString("EditSelectAll", resourceCulture);
            }
        }
        
        public static string EditTitles {
            get {
                return ResourceManager.GetString("EditTitles", resourceCulture);
            }
        }
        
        public static string EditTitlesDescription {
            get {
                return ResourceManager.GetString("EditTitlesDescription", resourceCulture);
            }
        }
        
        public static string EditUndo {
            get {
                return ResourceManager.GetString("EditUndo", resourceCulture);
            }
        }
        
        public static string EditUnselectAll {
            get {
                return ResourceManager.GetString("EditUnselectAll", resourceCulture);
            }
        }
        
        public static string EditUnselectAllCases {
            get {
                return ResourceManager.GetString("EditUnselectAllCases", resourceCulture);
            }
        }
        
        public static string email {
            get {
                return ResourceManager.GetString("email", resourceCulture);
            }
        }
        
        public static string EmptyRadioText {
            get {
                return ResourceManager.GetString("EmptyRadioText", resourceCulture);
            }
        }
        
        public static string EnterText {
            get {
                return ResourceManager.GetString("EnterText", resourceCulture);
            }
        }
        
        public static string EquivalenceAddProductToolTip {
            get {
                return ResourceManager.GetString("EquivalenceAddProductToolTip", resourceCulture);
            }
        }
        
        public static string EURButtonDesc {
            get {
                return ResourceManager.GetString("EURButtonDesc", resourceCulture);
            }
        }
        
        public static string EURLabelDesc {
            get {
                return ResourceManager.GetString("EURLabelDesc", resourceCulture);
            }
        }
        
        public static string EURsGroup {
            get {
                return ResourceManager.GetString("EURsGroup", resourceCulture);
            }
        }
        
        public static string ExcludeCase {
            get {
                return ResourceManager.GetString("ExcludeCase", resourceCulture);
            }
        }
        
        public static string ExcludeCashIndividual {
            get {
                return ResourceManager.GetString("ExcludeCashIndividual", resourceCulture);
            }
        }
        
        public static string ExcludeGross {
            get {
                return ResourceManager.GetString("ExcludeGross", resourceCulture);
            }
        }
        
        public static string ExcludeSubcategoriesText {
            get {
                return ResourceManager.GetString("ExcludeSubcategoriesText", resourceCulture);
            }
        }
        
        public static string ExcludeVolumesIndividual {
            get {
                return ResourceManager.GetString("ExcludeVolumesIndividual", resourceCulture);
            }
        }
        
        public static string ExcludeVolumesSummary {
            get {
                return ResourceManager.GetString("ExcludeVolumesSummary", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string ExitForecast {
            get {
                return ResourceManager.GetString("ExitForecast", resourceCulture);
            }
        }
        
        public static string ExitForecastDesc {
            get {
                return ResourceManager.GetString("ExitForecastDesc", resourceCulture);
            }
        }
        
        public static string ExitToolTipHeader {
            get {
                return ResourceManager.GetString("ExitToolTipHeader", resourceCulture);
            }
        }
        
        public static string ExitToolTipHeaderDesc {
            get {
                return ResourceManager.GetString("ExitToolTipHeaderDesc", resourceCulture);
            }
        }
        
        public static string ExitWalk {
            get {
                return ResourceManager.GetString("ExitWalk", resourceCulture);
            }
        }
        
        public static string ExitWalkDesc {
            get {
                return ResourceManager.GetString("ExitWalkDesc", resourceCulture);
            }
        }
        
        public static string ExpandAllMenuText {
            get {
                return ResourceManager.GetString("ExpandAllMenuText", resourceCulture);
            }
        }
        
        public static string ExpandCollapseToggleDesc {
            get {
                return ResourceManager.GetString("ExpandCollapseToggleDesc", resourceCulture);
            }
        }
        
        public static string Expenses {
            get {
                return ResourceManager.GetString("Expenses", resourceCulture);
            }
        }
        
        public static string ExpensesTabText {
            get {
                return ResourceManager.GetString("ExpensesTabText", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExtendedLife {
            get {
                return ResourceManager.GetString("ExtendedLife", resourceCulture);
            }
        }
        
        public static string Favorite {
            get {
                return ResourceManager.GetString("Favorite", resourceCulture);
            }
        }
        
        public static string FieldLabelText {
            get {
                return ResourceManager.GetString("FieldLabelText", resourceCulture);
            }
        }
        
        public static string FilledRadioText {
            get {
                return ResourceManager.GetString("FilledRadioText", resourceCulture);
            }
        }
        
        public static string FilterBox {
            get {
                return ResourceManager.GetString("FilterBox", resourceCulture);
            }
        }
        
        public static string FilterBoxDesc {
            get {
                return ResourceManager.GetString("FilterBoxDesc", resourceCulture);
            }
        }
        
        public static string FilterCasesTitle {
            get {
                return ResourceManager.GetString("FilterCasesTitle", resourceCulture);
            }
        }
        
        public static string FilterCasesTitleDesc {
            get {
                return ResourceManager.GetString("FilterCasesTitleDesc", resourceCulture);
            }
        }
        
        public static string FilterDialogDefaultGroupLabel {
            get {
                return ResourceManager.GetString("FilterDialogDefaultGroupLabel", resourceCulture);
            }
        }
        
        public static string FilterDialogDeleteConfirmation {
            get {
                return ResourceManager.GetString("FilterDialogDeleteConfirmation", resourceCulture);
            }
        }
        
        public static string FilterDialogDeleteError {
            get {
                return ResourceManager.GetString("FilterDialogDeleteError", resourceCulture);
            }
        }
        
        public static string FilterDialogGroupOperatorString {
            get {
                return ResourceManager.GetString("FilterDialogGroupOperatorString", resourceCulture);
            }
        }
        
        public static string FilterDialogNewFilterString {
            get {
                return ResourceManager.GetString("FilterDialogNewFilterString", resourceCulture);
            }
        }
        
        public static string FilterDialogNewFilterStringDesc {
            get {
                return ResourceManager.GetString("FilterDialogNewFilterStringDesc", resourceCulture);
            }
        }
        
        public static string FilterDialogNoFilterString {
            get {
                return ResourceManager.GetString("FilterDialogNoFilterString", resourceCulture);
            }
        }
        
        public static string FilterDialogOverwriteString {
            get {
                return ResourceManager.GetString("FilterDialogOverwriteString", resourceCulture);
            }
        }
        
        public static string FilterDialogSaveError {
            get {
                return ResourceManager.GetString("FilterDialogSaveError", resourceCulture);
            }
        }
        
        public static string FilterDialogTitle {
            get {
                return ResourceManager.GetString("FilterDialogTitle", resourceCulture);
            }
        }
        
        public static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        
        public static string FilterTextBackground {
            get {
                return ResourceManager.GetString("FilterTextBackground", resourceCulture);
            }
        }
        
        public static string FiscalFormRequiresTemplatesMessage {
            get {
                return ResourceManager.GetString("FiscalFormRequiresTemplatesMessage", resourceCulture);
            }
        }
        
        public static string FiscalFormRequiresTemplatesTitle {
            get {
                return ResourceManager.GetString("FiscalFormRequiresTemplatesTitle", resourceCulture);
            }
        }
    }
}
