using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.PhdSql.Tables.GraphProducts
{
    /// <summary>
    /// The forecast products of the current case, built from the case's projections in memory
    /// (the first projection qualifier): one per product projection, with the segments, schedules
    /// and deck values of its selected model projection. The list is kept sorted by case and
    /// product.
    /// </summary>
    public class ForecastProducts
    {
        public phdBaseListCl<ForecastProduct> WorkList { get; } = new phdBaseListCl<ForecastProduct>();

        /// <summary>
        /// Rebuilds the list from the case's projections. After a copy of projections the
        /// products are new rows, so they are marked Insert; otherwise they are Clean.
        /// </summary>
        public phdBaseListCl<ForecastProduct> readProductsFromMemory(CurrentCaseClass cc, bool copied)
        {
            WorkList.Clear();
            fillProducts(cc, cc.caseProjections, WorkList, copied ? RecordStatus.Insert : RecordStatus.Clean);
            return WorkList;
        }

        /// <summary>
        /// Rebuilds the list after the projections were read again from the database.
        /// </summary>
        public void refreshProductsFromMemory(CurrentCaseClass cc)
        {
            readProductsFromMemory(cc, false);
        }

        /// <summary>
        /// Builds a separate list from the alternate projections; the working list is untouched.
        /// </summary>
        public phdBaseListCl<ForecastProduct> readProductsFromMemoryAlternate(CurrentCaseClass cc)
        {
            phdBaseListCl<ForecastProduct> list = new phdBaseListCl<ForecastProduct>();
            fillProducts(cc, cc.caseProjectionsAlternate, list, RecordStatus.Clean);
            return list;
        }

        /// <summary>
        /// The forecast of the ribbon's product, or an empty forecast when there is none.
        /// </summary>
        public ForecastProduct FindForecastProduct(RibbonProduct struc)
        {
            int index = FindForecastProduct(struc.ProductId, 0);
            return index >= 0 ? WorkList[index] : new ForecastProduct();
        }

        /// <summary>
        /// Index of the product's forecast, -1 when there is none; a lookupId of 0 matches any
        /// lookup case.
        /// </summary>
        public int FindForecastProduct(int productId, int lookupId)
        {
            return WorkList.FindIndex(x => x.ProductId == productId && (lookupId == 0 || x.lookupCaseId == lookupId));
        }

        private static void fillProducts(CurrentCaseClass cc, phdBaseListCl<CaseProjectionQualifierStruc> projections,
            phdBaseListCl<ForecastProduct> list, RecordStatus status)
        {
            if (projections == null || projections.Count <= 0 || projections[0].productProjectionList == null)
                return;
            CaseProjectionQualifierStruc qualifier = projections[0];
            foreach (CaseProductProjectionStruc product in qualifier.productProjectionList)
            {
                if (product.Status == RecordStatus.Delete || product.modelProjections == null || product.modelProjections.Count <= 0)
                    continue;
                int modelIndex = product.ModelProjectionIndex >= 0 && product.ModelProjectionIndex < product.modelProjections.Count
                    ? product.ModelProjectionIndex : 0;
                ModelProjectionStruc model = product.modelProjections[modelIndex];
                ForecastProduct fp = new ForecastProduct();
                fp.CaseId = qualifier.CaseCaseId;
                fp.lookupCaseId = qualifier.lookupCaseId;
                fp.CaseProjectionQualifierId = qualifier.CaseProjectionQualifierId;
                fp.QualifierId = qualifier.CorpQualifierId;
                fp.CaseProductProjectionId = product.CaseProductProjectionId;
                fp.ProductId = product.ProductId;
                int corpNdx = cc.corpProducts.WorkList.FindIndex(x => x.CorpProductId == product.ProductId);
                if (corpNdx >= 0)
                    fp.ProductTypeId = cc.corpProducts.WorkList[corpNdx].TypeOf;
                fp.ModelProjectionId = model.ModelProjectionId;
                fp.beginCum = model.BeginCum;
                fp.ProjectionStartDate = model.StartDate;
                fp.LockMajEUR = product.LockMajorEUR;
                fp.CumXProd = model.CumXProductId;
                fp.ProjHasPrecedence = qualifier.ProjectionHasPrecedence;
                fp.HistoryBasis = product.HistoryBasis;
                fp.ProjectionBasis = product.ProjectionBasis;
                if (model.ProjSegmentList != null)
                {
                    foreach (ModelProjSegmentStruc seg in model.ProjSegmentList)
                    {
                        if (seg.Status != RecordStatus.Delete)
                            fp.Segments.AddFromRead(segmentInfo(seg, fp));
                    }
                }
                fp.Status = status;
                list.AddFromRead(fp);
            }
            list.Sort();
        }

        private static GraphSegmentInfoStruc segmentInfo(ModelProjSegmentStruc seg, ForecastProduct fp)
        {
            GraphSegmentInfoStruc info = new GraphSegmentInfoStruc();
            info.SegId = seg.ModelProjSegmentId;
            info.ModelProjectionId = fp.ModelProjectionId;
            info.SegNdx = seg.Segment;
            info.TypeCurve = (Projection_TypesEnum)seg.ProjectionType;
            info.SegmentLength = seg.SegmentLength;
            info.segmentCum = seg.SegmentCum;
            info.Q_Beg = seg.Qi;
            info.Q_End = seg.Qf;
            info.Decline = seg.Decline;
            info.BFactor = seg.BFactor;
            info.DeclMin = seg.DMin;
            info.SolveFor = seg.SolveFor;
            info.DeclineType = seg.DeclineType;
            info.LockScheduledVolume = seg.LockScheduledVolume;
            info.CaseProjectionQualifierId = fp.CaseProjectionQualifierId;
            info.CorpProductId = fp.ProductId;
            info.CorpQualifierId = fp.QualifierId;
            info.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
            if (seg.ModelProjSchedSegmentList != null)
            {
                foreach (ModelProjSchedSegmentStruc sched in seg.ModelProjSchedSegmentList)
                {
                    GraphSchedSegmentInfoStruc s = new GraphSchedSegmentInfoStruc();
                    s.SchedSegId = sched.ModelProjSchedSegmentId;
                    s.ProjectionSegId = sched.ModelProjSegmentId;
                    s.MonthOffset = sched.MonthOffset;
                    s.ProductValue = sched.ProductValue;
                    s.Status = RecordStatus.Clean;
                    info.SchedSegList.AddFromRead(s);
                }
            }
            info.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
            if (seg.DeckProjectionList != null)
            {
                foreach (GraphSegmentDeckStruc deck in seg.DeckProjectionList)
                {
                    GraphSegmentDeckStruc d = new GraphSegmentDeckStruc();
                    d.DeckSegId = deck.DeckSegId;
                    d.ProjectionSegId = deck.ProjectionSegId;
                    d.Segment = deck.Segment;
                    d.MonthOffset = deck.MonthOffset;
                    d.DeckValue = deck.DeckValue;
                    d.Status = RecordStatus.Clean;
                    info.DeckProjectionList.AddFromRead(d);
                }
            }
            info.Status = RecordStatus.Clean;
            return info;
        }
    }
}
