/*
 * Records source-to-target id pairs for Corp.PurposeInvestment rows during a merge and answers
 * lookups in both directions through the IMatchKeys contract. Before a row is written,
 * TranslateForeignKeys replaces its InvestmentCatId with the target id held by the
 * CorpInvestmentCat match keys, which it obtains from the shared MergeCls. After an insert,
 * AfterInsert walks the source PurposeTangibles rows of the original id. It remaps their
 * PurposeModelId and depreciation ids through the CorpPurposeModel and ModelDepreciation match
 * keys and updates the matching target tangibles rows. Those other tables' pairs must already be
 * recorded for any remapping to succeed.
 */
#region Auto-Generated Class

#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;

#endregion // Using Directives

namespace PRIVARA.Merge
{
    public class CorpPurposeInvestmentMatchKeysClass : IMatchKeys<CorpPurposeInvestmentStruc>
    {
        #region Structures

        /// <summary>
        /// One matched pair: sourceKey is a PurposeInvestmentId from the source database and
        /// targetKey the PurposeInvestmentId it corresponds to in the target.
        /// </summary>
        private struct CorpPurposeInvestmentMatchKeys
        {
            #region Properties

            public int targetKey;
            public int sourceKey;

            #endregion // Properties
        }

        #endregion // Structures

        #region Members

        /// <summary>
        /// Set on MergeTargetIPhdAdo.WorkTable only while AfterInsert writes one tangibles row, so
        /// the caller must assign it beforehand.
        /// </summary>
        public DataTable PurposeTangiblesDT;

        /// <summary>
        /// Both DAL objects start null and are dereferenced in AfterInsert (the target through
        /// getByPk and setById, the source through getAll), so they must be assigned before the
        /// first insert is processed.
        /// </summary>
        public CorpPurposeTangiblesClass targetPurposeTangiblesTable = null;
        public CorpPurposeTangiblesClass sourcePurposeTangiblesTable = null;
        /// <summary>
        /// Cache of every source PurposeTangibles row, filled by the first AfterInsert call and
        /// reused by all later ones.
        /// </summary>
        private phdBaseListCl<CorpPurposeTangiblesStruc> sourcePurposeTangiblesList;

        #endregion // Members

        #region Class instance

        /// <summary>
        /// Pairs are kept in the order Add was called; lookups scan linearly and take the first
        /// hit, so with a repeated key the earliest pair wins.
        /// </summary>
        private List<CorpPurposeInvestmentMatchKeys> matchList = new List<CorpPurposeInvestmentMatchKeys>();

        private MergeCls _mergeCls;

        public CorpPurposeInvestmentMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        #endregion // Class instance

        #region Methods

        /// <summary>
        /// Returns the list itself rather than a copy, boxed as object.
        /// </summary>
        public object GetMatchList()
        {
            return (matchList);
        }
        /// <summary>
        /// This table has no DataTable export: the result is always false and dt is left untouched.
        /// </summary>
        public bool LoadToDataTable(ref DataTable dt)
        {
            return (false);
        }

        #endregion // Methods

        #region IMatchKeys

        /// <summary>
        /// crudAction is not consulted; every call appends a pair, even one already present.
        /// </summary>
        public void Add(CorpPurposeInvestmentStruc sourceStruc, CorpPurposeInvestmentStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            CorpPurposeInvestmentMatchKeys matchKey = new CorpPurposeInvestmentMatchKeys();
            matchKey.sourceKey = sourceStruc.PurposeInvestmentId;
            matchKey.targetKey = targetStruc.PurposeInvestmentId;
            matchList.Add(matchKey);
        }

        /// <summary>
        /// The out struc is a fresh instance with only PurposeInvestmentId set, so its other fields
        /// hold defaults. Example: after Add(source 12, target 40), a target id of 40 yields source
        /// 12 and true; an unpaired id yields false.
        /// </summary>
        public bool GetSourceKey(CorpPurposeInvestmentStruc targetStruc, out CorpPurposeInvestmentStruc sourceStruc)
        {
            sourceStruc = new CorpPurposeInvestmentStruc();

            // FindIndex gives -1 when nothing matches, which the range check below turns into
            // false.
            var idx = matchList.FindIndex(x => x.targetKey == targetStruc.PurposeInvestmentId);

            if ((idx >= 0) && (idx < matchList.Count))
            {
                sourceStruc.PurposeInvestmentId = matchList[idx].sourceKey;
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Same lookup keyed on the source id, the direction used when foreign keys on dependent
        /// rows are rewritten to target ids.
        /// </summary>
        public bool GetTargetKey(CorpPurposeInvestmentStruc sourceStruc, out CorpPurposeInvestmentStruc targetStruc)
        {
            targetStruc = new CorpPurposeInvestmentStruc();

            var idx = matchList.FindIndex(x => x.sourceKey == sourceStruc.PurposeInvestmentId);

            if ((idx >= 0) && (idx < matchList.Count))
            {
                targetStruc.PurposeInvestmentId = matchList[idx].targetKey;
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Resets the id to -1, flags the row for insert and never asks to skip it; AfterInsert
        /// later reads the target id from insertedStruc.
        /// </summary>
        public void SetInsertFields(ref CorpPurposeInvestmentStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            sourceStruc.PurposeInvestmentId = -1;
            sourceStruc.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// No unique constraint is checked: the answer is always false with an empty conflict text,
        /// and only the table name is filled in.
        /// </summary>
        public bool IsDatabaseUniqueConflict(CorpPurposeInvestmentStruc struc, out String tableFieldName, out String uniqueConflict)
        {
            tableFieldName = "Corp.PurposeInvestment";
            uniqueConflict = String.Empty;

            return (false);
        }
        /// <summary>
        /// Always reports success without touching struc or targetList; errorMsg carries only a
        /// table suffix.
        /// </summary>
        public bool MakeUnique(ref List<CorpPurposeInvestmentStruc> targetList, ref CorpPurposeInvestmentStruc struc, out String errorMsg, int targetListUpdateIdx = -1)
        {
            errorMsg = "in PurposeInvestment.";

            return (true);
        }

        /// <summary>
        /// Looks up the InvestmentCatId pairing in the CorpInvestmentCat match keys held by
        /// MergeCls; the cast assumes that registered object implements
        /// IMatchKeys&lt;CorpInvestmentCatStruc&gt;.
        /// </summary>
        public bool TranslateForeignKeys(ref CorpPurposeInvestmentStruc sourceStruc, out String errorMsg)
        {
            errorMsg = String.Empty;

            var targetStruc = new CorpInvestmentCatStruc();

            CorpInvestmentCatStruc sourceKeyInvestmentCatStruc = new CorpInvestmentCatStruc();
            sourceKeyInvestmentCatStruc.InvestmentCatId = sourceStruc.InvestmentCatId;

            // On failure sourceStruc is left unchanged and the error names the missing parent id,
            // so the row is not written with a source-side category id.
            if (((IMatchKeys<CorpInvestmentCatStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpInvestmentCat)).GetTargetKey(sourceKeyInvestmentCatStruc, out targetStruc) == false)
            {
                errorMsg = "InvestmentCatId (" + sourceStruc.InvestmentCatId.ToString() + ") in Corp.PurposeInvestment not found. No parent record.";
                return (false);
            }

            // Example: source InvestmentCatId 3 paired with target 17 becomes 17 on the struc
            // passed by ref.
            sourceStruc.InvestmentCatId = targetStruc.InvestmentCatId;
            return (true);
        }

        /// <summary>
        /// insertedStruc carries the id the target assigned and origStruc the source id; together
        /// they tie the source tangibles rows to the new target investment.
        /// </summary>
        public bool AfterInsert(ref CorpPurposeInvestmentStruc insertedStruc, CorpPurposeInvestmentStruc origStruc)
        {
            int targetPurposeInvestmentId = insertedStruc.PurposeInvestmentId;
            int sourcePurposeInvestmentId = origStruc.PurposeInvestmentId;

            CorpPurposeTangiblesStruc struc = new CorpPurposeTangiblesStruc();
            CorpPurposeTangiblesStruc sourcePurposeTangiblesStruc = new CorpPurposeTangiblesStruc();
            phdBaseListCl<CorpPurposeTangiblesStruc> targetPurposeTangiblekDALList;

            ModelDepreciationStruc modelDepreciationStruc = new ModelDepreciationStruc();
            ModelDepreciationStruc targetModelDepreciationStruc = new ModelDepreciationStruc();

            CorpPurposeModelStruc sourcePurposeModelStruc = new CorpPurposeModelStruc();
            CorpPurposeModelStruc targetPurposeModelStruc = new CorpPurposeModelStruc();

            // Loaded only once per instance; later inserts filter the same cached list.
            if (sourcePurposeTangiblesList == null)
            {
                sourcePurposeTangiblesList = sourcePurposeTangiblesTable.getAll();
            }

            IMatchKeys<ModelDepreciationStruc> iModelDepreciationMatchKeys = (IMatchKeys<ModelDepreciationStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.ModelDepreciation);
            IMatchKeys<CorpPurposeModelStruc> iCorpPurposeMatchKeys = (IMatchKeys<CorpPurposeModelStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpPurposeModel);

            // Only tangibles belonging to the source investment just inserted are processed.
            List<CorpPurposeTangiblesStruc> sourcePurposeTangiblesFounList = sourcePurposeTangiblesList.FindAll(x => x.PurposeInvestmentId == sourcePurposeInvestmentId);

            // If there are no tangibles, or either dependent match-key object is missing, the pass
            // ends with nothing updated.
            if ((sourcePurposeTangiblesList == null) || (iModelDepreciationMatchKeys == null) || (iCorpPurposeMatchKeys == null) || (sourcePurposeTangiblesFounList == null) || (sourcePurposeTangiblesFounList.Count <= 0))
            {
                return false;
            }
            for (int i = 0; i < sourcePurposeTangiblesFounList.Count; i++)
            {
                sourcePurposeTangiblesStruc = sourcePurposeTangiblesFounList[i];

                sourcePurposeModelStruc.PurposeModelId = sourcePurposeTangiblesStruc.PurposeModelId;

                // A tangibles row whose PurposeModelId has no target pairing is skipped entirely.
                if (iCorpPurposeMatchKeys.GetTargetKey(sourcePurposeModelStruc, out targetPurposeModelStruc))
                {
                    sourcePurposeTangiblesStruc.PurposeModelId = targetPurposeModelStruc.PurposeModelId;

                    // Depreciation ids of 0 or below are treated as absent and kept as they are; a
                    // positive id with no target pairing skips the whole row via continue.
                    if (sourcePurposeTangiblesStruc.TangModelDepreciationId > 0)
                    {
                        modelDepreciationStruc.ModelsDepreciationId = sourcePurposeTangiblesStruc.TangModelDepreciationId;
                        if (iModelDepreciationMatchKeys.GetTargetKey(modelDepreciationStruc, out targetModelDepreciationStruc) == false)
                            continue;

                        sourcePurposeTangiblesStruc.TangModelDepreciationId = targetModelDepreciationStruc.ModelsDepreciationId;
                    }
                    if (sourcePurposeTangiblesStruc.InTangModelDepreciationId > 0)
                    {
                        modelDepreciationStruc.ModelsDepreciationId = sourcePurposeTangiblesStruc.InTangModelDepreciationId;
                        if (iModelDepreciationMatchKeys.GetTargetKey(modelDepreciationStruc, out targetModelDepreciationStruc) == false)
                            continue;

                        sourcePurposeTangiblesStruc.InTangModelDepreciationId = targetModelDepreciationStruc.ModelsDepreciationId;
                    }
                    // The target row is found by primary key (new investment id plus remapped
                    // model id); if none exists, nothing is inserted here.
                    struc.PurposeInvestmentId = targetPurposeInvestmentId;
                    struc.PurposeModelId = sourcePurposeTangiblesStruc.PurposeModelId;
                    targetPurposeTangiblekDALList = targetPurposeTangiblesTable.getByPk(struc);
                    if (targetPurposeTangiblekDALList.Count >= 1)
                    {
                        // The existing row starts as Clean and becomes Change only when a
                        // depreciation id differs, so unchanged rows cause no write.
                        struc = targetPurposeTangiblekDALList[0];

                        struc.Status = RecordStatus.Clean;

                        if (struc.TangModelDepreciationId != sourcePurposeTangiblesStruc.TangModelDepreciationId)
                        {
                            struc.TangModelDepreciationId = sourcePurposeTangiblesStruc.TangModelDepreciationId;
                            struc.Status = RecordStatus.Change;
                        }

                        if (struc.InTangModelDepreciationId != sourcePurposeTangiblesStruc.InTangModelDepreciationId)
                        {
                            struc.InTangModelDepreciationId = sourcePurposeTangiblesStruc.InTangModelDepreciationId;
                            struc.Status = RecordStatus.Change;
                        }

                        if (struc.Status == RecordStatus.Change)
                        {
                            // setById writes through MergeTargetIPhdAdo, which points at
                            // PurposeTangiblesDT for this one call and is then restored, so later
                            // operations keep their own work table.
                            var savedWorktable = _mergeCls.MergeTargetIPhdAdo.WorkTable;

                            _mergeCls.MergeTargetIPhdAdo.WorkTable = PurposeTangiblesDT; 

                            targetPurposeTangiblesTable.setById(struc);

                            _mergeCls.MergeTargetIPhdAdo.WorkTable = savedWorktable;
                        }
                    }

                }
            }
            // Both exits return false, so the result never signals whether any tangibles row
            // changed.
            return false;
        }
        #endregion IMatchKeys

    }
}

#endregion // Auto-Generated Class
