using PRIVARA.PhdSql.Framework.Dal;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.MergeWizard;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Users;
using System.Data.SqlClient;
using PRIVARA.Constants;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Supplies label comparison and rename support to MergeCls.MakeUnique when a purpose model
    /// label clashes in the target; a renamed label may be at most 60 characters.
    /// </summary>
    public class CorpPurposeModelCompareStrucLabelString : ICompareStrucString<CorpPurposeModelStruc>
    {
        // Note: This class has to be a class and not a lambda function becase extensions can not reference themselves
        int ICompareStrucString<CorpPurposeModelStruc>.CompareStrucString(CorpPurposeModelStruc x, string y) { return string.Compare(x.Label, y); }
        public int MaxStringLength() { return 60; }
        void ICompareStrucString<CorpPurposeModelStruc>.UpdateStruc(ref CorpPurposeModelStruc x, string newStr)
        {
            x.Label = newStr;
            // A record already queued for insert keeps Insert status; any other renamed record
            // must be flagged Overwrite so the new label gets written back.
            if (x.Status != RecordStatus.Insert) { x.Status = RecordStatus.Change; }
        }
    }

    public class CorpPurposeModelMergeComparer : IComparer<CorpPurposeModelStruc>
    {
        // Note: This class has to be a class and not a lambda function becase extensions can not 
        //   reference themselves e.g. we have to make a copy of the Comparer for each merge and 
        //   not reference itself in the recursive algorithm
        int IComparer<CorpPurposeModelStruc>.Compare(CorpPurposeModelStruc sourceStruc, CorpPurposeModelStruc targetStruc)
        {
            // Matching is case-insensitive, so "Budget" and "budget" are treated as the same
            // purpose model, while the uniqueness check above is case-sensitive.
            return string.Compare(sourceStruc.Label, targetStruc.Label, ignoreCase: true);
        }
    }
}
