/*
 * Records which source classification corresponds to which target classification during a merge,
 * and answers lookups in either direction. Add appends a pair holding both ids and both class sort
 * numbers. GetSourceKey and GetTargetKey scan that list and return the first entry that matches.
 * MakeUnique first passes the label through the MergeCls uniqueness routine using the label
 * comparer below. It then recomputes the largest target sort order and derives a next sort order
 * into _nextSortOrder. The merge comparer matches labels ignoring case, while the uniqueness
 * comparer compares them case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    public class CorpClassificationMatchKeysClass : IMatchKeys<ClassificationStruc>
    {
        /// <summary>
        /// Parent merge object, needed by MakeUnique to reach the shared uniqueness routine.
        /// </summary>
        private MergeCls _mergeCls;
        
        public object GetMatchList()
        {
            return matchList;
        }

        /// <summary>
        /// One recorded match. The sort numbers are kept alongside the ids so that a source record
        /// with id 0 can still be matched by its sort number.
        /// </summary>
        private struct CorpClassificationMatchKeys
        {
            public int targetKey;
            public int targetClassSortNumber;
            public int sourceKey;
            public int sourceClassSortNumber;
        }
        /// <summary>
        /// Kept in insertion order with no duplicate check. Both lookups return the first hit, so a
        /// later pair with the same key is never found.
        /// </summary>
        private List<CorpClassificationMatchKeys> matchList = new List<CorpClassificationMatchKeys>();
        /// <summary>
        /// _maxSortOrderSet becomes true only once the maximum has come from a non-empty target
        /// list. An empty list leaves it false, so the next MakeUnique call looks again.
        /// </summary>
        private bool _maxSortOrderSet = false;
        private int _maxSortOrder = -1;
        private int _nextSortOrder = -1;

        public CorpClassificationMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        public bool LoadToDataTable(ref DataTable dt)
        {
            return false;
        }

        /// <summary>
        /// crudAction is ignored, and the pair is appended even if either id is already present.
        /// </summary>
        public void Add(ClassificationStruc sourceStruc, ClassificationStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            CorpClassificationMatchKeys iMergeDbKeys;

            iMergeDbKeys.sourceKey = sourceStruc.ClassificationId;
            iMergeDbKeys.sourceClassSortNumber = sourceStruc.ClassSortNumber;
            iMergeDbKeys.targetKey = targetStruc.ClassificationId;
            iMergeDbKeys.targetClassSortNumber = targetStruc.ClassSortNumber;

            matchList.Add(iMergeDbKeys);
        }

        /// <summary>
        /// On a miss this returns false with a default struct; on a hit only the id and sort number
        /// of the result are filled.
        /// </summary>
        public bool GetSourceKey(ClassificationStruc targetStruc, out ClassificationStruc sourceStruc)
        {
            sourceStruc = new ClassificationStruc();

            // FindIndex gives -1 on a miss, which the range check turns into a false return.
            int i = matchList.FindIndex(x => x.targetKey == targetStruc.ClassificationId);

            if (i >= 0 && i < matchList.Count)
            {
                sourceStruc.ClassificationId = matchList[i].sourceKey;
                sourceStruc.ClassSortNumber = matchList[i].sourceClassSortNumber;
                return true;
            }

            return false;
        }

        public bool GetTargetKey(ClassificationStruc sourceStruc, out ClassificationStruc targetStruc)
        {
            targetStruc = new ClassificationStruc();

            int i = -1;

            // A source record with id 0 is matched on sort number instead. For example, source {Id
            // 0, ClassSortNumber 3} returns the first pair whose sourceClassSortNumber is 3.
            if (sourceStruc.ClassificationId == 0)
            {   //This is a speical case for the empty record.
                i = matchList.FindIndex(x => x.sourceClassSortNumber == sourceStruc.ClassSortNumber);
            }
            else
            {
                i = matchList.FindIndex(x => x.sourceKey == sourceStruc.ClassificationId);
            }

            if (i >= 0 && i < matchList.Count)
            {
                targetStruc.ClassificationId = matchList[i].targetKey;
                targetStruc.ClassSortNumber = matchList[i].targetClassSortNumber;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the record as new, with id -1 and Insert status, and never asks for the insert to
        /// be skipped.
        /// </summary>
        public void SetInsertFields(ref ClassificationStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            sourceStruc.ClassificationId = -1;
            sourceStruc.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// Never reports a conflict; only the field name is filled in.
        /// </summary>
        public bool IsDatabaseUniqueConflict(ClassificationStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            tableFieldName = "Corp Classification";
            uniqueConflict = string.Empty;
            return false;
        }

        /// <summary>
        /// errorMsg is set before each step so that a false return carries context. Only the label
        /// step can actually return false.
        /// </summary>
        public bool MakeUnique(ref List<ClassificationStruc> targetList, ref ClassificationStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
        {
            //Does not follow the MakeUnique NTD for Classification because it
            //should never conflict with blank strings.
            errorMsg = struc.Label + " in CorpClassification.";
            {
                string str = struc.Label;
                // Index -1 is passed whatever targetListUpdateIdx holds.
                if (_mergeCls.MakeUnique<ClassificationStruc>(this, targetList, new CorpClassificationCompareStrucLabelString(),
                    ref str, struc, -1) == false)
                {
                    return false;
                }
                struc.Label = str;
            }
            errorMsg = "ClassSortOrder in Corp.Classification for source label value " + struc.Label + ".";

            //Set the new sort order value.
            //Set the _maxSortOrder to the maximum sort order from the target.
            if ((_maxSortOrderSet == false) || (struc.ClassSortNumber <= 0) || (_maxSortOrder <= 0))
            {
                if ((targetList == null) || (targetList.Count == 0))
                {
                    _maxSortOrder = 0;
                }
                else
                {
                    _maxSortOrder = targetList.Max(x => x.ClassSortNumber);
                    _maxSortOrderSet = true;
                }
            }

            // With a maximum of 4, a record with sort number 0 gets 5 and a record with sort
            // number 3 gets 7. The record's own ClassSortNumber is not changed here.
            if (struc.ClassSortNumber <= 0)
            {   //Put the new ClassSortOrder last.
                _nextSortOrder = _maxSortOrder + 1;
            }
            else
            {
                _nextSortOrder = _maxSortOrder + struc.ClassSortNumber;
            }

            return true;
        }

        public bool TranslateForeignKeys(ref ClassificationStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;
            return true;
        }

        public bool AfterInsert(ref ClassificationStruc insertedStruc, ClassificationStruc origStruc)
        {
            return false;
        }
    }

    /// <summary>
    /// Comparer handed to MergeCls.MakeUnique. It compares labels case-sensitively and reports 60
    /// as the maximum string length.
    /// </summary>
    public class CorpClassificationCompareStrucLabelString : ICompareStrucString<ClassificationStruc>
    {
        int ICompareStrucString<ClassificationStruc>.CompareStrucString(ClassificationStruc x, string y)
        {
            return string.Compare(x.Label, y);
        }

        public int MaxStringLength()
        {
            return 60;
        }

        void ICompareStrucString<ClassificationStruc>.UpdateStruc(ref ClassificationStruc x, string newStr)
        {
            x.Label = newStr;
            // A record already marked Insert keeps that status, so a renamed new record is not
            // downgraded to Change.
            if(x.Status != RecordStatus.Insert)
            {
                x.Status = RecordStatus.Change;
            }
        }
    }

    /// <summary>
    /// Matches source and target on label ignoring case, so "Sales" and "sales" compare as 0.
    /// </summary>
    public class CorpClassificationMergeComparer : IComparer<ClassificationStruc>
    {
        int IComparer<ClassificationStruc>.Compare(ClassificationStruc sourceStruc, ClassificationStruc targetStruc)
        {
            return string.Compare(sourceStruc.Label, targetStruc.Label, true);
        }
    }
}
