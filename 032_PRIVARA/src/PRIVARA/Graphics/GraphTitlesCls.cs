using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;
using PRIVARA.Graphics;


using PRIVARA.ViewModels.Reports;
using PRIVARA.Graphics.ViewModels;

///////////////////////////////////////////////////////////////////
//
//  GraphTitlesCls
//
///////////////////////////////////////////////////////////////////
namespace PRIVARA.Graphics
{
    public partial class GraphTitles
    {
        #region Variables

        public const Int32 TitlesRowNumber = 3;
        public const Int32 TitlesColumnsNumber = 2;
        private const Double NAValue = -1;
        private const String LabelSeparator = ": ";
        private const String DoubleSeparator = " / ";

        private GraphViewModel _graph = null;

      
        private readonly GraphLevelTitlesDataCls _graphLevelTitlesData;

        /// <summary>
        /// To keep track if the _graphTitlesInfo array needs to be reloaded.
        /// </summary>
        private Int32 _loadedCaseId = -1;
        private readonly GraphTitlesComparer _graphTitlesComparer = new GraphTitlesComparer();
        #endregion

        #region Properties

        /// <summary>
        /// A list of titles, used and updated while rendering the titles in the FlexChart.
        /// Before this list is used, it is initialized using the Display method.
        /// To display the titles in the graph, pass the list returned by GetTitles().ToList() as an arguments to the
        /// UpdateTitles() method of the FlexChartControl.
        /// </summary>
        public List<(string title, BralaNor.GraphTitleLocation location)> TitlesCollection { get; } =
            new();

        private List<TitleQualStruct> QualifiersList { get; } = new();
        private List<GraphTitlesInfoStruct> GraphTitlesList { get; } = new();

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="graph"></param>
        public GraphTitles(GraphViewModel graph)
        {
            _graph = graph;
            _graphLevelTitlesData = new GraphLevelTitlesDataCls(_graph);
        }

        public Boolean AreEnabled
        {
            get
            {
                // Titles are off when there is no graph or its ShowTitles flag is false.
                return (_graph != null && _graph.ShowTitles);
            }
        }

        /// <summary>
        /// Loads the titles from the DB, then Displays them in both top and bottom positions.<br/>
        /// Also calls the FlexChartControl method to update the UI
        /// </summary>
        public void Initialize()
        {
            // The collection is cleared first because Display only appends to it.
            TitlesCollection.Clear();

            _graphLevelTitlesData.LoadTitlesForGraph();
            Display(TitlesLocationEnum.TopTitles);
            Display(TitlesLocationEnum.BottomTitles);

            _graph.FlexChartControl.UpdateTitles(TitlesCollection);
        }
                
        /// <summary>
        /// If called to handle bottom titles, this method has to be called
        /// AFTER graphDefinitionData is fully set up.
        /// </summary>       
        public void Display(TitlesLocationEnum titlesLocation)
        {
            // With titles disabled the collection is emptied, so the chart clears any titles it
            // shows.
            if (!this.AreEnabled)
            {
                TitlesCollection.Clear();
                return;
            }
            //DisplayForEachQualifierAndProduct
            if (titlesLocation == TitlesLocationEnum.BottomTitles &&
                _graphLevelTitlesData.TitlesConfig != TitlesConfigEnum.Regular)
            {
                // The qualifier list must be built first, because SetUpTitlesColumns multiplies by
                // QualifiersList.Count.
                BuildTitleQualifierList(_graph);

                // The bottom titles use the per-product grid when a titles config is set, and
                // otherwise fall back to the line-by-line layout below.
                Int32 maxDisplayColumns = SetUpTitlesColumns(_graph);
                
                BuildTitlesArray(maxDisplayColumns);
                return;
            }
            for (Int32 lineIndex = 0; lineIndex < TitlesColumnsNumber; lineIndex++)
            {
                // Title record numbers interleave by column: column 0 shows records 0, 2 and 4,
                // and column 1 shows records 1, 3 and 5. Each step adds 2 to move down one row in
                // the same column.
                Int32 lineNo = lineIndex;
                for (Int32 rowIndex = 0; rowIndex < TitlesRowNumber; rowIndex++)
                {
                    // rowIndex is passed through unused for placement; only columnIndex picks left
                    // or right.
                    DisplayLine(lineNo, titlesLocation, rowIndex, lineIndex);
                    lineNo = lineNo + 2;
                }
            }
        }

        /// <summary>
        /// This method builds the title for the requested line, based on line index.<br/>
        /// May import data from the database as needed, depending on the title to be displayed.
        /// </summary>
        /// <param name="titleLocation"></param>
        /// <param name="lineNdx">Line (title) number to be displayed (the DB record index)</param>
        /// <returns>The title text, empty if the title is not set to be displayed.</returns>
        private string GetTitle(TitlesLocationEnum titleLocation, Int32 lineNdx)
        {
            //Builds the title for the given line
            Int32 titleNcd = 0;
            Int32 titleCorpIdCode = 0;
            Boolean titleLabelFlag = false;
            String strTitle = String.Empty;
            TitlesCategoryEnum titleCatEnum = TitlesCategoryEnum.Regular;
            switch (titleLocation)
            {
                case TitlesLocationEnum.TopTitles:
                    titleCorpIdCode = _graphLevelTitlesData.TitlesTopCorpIdCodes[lineNdx];
                    titleNcd = _graphLevelTitlesData.TitlesTop[lineNdx]; //DB value for each title type
                    titleLabelFlag = _graphLevelTitlesData.TitlesTopLabelFlag[lineNdx];
                    titleCatEnum = _graphLevelTitlesData.TitlesTopCategory[lineNdx];
                    break;
                case TitlesLocationEnum.BottomTitles:
                    titleCorpIdCode = _graphLevelTitlesData.TitlesBottomCorpIdCodes[lineNdx];
                    titleNcd = _graphLevelTitlesData.TitlesBottom[lineNdx];
                    titleLabelFlag = _graphLevelTitlesData.TitlesBottomLabelFlag[lineNdx];
                    titleCatEnum = _graphLevelTitlesData.TitlesBottomCategory[lineNdx];
                    break;
            }

            try
            {
                switch (titleCatEnum)
                {
                    //Catch case for IdCodes
                    case TitlesCategoryEnum.IDCodes:
                        String idCodeValueStr;
                        String idCodeLabel;
                        if (GetIdCodeValueAsString(titleCorpIdCode, out idCodeValueStr, out idCodeLabel))
                        {
                            if (!titleLabelFlag || String.IsNullOrEmpty(idCodeLabel)) // do not show the label if it is not specified anywhere
                            {
                                // A single space keeps the slot non-empty, so DisplayLine still
                                // adds this title.
                                strTitle = String.IsNullOrEmpty(idCodeValueStr) ? " " : idCodeValueStr;
                            }
                            else
                            {
                                strTitle = idCodeLabel + LabelSeparator + idCodeValueStr;
                            }
                        }
                        else
                        {
                            // An ID code missing from this graph's list gives an empty title, and
                            // DisplayLine then skips the line.
                            strTitle = String.Empty;
                        }
                        break;

                    //Catch cases for Fluids and Volumetrics are just left here in case in the future
                    //there would be a need to place some titles there. As of today nothing needs to be
                    //done there - DB records for those categories are set to NB value - not displayed.
                    case TitlesCategoryEnum.Fluids:
                        break;
                    case TitlesCategoryEnum.Volumetrics:
                        break;
                    //*** Handle TRegular titles
                    default:
                        Double value = 0.0;
                        PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = null;
                        String locationString;
                        String locationLabel;
                        String stateCountyStr;
                        DateTime dateValue;
                        String caseMajorPhase;
                        Int32 caseMajorPhaseId;
                        String majorPhaseLabel;

                        switch (titleNcd)
                        {
                            case 0:
                                strTitle = GenLabel(false, "", "");
                                break;
                            case (int)GraphTitleCodeEnum.CaseName:
                                locationString = PRIVARA.ViewModels.CaseList.CaseListDataUtilities.Instance.GetCaseName(_graph.CaseData.CaseId);
                                if (String.IsNullOrEmpty(locationString))
                                {
                                    //if it's coming from the reports
                                    if (_graph != null && _graph.Output == GraphOutputMode.Report)
                                    {
                                        locationString = _graph.CaseData.CaseName;
                                    }
                                }

                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelCaseName,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(locationString));
                                break;
                            case (int)GraphTitleCodeEnum.OperatorName:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelOperator,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.OperatorName));
                                break;
                            case (int)GraphTitleCodeEnum.CountyState:
                                stateCountyStr = PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.County);
                                locationString = PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.State);
                                if (!String.IsNullOrEmpty(stateCountyStr) && !String.IsNullOrEmpty(locationString))
                                {
                                    stateCountyStr = stateCountyStr + ", ";
                                }
                                if (!String.IsNullOrEmpty(locationString))
                                {
                                    stateCountyStr = stateCountyStr + locationString;
                                }
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelCountyState, stateCountyStr);
                                break;
                            case (int)GraphTitleCodeEnum.CaseMajorPhaseProductName:
                                caseMajorPhase = _graph.CaseData.CaseMajorPhaseLabel;
                                if (String.IsNullOrEmpty(caseMajorPhase))
                                {
                                    caseMajorPhaseId = _graph.CaseData.CaseMajorPhaseId;
                                    product = _graph.GetForecastProductById(caseMajorPhaseId);

                                    if (product != null)
                                    {
                                        caseMajorPhase = product.Label;
                                    }
                                    else
                                    {
                                        caseMajorPhase = "Unassigned";
                                    }
                                }
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties
                                    .Resources.TitleLabelCaseMajorPhase, caseMajorPhase);
                                break;

                            //81 major phase
                            case (int)GraphTitleCodeEnum.MajorPhaseProduct:
                                majorPhaseLabel = _graph.CaseData.MajorPhaseLabel ??  string.Empty;
                                if (String.IsNullOrEmpty(majorPhaseLabel))
                                {
                                    product = _graph.MajorPhaseProduct;
                                    if (product != null)
                                    {
                                        majorPhaseLabel = product.Label;
                                    }
                                    else
                                    {
                                        majorPhaseLabel = "Unassigned";
                                    }
                                }
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelMajorPhase, majorPhaseLabel);
                                break;
                            case (int)GraphTitleCodeEnum.FieldName:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelField,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.Field));
                                break;
                            case (int)GraphTitleCodeEnum.ReservoirName:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelReservoir,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.Reservoir));
                                break;
                            case 7: //Report name
                                // These codes all fall through to the reserved 9200 case and
                                // produce no text.
                                goto case 9200;
                            case 8: //thematic placeholder
                                goto case 9200;
                            case 9: //thematic placeholder
                                goto case 9200;
                            case 10: //thematic placeholder
                                goto case 9200;
                            case 11: //thematic placeholder
                                goto case 9200;
                            case 12: //thematic placeholder
                                goto case 9200;
                            case 13: //thematic placeholder
                                goto case 9200;
                            case 14: //thematic placeholder
                                goto case 9200;
                            case 21: //thematic placeholder for 9200
                                goto case 9200;
                            case 22: //thematic placeholder for 9200
                                goto case 9200;
                            case 23: //attachment free text
                                break;
                            case 24: //attachment checklist
                                break;
                            case (int)GraphTitleCodeEnum.RsvClass:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelClass,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.ReserveClassName));
                                break;
                            case (int)GraphTitleCodeEnum.PDPCat:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelCategory,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.PDPCategoryName));
                                break;
                            case (int)GraphTitleCodeEnum.WellName:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelWell,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.WellName));
                                break;
                            case (int)GraphTitleCodeEnum.PrintDate:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelPrintDate, DateTime.Now.ToShortDateString());
                                break;
                            case (int)GraphTitleCodeEnum.ProjectDescr:
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelProjectDescr, PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.ProjectName));
                                break;
                            case (int)GraphTitleCodeEnum.FreeText:
                                switch (titleLocation)
                                {
                                    case TitlesLocationEnum.TopTitles:
                                        strTitle = GenLabel(false, "", _graphLevelTitlesData.TitlesTopFreeText);
                                        break;
                                    case TitlesLocationEnum.BottomTitles:
                                        strTitle = GenLabel(false, "", _graphLevelTitlesData.TitlesBottomFreeText);
                                        break;
                                }
                                break;
                            case (int)GraphTitleCodeEnum.WorkingInterest: //Working Interest
                                //*** round to 8 digits after the decimal point ***
                                value = _graph.CaseData.GlobalTitles.WorkingInterest;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelWorkingInterest,
                                    FormatNumber(value, 10, 8, CommaUsageEnum.ShowCommas));
                                break;
                            case (int)GraphTitleCodeEnum.RevenueInterest: //Revenue Interest
                                value = _graph.CaseData.GlobalTitles.RevenueInterest;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelRevenueInterest,
                                    FormatNumber(value, 10, 8, CommaUsageEnum.ShowCommas));
                                break;
                            case (int)GraphTitleCodeEnum.QualifierName: //Qualifier
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelQualifier, GetProjectionQualifierName(GraphManager.ActiveScenario, 0));
                                break;
                            case (int)GraphTitleCodeEnum.DiscValue: //Disc Value
                                value = _graph.CaseData.GlobalTitles.DiscValue;
                                // Disc and non-disc values are prefixed with the report currency
                                // option text, such as a scale prefix and a symbol.
                                locationString = GetReportCurrencyPrefixAndSymbol() + " " + FormatNumber(value, 14, 2, CommaUsageEnum.ShowCommas);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelDiscValue,
                                    locationString);
                                break;
                            case (int)GraphTitleCodeEnum.NonDiscValue: //Nondisc Value
                                value = _graph.CaseData.GlobalTitles.NonDiscValue;
                                locationString = GetReportCurrencyPrefixAndSymbol() + " " + FormatNumber(value, 14, 2, CommaUsageEnum.ShowCommas);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelNonDiscValue,
                                    locationString);
                                break;
                            case (int)GraphTitleCodeEnum.DiscountRate: //Disc Rate
                                value = _graph.CaseData.GlobalTitles.DiscRate;
                                if (!PRIVARA.ViewModels.Classes.Utils.NumberEquals(value, NAValue))
                                {
                                    // A stored rate is a fraction, so 0.1 shows as "10 %". The NA
                                    // marker is left unscaled so it still formats as not
                                    // applicable instead of -100.
                                    value = value * 100;
                                }
                                locationString = FormatNumber(value, 3, 0, CommaUsageEnum.SuppressCommas) + " %";
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelDiscRate,
                                    locationString);
                                break;
                            case 31: //Section
                                goto case 9200;
                            case 32: //Range
                                goto case 9200;
                            case 33: //Township
                                goto case 9200;
                            case 34: //Lease
                                goto case 9200;
                            case (int)GraphTitleCodeEnum.ProductionCategory: //Class/Cat(comb)
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelClassCat,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.ReserveClassName) + " " +
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.PDPCategoryName));
                                break;
                            case (int)GraphTitleCodeEnum.WellType: //Well Type
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelWellType,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.WellTypeName));
                                break;
                            case (int)GraphTitleCodeEnum.Perfs: //Perfs
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelPerfs,
                                    FormatNumber(_graph.CaseData.UPerf, 5, 0, CommaUsageEnum.SuppressCommas) + "-" +
                                    FormatNumber(_graph.CaseData.LPerf, 5, 0, CommaUsageEnum.SuppressCommas));
                                break;
                            case (int)GraphTitleCodeEnum.TotalDepth: //Total Depth
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelTotalDepth,
                                    FormatNumber(_graph.CaseData.TotalDepth, 5, 0, CommaUsageEnum.SuppressCommas));
                                break;
                            case (int)GraphTitleCodeEnum.CaseType: //Case Type
                                locationLabel = _graph.CaseData.CaseTypeLabel;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelCaseType,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(locationLabel));
                                break;
                            case (int)GraphTitleCodeEnum.InternalRateOfReturn: //IROR
                                value = _graph.CaseData.GlobalTitles.IROR;
                                // IROR is scaled with no NA check, so a stored -1 shows as
                                // -100.00%.
                                value = value * 100;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelIROR,
                                    FormatNumber(value, 9, 2, CommaUsageEnum.SuppressCommas) + "%");
                                break;
                            case (int)GraphTitleCodeEnum.DiscountedROI: //ROI
                                value = _graph.CaseData.GlobalTitles.DiscROI;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelROI,
                                    FormatNumber(value, 8, 2, CommaUsageEnum.SuppressCommas));
                                break;
                            case (int)GraphTitleCodeEnum.UndiscountedROI: //ROI w/o disc rate
                                value = _graph.CaseData.GlobalTitles.NonDiscROI;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelROIND,
                                    FormatNumber(value, 8, 2, CommaUsageEnum.SuppressCommas));
                                break;
                            case (int)GraphTitleCodeEnum.YearsToPayout: //Years to Payout
                                value = _graph.CaseData.GlobalTitles.Payout;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelYearsToPayout,
                                    FormatNumber(value, 5, 2, CommaUsageEnum.SuppressCommas) + " " + PRIVARA.Graphics.Properties.Resources.Years);
                                break;
                            case 44: //Gas EUR/Proj Life - replaced by EUR code lines
                            case 45: //Oil EUR/Proj Life - replaced by EUR code lines
                            case 46:
                            case 47: //Eco Date - not required by titles
                                break;
                            case (int)GraphTitleCodeEnum.LifeRemYears: //Eco Ult
                                value = _graph.CaseData.GlobalTitles.EcoLifeRem;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelEcoLifeRem,
                                    FormatNumber(value, 6, 2, CommaUsageEnum.SuppressCommas)) + " " + PRIVARA.Graphics.Properties.Resources.Years;
                                break;
                            case (int)GraphTitleCodeEnum.LifeTotalYears: //Eco Life Tot
                                value = _graph.CaseData.GlobalTitles.EcoLifeTotal;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelEcoLifeTot,
                                    FormatNumber(value, 6, 2, CommaUsageEnum.SuppressCommas)) + " " + PRIVARA.Graphics.Properties.Resources.Years;
                                break;
                            case (int)GraphTitleCodeEnum.MajPhaseSOP: //Major SOL
                                locationString = GraphUtil.DateIsValid(_graph.CaseData.GlobalTitles.MajorSOP) ? _graph.CaseData.GlobalTitles.MajorSOP.ToShortDateString() : PRIVARA.Graphics.Properties.Resources.NotApplicable;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelSOP,
                                    locationString);
                                break;
                            case (int)GraphTitleCodeEnum.MajPhaseEOP: //EOL
                                locationString = GraphUtil.DateIsValid(_graph.CaseData.GlobalTitles.MajorEOP) ? _graph.CaseData.GlobalTitles.MajorEOP.ToShortDateString() : PRIVARA.Graphics.Properties.Resources.NotApplicable;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelEOP,
                                    locationString);
                                break;
                            case (int)GraphTitleCodeEnum.County: //County
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelCounty,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.County));
                                break;
                            case (int)GraphTitleCodeEnum.State: //State
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelState,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.State));
                                break;
                            case (int)GraphTitleCodeEnum.Country: //Country
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelCountry,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.Country));
                                break;
                            case (int)GraphTitleCodeEnum.Location: //Location
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelLocation,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.Location));
                                break;
                            case (int)GraphTitleCodeEnum.GasGatherer: //Gather Systems - Gas
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelGasGather,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.GasGather));
                                break;
                            case (int)GraphTitleCodeEnum.OilGatherer: //Gather Systems - Oil
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelOilGather,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(_graph.CaseData.OilGather));
                                break;
                            case (int)GraphTitleCodeEnum.DataSource: //Server name / db name
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelDataSource,
                                    PRIVARA.ViewModels.Classes.Utils.SafeTrim(GraphManager.CurrentUserModel.ServerName) +
                                    "/" + PRIVARA.ViewModels.Classes.Utils.SafeTrim(GraphManager.CurrentUserModel.DatabaseName));
                                break;
                            case (int)GraphTitleCodeEnum.GasEcoEUR: //Gas EUR
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.Gas, titleLabelFlag, false);
                                break;
                            //Gas first production date
                            case (int)GraphTitleCodeEnum.GasFirstProdDate:
                                locationString = GetFirstProdDate((Int32)PRIVARA.Common.CorpProductsEnum.Gas);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas.ToString() + " " + PRIVARA.Graphics.Properties.Resources.TitleLabelSOP,
                                    locationString);
                                break;
                            //Gas rem reserves
                            case (int)GraphTitleCodeEnum.GasRemReserves:
                                strTitle = GetRemReserves(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas);
                                break;
                            case (int)GraphTitleCodeEnum.GasTechEUR:
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.Gas, titleLabelFlag, true);
                                break;
                            case (int)GraphTitleCodeEnum.NGLEcoEUR: //NGL EUR
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.NGL, titleLabelFlag, false);
                                break;
                            //NGL first production date
                            case (int)GraphTitleCodeEnum.NGLFirstProdDate:
                                locationString = GetFirstProdDate((Int32)PRIVARA.Common.CorpProductsEnum.NGL);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL.ToString() + " " + PRIVARA.Graphics.Properties.Resources.TitleLabelSOP,
                                    locationString);
                                break;
                            //NGL rem reserves
                            case (int)GraphTitleCodeEnum.NGLRemReserves:
                                strTitle = GetRemReserves(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL);
                                break;
                            case (int)GraphTitleCodeEnum.NGLTechEUR:
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.NGL, titleLabelFlag, true);
                                break;
                            case (int)GraphTitleCodeEnum.OilEcoEUR: //Oil EUR
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.Oil, titleLabelFlag, false);
                                break;
                            //Oil first production date
                            case (int)GraphTitleCodeEnum.OilFirstProdDate:
                                locationString = GetFirstProdDate((Int32)PRIVARA.Common.CorpProductsEnum.Oil);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil.ToString() + " " + PRIVARA.Graphics.Properties.Resources.TitleLabelSOP,
                                    locationString);
                                break;
                            //Oil rem reserves
                            case (int)GraphTitleCodeEnum.OilRemReserves:
                                strTitle = GetRemReserves(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil);
                                break;
                            case (int)GraphTitleCodeEnum.OilTechEUR:
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.Oil, titleLabelFlag, true);
                                break;
                            case (int)GraphTitleCodeEnum.GasRptDateDecline: //as-of gas decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas, true);
                                break;
                            case (int)GraphTitleCodeEnum.GasRptDateQi: //as-of gas qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas, true);
                                break;
                            case (int)GraphTitleCodeEnum.GasRptDateBFactor: //as-of gas bfactor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas, true);
                                break;
                            case (int)GraphTitleCodeEnum.OilRptDateDecline: //as-of oil decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil, true);
                                break;
                            case (int)GraphTitleCodeEnum.OilRptDateQi: //as-of oil qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil, true);
                                break;
                            case (int)GraphTitleCodeEnum.OilRptDateBFactor: //as-of oil bfactor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil, true);
                                break;
                            case (int)GraphTitleCodeEnum.NGLRptDateDecline: //as-of ngl decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL, true);
                                break;
                            case (int)GraphTitleCodeEnum.NGLRptDateQi: //as-of ngl qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL, true);
                                break;
                            case (int)GraphTitleCodeEnum.NGLRptDateBFactor: //as-of ngl bfactor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL, true);
                                break;
                            case (int)GraphTitleCodeEnum.ECLDate: //ECL Date
                                locationString = "Non-Economic";
                                dateValue = _graph.CaseData.EclDate;
                                // ECL date falls back to the case start date, and then to the text
                                // "Non-Economic", when neither date is valid.
                                if (GraphUtil.DateIsValid(dateValue))
                                    locationString = dateValue.ToShortDateString();
                                else if (GraphUtil.DateIsValid(_graph.CaseData.StartDate))
                                    locationString = _graph.CaseData.StartDate.ToShortDateString();
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.TitleLabelEclDate,
                                    locationString);
                                break;
                            case (int)GraphTitleCodeEnum.GasHistCum: //as-of Hist Cum Gas
                                strTitle = GetHistCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas);
                                break;
                            case (int)GraphTitleCodeEnum.OilHistCum: //as-of Hist Cum Oil
                                strTitle = GetHistCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil);
                                break;
                            case (int)GraphTitleCodeEnum.NGLHistCum: //as-of Hist Cum NGL
                                strTitle = GetHistCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL);
                                break;
                            case (int)GraphTitleCodeEnum.WaterHistCum: //as-of Hist Cum Water
                                strTitle = GetHistCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water);
                                break;
                            case (int)GraphTitleCodeEnum.WaterRptDateBFactor: // As-of B Factor for Water
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water, true);
                                break;
                            case (int)GraphTitleCodeEnum.WaterRptDateDecline: // As-of Decline for Water
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water, true);
                                break;
                            case (int)GraphTitleCodeEnum.WaterRptDateQi: // As-of Qi for Water
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water, true);
                                break;
                            //Water EUR
                            case (int)GraphTitleCodeEnum.WaterEcoEUR:
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.Water, titleLabelFlag, false);
                                break;
                            //Water first production date
                            case (int)GraphTitleCodeEnum.WaterFirstProdDate:
                                locationString = GetFirstProdDate((Int32)PRIVARA.Common.CorpProductsEnum.Water);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water.ToString() + " " + PRIVARA.Graphics.Properties.Resources.TitleLabelSOP,
                                    locationString);
                                break;
                            //Water rem reserves
                            case (int)GraphTitleCodeEnum.WaterRemReserves:
                                strTitle = GetRemReserves(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water);
                                break;
                            case (int)GraphTitleCodeEnum.WaterTechEUR:
                                strTitle = EcoEurTitle(PRIVARA.Common.CorpProductsEnum.Water, titleLabelFlag, true);
                                break;
                            case (int)GraphTitleCodeEnum.LeaseNRI: //Lease NRI
                                value = _graph.CaseData.GlobalTitles.LeaseNRI;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.LeaseNRI, FormatNumber(value, 10, 8, CommaUsageEnum.ShowCommas));
                                break;
                            case (int)GraphTitleCodeEnum.MajFirstProdDate: //Major Phase First Production Date
                                locationString = GraphUtil.DateIsValid(_graph.CaseData.GlobalTitles.MajorFirstProd) ? _graph.CaseData.GlobalTitles.MajorFirstProd.ToShortDateString() : PRIVARA.Graphics.Properties.Resources.NotApplicable;
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.MajFirstProdDate, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.OilHistEndDate: //Oil History End Date
                                dateValue = _graph.CaseData.GlobalTitles.OilHistEndDate;
                                // History end dates are printed as stored, with no validity check.
                                locationString = dateValue.ToShortDateString();
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.OilHistEndDate, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.GasHistEndDate: //Gas History End Date
                                dateValue = _graph.CaseData.GlobalTitles.GasHistEndDate;
                                locationString = dateValue.ToShortDateString();
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.GasHistEndDate, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.NGLHistEndDate: //NGL History End Date
                                dateValue = _graph.CaseData.GlobalTitles.NGLHistEndDate;
                                locationString = dateValue.ToShortDateString();
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.NGLHistEndDate, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.WaterHistEndDate: //Water History End Date
                                dateValue = _graph.CaseData.GlobalTitles.WaterHistEndDate;
                                locationString = dateValue.ToShortDateString();
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.WaterHistEndDate, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.OilInitialBFactor: //Oil Initial B Factor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil, false);
                                break;
                            case (int)GraphTitleCodeEnum.GasInitialBFactor: //Gas Initial B Factor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas, false);
                                break;
                            case (int)GraphTitleCodeEnum.NGLInitialBFactor: //NGL Initial B Factor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL, false);
                                break;
                            case (int)GraphTitleCodeEnum.WaterInitialBFactor: //Water Initial B Factor
                                strTitle = GetBFactor(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water, false);
                                break;
                            case (int)GraphTitleCodeEnum.OilInitialDecline: //Oil Initial Decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil, false);
                                break;
                            case (int)GraphTitleCodeEnum.GasInitialDecline: //Gas Initial Decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas, false);
                                break;
                            case (int)GraphTitleCodeEnum.NGLInitialDecline: //NGL Initial Decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL, false);
                                break;
                            case (int)GraphTitleCodeEnum.WaterInitialDecline: //Water Initial Decline
                                strTitle = GetDecline(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water, false);
                                break;
                            case (int)GraphTitleCodeEnum.OilInitialQi: //Oil Initial Qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil, false);
                                break;
                            case (int)GraphTitleCodeEnum.GasInitialQi: //Gas Initial Qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas, false);
                                break;
                            case (int)GraphTitleCodeEnum.NGLInitialQi: //NGL Initial Qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL, false);
                                break;
                            case (int)GraphTitleCodeEnum.WaterInitialQi: //Water Initial Qi
                                strTitle = GetQi(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water, false);
                                break;
                            case (int)GraphTitleCodeEnum.OilInitialForecastMethod: //Oil Initial Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.OilInitForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.OilInitForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.GasInitialForecastMethod: //Gas Initial Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.GasInitForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.GasInitForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.NGLInitialForecastMethod: //NGL Initial Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.NGLInitForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.NGLInitForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.WaterInitialForecastMethod: //Water Initial Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.WaterInitForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.WaterInitForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.OilRptDateForecastMethod: //Oil Report date Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.OilRptDateForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.OilRptDateForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.GasRptDateForecastMethod: //Gas Report date Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.GasRptDateForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.GasRptDateForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.NGLRptDateForecastMethod: //NGL Report date Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.NGLRptDateForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.NGLRptDateForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.WaterRptDateForecastMethod: //Water Report date Forecast Method
                                locationString = GetForecastMethod(_graph.CaseData.GlobalTitles.WaterRptDateForecastMethod);
                                strTitle = GenLabel(titleLabelFlag, PRIVARA.Graphics.Properties.Resources.WaterRptDateForecastMethod, locationString);
                                break;
                            case (int)GraphTitleCodeEnum.GasRptDateCum: //Gas as-of cum
                                strTitle = GetRptDateCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Gas);
                                break;
                            case (int)GraphTitleCodeEnum.OilRptDateCum: //Oil as-of cum
                                strTitle = GetRptDateCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Oil);
                                break;

                            case (int)GraphTitleCodeEnum.NGLRptDateCum: //NGL as-of cum
                                strTitle = GetRptDateCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.NGL);
                                break;
                            case (int)GraphTitleCodeEnum.WaterRptDateCum: //Water as-of cum
                                strTitle = GetRptDateCum(titleLabelFlag, PRIVARA.Common.CorpProductsEnum.Water);
                                break;
                            case (int)GraphTitleCodeEnum.MajorPhaseVariance: //Major Phase Variance
                                strTitle = GetProductVariance(PRIVARA.Common.CorpProductsEnum.MajorPhase);
                                break;
                            default:
                                // Unknown title codes are shown with an error label and the raw
                                // code, so a bad record is visible on the chart.
                                strTitle = GenLabel(true, PRIVARA.Graphics.Properties.Resources.TitleLabelError, titleNcd.ToString());
                                break;

                            case 9200: //Reserved for thematics
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // A failure while building one title is logged, and whatever text was built before
                // the failure is returned.
                PRIVARA.Utilities.Extensions.LogClExtension.GraphLogError(PRIVARA.Constants.LogCl.Instance, e, true);
            }
            return strTitle;
        }

        private string GetForecastMethod(Int32 forecastMethod)
        {
            switch (forecastMethod)
            {
                case 1:
                    return "Arps";
                case 2:
                    return "LinTim";
                case 3:
                    return "LinCum";
                case 4:
                    return "LogCum";
                case 6:
                    return "Scheduled";
                case 7:
                    return "Formula";
                case 8:
                    return "SEDM";
                case 10:
                    return "Flat";
                default:
                    return PRIVARA.Graphics.Properties.Resources.NotApplicable;
            }
        }
        private string GetForecastMethod(string forecastMethod)
        {
            if (String.IsNullOrEmpty(forecastMethod))
                return PRIVARA.Graphics.Properties.Resources.NotApplicable;
            return forecastMethod;
        }

        private String GetHistCum(Boolean lblSwitch, PRIVARA.Common.CorpProductsEnum productEnum)
        {
            Int32 productId = (Int32)productEnum;
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            Int32 expFactor = _graph.CaseData.GetConventionFactor(productId);
            String prodDescrStr = String.Empty;

            // get cums
            Double cumToDate = 0.0;

            switch (productId)
            {
                case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                    cumToDate = _graph.CaseData.GlobalTitles.GasHistCum;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                    cumToDate = _graph.CaseData.GlobalTitles.OilHistCum;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                    cumToDate = _graph.CaseData.GlobalTitles.WaterHistCum;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                    cumToDate = _graph.CaseData.GlobalTitles.NGLHistCum;
                    break;
                default:
                    return String.Empty;
            }

            // Reported cums are scaled by 1000 to the power of the product's convention factor.
            // For example, 2,500,000 with factor 1 shows as 2,500.000, and with factor 2 it shows
            // as 2.500.
            cumToDate = cumToDate / Math.Pow(1000, expFactor);

            String volunits = UnitsCls.GetScaledUnits(0, _graph.CaseData.GetConventionReportUnit(productId), (Int32)NAValue, false);

            if (product == null)
            {
                if (lblSwitch)
                {
                    String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                    String productLabel = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
                    prodDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelHistCum.Replace("%1", productLabel);
                }
            }
            else
            {
                if (lblSwitch)
                {
                    prodDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelHistCum.Replace("%1", product.Label);
                }
            }

            return GenLabel(lblSwitch, prodDescrStr, FormatNumber(cumToDate, 15, 3, CommaUsageEnum.ShowCommas) + " " + volunits);
        }

        private String GetRptDateCum(Boolean lblSwitch, PRIVARA.Common.CorpProductsEnum productEnum)
        {
            Int32 productId = (Int32)productEnum;
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            Int32 expFactor = _graph.CaseData.GetConventionFactor(productId);
            String prodDescrStr = String.Empty;

            // get cums
            Double reportDateCum = 0.0;

            switch (productId)
            {
                case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                    reportDateCum = _graph.CaseData.GlobalTitles.GasRptDateCum;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                    reportDateCum = _graph.CaseData.GlobalTitles.OilRptDateCum;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                    reportDateCum = _graph.CaseData.GlobalTitles.WaterRptDateCum;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                    reportDateCum = _graph.CaseData.GlobalTitles.NGLRptDateCum;
                    break;
                default:
                    return String.Empty;
            }

            reportDateCum = reportDateCum / Math.Pow(1000, expFactor);

            String volunits = UnitsCls.GetScaledUnits(0, _graph.CaseData.GetConventionReportUnit(productId), (Int32)NAValue, false);

            if (product == null)
            {
                if (lblSwitch)
                {
                    String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                    String productLabel = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
                    prodDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelRptDateCum.Replace("%1", productLabel);
                }
            }
            else
            {
                if (lblSwitch)
                {
                    prodDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelRptDateCum.Replace("%1", product.Label);
                }
            }

            return GenLabel(lblSwitch, prodDescrStr, FormatNumber(reportDateCum, 15, 3, CommaUsageEnum.ShowCommas) + " " + volunits);
        }

        private String GetQi(Boolean lblSwitch, PRIVARA.Common.CorpProductsEnum productEnum, Boolean isRptDateQi)
        {
            Int32 productId = (Int32)productEnum;
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            // get initial Qi
            Double initialQi;

            if (isRptDateQi)
            {
                switch (productId)
                {
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                        initialQi = _graph.CaseData.GlobalTitles.GasRptDateQi;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                        initialQi = _graph.CaseData.GlobalTitles.OilRptDateQi;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                        initialQi = _graph.CaseData.GlobalTitles.NGLRptDateQi;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                        initialQi = _graph.CaseData.GlobalTitles.WaterRptDateQi;
                        break;
                    default:
                        return String.Empty;
                }
            }
            else
            {
                switch (productId)
                {
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                        initialQi = _graph.CaseData.GlobalTitles.GasInitQi;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                        initialQi = _graph.CaseData.GlobalTitles.OilInitQi;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                        initialQi = _graph.CaseData.GlobalTitles.NGLInitQi;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                        initialQi = _graph.CaseData.GlobalTitles.WaterInitQi;
                        break;
                    default:
                        return String.Empty;
                }
            }
            String productLabel;

            if (product == null)
            {
                String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                productLabel = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
            }
            else
            {
                productLabel = product.Label;
            }

            if (isRptDateQi)
            {
                return GenLabel(lblSwitch, PRIVARA.Graphics.Properties.Resources.TitleLabelAsOfQi.Replace("%1", productLabel), FormatNumber(initialQi, 16, 3, CommaUsageEnum.ShowCommas) + " " + UnitsCls.GetScaledUnits(0, _graph.CaseData.GetConventionBaseUnit(productId), (Int32)NAValue, false) + "/" + UnitsCls.GetUnitName((Int32)PRIVARA.Common.CorpUnitsEnum.day, 0));
            }

            return GenLabel(lblSwitch, PRIVARA.Graphics.Properties.Resources.TitleLabelInitialQi.Replace("%1", productLabel), FormatNumber(initialQi, 16, 3, CommaUsageEnum.ShowCommas) + " " + UnitsCls.GetScaledUnits(0, _graph.CaseData.GetConventionBaseUnit(productId), (Int32)NAValue, false) + "/" + UnitsCls.GetUnitName((Int32)PRIVARA.Common.CorpUnitsEnum.day, 0));
        }

        private String GetBFactor(Boolean lblSwitch, PRIVARA.Common.CorpProductsEnum productEnum, Boolean isRptDateBFactor)
        {
            Int32 productId = (Int32)productEnum;
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            String initialBFactorStr;

            // A B-factor has meaning only when the first segment is ARPS or SCARPS. Any other
            // case, including no product or no segments, shows the not-applicable text.
            if (product == null || !product.HasSegments ||
                (product.Segments[0].SegmentType != PRIVARA.Common.Projection_TypesEnum.Proj_ARPS &&
                product.Segments[0].SegmentType != PRIVARA.Common.Projection_TypesEnum.Proj_SEDM))
            {
                initialBFactorStr = PRIVARA.Graphics.Properties.Resources.NotApplicable;
            }
            else
            {
                // get bfactor
                Double initialBFactor = 0.0;

                if (isRptDateBFactor)
                {
                    switch (productId)
                    {
                        case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                            initialBFactor = _graph.CaseData.GlobalTitles.GasRptDateBFact;
                            break;
                        case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                            initialBFactor = _graph.CaseData.GlobalTitles.OilRptDateBFact;
                            break;
                        case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                            initialBFactor = _graph.CaseData.GlobalTitles.NGLRptDateBFact;
                            break;
                        case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                            initialBFactor = _graph.CaseData.GlobalTitles.WaterRptDateBFact;
                            break;
                        default:
                            return String.Empty;
                    }
                }
                else
                {
                    switch (productId)
                    {
                        case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                            initialBFactor = _graph.CaseData.GlobalTitles.GasInitBFact;
                            break;
                        case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                            initialBFactor = _graph.CaseData.GlobalTitles.OilInitBFact;
                            break;
                        case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                            initialBFactor = _graph.CaseData.GlobalTitles.NGLInitBFact;
                            break;
                        case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                            initialBFactor = _graph.CaseData.GlobalTitles.WaterInitBFact;
                            break;
                        default:
                            return String.Empty;
                    }
                }

                initialBFactorStr = FormatNumber(initialBFactor, 7, 3, CommaUsageEnum.SuppressCommas);
            }


            String initialBDescrStr;

            if (isRptDateBFactor)
            {
                initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelAsOfBFactor;
            }
            else
            {
                initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelInitialBFactor;
            }

            String prodDescrStr;

            if (product == null || product.Segments.Count == 0)
            {
                if (lblSwitch)
                {
                    String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                    String productLabel = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
                    prodDescrStr = String.Format("{0} {1}", productLabel, initialBDescrStr);
                }
                else
                {
                    prodDescrStr = initialBDescrStr;
                }
            }
            else
            {
                // Getting our Ns
                if (product.HasSegments && product.Segments[0].SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                {
                    initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelNFactor;
                }

                if (lblSwitch)
                {
                    prodDescrStr = String.Format("{0} {1}", product.Label, initialBDescrStr);
                }
                else
                {
                    prodDescrStr = initialBDescrStr;
                }
            }

            return GenLabel(lblSwitch, prodDescrStr, initialBFactorStr);
        }

        private String GetDecline(Boolean lblSwitch, PRIVARA.Common.CorpProductsEnum productEnum, Boolean isRptDateDecline)
        {
            Int32 productId = (Int32)productEnum;
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            if (product == null)
            {
                return String.Empty;
            }

            // Cum-based products allow 12 characters with commas. Rate-vs-time products allow 7
            // characters without commas, both with 5 decimals.
            Int32 maxlen = 12;
            Int32 decplaces = 5;
            CommaUsageEnum commaUsage = CommaUsageEnum.ShowCommas;

            if (product.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.TimeBased)
            {
                commaUsage = CommaUsageEnum.SuppressCommas;
                maxlen = 7;
            }

            // get decline
            Double initialDecline = 0.0;

            if (isRptDateDecline)
            {
                switch (productId)
                {
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                        initialDecline = _graph.CaseData.GlobalTitles.GasRptDateDecl;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                        initialDecline = _graph.CaseData.GlobalTitles.OilRptDateDecl;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                        initialDecline = _graph.CaseData.GlobalTitles.NGLRptDateDecl;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                        initialDecline = _graph.CaseData.GlobalTitles.WaterRptDateDecl;
                        break;
                    default:
                        return String.Empty;
                }
            }
            else
            {
                switch (productId)
                {
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                        initialDecline = _graph.CaseData.GlobalTitles.GasInitDecl;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                        initialDecline = _graph.CaseData.GlobalTitles.OilInitDecl;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                        initialDecline = _graph.CaseData.GlobalTitles.NGLInitDecl;
                        break;
                    case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                        initialDecline = _graph.CaseData.GlobalTitles.WaterInitDecl;
                        break;
                    default:
                        return String.Empty;
                }
            }

            String initialBDescrStr;

            if (isRptDateDecline)
            {
                initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelAsOfDecline;
            }
            else
            {
                initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelInitialDecline;
            }

            String prodDescrStr = String.Empty;

            // product is known to be non-null here, so the label always comes from product.Label.
            if (product == null)
            {
                String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                prodDescrStr = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
                initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelAsOfDecline;
            }
            else
            {
                prodDescrStr = product.Label;
            }

            PRIVARA.Graphics.ViewModels.SegmentViewModel rptDateSegment;

            if (product.Segments.Count == 0)
            {
                return GenLabel(lblSwitch, initialBDescrStr.Replace("%1", prodDescrStr), PRIVARA.Graphics.Properties.Resources.NotApplicable);
            }

            rptDateSegment = product.Segments[0];

            if (!GetReportDateSegment(ref product, ref rptDateSegment))
            {
                return String.Empty;
            }

            if (product.HasSegments && rptDateSegment.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
            {
                if (isRptDateDecline)
                {
                    initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelAsOfTau;
                }
                else
                {
                    initialBDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelInitialTau;
                }
            }

            // Secant display converts the nominal decline to tangent effective, except for SCARPS,
            // whose value is a tau.
            if (rptDateSegment.SegmentType != PRIVARA.Common.Projection_TypesEnum.Proj_SEDM &&
                rptDateSegment.DeclineType == PRIVARA.Common.DeclineDisplayFormatEnum.SecantEffective)
            {
                initialDecline = GraphUtil.ConvertNominalToTanEffectiveDecline(initialDecline);
            }

            String pctStr;

            // A unit suffix is added only in the compact rate-vs-time format with secant display:
            // " yr" for a SCARPS tau, and "%" otherwise.
            if (commaUsage == CommaUsageEnum.SuppressCommas &&
                rptDateSegment.DeclineType == PRIVARA.Common.DeclineDisplayFormatEnum.SecantEffective)
            {
                if (rptDateSegment.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                {
                    pctStr = " yr";
                }
                else
                {
                    pctStr = "%";
                }
            }
            else
            {
                pctStr = String.Empty;
            }

            return GenLabel(lblSwitch, initialBDescrStr.Replace("%1", prodDescrStr), FormatNumber(initialDecline, maxlen, decplaces, commaUsage) + pctStr);
        }

        private bool GetReportDateSegment(ref PRIVARA.Graphics.ViewModels.ForecastProductViewModel product, ref PRIVARA.Graphics.ViewModels.SegmentViewModel rptDateSegment)
        {
            DateTime rptDate = GraphManager.CurrentCaseData.ReportDate;

            // Without a valid report date there is no as-of segment, and the caller shows no
            // title.
            if (!GraphUtil.DateIsValid(rptDate))
            {
                return false;
            }
            // Segments are searched from the last back to the first, so when ranges touch on the
            // report date the later segment wins. If none holds the date, the caller's segment
            // (the first) is kept and true is still returned.
            for (Int32 i = product.Segments.Count - 1; i >= 0; i--)
            {
                if (rptDate >= product.Segments[i].SegmentDate &&
                    rptDate <= product.Segments[i].SegmentEnd)
                {
                    rptDateSegment = product.Segments[i];
                    break;
                }
            }

            return true;
        }

        private String GetRemReserves(Boolean lblSwitch, PRIVARA.Common.CorpProductsEnum productEnum)
        {
            Int32 productId = (Int32)productEnum;
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            Int32 expFactor = _graph.CaseData.GetConventionFactor(productId);
            String prodDescrStr = String.Empty;

            Double remRsv;

            switch (productId)
            {
                case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                    remRsv = _graph.CaseData.GlobalTitles.GasRemRsv;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                    remRsv = _graph.CaseData.GlobalTitles.OilRemRsv;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                    remRsv = _graph.CaseData.GlobalTitles.NGLRemRsv;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                    remRsv = _graph.CaseData.GlobalTitles.WaterRemRsv;
                    break;
                default:
                    return String.Empty;
            }

            // The same 1000^factor scaling as the cums. For example, 7,000,000 with factor 2 shows
            // as 7.000.
            remRsv = remRsv / Math.Pow(1000, expFactor);

            String volunits = UnitsCls.GetScaledUnits(0, _graph.CaseData.GetConventionReportUnit(productId), (Int32)NAValue, false);

            if (product == null)
            {
                if (lblSwitch)
                {
                    String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                    String productLabel = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
                    prodDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelReserves.Replace("%1", productLabel);
                }
            }
            else
            {
                if (lblSwitch)
                {
                    prodDescrStr = PRIVARA.Graphics.Properties.Resources.TitleLabelReserves.Replace("%1", product.Label);
                }
            }

            return GenLabel(lblSwitch, prodDescrStr, FormatNumber(remRsv, 15, 3, CommaUsageEnum.ShowCommas) + " " + volunits);
        }

        private String GetFirstProdDate(Int32 productId)
        {
            PRIVARA.Graphics.ViewModels.ForecastProductViewModel product = _graph.GetForecastProductById(productId);
            if (product != null)
            {
                // DefaultDate marks "no history", so it is shown as not applicable rather than as
                // a date.
                if (product.MinHistoryDate != PRIVARA.Common.CurrentUser.DefaultDate)
                {
                    return product.MinHistoryDate.ToShortDateString();
                }
            }
            return PRIVARA.Graphics.Properties.Resources.NotApplicable;
        }

        private String GetProductVariance(PRIVARA.Common.CorpProductsEnum productEnum)
        {
            if (productEnum == PRIVARA.Common.CorpProductsEnum.MajorPhase)
            {
                Double variance = _graph.CaseData.GlobalTitles.MajorPhaseVariance;
                // A negative variance means there is none to report, and the title is hidden.
                if (variance < 0)
                {
                    return string.Empty;
                }

                String majorPhaseLabel = _graph.CaseData.GetProductLabel(_graph.CaseData.MajorPhaseId);
                // With no label for the major phase the title is empty; otherwise %1 is the label
                // and %2 is the variance to 2 decimals.
                return String.IsNullOrEmpty(majorPhaseLabel) ? string.Empty : PRIVARA.Graphics.Properties.Resources.MajorPhaseVarianceTitle.Replace("%1", majorPhaseLabel).Replace("%2", variance.ToString("F2"));
            }

            return string.Empty;
        }

        private Boolean GetIdCodeValueAsString(Int32 corpIdCode, out String idCodeValue, out String idCodeLabel)
        {
            Boolean result = false;
            idCodeValue = string.Empty;            
            idCodeLabel = String.Empty;

            PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc selCaseIdCode = new PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc { CorpIdCodeId = corpIdCode };
            phdBaseListCl<PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc> caseIdCodeList;

            // Any failure reading the case ID codes is treated as "code not present".
            try
            {
                caseIdCodeList = _graph.CaseData.GetTitlesIdCodes(_graph.GraphId);
                Int32 cIdCodIndex = caseIdCodeList.FindIndex(x => x.CorpIdCodeId == corpIdCode);

                if (cIdCodIndex < 0)
                {
                    return false;
                }

                selCaseIdCode = caseIdCodeList[cIdCodIndex];
            }
            catch
            {
                return false;
            }

            if (selCaseIdCode.CorpIdCodeId == corpIdCode)
            {
                idCodeLabel = selCaseIdCode.CorpIdCodeLabel;
                switch (selCaseIdCode.CorpIdCodeType)
                {
                    case PRIVARA.Common.PhdVariantType.DateTime:
                        idCodeValue = selCaseIdCode.DateValue.ToShortDateString();
                        break;
                    case PRIVARA.Common.PhdVariantType.Double:
                        idCodeValue = selCaseIdCode.DoubleValue.ToString();
                        break;
                    case PRIVARA.Common.PhdVariantType.Int:
                        // Integer ID codes are stored as doubles and cast, which truncates toward
                        // zero, so 3.9 shows as 3.
                        idCodeValue = ((Int32)selCaseIdCode.DoubleValue).ToString();
                        break;
                    case PRIVARA.Common.PhdVariantType.String:
                        idCodeValue = selCaseIdCode.StringValue;
                        break;
                    default:
                        idCodeValue = string.Empty;
                        break;
                }
                result = true;
            }

            return result;
        }
       

        private Double GetTitleVolume(PRIVARA.Graphics.ViewModels.ForecastProductViewModel product, TitleVolumeTypeEnum titleVolumeType)
        {
            if (product == null)
                return NAValue;

            Double Volume = NAValue;
            Double volumeRiskFactor = 1;
            // Only the EOP cum skips the risk factor, and GetVolumeRisk currently returns 1 in any
            // case.
            if (titleVolumeType != TitleVolumeTypeEnum.EOPCum)
                volumeRiskFactor = GetVolumeRisk(0); //do not risk volumes unless it is Economic Eur or Rem/Economic Eur

            switch (titleVolumeType)
            {
                case TitleVolumeTypeEnum.AsOfCum:
                    Volume = product.OrigCum * volumeRiskFactor;
                    break;
                case TitleVolumeTypeEnum.RemToEcoEur:
                    // When EUR is below cum, remaining is clamped to 0 rather than shown as
                    // negative.
                    if (product.EurVol < product.OrigCum) Volume = 0;
                    else Volume = (product.EurVol - product.OrigCum) * volumeRiskFactor;
                    break;
                case TitleVolumeTypeEnum.EconomicEur:
                    // EUR is never shown below the cum already produced.
                    if (product.EurVol < product.OrigCum)
                    {
                        Volume = product.OrigCum * volumeRiskFactor;
                    }
                    else
                    {
                        Volume = product.EurVol * volumeRiskFactor;
                    }
                    break;
                case TitleVolumeTypeEnum.EOPCum:
                    if (product.MaxHistoryDate == PRIVARA.Common.CurrentUser.DefaultDate)
                    {
                        Volume = NAValue;
                    }
                    else if (product.MaxHistoryDate > _graph.CaseData.ReportDate)
                    {
                        if (product is PRIVARA.Graphics.ViewModels.GraphProductViewModel)
                            ProductsUtil.GetVolume((PRIVARA.Graphics.ViewModels.GraphProductViewModel)product, SpecialDatesEnum.IncludesPreCum, SpecialDatesEnum.AsOf, PRIVARA.Common.CurrentUser.DefaultDate, PRIVARA.Common.CurrentUser.DefaultDate, false, ref Volume);
                    }
                    else
                    {
                        if (product is PRIVARA.Graphics.ViewModels.GraphProductViewModel)
                            ProductsUtil.GetVolume((PRIVARA.Graphics.ViewModels.GraphProductViewModel)product, SpecialDatesEnum.IncludesPreCum, SpecialDatesEnum.Eop, PRIVARA.Common.CurrentUser.DefaultDate, PRIVARA.Common.CurrentUser.DefaultDate, false, ref Volume);
                    }
                    break;
            }

            // BaseCaseId above -1 marks a real base case to subtract.
            if (_graph.CaseData.IsIncremental && _graph.CaseData.BaseCaseId > NAValue)
            {
                PRIVARA.Graphics.ViewModels.ForecastProductViewModel baseCaseproduct = _graph.GetForecastProductById(_graph.CaseData.BaseCaseId);
                if (baseCaseproduct != null)
                {
                    switch (titleVolumeType)
                    {
                        case TitleVolumeTypeEnum.AsOfCum:
                            Volume -= baseCaseproduct.OrigCum * volumeRiskFactor;
                            break;
                        case TitleVolumeTypeEnum.RemToEcoEur:
                            Volume -= (baseCaseproduct.EurVol - baseCaseproduct.OrigCum) * volumeRiskFactor;
                            break;
                        case TitleVolumeTypeEnum.EconomicEur:
                            // When risked, only the base case's remaining is risked, because its
                            // cum is already produced.
                            if (PRIVARA.ViewModels.Classes.Utils.NumberNotEquals(volumeRiskFactor, 1))
                                Volume -= (baseCaseproduct.OrigCum + (baseCaseproduct.EurVol - baseCaseproduct.OrigCum) * volumeRiskFactor);
                            else
                                Volume -= baseCaseproduct.EurVol;
                            break;
                        case TitleVolumeTypeEnum.EOPCum:
                            Double TempVolume = 0;
                            if (baseCaseproduct.MaxHistoryDate == PRIVARA.Common.CurrentUser.DefaultDate)
                            {
                                TempVolume = 0;
                            }
                            else if (baseCaseproduct.MaxHistoryDate > _graph.CaseData.ReportDate)
                            {
                                if (baseCaseproduct is PRIVARA.Graphics.ViewModels.GraphProductViewModel)
                                    ProductsUtil.GetVolume((PRIVARA.Graphics.ViewModels.GraphProductViewModel)baseCaseproduct, SpecialDatesEnum.IncludesPreCum, SpecialDatesEnum.AsOf, PRIVARA.Common.CurrentUser.DefaultDate, PRIVARA.Common.CurrentUser.DefaultDate, false, ref TempVolume);
                            }
                            else
                            {
                                if (baseCaseproduct is PRIVARA.Graphics.ViewModels.GraphProductViewModel)
                                    ProductsUtil.GetVolume((PRIVARA.Graphics.ViewModels.GraphProductViewModel)baseCaseproduct, SpecialDatesEnum.IncludesPreCum, SpecialDatesEnum.Eop, PRIVARA.Common.CurrentUser.DefaultDate, PRIVARA.Common.CurrentUser.DefaultDate, false, ref TempVolume);
                            }
                            Volume -= TempVolume;
                            break;
                        default:
                            break;
                    }
                }
            }

            // Incremental subtraction can go negative, so the result is clamped to 0 and then
            // rounded to 2 decimals.
            if (Volume < 0)
            {
                Volume = 0;
            }

            return Math.Round(Volume, 2);
        }

        /// <summary>
        /// Calls FormatNumber(Double Value, 
        /// Int32 maxLen, Int32 decimalPlaces, CommaUsageEnum commaUsage),
        /// and appends the result onto provided Unites String
        /// Used o the bottom Titles.
        /// </summary>  
        /// <param name="value"></param>
        /// <param name="maxLen"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="commaUsage"></param>
        /// <param name="unitsStr"></param>
        /// <returns></returns>
        private String FormatNumber(Double value, Int32 maxLen, Int32 decimalPlaces, CommaUsageEnum commaUsage, String unitsStr)
        {
            // The units are trimmed and joined after a single space.
            return FormatNumber(value, maxLen, decimalPlaces, commaUsage) + " " + PRIVARA.ViewModels.Classes.Utils.SafeTrim(unitsStr);
        }
      
        /// <summary>
        /// This method returns a "toString-d" version of the given Double value, based on
        /// preszcribed output specifications (maximum number of characters, number of deimcal points character.
        /// and whether thousands are to be separated by comas).
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLen"></param>
        /// <param name="decimalPlaces"></param>        
        /// <param name="commaUsage"></param>
        /// <returns></returns>
        private String FormatNumber(Double value, Int32 maxLen, Int32 decimalPlaces, CommaUsageEnum commaUsage)
        {
            // Negative decimal counts are floored at 0 so the format string never becomes
            // something like "N-1".
            if (decimalPlaces < 0)
            {
                decimalPlaces = 0;
            }
            String format;
            if (commaUsage == CommaUsageEnum.ShowCommas)
            {
                format = "N";
            }
            else if (commaUsage == CommaUsageEnum.SuppressCommas)
            {
                format = "F";
            }
            else
            {
                // Any other comma mode formats in exponent notation, with decimalPlaces digits
                // after the point.
                format = "e";
            }
            String strValue;

            // NAValue (-1) is the "not applicable" marker, so a real value of exactly -1 is also
            // shown as the not-applicable text.
            if (PRIVARA.ViewModels.Classes.Utils.NumberEquals(value, NAValue))
            {
                strValue = PRIVARA.Graphics.Properties.Resources.NotApplicable;
            }
            else
            {
                strValue = value.ToString(format + decimalPlaces);
            }

            Int32 len = strValue.Length;

            // Over-long text first trades decimal places for width and retries. For example,
            // 1234567.891 with "N2" gives "1,234,567.89" (12 characters). With maxLen 10 the
            // excess is 2, so it retries with 0 decimals and gets "1,234,568" (9 characters). If
            // the decimals cannot absorb the excess, the whole field becomes maxLen '#' characters
            // so a wrong number is never shown.
            if (maxLen > 0 && len > maxLen && value != NAValue)
            {
                Int32 ndx = len - maxLen;
                if (decimalPlaces >= ndx)
                {
                    return FormatNumber(value, maxLen, decimalPlaces - ndx, commaUsage);
                }
                else
                {
                    StringBuilder strB = new StringBuilder(maxLen);
                    for (Int32 cnt = 0; cnt < maxLen; cnt++)
                    {
                        strB.Append('#');
                    }
                    strValue = strB.ToString();
                }
            }
            return strValue;
        }

        /// <summary>
        /// This method returns a string "LBL:Value" or just "Value" (which one of the two cases is returned
        /// depends on the value of the lblSwitch parameter)
        /// The return string is used for the title displayed above or below the plot area.
        /// </summary>
        /// <param name="lblSwitch"></param>
        /// <param name="lbl"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private String GenLabel(Boolean lblSwitch, String lbl, String value)
        {
            String returnValue;
            if (lblSwitch)
            {
                // The label and the trimmed value are joined by ": ".
                returnValue = lbl + LabelSeparator + PRIVARA.ViewModels.Classes.Utils.SafeTrim(value);
            }
            else
            {
                returnValue = PRIVARA.ViewModels.Classes.Utils.SafeTrim(value);
            }
            return returnValue;
        }

        /// <summary>
        /// Volume risking is disabled: this method always returns 1.
        /// </summary>
        /// <param name="corpQualifierId"></param>
        /// <returns></returns>
        private Double GetVolumeRisk(Int32 corpQualifierId)
        {
            return 1;
        }

        /// <summary>
        /// Given the currently loaded graph, determines how many titles columns (1 or 2) are required
        /// for the bottom titles to display properly, based on the number of Products/Product groups
        /// displayed on the graph and the number of "qualifiers":
        /// 1 if the only one displayed group of titles is the "original" one (0 qualifierID), 2 otherwise.
        /// </summary>
        /// <param name="_graph"></param>
        /// <returns></returns>
        private Int32 SetUpTitlesColumns(GraphViewModel _graph)
        {
            // Columns = forecast products that support segment editing × qualifiers, capped at
            // TitlesColumnsNumber. For example, 3 products × 1 qualifier gives 2, and 1 product ×
            // 1 qualifier gives 1.
            Int32 maxDisplayColumns = _graph.Products.Count(p => p.SupportsSegmentEditing && p.GraphForecast) * QualifiersList.Count;
            if (maxDisplayColumns > TitlesColumnsNumber)
            {
                maxDisplayColumns = TitlesColumnsNumber;
            }

            return maxDisplayColumns;
        }

        /// <summary>
        /// Determines if there is a base case product to be displayed in the graph AND depending on
        /// graph settings, {0} and {1} qualifier may need to be displayed. In this case all loaded products
        /// repeat twice (for case where base case product comes from case that belongs to original (0) qualifier set
        /// and for cases that belong to the same qualifier set that base product was taken from.<br/>
        /// If one or both qualifiers need to be displayed as a part of graph definition the qualifiers are
        /// added to the "default" case which represents original (0) qualifier case.
        /// </summary>
        /// <param name="_graph"></param>
        private void BuildTitleQualifierList(GraphViewModel _graph)
        {
            QualifiersList.Clear();
            Int32 currentProjection = -1;
            try
            {
                // A failed lookup of the current projection leaves it at NAValue, which turns off
                // both extra qualifiers.
                currentProjection = PRIVARA.PhdSql.Tables.CaseQualifierClass.CaseQualifierClassInstance.ProjectionWithData(GraphManager.ActiveScenario, _graph.CaseId, "");
            }
            catch (Exception e)
            {
                PRIVARA.Constants.LogCl.Instance.LogMsg(PRIVARA.Constants.LogSubsysEnum.Graphics, PRIVARA.Constants.LogLevelEnum.Error, 0, 0, "GraphTitlesCls.uildTitleQualifierList", (Int32)NAValue, e);
                currentProjection = (Int32)NAValue;
            }            

            TitleQualStruct qual = new TitleQualStruct();
            if (_graphLevelTitlesData.TitlesConfig != TitlesConfigEnum.Qualifier)
            {
                qual.corpScenarioId = GraphManager.ActiveScenario;

                qual.qualifierID = 0;
                qual.isDefault = true;
                qual.isBaseCaseProjection = false;  //is not a base case projection         
                qual.caseID = _graph.CaseId;

                QualifiersList.Add(qual);
            }
            else
            {
                qual.corpScenarioId = GraphManager.ActiveScenario;

                qual.qualifierID = 0;
                qual.isDefault = true;
                qual.isBaseCaseProjection = false;  //is not a base case projection
                qual.caseID = _graph.CaseId;
                QualifiersList.Add(qual);

                // The first extra qualifier is added only when it is set, differs from the current
                // projection, and exists in the displayed scenarios.
                if (_graph.GraphData.GraphDefinitionData.TitleQualifierIdOne != 0 && currentProjection != (Int32)NAValue)
                {

                    if (currentProjection != _graph.GraphData.GraphDefinitionData.TitleQualifierIdOne)
                    {
                        for (Int32 i = 0; i < _graph.DisplayProjections.ScenarioList.Count; i++)
                        {
                            if (_graph.DisplayProjections.ScenarioList[i].corpQualifierId == _graph.GraphData.GraphDefinitionData.TitleQualifierIdOne)
                            {
                                qual.corpScenarioId = _graph.DisplayProjections.ScenarioList[i].corpScenarioId;

                                qual.qualifierID = _graph.DisplayProjections.ScenarioList[i].corpQualifierId;

                                qual.isDefault = true;
                                qual.isBaseCaseProjection = false; //is not a base case projection
                                qual.caseID = _graph.CaseId;                                
                                QualifiersList.Add(qual);
                                break;
                            }
                        }
                    }
                }
                // The second qualifier is tried only if the first was not added, so the list never
                // holds more than two entries.
                if (QualifiersList.Count < 2 )
                {
                    if (_graph.GraphData.GraphDefinitionData.TitleQualifierIdOne != _graph.GraphData.GraphDefinitionData.TitleQualifierIdTwo)
                    {
                        if (_graph.GraphData.GraphDefinitionData.TitleQualifierIdTwo != 0 && currentProjection != (Int32)NAValue)
                        {

                            if (currentProjection != _graph.GraphData.GraphDefinitionData.TitleQualifierIdTwo)
                            {
                                for (Int32 i = 0; i < _graph.DisplayProjections.ScenarioList.Count; i++)
                                {
                                    if (_graph.DisplayProjections.ScenarioList[i].corpQualifierId == _graph.GraphData.GraphDefinitionData.TitleQualifierIdTwo)
                                    {
                                        qual.corpScenarioId = _graph.DisplayProjections.ScenarioList[i].corpScenarioId;

                                        qual.qualifierID = _graph.DisplayProjections.ScenarioList[i].corpQualifierId;

                                        qual.isDefault = true;
                                        qual.isBaseCaseProjection = false; //is not a base case projection
                                        qual.caseID = _graph.CaseId;
                                        QualifiersList.Add(qual);
                                        break;
                                    }
                                }                                
                            }
                        }
                    }
                }
            }
        }

        private Boolean DisplayLine(Int32 lineNo, TitlesLocationEnum titlesLocation, Int32 rowIndex, Int32 columnIndex)
        {
            String lineStr = GetTitle(titlesLocation, lineNo);
            if (String.IsNullOrEmpty(lineStr))
            {
                return false;
            }

            BralaNor.GraphTitleLocation titleLocation = BralaNor.GraphTitleLocation.TopLeft;
            switch (titlesLocation)
            {
                case TitlesLocationEnum.TopTitles:
                    if (columnIndex == 1)
                    {
                        titleLocation = BralaNor.GraphTitleLocation.TopRight;
                    }
                    else
                    {
                        titleLocation = BralaNor.GraphTitleLocation.TopLeft;
                    }
                    break;
                case TitlesLocationEnum.BottomTitles:
                    if (columnIndex == 1)
                    {
                        titleLocation = BralaNor.GraphTitleLocation.BottomRight;
                    }
                    else
                    {
                        titleLocation = BralaNor.GraphTitleLocation.BottomLeft;
                    }
                    break;
            }
            TitlesCollection.Add((lineStr, titleLocation));

            return true;
        }

        public Boolean FindAsOfDecl(GraphViewModel _graph, PRIVARA.Graphics.ViewModels.ForecastProductViewModel product, out Int32 maxLen, out Int32 decimalPlaces, out CommaUsageEnum commaUsage, out Double asOfDecl)
        {
            maxLen = 12;
            decimalPlaces = 5;
            commaUsage = CommaUsageEnum.ShowCommas;
            asOfDecl = NAValue;

            if (product == null || !product.HasSegments)
            {
                return false;
            }

            Boolean result = false;
            Double qt = 0;
            if (product.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.TimeBased)
            {
                // Rate-vs-time declines are formatted at 4 characters without commas.
                maxLen = 4;
                commaUsage = CommaUsageEnum.SuppressCommas;
                foreach (var segment in product.Segments)
                {
                    // Segments that end before the report date are skipped. A segment starting
                    // after it ends the search with no result.
                    if (segment.SegmentEnd < _graph.CaseData.ReportDate) //case 1
                    {
                        continue;
                    }

                    if (segment.SegmentDate > _graph.CaseData.ReportDate) //case 2
                    {
                        break;
                    }

                    if (segment.SegmentDate == _graph.CaseData.ReportDate) //case 3
                    {
                        asOfDecl = segment.Decline; //case 3
                        result = true;
                        break;
                    }

                    if (_graph.CaseData.ReportDate == segment.SegmentDate.AddDays(1)) //case 4
                    {
                        asOfDecl = segment.Decline;
                        result = true;
                        break;
                    }
                    if (segment.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_LinTim)
                    {
                        PRIVARA.PHD.EcoEngine.ParametricFunctions.GetLinTimQt(_graph.CaseData.ReportDate, segment.SegmentDate, segment.BegQ, segment.Decline, ref qt);
                        asOfDecl = segment.Decline;
                        result = true;
                        break;
                    }

                    if (segment.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                    {
                        PRIVARA.PHD.EcoEngine.ParametricFunctions.GetSEDMQt(segment.BegQ, segment.SegmentDate, segment.SegmentEnd, segment.Decline, segment.BFactor, ref qt);
                        asOfDecl = segment.Decline;
                        result = true;
                        break;
                    }

                    if (segment.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS)
                    {
                        // The Arps rate is taken at the day before the report date, and its
                        // instantaneous decline is then limited by the minimum decline unless the
                        // curve is exponential.
                        PRIVARA.PHD.EcoEngine.ParametricFunctions.GetArpsQt(_graph.CaseData.ReportDate.AddDays(-1), segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, segment.MinDecline, ref qt);
                        PRIVARA.PHD.EcoEngine.ParametricFunctions.GetArpsIDecl(qt, segment.Decline, segment.BegQ, segment.BFactor, ref asOfDecl);

                        if (!GraphUtil.IsExponential(segment.BFactor))
                        {
                            if (segment.MinDecline > asOfDecl)
                            {
                                asOfDecl = segment.MinDecline;
                            }
                        }
                        asOfDecl = GraphUtil.ConvertNominalToTanEffectiveDecline(asOfDecl);
                        result = true;
                        break;
                    }

                    asOfDecl = NAValue;
                    result = false;
                    break;
                }
            }
            else if (product.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.CumBased)
            {
                if (!product.HasSegments)
                {
                    return false;
                }
                // Cum-vs-time uses the first segment's decline as the as-of value.
                asOfDecl = product.Segments[0].Decline; //just like in titles thick client
                result = true;
            }

            return result;

        }

        /// <summary>
        /// Builds the economic (or technical) EUR title for the given product.
        /// </summary>
        /// <param name="productEnum"></param>
        /// <param name="lblSwitch"></param>
        /// <param name="isTechEUR"></param>
        /// <returns></returns>
        private String EcoEurTitle(PRIVARA.Common.CorpProductsEnum productEnum, Boolean lblSwitch, Boolean isTechEUR)
        {
            Int32 productId = (Int32)productEnum;
            // Only products that support projections count here. With none, the label falls back
            // to the ribbon product and then to the generic product label.
            PRIVARA.Graphics.ViewModels.GraphProductViewModel product = _graph.Products.FirstOrDefault(p => p.SupportsProjections && p.ProductId == productId);

            Double value = 0.0;

            String title;
            Int32 expFactor = _graph.CaseData.GetConventionFactor(productId);
            Int32 volUnits = _graph.CaseData.GetConventionReportUnit(productId);

            String volunits = UnitsCls.GetScaledUnits(0, volUnits, (Int32)NAValue, false);

            if (product == null)
            {
                if (lblSwitch)
                {
                    var ribbonProd = _graph.CaseData.GetRibbonProduct(productId);
                    if (ribbonProd != null)
                        title = isTechEUR ? PRIVARA.Graphics.Properties.Resources.TitleLabelTechEUR.Replace("%1", ribbonProd.Label) : PRIVARA.Graphics.Properties.Resources.TitleLabelEcoEur.Replace("%1", ribbonProd.Label);
                    else
                    {
                        String prodStr = PRIVARA.ViewModels.ProductsFunc.ProductLabel(productId);
                        String productLabel = String.IsNullOrEmpty(prodStr) ? productEnum.ToString() : prodStr;
                        title = isTechEUR ? PRIVARA.Graphics.Properties.Resources.TitleLabelTechEUR.Replace("%1", productLabel) : PRIVARA.Graphics.Properties.Resources.TitleLabelEcoEur.Replace("%1", productLabel);
                    }
                }
                else
                {
                    // With labels off, the title text is unused, because GenLabel returns only the
                    // value.
                    title = string.Empty;
                }
            }
            else
            {
                if (lblSwitch)
                {
                    title = isTechEUR ? PRIVARA.Graphics.Properties.Resources.TitleLabelTechEUR.Replace("%1", product.Label.Trim()) : PRIVARA.Graphics.Properties.Resources.TitleLabelEcoEur.Replace("%1", product.Label.Trim());
                }
                else
                    title = string.Empty;
            }

            switch (productId)
            {
                case (Int32)PRIVARA.Common.CorpProductsEnum.Gas:
                    value = isTechEUR ? _graph.CaseData.GlobalTitles.GasTechEUR : _graph.CaseData.GlobalTitles.GasEcoEUR;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Oil:
                    value = isTechEUR ? _graph.CaseData.GlobalTitles.OilTechEUR : _graph.CaseData.GlobalTitles.OilEcoEUR;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.NGL:
                    value = isTechEUR ? _graph.CaseData.GlobalTitles.NGLTechEUR : _graph.CaseData.GlobalTitles.NGLEcoEUR;
                    break;
                case (Int32)PRIVARA.Common.CorpProductsEnum.Water:
                    value = isTechEUR ? _graph.CaseData.GlobalTitles.WaterTechEUR : _graph.CaseData.GlobalTitles.WaterEcoEUR;
                    break;
                default:
                    return String.Empty;
            }

            // EUR uses the same 1000^factor scaling as the cums and reserves.
            value = value / Math.Pow(1000, expFactor);

            return GenLabel(lblSwitch, title, FormatNumber(value, 15, 3, CommaUsageEnum.ShowCommas, volunits));
        }

        private String GetProjectionQualifierName(Int32 corpScenarioId, Int32 corpQualifierId)
        {
            Int32 currentProjection;
            if (corpQualifierId == 0)
            {
                try
                {
                    currentProjection = PRIVARA.PhdSql.Tables.CaseQualifierClass.CaseQualifierClassInstance.ProjectionWithData(GraphManager.ActiveScenario, _graph.CaseId, "");
                }
                catch (Exception e)
                {
                    PRIVARA.Constants.LogCl.Instance.LogMsg(PRIVARA.Constants.LogSubsysEnum.Graphics, PRIVARA.Constants.LogLevelEnum.Error, 0, 0, "GraphTitlesCls.GetProjectionQualifierName", (Int32)NAValue, e);
                    currentProjection = (Int32)NAValue;
                }
                corpQualifierId = currentProjection;
            }

            QualifierTreeCl qualifier;
            if (_graph.CaseData.ScenarioTreeList.FindQualifier(_graph.CaseId, corpScenarioId, corpQualifierId, out qualifier))
            {
                return qualifier.QualifierName;
            }
            return "";
        }

        private Double GetReportMDollarFactor()
        {
            Double factor = 1000;
            // The revenue option key picks the dollar scale: "" is 1, "M" is 1000, and "MM" is
            // 1,000,000. Any other key keeps 1000.
            switch (ReportViewModel.Instance.SelectedRevenueOption.Key)
            {
                case "M":
                    factor = 1000;
                    break;
                case "":
                    factor = 1;
                    break;
                case "MM":
                    factor = 1000000;
                    break;
            }

            return factor;
        }

        public String GetReportCurrencyPrefix()
        {
            return ReportViewModel.Instance.SelectedRevenueOption.Key;
        }

        public String GetReportCurrencyPrefixAndSymbol()
        {
            return ReportViewModel.Instance.SelectedRevenueOption.Value;
        }

        public String GetReportCurrencySymbol()
        {
            try
            {
                int currencyid = ReportViewModel.Instance.SelectedCurrencyOption.Key;
                var currencyClass = PRIVARA.PhdSql.Tables.Corp.CorpCurrencyClass.CorpCurrencyClassInstance;
                var currencyStruc = new PRIVARA.PhdSql.Tables.Corp.CorpCurrencyStruc() { CorpCurrencyId = currencyid };
                return currencyClass.getSymbolPrefix(currencyStruc).Symbol;
            }
            catch { return "$"; }
        }


        /// <summary>
        /// Temporary. Checks data base to 
        /// see if graph currently has any titles at all.
        /// </summary>
        /// <returns></returns>
        private Boolean NeedToUpdate()
        {
            // A graph with no titles record, or with config None, needs no per-product update.
            var graphTitle = _graph.GraphData.GetGraphTitles();
            if (graphTitle.HasValue)
            {
                return (graphTitle.Value.TitlesConfig != (int)TitlesConfigEnum.Regular);
            }
            return false;
        }

        /// <summary>
        /// Updates the titles info of all products of the graph.
        /// The time stamp is originated here, so that it is common to all products.
        /// </summary>
        public void UpdateAllProductTitles()
        {
            // One timestamp is shared by every product in a pass, so each product is updated at
            // most once for a mass change.
            if (!AreEnabled || !NeedToUpdate())
            {
                return;
            }
            DateTime operationTimeStamp = System.DateTime.Now;
            foreach (PRIVARA.Graphics.ViewModels.GraphProductViewModel product in _graph.Products)
            {
                UpdateProductTitles(product, operationTimeStamp);
            }
            return;
        }

        /// <summary>
        /// Updates Graph Titles for the case TransType
        ///  "title name, ranges"
        /// </summary>
        /// <param name="product"></param>
        /// <param name="OperationTimeStamp"></param>
        public void UpdateProductTitles(PRIVARA.Graphics.ViewModels.GraphProductViewModel product, DateTime OperationTimeStamp)
        {

            if (!AreEnabled || !NeedToUpdate())
            {
                return;
            }

            // Products of the base case are not cached; their volumes are only subtracted from the
            // incremental case below.
            if (product == null ||
                product.CaseId == _graph.CaseData.BaseCaseId)
            {
                return;
            }

            //*** Check if the graph titles info should be reloaded ***
            if (product.CaseId != _loadedCaseId)
            {
                GraphTitlesList.Clear();
                _loadedCaseId = product.CaseId;
            }

            //***
            GraphTitlesInfoStruct gtInfo = new GraphTitlesInfoStruct
            {
                PCode = product.ProductId,
                ZoneID = product.CompletionId,
                CorpQualifierId = product.QualifierId,
                ScenarioId = product.ScenarioId,
                StreamId = product.StreamId,
                CorpStreamInterestId = product.StreamInterest
            };

            Boolean insert;
            // BinarySearch needs GraphTitlesList kept sorted by _graphTitlesComparer. A negative
            // result is the bitwise complement of the insertion point, which is used at the end to
            // insert in order.
            Int32 gtNdx = GraphTitlesList.BinarySearch(gtInfo, _graphTitlesComparer);
            if (gtNdx < 0)
            {
                insert = true;
            }
            else
            {
                insert = false;
                // Do not update if this Product has already been updated after
                // mass change (only the first update is important)
                if (gtInfo.OperationTimeStamp == OperationTimeStamp)
                {
                    return;
                }
                gtInfo = GraphTitlesList[gtNdx];
            }

            // check CUM, BFACTOR, DECLINE, COMP

            PRIVARA.Graphics.ViewModels.ForecastProductViewModel cumXProduct = null;
            // A product plotted against another product's cum needs that product's forecast data.
            // Without it nothing is stored, and the CUM_VS_TIME branch later relies on cumXProduct
            // not being null.
            if (product.CumXProd > -1)
            {
                cumXProduct = GraphManager.GetCumXForecastData(product);
                if (cumXProduct == null)
                {
                    return;
                }
            }

            PRIVARA.Graphics.ViewModels.ForecastProductViewModel baseCaseProduct = null;
            // An incremental case with no base product is left out, because its volumes could not
            // be made incremental.
            if (_graph.CaseData.IsIncremental)
            {
                baseCaseProduct = _graph.GetForecastProductById(_graph.CaseData.BaseCaseId);
                if (baseCaseProduct == null)
                {
                    return;
                }
            }

            gtInfo.ProdDesc = product.Label;
            QualifierTreeCl productQualifier;
            if (_graph.CaseData.ScenarioTreeList.FindQualifier(_graph.CaseId, product.ScenarioId, product.QualifierId, out productQualifier))
            {
                gtInfo.QualifierDesc = productQualifier.QualifierName;
            }
            else
            {
                gtInfo.QualifierDesc = String.Empty;
            }

            gtInfo.DecimalPts = product.DisplayDecimalPoints;

            gtInfo.CumXProd = product.CumXProd;
            gtInfo.ProjectionBasis = product.ProjectionBasis;
            if (product.HasSegments)
            {
                gtInfo.SegmentType = product.Segments[0].SegmentType;
            }
            else
            {
                gtInfo.SegmentType = PRIVARA.Common.Projection_TypesEnum.Proj_ARPS;
            }
            gtInfo.Units = product.UnitsN;
            PRIVARA.PhdSql.Tables.Corp.CorpUnitStruc unit = UnitsCls.GetUnitsByID(gtInfo.Units);
            
            gtInfo.UnitsCategory = unit.CorpConvertId;

            gtInfo.Segments = 0;
            if (gtInfo.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.TimeBased ||
                gtInfo.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.CumBased)
            {
                gtInfo.Segments = product.Segments.Count;
            }

            gtInfo.FormulaStr = GraphManager.GetFormulaString(product);

            DateTime minFormDate = PRIVARA.Common.CurrentUser.DefaultDate;
            DateTime maxFormDate = PRIVARA.Common.CurrentUser.DefaultDate;

            Double tCum = 0;
            Double tUlt = 0;
            Boolean xtype = false;

            // Non-gross interest or a non-zero stream uses the report date through the ECL date as
            // the formula range, instead of the product's own range.
            if (product.StreamInterest != PRIVARA.Common.Stream_InterestEnum.Int_Gross ||
                product.StreamId != 0)
            {
                xtype = false;
                minFormDate = _graph.CaseData.ReportDate;
                maxFormDate = _graph.CaseData.EclDate;
            }
            else
            {
                switch (gtInfo.ProjectionBasis)
                {
                    case PRIVARA.Common.ProjectionBasisEnum.TimeBased:
                        if (product.HasSegments)
                        {
                            gtInfo.StartOfSeg1 = product.Segments[0].SegmentDate;
                            gtInfo.EndOfSeg1 = product.Segments[0].SegmentEnd;
                        }
                        else
                        {
                            gtInfo.StartOfSeg1 = PRIVARA.Common.CurrentUser.DefaultDate;
                            gtInfo.EndOfSeg1 = PRIVARA.Common.CurrentUser.DefaultDate;
                        }
                        xtype = false;
                        minFormDate = product.MinFormDate;
                        maxFormDate = product.MaxFormDate;
                        break;
                    case PRIVARA.Common.ProjectionBasisEnum.CumBased:
                        if (product.HasSegments)
                        {
                            gtInfo.Cumi = product.Segments[0].BegCum;
                            gtInfo.Cumf = product.Segments[0].EndCum;
                        }
                        else
                        {
                            // Leave these as NA so that they will not show up if
                            // they are marked for display.                                             
                            gtInfo.Cumi = 0;
                            gtInfo.Cumf = 0;
                        }

                        minFormDate = cumXProduct.MinFormDate;
                        maxFormDate = cumXProduct.MaxFormDate;
                        if (!ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.AsOf, PRIVARA.Common.CurrentUser.DefaultDate, true, ref tCum))
                        {
                            tCum = 0;
                        }
                        if (!ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.EconomicEUR, PRIVARA.Common.CurrentUser.DefaultDate, true, ref tUlt))
                        {
                            tUlt = 0;
                        }

                        // tRem is read but does not feed any stored field.
                        Double tRem = cumXProduct.OrigUlt;

                        if (PRIVARA.ViewModels.Classes.Utils.NumberEquals(gtInfo.Cumf, NAValue))
                        {
                            gtInfo.Cumf = cumXProduct.OrigUlt;
                        }
                        xtype = true;
                        break;
                    default:
                        if (gtInfo.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.Formula ||
                            gtInfo.ProductDataType == PRIVARA.Common.GraphProdTypeEnum.Cum)
                        {
                            minFormDate = product.MinFormDate;
                            maxFormDate = product.MaxFormDate;
                        }

                        xtype = false;
                        gtInfo.StartOfSeg1 = minFormDate;
                        gtInfo.EndOfSeg1 = maxFormDate;
                        break;
                }
            }

            if (xtype)
            {
                gtInfo.CumUnits = cumXProduct.UnitsN;
                gtInfo.OrigUlt = cumXProduct.OrigUlt;
                gtInfo.OrigCum = cumXProduct.OrigCum;
				Boolean projHasPrecedence = cumXProduct.ProjHasPrecedence;
			}
            else
            {
                gtInfo.CumUnits = product.UnitsN;
                gtInfo.OrigUlt = product.OrigUlt;
                gtInfo.OrigCum = product.OrigCum;
				Boolean projHasPrecedence = product.ProjHasPrecedence;
			}
            // Remaining = ultimate - cum. For example, OrigUlt 500 and OrigCum 120 give OrigRem
            // 380. When both are NA this gives 0, not NA.
            gtInfo.OrigRem = gtInfo.OrigUlt - gtInfo.OrigCum;

            // Note: we are still using these in continuous mode. Interruptible could have
            // shortened them.
            DateTime maxEcoRunDate = _graph.CaseData.GetMaximumEcoRunDate(_graph.CaseData.ReportDate);

            //Need to account for volume unit Conversion, when necessary.
            if (GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId))
            {
                gtInfo.CumVol = product.OrigCum;
                gtInfo.EurVol = product.EurVol;
                // Volume streams take cum and EUR straight from the product, and remaining is
                // their difference.
                gtInfo.RemVol = gtInfo.EurVol - gtInfo.OrigCum;
            }
            else if (gtInfo.ProductDataType == PRIVARA.Common.GraphProdTypeEnum.Cum)
            {
                gtInfo.CumXProd = product.CumXProd;

                if (!ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.AsOf, PRIVARA.Common.CurrentUser.DefaultDate, true, ref tCum))
                {
                    tCum = 0;
                }
                if (!ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.EconomicEUR, PRIVARA.Common.CurrentUser.DefaultDate, true, ref tUlt))
                {
                    tUlt = 0;
                }

                gtInfo.CumUnits = cumXProduct.UnitsN;
                gtInfo.OrigUlt = cumXProduct.OrigUlt;
                minFormDate = cumXProduct.MinFormDate;
                maxFormDate = cumXProduct.MaxFormDate;


                if (minFormDate != PRIVARA.Common.CurrentUser.DefaultDate)
                {
                    ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.SpecifiedDate, minFormDate, true, ref gtInfo.OrigCum);
                }
				else if (cumXProduct.MaxHistoryDate != PRIVARA.Common.CurrentUser.DefaultDate)
                {
                    ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.Eop, PRIVARA.Common.CurrentUser.DefaultDate, true, ref gtInfo.OrigCum);
                }
                else
                {
                    gtInfo.OrigCum = cumXProduct.OrigUlt;
                }
                gtInfo.OrigRem = gtInfo.OrigUlt - gtInfo.OrigCum;


                ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.AsOf, PRIVARA.Common.CurrentUser.DefaultDate, true, ref gtInfo.CumVol);
                ProductsUtil.GetCumVDateParametric(cumXProduct, SpecialDatesEnum.EconomicEUR, PRIVARA.Common.CurrentUser.DefaultDate, true, ref gtInfo.EurVol);
                gtInfo.RemVol = gtInfo.EurVol - gtInfo.CumVol;
            }
            else
            {
                // Do not display these titles.
                gtInfo.CumVol = NAValue;
                gtInfo.RemVol = NAValue;
                gtInfo.EurVol = NAValue;
                gtInfo.OrigUlt = NAValue;
                gtInfo.OrigCum = NAValue;
                gtInfo.OrigRem = NAValue;
            }

            // Segment index
            gtInfo.AsOfSegment = -1;
            switch (gtInfo.ProjectionBasis)
            {
                case PRIVARA.Common.ProjectionBasisEnum.TimeBased:
                    for (Int32 i = 0; i < product.Segments.Count; i++)
                    {
                        // For rate-vs-time, the first segment whose start and end both fall on or
                        // before the report date is taken as the as-of segment. It stays -1 when
                        // no segment qualifies.
                        if (product.Segments[i].SegmentDate <= _graph.CaseData.ReportDate &&
                            product.Segments[i].SegmentEnd <= _graph.CaseData.ReportDate)
                        {
                            gtInfo.AsOfSegment = i;
                            break;
                        }
                    }
                    break;
                case PRIVARA.Common.ProjectionBasisEnum.CumBased:

                    // Get Cum date at the report date
                    //
                    for (Int32 i = 0; i < product.Segments.Count; i++)
                    {
                        // For cum-vs-time, the as-of segment is the first whose cum range holds
                        // the report-date cum. An EndCum of -1 means the range is open-ended.
                        if (tCum >= product.Segments[i].BegCum &&
                            (tCum <= product.Segments[i].EndCum || product.Segments[i].EndCum == -1))
                        {
                            gtInfo.AsOfSegment = i;
                            break;
                        }
                    }
                    break;
            }

            // Qi
            if (minFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                _graph.CaseData.ReportDate >= minFormDate &&
                maxFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                _graph.CaseData.ReportDate < maxFormDate)
            {
                if (!ProductsUtil.GetRateVDate(product, _graph.CaseData.ReportDate, true, ref gtInfo.QAsOf, false))
                {
                    gtInfo.QAsOf = NAValue;
                }
            }
            else
            {
                gtInfo.QAsOf = NAValue;
            }
            DateTime eclDate = _graph.CaseData.EclDate;

            if (minFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                eclDate >= minFormDate)
            {
                if (!ProductsUtil.GetRateVDate(product, eclDate, false, ref gtInfo.QEcl, false))
                {
                    gtInfo.QEcl = NAValue;
                }
            }
            else
            {
                gtInfo.QEcl = NAValue;
            }

            // The actual as-of rate needs the report date inside the product's history range.
            if (_graph.CaseData.ReportDate >= product.MinHistoryDate &&
                _graph.CaseData.ReportDate <= product.MaxHistoryDate)
            {
                if (!ProductsUtil.GetRateVDate(product, _graph.CaseData.ReportDate, false, ref gtInfo.QAsofAct, false))
                {
                    gtInfo.QAsofAct = NAValue;
                }
            }
            else
            {
                gtInfo.QAsofAct = NAValue;
            }


            // Cum-vs-time products take Qi and Qf from the first segment's begin and end rates
            // rather than looking them up by date.
            if (gtInfo.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.CumBased)
            {
                if (product.Segments.Count > 0)
                {
                    gtInfo.Qi = product.Segments[0].BegQ;
                    gtInfo.Qf = product.Segments[0].EndQ;
                }
                else
                {
                    gtInfo.Qi = NAValue;
                    gtInfo.Qf = NAValue;
                }
            }
            else
            {
                if (minFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                    gtInfo.StartOfSeg1 >= minFormDate &&
                    maxFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                    gtInfo.StartOfSeg1 <= maxFormDate)
                {
                    if (!ProductsUtil.GetRateVDate(product, gtInfo.StartOfSeg1, true, ref gtInfo.Qi, false))
                    {
                        gtInfo.Qi = NAValue;
                    }
                }
                else
                {
                    gtInfo.Qi = NAValue;
                }

                if (minFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                    gtInfo.EndOfSeg1 >= minFormDate &&
                    maxFormDate != PRIVARA.Common.CurrentUser.DefaultDate &&
                    gtInfo.EndOfSeg1 <= maxFormDate)
                {
                    if (!ProductsUtil.GetRateVDate(product, gtInfo.EndOfSeg1, true, ref gtInfo.Qf, false))
                    {
                        gtInfo.Qf = NAValue;
                    }
                }
                else
                {
                    gtInfo.Qf = NAValue;
                }

                if (gtInfo.StartOfSeg1 >= product.MinHistoryDate &&
                    gtInfo.StartOfSeg1 <= product.MaxHistoryDate)
                {
                    if (!ProductsUtil.GetRateVDate(product, gtInfo.StartOfSeg1, false, ref gtInfo.QAct, false))
                    {
                        gtInfo.QAct = NAValue;
                    }
                }
                else
                {
                    gtInfo.QAct = NAValue;
                }
            }

            // Decline
            gtInfo.DMin = 0;
            gtInfo.Decline = 0;
            gtInfo.BFactor = 0;
            gtInfo.BFactorAsOf = 0;
            gtInfo.DeclineAsOf = 0;
            Boolean foundSegment = false;

            PRIVARA.Common.Projection_TypesEnum segmentType = PRIVARA.Common.Projection_TypesEnum.None;
            if (product.Segments.Count > 0)
            {
                segmentType = product.Segments[0].SegmentType;
                foundSegment = true;
            }
            if (foundSegment)
            {
                switch (segmentType)
                {
                    case PRIVARA.Common.Projection_TypesEnum.Proj_ARPS:
                    case PRIVARA.Common.Projection_TypesEnum.Proj_LinTim:
                    case PRIVARA.Common.Projection_TypesEnum.Proj_SEDM:
                        gtInfo.Decline = product.Segments[0].Decline;
                        gtInfo.BFactor = product.Segments[0].BFactor;
                        gtInfo.DMin = product.Segments[0].MinDecline;
                        if (gtInfo.AsOfSegment >= 0 && gtInfo.AsOfSegment < product.Segments.Count)
                        {
                            gtInfo.BFactorAsOf = product.Segments[gtInfo.AsOfSegment].BFactor;
                        }
                        break;
                    case PRIVARA.Common.Projection_TypesEnum.Proj_LogCum:
                        // Log-cum decline is the change in log10 rate per unit cum. For example,
                        // Qi 100 and Qf 10 over cums 0 to 1000 give (1 - 2) / 1000 = -0.001. Equal
                        // cums divide by zero.
                        gtInfo.Decline = (Math.Log10(gtInfo.Qf) - Math.Log10(gtInfo.Qi)) / (gtInfo.Cumf - gtInfo.Cumi);
                        break;
                    case PRIVARA.Common.Projection_TypesEnum.Proj_LinCum:
                    case PRIVARA.Common.Projection_TypesEnum.Proj_MatBal:
                        // Linear-cum decline is the change in rate per unit cum. For example, (10
                        // - 100) / (1000 - 0) = -0.09.
                        gtInfo.Decline = (gtInfo.Qf - gtInfo.Qi) / (gtInfo.Cumf - gtInfo.Cumi);
                        break;
                }
            }

            // as of decline
            if (gtInfo.AsOfSegment >= 0 &&
                gtInfo.AsOfSegment < product.Segments.Count)
            {
                if (product.Segments[gtInfo.AsOfSegment].SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS ||
                    product.Segments[gtInfo.AsOfSegment].SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                {
                    gtInfo.BFactorAsOf = product.Segments[gtInfo.AsOfSegment].BFactor;
                    gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].Decline;
                    // Within a day of the segment start, the stored decline is already the as-of
                    // decline.
                    if ((_graph.CaseData.ReportDate - product.Segments[gtInfo.AsOfSegment].SegmentDate).Days <= 1)
                    {
                        // No need to recalculate if we are at the beginning of the segment
                        gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].Decline;
                    }
                    else if ((product.Segments[gtInfo.AsOfSegment].SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                          || (GraphUtil.IsExponential(gtInfo.BFactorAsOf)))
                    {
                        // Just use segment decline
                        gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].Decline;
                    }
                    else
                    {
                        // Same calculation as the GraphProductViewModel rate time point getRateDecline on yMode RMT_CDI_NOM (supports both CTT and non CTT products)
                        Double tmp_ql = -1;
                        if (!ProductsUtil.GetRateVDate(product, _graph.CaseData.ReportDate, true, ref tmp_ql, false))
                        {
                            tmp_ql = NAValue;
                        }
                        // A segment with a non-positive begin or end rate gets an as-of decline of
                        // 0, so the Arps decline is not computed from it.
                        if (product.Segments[gtInfo.AsOfSegment].BegQ <= 0 || product.Segments[gtInfo.AsOfSegment].EndQ <= 0)
                        {
                            gtInfo.DeclineAsOf = 0;
                        }
                        else
                        {
                            PRIVARA.PHD.EcoEngine.ParametricFunctions.GetArpsIDecl(tmp_ql, product.Segments[gtInfo.AsOfSegment].Decline, product.Segments[gtInfo.AsOfSegment].BegQ, product.Segments[gtInfo.AsOfSegment].BFactor, ref gtInfo.DeclineAsOf);
                        }

                        // A non-zero minimum decline limits the as-of decline separately for
                        // positive declines and for negative (incline) declines.
                        if (PRIVARA.ViewModels.Classes.Utils.NumberNotEquals(product.Segments[gtInfo.AsOfSegment].MinDecline, 0)) // i.e add in real min declines
                        {
                            if (gtInfo.DeclineAsOf > 0 && product.Segments[gtInfo.AsOfSegment].MinDecline > 0) // normal 
                            {
                                // When the minimum is not below the segment decline, the segment
                                // decline is used as the as-of value.
                                if (product.Segments[gtInfo.AsOfSegment].MinDecline >= product.Segments[gtInfo.AsOfSegment].Decline) // min >= decline swap for safety
                                {
                                    gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].Decline;
                                }
                                else if (gtInfo.DeclineAsOf < product.Segments[gtInfo.AsOfSegment].MinDecline)
                                {
                                    gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].MinDecline;
                                }
                            }
                            if (gtInfo.DeclineAsOf < 0 && product.Segments[gtInfo.AsOfSegment].MinDecline < 0) // normal neg
                            {
                                if (product.Segments[gtInfo.AsOfSegment].MinDecline <= product.Segments[gtInfo.AsOfSegment].Decline) // min >= decline swap for safety
                                {
                                    gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].Decline;
                                }
                                else if (gtInfo.DeclineAsOf < product.Segments[gtInfo.AsOfSegment].MinDecline)
                                {
                                    gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].MinDecline;
                                }
                            }
                        }
                    }
                }
                else
                {
                    gtInfo.DeclineAsOf = product.Segments[gtInfo.AsOfSegment].Decline;
                }
            }

            // OGIP and RF
            gtInfo.OGIP = 0;
            gtInfo.RF = 0;

            //
            // Subtract out base case EURs
            //
            if (_graph.CaseData.IsIncremental && baseCaseProduct != null)
            {
                // Incremental cases show volumes net of the base case product.
                gtInfo.CumVol -= baseCaseProduct.OrigCum;
                gtInfo.EurVol -= baseCaseProduct.EurVol;
                gtInfo.RemVol -= (baseCaseProduct.EurVol - baseCaseProduct.OrigCum);
            }

            //*** Volume Risking ***
            Double volumeRiskFactor = GetVolumeRisk(product.QualifierId);
            gtInfo.CumVol *= volumeRiskFactor;
            gtInfo.RemVol *= volumeRiskFactor;
            // EUR is rebuilt from the risked cum and remaining so the three always add up, even
            // when a risk factor other than 1 is applied.
            gtInfo.EurVol = gtInfo.CumVol + gtInfo.RemVol;
            //*** End Volume Risking ***          

            if (insert)
                GraphTitlesList.Insert(~gtNdx, gtInfo);
            else GraphTitlesList[gtNdx] = gtInfo;
        }

        /// <summary>
        /// Builds a two-dimensional array of bottom title labels.<br/>
        /// 
        /// </summary>
        /// <param name="maxDisplayColumns"></param>
        public void BuildTitlesArray(int maxDisplayColumns)
        {
            // The grid is 3 rows by 2 columns. Cells that are never filled stay null and are
            // skipped when counted.
            String[,] titlesArray = new String[TitlesRowNumber, TitlesColumnsNumber];

            for (Int32 qualNdx = 0; qualNdx < QualifiersList.Count; qualNdx++)
            {
                Int32 displayProductCount = 0;
                Int32 displayedColumnIndex = -1;
                GraphTitlesInfoStruct gtInfo = new GraphTitlesInfoStruct();

                //innerloop over graphs products:
                foreach (PRIVARA.Graphics.ViewModels.GraphProductViewModel product in _graph.Products)
                {
                    if (!product.GraphForecast)
                    {
                        continue;
                    }
                    gtInfo.PCode = product.ProductId;
                    gtInfo.ZoneID = product.CompletionId;
                    gtInfo.CorpQualifierId = product.QualifierId;
                    gtInfo.ScenarioId = product.ScenarioId;
                    gtInfo.StreamId = product.StreamId;
                    gtInfo.CorpStreamInterestId = product.StreamInterest;

                    Int32 gtNdx = GraphTitlesList.BinarySearch(gtInfo, _graphTitlesComparer);
                    if (gtNdx >= 0)
                    {
                        gtInfo = GraphTitlesList[gtNdx];
                        ScaleGraphTitlesInfo(ref gtInfo, product.CumXProd);

                        // Use the cum x product for volume precedence; the title volumes can
                        // be mixed up for volume products
                        Int32 xGtNdx = -1;
                        if (gtInfo.CumXProd != 0)
                        {
                            GraphTitlesInfoStruct xGtInfo = new GraphTitlesInfoStruct();
                            xGtInfo.PCode = gtInfo.PCode;
                            xGtInfo.ZoneID = 0;
                            xGtInfo.CorpQualifierId = gtInfo.CorpQualifierId;

                            // The cross-product lookup searches with gtInfo, so it finds the same
                            // entry as the outer search.
                            xGtNdx = GraphTitlesList.BinarySearch(gtInfo, _graphTitlesComparer);
                            if (xGtNdx < 0)
                            {
                                xGtNdx = -1;
                                continue;
                            }

                            xGtInfo = GraphTitlesList[xGtNdx];
                            ScaleGraphTitlesInfo(ref xGtInfo, product.CumXProd);
                        }

                        Double dayMonthRateConversion;
                        // Daily products use the Y conversion as is. Monthly products multiply it
                        // by the days per month so rates are shown per month.
                        if ((Int32) product.DayFactor == (Int32) DayFactorEnum.plotDaily)
                        {
                            dayMonthRateConversion = product.YConversionFactor;
                        }
                        else
                        {
                            dayMonthRateConversion = product.YConversionFactor * GlobalConst.DAYS_PER_MONTH;
                        }

                        displayProductCount += 1;
                        // A product gets a column only while qualifiers × products counted so far
                        // still fit in maxDisplayColumns. With 2 qualifiers and 2 columns, only
                        // the first product is filled in.
                        if (QualifiersList.Count * displayProductCount <= maxDisplayColumns)
                            //*** all conditions are met, so, build the arrays: the bottom titles arrays listed below. Use = 1 here
                        {
                            displayedColumnIndex += 1; //Get displayed column out of main loop
                            FillOutBottomTitleFields(ref titlesArray, displayedColumnIndex, dayMonthRateConversion, ref gtInfo);
                        }
                    }
                }

                Int32 displayCount = 0;
                for (Int32 i = 0; i < TitlesRowNumber; i++)
                {
                    for (Int32 j = 0; j <= displayedColumnIndex; j++)
                    {
                        if (titlesArray[i, j] != null && titlesArray[i, j].Trim().Length > 0)
                        {
                            displayCount += 1;
                            break;
                        }
                    }
                }
                for (Int32 j = 0; j <= displayedColumnIndex; j++)
                {
                    for (Int32 i = 0; i < TitlesRowNumber; i++)
                    {
                        if (titlesArray[i, j] != null && titlesArray[i, j].Trim().Length > 0)
                        {
                            var test = titlesArray[i, j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method used to replace ConvertToSegmentCum method (with a parameter set to 1),
        /// call with the parameter set to zero. The nLookUpLocation2 has not been used to fill out the bottom titles.
        /// Product cum is to be used to scale Volume cums. That's the
        /// PlotData_CumXProd call.
        /// </summary>
        /// <param name="graphTitlesInfoStruct"></param>
        /// <param name="cumXPCode"></param>
        private void ScaleGraphTitlesInfo(ref GraphTitlesInfoStruct graphTitlesInfoStruct, Int32 cumXPCode)
        {
            Double scaleFactor;

            if (_graph.GraphStyle == PRIVARA.Common.GraphStyleEnum.rateTime &&
                _graph.CaseData.MajorPhaseId == cumXPCode)
            {
                // On gas-style graphs where the plotted cum product is the major phase, cums scale
                // by 1/1000^GraphXUnits. Otherwise they scale by 1/1000.
                scaleFactor = 1 / Math.Pow(1000, _graph.GraphXUnits);
            }
            else
            {
                scaleFactor = .001;
            }

            graphTitlesInfoStruct.Cumi *= scaleFactor;
            graphTitlesInfoStruct.Cumf *= scaleFactor;

            // adjust calculated values for unreported cum condition
            // when values differ from actual calculated values
            switch (graphTitlesInfoStruct.SegmentType)
            {
                case PRIVARA.Common.Projection_TypesEnum.Proj_LinCum:
                case PRIVARA.Common.Projection_TypesEnum.Proj_MatBal:
                    graphTitlesInfoStruct.Decline = (graphTitlesInfoStruct.Qf - graphTitlesInfoStruct.Qi) / (graphTitlesInfoStruct.Cumf - graphTitlesInfoStruct.Cumi);
                    break;
                case PRIVARA.Common.Projection_TypesEnum.Proj_LogCum:
                    graphTitlesInfoStruct.Decline = (Math.Log10(graphTitlesInfoStruct.Qf) - Math.Log10(graphTitlesInfoStruct.Qi)) / (graphTitlesInfoStruct.Cumf - graphTitlesInfoStruct.Cumi);
                    break;
            }
            if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_MatBal)
            {
                Double tempDecl = (graphTitlesInfoStruct.Qf - graphTitlesInfoStruct.Qi) / (graphTitlesInfoStruct.Cumf - graphTitlesInfoStruct.Cumi);
                // OGIP is rounded to 4 places. Recovery factor is Cumf as a percent of OGIP, so
                // Cumf 40 with OGIP 100 gives 40.
                graphTitlesInfoStruct.OGIP = Math.Round(ProductsUtil.GetOGIP(graphTitlesInfoStruct.Qf, graphTitlesInfoStruct.Cumf, tempDecl), 4);
                if (graphTitlesInfoStruct.OGIP == NAValue)
                {
                    graphTitlesInfoStruct.RF = NAValue;
                }
                else
                {
                    graphTitlesInfoStruct.RF = Math.Round(graphTitlesInfoStruct.Cumf / graphTitlesInfoStruct.OGIP * 100, 0);
                }
            }
            // ARPS declines are stored nominal and shown as tangent effective.
            if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS)
            {
                graphTitlesInfoStruct.Decline = GraphUtil.ConvertNominalToTanEffectiveDecline(graphTitlesInfoStruct.Decline);
                graphTitlesInfoStruct.DeclineAsOf = GraphUtil.ConvertNominalToTanEffectiveDecline(graphTitlesInfoStruct.DeclineAsOf);
                graphTitlesInfoStruct.DMin = GraphUtil.ConvertNominalToTanEffectiveDecline(graphTitlesInfoStruct.DMin);
            }
        }

        /// <summary>        
        /// Fills out the bottom title rows of the given column, starting at row zero.
        /// </summary>
        /// <param name="titlesArray"></param>
        /// <param name="columnIndex"></param>
        /// <param name="scaleFactor"></param>
        /// <param name="graphTitlesInfoStruct"></param>
        /// <remarks></remarks>
        private void FillOutBottomTitleFields(ref String[,] titlesArray, Int32 columnIndex, Double scaleFactor, ref GraphTitlesInfoStruct graphTitlesInfoStruct)
        {
            // Columns past the grid width are ignored.
            if (columnIndex >= TitlesColumnsNumber)
            {
                return;
            }

            int rowIndex = 0;

            // Check if the flag specifies Qi or Pi for scaledDecline
            Boolean scaledDecline = graphTitlesInfoStruct.UnitsCategory == (Int32)PRIVARA.Common.UnitConvertCategoriesEnum.UNITS_GAS_VOLUME;

            Int32 decPlaces = graphTitlesInfoStruct.DecimalPts;
            Int32 maxLen = 20;

            CommaUsageEnum commaUsage = CommaUsageEnum.ShowCommas;

            String segStr;

            if (graphTitlesInfoStruct.ProductDataType == PRIVARA.Common.GraphProdTypeEnum.Cum)
            {
                segStr = PRIVARA.Graphics.Properties.Resources.Cum_Val_WindowTitle;
            }
            else
            {
                segStr = GraphUtil.TypecurveToString(graphTitlesInfoStruct.SegmentType);
            }
            // Row 0 is always the qualifier, the product and the segment type in brackets.
            titlesArray[rowIndex, columnIndex] = graphTitlesInfoStruct.QualifierDesc + " " + graphTitlesInfoStruct.ProdDesc + "(" + segStr + ")";

            rowIndex += 1;
            if (rowIndex >= TitlesRowNumber)
            {
                return;
            }
            titlesArray[rowIndex, columnIndex] = PRIVARA.Graphics.Properties.Resources.BottomTitleLabelStream + LabelSeparator + GraphUtil.GetStreamInterestName(graphTitlesInfoStruct.CorpStreamInterestId, false) + " " + GraphUtil.GetStreamName(graphTitlesInfoStruct.StreamId, false);
            rowIndex += 1;

            if (rowIndex >= TitlesRowNumber)
            {
                return;
            }

            if (graphTitlesInfoStruct.ProjectionBasis == PRIVARA.Common.ProjectionBasisEnum.Formula)
            {
                titlesArray[rowIndex, columnIndex] = graphTitlesInfoStruct.FormulaStr;
                rowIndex += 1;
                if (rowIndex >= TitlesRowNumber)
                    return;
            }
            else
            {
                if (graphTitlesInfoStruct.Segments <= 0)
                {
                    titlesArray[rowIndex, columnIndex] = PRIVARA.Graphics.Properties.Resources.BottomTitleLabelSegment + LabelSeparator + PRIVARA.Graphics.Properties.Resources.NotApplicable;
                }
                else
                {
                    titlesArray[rowIndex, columnIndex] = PRIVARA.Graphics.Properties.Resources.BottomTitleLabelSegment + LabelSeparator + PRIVARA.Graphics.Properties.Resources.OneOf + " " + graphTitlesInfoStruct.Segments;
                }
                rowIndex += 1;
                if (rowIndex >= TitlesRowNumber)
                {
                    return;
                }
            }

            string jStart, jEnd;
            // Segment config shows the original cum, remaining and ultimate. Other configs show
            // the risked and incremental volumes instead.
            if (_graphLevelTitlesData.TitlesConfig == TitlesConfigEnum.Segment)
            {
                maxLen = 20;
                decPlaces = 0;
                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelCum, graphTitlesInfoStruct.OrigCum, scaleFactor, maxLen, decPlaces, CommaUsageEnum.ShowCommas, graphTitlesInfoStruct.CumUnits);
                
                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelRem, graphTitlesInfoStruct.OrigRem, scaleFactor, maxLen, decPlaces, CommaUsageEnum.ShowCommas, graphTitlesInfoStruct.CumUnits);

                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelEur, graphTitlesInfoStruct.OrigUlt, scaleFactor, maxLen, decPlaces, CommaUsageEnum.ShowCommas, graphTitlesInfoStruct.CumUnits);

                var segmentType = graphTitlesInfoStruct.SegmentType;
                switch (segmentType)
                {
                    case Common.Projection_TypesEnum.Proj_ARPS:
                    case Common.Projection_TypesEnum.Proj_LinTim:
                    case Common.Projection_TypesEnum.Proj_SEDM:
                    case Common.Projection_TypesEnum.Proj_ProjSched:

                        titlesArray[rowIndex, columnIndex] = jStart = graphTitlesInfoStruct.StartOfSeg1.ToShortDateString() + " - " + graphTitlesInfoStruct.EndOfSeg1.ToShortDateString();
                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, "", jStart, scaleFactor, 0);

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQi, FormatNumber(graphTitlesInfoStruct.Qi * scaleFactor, maxLen, decPlaces, commaUsage) + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQact + LabelSeparator + FormatNumber(graphTitlesInfoStruct.QAct * scaleFactor, maxLen, decPlaces, commaUsage), scaleFactor, 0);

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQf, graphTitlesInfoStruct.Qf, scaleFactor, maxLen, decPlaces, commaUsage, 0);

                        if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS ||
                            graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_LinTim)
                        {
                            jEnd = FormatNumber(graphTitlesInfoStruct.Decline, maxLen, 3, CommaUsageEnum.ShowCommas);
                            if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS && !GraphUtil.IsExponential(graphTitlesInfoStruct.BFactor))
                            {
                                jEnd = jEnd + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDeclMin + LabelSeparator + FormatNumber(graphTitlesInfoStruct.DMin, 20, 3, CommaUsageEnum.ShowCommas);
                            }
                            else
                            {
                                jEnd = jEnd + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDeclMin + LabelSeparator + PRIVARA.Graphics.Properties.Resources.NotApplicable;
                            }
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDecl, jEnd, 1, 0);
                        }
                        else if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                        {
                            jEnd = FormatNumber(graphTitlesInfoStruct.Decline, maxLen, 3, CommaUsageEnum.ShowCommas);
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.TitleLabelTau, jEnd, 1, 0);
                        }
                        else
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDecl, -1, 1, maxLen, 3, CommaUsageEnum.ShowCommas, 0);
                        }

                        if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS)
                        {
                            // Products with no segments get the NA marker so the B or N factor
                            // shows as not applicable.
                            if (graphTitlesInfoStruct.Segments <= 0)
                            {
                                graphTitlesInfoStruct.BFactor = -1;
                            }
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelBFactor, graphTitlesInfoStruct.BFactor, 1, maxLen, 5, CommaUsageEnum.ShowCommas, 0);
                        }
                        if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                        {
                            if (graphTitlesInfoStruct.Segments <= 0)
                            {
                                graphTitlesInfoStruct.BFactor = -1;
                            }
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.TitleLabelNFactor, graphTitlesInfoStruct.BFactor, 1, maxLen, 5, CommaUsageEnum.ShowCommas, 0);
                        }
                        break;
                    case PRIVARA.Common.Projection_TypesEnum.Proj_MatBal:
                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelCumi, graphTitlesInfoStruct.Cumi, scaleFactor, maxLen, decPlaces, commaUsage, 0);

                        //***
                        if (scaledDecline)
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPi, graphTitlesInfoStruct.Qi, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPf, graphTitlesInfoStruct.Qf, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }
                        else
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQi, graphTitlesInfoStruct.Qi, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQf, graphTitlesInfoStruct.Qf, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDecl, graphTitlesInfoStruct.Decline, 1, maxLen, 5, commaUsage, 0);

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelOGIP, FormatNumber(graphTitlesInfoStruct.OGIP * scaleFactor, 20, 0, CommaUsageEnum.ShowCommas) + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelRF + LabelSeparator + FormatNumber(graphTitlesInfoStruct.RF, 20, 0, CommaUsageEnum.ShowCommas), 1, 0);
                        break;
                    case Common.Projection_TypesEnum.Proj_LinCum:
                    case PRIVARA.Common.Projection_TypesEnum.Proj_LogCum:
                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelCumi, graphTitlesInfoStruct.Cumi, 1, 20, 3, commaUsage, 0);

                        //***
                        if (scaledDecline)
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPi, graphTitlesInfoStruct.Qi, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }
                        else
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQi, graphTitlesInfoStruct.Qi, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelCumf, graphTitlesInfoStruct.Cumf, 1, 20, 3, commaUsage, 0);

                        if (scaledDecline)
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPf, graphTitlesInfoStruct.Qf, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }
                        else
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQf, graphTitlesInfoStruct.Qf, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }


                        if (graphTitlesInfoStruct.Segments <= 0)
                        {
                            graphTitlesInfoStruct.Decline = -1;
                        }

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDecl, graphTitlesInfoStruct.Decline, 1, maxLen, 5, commaUsage, 0);
                        break;
                }
            }
            else
            {
                maxLen = 20;
                decPlaces = 0;

                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelCum, graphTitlesInfoStruct.CumVol, scaleFactor, maxLen, decPlaces, CommaUsageEnum.ShowCommas, graphTitlesInfoStruct.CumUnits);

                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelRem, graphTitlesInfoStruct.RemVol, scaleFactor, maxLen, decPlaces, CommaUsageEnum.ShowCommas, graphTitlesInfoStruct.CumUnits);

                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelEur, graphTitlesInfoStruct.EurVol, scaleFactor, maxLen, decPlaces, CommaUsageEnum.ShowCommas, graphTitlesInfoStruct.CumUnits);

                var segmentType = graphTitlesInfoStruct.SegmentType;
                switch (segmentType)
                {
                    case Common.Projection_TypesEnum.Proj_ARPS:
                    case Common.Projection_TypesEnum.Proj_LinTim:
                    case Common.Projection_TypesEnum.Proj_SEDM:
                    case Common.Projection_TypesEnum.Proj_ProjSched:

                        jStart = _graph.CaseData.ReportDate.ToShortDateString();
                        // In qualifier config the life is left out, because it belongs to the case
                        // and not to any one qualifier.
                        if (_graphLevelTitlesData.TitlesConfig != TitlesConfigEnum.Qualifier)
                        {
                            DateTime eclDate = _graph.CaseData.EclDate;
                            Double life = -1;
                            if (eclDate != PRIVARA.Common.CurrentUser.DefaultDate)
                            {
                                // Life is in months: days from the report date to the ECL date
                                // divided by the days per month. For example, 304 days at 30.4
                                // days per month gives 10.0. With no ECL date it stays at -1 and
                                // shows as not applicable.
                                life = ((eclDate - _graph.CaseData.ReportDate).Days) / (GlobalConst.DAYS_PER_MONTH);
                            }
                            jStart = jStart + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelLife + LabelSeparator + FormatNumber(life, 20, 1, CommaUsageEnum.ShowCommas);
                        }
                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelAsOfDate, jStart, 1, 0);

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQi, FormatNumber(graphTitlesInfoStruct.Qi * scaleFactor, maxLen, decPlaces, commaUsage) + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQact + LabelSeparator + FormatNumber(graphTitlesInfoStruct.QAct * scaleFactor, maxLen, decPlaces, commaUsage), scaleFactor, 0);

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQEcl, graphTitlesInfoStruct.QEcl, scaleFactor, maxLen, decPlaces, commaUsage, 0);

                        if (graphTitlesInfoStruct.SegmentType != PRIVARA.Common.Projection_TypesEnum.Proj_ProjSched)
                        {
                            if (graphTitlesInfoStruct.Segments <= 0)
                            {
                                graphTitlesInfoStruct.Decline = -1;
                            }
                            jStart = FormatNumber(graphTitlesInfoStruct.Decline, maxLen, 3, CommaUsageEnum.ShowCommas);
                            if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS && graphTitlesInfoStruct.Segments > 0 && !GraphUtil.IsExponential(graphTitlesInfoStruct.BFactor))
                            {
                                jStart = jStart + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDeclMin + LabelSeparator + FormatNumber(graphTitlesInfoStruct.DMin, 20, 3, CommaUsageEnum.ShowCommas);
                            }
                            else
                            {
                                jStart = jStart + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDeclMin + LabelSeparator + PRIVARA.Graphics.Properties.Resources.NotApplicable;
                            }
                            if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                            {
                                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.TitleLabelTau, jStart, 1, 0);
                            }
                            else
                            {
                                FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDecl, jStart, 1, 0);
                            }
                        }

                        if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_ARPS)
                        {
                            if (graphTitlesInfoStruct.Segments <= 0)
                            {
                                graphTitlesInfoStruct.BFactor = -1;
                            }
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelBFactor, graphTitlesInfoStruct.BFactor, 1, maxLen, 5, CommaUsageEnum.ShowCommas, 0);
                        }
                        if (graphTitlesInfoStruct.SegmentType == PRIVARA.Common.Projection_TypesEnum.Proj_SEDM)
                        {
                            if (graphTitlesInfoStruct.Segments <= 0)
                            {
                                graphTitlesInfoStruct.BFactor = -1;
                            }
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.TitleLabelNFactor, graphTitlesInfoStruct.BFactor, 1, maxLen, 5, CommaUsageEnum.ShowCommas, 0);
                        }
                        break;
                    case PRIVARA.Common.Projection_TypesEnum.Proj_MatBal:
                    case Common.Projection_TypesEnum.Proj_LinCum:
                    case PRIVARA.Common.Projection_TypesEnum.Proj_LogCum:

                        jStart = _graph.CaseData.ReportDate.ToShortDateString();
                        if (_graphLevelTitlesData.TitlesConfig != TitlesConfigEnum.Qualifier)
                        {
                            DateTime eclDate = _graph.CaseData.EclDate;
                            Double life = -1;
                            if (eclDate != PRIVARA.Common.CurrentUser.DefaultDate)
                            {
                                life = ((eclDate - _graph.CaseData.ReportDate).Days) / (GlobalConst.DAYS_PER_MONTH);
                            }
                            jStart = jStart + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelLife + LabelSeparator + FormatNumber(life, 20, 1, CommaUsageEnum.ShowCommas);
                        }
                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelAsOfDate, jStart, 1, 0);


                        if (scaledDecline)
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPAsOf, FormatNumber(graphTitlesInfoStruct.QAsOf * scaleFactor, maxLen, decPlaces, commaUsage) + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPact + LabelSeparator + FormatNumber(graphTitlesInfoStruct.QAct * scaleFactor, maxLen, decPlaces, commaUsage), scaleFactor, 0);
                        }
                        else
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQAsOf, FormatNumber(graphTitlesInfoStruct.QAsOf * scaleFactor, maxLen, decPlaces, commaUsage) + DoubleSeparator + PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQact + LabelSeparator + FormatNumber(graphTitlesInfoStruct.QAct * scaleFactor, maxLen, decPlaces, commaUsage), scaleFactor, 0);
                        }

                        if (scaledDecline)
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelPEcl, graphTitlesInfoStruct.QEcl, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }
                        else
                        {
                            FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelQEcl, graphTitlesInfoStruct.QEcl, scaleFactor, maxLen, decPlaces, commaUsage, 0);
                        }

                        if (graphTitlesInfoStruct.Segments <= 0)
                        {
                            graphTitlesInfoStruct.Decline = -1;
                        }

                        FormatBottomTitle(ref titlesArray, ref rowIndex, columnIndex, PRIVARA.Graphics.Properties.Resources.BottomTitleLabelDecl, graphTitlesInfoStruct.Decline, 1, maxLen, 5, CommaUsageEnum.ShowCommas, 0);
                        break;
                }
            }


        }

        private void FormatBottomTitle(ref String[,] titlesArray, ref Int32 rowIndex, Int32 columnIndex, String label, Double value, Double scaleFactor, Int32 maxLen, Int32 decimalPlaces, CommaUsageEnum commaUsage, Int32 unitsID)
        {
            // Rows past the grid are dropped, so callers can keep adding titles without checking.
            if (rowIndex >= TitlesRowNumber)
            {
                return;
            }
            // The NA marker is not scaled, so it stays -1 and FormatNumber still shows it as not
            // applicable.
            if (PRIVARA.ViewModels.Classes.Utils.NumberEquals(value, NAValue))
            {
                scaleFactor = 1.0;
            }
            // Units are appended only for real non-negative values, never to the not-applicable
            // text.
            if (unitsID > 0 && value >= 0)
            {
                titlesArray[rowIndex, columnIndex] = label + LabelSeparator + FormatNumber(value * scaleFactor, maxLen, decimalPlaces, commaUsage) + " " + UnitsCls.GetUnits(scaleFactor, unitsID);
            }
            else
            {
                titlesArray[rowIndex, columnIndex] = label + LabelSeparator + FormatNumber(value * scaleFactor, maxLen, decimalPlaces, commaUsage);
            }
            rowIndex += 1;
        }
    }
}
