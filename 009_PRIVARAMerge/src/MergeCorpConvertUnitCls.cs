/*
 * Builds the merge object for the CorpConvertUnit table and supplies its key mapping. Instance
 * registers a new match-keys object with the parent under MergeTableEnum.CorpConvertUnit. It then
 * opens the source and target tables and wraps them, with the comparer, in MergeCorporateTableCls.
 * The match-keys class records source and target ConvertUnitId pairs. Its TranslateForeignKeys
 * rewrites a row's CorpConvertBaseId and ToUnit to target ids. It does this through the
 * CorpConvertBase and CorpUnit match-keys objects, which it fetches from the parent once, at
 * construction.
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
    public static class MergeCorpConvertUnitCls
    {
        public static MergeCorporateTableCls<CorpConvertUnitStruc> Instance(MergeCls parentMergeCls, string sourceDalLabel, string targetDalLabel)
        {
            // Registration happens before the tables are built, so the parent can hand this object
            // to other match-keys classes that look it up by CorpConvertUnit.
            CorpConvertUnitMatchKeysClass iMatchKeysClIn = new CorpConvertUnitMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.CorpConvertUnit, iMatchKeysClIn);

            // The source table always gets a fresh instance bound to the source DAL label.
            IGetAll<CorpConvertUnitStruc> iSourceBaseTbl = CorpConvertUnitClass.CorpConvertUnitClassNewInstance(sourceDalLabel);
            IGetAll<CorpConvertUnitStruc> iBaseTbl = null;
            // The default DAL uses the shared singleton table object. Any other label gets a new
            // instance whose work table is moved onto the parent's MergeTargetIPhdAdo, and that
            // parent object then replaces the instance's own PhdAdoClass.
            if (targetDalLabel == phdSqlDalCl.DefaultDal)
            {
                iBaseTbl = CorpConvertUnitClass.CorpConvertUnitClassInstance;
            }
            else
            {
                CorpConvertUnitClass pAdoCorpConvertUnitClass = CorpConvertUnitClass.CorpConvertUnitClassNewInstance(targetDalLabel);
                // This must precede the next line, because the WorkTable is read from the
                // instance's own PhdAdoClass before that object is replaced.
                parentMergeCls.MergeTargetIPhdAdo.WorkTable = pAdoCorpConvertUnitClass.PhdAdoClass.WorkTable;
                pAdoCorpConvertUnitClass.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                iBaseTbl = pAdoCorpConvertUnitClass;
            }

            MergeCorporateTableCls<CorpConvertUnitStruc> iMergeDatabaseCls = new MergeCorporateTableCls<CorpConvertUnitStruc>(parentMergeCls,
                iSourceBaseTbl, iBaseTbl, new CorpConvertUnitMergeComparer(), iMatchKeysClIn);

            return iMergeDatabaseCls;
        }
    }

    public class CorpConvertUnitMatchKeysClass : IMatchKeys<CorpConvertUnitStruc>
    {
        private MergeCls _mergeCls;
        /// <summary>
        /// Parent match-keys objects used by TranslateForeignKeys, taken once in the constructor.
        /// </summary>
        private IMatchKeys<CorpConvertBaseStruc> _iMatchKeysCorpConvertBase;
        private IMatchKeys<CorpUnitStruc> _iMatchKeysCorpUnit;
        /// <summary>
        /// Scratch structs reused on every translation: each pre struct carries a source parent id
        /// into a lookup, and each post struct receives the target id.
        /// </summary>
        private CorpConvertBaseStruc preCorpConvertBaseStruc;
        private CorpConvertBaseStruc postCorpConvertBaseStruc;
        private CorpUnitStruc preCorpUnitStruc;
        private CorpUnitStruc postCorpUnitStruc;

        public object GetMatchList()
        {
            return matchList;
        }

        /// <summary>
        /// Only the ids are kept, since lookups here are by ConvertUnitId alone.
        /// </summary>
        private struct CorpConvertUnitMatchKeys
        {
            public int targetKey;
            public int sourceKey;
        }
        private List<CorpConvertUnitMatchKeys> matchList = new List<CorpConvertUnitMatchKeys>();

        public CorpConvertUnitMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
            _iMatchKeysCorpConvertBase = (IMatchKeys<CorpConvertBaseStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpConvertBase);
            _iMatchKeysCorpUnit = (IMatchKeys<CorpUnitStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpUnit);
        }

        public bool LoadToDataTable(ref System.Data.DataTable dt)
        {
            return false;
        }

        /// <summary>
        /// crudAction is ignored, and duplicates are not checked.
        /// </summary>
        public void Add(CorpConvertUnitStruc sourceStruc, CorpConvertUnitStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            CorpConvertUnitMatchKeys iMergeDbKeys;

            iMergeDbKeys.sourceKey = sourceStruc.ConvertUnitId;
            iMergeDbKeys.targetKey = targetStruc.ConvertUnitId;

            matchList.Add(iMergeDbKeys);
        }

        /// <summary>
        /// Returns the first pair whose target id matches; on a miss it returns false with a
        /// default struct.
        /// </summary>
        public bool GetSourceKey(CorpConvertUnitStruc targetStruc, out CorpConvertUnitStruc sourceStruc)
        {
            sourceStruc = new CorpConvertUnitStruc();

            int i = matchList.FindIndex(x => x.targetKey == targetStruc.ConvertUnitId);

            if (i >= 0 && i < matchList.Count)
            {
                sourceStruc.ConvertUnitId = matchList[i].sourceKey;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror of GetSourceKey, searching by source id and filling only ConvertUnitId.
        /// </summary>
        public bool GetTargetKey(CorpConvertUnitStruc sourceStruc, out CorpConvertUnitStruc targetStruc)
        {
            targetStruc = new CorpConvertUnitStruc();

            int i = matchList.FindIndex(x => x.sourceKey == sourceStruc.ConvertUnitId);

            if (i >= 0 && i < matchList.Count)
            {
                targetStruc.ConvertUnitId = matchList[i].targetKey;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the row as new with id -1 and never asks for the insert to be skipped.
        /// </summary>
        public void SetInsertFields(ref CorpConvertUnitStruc struc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            struc.Status = RecordStatus.Insert;
            struc.ConvertUnitId = -1;
        }

        /// <summary>
        /// Never reports a conflict.
        /// </summary>
        public bool IsDatabaseUniqueConflict(CorpConvertUnitStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            tableFieldName = string.Empty;
            uniqueConflict = string.Empty;
            return false;
        }

        /// <summary>
        /// No uniqueness rule applies to this table, so this always succeeds and leaves the row
        /// unchanged.
        /// </summary>
        public bool MakeUnique(ref List<CorpConvertUnitStruc> targetList, ref CorpConvertUnitStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
        {
            errorMsg = string.Empty;

            return true;
        }

        /// <summary>
        /// Both parents must already be mapped. Because the row is only written after both lookups
        /// succeed, a failure leaves sourceStruc untouched. For example, base 12 mapped to 30 and
        /// ToUnit 5 mapped to 8 turn the row into 30 and 8.
        /// </summary>
        public bool TranslateForeignKeys(ref CorpConvertUnitStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;

            preCorpConvertBaseStruc.CorpConvertBaseId = sourceStruc.CorpConvertBaseId;
            preCorpUnitStruc.CorpUnitId = sourceStruc.ToUnit;

            if (_iMatchKeysCorpConvertBase.GetTargetKey(preCorpConvertBaseStruc, out postCorpConvertBaseStruc) == false)
            {
                // A failed parent lookup stops translation with a message naming the source id.
                errorMsg = "CorpConvertBaseId (" + sourceStruc.CorpConvertBaseId.ToString() + ") in CorpConvertUnit not found.  No parent record.";
                return false;
            }

            if (_iMatchKeysCorpUnit.GetTargetKey(preCorpUnitStruc, out postCorpUnitStruc) == false)
            {
                errorMsg = "ToUnit (" + sourceStruc.ToUnit.ToString() + ") in CorpConvertUnit not found. No parent CorpUnit record.";
                return false;
            }

            sourceStruc.CorpConvertBaseId = postCorpConvertBaseStruc.CorpConvertBaseId;
            sourceStruc.ToUnit = postCorpUnitStruc.CorpUnitId;

            return true;
        }

        public bool AfterInsert(ref CorpConvertUnitStruc insertedStruc, CorpConvertUnitStruc origStruc)
        {
            return false;
        }
    }

    /// <summary>
    /// Compares every row as equal to any string, updates nothing, and reports 60 as the maximum
    /// length.
    /// </summary>
    public class CorpConvertUnitAbbrCompareStrucString : ICompareStrucString<CorpConvertUnitStruc>
    {
        int ICompareStrucString<CorpConvertUnitStruc>.CompareStrucString(CorpConvertUnitStruc x, string y)
        {
            return 0;
        }

        public int MaxStringLength()
        {
            return 60;
        }

        void ICompareStrucString<CorpConvertUnitStruc>.UpdateStruc(ref CorpConvertUnitStruc x, string newStr)
        {
        }
    }

    /// <summary>
    /// Orders rows by CorpConvertBaseId, then by ToUnit. For example, (2, 7) against (2, 9) gives
    /// -1, and (3, 1) against (2, 9) gives 1.
    /// </summary>
    public class CorpConvertUnitMergeComparer : IComparer<CorpConvertUnitStruc>
    {
        int IComparer<CorpConvertUnitStruc>.Compare(CorpConvertUnitStruc sourceStruc, CorpConvertUnitStruc targetStruc)
        {
            if (sourceStruc.CorpConvertBaseId > targetStruc.CorpConvertBaseId)
            {
                return 1;
            }
            else if (sourceStruc.CorpConvertBaseId < targetStruc.CorpConvertBaseId)
            {
                return -1;
            }
            else
            {   //Equal
            }

            // Reached only when the CorpConvertBaseId values are equal.
            if (sourceStruc.ToUnit > targetStruc.ToUnit)
            {
                return 1;
            }
            else if (sourceStruc.ToUnit < targetStruc.ToUnit)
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
