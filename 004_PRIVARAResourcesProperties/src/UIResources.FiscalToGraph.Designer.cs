namespace PRIVARA.Resources.Properties {
    public partial class UIResources {
        
        public static string FiscalModelAvailableFormulaTabHeader {
            get {
                return ResourceManager.GetString("FiscalModelAvailableFormulaTabHeader", resourceCulture);
            }
        }
        
        public static string FiscalModelHierachyAddModelTooltip {
            get {
                return ResourceManager.GetString("FiscalModelHierachyAddModelTooltip", resourceCulture);
            }
        }
        
        public static string FiscalModelHierarchyHeader {
            get {
                return ResourceManager.GetString("FiscalModelHierarchyHeader", resourceCulture);
            }
        }
        
        public static string Fiscalmodellinks {
            get {
                return ResourceManager.GetString("Fiscalmodellinks", resourceCulture);
            }
        }
        
        public static string FiscalModelListHeader {
            get {
                return ResourceManager.GetString("FiscalModelListHeader", resourceCulture);
            }
        }
        
        public static string FiscalTermFormBuilderTitle {
            get {
                return ResourceManager.GetString("FiscalTermFormBuilderTitle", resourceCulture);
            }
        }
        
        public static string FiscalTerms {
            get {
                return ResourceManager.GetString("FiscalTerms", resourceCulture);
            }
        }
        
        public static string FiscalTermsHeader {
            get {
                return ResourceManager.GetString("FiscalTermsHeader", resourceCulture);
            }
        }
        
        public static string FixedDate {
            get {
                return ResourceManager.GetString("FixedDate", resourceCulture);
            }
        }
        
        public static string FixedNumberofYears {
            get {
                return ResourceManager.GetString("FixedNumberofYears", resourceCulture);
            }
        }
        
        public static string FixedXAxisCumValue {
            get {
                return ResourceManager.GetString("FixedXAxisCumValue", resourceCulture);
            }
        }
        
        public static string Fonts {
            get {
                return ResourceManager.GetString("Fonts", resourceCulture);
            }
        }
        
        public static string FontsColors_AfterTitle {
            get {
                return ResourceManager.GetString("FontsColors_AfterTitle", resourceCulture);
            }
        }
        
        public static string FontsColors_BeforeTitle {
            get {
                return ResourceManager.GetString("FontsColors_BeforeTitle", resourceCulture);
            }
        }
        
        public static string FontsColors_FadeToLabel {
            get {
                return ResourceManager.GetString("FontsColors_FadeToLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_FontSizeRangeValidation {
            get {
                return ResourceManager.GetString("FontsColors_FontSizeRangeValidation", resourceCulture);
            }
        }
        
        public static string FontsColors_GraphNoteFontSize {
            get {
                return ResourceManager.GetString("FontsColors_GraphNoteFontSize", resourceCulture);
            }
        }
        
        public static string FontsColors_GraphNoteFontSizePrinting {
            get {
                return ResourceManager.GetString("FontsColors_GraphNoteFontSizePrinting", resourceCulture);
            }
        }
        
        public static string FontsColors_GraphNoteFontSizeViewing {
            get {
                return ResourceManager.GetString("FontsColors_GraphNoteFontSizeViewing", resourceCulture);
            }
        }
        
        public static string FontsColors_GridColorLabel {
            get {
                return ResourceManager.GetString("FontsColors_GridColorLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_GridImageAlignmentLabel {
            get {
                return ResourceManager.GetString("FontsColors_GridImageAlignmentLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_GridImageLabel {
            get {
                return ResourceManager.GetString("FontsColors_GridImageLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_HistorySymbolSizeLabel {
            get {
                return ResourceManager.GetString("FontsColors_HistorySymbolSizeLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_MiscTitleLabel {
            get {
                return ResourceManager.GetString("FontsColors_MiscTitleLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_NoneForImageList {
            get {
                return ResourceManager.GetString("FontsColors_NoneForImageList", resourceCulture);
            }
        }
        
        public static string FontsColors_NumberRequired {
            get {
                return ResourceManager.GetString("FontsColors_NumberRequired", resourceCulture);
            }
        }
        
        public static string FontsColors_OpacityLabel {
            get {
                return ResourceManager.GetString("FontsColors_OpacityLabel", resourceCulture);
            }
        }
        
        public static string FontsColors_PickImageFileDialogTitle {
            get {
                return ResourceManager.GetString("FontsColors_PickImageFileDialogTitle", resourceCulture);
            }
        }
        
        public static string FontsColors_PlotAreaBackground {
            get {
                return ResourceManager.GetString("FontsColors_PlotAreaBackground", resourceCulture);
            }
        }
        
        public static string FontsColors_PopupTitle {
            get {
                return ResourceManager.GetString("FontsColors_PopupTitle", resourceCulture);
            }
        }
        
        public static string FontsColors_UnknownImageFormatError {
            get {
                return ResourceManager.GetString("FontsColors_UnknownImageFormatError", resourceCulture);
            }
        }
        
        public static string ForceExpDesc {
            get {
                return ResourceManager.GetString("ForceExpDesc", resourceCulture);
            }
        }
        
        public static string ForceExpLabel {
            get {
                return ResourceManager.GetString("ForceExpLabel", resourceCulture);
            }
        }
        
        public static string ForceExponentialProjection {
            get {
                return ResourceManager.GetString("ForceExponentialProjection", resourceCulture);
            }
        }
        
        public static string ForceQIDesc {
            get {
                return ResourceManager.GetString("ForceQIDesc", resourceCulture);
            }
        }
        
        public static string ForceQILabel {
            get {
                return ResourceManager.GetString("ForceQILabel", resourceCulture);
            }
        }
        
        public static string Forecast {
            get {
                return ResourceManager.GetString("Forecast", resourceCulture);
            }
        }
        
        public static string ForecastDesc {
            get {
                return ResourceManager.GetString("ForecastDesc", resourceCulture);
            }
        }
        
        public static string ForecastTabArrowKeys {
            get {
                return ResourceManager.GetString("ForecastTabArrowKeys", resourceCulture);
            }
        }
        
        public static string ForecastTabDmDate {
            get {
                return ResourceManager.GetString("ForecastTabDmDate", resourceCulture);
            }
        }
        
        public static string ForecastTabForecast {
            get {
                return ResourceManager.GetString("ForecastTabForecast", resourceCulture);
            }
        }
        
        public static string ForecastTabGraph {
            get {
                return ResourceManager.GetString("ForecastTabGraph", resourceCulture);
            }
        }
        
        public static string ForecastTabHistory {
            get {
                return ResourceManager.GetString("ForecastTabHistory", resourceCulture);
            }
        }
        
        public static string ForecastTabPhaseConfiguration {
            get {
                return ResourceManager.GetString("ForecastTabPhaseConfiguration", resourceCulture);
            }
        }
        
        public static string ForecastTabPrecedence {
            get {
                return ResourceManager.GetString("ForecastTabPrecedence", resourceCulture);
            }
        }
        
        public static string ForecastTabProdLabel {
            get {
                return ResourceManager.GetString("ForecastTabProdLabel", resourceCulture);
            }
        }
        
        public static string ForecastTabWalkRates {
            get {
                return ResourceManager.GetString("ForecastTabWalkRates", resourceCulture);
            }
        }
        
        public static string FormBuilderTitle {
            get {
                return ResourceManager.GetString("FormBuilderTitle", resourceCulture);
            }
        }
        
        public static string Forms {
            get {
                return ResourceManager.GetString("Forms", resourceCulture);
            }
        }
        
        public static string FormulaEditorColumnFilterToolTip {
            get {
                return ResourceManager.GetString("FormulaEditorColumnFilterToolTip", resourceCulture);
            }
        }
        
        public static string FormulaEditorFormulaAreaToolTip {
            get {
                return ResourceManager.GetString("FormulaEditorFormulaAreaToolTip", resourceCulture);
            }
        }
        
        public static string FormulaEditorFunctionFilterToolTip {
            get {
                return ResourceManager.GetString("FormulaEditorFunctionFilterToolTip", resourceCulture);
            }
        }
        
        public static string FourDigitYear {
            get {
                return ResourceManager.GetString("FourDigitYear", resourceCulture);
            }
        }
        
        public static string FracProppantLabelText {
            get {
                return ResourceManager.GetString("FracProppantLabelText", resourceCulture);
            }
        }
        
        public static string FreeTextBackground {
            get {
                return ResourceManager.GetString("FreeTextBackground", resourceCulture);
            }
        }
        
        public static string GasGathererLabelText {
            get {
                return ResourceManager.GetString("GasGathererLabelText", resourceCulture);
            }
        }
        
        public static string GasPlantButtonText {
            get {
                return ResourceManager.GetString("GasPlantButtonText", resourceCulture);
            }
        }
        
        public static string GasPlantTooltip {
            get {
                return ResourceManager.GetString("GasPlantTooltip", resourceCulture);
            }
        }
        
        public static string GeneralInfo {
            get {
                return ResourceManager.GetString("GeneralInfo", resourceCulture);
            }
        }
        
        public static string GenInfoTabText {
            get {
                return ResourceManager.GetString("GenInfoTabText", resourceCulture);
            }
        }
        
        public static string GetFavorite {
            get {
                return ResourceManager.GetString("GetFavorite", resourceCulture);
            }
        }
        
        public static string GlobalEditorActionHeaderLabel {
            get {
                return ResourceManager.GetString("GlobalEditorActionHeaderLabel", resourceCulture);
            }
        }
        
        public static string GlobalEditorAttributesHeader {
            get {
                return ResourceManager.GetString("GlobalEditorAttributesHeader", resourceCulture);
            }
        }
        
        public static string GlobalEditorAvailableFieldsHeader {
            get {
                return ResourceManager.GetString("GlobalEditorAvailableFieldsHeader", resourceCulture);
            }
        }
        
        public static string GlobalEditorDefaultEditorWatermark {
            get {
                return ResourceManager.GetString("GlobalEditorDefaultEditorWatermark", resourceCulture);
            }
        }
        
        public static string GlobalEditorEmptyAttributesLabel {
            get {
                return ResourceManager.GetString("GlobalEditorEmptyAttributesLabel", resourceCulture);
            }
        }
        
        public static string GlobalEditorEmptyCasesLabel {
            get {
                return ResourceManager.GetString("GlobalEditorEmptyCasesLabel", resourceCulture);
            }
        }
        
        public static string GlobalEditorFieldsHeaderLabel {
            get {
                return ResourceManager.GetString("GlobalEditorFieldsHeaderLabel", resourceCulture);
            }
        }
        
        public static string GlobalEditorFilterFieldWatermark {
            get {
                return ResourceManager.GetString("GlobalEditorFilterFieldWatermark", resourceCulture);
            }
        }
        
        public static string GlobalEditorRunButtonLabel {
            get {
                return ResourceManager.GetString("GlobalEditorRunButtonLabel", resourceCulture);
            }
        }
        
        public static string GlobalEditorSelectActionLabel {
            get {
                return ResourceManager.GetString("GlobalEditorSelectActionLabel", resourceCulture);
            }
        }
        
        public static string GlobalEditorSelectOptionLabel {
            get {
                return ResourceManager.GetString("GlobalEditorSelectOptionLabel", resourceCulture);
            }
        }
        
        public static string GraphAddNewDialogLabel {
            get {
                return ResourceManager.GetString("GraphAddNewDialogLabel", resourceCulture);
            }
        }
        
        public static string GraphAnnotationToolTip {
            get {
                return ResourceManager.GetString("GraphAnnotationToolTip", resourceCulture);
            }
        }
        
        public static string GraphAutofitAllowInclineLabel {
            get {
                return ResourceManager.GetString("GraphAutofitAllowInclineLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitApplyButtonLabel {
            get {
                return ResourceManager.GetString("GraphAutofitApplyButtonLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitDataToFitLabel {
            get {
                return ResourceManager.GetString("GraphAutofitDataToFitLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitDialogTitle {
            get {
                return ResourceManager.GetString("GraphAutofitDialogTitle", resourceCulture);
            }
        }
        
        public static string GraphAutofitDMLabel {
            get {
                return ResourceManager.GetString("GraphAutofitDMLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitIncliningForecastDesc {
            get {
                return ResourceManager.GetString("GraphAutofitIncliningForecastDesc", resourceCulture);
            }
        }
        
        public static string GraphAutofitMaxBFactorLabel {
            get {
                return ResourceManager.GetString("GraphAutofitMaxBFactorLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitMaxYearsLabel {
            get {
                return ResourceManager.GetString("GraphAutofitMaxYearsLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitMinBFactorLabel {
            get {
                return ResourceManager.GetString("GraphAutofitMinBFactorLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitOverlapHistoryLabel {
            get {
                return ResourceManager.GetString("GraphAutofitOverlapHistoryLabel", resourceCulture);
            }
        }
        
        public static string GraphAutofitRibbonButtonDescription {
            get {
                return ResourceManager.GetString("GraphAutofitRibbonButtonDescription", resourceCulture);
            }
        }
        
        public static string GraphAutofitRibbonButtonLabel {
            get {
                return ResourceManager.GetString("GraphAutofitRibbonButtonLabel", resourceCulture);
            }
        }
        
        public static string GraphComment_AttachNoteTo {
            get {
                return ResourceManager.GetString("GraphComment_AttachNoteTo", resourceCulture);
            }
        }
        
        public static string GraphComment_DialogTitle {
            get {
                return ResourceManager.GetString("GraphComment_DialogTitle", resourceCulture);
            }
        }
        
        public static string GraphComment_DialogWindowTitle {
            get {
                return ResourceManager.GetString("GraphComment_DialogWindowTitle", resourceCulture);
            }
        }
        
        public static string GraphComment_Format {
            get {
                return ResourceManager.GetString("GraphComment_Format", resourceCulture);
            }
        }
        
        public static string GraphComment_Grid {
            get {
                return ResourceManager.GetString("GraphComment_Grid", resourceCulture);
            }
        }
        
        public static string GraphComment_Horizontal {
            get {
                return ResourceManager.GetString("GraphComment_Horizontal", resourceCulture);
            }
        }
        
        public static string GraphComment_OpacityLabel {
            get {
                return ResourceManager.GetString("GraphComment_OpacityLabel", resourceCulture);
            }
        }
        
        public static string GraphComment_Paragraph {
            get {
                return ResourceManager.GetString("GraphComment_Paragraph", resourceCulture);
            }
        }
        
        public static string GraphComment_PointerSymbol {
            get {
                return ResourceManager.GetString("GraphComment_PointerSymbol", resourceCulture);
            }
        }
        
        public static string GraphComment_Product {
            get {
                return ResourceManager.GetString("GraphComment_Product", resourceCulture);
            }
        }
        
        public static string GraphComment_ShortText {
            get {
                return ResourceManager.GetString("GraphComment_ShortText", resourceCulture);
            }
        }
        
        public static string GraphComment_Vertical {
            get {
                return ResourceManager.GetString("GraphComment_Vertical", resourceCulture);
            }
        }
        
        public static string GraphEndHotPointToolTip {
            get {
                return ResourceManager.GetString("GraphEndHotPointToolTip", resourceCulture);
            }
        }
        
        public static string GraphEndRefLineHotPointToolTip {
            get {
                return ResourceManager.GetString("GraphEndRefLineHotPointToolTip", resourceCulture);
            }
        }
        
        public static string GraphFlowRegimeHalfLabel {
            get {
                return ResourceManager.GetString("GraphFlowRegimeHalfLabel", resourceCulture);
            }
        }
        
        public static string GraphFlowRegimeQuarterLabel {
            get {
                return ResourceManager.GetString("GraphFlowRegimeQuarterLabel", resourceCulture);
            }
        }
        
        public static string GraphFlowRegimeSettingsLabel {
            get {
                return ResourceManager.GetString("GraphFlowRegimeSettingsLabel", resourceCulture);
            }
        }
        
        public static string GraphFlowRegimeUnitLabel {
            get {
                return ResourceManager.GetString("GraphFlowRegimeUnitLabel", resourceCulture);
            }
        }
        
        public static string GraphFontsColors {
            get {
                return ResourceManager.GetString("GraphFontsColors", resourceCulture);
            }
        }
        
        public static string GraphFontsColorsDesc {
            get {
                return ResourceManager.GetString("GraphFontsColorsDesc", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_XAxis_AutoMaxX {
            get {
                return ResourceManager.GetString("GraphicsToolbar_XAxis_AutoMaxX", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_XAxis_AutoMinX {
            get {
                return ResourceManager.GetString("GraphicsToolbar_XAxis_AutoMinX", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_XAxis_AutoScale {
            get {
                return ResourceManager.GetString("GraphicsToolbar_XAxis_AutoScale", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_XAxis_HorizAxis {
            get {
                return ResourceManager.GetString("GraphicsToolbar_XAxis_HorizAxis", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_AutoScaleY {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_AutoScaleY", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_Format {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_Format", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_LogCycles {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_LogCycles", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_PlotDaily {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_PlotDaily", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_VerticalUnits {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_VerticalUnits", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_VertMaxLabel {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_VertMaxLabel", resourceCulture);
            }
        }
        
        public static string GraphicsToolbar_YAxis_VertMinLabel {
            get {
                return ResourceManager.GetString("GraphicsToolbar_YAxis_VertMinLabel", resourceCulture);
            }
        }
        
        public static string GraphLabelText {
            get {
                return ResourceManager.GetString("GraphLabelText", resourceCulture);
            }
        }
        
        public static string GraphLabelTextBackground {
            get {
                return ResourceManager.GetString("GraphLabelTextBackground", resourceCulture);
            }
        }
        
        public static string GraphManageModelsButton {
            get {
                return ResourceManager.GetString("GraphManageModelsButton", resourceCulture);
            }
        }
        
        public static string GraphManageModelsDesc {
            get {
                return ResourceManager.GetString("GraphManageModelsDesc", resourceCulture);
            }
        }
        
        public static string GraphManageModelsDialogTitle {
            get {
                return ResourceManager.GetString("GraphManageModelsDialogTitle", resourceCulture);
            }
        }
        
        public static string GraphManageModelsPrompt {
            get {
                return ResourceManager.GetString("GraphManageModelsPrompt", resourceCulture);
            }
        }
        
        public static string GraphMerge {
            get {
                return ResourceManager.GetString("GraphMerge", resourceCulture);
            }
        }
        
        public static string GraphMiddleHotPointToolTip {
            get {
                return ResourceManager.GetString("GraphMiddleHotPointToolTip", resourceCulture);
            }
        }
        
        public static string GraphMiddleRefLineHotPointToolTip {
            get {
                return ResourceManager.GetString("GraphMiddleRefLineHotPointToolTip", resourceCulture);
            }
        }
        
        public static string GraphNameLabel {
            get {
                return ResourceManager.GetString("GraphNameLabel", resourceCulture);
            }
        }
        
        public static string GraphNotes {
            get {
                return ResourceManager.GetString("GraphNotes", resourceCulture);
            }
        }
        
        public static string GraphNotesLabel {
            get {
                return ResourceManager.GetString("GraphNotesLabel", resourceCulture);
            }
        }
        
        public static string GraphPhaseConfigurationDescription {
            get {
                return ResourceManager.GetString("GraphPhaseConfigurationDescription", resourceCulture);
            }
        }
        
        public static string GraphPhaseConfigurationTitle {
            get {
                return ResourceManager.GetString("GraphPhaseConfigurationTitle", resourceCulture);
            }
        }
        
        public static string GraphPrecedenceDescription {
            get {
                return ResourceManager.GetString("GraphPrecedenceDescription", resourceCulture);
            }
        }
        
        public static string GraphPrecedenceTitle {
            get {
                return ResourceManager.GetString("GraphPrecedenceTitle", resourceCulture);
            }
        }
        
        public static string GraphProduct_AutoScaleLabel {
            get {
                return ResourceManager.GetString("GraphProduct_AutoScaleLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_DailyLabel {
            get {
                return ResourceManager.GetString("GraphProduct_DailyLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_DuplicateError {
            get {
                return ResourceManager.GetString("GraphProduct_DuplicateError", resourceCulture);
            }
        }
        
        public static string GraphProduct_EndPointLabel {
            get {
                return ResourceManager.GetString("GraphProduct_EndPointLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_FixedUnitsLabel {
            get {
                return ResourceManager.GetString("GraphProduct_FixedUnitsLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_ForecastLabel {
            get {
                return ResourceManager.GetString("GraphProduct_ForecastLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_HistoryLabel {
            get {
                return ResourceManager.GetString("GraphProduct_HistoryLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_LinearRegression {
            get {
                return ResourceManager.GetString("GraphProduct_LinearRegression", resourceCulture);
            }
        }
        
        public static string GraphProduct_MinMax {
            get {
                return ResourceManager.GetString("GraphProduct_MinMax", resourceCulture);
            }
        }
        
        public static string GraphProduct_NotANumber {
            get {
                return ResourceManager.GetString("GraphProduct_NotANumber", resourceCulture);
            }
        }
        
        public static string GraphProduct_PlotMethodLabel {
            get {
                return ResourceManager.GetString("GraphProduct_PlotMethodLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_ProductLabel {
            get {
                return ResourceManager.GetString("GraphProduct_ProductLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_ShowProductLabel {
            get {
                return ResourceManager.GetString("GraphProduct_ShowProductLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_SmoothLabel {
            get {
                return ResourceManager.GetString("GraphProduct_SmoothLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_VariableUnitsLabel {
            get {
                return ResourceManager.GetString("GraphProduct_VariableUnitsLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_VertMaxLabel {
            get {
                return ResourceManager.GetString("GraphProduct_VertMaxLabel", resourceCulture);
            }
        }
        
        public static string GraphProduct_VertMinLabel {
            get {
                return ResourceManager.GetString("GraphProduct_VertMinLabel", resourceCulture);
            }
        }
        
        public static string GraphProductDialogTitle {
            get {
                return ResourceManager.GetString("GraphProductDialogTitle", resourceCulture);
            }
        }
        
        public static string GraphProductSettings {
            get {
                return ResourceManager.GetString("GraphProductSettings", resourceCulture);
            }
        }
        
        public static string GraphProperties {
            get {
                return ResourceManager.GetString("GraphProperties", resourceCulture);
            }
        }
        
        public static string GraphPropertiesErrorMessage {
            get {
                return ResourceManager.GetString("GraphPropertiesErrorMessage", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineAttributes {
            get {
                return ResourceManager.GetString("GraphReferenceLineAttributes", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineBiLinearRegion {
            get {
                return ResourceManager.GetString("GraphReferenceLineBiLinearRegion", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineBoundDomFlowRegion {
            get {
                return ResourceManager.GetString("GraphReferenceLineBoundDomFlowRegion", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineGlobalSettingsLabel {
            get {
                return ResourceManager.GetString("GraphReferenceLineGlobalSettingsLabel", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineHalfSlope {
            get {
                return ResourceManager.GetString("GraphReferenceLineHalfSlope", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineHalfSlopeClear {
            get {
                return ResourceManager.GetString("GraphReferenceLineHalfSlopeClear", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineHalfSlopeDesc {
            get {
                return ResourceManager.GetString("GraphReferenceLineHalfSlopeDesc", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineHalfSlopeIndicator {
            get {
                return ResourceManager.GetString("GraphReferenceLineHalfSlopeIndicator", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineLinearRegion {
            get {
                return ResourceManager.GetString("GraphReferenceLineLinearRegion", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinePlotSettingsLabel {
            get {
                return ResourceManager.GetString("GraphReferenceLinePlotSettingsLabel", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineQuarterSlope {
            get {
                return ResourceManager.GetString("GraphReferenceLineQuarterSlope", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineQuarterSlopeClear {
            get {
                return ResourceManager.GetString("GraphReferenceLineQuarterSlopeClear", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineQuarterSlopeDesc {
            get {
                return ResourceManager.GetString("GraphReferenceLineQuarterSlopeDesc", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineQuarterSlopeIndicator {
            get {
                return ResourceManager.GetString("GraphReferenceLineQuarterSlopeIndicator", resourceCulture);
            }
        }
        
        public static string GraphReferenceLines {
            get {
                return ResourceManager.GetString("GraphReferenceLines", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesApplyToAll {
            get {
                return ResourceManager.GetString("GraphReferenceLinesApplyToAll", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesColorLabel {
            get {
                return ResourceManager.GetString("GraphReferenceLinesColorLabel", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesContiguousErrorMessage {
            get {
                return ResourceManager.GetString("GraphReferenceLinesContiguousErrorMessage", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimmingOff {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimmingOff", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimmingState {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimmingState", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimmingStateAuto {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimmingStateAuto", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimmingStateOff {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimmingStateOff", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimmingStateOn {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimmingStateOn", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimWhenMoving {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimWhenMoving", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesDimWhenSelected {
            get {
                return ResourceManager.GetString("GraphReferenceLinesDimWhenSelected", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesEditDescription {
            get {
                return ResourceManager.GetString("GraphReferenceLinesEditDescription", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesEditMode {
            get {
                return ResourceManager.GetString("GraphReferenceLinesEditMode", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesEditModeDescription {
            get {
                return ResourceManager.GetString("GraphReferenceLinesEditModeDescription", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesSettings {
            get {
                return ResourceManager.GetString("GraphReferenceLinesSettings", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesShadeIndicatorLabel {
            get {
                return ResourceManager.GetString("GraphReferenceLinesShadeIndicatorLabel", resourceCulture);
            }
        }
        
        public static string GraphReferenceLinesStyleLabel {
            get {
                return ResourceManager.GetString("GraphReferenceLinesStyleLabel", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineUnitSlope {
            get {
                return ResourceManager.GetString("GraphReferenceLineUnitSlope", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineUnitSlopeClear {
            get {
                return ResourceManager.GetString("GraphReferenceLineUnitSlopeClear", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineUnitSlopeDesc {
            get {
                return ResourceManager.GetString("GraphReferenceLineUnitSlopeDesc", resourceCulture);
            }
        }
        
        public static string GraphReferenceLineUnitSlopeIndicator {
            get {
                return ResourceManager.GetString("GraphReferenceLineUnitSlopeIndicator", resourceCulture);
            }
        }
        
        public static string GraphReferencesDrawIndicators {
            get {
                return ResourceManager.GetString("GraphReferencesDrawIndicators", resourceCulture);
            }
        }
        
        public static string GraphReferencesIndicatorsEnabled {
            get {
                return ResourceManager.GetString("GraphReferencesIndicatorsEnabled", resourceCulture);
            }
        }
        
        public static string Graphs {
            get {
                return ResourceManager.GetString("Graphs", resourceCulture);
            }
        }
        
        public static string GraphsDialogTitle {
            get {
                return ResourceManager.GetString("GraphsDialogTitle", resourceCulture);
            }
        }
        
        public static string GraphSelectProductsPopup_InterestLabel {
            get {
                return ResourceManager.GetString("GraphSelectProductsPopup_InterestLabel", resourceCulture);
            }
        }
        
        public static string GraphSelectProductsPopup_PlotCumLabel {
            get {
                return ResourceManager.GetString("GraphSelectProductsPopup_PlotCumLabel", resourceCulture);
            }
        }
        
        public static string GraphSelectProductsPopup_StreamLabel {
            get {
                return ResourceManager.GetString("GraphSelectProductsPopup_StreamLabel", resourceCulture);
            }
        }
        
        public static string GraphSelectProductsPopup_SubTitleLeft {
            get {
                return ResourceManager.GetString("GraphSelectProductsPopup_SubTitleLeft", resourceCulture);
            }
        }
        
        public static string GraphSelectProductsPopup_SubTitleRight {
            get {
                return ResourceManager.GetString("GraphSelectProductsPopup_SubTitleRight", resourceCulture);
            }
        }
    }
}
