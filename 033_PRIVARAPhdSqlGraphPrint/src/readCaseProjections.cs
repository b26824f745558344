/*
 * Reads all projections for a case and a base case, within the current user's scenario, from one
 * flat stored procedure result. It rebuilds them as a tree: a ForecastProduct per case and
 * product, segments under each product, and scheduled and deck entries under each segment. The
 * reader is walked once, and a new node starts whenever that level's id differs from the previous
 * row's. The procedure must therefore return rows sorted so that each level's rows are contiguous.
 * Column positions are primed into shared GraphPrintConst fields before the loop, and the fill
 * methods read the current row through them.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.GraphProducts;
using System.Data;
using System.Dynamic;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.GraphPrint
{
	/// <summary>
	/// Summary description for readCaseProjections.
	/// </summary>
	internal class readCaseProjections
	{
		#region Declarations

        /// <summary>
        /// The reader opened by readProjections lives on this ado.
        /// </summary>
        private IPhdAdo ado;
        private DataTable dt;

		#endregion

		#region Constructor

		internal readCaseProjections(IPhdAdo ado, DataTable dt)
		{
            this.ado = ado;
            this.dt = dt;
		}

		#endregion

		#region Builder

		/// <summary>
		/// Appends to the caller's list and does not clear it, so products already in the list are
		/// kept ahead of the new ones.
		/// </summary>
		internal  void readProjections (ref phdBaseListCl<ForecastProduct> forecastProducts, int caseId, int baseCaseId)
		{
            // -1 acts as "no previous row", so the first row opens a product and a segment, and
            // any positive schedule or deck id on it is added.
            int priorCaseCaseId = -1;
            int priorProductId = -1;
            int priorModelProjSegmentId = -1;
            int priorSchedSegmentId = -1;
            int priorDeckSegmentId = -1;

            ForecastProduct forecastProduct;
            int caseCaseId, productId, modelProjSegmentId, schedSegmentId, deckSegmentId;

            // These point at lists inside the most recently created product and segment, so rows
            // that follow append to the right parent without searching the tree.
            phdBaseListCl<GraphSegmentDeckStruc> tmpDeckProjectionList = null;
            GraphSegmentDeckStruc deckProjection;
            phdBaseListCl<GraphSchedSegmentInfoStruc> tmpSchedSegList = null;
            GraphSchedSegmentInfoStruc schedSegmentInfo;
            phdBaseListCl<GraphSegmentInfoStruc> tmpSegments = null;

            ado.clearParameters();
            // The scenario comes from the current user's session, not from the arguments.
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("incaseId",           caseId);
            ado.AddInputParameter("inBaseCaseId",		baseCaseId);

            ado.CmdType		= CommandType.StoredProcedure;
            ado.CmdText	    = @"phdGrpPrint.load_ProjectionsForPrint";

            ado.ExecuteReader();
            // Positions must be primed after ExecuteReader, because they depend on the open result
            // set.
            primeForecastOrdinals();

            while ( ado.Read() )
            {
                caseCaseId = ado.GetInt32(GraphPrintConst.pq_CaseCaseIdPos);
                productId = ado.GetInt32(GraphPrintConst.pp_ProductIdPos);
                // A change in either case id or product id starts a new product. For example, rows
                // (case 1, product 2), (1, 2), (1, 3) yield two products.
                if (caseCaseId != priorCaseCaseId || productId != priorProductId)
                {
                    forecastProduct = fillForecastProduct();
                    // Later segment rows are added to this product's list through this alias.
                    tmpSegments = forecastProduct.Segments;
                    forecastProducts.AddFromRead(forecastProduct);
                    priorCaseCaseId = caseCaseId;
                    priorProductId = productId;
                }
                modelProjSegmentId = ado.GetInt32(GraphPrintConst.ps_ModelProjSegmentIdPos);
                // A segment id that differs from the previous row's adds a segment to the current
                // product. Its schedule and deck lists then become the targets for the rows below.
                if (modelProjSegmentId != priorModelProjSegmentId)
                {
                    var  tmpSegmentInfo = fillSegmentStruc();
                    tmpSegments.AddFromRead(tmpSegmentInfo);
                    tmpSchedSegList = tmpSegmentInfo.SchedSegList;
                    tmpDeckProjectionList = tmpSegmentInfo.DeckProjectionList;
                    priorModelProjSegmentId = modelProjSegmentId;
                }
                schedSegmentId = ado.GetInt32(GraphPrintConst.pss_ModelProjSchedSegmentIdPos);
                if (schedSegmentId != priorSchedSegmentId)
                {
                    // An id of zero or less adds no entry but still becomes the prior id. For
                    // example, schedule ids 0, 0, 5, 5, 6 yield entries 5 and 6.
                    if (schedSegmentId > 0)
                    {
                        schedSegmentInfo = fillSchedSegmentStruct();
                        tmpSchedSegList.AddFromRead(schedSegmentInfo);
                     }
                    priorSchedSegmentId = schedSegmentId;
                }
                deckSegmentId = ado.GetInt32(GraphPrintConst.pds_ModelProjDeckSegmentIdPos);
                // Deck ids follow the same change-and-skip rule as schedule ids, tracked in their
                // own prior variable.
                if (deckSegmentId != priorDeckSegmentId)
                {
                    if (deckSegmentId > 0)
                    {
                        deckProjection = fillDeckSegmentStruc();
                        tmpDeckProjectionList.AddFromRead(deckProjection);
                    }
                    priorDeckSegmentId = deckSegmentId;
                }
            }
            // Closed here so the ado can run its next command.
            ado.CloseReader();
		}

       
        #endregion
        #region Fillers

        /// <summary>
        /// Builds one deck entry from the current row, with its sequence stored as Segment.
        /// </summary>
        private GraphSegmentDeckStruc fillDeckSegmentStruc()
        {
            return new GraphSegmentDeckStruc()
            {
                 DeckSegId     = ado.GetInt32(GraphPrintConst.pds_ModelProjDeckSegmentIdPos),
                 Segment       = ado.GetInt32(GraphPrintConst.pds_SequencePos),
                 MonthOffset =  ado.GetInt32(GraphPrintConst.pds_MonthOffsetPos),
                 DeckValue      = ado.GetDouble(GraphPrintConst.pds_ProductValuePos)
           };
        }

        private GraphSchedSegmentInfoStruc fillSchedSegmentStruct()
         {
             var retType = new GraphSchedSegmentInfoStruc()
             {
                 SchedSegId      = ado.GetInt32(GraphPrintConst.pss_ModelProjSchedSegmentIdPos),
                 MonthOffset     = ado.GetInt32(GraphPrintConst.pss_MonthOffsetPos),
                 ProductValue    = ado.GetDouble(GraphPrintConst.pss_ProductValuePos)
             };
             return retType;
         }

        /// <summary>
        /// Starts each segment with empty schedule and deck lists, because readProjections appends
        /// to them as later rows arrive.
        /// </summary>
        private GraphSegmentInfoStruc fillSegmentStruc()
        {
            return new GraphSegmentInfoStruc()
            {
                SegId = ado.GetInt32(GraphPrintConst.ps_ModelProjSegmentIdPos),
                SegNdx = ado.GetInt32(GraphPrintConst.ps_SegmentPos),
                TypeCurve = (Projection_TypesEnum)ado.GetInt32(GraphPrintConst.ps_ProjectionTypePos),
                SegmentLength = ado.GetInt64(GraphPrintConst.ps_SegmentLengthPos),
                Q_Beg = ado.GetDouble(GraphPrintConst.ps_QiPos),
                Q_End = ado.GetDouble(GraphPrintConst.ps_qfPos),
                Decline = ado.GetDouble(GraphPrintConst.ps_DeclinePos),
                BFactor = ado.GetDouble(GraphPrintConst.ps_BFactorPos),
                segmentCum = ado.GetDouble(GraphPrintConst.ps_SegmentCumPos),
                DeclMin = ado.GetDouble(GraphPrintConst.ps_DMinPos),
                SolveFor = ado.GetInt32(GraphPrintConst.ps_SolveForPos),
                LockScheduledVolume = ado.GetBoolean(GraphPrintConst.ps_LockScheduledVolumePos),
                DeclineType = (DeclineDisplayFormatEnum)ado.GetInt32(GraphPrintConst.ps_DeclineTypePos),
                SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>(),
                DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>()
            };
        }

        /// <summary>
        /// Builds a product from the current row, with an empty segment list for the reader to
        /// fill. Status Clean marks it as just loaded, with no pending change.
        /// </summary>
        private ForecastProduct fillForecastProduct()
        {

            return new ForecastProduct()
            {

                CaseId = ado.GetInt32(GraphPrintConst.pq_CaseCaseIdPos),
                CaseProjectionQualifierId = ado.GetInt32(GraphPrintConst.Pq_CorpQualifierIdPos),
                QualifierId = ado.GetInt32(GraphPrintConst.QualifierWithDataPos),
                CaseProductProjectionId = ado.GetInt32(GraphPrintConst.Pq_CaseProductProjectionIdPos),
                ProductId = ado.GetInt32(GraphPrintConst.pp_ProductIdPos),
                ProductTypeId = (Product_TypesEnum)ado.GetInt32(GraphPrintConst.pp_TypeOfPos),

                ModelProjectionId = ado.GetInt32(GraphPrintConst.m_ModelProjectionIdPos),
                beginCum = ado.GetDouble(GraphPrintConst.m_BegCumPos),
                ProjectionStartDate = new CorpLinkDateStruc(),
                LockMajEUR = ado.GetBoolean(GraphPrintConst.pp_LockMajorEURPos),
                CumXProd = ado.GetInt32(GraphPrintConst.pp_CumXProductIdPos),
                ProjHasPrecedence = ado.GetBoolean(GraphPrintConst.pp_ProjectionHasPrecedencePos),
                HistoryBasis = (History_BasisEnum)ado.GetInt32(GraphPrintConst.pp_HistoryBasisPos),
                ProjectionBasis = (ProjectionBasisEnum)ado.GetInt32(GraphPrintConst.pp_ProjectionBasisPos),
                Segments = new phdBaseListCl<GraphSegmentInfoStruc>(),
                Status = RecordStatus.Clean

            };
        }

        #endregion

        #region Helpers 

        /// <summary>
        /// Every lookup is by column name, so the stored procedure's column aliases must match
        /// these strings exactly.
        /// </summary>
        private void primeForecastOrdinals()
        {
            GraphPrintConst.pq_CaseCaseIdPos = ado.GetOrdinal("CaseCaseId");
            GraphPrintConst.Pq_CorpQualifierIdPos = ado.GetOrdinal("CorpQualifierId");
            GraphPrintConst.QualifierWithDataPos = ado.GetOrdinal("QualifierWithData");
            GraphPrintConst.Pq_CaseProductProjectionIdPos = ado.GetOrdinal("CaseProductProjectionId");

            GraphPrintConst.pp_ProductIdPos = ado.GetOrdinal("pp_ProductId");
            GraphPrintConst.pp_TypeOfPos = ado.GetOrdinal("TypeOf");

            GraphPrintConst.m_ModelProjectionIdPos = ado.GetOrdinal("ModelProjectionId");
            GraphPrintConst.m_BegCumPos = ado.GetOrdinal("BeginCum");

            GraphPrintConst.ld_LinkDateIdPos = ado.GetOrdinal("LinkDateId");
            // This looks up the same column name as pq_CaseCaseIdPos, so both fields hold the same
            // position.
            GraphPrintConst.ld_CaseCaseIdPos = ado.GetOrdinal("CaseCaseId");
            // The column name contains a space, and GetOrdinal needs it written exactly that way.
            GraphPrintConst.StartDatePos = ado.GetOrdinal("Start Date");
            GraphPrintConst.ld_LinkTypePos = ado.GetOrdinal("LinkType");
            GraphPrintConst.ld_OffsetPos = ado.GetOrdinal("Offset");
            GraphPrintConst.ld_ProductIdPos = ado.GetOrdinal("ld_productId");
            GraphPrintConst.ld_LinkSegmentPos = ado.GetOrdinal("linkSegment");
            GraphPrintConst.ld_CumValPos = ado.GetOrdinal("CumVal");

            GraphPrintConst.pp_LockMajorEURPos = ado.GetOrdinal("LockMajorEUR");
            GraphPrintConst.pp_CumXProductIdPos = ado.GetOrdinal("CumXProductId");
            GraphPrintConst.pp_ProjectionBasisPos = ado.GetOrdinal("ProjectionBasis");
            GraphPrintConst.pp_HistoryBasisPos = ado.GetOrdinal("HistoryBasis");
            GraphPrintConst.pp_ProjectionHasPrecedencePos = ado.GetOrdinal("ProjectionHasPrecedence");


            GraphPrintConst.ps_ModelProjSegmentIdPos = ado.GetOrdinal("ModelProjSegmentId");
            GraphPrintConst.ps_SegmentPos = ado.GetOrdinal("Segment");
            GraphPrintConst.ps_ProjectionTypePos = ado.GetOrdinal("ProjectionType");
            GraphPrintConst.ps_SegmentLengthPos = ado.GetOrdinal("SegmentLength");
            GraphPrintConst.ps_QiPos = ado.GetOrdinal("ps_Qi");
            GraphPrintConst.ps_qfPos = ado.GetOrdinal("ps_Qf");
            GraphPrintConst.ps_DeclinePos = ado.GetOrdinal("ps_Decline");
            GraphPrintConst.ps_BFactorPos = ado.GetOrdinal("ps_BFactor");
            GraphPrintConst.ps_SegmentCumPos = ado.GetOrdinal("ps_SegmentCum");
            GraphPrintConst.ps_DMinPos = ado.GetOrdinal("ps_DMin");
            GraphPrintConst.ps_SolveForPos = ado.GetOrdinal("ps_SolveFor");
            GraphPrintConst.ps_LockScheduledVolumePos = ado.GetOrdinal("ps_LockScheduledVolume");
            GraphPrintConst.ps_DeclineTypePos = ado.GetOrdinal("ps_DeclineType");


            GraphPrintConst.pss_ModelProjSchedSegmentIdPos = ado.GetOrdinal("ModelProjSchedSegmentId");
            GraphPrintConst.pss_MonthOffsetPos = ado.GetOrdinal("pss_MonthOffset");
            GraphPrintConst.pss_ProductValuePos = ado.GetOrdinal("pss_ProductValue");

            GraphPrintConst.pds_ModelProjDeckSegmentIdPos = ado.GetOrdinal("ModelProjDeckSegmentId");
            GraphPrintConst.pds_SequencePos = ado.GetOrdinal("pds_Sequence");
            GraphPrintConst.pds_MonthOffsetPos = ado.GetOrdinal("pds_MonthOffset");
            GraphPrintConst.pds_ProductValuePos = ado.GetOrdinal("pds_ProductValue");

        }

        #endregion
    }
}
