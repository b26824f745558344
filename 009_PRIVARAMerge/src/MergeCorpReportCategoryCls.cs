/*
 * Merges report categories from a source database into the merge target. Instance registers a
 * match-keys object with the parent MergeCls under CorpReportCategory, builds the source and
 * target tables, and wraps them with a case-insensitive label comparer in a
 * MergeCorporateTableCls. During the merge, the match-keys object records source/target id pairs,
 * answers lookups in either direction, and resolves label collisions by delegating to
 * MergeCls.MakeUnique. Add_CorpReportCategory is a separate path that does the upsert in a stored
 * procedure given only the source database name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.MergeWizard;
using PRIVARA.Common;
using System.Data.SqlClient;
using PRIVARA.Constants;

namespace PRIVARA.Merge
{
    public static class MergeCorpReportCategoryCls
    {
        /// <summary>
        /// Returns whatever ExecuteNonQuery reports. Any failure is rethrown as a new exception
        /// naming the procedure, with the original kept as the inner exception.
        /// </summary>
        public static int Add_CorpReportCategory(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                // The same IPhdAdo object is passed in by the caller, so parameters left over from
                // an earlier command would otherwise be sent along with srcDB.
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertReportCategory";
                phdAdo.CmdType = System.Data.CommandType.StoredProcedure;

                var iTable = phdAdo.ExecuteNonQuery();

                return iTable;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertReportCategory in Add_CorpReportCategory.", ex);
            }
        }

        public static MergeCorporateTableCls<ReportCategoryStruc> Instance(
            MergeCls parentMergeCls,
            string sourceDalLabel,
            string targetDalLabel)
        {
            // One match-keys object is shared: the parent holds it under CorpReportCategory, and
            // the same instance goes into the merge table below, so pairs added during the merge
            // are visible through the parent.
            var matchKeysObject = new CorpReportCategoryMatchKeysClass(parentMergeCls);
            parentMergeCls.AddMatchingKeys(MergeTableEnum.CorpReportCategory, matchKeysObject);

            var sourceTable = ReportCategoryClass.ReportCategoryClassNewInstance(sourceDalLabel);
            IGetAll<ReportCategoryStruc> targetTable = null;
            // For the default DAL the shared class instance is used as is. For any other label, a
            // new instance is created and its ADO object is replaced by the merge target's, so
            // reads go to the target database.
            if (targetDalLabel == PhdSql.CreateDal.phdSqlDalCl.DefaultDal)
            {
                targetTable = ReportCategoryClass.ReportCategoryClassInstance;
            }
            else
            {
                var clsTable = ReportCategoryClass.ReportCategoryClassNewInstance(targetDalLabel);
                clsTable.PhdAdoClass = parentMergeCls.MergeTargetIPhdAdo;
                targetTable = clsTable;
            }
            sourceTable.WithChildren = false;
            targetTable.WithChildren = false;

            var mpc = new MergeCorporateTableCls<ReportCategoryStruc>(
                mergeCls: parentMergeCls,
                sourceTable: sourceTable,
                targetTable: targetTable,
                comparer: new CorpReportCategoryMergeComparer(),
                matchKeys: matchKeysObject);

            return mpc;
        }
    }

    public class CorpReportCategoryMatchKeysClass : IMatchKeys<ReportCategoryStruc>
    {
        private MergeCls _mergeCls;
        public object GetMatchList() { return matchList; }

        private struct CorpReportCategoryMatchKeys
        {
            public int targetKey;
            public int sourceKey;
        }
        /// <summary>
        /// One entry is added per Add call, in call order, with no duplicate check, so a lookup
        /// returns the first matching pair.
        /// </summary>
        private List<CorpReportCategoryMatchKeys> matchList = new List<CorpReportCategoryMatchKeys>();

        public CorpReportCategoryMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        /// <summary>
        /// Returns false and leaves dt unchanged, so this table contributes no key rows.
        /// </summary>
        public bool LoadToDataTable(ref System.Data.DataTable dt)
        {
            return false;
        }

        public void Add(ReportCategoryStruc sourceStruc, ReportCategoryStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {
            var matchKey = new CorpReportCategoryMatchKeys()
            {
                sourceKey = sourceStruc.ReportCategoryId,
                targetKey = targetStruc.ReportCategoryId
            };

            matchList.Add(matchKey);
        }

        /// <summary>
        /// FindIndex yields -1 when nothing matches, so the range check only tests for a hit. The
        /// out value is a fresh struct with only its id set. For example, after Add paired source 5
        /// with target 9, passing target id 9 returns true with id 5.
        /// </summary>
        public bool GetSourceKey(ReportCategoryStruc targetStruc, out ReportCategoryStruc sourceStruc)
        {
            sourceStruc = new ReportCategoryStruc();
            int idx = matchList.FindIndex(x => x.targetKey == targetStruc.ReportCategoryId);
            if (0 <= idx && idx < matchList.Count)
            {
                sourceStruc.ReportCategoryId = matchList[idx].sourceKey;
                return true;
            }

            return false;
        }
        public bool GetTargetKey(ReportCategoryStruc sourceStruc, out ReportCategoryStruc targetStruc)
        {
            targetStruc = new ReportCategoryStruc();
            int idx = matchList.FindIndex(x => x.sourceKey == sourceStruc.ReportCategoryId);
            if (0 <= idx && idx < matchList.Count)
            {
                targetStruc.ReportCategoryId = matchList[idx].targetKey;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Id -1 and Insert status mark the record as new. skipInsert is set to insertRecord on
        /// every call.
        /// </summary>
        public void SetInsertFields(ref ReportCategoryStruc sourceStruc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            sourceStruc.ReportCategoryId = -1;
            sourceStruc.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// The label lookup runs against the merge target's ADO object. tableFieldName names the
        /// table and label for use in the caller's messages.
        /// </summary>
        public bool IsDatabaseUniqueConflict(ReportCategoryStruc struc, out string tableFieldName, out string uniqueConflict)
        {
            tableFieldName = $"CorpReportCategory: {struc.Label}";
            return _mergeCls.ReadUniqueLabel(_mergeCls.MergeTargetIPhdAdo, struc.Label, out uniqueConflict);
        }

        /// <summary>
        /// The label is copied, made unique through MergeCls.MakeUnique, and written back only on
        /// success. errorMsg is set before the call, so it is also filled in when false is
        /// returned.
        /// </summary>
        public bool MakeUnique(ref List<ReportCategoryStruc> targetList, ref ReportCategoryStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
        {
            errorMsg = $"{struc.Label} in CorpReportCategory.";
            var tmp = struc.Label;
            var theCompare = new CorpReportCategoryCompareStrucLabelString();
            if (!_mergeCls.MakeUnique<ReportCategoryStruc>(
                parentMergeMatchClsObj: this, 
                targetList: targetList, 
                theCompare: theCompare, 
                theString: ref tmp, 
                struc: struc, 
                uniqueTargetUpdateIndex: -1))
            {
                return false;
            }
            struc.Label = tmp;
            return true;

        }

        public bool TranslateForeignKeys(ref ReportCategoryStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// Nothing further is done after an insert, and false is always returned.
        /// </summary>
        public bool AfterInsert(ref ReportCategoryStruc insertedStruc, ReportCategoryStruc origStruc) { return false; }
    }

    public class CorpReportCategoryCompareStrucLabelString : ICompareStrucString<ReportCategoryStruc>
    {
        // Note: This class has to be a class and not a lambda function becase extensions can not reference themselves
        int ICompareStrucString<ReportCategoryStruc>.CompareStrucString(ReportCategoryStruc x, string y) { return String.Compare(x.Label, y); }
        public int MaxStringLength() { return 60; }
        /// <summary>
        /// Records that are already new keep their Insert status so they are still inserted. Any
        /// other record is marked Change so the renamed label gets saved.
        /// </summary>
        void ICompareStrucString<ReportCategoryStruc>.UpdateStruc(ref ReportCategoryStruc x, string newStr)
        {
            x.Label = newStr;
            if (x.Status != RecordStatus.Insert) { x.Status = RecordStatus.Change; }
        }
    }

    public class CorpReportCategoryMergeComparer : IComparer<ReportCategoryStruc>
    {
        // Note: This class has to be a class and not a lambda function becase extensions can not 
        //   reference themselves e.g. we have to make a copy of the Comparer for each merge and 
        //   not reference itself in the recursive algorithm
        int IComparer<ReportCategoryStruc>.Compare(ReportCategoryStruc sourceStruc, ReportCategoryStruc targetStruc)
        {
            // Labels are matched case-insensitively, so "Finance" and "finance" pair as the same
            // category. The label check in CompareStrucString above is case-sensitive.
            return string.Compare(sourceStruc.Label, targetStruc.Label, ignoreCase: true);
        }
    }


}
