/*
 * Collects one case's data for drawing graphs, from one of two sources: a batch print set
 * (GraphPrint and the GrpPrintCaseData it yields) or the live CurrentCaseClass of the case open on
 * screen. LoadCaseData must run first. It records the source, opens the eco case for a batch case
 * or scenario other than the live one, reads link flags, fills case info, the scenario tree,
 * products and the default qualifier, then optionally available and ribbon products. Most members
 * after that check IsBatchPrint, then the live case data, then fall back to an empty list or a
 * default. GlobalTitles are built lazily from the eco engine and the database. CloseCase releases
 * any eco case opened for batch use. The scenario tree is shared with GraphManager as a cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PhdSql.GraphPrint;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.Graphics.ViewModels;
using System.Collections.ObjectModel;
using EcoIface;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics.ProjectSettings
{
    /// <summary>
    /// Holds one case's graph data. The instance reads from batch print data when both
    /// _batchPrintData and _batchCaseData are set, otherwise from the live CurrentCaseClass
    /// captured during LoadCaseData. With neither, list getters return empty lists and scalar
    /// getters return defaults.
    /// </summary>
    public class GraphsCaseDataModel
    {
        /// <summary>
        /// Set only by OpenEcoCase, from the result of CaseEco.OpenCase. CloseEcoCase skips the
        /// engine call while it is false, so a case that failed to open is not closed.
        /// </summary>
        private bool _ecoCaseOpened = false;
        /// <summary>
        /// Live-mode source. LoadCaseData sets it to the CurrentCaseClass singleton for the current
        /// case and to null in batch mode, and ClearCaseData nulls it. Most live branches test it
        /// before use.
        /// </summary>
        private CurrentCaseClass _currentCaseClassData = null;
        /// <summary>
        /// Case header record. In batch mode it comes from the print case data; in live mode it is
        /// read by key on CaseCaseId with ProjectionQualifierId 0. The location, well and flag
        /// properties near the end of the class read straight from it.
        /// </summary>
        private GraphCaseInfoStruc _caseInfo;
        /// <summary>
        /// Unit rows per product and convention, consulted first by the convention methods. When it
        /// is null or has no row for a product and convention, GetConventionFactor and
        /// GetConventionReportUnit fall back to ProductsFunc.
        /// </summary>
        private List<CorpConventionUnitStruc> _caseConventionUnitsList;
        /// <summary>
        /// Cached titles filled by UpdateGlobalTitles. The flag below tells the GlobalTitles getter
        /// whether a rebuild is needed. It is set only when the eco engine returned titles, so a
        /// failed eco read leads to another attempt on the next access.
        /// </summary>
        private GraphTitleStruct _globalTitles;
        private bool _globalTitlesInitialized = false;
        /// <summary>
        /// These two fields decide batch mode. LoadCaseData assigns both on every call, so loading
        /// with null batch data switches the instance to live mode.
        /// </summary>
        private GraphPrint _batchPrintData = null;
        private GrpPrintCaseData _batchCaseData = null;
        /// <summary>
        /// Live-mode product availability built from the current case. It stays null in batch mode,
        /// where lookups go to _batchPrintData instead.
        /// </summary>
        private AvailableProductsList _availableProducts = null;
        /// <summary>
        /// Initialised to an empty list by the constructor, so ReferenceLines is non-null before
        /// loading. It is then replaced by the batch or live list.
        /// </summary>
        private phdBaseListCl<CaseReferenceLine> _refLines = null;

        public Dictionary<int, List<int>> DependencyProducts { get; } = new Dictionary<int, List<int>>();
        public Dictionary<int, ProdDates> AllBaseProdDates { get; } = new Dictionary<int, ProdDates>();
        /// <summary>
        /// Y-axis product items copied from the live graph in LoadCaseData. It is cleared before
        /// each load and stays empty in batch mode. GetDalProductType and GetProductLabel search
        /// it.
        /// </summary>
        public List<GraphProdListItem> AllProducts { get; } = new List<GraphProdListItem>();
        /// <summary>
        /// Scenario and qualifier tree. It is either built here from a scenario list or replaced by
        /// the tree cached on GraphManager. UpdateDefaultQualifierId reads its default entries.
        /// </summary>
        public ScenarioTreeListCl ScenarioTreeList { get; private set; } = new ScenarioTreeListCl();
        /// <summary>
        /// Ribbon products paired with their forecast data, rebuilt by LoadRibbonProducts.
        /// GetForecastProduct, GetRibbonProduct and GetNewGraphProductData look products up here.
        /// </summary>
        public List<RibbonForecastProduct> RibbonProducts { get; } = new List<RibbonForecastProduct>();
        #region Constructor/Load data

        /// <summary>
        /// Get liveboard case data in batch print mode
        /// </summary>
        public static GraphsCaseDataModel GetCaseDataForBatchPrint(int caseId, int scenarioId, GraphPrint graphPrintData)
        {
            // When both the case and the scenario match the model GraphManager already holds, that
            // shared instance is returned as is. No second load and no eco open takes place.
            if (caseId == GraphManager.CurrentCaseData.CaseId &&
                scenarioId == GraphManager.CurrentCaseData.ActiveScenario.CorpScenarioId)
            {
                return GraphManager.CurrentCaseData;
            }
            // Otherwise a fresh model is loaded in batch mode. A false result from LoadCaseData
            // gives null: a non-positive id, missing print case data or scenario, or no scenarios
            // to build a tree from.
            GraphsCaseDataModel caseData = new GraphsCaseDataModel();
            if (!caseData.LoadCaseData(caseId, true, graphPrintData))
            {
                return null;
            }
            return caseData;
        }

        /// <summary>
        /// Starts with CaseId 0 and no batch data, so IsBatchPrint is false and getters return
        /// defaults until LoadCaseData runs.
        /// </summary>
        public GraphsCaseDataModel()
        {
            CaseId = 0;
            _refLines = new phdBaseListCl<CaseReferenceLine>();
        }

        /// <summary>
        /// Loads all data for caseId, and the order of steps matters. Batch fields must be set
        /// before IsBatchPrint, IsCurrentScenario and OpenEcoCase are consulted. The scenario tree
        /// must exist before UpdateDefaultQualifierId reads it. Ribbon products depend on
        /// MajorPhaseId and ActiveScenario, which need the batch or live data assigned above.
        /// Returns false for a non-positive id, missing batch inputs, no scenarios, or a live call
        /// for a case other than the current one.
        /// </summary>
        public bool LoadCaseData(int caseId, bool updateProductData = true, 
            GraphPrint batchPrintData = null)
        {
            CaseId = caseId;
            _batchPrintData = batchPrintData;
            // PrintCaseData is read once here and cached. IsBatchPrint needs both this value and
            // _batchPrintData to be non-null.
            _batchCaseData = _batchPrintData?.PrintCaseData();
            // A zero or negative id resets the cached lists and flags through ClearCaseData before
            // reporting failure.
            if (CaseId <= 0)
            {
                ClearCaseData();
                return false;
            }
            // Any exception thrown below is swallowed by the empty catch. The method then still
            // returns true, with whatever state was filled before the throw.
            try
            {
                //  open eco case
                if (IsBatchPrint && (!IsCurrentCase || !IsCurrentScenario))
                {
                    // The eco case is opened only for batch prints of a case or scenario that
                    // differs from the live one. OpenEcoCase returns false only when the print
                    // case data or its scenario is missing; an engine failure still lets loading
                    // continue.
                    if (!OpenEcoCase())
                    {
                        return false;
                    }
                }

                // Runs before the mode branch. It reads link flags from the print data or, in live
                // mode, for GraphManager.ActiveScenario.
                ReadIncrementalProperties();
                AllProducts.Clear();
                if (IsBatchPrint)
                {
                    if (_batchCaseData == null)
                    {
                        return false;
                    }
                    // Batch mode does not use the live case class. Nulling it makes live-only
                    // members such as GetModelPhaseData and GetCaseScenariosList return null or
                    // empty.
                    _currentCaseClassData = null;
                    _caseInfo = _batchCaseData.CaseInfo;
                    _caseConventionUnitsList = _batchCaseData.ConventionUnitsList;
                    _refLines = _batchPrintData.RefLines;
                    // A non-empty scenario tree cached on GraphManager is reused. Otherwise one is
                    // built from the scenario manager's list and stored back on GraphManager for
                    // later loads.
                    if (GraphManager.ScenarioTreeList.ScenarioTreeList.Count > 0)
                    {
                        FillScenarioListFromCachedData(GraphManager.ScenarioTreeList);
                    }
                    else
                    {
                        ObservableCollection<ScenarioViewModel> scenarios = ScenarioManagerViewModel.ScenariosData.Scenarios;
                        // With no scenarios to build a tree from, the load fails before titles or
                        // products are read.
                        if (scenarios == null || scenarios.Count == 0)
                        {
                            return false;
                        }

                        ScenarioTreeList.BuildScenarioTreeList(scenarios, CaseId);
                        GraphManager.ScenarioTreeList = ScenarioTreeList;
                    }
                    _batchPrintData.ReadAvailableProduct(0, GraphProdTypeEnum.MonthlySched);
                    // Titles are built for the print scenario rather than for GraphManager's
                    // active scenario.
                    UpdateGlobalTitles(_batchCaseData.CaseScenario.CorpScenarioId);
                }
                else
                {
                    // Live mode is supported only for the current case. Any other id falls to the
                    // else branch and returns false.
                    if (IsCurrentCase)
                    {
                        _currentCaseClassData = CurrentCaseClass.CurrentCaseClassInstance;
                        // The key record is cleared and given the case id and qualifier 0. It is
                        // then replaced by the record that getByPk returns.
                        _caseInfo.Clear();
                        _caseInfo.CaseCaseId = CaseId;
                        _caseInfo.ProjectionQualifierId = 0;
                        _caseInfo = GraphCaseInfoClass.GraphCaseInfoClassInstance.getByPk(_caseInfo);
                        _caseConventionUnitsList = _currentCaseClassData.ConventionUnitsList;
                        _refLines = _currentCaseClassData.ReferenceLines;

                        ScenarioTreeList.BuildScenarioTreeList(GetCaseScenariosList(), CaseId);
                        // Every Y-axis product item except those with CorpProdutId 10004 is
                        // converted to GraphProdListItem and appended to AllProducts.
                        foreach(GraphProductItemStruct productItem in _currentCaseClassData.Graph.GetYAxisProductsList())
                        {
                            if(productItem.CorpProdutId != 10004)
                            {
                                GraphProdListItem graphProdListItem = (GraphProdListItem) productItem;
                                productItem.ReportStream = -1;
                                AllProducts.Add(graphProdListItem);
                            }    
                        }
                    }
                    else
                    {
                        return false; // should not be called in live mode
                    }
                }
                // Runs in both modes after the tree is set, so DefaultQualifierId matches the tree
                // just built or reused.
                UpdateDefaultQualifierId();
                // Callers passing false get only case info and scenarios. _availableProducts and
                // RibbonProducts then keep whatever a previous load left in them.
                if (updateProductData)
                {
                    UpdateAvailableProducts();
                    LoadRibbonProducts();
                }
            }
            catch
            {
            }
            return true;
        }

        #region Eco Case

        /// <summary>
        /// Open the Eco case so modelPhaseConfig class is available for reading decline parameters.
        /// </summary>
        /// <returns>True if successful</returns>
        private bool OpenEcoCase()
        {
            // The print scenario is needed to pass its CorpScenarioId to the engine. Without it
            // LoadCaseData is aborted.
            if (_batchCaseData == null || _batchCaseData.CaseScenario == null)
            {
                return false;
            }
            // Opens with the print scenario id, qualifier 0 and a false final flag. The result is
            // kept so that CloseEcoCase knows whether to close.
            _ecoCaseOpened = CaseEco.Instance.OpenCase(CaseId, _batchCaseData.CaseScenario.CorpScenarioId, 0, false);
            // Failure is logged only when the engine supplied error text. Either way the method
            // returns true, so an eco failure does not stop LoadCaseData.
            if (!_ecoCaseOpened && !string.IsNullOrEmpty(CaseEco.Instance.LastError))
            {
                LogCl.Instance.GraphLogError("GraphsCaseDataModel.OpenEcoCase OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError, true);
            }
            return true; // even if eco failed
        }

        /// <summary>
        /// Close the Eco case. Only used for batch printing. Called when defaults CaseClassCl.CurrentCaseClassInstance are read.
        /// </summary>
        private void CloseEcoCase()
        {
            // Skipped unless OpenEcoCase succeeded, and that success needed _batchCaseData and its
            // scenario at the time the case was opened.
            if (!_ecoCaseOpened)
            {
                return;
            }
            // Closes with the same case, scenario and qualifier 0 that were used to open. A
            // failure is logged only when the engine gave error text.
            if (!CaseEco.Instance.CloseCase(CaseId, _batchCaseData.CaseScenario.CorpScenarioId, 0) &&
                !string.IsNullOrEmpty(CaseEco.Instance.LastError))
            {
                LogCl.Instance.GraphLogError("GraphsCaseDataModel.CloseEcoCase CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError, true);
            }
        }

        #endregion

        /// <summary>
        /// Calls CloseEcoCase unless both the case and the scenario match the live ones. In live
        /// mode IsCurrentScenario is false, but CloseEcoCase returns at once because no eco case
        /// was opened here. Nothing happens when no case was loaded.
        /// </summary>
        public void CloseCase()
        {
            if (CaseId <= 0)
            {
                return;
            }
            if (!IsCurrentCase || !IsCurrentScenario)
            {
                CloseEcoCase();
            }
        }
        #endregion

        #region Graph Case

        /// <summary>
        /// Get the graph definition that matches the id or (in batch mode) find a graph at the desired graph slot.
        /// Match by label is also done, if given.
        /// </summary>
        public GraphStruc? FindMatchingGraph(int graphSlot, string label)
        {
            // Graphs returns an empty list rather than null when there is no source, so this check
            // mainly catches an empty list.
            var graphs = Graphs;
            if (graphs == null || !graphs.Any())
            {
                return null;
            }
            //  look through graphs to see if graph is a match for id
            for (int i = 0; i < graphs.Count; i++)
            {
                // A slot match wins over a label match. The first graph whose GraphOrder equals
                // graphSlot is returned even if a different graph carries the label.
                if (graphs[i].GraphOrder == graphSlot)
                {
                    return graphs[i];
                }
            }

            //  look through graphs for match by label
            if (!string.IsNullOrEmpty(label))
            {
                // Label matching trims both sides and ignores case under the current culture, so "
                // Rates " matches "rates". The first match in list order is returned, or null when
                // none matches.
                label = label.Trim();
                for (int i = 0; i < graphs.Count; i++)
                {
                    string graphLabel = graphs[i].Label;
                    if (!string.IsNullOrEmpty(graphLabel) && graphLabel.Trim().Equals(label,
                        System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        return graphs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get the graphDefinition that matches the id or found using the label.
        /// </summary>
        public GraphStruc? GetGraphDefinition(int graphId, string label)
        {
            // Same two-pass search as FindMatchingGraph, but the first pass compares GraphId
            // instead of GraphOrder. The label fallback is identical.
            var graphs = Graphs;
            if (graphs == null || !graphs.Any())
            {
                return null;
            }
            //  look through graphs to see if graph is a match for id
            for (int i = 0; i < graphs.Count; i++)
            {
                if (graphs[i].GraphId == graphId)
                {
                    return graphs[i];
                }
            }

            //  look through graphs for match by label
            if (!string.IsNullOrEmpty(label))
            {
                label = label.Trim();
                for (int i = 0; i < graphs.Count; i++)
                {
                    string graphLabel = graphs[i].Label;
                    if (!string.IsNullOrEmpty(graphLabel) && graphLabel.Trim().Equals(label,
                        System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        return graphs[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Live only. It rebuilds _availableProducts from the current case, then asks the case
        /// class to refresh its product display data. It does nothing in batch mode or before a
        /// live load.
        /// </summary>
        public void UpdateProductDisplayList()
        {
            if (IsBatchPrint || _currentCaseClassData == null)
            {
                return;
            }

            UpdateAvailableProducts();
            _currentCaseClassData.UpdateCorpGraphProductDisplayData();
        }

        /// <summary>
        /// Live only. Unlike UpdateProductDisplayList, it does not rebuild _availableProducts
        /// first.
        /// </summary>
        public void ReloadProductDisplayList()
        {
            if (IsBatchPrint || _currentCaseClassData == null)
            {
                return;
            }
            _currentCaseClassData.ReloadCorpProductDisplay();
        }

        /// <summary>
        /// Get available products for the case, phase, stream basis, and round no/pdp/all decisions.
        /// </summary>
        private void UpdateAvailableProducts()
        {
            // Batch mode nulls the live list because GetAvailableProduct reads from
            // _batchPrintData in that mode.
            if (IsBatchPrint || _currentCaseClassData == null)
            {
                _availableProducts = null;
            }
            else
            {
                _availableProducts = new AvailableProductsList(_currentCaseClassData);
            }
        }
        #endregion
        #region Case properties

        /// <summary>
        /// Id of active case.
        /// </summary>
        public int CaseId { get; private set; }

        /// <summary>
        /// True if Case Id is the active case.
        /// </summary>
        public bool IsCurrentCase
        {
            get
            {
                // Compared with the case id held by CurrentCaseCl at the time of the call, so the
                // answer changes if the live case changes after loading.
                return CaseId == CurrentCaseCl.Instance.CaseId;
            }
        }

        /// <summary>
        /// True if corp scenario id is the active scenario. Can only be false in batch print mode.
        /// </summary>
        public bool IsCurrentScenario
        {
            get
            {
                // Requires batch data, so this is false in live mode. In batch mode it compares
                // the print scenario with GraphManager.ActiveScenario at the time of the call.
                return _batchPrintData != null && _batchCaseData?.CaseScenario != null &&
                _batchCaseData.CaseScenario.CorpScenarioId == GraphManager.ActiveScenario;
            }
        }

        /// <summary>
        /// True if this is batch print mode. In this mode, the case data of the active case is
        /// loaded into the properties of this class only instead of possibly messing up the live 
        /// screen with many case/scenario changes.
        /// </summary>
        public bool IsBatchPrint
        {
            get
            {
                // Needs both the print object and its case data. A print object whose
                // PrintCaseData returns null leaves the instance in live mode.
                return _batchPrintData != null && _batchCaseData != null;
            }
        }


        /// <summary>
        /// Only used in live mode, not batch mode.
        /// </summary>
        /// <returns>CurrentCaseClassInstance instance or null</returns>
        public CurrentCaseClass GetCurrentCaseClassData()
        {
            // Null in batch mode, after ClearCaseData, and before any live load.
            return _currentCaseClassData;
        }


        /// <summary>
        /// Read the product basis from the case.
        /// </summary>
        public(History_BasisEnum, ProjectionBasisEnum) GetProductBasis(int productId)
        {
            // Defaults are Hist_Sched history and None projection. They are returned when there is
            // no source, no record, or a record whose product id differs from the request.
            History_BasisEnum history = History_BasisEnum.Hist_Sched;
            ProjectionBasisEnum projection = ProjectionBasisEnum.None;
            if (IsBatchPrint)
            {
                // The product id is checked again on the returned record, so a lookup that yields
                // a different product keeps the defaults.
                CaseBasis dalProductBasis = _batchPrintData.readCaseBasis(productId);
                if (dalProductBasis != null && dalProductBasis.productId == productId)
                {
                    history = dalProductBasis.historyBasis;
                    projection = dalProductBasis.projectionBasis;
                }
            }
            else if (_currentCaseClassData != null)
            {
                ModelPhaseConfigProductsStruc dalProductBasis = _currentCaseClassData.FindProductBasis(productId);
                if (dalProductBasis != null && dalProductBasis.CorpProductId == productId)
                {
                    history = dalProductBasis.HistoryBasis;
                    projection = dalProductBasis.ProjectionBasis;
                }
            }
            return (history, projection);
        }
        #endregion
        #region Graph case properties

        //  ******                          graphs                       ******

        /// <summary>
        /// Graph definitions in database only, for current case.
        /// </summary>
        public phdBaseListCl<GraphStruc> Graphs
        {
            get
            {
                phdBaseListCl<GraphStruc> graphs = null;
                if (IsBatchPrint)
                {
                    // Batch lists come from the print data and live lists from the case class
                    // graph. A null source is replaced by a new empty list on each call, so
                    // callers can iterate without null checks, but items added to that substitute
                    // are not seen by later calls.
                    graphs = _batchPrintData.GraphList();
                }
                else if (_currentCaseClassData != null)
                {
                    graphs = _currentCaseClassData.Graph.GraphList;
                }
                if (graphs == null)
                {
                    graphs = new phdBaseListCl<GraphStruc>();
                }
                return graphs;
            }
        }

        public phdBaseListCl<ForecastProduct> ForecastProducts
        {
            get
            {
                phdBaseListCl<ForecastProduct> forecastProducts = null;
                if (IsBatchPrint)
                {
                    // Same dispatch as Graphs. SaveForecastProduct appends new products to the
                    // list returned here.
                    forecastProducts = _batchPrintData.ForecastProducts();
                }
                else if (_currentCaseClassData != null)
                {
                    forecastProducts = _currentCaseClassData.ForecastProductsList;
                }
                if (forecastProducts == null)
                {
                    forecastProducts = new phdBaseListCl<ForecastProduct>();
                }
                return forecastProducts;
            }
        }

        /// <summary>
        /// Type of the case.
        /// </summary>
        public GroupTypesEnum CaseType
        {
            get
            {
                // Batch mode takes the stored case type. Live mode uses SumPlot of the first group
                // property record. None covers an empty or null list and the no-data case.
                if (IsBatchPrint)
                {
                    return _batchCaseData.CaseType;
                }
                if (_currentCaseClassData != null && _currentCaseClassData.GroupPropertiesList != null)
                {
                    if (_currentCaseClassData.GroupPropertiesList.Any())
                    {
                        var groupProps = _currentCaseClassData.GroupPropertiesList.First();
                        return groupProps.SumPlot;
                    }
                }
                return GroupTypesEnum.None;
            }
        }

        public bool IsStandardCase
        {
            get
            {
                // A case counts as standard exactly when CaseType resolves to None, and that
                // includes the no-data fallback.
                return CaseType == GroupTypesEnum.None;
            }
        }

        /// <summary>
        /// True if this is a normalized case.
        /// </summary>
        public bool IsNormalizedCurveCase
        {
            get
            {
                return CaseType == GroupTypesEnum.NormalizedCurve;
            }
        }

        /// <summary>
        /// Name of the type of case. Example: "DMR Cummulative, Min, Max, Base Case, and Percentless".
        /// </summary>
        public string CaseTypeLabel
        {
            get
            {
                try
                {
                    // Looks up the option whose EnumValue equals the numeric case type in a newly
                    // built GroupCasePropertyLists. No match, or any exception, gives an empty
                    // string.
                    var caseType = CaseType;
                    var caseTypes = new GroupCasePropertyLists().CaseTypeList;
                    if (caseTypes != null)
                    {
                        var groupCaseOption = caseTypes.FirstOrDefault(i => i.EnumValue == (int)caseType);
                        if (groupCaseOption != null)
                        {
                            return groupCaseOption.Label;
                        }
                    }
                }
                catch
                {
                }
                return string.Empty;
            }
        }

        public ModelPhaseConfigurationStruc GetModelPhaseData()
        {
            // Live only, so this is null in batch mode. IsWaterFloodPhase relies on that null to
            // fall back to the case info flag.
            if (_currentCaseClassData != null)
            {
                return _currentCaseClassData.ModelPhaseData;
            }
            return null;
        }

        public bool IsNewForecastProduct(ForecastProduct product)
        {
            // A product is new when the live case cannot find it by product id and lookup case id,
            // shown by an index below zero. Without live data the method reports false.
            if (_currentCaseClassData != null)
            {
                int findIndex = _currentCaseClassData.FindForecastProduct(product.ProductId, product.lookupCaseId);
                return (findIndex < 0);
            }
            return false;
        }

        public void SaveForecastProduct(ForecastProduct product)
        {
            // New products are marked Insert and appended to ForecastProducts. Known products are
            // marked Change and passed to the live case to update. Without live data, neither
            // branch runs and nothing is saved.
            if (IsNewForecastProduct(product))
            {
                product.Status = RecordStatus.Insert;
                ForecastProducts.Add(product);
            }
            else if (_currentCaseClassData != null)
            {
                product.Status = RecordStatus.Change;
                _currentCaseClassData.UpdateForecastProduct(product);
            }
        }

        public AvailableProduct GetAvailableProduct(int productId, GraphProdTypeEnum productType)
        {
            // Batch lookups go to the print data and live lookups to the list built by
            // UpdateAvailableProducts. The result is null when neither exists, for example before
            // UpdateAvailableProducts has run.
            if (IsBatchPrint)
            {
                return _batchPrintData.ReadAvailableProduct(productId, productType);
            }
            else if (_availableProducts != null)
            {
                return _availableProducts.ReadAvailableProduct(productId, productType);
            }
            return null;
        }

        public AvailableProduct GetAvailableProduct(int productId, GraphProdTypeEnum productType,
            int streamCategoryId, int streamId, Stream_InterestEnum interestType, bool plotCum)
        {
            // Stream-level variant with the same dispatch. The lookup is narrowed by stream
            // category, stream, interest type and the cumulative flag.
            if (IsBatchPrint)
            {
                return _batchPrintData.ReadAvailableProduct(productId, productType, streamCategoryId, streamId, interestType, plotCum);
            }
            else if (_availableProducts != null)
            {
                return _availableProducts.ReadAvailableProduct(productId, productType, streamCategoryId, streamId, interestType, plotCum);
            }
            return null;
        }

        /// <summary>
        /// Return the Product type based on the product id. Return unknown if not found.
        /// </summary>
        public Product_TypesEnum GetDalProductType(int productId)
        {
            // AllProducts is searched first. Only when the product is absent is the
            // available-product lookup tried with MonthlySched. None results when both miss. In
            // batch mode AllProducts is empty, so the second lookup is always used.
            Product_TypesEnum productType = Product_TypesEnum.None;
            var graphProd = AllProducts.FirstOrDefault(p => p.CorpProductId == productId);
            if (graphProd == null)
            {
                var availProd = GetAvailableProduct(productId, GraphProdTypeEnum.MonthlySched);
                if (availProd != null)
                {
                    productType = availProd.ProductType;
                }
            }
            else
            {
                productType = graphProd.ProductType;
            }
            return productType;
        }

        /// <summary>
        /// Get the starting (a.k.a projection date, a.k.a decline date) date of a scenario in the case.
        /// </summary>
        /// <param name="scenarioId">CorpScenarioId. If null, the default or active scenario is used.</param>
        /// <returns>Start data. If the start date cannot be found, case start date is returned.</returns>
        public DateTime GetCaseStartDate(int? scenarioId = null)
        {
            try
            {
                // get scenario
                CaseScenarioStruc caseScenario = null;
                // In batch mode the requested id is ignored and the print scenario is used. A null
                // id also means the active scenario.
                if (IsBatchPrint || scenarioId == null)
                {
                    caseScenario = ActiveScenario;
                }
                else if (_currentCaseClassData != null &&
                    _currentCaseClassData.CaseScenarioList != null)
                {
                    caseScenario = _currentCaseClassData.CaseScenarioList.FirstOrDefault(x => x.CorpScenarioId == scenarioId);
                }
                if (caseScenario != null)
                {
                    // Read through LinkDate. Unlike StartDate, this value is not checked with
                    // GraphUtil.DateIsValid before it is returned.
                    return caseScenario.StartDate.LinkDate;
                }
            }
            catch
            {
            }
            // Reached on any exception, a missing scenario, or no matching CorpScenarioId.
            // StartDate may itself fall back to ReportDate.
            return StartDate;
        }

        public CaseScenarioStruc ActiveScenario
        {
            get
            {
                CaseScenarioStruc activeScenario = null;
                // Batch mode uses the print scenario. When the print data has none, it falls back
                // to the first scenario of the live case class singleton. Live mode takes the
                // first entry of the loaded case's scenario list. The result is null when nothing
                // is available, and several getters below test for that.
                if (IsBatchPrint)
                {
                    activeScenario = _batchCaseData.CaseScenario;
                    if (activeScenario == null &&
                    CurrentCaseClass.CurrentCaseClassInstance.CaseScenarioList != null &&
                    CurrentCaseClass.CurrentCaseClassInstance.CaseScenarioList.Any())
                    {
                        activeScenario = CurrentCaseClass.CurrentCaseClassInstance.CaseScenarioList.First();
                    }
                }
                else if (_currentCaseClassData != null &&
                _currentCaseClassData.CaseScenarioList != null &&
                _currentCaseClassData.CaseScenarioList.Any())
                {
                    activeScenario = _currentCaseClassData.CaseScenarioList.First();
                }
                return activeScenario;
            }
        }

        public phdBaseListCl<CaseScenarioListStruc> GetCaseScenariosList()
        {
            phdBaseListCl<CaseScenarioListStruc> corpScenarios = null;
            // Live only: the case class's graph scenario list, or a new empty list. LoadCaseData
            // builds the scenario tree from it.
            if (_currentCaseClassData != null)
            {
                corpScenarios = _currentCaseClassData.getGraphCaseScenList();
            }
            if (corpScenarios == null)
            {
                corpScenarios = new phdBaseListCl<CaseScenarioListStruc>();
            }
            return corpScenarios;
        }

        /// <summary>
        /// Get a list of the scenarios in the graph. Also includes the scenario connected to the case but not in the graph list.
        /// </summary>
        public phdBaseListCl<GraphScenarioStruc> GetScenariosList(int graphId)
        {
            phdBaseListCl<GraphScenarioStruc> graphScenarios = null;
            if (IsBatchPrint)
            {
                graphScenarios = _batchPrintData.GraphSceanrioList(CaseId, graphId);
            }
            else if (_currentCaseClassData != null)
            {
                graphScenarios = _currentCaseClassData.Graph.GraphSceanrioList(graphId);
            }
            // When the source list is null, a one-entry list is made for the active scenario. It
            // is marked as the base case projection and uses GraphManager's active qualifier. Its
            // graph scenario id and current scenario id both take the scenario's CaseScenarioId.
            // With no active scenario the list stays empty.
            if (graphScenarios == null)
            {
                graphScenarios = new phdBaseListCl<GraphScenarioStruc>();
                var activeCorpScenario = ActiveScenario;
                if (activeCorpScenario != null)
                {
                    graphScenarios.Add(new GraphScenarioStruc
                    {
                        GraphScenarioId = activeCorpScenario.CaseScenarioId,
                        CaseCaseId = CaseId,
                        GraphId = graphId,
                        CorpScenarioId = activeCorpScenario.CorpScenarioId,
                        CorpQualifierId = GraphManager.ActiveQualifier,
                        IsBaseCaseProjection = 1,
                        CurrentScenarioId = activeCorpScenario.CaseScenarioId
                    });
                }
            }
            return graphScenarios;
        }

        public void FillScenarioListFromCachedData(ScenarioTreeListCl scenarioTreeList)
        {
            // Replaces the tree with the one passed in. Callers use it when GraphManager already
            // holds a built tree.
            ScenarioTreeList = scenarioTreeList;
        }
       
        /// <summary>
        /// Set by UpdateDefaultQualifierId. It is 0 when the tree marks no default scenario or no
        /// default qualifier.
        /// </summary>
        public int DefaultQualifierId { get; private set; }
        public phdBaseListCl<CaseIdCodeEntryStruc> GetTitlesIdCodes(int graphId)
        {
            phdBaseListCl<CaseIdCodeEntryStruc> caseIdCodes = null;
            // Batch codes are asked of the print object by graph id. The live list is the
            // case-wide id code list, and graphId is not used.
            if (IsBatchPrint)
            {
                caseIdCodes = _batchPrintData.CaseIdCodes(graphId);
            }
            else if (_currentCaseClassData != null)
            {
                caseIdCodes = _currentCaseClassData.CaseIdCodesList;
            }
            if (caseIdCodes == null)
            {
                caseIdCodes = new phdBaseListCl<CaseIdCodeEntryStruc>();
            }
            return caseIdCodes;
        }

        public phdBaseListCl<GraphCommentStruc> GetDalGraphComments()
        {
            // Unlike the other list getters, this one returns null when there is no source.
            phdBaseListCl<GraphCommentStruc> returnDalComments = null;
            if (IsBatchPrint)
            {
                returnDalComments = _batchPrintData.GraphComments();
            }
            else if (_currentCaseClassData != null)
            {
                returnDalComments = _currentCaseClassData.GraphCommentsList;
            }
            return returnDalComments;
        }
        public List<GraphCommentStruc> GetGraphAnnotations(int graphId)
        {
            // Returns null, not an empty list, when there are no comments at all. Otherwise it
            // returns the comments for the graph that are not marked Delete, which may be an empty
            // list.
            var annotations = GetDalGraphComments();
            if (annotations == null || !annotations.Any())
                return null;
            return annotations.Where(c => c.GraphId == graphId && c.Status != RecordStatus.Delete).ToList();
        }
        public List<LinkedDataStruc> GetLinkedData(int graphId)
        {
            List<LinkedDataStruc> linkedData = null;
            // The live check is not an else branch, but in batch mode _currentCaseClassData is
            // null, so only one source is queried. A null result becomes an empty list.
            if (IsBatchPrint)
            {
                linkedData = _batchPrintData.GetLinkedData(graphId);
            }
            if (_currentCaseClassData != null)
            {
                linkedData = _currentCaseClassData.Graph.GetLinkedData(CaseId, graphId);
            }
            if (linkedData == null)
            {
                linkedData = new List<LinkedDataStruc>();
            }
            return linkedData;
        }

        /// <summary>
        /// Get the default qualifier for the active scenario.
        /// </summary>
        public void UpdateDefaultQualifierId()
        {
            // Reset first, so a tree with no default scenario, or a default scenario without a
            // default qualifier, leaves 0. Only the first default at each level is used.
            DefaultQualifierId = 0;
            ScenarioTreeCl scenario = ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.IsDefault);
            if (scenario != null)
            {
                QualifierTreeCl qualifier = scenario.QualifierList.FirstOrDefault(q => q.IsDefault);
                if (qualifier != null)
                {
                    DefaultQualifierId = qualifier.CorpQualifierId;
                }
            }
        }

        /// <summary>
        /// Get a list of the latest daily production values for the given product.
        /// </summary>
        public List<CaseDailyProductionStruc> GetDailyHistory(int productId, int numberOfDays)
        {
            List<CaseDailyProductionStruc> productionHistory = null;
            // Batch data is queried by product and case id, and numberOfDays is not passed on.
            // Live data is queried by product and day count. A null result becomes an empty list.
            if (IsBatchPrint)
            {
                productionHistory = _batchCaseData.GetDailyProductionGraph(productId, CaseId);
            }
            else if (_currentCaseClassData != null)
            {
                productionHistory = _currentCaseClassData.GetDailyProductionGraph(productId, numberOfDays);
            }
            if (productionHistory == null)
            {
                productionHistory = new List<CaseDailyProductionStruc>();
            }
            return productionHistory;
        }

        /// <summary>
        /// Get a list of test history production values. 
        /// </summary>
        public List<CaseTestHistValueStruc> GetTestHistory(int completionId, int productId,
            DateTime startDate, DateTime endDate)
        {
            List<CaseTestHistValueStruc> testHistory = null;
            // Passes the completion, product and date range to whichever source applies. A null
            // result becomes an empty list.
            if (IsBatchPrint)
            {
                testHistory = _batchCaseData.GetTestHistoryGraph(completionId, productId, startDate, endDate);
            }
            else if (_currentCaseClassData != null)
            {
                testHistory = _currentCaseClassData.GetTestHistoryGraph(completionId, productId, startDate, endDate);
            }
            if (testHistory == null)
            {
                testHistory = new List<CaseTestHistValueStruc>();
            }
            return testHistory;
        }
        /// <summary>
        /// Get the first date of the most recent test history for a well/completion/normalizing.
        /// </summary>
        public DateTime GetTestHistoryStartDate(int completionId, int productId)
        {
            // Without a batch or live source, CurrentUser.DefaultDate is returned.
            if (IsBatchPrint)
            {
                return _batchCaseData.GetTestHistoryStartDate(completionId, productId);
            }
            else if (_currentCaseClassData != null)
            {
                return _currentCaseClassData.GetStartDate(completionId, productId);
            }
            return CurrentUser.DefaultDate;
        }

        /// <summary>
        /// Get the last date of the most recent test history for a well/completion/normalizing.
        /// </summary>

        public DateTime GetTestHistoryEndDate(int completionId, int productId)
        {
            // Same dispatch as GetTestHistoryStartDate, with CurrentUser.DefaultDate when there is
            // no source.
            if (IsBatchPrint)
            {
                return _batchCaseData.GetTestHistoryEndDate(completionId, productId);
            }
            else if (_currentCaseClassData != null)
            {
                return _currentCaseClassData.GetEndDate(completionId, productId);
            }
            return CurrentUser.DefaultDate;
        }
        #endregion
        #region Scenario properties

        /// <summary>
        /// Default scenario properties.
        /// </summary>
        public int MaxEcoYears
        {
            get
            {
                // Taken from the active scenario. It is 50 years when there is none.
                var scenario = ActiveScenario;
                if (scenario != null)
                {
                    return scenario.MaxEcoYears;
                }
                return 50;
            }
        }

        public DateTime GetMaximumEcoRunDate(DateTime rptDate)
        {
            // Adds MaxEcoYears calendar years to the given date, which is 50 years when there is
            // no active scenario.
            return rptDate.AddYears(MaxEcoYears);
        }

        #endregion

        #region phases

        public string MajorPhaseLabel
        {
            get
            {
                // Batch mode uses the print case label. Live mode uses the current case's label
                // only when this is the current case. Any other case gets an empty string.
                if (IsBatchPrint)
                {
                    return _batchCaseData.MajorPhaseLabel;
                }
                else if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.MajorPhaseLabel;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Id of Major Phase in Case (projection phase)
        /// </summary>
        public int MajorPhaseId
        {
            get
            {
                // The print case data's id is used when that data is present. For the current
                // case, the live phase configuration supplies it; otherwise -1. LoadRibbonProducts
                // uses this id as the product id of the batch ribbon entry.
                if (IsBatchPrint || _batchCaseData != null)
                {
                    return _batchCaseData.MajorPhaseId;
                }
                else if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.ModelPhaseConfig.MajorPhaseId;
                }
                return -1;
            }
        }
        public int MinorPhaseId
        {
            get
            {
                // Has no batch branch. A batch print of the current case still returns the live
                // instance's value, and any other case gets -1.
                if (IsCurrentCase)
                {
                    return CurrentCaseClass.CurrentCaseClassInstance.MinorPhaseId;
                }
                return -1;
            }
        }


        public string CaseMajorPhaseLabel
        {
            get
            {
                // Batch mode returns the same MajorPhaseLabel as MajorPhaseLabel does. Live mode
                // returns the case phase label instead of the major phase label.
                if (IsBatchPrint)
                {
                    return _batchCaseData.MajorPhaseLabel;
                }
                else if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.CasePhaseLabel;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Phase id of Major Phase in Case (history phase)
        /// </summary>
        public int CaseMajorPhaseId
        {
            get
            {
                // Batch mode reads CaseMajorPhaseId from the print data. The live value is
                // CasePhaseId from CurrentCaseCl. Other cases get -1.
                if (IsBatchPrint)
                {
                    return _batchCaseData.CaseMajorPhaseId;
                }
                else if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.CasePhaseId;
                }
                return -1;
            }
        }

        /// <summary>
        /// True if Eco runs that don't start at first month are to Report as production for whole period and
        /// History as NotInPhase. Only valid for Current case.
        /// </summary>
        public bool ProjectionHasPrecedence
        {
            get
            {
                // False when neither batch data nor the current case applies.
                if (IsBatchPrint)
                {
                    return _batchCaseData.ProjectionHasPrecedence;
                }
                return IsCurrentCase ? CurrentCaseCl.Instance.ProjectionHasPrecedence : false;
            }
        }

        /// <summary>
        /// Get the case convention id from the CurrentCase instance.
        /// </summary>
        public int? ConventionId
        {
            get
            {
                // Null means no convention. The convention methods below then return 0 or false.
                if (IsBatchPrint)
                {
                    return _batchCaseData.CorpConventionId;
                }
                if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.CorpConventionId;
                }
                return null;
            }
        }


        //  ******                          graph data                       ******
        #endregion
        #region Eco properties

        /// <summary>
        /// Get/read the gregorian economic limit date of the Eco case.
        /// </summary>
        public DateTime EclDate
        {
            get
            {
                // Tries batch data, then the live case, then the global titles, which are built on
                // first use.
                if (IsBatchPrint)
                {
                    return _batchCaseData.EclDate;
                }
                if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.Ecl;
                }
                return GlobalTitles.ECL;
            }
        }

        public EcoStatus EconomicStatus
        {
            get
            {
                // The live value is used for the current case. Every other case, including a batch
                // print of another case, takes the status from the global titles.
                if (IsCurrentCase)
                {
                    return CurrentCaseCl.Instance.EcoStatusValues.ecoStatus;
                }
                return GlobalTitles.EconomicStatus;
            }
        }

        public bool EconomicStatusIsUnresolved
        {
            get
            {
                return EconomicStatus == EcoStatus.Unresolved;
            }
        }
        #endregion
        #region Budget properties

        /// <summary>
        /// Read the project start date from the case. Used when discounted methods are enabled in budget phase.
        /// If not valid, the report date is returned.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                // Uses the active scenario's start date, or CurrentUser.DefaultDate with no
                // scenario. Any date that fails GraphUtil.DateIsValid is replaced by ReportDate.
                var activeScenario = ActiveScenario;
                DateTime startDate = activeScenario == null ? CurrentUser.DefaultDate : activeScenario.StartDate.LinkDate;
                if (!GraphUtil.DateIsValid(startDate))
                {
                    startDate = ReportDate;
                }
                return startDate;
            }
        }

        /// <summary>
        /// Special case property read from database. Not available in Eco case or freely editable in editor.
        /// </summary>
        public double DiscountRate
        {
            get
            {
                var activeScenario = ActiveScenario;
                if (activeScenario != null)
                {
                    // Clamped to at least 0.1. A factor of 0.08 gives 0.1, 0.15 stays 0.15, and no
                    // scenario gives 0.1.
                    return Math.Max(0.1d, activeScenario.CaseDiscountFactor);
                }
                return 0.1;
            }
        }
        #endregion 
        #region ReportDate properties

        /// <summary>
        /// Read the report start (discounted cash flow method start) date from the Eco case or a batch print case.
        /// In the case this property is in corpscen but we use the same as Budget case.
        /// </summary>
        public DateTime ReportDate
        {
            get
            {
                // Uses the active scenario's report date when it is valid, otherwise the case info
                // start date, which is not validated. StartDate may fall back to this property,
                // but this property never falls back to StartDate, so there is no loop.
                var activeScenario = ActiveScenario;
                DateTime reportDate = activeScenario == null ? CurrentUser.DefaultDate : activeScenario.ReportDate;
                if (GraphUtil.DateIsValid(reportDate))
                {
                    return reportDate;
                }
                return _caseInfo.StartDate;
            }
        }
        #endregion
        #region Incremental properties

        /// <summary>
        /// BaseCaseId and the link flags below are filled only by ReadIncrementalProperties and
        /// cleared by ClearIncrementalProperties.
        /// </summary>
        public int BaseCaseId { get; private set; }
        public bool IsIncremental { get; private set; }
        public bool IsLinkedOnProjections { get; private set; } 
        public bool IsLinkedOnHistory { get; private set; }
        public bool IsLinkedOnProjectionsStartDateOnly { get; private set; }

        /// <summary>
        /// True if yellowLink or redLink: IsLinkedOnProjections || IsLinkedOnProjectionsStartDateOnly
        /// </summary>
        public bool IsProjectionsLinked
        {
            get
            {
                return IsLinkedOnProjections || IsLinkedOnProjectionsStartDateOnly;
            }
        }

        /// <summary>
        /// True for CompletionRecomp cases or linked cases. Used by DMR reports for start date selection.
        /// </summary>
        public bool IsRecompletionOrLinked
        {
            get
            {
                // Combines the case info recompletion flag with either projection link flag.
                return IsRecompletionCase || IsProjectionsLinked;
            }
        }

        /// <summary>
        /// Read the incremental case and link flag properties.
        /// </summary>
        public void ReadIncrementalProperties()
        {
            // Batch mode reads the properties stored with the print case data. Live mode queries
            // them for this case and GraphManager's active scenario. Any exception or null result
            // clears every flag, so values from a previous load do not survive.
            IncrementalPropertiesStruc properties = null;
            try
            {
                if (IsBatchPrint)
                {
                    // PrintCaseData is called again here rather than reusing _batchCaseData. A
                    // null result clears the flags below.
                    GrpPrintCaseData caseData = _batchPrintData.PrintCaseData();
                    if (caseData != null)
                    {
                        properties = caseData.CaseIncrementalProperties;
                    }
                }
                else
                {
                    properties = new IncrementalPropertiesStruc();
                    var instance = IncrmentalPropertiesClass.IncrmentalPropertiesClassInstance;
                    properties.CaseId = CaseId;
                    properties.CorpScenarioId = GraphManager.ActiveScenario;
                    properties = instance.GetCaseStaticProperites(properties);
                }
            }
            catch
            {
                properties = null;
            }
            if (properties == null)
            {
                ClearIncrementalProperties();
                return;
            }
            IsLinkedOnProjections = properties.ProjectionsAll;
            IsLinkedOnProjectionsStartDateOnly = properties.ProjectionsStartDate;
            IsLinkedOnHistory = properties.MonthlyHistory;
            BaseCaseId = properties.BaseCaseId;
            // A base case id of 12 makes IsIncremental true, while 0 or a negative id makes it
            // false.
            IsIncremental = BaseCaseId > 0;
        }

        /// <summary>
        /// Clear all incremental/link flags and the base case id.
        /// </summary>
        public void ClearIncrementalProperties()
        {
            IsLinkedOnProjections = false;
            IsLinkedOnHistory = false;
            IsLinkedOnProjectionsStartDateOnly = false;
            BaseCaseId = 0;
            IsIncremental = false;
        }
        #endregion

        private void ClearCaseData()
        {
            // Called when LoadCaseData gets a non-positive id. It empties the tree, products and
            // titles and drops the live data reference. CaseId, the batch print fields, the
            // convention units and _refLines are left as they are. Resetting the titles flag makes
            // the next GlobalTitles access rebuild the titles.
            _currentCaseClassData = null;
            ClearIncrementalProperties();
            _caseInfo.Clear();
            ScenarioTreeList.ScenarioTreeList.Clear();
            _availableProducts = null;
            RibbonProducts.Clear();
            _globalTitles = new GraphTitleStruct();
            _globalTitlesInitialized = false;
            AllProducts.Clear();
        }

        /// <summary>
        /// Get the list of graph titles in the graph case.
        /// </summary>
        public phdBaseListCl<GraphTitleStruc> GetGraphTitlesList(int graphId)
        {
            phdBaseListCl<GraphTitleStruc> titlesList = null;
            // Batch titles come from the print data without a graph filter, and live titles are
            // asked for the given graph. A null result becomes an empty list.
            if (IsBatchPrint)
            {
                titlesList = _batchPrintData.GraphTitles();
            }
            else if (_currentCaseClassData != null)
            {
                titlesList = _currentCaseClassData.Graph.GraphTitles(graphId);
            }
            if (titlesList == null)
            {
                titlesList = new phdBaseListCl<GraphTitleStruc>();
            }
            return titlesList;
        }
        /// <summary>
        /// Get a single graph title record from the graph case.
        /// </summary>
        public GraphTitleStruc? GetGraphTitles(int graphId)
        {
            var titlesList = GetGraphTitlesList(graphId);
            if (titlesList == null)
            {
                return null;
            }
            // In batch mode the record with the graph id is preferred, else the first record. In
            // live mode the graph's own record is preferred, else the record with GraphId 0, else
            // null. For example, a live list holding GraphId 0 and 7 gives record 7 for graph 7
            // and record 0 for graph 3.
            if (IsBatchPrint && titlesList.Any())
            {
                if (titlesList.Any(t => t.GraphId == graphId))
                {
                    return titlesList.First(t => t.GraphId == graphId);
                }
                else
                {
                    return titlesList.First();
                }
            }
            int titlesId = graphId;
            if (!titlesList.Any(t => t.GraphId == titlesId))
            {
                titlesId = 0;
            }
            if (titlesList.Any(t => t.GraphId == titlesId))
            {
                return titlesList.First(t => t.GraphId == titlesId);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the cached titles. The eco engine fills the structure first, then database
        /// values overwrite the history end dates and the initial gas and oil decline values. A
        /// non-positive id means GraphManager's active scenario. Only eco success sets the
        /// initialized flag; a database failure is only logged. Exceptions are swallowed, which can
        /// leave the titles partly filled.
        /// </summary>
        public void UpdateGlobalTitles(int scenarioId = -1)
        {
            _globalTitles = new GraphTitleStruct();
            _globalTitlesInitialized = false;
            try
            {
                if (scenarioId <= 0)
                {
                    scenarioId = GraphManager.ActiveScenario;
                }
                // Passed by ref so the engine writes into the cached field directly.
                if (CaseEco.Instance.GetGraphTitles(scenarioId, CaseId, ref _globalTitles))
                {
                    _globalTitlesInitialized = true;
                }
                else
                {
                    GraphManager.LogError("Eco Graph Titles Error: " + CaseEco.Instance.LastError);
                }
                if (!UpdateTitlesFromDAL(scenarioId, CaseId, ref _globalTitles))
                {
                    GraphManager.LogError("DAL Graph Titles UpdateTitlesFromDAL failed");
                }
            }
            catch
            {
            }
        }

        private bool UpdateTitlesFromDAL(int scenarioId, int caseId, ref GraphTitleStruct globalTitles)
        {
            // Reads through the live case class singleton even in batch mode, for the given case
            // and scenario. Each assignment overwrites the eco value for the same title. Returns
            // true unless an exception is thrown, and UpdateGlobalTitles catches that.
            cumHistoryAndEndDate caseHistory = CurrentCaseClass.CurrentCaseClassInstance.readHistoryAndEndDateGt(caseId);
            globalTitles.OilHistEndDate = caseHistory.oilEndDate;
            globalTitles.GasHistEndDate = caseHistory.gasEndDate;
            globalTitles.WaterHistEndDate = caseHistory.waterEndDate;
            globalTitles.NGLHistEndDate = caseHistory.NGLEndDate;

            productionsValuesGt initialProduction;
            // The same local receives the gas values first and then the oil values, so the gas
            // titles must be assigned before the second read.
            initialProduction = CurrentCaseClass.CurrentCaseClassInstance.readProjectionValuesGasGt(scenarioId, caseId);
            globalTitles.GasInitBFact = initialProduction.BFactor;
            globalTitles.GasInitDecl = initialProduction.InitDecline;
            globalTitles.GasInitQi = initialProduction.Qi;
            globalTitles.GasInitForecastMethod = GetForecastMethod(CorpProductsEnum.Gas, initialProduction.InitialForecastMethod);

            initialProduction = CurrentCaseClass.CurrentCaseClassInstance.readProjectionValuesOilGt(scenarioId, caseId);
            globalTitles.OilInitBFact = initialProduction.BFactor;
            globalTitles.OilInitDecl = initialProduction.InitDecline;
            globalTitles.OilInitQi = initialProduction.Qi;
            globalTitles.OilInitForecastMethod = GetForecastMethod(CorpProductsEnum.Oil, initialProduction.InitialForecastMethod);
            return true;
        }

        private string GetForecastMethod(CorpProductsEnum product, string forecastMethod)
        { 
            // An empty method from the projection read becomes "Formula" when the product's
            // projection basis is Formula. Otherwise the value passes through unchanged, including
            // null or empty. The enum is cast to int to use as the product id.
            if (string.IsNullOrEmpty(forecastMethod))
            {
                var basis = GetProductBasis((int)product);
                if (basis.Item2 == ProjectionBasisEnum.Formula)
                {
                    return "Formula";
                }
            }
            return forecastMethod;
        }

        public GraphTitleStruct GlobalTitles
        {
            get
            {
                // Builds titles lazily on first access and after ClearCaseData. While the eco read
                // keeps failing, every access repeats UpdateGlobalTitles.
                if (!_globalTitlesInitialized)
                {
                    UpdateGlobalTitles();
                }
                return _globalTitles;
            }
        }

        #region Get case data
        public string Location
        {
            get
            {
                // This and the following header getters return fields of the case info record as
                // loaded. Before a load, or after ClearCaseData, they reflect the cleared record.
                return _caseInfo.Location;
            }
        }
        public string County
        {
            get
            {
                return _caseInfo.County;
            }
        }
        /// <summary>
        /// True if case's product basis are enabled for waterflood case.
        /// </summary>
        public bool IsWaterFlood
        {
            get
            {
                return _caseInfo.IsWaterFlood;
            }
        }
        /// <summary>
        /// True if case is a waterflood case based on product basis or this phase is a waterflood phase.
        /// </summary>
        public bool IsWaterFloodPhase
        {
            get
            {
                // The live phase configuration decides when it is present. In batch mode, where it
                // is null, the case info waterflood flag is used.
                var modelPhaseConfig = GetModelPhaseData();
                if (modelPhaseConfig != null)
                {
                    return modelPhaseConfig.PhaseAttribute == PhaseAttributesEnum.WaterFlood;
                }
                return IsWaterFlood;
            }
        }
        public DateTime RecompletionDate
        {
            get
            {
                return _caseInfo.RecompletionDate;
            }
        }

        public bool IsRecompletionCase
        {
            get
            {
                return _caseInfo.IsRecompletionCase;
            }
        }
        public string OperatorName
        {
            get
            {
                return _caseInfo.OperatorName;
            }
        }

        public string Country
        {
            get
            {
                return _caseInfo.Country;
            }
        }

        public string State
        {
            get
            {
                return _caseInfo.State;
            }
        }

        public string Field
        {
            get
            {
                return _caseInfo.Field;
            }
        }
        public string Reservoir
        {
            get
            {
                return _caseInfo.Reservoir;
            }
        }


        /// <summary>
        /// Only read in live mode
        /// </summary>
        public string ReserveClassName
        {
            get
            {
                return _caseInfo.RsvClassLabel;
            }
        }
        public bool ShutIn
        {
            get
            {
                // Exposes the PDPCat field of the case info unchanged.
                return _caseInfo.PDPCat;
            }
        }
        /// <summary>
        /// Only read in live mode
        /// </summary>
        public string PDPCategoryName
        {
            get
            {
                return _caseInfo.RsvCatLabel;
            }
        }
        public string WellName
        {
            get
            {
                return _caseInfo.Well;
            }
        }
        public string ProjectName
        {
            get
            {
                return _caseInfo.ProjectLabel;
            }
        }

        public string WellTypeName
        {
            get
            {
                return _caseInfo.WellTypeLabel;
            }
        }

        public double TotalDepth
        {
            get
            {
                return _caseInfo.TotalDepth;
            }
        }

        public string GasGather
        {
            get
            {
                return _caseInfo.GasGather;
            }
        }

        public string OilGather
        {
            get
            {
                return _caseInfo.OilGather;
            }
        }
        public int UPerf
        {
            get
            {
                return _caseInfo.UPerf;
            }
        }
        public int LPerf
        {
            get
            {
                return _caseInfo.LPerf;
            }
        }
        public string CaseName
        {
            get
            {
                return _caseInfo.Label;
            }
        }
        public phdBaseListCl<CaseReferenceLine> ReferenceLines
        {
            get
            {
                // Starts as the empty list from the constructor, then holds the batch or live list
                // assigned in LoadCaseData.
                return _refLines;
            }
        }

        /// <summary>
        /// True if the case or active scenario has the exclude from reports flag set,
        /// False in all other cases.
        /// </summary>
        public bool ExcludeFromReports
        {
            get
            {
                // Checks the case flag first, then the print set, then the active scenario; any
                // one flag that is set is enough. The print set check looks at every entry in
                // graphCasePrint, not only this case's entry.
                if (_caseInfo.ExcludeSum)
                {
                    return true;
                }
                if (_batchPrintData != null && _batchPrintData.graphCasePrint != null)
                {
                    if (_batchPrintData.graphCasePrint.Any(g => g.CaseScenario != null && 
                    g.CaseScenario.ExcludeSum))
                    {
                        return true;
                    }
                }
                if (ActiveScenario != null && ActiveScenario.ExcludeSum)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Convention properties

        public int GetConventionFactor(int productId)
        {
            // Returns 0 with no convention or when the scale found is zero. Otherwise the result
            // is the count of whole factors of a thousand in the scale: 1000 gives 1, 1,000,000
            // gives 2, 500 gives 0 after truncation, and 0.001 gives -1.
            int? conventionId = ConventionId;
            if (conventionId == null)
            {
                return 0;
            }
            double dScale = 0;
            // A database row for this product and convention takes priority. Otherwise
            // ProductsFunc supplies the scale from the product configuration.
            if (_caseConventionUnitsList != null &&
                _caseConventionUnitsList.Any(u => u.CorpProductId == productId && u.CorpConventionId == conventionId.Value))
            {
                //  use unit from database
                dScale = _caseConventionUnitsList.First(u => u.CorpProductId == productId &&
                u.CorpConventionId == conventionId.Value).Scale;
            }
            else
            {
                //  use unit from product config classes
                dScale = ProductsFunc.UnitScale(conventionId.Value, productId);
            }
            if (Utils.NumberEqualsZero(dScale))
            {
                return 0;
            }
            return (int)(Math.Log10(dScale) / 3);
        }

        /// <summary>
        /// Get the convention unit id for the product. Uses database if database has been read, otherwise
        /// uses product config classes (unitClass).
        /// </summary>
        /// <param name="productId">corpProductId</param>
        /// <returns>0 if no convention or unit not found.</returns>
        public int GetConventionReportUnit(int productId)
        {
            // Returns 0 with no convention. A database row wins over ProductsFunc, and the
            // ProductsFunc unit is returned as is, even when it is 0.
            int? conventionId = ConventionId;
            if (conventionId == null)
            {
                return 0;
            }
            int nUnitId = 0;
            if (_caseConventionUnitsList != null &&
                _caseConventionUnitsList.Any(u => u.CorpProductId == productId &&
                u.CorpConventionId == conventionId.Value))
            {
                //  use unit from database
                nUnitId = _caseConventionUnitsList.First(u => u.CorpProductId == productId &&
                u.CorpConventionId == conventionId.Value).NUnitId;
            }
            else
            {
                //  use unit from product config classes
                
                nUnitId = ProductsFunc.NUnitId(conventionId.Value, productId);
            }
            return nUnitId;
        }

        /// <summary>
        /// Get the product convention struc for the product id.
        /// </summary>
        public bool GetConventionUnitStruc(int productId, out CorpConventionUnitStruc ccus)
        {
            // Unlike the two methods above, this has no ProductsFunc fallback. Only a database row
            // gives true, and on every false return ccus is a new empty record.
            ccus = new CorpConventionUnitStruc();
            int? conventionId = ConventionId;
            if (conventionId == null)
            {
                return false;
            }
            if (_caseConventionUnitsList != null &&
                _caseConventionUnitsList.Any(u => u.CorpProductId == productId && 
                u.CorpConventionId == conventionId.Value))
            {
                //  use unit from database
                ccus = _caseConventionUnitsList.First(u => u.CorpProductId == productId &&
                u.CorpConventionId == conventionId.Value);
                return true;
            }
            return false;
        }
        public int GetConventionBaseUnit(int productId)
        {
            // Maps the report unit, which may be 0, to its base unit through UnitFunc.
            int nUnitId = GetConventionReportUnit(productId);
            return UnitFunc.BaseUnitId(nUnitId);
        }

        #endregion

        public ForecastProduct GetForecastProduct(int productId)
        {
            ForecastProduct product = null;
            // Batch mode searches the printed forecast products by id. Live mode needs the current
            // case. It finds the product by index with a bounds check, and when that fails it uses
            // forecast data attached to a ribbon product, which covers projections for the history
            // phase. Otherwise the result is null.
            if (IsBatchPrint)
            {
                var forecastProducts = _batchPrintData.ForecastProducts();
                if (forecastProducts != null)
                {
                    product = forecastProducts.FirstOrDefault(p => p.ProductId == productId);
                }
            }
            else if (IsCurrentCase && _currentCaseClassData != null)
            {
                int findIndex = _currentCaseClassData.FindForecastProduct(productId);
                if (findIndex >= 0 && findIndex < _currentCaseClassData.ForecastProductsList.Count)
                {
                    product = _currentCaseClassData.ForecastProductsList[findIndex];
                }
                if (product == null && RibbonProducts.Any()) //find proj for history phase
                {
                    var ribbonProduct = RibbonProducts.FirstOrDefault(p => p.ProductId == productId && p.ForecastData != null);
                    if (ribbonProduct != null)
                    {
                        product = ribbonProduct.ForecastData;
                    }
                }
            }
            return product;
        }

        /// <summary>
        /// Get list of ribbon products in the case and a list of all products of interest by phase in the case+forecast.
        /// </summary>
        /// <returns>empty if none</returns>
        private void LoadRibbonProducts()
        {
            // Cleared first in every mode. A live call without case data, or a batch call whose
            // date lookup fails, leaves the list empty.
            RibbonProducts.Clear();
            if (IsBatchPrint)
            {
                if (_batchPrintData == null) return;
                // Batch mode yields at most one entry, for the major phase. A missing printed
                // ribbon product or forecast is replaced by a new one built from MajorPhaseId, and
                // the new forecast uses TimeBased projection.
                RibbonProduct ribbonProduct = _batchPrintData.RibbonProducts()?.FirstOrDefault(r => r.ProductId == MajorPhaseId) ??
                    new RibbonProduct() { ProductId = MajorPhaseId, Label = MajorPhaseLabel };
                ForecastProduct forecastProduct = _batchPrintData.ForecastProducts()?.FirstOrDefault(p => p.ProductId == 
                    MajorPhaseId) ?? new ForecastProduct() { ProductId = MajorPhaseId, ProjectionBasis = ProjectionBasisEnum.TimeBased, 
                        CaseId = CaseId };
                var forecastP = new RibbonForecastProduct(ribbonProduct, forecastProduct);
                forecastP.ScenarioId = ActiveScenario.CorpScenarioId;
                // The entry is added only when the eco engine returns production dates for it.
                if (!UpdateMinMaxDates(ref forecastP))
                {
                    return;
                }
                RibbonProducts.Add(forecastP);
            }
            else if (_currentCaseClassData != null)
            {
                try
                {
                    // Live mode pairs each ribbon product of the case with the forecast the case
                    // class finds for it, which may be null. An exception is logged and stops the
                    // loop, keeping the entries added so far.
                    phdBaseListCl<RibbonProduct> ribbonProductsList = _currentCaseClassData.RibbonProductsList;
                    if (ribbonProductsList != null)
                    {
                        foreach (RibbonProduct ribbonProduct in ribbonProductsList)
                        {
                            ForecastProduct forecastProduct = _currentCaseClassData.FindForecastProduct(ribbonProduct);
                            RibbonProducts.Add(new RibbonForecastProduct(ribbonProduct, forecastProduct));
                        }
                    }
                }
                catch (Exception ex)
                {
                    GraphManager.LogError(ex);
                }
            }
        }

        private bool UpdateMinMaxDates(ref RibbonForecastProduct ribbonForecastProduct)
        {
            // Asks the eco engine for production dates of the major phase in the active scenario
            // with qualifier 0. On failure the product's dates are left untouched and false is
            // returned.
            if (!CaseEco.Instance.GetProdDates(CaseId, ActiveScenario.CorpScenarioId, 0, MajorPhaseId, false, out var prodDates)) return false;
            ribbonForecastProduct.UpdateMinMaxDates(prodDates);
            return true;
        }

        public RibbonForecastProduct GetRibbonProduct(int productId)
        {
            // First ribbon product with the id, or null.
            return RibbonProducts.FirstOrDefault(p => p.ProductId == productId);
        }
        #region graphProducts

        //  ******                          graph Products                       ******

        /// <summary>
        /// Get the list of graph product records in the graph case.
        /// </summary>
        public phdBaseListCl<GraphProductData> GetGraphProductsList(int graphId)
        {
            // Same dispatch as the other graph lists. A null result becomes an empty list.
            phdBaseListCl<GraphProductData> productsList = null;
            if (IsBatchPrint)
            {
                productsList = _batchPrintData.GraphProductList(graphId);
            }
            else if (_currentCaseClassData != null)
            {
                productsList = _currentCaseClassData.Graph.GraphProductList(graphId);
            }

            if (productsList == null)
            {
                productsList = new phdBaseListCl<GraphProductData>();
            }
            return productsList;
        }

        public GraphProductData GetNewGraphProductData(int graphId, int graphProductId,
           int corpProductId, int productOrder, TitlePositionEnum titlePosition,
           int corpStreamId = 0, int corpStreamCategoryId = -1,
           Stream_InterestEnum interest = Stream_InterestEnum.Int_Gross,  int completionId = 0, bool plotCum = false, 
           bool notInPhase = false, bool forecast = true, bool history = true)
        {
            // Builds an unsaved product row with Insert status. MinY and MaxY start at -999 and
            // AutoScale at GlobalConst.AUTOSCALE_UNITS. Units and label come from a ribbon product
            // with the same corp product id when there is one. Otherwise units come from the
            // convention unit row, staying at their cleared values when no row exists, and the
            // label comes from GetProductLabel.
            GraphProductData prod = new GraphProductData();
            prod.Clear();
            prod.CorpProductId = corpProductId;
            prod.CorpStreamId = corpStreamId;
            prod.CorpStreamCategoryId = corpStreamCategoryId;
            prod.StreamInterest = interest;
            prod.CompletionId = completionId;
            prod.NormalizeId = 0;
            prod.NotInPhase = notInPhase;
            prod.IsCashFormula = false;
            prod.GraphEndLabel = false;
            prod.GraphForcast = forecast;
            prod.GraphHistory = history;
            prod.GraphId = graphId;
            prod.GraphProductId = graphProductId;
            prod.MaxY = -999;
            prod.MinY = -999;
            prod.PlotCum = plotCum;
            prod.PlotDaily = false;
            prod.ProductOrder = productOrder;
            prod.TitlePosition = titlePosition;
            prod.Status = RecordStatus.Insert;
            prod.YAttrib = 0;
            prod.AutoScale = GlobalConst.AUTOSCALE_UNITS;
            prod.ProdLabel = string.Empty;
            RibbonForecastProduct ribbonProduct = GetRibbonProduct(corpProductId);
            if (ribbonProduct != null)
            {
                prod.UnitsN = ribbonProduct.UnitsN;
                prod.UnitsD = ribbonProduct.UnitsD;
                // The base units are set equal to the ribbon product's own units.
                prod.BaseUnitD = ribbonProduct.UnitsD;
                prod.BaseUnitN = ribbonProduct.UnitsN;
                prod.ProdLabel = ribbonProduct.Label.SafeTrim();
            }
            else
            {
                CorpConventionUnitStruc ccus;
                if (GetConventionUnitStruc(corpProductId, out ccus))
                {
                    prod.UnitsN = ccus.NUnitId;
                    prod.UnitsD = ccus.DUnitId;
                    prod.BaseUnitN = ccus.NBaseUnitId;
                    prod.BaseUnitD = ccus.DBaseUnitId;
                }
                prod.ProdLabel = GetProductLabel(graphProductId);
            }
            return prod;
        }

        public string GetProductLabel(int graphProductId)
        {
            // Matches the value passed in against CorpProductId in AllProducts. The result is
            // empty when there is no match, and always empty in batch mode, where AllProducts is
            // empty.
            var graphProduct = AllProducts.FirstOrDefault(p => p.CorpProductId == graphProductId);
            if (graphProduct == null)
            {
                return string.Empty;
            }
            return graphProduct.ProductLabel.SafeTrim();
        }
        #endregion
        internal void UpdateScenarioTreeList()
        {
            // Reuses GraphManager's cached tree when it has entries. Otherwise it builds one from
            // the live case class singleton's scenario list and stores it on GraphManager, even
            // when that list was null and nothing was built.
            if (GraphManager.ScenarioTreeList.ScenarioTreeList.Count > 0)
            {
                FillScenarioListFromCachedData(GraphManager.ScenarioTreeList);
            }
            else
            {
                var scenarios = PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.getGraphCaseScenList();
                if (scenarios != null)
                {
                    ScenarioTreeList.BuildScenarioTreeList(scenarios, CaseId);
                }
                GraphManager.ScenarioTreeList = ScenarioTreeList;
            }
        }
        /// <summary>
        /// A group case is one whose case type the case list counts as a group type (NormalizedCurve
        /// included).
        /// </summary>
        public bool IsGroupCase()
        {
            if (CaseType == null)
                return false;
            // Casts the case type to int and applies the case list's group-case rule to it.
            return PRIVARA.ViewModels.CaseList.CaseListDataUtilities.IsGroupCase((int)CaseType);
        }
    }
}
