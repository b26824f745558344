/*
 * Collects pairs of source and target CorpProduct ids found during a merge, so an id can be
 * translated in either direction and the pairs can be written out as DataTable rows tagged with
 * the CorpProduct table id. Add fills one shared list, GetSourceKey and GetTargetKey search it,
 * and LoadToDataTable reads it. Label conflicts are checked against the merge target through
 * MergeCls, and renaming also goes through MergeCls. CorpProductCompareStrucString supplies the
 * label access and the 60-character limit for that renaming. CorpProductMergeComparer orders
 * products by label, then by TypeOf.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    //IComparer is a system fuction which have all default function to compare
    // IMatchKeys it is user defined interface

    public class CorpProductsMatchKeysClass : IMatchKeys<CorpProductStruc>
    {
        /// <summary>
        /// creaed the structure and its variables 
        /// we will store the matching records here to add or update to the table
        /// </summary>
        private struct CorpProductMatchKeys
        {
            /// <summary>
            /// Id of the matching product in the target database.
            /// </summary>
            public int targetKey;
            /// <summary>
            /// Id of the product in the source database.
            /// </summary>
            public int sourceKey;
        }           

        MergeCls _mergeCls;

        /// <summary>
        /// created the list of matchkeys records
        /// </summary>
        private List<CorpProductMatchKeys> matchList = new List<CorpProductMatchKeys>();

        public CorpProductsMatchKeysClass(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }


        public object GetMatchList()
        {
            return matchList;
        }


        public bool LoadToDataTable(ref DataTable dt)
        {
            dt.Columns.Add("TableId", typeof(int)).AllowDBNull = false;
            dt.Columns.Add("TargetId", typeof(int)).AllowDBNull = false;
            dt.Columns.Add("SourceId", typeof(int)).AllowDBNull = false;

            // A row with -1 for both ids always comes first, ahead of any pairs. With an empty
            // match list, this is the only row.
            dt.Rows.Add(MergeTableEnum.CorpProduct, -1, -1);


            //targetKey n sourceKey came frpm where add fun is used and are added there only 
            for (int i = 0; i < matchList.Count; i++)
            {
                dt.Rows.Add(MergeTableEnum.CorpProduct, matchList[i].targetKey, matchList[i].sourceKey);
            }

            return true;
        }

        /// <summary>
        /// Each call appends one pair, even if either id is already present. Only the two
        /// CorpProductId values are kept, and crudAction has no effect on what is stored.
        /// </summary>
        public void Add(CorpProductStruc sourceStruc, CorpProductStruc targetStruc,
            MatchCrudAction crudAction = MatchCrudAction.Overwrite)
        {

            CorpProductMatchKeys findMe;
            findMe.sourceKey = sourceStruc.CorpProductId;
            findMe.targetKey = targetStruc.CorpProductId;

            matchList.Add(findMe);
        }


        public bool GetSourceKey(CorpProductStruc targetStruc, out CorpProductStruc sourceStruc)
        {
            // A fresh struct is returned even on a miss, so callers must check the bool result.
            sourceStruc = new CorpProductStruc();

            // FindIndex gives the first pair whose target id matches, or -1. On a hit, only
            // CorpProductId is set in the returned struct.
            int index = matchList.FindIndex(x => x.targetKey == targetStruc.CorpProductId);
            if (index >= 0 && index < matchList.Count)
            {
                sourceStruc.CorpProductId = matchList[index].sourceKey;
                return true;
            }
            return false;
        }

        public bool GetTargetKey(CorpProductStruc sourceStruc, out CorpProductStruc targetStruc)
        {
            targetStruc = new CorpProductStruc();

            // If a source id was added twice, the first pair wins.
            int index = matchList.FindIndex(x => x.sourceKey == sourceStruc.CorpProductId);
            if (index >= 0 && index < matchList.Count)
            {
                targetStruc.CorpProductId = matchList[index].targetKey;
                return true;
            }
            return false;
        }


        public void SetInsertFields(ref CorpProductStruc struc, out SkipInsertOptions skipInsert)
        {
            skipInsert = SkipInsertOptions.insertRecord;
            struc.Status = RecordStatus.Insert;
            // An id of -1 together with Insert status marks the record as new and not yet keyed in
            // the target.
            struc.CorpProductId = -1;
        }

        public bool IsDatabaseUniqueConflict(CorpProductStruc struc, out string tableFieldName, out string uniqueConflict) //for check the unique value from target db ex: if corp prod label and type present --> reason 'unique label found'()
        {
            // For a label of "Oil", the name reported is "Corp Product: Oil".
            tableFieldName = "Corp Product: " + struc.Label;
            return _mergeCls.ReadUniqueLabel(_mergeCls.MergeTargetIPhdAdo, struc.Label, out uniqueConflict);
        }

        public bool MakeUnique(ref List<CorpProductStruc> targetList, ref CorpProductStruc struc, out string errorMsg,
            int targetListUpdateIdx = -1)
        {
            // errorMsg is set before the attempt, so it is filled in even when the call succeeds.
            errorMsg = struc.Label + " in CorpProduct.";
            string value = struc.Label;
            // value is passed by ref, and struc.Label is replaced only after a successful call.
            if (!_mergeCls.MakeUnique(this, targetList, new CorpProductCompareStrucString(), ref value, struc))//adding a suffic to the label if a duplicate is found
                return false;

            struc.Label = value;
            return true;
        }

        public bool TranslateForeignKeys(ref CorpProductStruc sourceStruc, out string errorMsg)
        {
            errorMsg = string.Empty;
            return true;
        }

        public bool AfterInsert(ref CorpProductStruc insertedStruc, CorpProductStruc origStruc)
        {
            // Always returns false, for every inserted record.
            return false;
        }
    }


    public class CorpProductCompareStrucString : ICompareStrucString<CorpProductStruc>
    {
        int ICompareStrucString<CorpProductStruc>.CompareStrucString(CorpProductStruc x, string y)
        {
            // This comparison is case-sensitive, unlike CorpProductMergeComparer.
            return string.Compare(x.Label, y);
        }

        public int MaxStringLength()
        {
            return 60;
        }

        void ICompareStrucString<CorpProductStruc>.UpdateStruc(ref CorpProductStruc x, string newStr)
        {
            x.Label = newStr;
            // A record already marked Insert stays Insert. Any other record becomes Change, so the
            // new label is saved as an update.
            if (x.Status != RecordStatus.Insert)
                x.Status = RecordStatus.Change;
        }
    }

    public class CorpProductMergeComparer : IComparer<CorpProductStruc>
    {
        int IComparer<CorpProductStruc>.Compare(CorpProductStruc sourceStruc, CorpProductStruc targetStruc) //function from system iComparer
        {
            // Labels are compared ignoring case. For example, "Gas" with TypeOf 2 against "GAS"
            // with TypeOf 1 has equal labels, so TypeOf decides and the result is 1.
            int ret = String.Compare(sourceStruc.Label, targetStruc.Label, true);
            if (ret == 0)
            {
                if (sourceStruc.TypeOf > targetStruc.TypeOf)
                    return 1;
                else if (sourceStruc.TypeOf < targetStruc.TypeOf)
                    return -1;		// source is < Target
            }
            return ret;
        }
    }


}
