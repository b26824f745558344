using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.PhdSql.GraphPrint
{
    /// <summary>
    /// Print data of a batch graph run: the report's cases with their details, and the graphs,
    /// projections, reference lines and id codes of the case being printed, read on connections
    /// of their own so the case open on screen is left alone. The graph images made are buffered
    /// and written to the report in blocks.
    /// </summary>
    public class GraphPrint
    {
        private readonly IPhdAdo ado;
        private readonly int rptId;
        private readonly GraphPrintWrite graphWrite = new GraphPrintWrite();
        private GrpPrintCaseData caseData;
        private CurrentGraphClass caseGraphs;
        private phdBaseListCl<ForecastProduct> forecastProducts;
        private phdBaseListCl<IdcodesForTitles> idCodes;
        private AvailableProductsList availableProducts;
        private readonly GraphCaseInfoClass caseInfoReader;
        private readonly CaseScenarioClass scenarioReader;

        /// <summary>
        /// Label of the data access the print readers share; the readers of the case tables find
        /// the connection under it.
        /// </summary>
        private const string DalLabel = "GraphPrint";

        /// <summary>
        /// Reads the report's cases with ids from minCaseId to maxCaseId in the user's scenario.
        /// </summary>
        public GraphPrint(int rptId, int minCaseId, int maxCaseId, PhdSqlConnStrCl connStr)
        {
            this.rptId = rptId;
            ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, connStr);
            caseInfoReader = GraphCaseInfoClass.GraphCaseInfoClassNewInstance(DalLabel);
            scenarioReader = CaseScenarioClass.CaseScenarioClassNewInstance(DalLabel);
            var batch = new BatchGraphPrint(minCaseId, maxCaseId, connStr);
            batch.readCaseData();
            batch.readTestDates();
            graphCasePrint = batch.batchCaseData;
        }

        /// <summary>
        /// Cases of the report, sorted by case id.
        /// </summary>
        public phdBaseListCl<GrpPrintCaseData> graphCasePrint { get; }

        public phdBaseListCl<CaseReferenceLine> RefLines { get; private set; } = new phdBaseListCl<CaseReferenceLine>();

        /// <summary>
        /// Graph being printed; GraphTitles returns its titles.
        /// </summary>
        public int GraphId { get; set; }

        /// <summary>
        /// Makes caseId the case being printed, in scenario corpScenarioId, and reads its details
        /// and graphs. False when the case is not one of the report's cases.
        /// </summary>
        public bool LoadCase(int caseId, int corpScenarioId)
        {
            var probe = new GrpPrintCaseData { CaseId = caseId };
            int index = graphCasePrint.BinarySearch(probe);
            caseData = index >= 0 ? graphCasePrint[index] : null;
            forecastProducts = null;
            idCodes = null;
            if (caseData == null)
                return false;

            caseData.CaseInfo = caseInfoReader.getByPk(new GraphCaseInfoStruc { CaseCaseId = caseId, ProjectionQualifierId = 0 });
            caseData.CaseScenario = scenarioReader.getByCluster(new CaseScenarioStruc { ProjProjectId = 1, CorpScenarioId = corpScenarioId, CaseCaseId = caseId })
                .FirstOrDefault();
            if (caseData.CaseScenario != null)
                caseData.EclDate = caseData.CaseScenario.EclDate;
            var units = CorpConventionUnitClass.CorpConventionUnitClassInstance.getOneConvention(ado, caseData.CorpConventionId);
            caseData.ConventionUnitsList = units;
            availableProducts = new AvailableProductsList(CurrentCaseClass.CurrentCaseClassInstance, caseData.CorpConventionId, units);

            caseGraphs = CurrentGraphClass.ReadCaseGraphs(caseId);
            var refLines = new CaseReferenceLines(ado);
            refLines.readReferenceLines(caseId);
            RefLines = refLines.RefLines;
            return true;
        }

        public GrpPrintCaseData PrintCaseData()
        {
            return caseData;
        }

        public phdBaseListCl<GraphStruc> GraphList()
        {
            return caseGraphs?.GraphList;
        }

        private GraphStruc? FindGraph(int graphId)
        {
            var graphs = GraphList();
            int index = graphs?.FindIndex(g => g.GraphId == graphId) ?? -1;
            return index >= 0 ? graphs[index] : null;
        }

        public phdBaseListCl<GraphProductData> GraphProductList(int graphId)
        {
            return FindGraph(graphId)?.productList;
        }

        public phdBaseListCl<GraphTitleStruc> GraphTitles()
        {
            return FindGraph(GraphId)?.graphTitles;
        }

        public phdBaseListCl<GraphScenarioStruc> GraphSceanrioList(int caseId, int graphId)
        {
            return caseGraphs?.GraphSceanrioList(graphId);
        }

        /// <summary>
        /// Comments of all graphs of the case.
        /// </summary>
        public phdBaseListCl<GraphCommentStruc> GraphComments()
        {
            var graphs = GraphList();
            if (graphs == null)
                return null;
            var comments = new phdBaseListCl<GraphCommentStruc>();
            foreach (var graph in graphs.Where(g => g.commentsList != null))
                comments.AddRange(graph.commentsList);
            return comments;
        }

        public List<LinkedDataStruc> GetLinkedData(int graphId)
        {
            return caseData == null ? null : caseGraphs?.GetLinkedData(caseData.CaseId, graphId);
        }

        /// <summary>
        /// Id codes named in the title lines of the case's graphs, for one graph; read once per
        /// case.
        /// </summary>
        public phdBaseListCl<CaseIdCodeEntryStruc> CaseIdCodes(int graphId)
        {
            var graphs = GraphList();
            if (caseData == null || graphs == null)
                return null;
            if (idCodes == null)
            {
                var titles = new phdBaseListCl<GraphTitleStruc>();
                foreach (var graph in graphs.Where(g => g.graphTitles != null))
                    titles.AddRange(graph.graphTitles);
                ado.openConnection();
                try
                {
                    idCodes = new graphPrintIdCodes(ado, caseData.CaseId).loadIdCodes(caseGraphs.DefaultTitles, titles, graphs);
                }
                finally
                {
                    ado.closeConnection();
                }
            }
            return idCodes.FirstOrDefault(c => c.graphId == graphId)?.idCodes;
        }

        /// <summary>
        /// Projections of the case being printed; read once per case.
        /// </summary>
        public phdBaseListCl<ForecastProduct> ForecastProducts()
        {
            if (caseData == null)
                return null;
            if (forecastProducts == null)
            {
                var products = new phdBaseListCl<ForecastProduct>();
                ado.openConnection();
                try
                {
                    new readCaseProjections(ado, null).readProjections(ref products, caseData.CaseId,
                        caseData.CaseIncrementalProperties?.BaseCaseId ?? 0);
                }
                finally
                {
                    ado.closeConnection();
                }
                forecastProducts = products;
            }
            return forecastProducts;
        }

        /// <summary>
        /// Ribbon products are not read in batch mode; the caller builds the major phase one.
        /// </summary>
        public phdBaseListCl<RibbonProduct> RibbonProducts()
        {
            return null;
        }

        /// <summary>
        /// History and projection basis of a product, from the case's projections.
        /// </summary>
        public CaseBasis readCaseBasis(int productId)
        {
            var product = ForecastProducts()?.FirstOrDefault(p => p.ProductId == productId);
            if (product == null)
                return null;
            return new CaseBasis { productId = productId, historyBasis = product.HistoryBasis, projectionBasis = product.ProjectionBasis };
        }

        public AvailableProduct ReadAvailableProduct(int productId, GraphProdTypeEnum productType)
        {
            return availableProducts?.ReadAvailableProduct(productId, productType);
        }

        public AvailableProduct ReadAvailableProduct(int productId, GraphProdTypeEnum productType,
            int streamCategoryId, int streamId, Stream_InterestEnum interestType, bool plotCum)
        {
            return availableProducts?.ReadAvailableProduct(productId, productType, streamCategoryId, streamId, interestType, plotCum);
        }

        /// <summary>
        /// Buffers one graph image of the report; a full buffer is written out.
        /// </summary>
        public void SaveGraph(int caseId, int graphId, int rptPosition, string scenLabel, string graphImage)
        {
            graphWrite.AddGraph(caseId, graphId, rptPosition, scenLabel, graphImage);
            if (graphWrite.bufferFull())
                graphWrite.Flush(ado, rptId);
        }

        /// <summary>
        /// Writes the graph images still buffered.
        /// </summary>
        public void Flush()
        {
            graphWrite.Flush(ado, rptId);
        }

        /// <summary>
        /// Releases the print data access once the run is over.
        /// </summary>
        public void Close()
        {
            phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }
    }
}
