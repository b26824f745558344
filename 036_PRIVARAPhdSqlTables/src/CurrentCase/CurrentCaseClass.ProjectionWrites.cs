using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public partial class CurrentCaseClass
    {
        #region write Projections

        /// <summary>
        /// Saves the case projections: removed and deleted qualifiers are deleted, new ones
        /// inserted, changed ones (or all, when the precedence flag changed) updated; then each
        /// qualifier's product projections and their model projections are written.
        /// </summary>
        internal void writeCaseProjections()
        {
            if (caseProjections == null) return;

            if (clearProjectionsPrimary)
            {
                clearProjections();
                clearProjectionsPrimary = false;
            }
            for (int k = caseProjections.DeletedList.Count - 1; k >= 0; k--)
            {
                CaseProjectionQualifierStruc deleted = caseProjections.DeletedList[k];
                deleteProjectionQualifer(ref deleted);
            }
            caseProjections.DeletedList.Clear();

            for (int i = caseProjections.Count - 1; i >= 0; i--)
            {
                CaseProjectionQualifierStruc struc = caseProjections[i];
                if (struc.Status == RecordStatus.Clean && ProjectionHasPrecedence != originalPrecedenceValue)
                    struc.Status = RecordStatus.Change;
                switch (struc.Status)
                {
                    case RecordStatus.Delete:
                        deleteProjectionQualifer(ref struc);
                        caseProjections.RemoveAt(i);
                        continue;
                    case RecordStatus.Insert:
                        insertProjectionQualifer(ref struc);
                        TableIdCl.ProjectionsUpdated = true;
                        break;
                    case RecordStatus.Change:
                        updateProjectionQualifer(ref struc);
                        TableIdCl.ProjectionsUpdated = true;
                        break;
                }
                writeCaseProductProjection(ref struc, ProjectionUpdateHasData);
                struc.Status = RecordStatus.Clean;
                caseProjections[i] = struc;
            }
            caseProjections.DeletedList.Clear();
            originalPrecedenceValue = ProjectionHasPrecedence;
            projectionsWereCopied = false;
        }

        /// <summary>
        /// Inserts a model projection, links it to its product projection and inserts all of its
        /// segments with their schedules and deck values.
        /// </summary>
        private void insertModelProjection(ref ModelProjectionStruc mpStruc, ref CaseProductProjectionStruc cppStruc, bool updateHasData)
        {
            mpStruc = ModelProjectionClass.ModelProjectionClassInstance.insertRow(mpStruc, phdAdo);
            writeModelProjectionLink(cppStruc.CaseProductProjectionId, mpStruc.ModelProjectionId, RecordStatus.Insert);
            writeProjSegments(ref mpStruc, true);
        }

        /// <summary>
        /// Updates a model projection row, then its segments when any of them changed.
        /// </summary>
        private void updateModelProjection(ref ModelProjectionStruc mpStruc, ref CaseProductProjectionStruc cppStruc, bool updateHasData)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("InCumXProductId", mpStruc.CumXProductId);
            phdAdo.AddInputParameter("InIsPublished", mpStruc.IsPublished);
            phdAdo.AddInputParameter("InLabel", mpStruc.Label);
            phdAdo.AddInputParameter("InStartDate", mpStruc.StartDate.LinkDate);
            phdAdo.AddInputParameter("InBeginCum", mpStruc.BeginCum);
            phdAdo.AddInputParameter("InModelProjectionId", mpStruc.ModelProjectionId);
            phdAdo.ExecuteNonQuery("update Model.Projection set cumXProductId = @InCumXProductId, isPublished = @InIsPublished, " +
                "label = @InLabel, startDate = @InStartDate, beginCum = @InBeginCum where (modelProjectionId = @InModelProjectionId)");
            if (mpStruc.ProjSegmentList != null && mpStruc.ProjSegmentList.ListDirty)
                writeProjSegments(ref mpStruc, false);
        }

        /// <summary>
        /// Writes the segments of a model projection whose segment list changed.
        /// </summary>
        private void updateProjSegment(ref ModelProjectionStruc mpStruc, bool insertAll, ref CaseProductProjectionStruc cppStruc, bool updateHasData)
        {
            writeProjSegments(ref mpStruc, insertAll);
        }

        /// <summary>
        /// Deletes the product projection's removed model projections and those marked deleted:
        /// the link to the product projection always, the projection itself with its segments
        /// only when it is not a published (corporate) one.
        /// </summary>
        private void deleteModelProjection(ref CaseProductProjectionStruc cppStruc)
        {
            phdBaseListCl<ModelProjectionStruc> list = cppStruc.modelProjections;
            for (int i = 0; i < list.DeletedList.Count; i++)
                deleteOneModelProjection(cppStruc.CaseProductProjectionId, list.DeletedList[i]);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Status == RecordStatus.Delete)
                    deleteOneModelProjection(cppStruc.CaseProductProjectionId, list[i]);
            }
        }

        private void deleteOneModelProjection(int caseProductProjectionId, ModelProjectionStruc mpStruc)
        {
            if (mpStruc.ModelProjectionId <= 0) return;
            writeModelProjectionLink(caseProductProjectionId, mpStruc.ModelProjectionId, RecordStatus.Delete);
            if (mpStruc.IsPublished) return;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("InModelProjectionId", mpStruc.ModelProjectionId);
            phdAdo.ExecuteNonQuery("delete mps from Model.ProjSchedSegment mps inner join Model.ProjSegment ps on ps.modelProjSegmentId = mps.modelProjSegmentId where (ps.modelProjectionId = @InModelProjectionId); " +
                "delete mpd from Model.ProjDeckSegment mpd inner join Model.ProjSegment ps on ps.modelProjSegmentId = mpd.modelProjSegmentId where (ps.modelProjectionId = @InModelProjectionId); " +
                "delete from Model.ProjSegment where (modelProjectionId = @InModelProjectionId); " +
                "delete from Model.Projection where (modelProjectionId = @InModelProjectionId)");
            TableIdCl.ProjectionsUpdated = true;
        }

        private void writeModelProjectionLink(int caseProductProjectionId, int modelProjectionId, RecordStatus status)
        {
            MML_CaseProdModelLinkStruc link = new MML_CaseProdModelLinkStruc();
            link.CaseProductProjectionId = caseProductProjectionId;
            link.ModelProjectionId = modelProjectionId;
            link.Status = status;
            MML_CaseProdModelLinkClass.MML_CaseProdModelLinkClassInstance.setById(phdAdo, link);
        }

        /// <summary>
        /// Deletes removed segments, then inserts new ones (all, when insertAll) and updates
        /// changed ones, each followed by its schedule and deck rows.
        /// </summary>
        private void writeProjSegments(ref ModelProjectionStruc mpStruc, bool insertAll)
        {
            phdBaseListCl<ModelProjSegmentStruc> segs = mpStruc.ProjSegmentList;
            if (segs == null) return;
            if (!insertAll)
            {
                for (int k = 0; k < segs.DeletedList.Count; k++)
                    deleteProjSegment(segs.DeletedList[k].ModelProjSegmentId);
            }
            segs.DeletedList.Clear();
            for (int i = segs.Count - 1; i >= 0; i--)
            {
                ModelProjSegmentStruc seg = segs[i];
                if (seg.Status == RecordStatus.Delete)
                {
                    if (!insertAll) deleteProjSegment(seg.ModelProjSegmentId);
                    segs.RemoveAt(i);
                    continue;
                }
                seg.ModelProjectionId = mpStruc.ModelProjectionId;
                if (insertAll || seg.Status == RecordStatus.Insert || seg.ModelProjSegmentId <= 0)
                {
                    seg = ModelProjSegmentClass.ModelProjSegmentClassInstance.insertRow(seg, phdAdo);
                    writeSchedSegments(ref seg, true);
                    writeDeckSegments(ref seg, true);
                }
                else
                {
                    if (seg.Status == RecordStatus.Change)
                        updateProjSegmentRow(seg);
                    writeSchedSegments(ref seg, false);
                    writeDeckSegments(ref seg, false);
                }
                seg.Status = RecordStatus.Clean;
                segs[i] = seg;
            }
            segs.DeletedList.Clear();
            segs.ListDirty = false;
            TableIdCl.ProjectionsUpdated = true;
        }

        private void updateProjSegmentRow(ModelProjSegmentStruc seg)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("InModelProjectionId", seg.ModelProjectionId);
            phdAdo.AddInputParameter<Int32>("InSegment", seg.Segment);
            phdAdo.AddInputParameter<Int32>("InProjectionType", seg.ProjectionType);
            phdAdo.AddInputParameter<Int64>("InSegmentLength", seg.SegmentLength);
            phdAdo.AddInputParameter<Double>("InQi", seg.Qi);
            phdAdo.AddInputParameter<Double>("InQf", seg.Qf);
            phdAdo.AddInputParameter<Double>("InDecline", seg.Decline);
            phdAdo.AddInputParameter<Double>("InBFactor", seg.BFactor);
            phdAdo.AddInputParameter<Double>("InSegmentCum", seg.SegmentCum);
            phdAdo.AddInputParameter<Double>("InDMin", seg.DMin);
            phdAdo.AddInputParameter<Int32>("InSolveFor", seg.SolveFor);
            phdAdo.AddInputParameter<Int32>("InModelProjSegmentId", seg.ModelProjSegmentId);
            phdAdo.ExecuteNonQuery("update Model.ProjSegment set modelProjectionId = @InModelProjectionId, segment = @InSegment, " +
                "projectionType = @InProjectionType, segmentLength = @InSegmentLength, qi = @InQi, qf = @InQf, decline = @InDecline, " +
                "bFactor = @InBFactor, segmentCum = @InSegmentCum, dMin = @InDMin, solveFor = @InSolveFor " +
                "where (modelProjSegmentId = @InModelProjSegmentId)");
        }

        private void deleteProjSegment(int modelProjSegmentId)
        {
            if (modelProjSegmentId <= 0) return;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("InModelProjSegmentId", modelProjSegmentId);
            phdAdo.ExecuteNonQuery("delete from Model.ProjSchedSegment where (modelProjSegmentId = @InModelProjSegmentId); " +
                "delete from Model.ProjDeckSegment where (modelProjSegmentId = @InModelProjSegmentId); " +
                "delete from Model.ProjSegment where (modelProjSegmentId = @InModelProjSegmentId)");
        }

        private void writeSchedSegments(ref ModelProjSegmentStruc seg, bool insertAll)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> list = seg.ModelProjSchedSegmentList;
            if (list == null) return;
            for (int k = 0; k < list.DeletedList.Count && !insertAll; k++)
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("InModelProjSchedSegmentId", list.DeletedList[k].ModelProjSchedSegmentId);
                phdAdo.ExecuteNonQuery("delete from Model.ProjSchedSegment where (modelProjSchedSegmentId = @InModelProjSchedSegmentId)");
            }
            list.DeletedList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                ModelProjSchedSegmentStruc sched = list[i];
                sched.ModelProjSegmentId = seg.ModelProjSegmentId;
                if (insertAll || sched.Status == RecordStatus.Insert || sched.ModelProjSchedSegmentId <= 0)
                {
                    sched = ModelProjSchedSegmentClass.ModelProjSchedSegmentClassInstance.insertRow(sched, phdAdo);
                }
                else if (sched.Status != RecordStatus.Clean)
                {
                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter("InModelProjSegmentId", sched.ModelProjSegmentId);
                    phdAdo.AddInputParameter("InMonthOffset", sched.MonthOffset);
                    phdAdo.AddInputParameter("InProductValue", sched.ProductValue);
                    phdAdo.AddInputParameter("InModelProjSchedSegmentId", sched.ModelProjSchedSegmentId);
                    phdAdo.ExecuteNonQuery("update Model.ProjSchedSegment set modelProjSegmentId = @InModelProjSegmentId, " +
                        "monthOffset = @InMonthOffset, ProductValue = @InProductValue where (modelProjSchedSegmentId = @InModelProjSchedSegmentId)");
                }
                sched.Status = RecordStatus.Clean;
                list[i] = sched;
            }
        }

        /// <summary>
        /// Deck values of a deck segment, one row per sequence (Model.ProjDeckSegment, the columns
        /// the forecast product read names).
        /// </summary>
        private void writeDeckSegments(ref ModelProjSegmentStruc seg, bool insertAll)
        {
            phdBaseListCl<GraphSegmentDeckStruc> list = seg.DeckProjectionList;
            if (list == null) return;
            for (int k = 0; k < list.DeletedList.Count && !insertAll; k++)
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("InModelProjDeckSegmentId", list.DeletedList[k].DeckSegId);
                phdAdo.ExecuteNonQuery("delete from Model.ProjDeckSegment where (modelProjDeckSegmentId = @InModelProjDeckSegmentId)");
            }
            list.DeletedList.Clear();
            foreach (GraphSegmentDeckStruc deck in list)
            {
                deck.ProjectionSegId = seg.ModelProjSegmentId;
                bool insert = insertAll || deck.Status == RecordStatus.Insert || deck.DeckSegId <= 0;
                if (!insert && deck.Status == RecordStatus.Clean) continue;
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("InModelProjSegmentId", deck.ProjectionSegId);
                phdAdo.AddInputParameter("InSequence", deck.Segment);
                phdAdo.AddInputParameter("InMonthOffset", deck.MonthOffset);
                phdAdo.AddInputParameter("InProductValue", deck.DeckValue);
                if (insert)
                {
                    deck.DeckSegId = phdAdo.ExecuterScalar<int>("insert into Model.ProjDeckSegment (modelProjSegmentId, sequence, monthOffset, productValue) " +
                        "values (@InModelProjSegmentId, @InSequence, @InMonthOffset, @InProductValue); select cast(scope_identity() as int);");
                }
                else
                {
                    phdAdo.AddInputParameter("InModelProjDeckSegmentId", deck.DeckSegId);
                    phdAdo.ExecuteNonQuery("update Model.ProjDeckSegment set modelProjSegmentId = @InModelProjSegmentId, sequence = @InSequence, " +
                        "monthOffset = @InMonthOffset, productValue = @InProductValue where (modelProjDeckSegmentId = @InModelProjDeckSegmentId)");
                }
                deck.Status = RecordStatus.Clean;
            }
        }

        #endregion write Projections
    }
}
