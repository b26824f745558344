namespace PRIVARA.Resources.Properties {
    public partial class UIResources {
        
        public static string LoginCanadaLicenseLabel {
            get {
                return ResourceManager.GetString("LoginCanadaLicenseLabel", resourceCulture);
            }
        }
        
        public static string LoginCopyrightLabel {
            get {
                return ResourceManager.GetString("LoginCopyrightLabel", resourceCulture);
            }
        }
        
        public static string LoginLabelText {
            get {
                return ResourceManager.GetString("LoginLabelText", resourceCulture);
            }
        }
        
        public static string LoginLicensedModelsLabel {
            get {
                return ResourceManager.GetString("LoginLicensedModelsLabel", resourceCulture);
            }
        }
        
        public static string LoginLicenseLabel {
            get {
                return ResourceManager.GetString("LoginLicenseLabel", resourceCulture);
            }
        }
        
        public static string LoginTitleLabel {
            get {
                return ResourceManager.GetString("LoginTitleLabel", resourceCulture);
            }
        }
        
        public static string LoginUnregisteredUserLabel {
            get {
                return ResourceManager.GetString("LoginUnregisteredUserLabel", resourceCulture);
            }
        }
        
        public static string LoginUSLicenseLabel {
            get {
                return ResourceManager.GetString("LoginUSLicenseLabel", resourceCulture);
            }
        }
        
        public static string LoginValidatingLabel {
            get {
                return ResourceManager.GetString("LoginValidatingLabel", resourceCulture);
            }
        }
        
        public static string LoginValidatingPeriodLabel {
            get {
                return ResourceManager.GetString("LoginValidatingPeriodLabel", resourceCulture);
            }
        }
        
        public static string LoginVersionLabel {
            get {
                return ResourceManager.GetString("LoginVersionLabel", resourceCulture);
            }
        }
        
        public static string LoginWindowText {
            get {
                return ResourceManager.GetString("LoginWindowText", resourceCulture);
            }
        }
        
        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        public static string LogoutButtonDescription {
            get {
                return ResourceManager.GetString("LogoutButtonDescription", resourceCulture);
            }
        }
        
        public static string LongitudeLabelText {
            get {
                return ResourceManager.GetString("LongitudeLabelText", resourceCulture);
            }
        }
        
        public static string LongLatDatumLabelText {
            get {
                return ResourceManager.GetString("LongLatDatumLabelText", resourceCulture);
            }
        }
        
        public static string LowerPerfLabelText {
            get {
                return ResourceManager.GetString("LowerPerfLabelText", resourceCulture);
            }
        }
        
        public static string LowPermText {
            get {
                return ResourceManager.GetString("LowPermText", resourceCulture);
            }
        }
        
        public static string MajorEUR {
            get {
                return ResourceManager.GetString("MajorEUR", resourceCulture);
            }
        }
        
        public static string MajorPhaseLabelText {
            get {
                return ResourceManager.GetString("MajorPhaseLabelText", resourceCulture);
            }
        }
        
        public static string MajorSOP {
            get {
                return ResourceManager.GetString("MajorSOP", resourceCulture);
            }
        }
        
        public static string Manage {
            get {
                return ResourceManager.GetString("Manage", resourceCulture);
            }
        }
        
        public static string ManagePortfolios {
            get {
                return ResourceManager.GetString("ManagePortfolios", resourceCulture);
            }
        }
        
        public static string ManagePortfoliosDesc {
            get {
                return ResourceManager.GetString("ManagePortfoliosDesc", resourceCulture);
            }
        }
        
        public static string ManageScenariosQualifiers {
            get {
                return ResourceManager.GetString("ManageScenariosQualifiers", resourceCulture);
            }
        }
        
        public static string ManageScenariosQualifiersDesc {
            get {
                return ResourceManager.GetString("ManageScenariosQualifiersDesc", resourceCulture);
            }
        }
        
        public static string ManageViews {
            get {
                return ResourceManager.GetString("ManageViews", resourceCulture);
            }
        }
        
        public static string ManageViewsTitle {
            get {
                return ResourceManager.GetString("ManageViewsTitle", resourceCulture);
            }
        }
        
        public static string MassSelect {
            get {
                return ResourceManager.GetString("MassSelect", resourceCulture);
            }
        }
        
        public static string MaxEcoText {
            get {
                return ResourceManager.GetString("MaxEcoText", resourceCulture);
            }
        }
        
        public static string MaxEcoYears {
            get {
                return ResourceManager.GetString("MaxEcoYears", resourceCulture);
            }
        }
        
        public static string Merge {
            get {
                return ResourceManager.GetString("Merge", resourceCulture);
            }
        }
        
        public static string MergeLoginTitle {
            get {
                return ResourceManager.GetString("MergeLoginTitle", resourceCulture);
            }
        }
        
        public static string MergeWizardAvailableCriteriaHeader {
            get {
                return ResourceManager.GetString("MergeWizardAvailableCriteriaHeader", resourceCulture);
            }
        }
        
        public static string MergeWizardAvailableOptionsHeader {
            get {
                return ResourceManager.GetString("MergeWizardAvailableOptionsHeader", resourceCulture);
            }
        }
        
        public static string MergeWizardAvailableScenarioHeader {
            get {
                return ResourceManager.GetString("MergeWizardAvailableScenarioHeader", resourceCulture);
            }
        }
        
        public static string MergeWizardBackButtonText {
            get {
                return ResourceManager.GetString("MergeWizardBackButtonText", resourceCulture);
            }
        }
        
        public static string MergeWizardBackupDataBaseButtonText {
            get {
                return ResourceManager.GetString("MergeWizardBackupDataBaseButtonText", resourceCulture);
            }
        }
        
        public static string MergeWizardBlankDatabaseError {
            get {
                return ResourceManager.GetString("MergeWizardBlankDatabaseError", resourceCulture);
            }
        }
        
        public static string MergeWizardBlankPasswordError {
            get {
                return ResourceManager.GetString("MergeWizardBlankPasswordError", resourceCulture);
            }
        }
        
        public static string MergeWizardBlankServerError {
            get {
                return ResourceManager.GetString("MergeWizardBlankServerError", resourceCulture);
            }
        }
        
        public static string MergeWizardBlankUserNameError {
            get {
                return ResourceManager.GetString("MergeWizardBlankUserNameError", resourceCulture);
            }
        }
        
        public static string MergeWizardBroadcastChangesDialogApplyButtonText {
            get {
                return ResourceManager.GetString("MergeWizardBroadcastChangesDialogApplyButtonText", resourceCulture);
            }
        }
        
        public static string MergeWizardBroadcastChangesDialogBeingAppliedMessage {
            get {
                return ResourceManager.GetString("MergeWizardBroadcastChangesDialogBeingAppliedMessage", resourceCulture);
            }
        }
        
        public static string MergeWizardBroadcastChangesDialogConfirmMessage {
            get {
                return ResourceManager.GetString("MergeWizardBroadcastChangesDialogConfirmMessage", resourceCulture);
            }
        }
        
        public static string MergeWizardBroadcastChangesDialogMessage {
            get {
                return ResourceManager.GetString("MergeWizardBroadcastChangesDialogMessage", resourceCulture);
            }
        }
        
        public static string MergeWizardBroadcastChangesDialogSentMessage {
            get {
                return ResourceManager.GetString("MergeWizardBroadcastChangesDialogSentMessage", resourceCulture);
            }
        }
        
        public static string MergeWizardBroadcastChangesDialogTitle {
            get {
                return ResourceManager.GetString("MergeWizardBroadcastChangesDialogTitle", resourceCulture);
            }
        }
        
        public static string MergeWizardDialogRightTitle {
            get {
                return ResourceManager.GetString("MergeWizardDialogRightTitle", resourceCulture);
            }
        }
        
        public static string MergeWizardDialogTitle {
            get {
                return ResourceManager.GetString("MergeWizardDialogTitle", resourceCulture);
            }
        }
        
        public static string MergeWizardExportLogButtonText {
            get {
                return ResourceManager.GetString("MergeWizardExportLogButtonText", resourceCulture);
            }
        }
        
        public static string MergeWizardFilterFieldWatermark {
            get {
                return ResourceManager.GetString("MergeWizardFilterFieldWatermark", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepAuthenticationCheckBoxText {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepAuthenticationCheckBoxText", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepCancelButtonText {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepCancelButtonText", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepDatabaseLabel {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepDatabaseLabel", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepLoginButtonText {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepLoginButtonText", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepName {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepName", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepPasswordLabel {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepPasswordLabel", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepServerLabel {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepServerLabel", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepStorePasswordCheckBoxText {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepStorePasswordCheckBoxText", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepUserNameLabel {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepUserNameLabel", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginStepViewHeadingText {
            get {
                return ResourceManager.GetString("MergeWizardLoginStepViewHeadingText", resourceCulture);
            }
        }
        
        public static string MergeWizardLoginTargetDBError {
            get {
                return ResourceManager.GetString("MergeWizardLoginTargetDBError", resourceCulture);
            }
        }
        
        public static string MergeWizardNextButtonTextClose {
            get {
                return ResourceManager.GetString("MergeWizardNextButtonTextClose", resourceCulture);
            }
        }
        
        public static string MergeWizardNextButtonTextMerge {
            get {
                return ResourceManager.GetString("MergeWizardNextButtonTextMerge", resourceCulture);
            }
        }
        
        public static string MergeWizardNextButtonTextNext {
            get {
                return ResourceManager.GetString("MergeWizardNextButtonTextNext", resourceCulture);
            }
        }
        
        public static string MergeWizardNoProjectInSourceError {
            get {
                return ResourceManager.GetString("MergeWizardNoProjectInSourceError", resourceCulture);
            }
        }
        
        public static string MergeWizardRemoveDroppedSelectionButtonToolTip {
            get {
                return ResourceManager.GetString("MergeWizardRemoveDroppedSelectionButtonToolTip", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectCriteriaStepCriteriaGroupHeader1Text {
            get {
                return ResourceManager.GetString("MergeWizardSelectCriteriaStepCriteriaGroupHeader1Text", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectCriteriaStepCriteriaGroupHeader2Text {
            get {
                return ResourceManager.GetString("MergeWizardSelectCriteriaStepCriteriaGroupHeader2Text", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectCriteriaStepEmptyCriteriaLabelText {
            get {
                return ResourceManager.GetString("MergeWizardSelectCriteriaStepEmptyCriteriaLabelText", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectCriteriaStepName {
            get {
                return ResourceManager.GetString("MergeWizardSelectCriteriaStepName", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectCriteriaStepNoMatchCheckBoxText {
            get {
                return ResourceManager.GetString("MergeWizardSelectCriteriaStepNoMatchCheckBoxText", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectCriteriaStepViewHeadingText {
            get {
                return ResourceManager.GetString("MergeWizardSelectCriteriaStepViewHeadingText", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectedCriteriaHeader {
            get {
                return ResourceManager.GetString("MergeWizardSelectedCriteriaHeader", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectedScenariosHeader {
            get {
                return ResourceManager.GetString("MergeWizardSelectedScenariosHeader", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectOptionsStepName {
            get {
                return ResourceManager.GetString("MergeWizardSelectOptionsStepName", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectOptionsStepViewHeadingText {
            get {
                return ResourceManager.GetString("MergeWizardSelectOptionsStepViewHeadingText", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectScenarioStepEmptyScenarioLabelText {
            get {
                return ResourceManager.GetString("MergeWizardSelectScenarioStepEmptyScenarioLabelText", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectScenarioStepName {
            get {
                return ResourceManager.GetString("MergeWizardSelectScenarioStepName", resourceCulture);
            }
        }
        
        public static string MergeWizardSelectScenarioStepViewHeadingText {
            get {
                return ResourceManager.GetString("MergeWizardSelectScenarioStepViewHeadingText", resourceCulture);
            }
        }
        
        public static string MergeWizardShowMergeLogStepName {
            get {
                return ResourceManager.GetString("MergeWizardShowMergeLogStepName", resourceCulture);
            }
        }
        
        public static string MergeWizardSourceConnectionError {
            get {
                return ResourceManager.GetString("MergeWizardSourceConnectionError", resourceCulture);
            }
        }
        
        public static string MergeWizardSourceTargetSameError {
            get {
                return ResourceManager.GetString("MergeWizardSourceTargetSameError", resourceCulture);
            }
        }
        
        public static string MinEcoYears {
            get {
                return ResourceManager.GetString("MinEcoYears", resourceCulture);
            }
        }
        
        public static string MinorEUR {
            get {
                return ResourceManager.GetString("MinorEUR", resourceCulture);
            }
        }
        
        public static string MinorPhaseLabelText {
            get {
                return ResourceManager.GetString("MinorPhaseLabelText", resourceCulture);
            }
        }
        
        public static string MinorSOP {
            get {
                return ResourceManager.GetString("MinorSOP", resourceCulture);
            }
        }
        
        public static string MiscGraphSettings {
            get {
                return ResourceManager.GetString("MiscGraphSettings", resourceCulture);
            }
        }
        
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        public static string ModelActionAddLabel {
            get {
                return ResourceManager.GetString("ModelActionAddLabel", resourceCulture);
            }
        }
        
        public static string ModelActionMultiplyLabel {
            get {
                return ResourceManager.GetString("ModelActionMultiplyLabel", resourceCulture);
            }
        }
        
        public static string ModelActionPercentLabel {
            get {
                return ResourceManager.GetString("ModelActionPercentLabel", resourceCulture);
            }
        }
        
        public static string ModelAppliedTooltip {
            get {
                return ResourceManager.GetString("ModelAppliedTooltip", resourceCulture);
            }
        }
        
        public static string ModelEditorAddProductToolTip {
            get {
                return ResourceManager.GetString("ModelEditorAddProductToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorAddSegmentToolTip {
            get {
                return ResourceManager.GetString("ModelEditorAddSegmentToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorCapLabel {
            get {
                return ResourceManager.GetString("ModelEditorCapLabel", resourceCulture);
            }
        }
        
        public static string ModelEditorConfigureModelToolTip {
            get {
                return ResourceManager.GetString("ModelEditorConfigureModelToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteModelConfirmation {
            get {
                return ResourceManager.GetString("ModelEditorDeleteModelConfirmation", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteModelToolTip {
            get {
                return ResourceManager.GetString("ModelEditorDeleteModelToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteProductConfirmation {
            get {
                return ResourceManager.GetString("ModelEditorDeleteProductConfirmation", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteProductsConfirmation {
            get {
                return ResourceManager.GetString("ModelEditorDeleteProductsConfirmation", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteProductsToolTip {
            get {
                return ResourceManager.GetString("ModelEditorDeleteProductsToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteProductToolTip {
            get {
                return ResourceManager.GetString("ModelEditorDeleteProductToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorDeleteSegmentToolTip {
            get {
                return ResourceManager.GetString("ModelEditorDeleteSegmentToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorModelInUseNotification {
            get {
                return ResourceManager.GetString("ModelEditorModelInUseNotification", resourceCulture);
            }
        }
        
        public static string ModelEditorModelNameEmptyError {
            get {
                return ResourceManager.GetString("ModelEditorModelNameEmptyError", resourceCulture);
            }
        }
        
        public static string ModelEditorModelNameExistsError {
            get {
                return ResourceManager.GetString("ModelEditorModelNameExistsError", resourceCulture);
            }
        }
        
        public static string ModelEditorMonthsLabel {
            get {
                return ResourceManager.GetString("ModelEditorMonthsLabel", resourceCulture);
            }
        }
        
        public static string ModelEditorNewModelCount {
            get {
                return ResourceManager.GetString("ModelEditorNewModelCount", resourceCulture);
            }
        }
        
        public static string ModelEditorNewModelLabel {
            get {
                return ResourceManager.GetString("ModelEditorNewModelLabel", resourceCulture);
            }
        }
        
        public static string ModelEditorOptionsToolTip {
            get {
                return ResourceManager.GetString("ModelEditorOptionsToolTip", resourceCulture);
            }
        }
        
        public static string ModelEditorPercentLabel {
            get {
                return ResourceManager.GetString("ModelEditorPercentLabel", resourceCulture);
            }
        }
        
        public static string ModelEditorStartDateLabel {
            get {
                return ResourceManager.GetString("ModelEditorStartDateLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsActionLabel {
            get {
                return ResourceManager.GetString("ModelOptionsActionLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsCurrencyLabel {
            get {
                return ResourceManager.GetString("ModelOptionsCurrencyLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsFixedLabel {
            get {
                return ResourceManager.GetString("ModelOptionsFixedLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsMajorPhaseCapLabel {
            get {
                return ResourceManager.GetString("ModelOptionsMajorPhaseCapLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsOverrideCapLabel {
            get {
                return ResourceManager.GetString("ModelOptionsOverrideCapLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsTitleLabel {
            get {
                return ResourceManager.GetString("ModelOptionsTitleLabel", resourceCulture);
            }
        }
        
        public static string ModelOptionsUnitLabel {
            get {
                return ResourceManager.GetString("ModelOptionsUnitLabel", resourceCulture);
            }
        }
        
        public static string MonthlyHistory {
            get {
                return ResourceManager.GetString("MonthlyHistory", resourceCulture);
            }
        }
        
        public static string MonthlyHistoryTabText {
            get {
                return ResourceManager.GetString("MonthlyHistoryTabText", resourceCulture);
            }
        }
        
        public static string months {
            get {
                return ResourceManager.GetString("months", resourceCulture);
            }
        }
        
        public static string MouseMoves {
            get {
                return ResourceManager.GetString("MouseMoves", resourceCulture);
            }
        }
        
        public static string MTDLabelText {
            get {
                return ResourceManager.GetString("MTDLabelText", resourceCulture);
            }
        }
        
        public static string MultiPointDesc {
            get {
                return ResourceManager.GetString("MultiPointDesc", resourceCulture);
            }
        }
        
        public static string MultiPointLabel {
            get {
                return ResourceManager.GetString("MultiPointLabel", resourceCulture);
            }
        }
        
        public static string MultiScenarioReportDialogTitle {
            get {
                return ResourceManager.GetString("MultiScenarioReportDialogTitle", resourceCulture);
            }
        }
        
        public static string MustBeNumber {
            get {
                return ResourceManager.GetString("MustBeNumber", resourceCulture);
            }
        }
        
        public static string Navigation {
            get {
                return ResourceManager.GetString("Navigation", resourceCulture);
            }
        }
        
        public static string NetworkLicense {
            get {
                return ResourceManager.GetString("NetworkLicense", resourceCulture);
            }
        }
        
        public static string NetworkUsers {
            get {
                return ResourceManager.GetString("NetworkUsers", resourceCulture);
            }
        }
        
        public static string NewCase {
            get {
                return ResourceManager.GetString("NewCase", resourceCulture);
            }
        }
        
        public static string NewFiscalmodellinks {
            get {
                return ResourceManager.GetString("NewFiscalmodellinks", resourceCulture);
            }
        }
        
        public static string NewFormTitle {
            get {
                return ResourceManager.GetString("NewFormTitle", resourceCulture);
            }
        }
        
        public static string NewGraph {
            get {
                return ResourceManager.GetString("NewGraph", resourceCulture);
            }
        }
        
        public static string NewGraphAnnotation {
            get {
                return ResourceManager.GetString("NewGraphAnnotation", resourceCulture);
            }
        }
        
        public static string NewGraphDesc {
            get {
                return ResourceManager.GetString("NewGraphDesc", resourceCulture);
            }
        }
        
        public static string NewGraphMessageBoxBody {
            get {
                return ResourceManager.GetString("NewGraphMessageBoxBody", resourceCulture);
            }
        }
        
        public static string NewGraphMessageBoxCancelButton {
            get {
                return ResourceManager.GetString("NewGraphMessageBoxCancelButton", resourceCulture);
            }
        }
        
        public static string NewGraphMessageBoxRCButton {
            get {
                return ResourceManager.GetString("NewGraphMessageBoxRCButton", resourceCulture);
            }
        }
        
        public static string NewGraphMessageBoxRTButton {
            get {
                return ResourceManager.GetString("NewGraphMessageBoxRTButton", resourceCulture);
            }
        }
        
        public static string NewGraphMessageBoxTitle {
            get {
                return ResourceManager.GetString("NewGraphMessageBoxTitle", resourceCulture);
            }
        }
        
        public static string NewGraphRCGraphName {
            get {
                return ResourceManager.GetString("NewGraphRCGraphName", resourceCulture);
            }
        }
        
        public static string NewGraphRTGraphName {
            get {
                return ResourceManager.GetString("NewGraphRTGraphName", resourceCulture);
            }
        }
        
        public static string NewOneOverQGraphName {
            get {
                return ResourceManager.GetString("NewOneOverQGraphName", resourceCulture);
            }
        }
        
        public static string NewOneOverQLogGraphName {
            get {
                return ResourceManager.GetString("NewOneOverQLogGraphName", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string NextCaseDesc {
            get {
                return ResourceManager.GetString("NextCaseDesc", resourceCulture);
            }
        }
        
        public static string NoCaseSelected {
            get {
                return ResourceManager.GetString("NoCaseSelected", resourceCulture);
            }
        }
        
        public static string NoLabel {
            get {
                return ResourceManager.GetString("NoLabel", resourceCulture);
            }
        }
        
        public static string NonEcoGroupCaseMenuText {
            get {
                return ResourceManager.GetString("NonEcoGroupCaseMenuText", resourceCulture);
            }
        }
        
        public static string NoProjectionSegmentText {
            get {
                return ResourceManager.GetString("NoProjectionSegmentText", resourceCulture);
            }
        }
        
        public static string NoProjectionSegmentTextArpsWindow {
            get {
                return ResourceManager.GetString("NoProjectionSegmentTextArpsWindow", resourceCulture);
            }
        }
        
        public static string NormalizedCannotDeleteToolTip {
            get {
                return ResourceManager.GetString("NormalizedCannotDeleteToolTip", resourceCulture);
            }
        }
        
        public static string NormalizedCurve {
            get {
                return ResourceManager.GetString("NormalizedCurve", resourceCulture);
            }
        }
        
        public static string NormCurve {
            get {
                return ResourceManager.GetString("NormCurve", resourceCulture);
            }
        }
        
        public static string NoteLabelText {
            get {
                return ResourceManager.GetString("NoteLabelText", resourceCulture);
            }
        }
        
        public static string NothingSelected {
            get {
                return ResourceManager.GetString("NothingSelected", resourceCulture);
            }
        }
        
        public static string NotifyInteractionOkButtonLabel {
            get {
                return ResourceManager.GetString("NotifyInteractionOkButtonLabel", resourceCulture);
            }
        }
        
        public static string NpiLabelText {
            get {
                return ResourceManager.GetString("NpiLabelText", resourceCulture);
            }
        }
        
        public static string NriLabelText {
            get {
                return ResourceManager.GetString("NriLabelText", resourceCulture);
            }
        }
        
        public static string NullProjections {
            get {
                return ResourceManager.GetString("NullProjections", resourceCulture);
            }
        }
        
        public static string NullProjectionsDesc {
            get {
                return ResourceManager.GetString("NullProjectionsDesc", resourceCulture);
            }
        }
        
        public static string Offset {
            get {
                return ResourceManager.GetString("Offset", resourceCulture);
            }
        }
        
        public static string OffshoreText {
            get {
                return ResourceManager.GetString("OffshoreText", resourceCulture);
            }
        }
        
        public static string OilGathererLabelText {
            get {
                return ResourceManager.GetString("OilGathererLabelText", resourceCulture);
            }
        }
        
        public static string OKButtonText {
            get {
                return ResourceManager.GetString("OKButtonText", resourceCulture);
            }
        }
        
        public static string OnlineTutorials1ButtonText {
            get {
                return ResourceManager.GetString("OnlineTutorials1ButtonText", resourceCulture);
            }
        }
        
        public static string OnlineTutorials1Url {
            get {
                return ResourceManager.GetString("OnlineTutorials1Url", resourceCulture);
            }
        }
        
        public static string OnlineTutorials2ButtonText {
            get {
                return ResourceManager.GetString("OnlineTutorials2ButtonText", resourceCulture);
            }
        }
        
        public static string OnlineTutorials2Url {
            get {
                return ResourceManager.GetString("OnlineTutorials2Url", resourceCulture);
            }
        }
        
        public static string OnlineTutorials3ButtonText {
            get {
                return ResourceManager.GetString("OnlineTutorials3ButtonText", resourceCulture);
            }
        }
        
        public static string OnlineTutorials3Url {
            get {
                return ResourceManager.GetString("OnlineTutorials3Url", resourceCulture);
            }
        }
        
        public static string OnlineTutorialsButtonText {
            get {
                return ResourceManager.GetString("OnlineTutorialsButtonText", resourceCulture);
            }
        }
        
        public static string OnlineTutorialsMainUrl {
            get {
                return ResourceManager.GetString("OnlineTutorialsMainUrl", resourceCulture);
            }
        }
        
        public static string OnlineTutorialsMenuText {
            get {
                return ResourceManager.GetString("OnlineTutorialsMenuText", resourceCulture);
            }
        }
        
        public static string OnshoreText {
            get {
                return ResourceManager.GetString("OnshoreText", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string OpenDockNavigator {
            get {
                return ResourceManager.GetString("OpenDockNavigator", resourceCulture);
            }
        }
        
        public static string OpenDockNavigatorDesc {
            get {
                return ResourceManager.GetString("OpenDockNavigatorDesc", resourceCulture);
            }
        }
        
        public static string OpensRegistrationSettings {
            get {
                return ResourceManager.GetString("OpensRegistrationSettings", resourceCulture);
            }
        }
        
        public static string OperatorLabelText {
            get {
                return ResourceManager.GetString("OperatorLabelText", resourceCulture);
            }
        }
        
        public static string OriginalPermitLabelText {
            get {
                return ResourceManager.GetString("OriginalPermitLabelText", resourceCulture);
            }
        }
        
        public static string ORRILabelText {
            get {
                return ResourceManager.GetString("ORRILabelText", resourceCulture);
            }
        }
        
        public static string OverrideRadioText {
            get {
                return ResourceManager.GetString("OverrideRadioText", resourceCulture);
            }
        }
        
        public static string OverrideTemplateValuesToolTip {
            get {
                return ResourceManager.GetString("OverrideTemplateValuesToolTip", resourceCulture);
            }
        }
        
        public static string Ownership {
            get {
                return ResourceManager.GetString("Ownership", resourceCulture);
            }
        }
        
        public static string OwnershipAllTitle {
            get {
                return ResourceManager.GetString("OwnershipAllTitle", resourceCulture);
            }
        }
        
        public static string OwnershipBlendedTitle {
            get {
                return ResourceManager.GetString("OwnershipBlendedTitle", resourceCulture);
            }
        }
        
        public static string OwnershipBlendedToolTip {
            get {
                return ResourceManager.GetString("OwnershipBlendedToolTip", resourceCulture);
            }
        }
        
        public static string OwnershipErrorTitle {
            get {
                return ResourceManager.GetString("OwnershipErrorTitle", resourceCulture);
            }
        }
        
        public static string OwnershipGroup {
            get {
                return ResourceManager.GetString("OwnershipGroup", resourceCulture);
            }
        }
        
        public static string OwnershipInterestError {
            get {
                return ResourceManager.GetString("OwnershipInterestError", resourceCulture);
            }
        }
        
        public static string OwnershipOutOfBalance {
            get {
                return ResourceManager.GetString("OwnershipOutOfBalance", resourceCulture);
            }
        }
        
        public static string OwnershipOutOfBalanceError {
            get {
                return ResourceManager.GetString("OwnershipOutOfBalanceError", resourceCulture);
            }
        }
        
        public static string OwnershipTabText {
            get {
                return ResourceManager.GetString("OwnershipTabText", resourceCulture);
            }
        }
        
        public static string PasswordLabelText {
            get {
                return ResourceManager.GetString("PasswordLabelText", resourceCulture);
            }
        }
        
        public static string PasswordStoreCheckBoxText {
            get {
                return ResourceManager.GetString("PasswordStoreCheckBoxText", resourceCulture);
            }
        }
        
        public static string PBMTDLabelText {
            get {
                return ResourceManager.GetString("PBMTDLabelText", resourceCulture);
            }
        }
        
        public static string PBTVDLabelText {
            get {
                return ResourceManager.GetString("PBTVDLabelText", resourceCulture);
            }
        }
        
        public static string PendingChangesLabel {
            get {
                return ResourceManager.GetString("PendingChangesLabel", resourceCulture);
            }
        }
        
        public static string percent {
            get {
                return ResourceManager.GetString("percent", resourceCulture);
            }
        }
        
        public static string PhaseConfigSaveConfirmation {
            get {
                return ResourceManager.GetString("PhaseConfigSaveConfirmation", resourceCulture);
            }
        }
        
        public static string PhaseConfigurationLabelText {
            get {
                return ResourceManager.GetString("PhaseConfigurationLabelText", resourceCulture);
            }
        }
        
        public static string PhaseConfigurations {
            get {
                return ResourceManager.GetString("PhaseConfigurations", resourceCulture);
            }
        }
        
        public static string PHDProductName {
            get {
                return ResourceManager.GetString("PHDProductName", resourceCulture);
            }
        }
        
        public static string PHDProductNameAbout {
            get {
                return ResourceManager.GetString("PHDProductNameAbout", resourceCulture);
            }
        }
    }
}
