/*
 * Builds the merge object for the CorpConvertUnitProduct table and supplies its key mapping.
 * Instance registers a new match-keys object with the parent under
 * MergeTableEnum.CorpConvertUnitProduct. It opens the source and target tables and wraps them,
 * with the comparer, in MergeCorporateTableCls. The match-keys class records source and target
 * CorpConvertUnitProductId pairs. TranslateForeignKeys rewrites each row's ConvertUnitId and
 * ProductId to target ids. It uses the CorpConvertUnit and CorpProduct match-keys objects fetched
 * from the parent at construction. The CorpConvertUnit lookup uses the same enum value under which
 * MergeCorpConvertUnitCls.Instance registers its own match keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    public static class MergeCorpConvertUnitProductCls
    {
        public static MergeCorporateTableCls<CorpConvertUnitProductStruc> Instance(MergeCls parentMergeCls, string sourceDalLabel, string targetDalLabel)
        {
            // The constructor fetches the parent match keys immediately, so they are read at this
            // moment rather than on each translation.
            CorpConvertUnitProductMatchKeysClass iMatchKeysClIn = new CorpConvertUnitProductMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.CorpConvertUnitProduct, iMatchKeysClIn);

            // The source table always gets a fresh instance bound to the source DAL label.
            IGetAll<CorpConvertUnitProductStruc> iSourceBaseTbl = CorpConvertUnitProductClass.CorpConvertUnitProductClassNewInstance(sourceDalLabel);
            IGetAll<CorpConvertUnitProductStruc> iBaseTbl = null;
            // The default DAL uses the shared singleton. Any other label gets a new instance whose
            // work table is copied onto the parent's MergeTargetIPhdAdo, and that parent object
            // then becomes the instance's PhdAdoClass.
            if (targetDalLabel == phdSqlDalCl.DefaultDal)
            {
                iBaseTbl = CorpConvertUnitProductClass.CorpConvertUnitProductClassInstance;
            }
            else
            {
                CorpConvertUnitProductClass pAdoCorpConvertUnitProductClass = CorpConvertUnitProductClass.CorpConvertUnitProductClassNewInstance(targetDalLabel);
                // The WorkTable must be read here, before the next line replaces the PhdAdoClass
                // it comes from.
                parentMergeCls.MergeTargetIPhdAdo.WorkTable = pAdoCorpConvertUnitProductClass.PhdAdoClass.WorkTable;
                pAdoCorpConvertUnitProductClass.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                iBaseTbl = pAdoCorpConvertUnitProductClass;
            }

            MergeCorporateTableCls<CorpConvertUnitProductStruc> iMergeDatabaseCls = new MergeCorporateTableCls<CorpConvertUnitProductStruc>(parentMergeCls,
                iSourceBaseTbl, iBaseTbl, new CorpConvertUnitProductMergeComparer()
                , iMatchKeysClIn);

            return iMergeDatabaseCls;
        }
    }

    public class CorpConvertUnitProductMatchKeysClass : IMatchKeys<CorpConvertUnitProductStruc>
    {
        private MergeCls _mergeCls;
        /// <summary>
        /// Parent match-keys objects used by TranslateForeignKeys. The first one maps ConvertUnitId
        /// through the pairs recorded by CorpConvertUnitMatchKeysClass.
        /// </summary>
        private IMatchKeys<CorpConvertUnitStruc> _iMatchKeysCorpConvertUnit;
        private IMatchKeys<CorpProductStruc> _iMatchKeysCorpProduct;
        /// <summary>
        /// Scratch structs reused per translation: each pre struct carries a source id into a
        /// lookup, and each post struct receives the target id.
        /// </summary>
        private CorpConvertUnitStruc preCorpConvertUnitStruc;
        private CorpConvertUnitStruc postCorpConvertUnitStruc;
        private CorpProductStruc preCorpProductStruc;
        private CorpProductStruc postCorpProductStruc;


        public object GetMatchList()
        {
            return matchList;
        }

        /// <summary>
        /// Only the ids are kept; lookups use CorpConvertUnitProductId alone.
        /// </summary>
        private struct CorpConvertUnitProductMatchKeys
        {
            public int targetKey;
            public int sourceKey;
        }
        private List<CorpConvertUnitProductMatchKeys> matchList = new List<CorpConvertUnitProductMatchKeys>();

        public CorpConvertUnitProductMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
            _iMatchKeysCorpConvertUnit = (IMatchKeys<CorpConvertUnitStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpConvertUnit);
            _iMatchKeysCorpProduct = (IMatchKeys<CorpProductStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpProduct);
        }

        public bool LoadToDataTable(ref System.Data.DataTable dt)
        {
            return false;
        }

        /// <summary>
        /// crudAction is ignored, and pairs are appended without a duplicate check.
        /// </summary>
        public void Add(CorpConvertUnitProductStruc sourceStruc, CorpConvertUnitProductStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            CorpConvertUnitProductMatchKeys iMergeDbKeys;

            iMergeDbKeys.sourceKey = sourceStruc.CorpConvertUnitProductId;
            iMergeDbKeys.targetKey = targetStruc.CorpConvertUnitProductId;

            matchList.Add(iMergeDbKeys);
        }

        /// <summary>
        /// Returns the first pair whose target id matches; on a miss it returns false with a
        /// default struct.
        /// </summary>
        public bool GetSourceKey(CorpConvertUnitProductStruc targetStruc, out CorpConvertUnitProductStruc sourceStruc)
        {
            sourceStruc = new CorpConvertUnitProductStruc();

            int i = matchList.FindIndex(x => x.targetKey == targetStruc.CorpConvertUnitProductId);

            if (i >= 0 && i < matchList.Count)
            {
                sourceStruc.CorpConvertUnitProductId = matchList[i].sourceKey;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror of GetSourceKey, searching by source id and filling only
        /// CorpConvertUnitProductId.
        /// </summary>
        public bool GetTargetKey(CorpConvertUnitProductStruc sourceStruc, out CorpConvertUnitProductStruc targetStruc)
        {
            targetStruc = new CorpConvertUnitProductStruc();

            int i = matchList.FindIndex(x => x.sourceKey == sourceStruc.CorpConvertUnitProductId);

            if (i >= 0 && i < matchList.Count)
            {
                targetStruc.CorpConvertUnitProductId = matchList[i].targetKey;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the row as new with id -1 and never asks for the insert to be skipped.
        /// </summary>
        public void SetInsertFields(ref CorpConvertUnitProductStruc struc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            struc.Status = RecordStatus.Insert;
            struc.CorpConvertUnitProductId = -1;
        }

        /// <summary>
        /// Never reports a conflict.
        /// </summary>
        public bool IsDatabaseUniqueConflict(CorpConvertUnitProductStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            tableFieldName = string.Empty;
            uniqueConflict = string.Empty;
            return false;
        }

        /// <summary>
        /// No uniqueness rule applies to this table, so this always returns true and leaves the row
        /// unchanged.
        /// </summary>
        public bool MakeUnique(ref List<CorpConvertUnitProductStruc> targetList, ref CorpConvertUnitProductStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
        {
            errorMsg = string.Empty;

            return true;
        }

        /// <summary>
        /// Both the convert unit and the product must already be mapped. The row is written only
        /// after both lookups succeed, so a failure leaves it unchanged. For example, ConvertUnitId
        /// 4 mapped to 11 and ProductId 20 mapped to 25 give 11 and 25.
        /// </summary>
        public bool TranslateForeignKeys(ref CorpConvertUnitProductStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;

            preCorpConvertUnitStruc.ConvertUnitId = sourceStruc.ConvertUnitId;
            preCorpProductStruc.CorpProductId = sourceStruc.ProductId;

            if (_iMatchKeysCorpConvertUnit.GetTargetKey(preCorpConvertUnitStruc, out postCorpConvertUnitStruc) == false)
            {
                // The convert-unit lookup runs first, so when both parents are missing only this
                // message is returned.
                errorMsg = "ConvertUnitId (" + sourceStruc.ConvertUnitId.ToString() + ") in CorpConvertUnitProduct not found.  No parent record.";
                return false;
            }

            if (_iMatchKeysCorpProduct.GetTargetKey(preCorpProductStruc, out postCorpProductStruc) == false)
            {
                // A missing product stops translation with a message naming the source ProductId.
                errorMsg = "ProductId (" + sourceStruc.ProductId.ToString() + ") in CorpConvertUnitProduct not found. No parent CorpUnit record.";
                return false;
            }

            sourceStruc.ConvertUnitId = postCorpConvertUnitStruc.ConvertUnitId;
            sourceStruc.ProductId = postCorpProductStruc.CorpProductId;

            return true;
        }

        public bool AfterInsert(ref CorpConvertUnitProductStruc insertedStruc, CorpConvertUnitProductStruc origStruc)
        {
            return false;
        }
    }

    /// <summary>
    /// Compares every row as equal to any string, updates nothing, and reports 60 as the maximum
    /// length.
    /// </summary>
    public class CorpConvertUnitProductAbbrCompareStrucString : ICompareStrucString<CorpConvertUnitProductStruc>
    {
        int ICompareStrucString<CorpConvertUnitProductStruc>.CompareStrucString(CorpConvertUnitProductStruc x, string y)
        {
            return 0;
        }

        public int MaxStringLength()
        {
            return 60;
        }

        void ICompareStrucString<CorpConvertUnitProductStruc>.UpdateStruc(ref CorpConvertUnitProductStruc x, string newStr)
        {
        }
    }

    /// <summary>
    /// Orders rows by ConvertUnitId, then by ProductId. For example, (4, 20) against (4, 25) gives
    /// -1, and (5, 1) against (4, 25) gives 1.
    /// </summary>
    public class CorpConvertUnitProductMergeComparer : IComparer<CorpConvertUnitProductStruc>
    {
        int IComparer<CorpConvertUnitProductStruc>.Compare(CorpConvertUnitProductStruc sourceStruc, CorpConvertUnitProductStruc targetStruc)
        {
            if (sourceStruc.ConvertUnitId > targetStruc.ConvertUnitId)
            {
                return 1;
            }
            else if (sourceStruc.ConvertUnitId < targetStruc.ConvertUnitId)
            {
                return -1;
            }
            else
            {   //Equal
            }

            // Reached only when the ConvertUnitId values are equal.
            if (sourceStruc.ProductId > targetStruc.ProductId)
            {
                return 1;
            }
            else if (sourceStruc.ProductId < targetStruc.ProductId)
            {
                return -1;
            }
            else
            {   //Equal
            }

            // Both keys are equal, so the rows compare as the same.
            return 0;
        }
    }
}
