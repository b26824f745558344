using System.Collections.Generic;
using System.Data;

namespace PRIVARA.Merge
{
    /// <summary>
    /// What a matched source record does to its target record.
    /// </summary>
    public enum MatchCrudAction
    {
        Overwrite,
        Insert
    }

    /// <summary>
    /// The tables whose source-to-target key pairs are kept during a merge; the value is written
    /// to the TableId column of the case match table.
    /// </summary>
    public enum MergeTableEnum
    {
        CaseCases,
        CorpClassification,
        CorpConvertBase,
        CorpConvertUnit,
        CorpConvertUnitProduct,
        CorpCurrencyPrefix,
        CorpInvestmentCat,
        CorpProduct,
        CorpPurposeModel,
        CorpQualifierType,
        CorpReportCategory,
        CorpScenario,
        CorpUnit,
        ModelDeck,
        ModelDepreciation,
        ModelDepreciationMethods,
        ModelPhaseConfiguration
    }

    /// <summary>
    /// The match keys object registered for one table.
    /// </summary>
    public class MergeKeysData
    {
        public MergeTableEnum mergeTableEnum;
        public object iMatchKeys;
    }

    /// <summary>
    /// Keeps the source-to-target key pairs of one table and the per-table steps of inserting a
    /// source record into the target.
    /// </summary>
    public interface IMatchKeys<T>
    {
        object GetMatchList();
        bool LoadToDataTable(ref DataTable dt);
        void Add(T sourceStruc, T targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite);
        bool GetSourceKey(T targetStruc, out T sourceStruc);
        bool GetTargetKey(T sourceStruc, out T targetStruc);
        void SetInsertFields(ref T sourceStruc, out SkipInsertOptions skipInsert);
        bool IsDatabaseUniqueConflict(T struc, out string tableFieldName, out string uniqueConflict);
        bool MakeUnique(ref List<T> targetList, ref T struc, out string errorMsg, int targetListUpdateIdx = -1);
        bool TranslateForeignKeys(ref T sourceStruc, out string errorMsg);
        bool AfterInsert(ref T insertedStruc, T origStruc);
    }

    /// <summary>
    /// Compares a record's unique text field (label, code) with a string and writes a new value
    /// into it; used by MergeCls.MakeUnique.
    /// </summary>
    public interface ICompareStrucString<T>
    {
        int CompareStrucString(T x, string y);
        int MaxStringLength();
        void UpdateStruc(ref T x, string newStr);
    }

    /// <summary>
    /// Filters source records before a merge; a source record for which it returns false is ignored.
    /// </summary>
    public interface IListFilter<T>
    {
        bool IncludeSource(T sourceStruc);
    }
}
