/*
 * Merges corporate scenarios together with their qualifier links. CorpScenarioMatchKeysClass loads
 * both qualifier-link tables when it is built and sorts them by scenario, qualifier type, sequence
 * and qualifier id. CorpScenarioMergeComparer relies on that ordering: scenarios with the same
 * label count as equal only when their qualifier links match one for one. The comparer and the
 * match keys both record the default source and target scenarios on the shared MergeCls as they
 * run. After a scenario is inserted, AfterInsert copies the source scenario's links onto the new
 * target id. Add_CorpMergeQualifier instead hands a single scenario to a stored procedure.
 */
using System;
using PRIVARA.PhdSql.Framework.Dal;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.MergeWizard;
using PRIVARA.Common;
using System.Data;
using PRIVARA.PhdSql.Tables.Users;
using System.Data.SqlClient;
using PRIVARA.Constants;

namespace PRIVARA.Merge
{
    public static class MergeCorpScenarioCls
    {
        /// <summary>
        /// sSrcScenarioIds must parse as one integer: a value such as "12,13" makes Convert.ToInt32
        /// throw, and the exception is rewrapped. The method returns 1 whatever ExecuteNonQuery
        /// reports. The new message appends the full text of the inner exception.
        /// </summary>
        public static int Add_CorpMergeQualifier(string sSrcDB, IPhdAdo phdAdoTrg, string sSrcScenarioIds)
        {
            try
            {
                phdAdoTrg.clearParameters();
                phdAdoTrg.AddInputParameter("srcDB", sSrcDB);
                phdAdoTrg.AddInputParameter("inCorpScenarioId", Convert.ToInt32(sSrcScenarioIds));
                phdAdoTrg.CmdText = "PhdMerge.Corp_UpsertCorpQualifier";
                phdAdoTrg.CmdType = System.Data.CommandType.StoredProcedure;
                var iTable = phdAdoTrg.ExecuteNonQuery();
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_CorpQualifier() SP PhdMerge.Corp_UpsertCorpQualifier." + ex, ex);
            }
        }
    }

    public class CorpScenarioMatchKeysClass : IMatchKeys<CorpScenarioStruc>
    {
        /// <summary>
        /// A copy of the view manager's dropped-scenario list. It is used only to filter the rows
        /// written by LoadToDataTable.
        /// </summary>
        List<MergeSourceFullScenarioStruc> sourceScenarioList = null;

        IGetAll<CorpScenarioQualifierLinkStruc> _sourceChildTable = null;
        IGetAll<CorpScenarioQualifierLinkStruc> _targetChildTable = null;
        public phdBaseListCl<CorpScenarioQualifierLinkStruc> SourceChildList = null;
        public phdBaseListCl<CorpScenarioQualifierLinkStruc> TargetChildList = null;

        public MergeCls _mergeCls;

        private List<CorpScenarioMatchKeys> matchList = new List<CorpScenarioMatchKeys>();

        public CorpScenarioMatchKeysClass(MergeCls mergeCls, string sourceDalLabel, string targetDalLabel)
        {
            _mergeCls = mergeCls;

            // Copying the list means changes made here never alter the view manager's list, and
            // later changes there are not seen here.
            sourceScenarioList = new List<MergeSourceFullScenarioStruc>(_mergeCls.MergeViewManager.MergeDroppedSourceScenarioList); // make a copy because we need to modify some values

            _sourceChildTable = CorpScenarioQualifierLinkClass.CorpScenarioQualifierLinkClassNewInstance(sourceDalLabel);
            // The source link table keeps its own DAL's ADO object. The target link table is
            // switched to the merge target's ADO object, so its reads and AfterInsert's writes go
            // to the target database.
            var targetClsTable = CorpScenarioQualifierLinkClass.CorpScenarioQualifierLinkClassNewInstance(targetDalLabel);
            targetClsTable.PhdAdoClass = _mergeCls.MergeTargetIPhdAdo;
            _targetChildTable = targetClsTable;

            SourceChildList = _sourceChildTable.getAll();
            TargetChildList = _targetChildTable.getAll();

            // After sorting, each scenario's links sit together in a run ordered by qualifier
            // type, sequence and qualifier id. AfterInsert and CorpScenarioMergeComparer both walk
            // these runs starting from the first index FindIndex returns.
            IComparer<CorpScenarioQualifierLinkStruc> theComparer = new CorpScenarioQualifierLinkComparer();
            this.SourceChildList.Sort(theComparer);
            this.TargetChildList.Sort(theComparer);
        }

        public object GetMatchList() { return matchList; }

        public bool LoadToDataTable(ref System.Data.DataTable dt)
        {
            // Three non-nullable integer columns are added to the table supplied by the caller.
            // Table, target and source ids go in that order.
            var tableIdCol = dt.Columns.Add("TableId", typeof(Int32)); tableIdCol.AllowDBNull = false;
            var targetIdCol = dt.Columns.Add("TargetId", typeof(Int32)); targetIdCol.AllowDBNull = false;
            var sourceIdCol = dt.Columns.Add("SourceId", typeof(Int32)); sourceIdCol.AllowDBNull = false;

            // A row (CorpScenario, 0, 0) is always written first, even when there are no pairs.
            dt.Rows.Add(new object[] { MergeTableEnum.CorpScenario, 0, 0 });

            for (int i = 0; i < matchList.Count; i++)
            {
                // Only pairs whose source scenario is in the dropped list are exported. For
                // example, with dropped ids {3, 8} and pairs 3→20 and 5→21, only the row
                // (CorpScenario, 20, 3) follows the first row.
                int idx = sourceScenarioList.FindIndex(x => x.CorpScenarioId == matchList[i].sourceKey);
                if (idx >= 0)
                {
                    dt.Rows.Add(new object[] { MergeTableEnum.CorpScenario, matchList[i].targetKey, matchList[i].sourceKey });
                }
            }

            return true;
        }

        public void Add(CorpScenarioStruc sourceStruc, CorpScenarioStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            var matchKey = new CorpScenarioMatchKeys
            {
                sourceKey = sourceStruc.CorpScenarioId,
                targetKey = targetStruc.CorpScenarioId
            };

            // When the target scenario is flagged DoNotDelete, this pair becomes the default pair
            // on MergeCls and replaces any value the comparer stored earlier.
            if (targetStruc.DoNotDelete)
            {
                _mergeCls._mergeTargetDefaultScenario = targetStruc.CorpScenarioId; //this guarantees that we capture the default target
                _mergeCls._mergeSourceDefaultScenario = sourceStruc.CorpScenarioId;
            }

            // The action is kept so GetTargetKey can later report Insert or Clean for this pair.
            matchKey.crudAction = crudAction;
            matchList.Add(matchKey);
        }

        public bool GetSourceKey(CorpScenarioStruc targetStruc, out CorpScenarioStruc sourceStruc)
        {
            // The result is a default struct with only the id filled in.
            sourceStruc = default(CorpScenarioStruc);
            int idx = matchList.FindIndex(x => x.targetKey == targetStruc.CorpScenarioId);
            if (0 <= idx && idx < matchList.Count)
            {
                sourceStruc.CorpScenarioId = matchList[idx].sourceKey;
                return true;
            }

            return false;
        }
        /// <summary>
        /// On a hit, the status tells the caller how to write the record. An Insert action gives
        /// Insert status; any other action gives Clean, which makes the merge overwrite the matched
        /// target.
        /// </summary>
        public bool GetTargetKey(CorpScenarioStruc sourceStruc, out CorpScenarioStruc targetStruc)
        {
            targetStruc = default(CorpScenarioStruc);
            int idx = matchList.FindIndex(x => x.sourceKey == sourceStruc.CorpScenarioId);
            if (0 <= idx && idx < matchList.Count)
            {
                targetStruc.CorpScenarioId = matchList[idx].targetKey;
                if (matchList[idx].crudAction == MatchCrudAction.Insert)
                {
                    targetStruc.Status = RecordStatus.Insert;
                }
                else
                {
                    targetStruc.Status = RecordStatus.Clean; // cause this to be an overwrite
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// DoNotDelete is cleared so the new copy does not carry the source's flag into the target.
        /// Every call sets skipInsert to insertRecord.
        /// </summary>
        public void SetInsertFields(ref CorpScenarioStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            sourceStruc.CorpScenarioId = -1;
            sourceStruc.DoNotDelete = false;
            sourceStruc.Status = RecordStatus.Insert;
        }
        /// <summary>
        /// Always reports no conflict, so scenario labels are never checked against the database
        /// here.
        /// </summary>
        public bool IsDatabaseUniqueConflict(CorpScenarioStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            tableFieldName = "CorpScenario";
            uniqueConflict = string.Empty;
            return false;
        }
        public bool MakeUnique(ref List<CorpScenarioStruc> targetList, ref CorpScenarioStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
        {
            errorMsg = $"{struc.Label} in CorpScenario.";
            var tmp = struc.Label;
            var theCompare = new CorpScenarioCompareStrucLabelString();
            // Unlike the report category version, this call leaves MakeUnique's optional arguments
            // at their defaults.
            if (!_mergeCls.MakeUnique<CorpScenarioStruc>(this, targetList, theCompare, ref tmp, struc))
            {
                return false;
            }
            struc.Label = tmp;
            return true;
        }
        public bool TranslateForeignKeys(ref CorpScenarioStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;
            return true;
        }
        /// <summary>
        /// FindIndex on the sorted source list returns the first link of the source scenario, and
        /// the loop runs until the scenario id changes. Each link is re-keyed to the new target id,
        /// marked Insert and written with setById. For example, if source scenario 7 has links at
        /// indices 3 and 4 and is inserted as 42, two links with id 42 are written. False is
        /// returned in both paths.
        /// </summary>
        public bool AfterInsert(ref CorpScenarioStruc insertedStruc, CorpScenarioStruc origStruc)
        {
            int targetscenarioId = insertedStruc.CorpScenarioId;
            int sourceCorpScenarioId = origStruc.CorpScenarioId;
            int sourceNew = SourceChildList.FindIndex(x => x.CorpScenarioId == sourceCorpScenarioId);
            if (sourceNew < 0)
            {
                return false; // no qualifiers are attached to this CorpScenarioId
            }

            CorpScenarioQualifierLinkStruc matchStruc = default(CorpScenarioQualifierLinkStruc);

            for (int i = sourceNew; i < SourceChildList.Count; i++)
            {
                matchStruc = SourceChildList[i];
                if (matchStruc.CorpScenarioId != sourceCorpScenarioId)
                    break; // done
                matchStruc.CorpScenarioId = targetscenarioId;
                matchStruc.Status = RecordStatus.Insert;
                _targetChildTable.setById(matchStruc);
            }

            return false;
        }
    }

    public class CorpScenarioCompareStrucLabelString : ICompareStrucString<CorpScenarioStruc>
    {
        // Note: This class has to be a class and not a lambda function becase extensions can not reference themselves
        int ICompareStrucString<CorpScenarioStruc>.CompareStrucString(CorpScenarioStruc x, string y) { return String.Compare(x.Label, y); }
        public int MaxStringLength() { return 60; }
        void ICompareStrucString<CorpScenarioStruc>.UpdateStruc(ref CorpScenarioStruc x, string newStr)
        {
            x.Label = newStr;
            if (x.Status != RecordStatus.Insert) { x.Status = RecordStatus.Change; }
        }
    }

    public class CorpScenarioMergeComparer : IComparer<CorpScenarioStruc>
    {
        /// <summary>
        /// Holds the match-keys object so the comparer can read its sorted child lists and the
        /// shared MergeCls.
        /// </summary>
        private CorpScenarioMatchKeysClass _corpScenarioMatchKeysClass;
        public CorpScenarioMergeComparer(CorpScenarioMatchKeysClass corpScenarioMatchKeysClass)
        {
            _corpScenarioMatchKeysClass = corpScenarioMatchKeysClass;
        }

        // Note: This class has to be a class and not a lambda function becase extensions can not 
        //   reference themselves e.g. we have to make a copy of the Comparer for each merge and 
        //   not reference itself in the recursive algorithm
        int IComparer<CorpScenarioStruc>.Compare(CorpScenarioStruc sourceStruc, CorpScenarioStruc targetStruc)
        {
            // Each comparison has side effects on MergeCls. A DoNotDelete target sets the target
            // default. The source default is taken either from a DoNotDelete source or, while it
            // is still 0, from the first source compared, so some source id is always recorded.
            if (targetStruc.DoNotDelete)
            {
                _corpScenarioMatchKeysClass._mergeCls._mergeTargetDefaultScenario = targetStruc.CorpScenarioId; //this guarantees that we capture the default target
            }
            if (sourceStruc.DoNotDelete || _corpScenarioMatchKeysClass._mergeCls._mergeSourceDefaultScenario == 0)
           {
                _corpScenarioMatchKeysClass._mergeCls._mergeSourceDefaultScenario = sourceStruc.CorpScenarioId; //this guarantees that we capture the default source
           }

            // A label difference decides the order directly. A tie falls through to comparing
            // qualifier links, so a scenario with the same label but different qualifiers is not
            // paired.
            int res = string.Compare(sourceStruc.Label, targetStruc.Label, ignoreCase: true);
            if (res==0) {
                // OK, same label; 
                // but then before we decide to merge based on the label, we should also look to see if the Qualifiers match
                var src = _corpScenarioMatchKeysClass.SourceChildList.FindAll(x => x.CorpScenarioId == sourceStruc.CorpScenarioId);
                var trg = _corpScenarioMatchKeysClass.TargetChildList.FindAll(x => x.CorpScenarioId == targetStruc.CorpScenarioId);
                var sourceCount = src.Count;
                var targetCount = trg.Count;
                // With different link counts, the scenario with fewer links orders first. For
                // example, a source with 2 links against a target with 3 returns -1.
                if (sourceCount != targetCount) {
                    if (sourceCount < targetCount)
                    {
                        return -1; // create a new scenario
                    }
                    if (sourceCount > targetCount)
                    {
                        return 1; // create a new scenario
                    }
                }
                // Equal labels and no links on either side count as a match.
                if (sourceCount == 0 && targetCount == 0)
                {
                    return 0; // do not create new, since neither of them have Qualifiers
                }

                var idxS = _corpScenarioMatchKeysClass.SourceChildList.FindIndex(x => x.CorpScenarioId == sourceStruc.CorpScenarioId);
                if (idxS < 0)
                {
                    return -1; // this should not happen
                }
                var idxT = _corpScenarioMatchKeysClass.TargetChildList.FindIndex(x => x.CorpScenarioId == targetStruc.CorpScenarioId);
                if (idxT < 0)
                {
                    return 1; // this should not happen
                }
                for (int i = idxS; i < _corpScenarioMatchKeysClass.SourceChildList.Count; i++)
                {
                    if (_corpScenarioMatchKeysClass.SourceChildList[i].CorpScenarioId != sourceStruc.CorpScenarioId)
                    {
                        break; // all qualifiers of this scenario compared
                    }
                    // j moves through the target's run in step with i. For example, if the source
                    // run starts at 10 and the target run at 4, then i = 11 is compared with j =
                    // 5. Qualifier type is compared first and then qualifier id; QualifierSequence
                    // is not compared here.
                    int j = i - idxS + idxT; //subtracting the offsets
                    if (j >= _corpScenarioMatchKeysClass.TargetChildList.Count)
                    {
                        return 1; // create new scenario because the child list elements do not match
                    }
                    if (_corpScenarioMatchKeysClass.SourceChildList[i].CorpQualifierTypeId < _corpScenarioMatchKeysClass.TargetChildList[j].CorpQualifierTypeId)
                    {
                        return -1; // create new scenario because the child list elements do not match
                    }
                    if (_corpScenarioMatchKeysClass.SourceChildList[i].CorpQualifierTypeId > _corpScenarioMatchKeysClass.TargetChildList[j].CorpQualifierTypeId)
                    {
                        return 1; // create new scenario because the child list elements do not match
                    }
                    if (_corpScenarioMatchKeysClass.SourceChildList[i].CorpQualifierId < _corpScenarioMatchKeysClass.TargetChildList[j].CorpQualifierId)
                    {
                        return -1; // create new scenario because the child list elements do not match
                    }
                    if (_corpScenarioMatchKeysClass.SourceChildList[i].CorpQualifierId > _corpScenarioMatchKeysClass.TargetChildList[j].CorpQualifierId)
                    {
                        return 1; // create new scenario because the child list elements do not match
                    }
                }
            }

            // This is the label result, and it is 0 when every link pair matched.
            return res;
        }
    }

    /// <summary>
    /// Orders links by scenario id, then qualifier type, then sequence, then qualifier id. It
    /// returns 0 only when all four are equal.
    /// </summary>
    class CorpScenarioQualifierLinkComparer : IComparer<CorpScenarioQualifierLinkStruc>
    {
        int IComparer<CorpScenarioQualifierLinkStruc>.Compare(CorpScenarioQualifierLinkStruc sourceStruc, CorpScenarioQualifierLinkStruc targetStruc)
        {
            if (sourceStruc.CorpScenarioId > targetStruc.CorpScenarioId) return 1;
            if (sourceStruc.CorpScenarioId < targetStruc.CorpScenarioId) return -1;

            if (sourceStruc.CorpQualifierTypeId > targetStruc.CorpQualifierTypeId) return 1;
            if (sourceStruc.CorpQualifierTypeId < targetStruc.CorpQualifierTypeId) return -1;

            if (sourceStruc.QualifierSequence > targetStruc.QualifierSequence) return 1;
            if (sourceStruc.QualifierSequence < targetStruc.QualifierSequence) return -1;

            if (sourceStruc.CorpQualifierId > targetStruc.CorpQualifierId) return 1;
            if (sourceStruc.CorpQualifierId < targetStruc.CorpQualifierId) return -1;

            return 0;
        }
    }

}
