/*
 * Keeps source-to-target PurposeModelId pairs for Corp.PurposeModel during a merge and resolves
 * them in either direction. No foreign keys are translated and nothing is done after an insert, so
 * those members only succeed or report false without side effects. The CorpPurposeInvestment match
 * keys read these pairs to remap PurposeModelId on tangibles rows, so this object must be
 * registered and filled first.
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
using PRIVARA.PhdSql.Tables.Tbm;

#endregion // Using Directives

namespace PRIVARA.Merge
{
    public class CorpPurposeModelMatchKeysClass : IMatchKeys<CorpPurposeModelStruc>
    {
        #region Structures

        /// <summary>
        /// sourceKey and targetKey are PurposeModelId values from the source and target databases
        /// respectively.
        /// </summary>
        private struct CorpPurposeModelMatchKeys
        {
            #region Properties

            public int targetKey;
            public int sourceKey;

            #endregion // Properties
        }

        #endregion // Structures

        #region Class instance

        /// <summary>
        /// Appended by Add in call order; lookups take the first matching entry, so a repeated key
        /// keeps its earliest pairing.
        /// </summary>
        private List<CorpPurposeModelMatchKeys> matchList = new List<CorpPurposeModelMatchKeys>();

        private MergeCls _mergeCls;

        public CorpPurposeModelMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        #endregion // Class instance

        #region IMatchKeys

        public bool LoadToDataTable(ref DataTable dt)
        {
            return (false);
        }

        /// <summary>
        /// crudAction is ignored and no duplicate check is made.
        /// </summary>
        public void Add(CorpPurposeModelStruc sourceStruc, CorpPurposeModelStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            CorpPurposeModelMatchKeys matchKey = new CorpPurposeModelMatchKeys();
            matchKey.sourceKey = sourceStruc.PurposeModelId;
            matchKey.targetKey = targetStruc.PurposeModelId;
            matchList.Add(matchKey);
        }

        public object GetMatchList()
        {
            return (matchList);
        }

        /// <summary>
        /// Returns true with a fresh struc carrying only PurposeModelId. For example, a pair 4→11
        /// lets target 11 resolve to source 4, while an unpaired id returns false.
        /// </summary>
        public bool GetSourceKey(CorpPurposeModelStruc targetStruc, out CorpPurposeModelStruc sourceStruc)
        {
            sourceStruc = new CorpPurposeModelStruc();

            var idx = matchList.FindIndex(x => x.targetKey == targetStruc.PurposeModelId);

            if ((idx >= 0) && (idx < matchList.Count))
            {
                sourceStruc.PurposeModelId = matchList[idx].sourceKey;
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Source-to-target direction, the one used when PurposeModelId is rewritten on dependent
        /// tangibles rows.
        /// </summary>
        public bool GetTargetKey(CorpPurposeModelStruc sourceStruc, out CorpPurposeModelStruc targetStruc)
        {
            targetStruc = new CorpPurposeModelStruc();

            var idx = matchList.FindIndex(x => x.sourceKey == sourceStruc.PurposeModelId);

            if ((idx >= 0) && (idx < matchList.Count))
            {
                targetStruc.PurposeModelId = matchList[idx].targetKey;
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Marks the record for insertion with its id reset to -1 and never asks to skip it.
        /// </summary>
        public void SetInsertFields(ref CorpPurposeModelStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            sourceStruc.PurposeModelId = -1;
            sourceStruc.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// Reports no conflict for any record; only the table name is filled in.
        /// </summary>
        public bool IsDatabaseUniqueConflict(CorpPurposeModelStruc struc, out String tableFieldName, out String uniqueConflict)
        {
            tableFieldName = "CorpPurposeModel";
            uniqueConflict = String.Empty;

            return (false);
        }
        /// <summary>
        /// errorMsg includes the record's Label, but the result is always true and neither struc
        /// nor targetList changes.
        /// </summary>
        public bool MakeUnique(ref List<CorpPurposeModelStruc> targetList, ref CorpPurposeModelStruc struc, out String errorMsg, int targetListUpdateIdx = -1)
        {
            errorMsg = struc.Label + " in CorpPurposeModel.";

            return (true);
        }

        public bool TranslateForeignKeys(ref CorpPurposeModelStruc sourceStruc, out String errorMsg)
        {
            errorMsg = String.Empty;

            return (true);
        }

        /// <summary>
        /// No follow-up work after an insert; always false.
        /// </summary>
        public bool AfterInsert(ref CorpPurposeModelStruc insertedStruc, CorpPurposeModelStruc origStruc)
        {

            return (false);
        }
        #endregion // IMatchKeys
    }
}

#endregion // Auto-Generated Class
