/*
 * Merges corporate currency records from a source database into the target, either through one
 * stored-procedure call or through the MergeCls matching framework. On the framework path,
 * CorpCurrencyMergeComparer decides when a source currency and a target currency are equal.
 * CorpCurrencyMatchKeysClass records each source-to-target id pairing and prepares unmatched
 * records for insert. The two ICompareStrucString classes let MergeCls rewrite Label and
 * CurrencyCode until each is unique. Foreign-key translation reads the prefix pairings held by the
 * CorpCurrencyPrefix match-keys object, so those pairings have to be recorded before currencies
 * are translated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    public static class MergeCorpCurrencyCls
    {
        /// <summary>
        /// Runs PhdMerge.Corp_UpsertCorpCurrency with the source database name as its only
        /// parameter and returns the count that ExecuteNonQuery reports. clearParameters comes
        /// first so that parameters left on phdAdo by an earlier command are not sent. Any failure
        /// is rethrown wrapped, with the original exception kept as InnerException.
        /// </summary>
        public static int Add_CorpCurrency(string sSrcDB, IPhdAdo phdAdo)
        {
            try
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertCorpCurrency";
                phdAdo.CmdType = CommandType.StoredProcedure;
                return phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            { throw new Exception("Error in SP Add_CorpCurrency().", ex); }
        }


        // Specific Key class for CorpCurrency merge.
        public class CorpCurrencyMatchKeysClass : IMatchKeys<CorpCurrencyStruc>
        {
            /// <summary>
            /// Gives access to MergeCls.MakeUnique and to the match-keys objects of other tables.
            /// It must be non-null before MakeUnique or TranslateForeignKeys runs.
            /// </summary>
            private MergeCls _mergeCls;     // object passed in through constructor 

            /// <summary>
            /// Holds one entry per Add call, in call order. Lookups return the first entry that
            /// matches, so a repeated id resolves to its earliest pairing.
            /// </summary>
            private List<CorpCurrencyMatchKeys> matchList = new List<CorpCurrencyMatchKeys>();

            public CorpCurrencyMatchKeysClass(MergeCls mergeCls)
            {
                _mergeCls = mergeCls;
            }
            public object GetMatchList()
            { return matchList; }
            public bool LoadToDataTable(ref DataTable dt)
            {
                return false;
            }

            // ------------------------------------------------------------------------
            // public methods
            // ------------------------------------------------------------------------
            public void Add(CorpCurrencyStruc sourceStruc, CorpCurrencyStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
            {
                // Only the two CorpCurrencyId values are kept, so later lookups can return ids and
                // nothing else.
                CorpCurrencyMatchKeys curMatchKeys = new CorpCurrencyMatchKeys();
                curMatchKeys.sourceKey = sourceStruc.CorpCurrencyId;
                curMatchKeys.targetKey = targetStruc.CorpCurrencyId;
                matchList.Add(curMatchKeys);
            }

            /// <summary>
            /// Finds the first pairing whose target id equals targetStruc.CorpCurrencyId and
            /// returns a new structure that carries only the paired source id. If nothing matches,
            /// it returns false and a default structure. Example: after Add(source 7, target 12),
            /// GetSourceKey with 12 yields 7.
            /// </summary>
            public bool GetSourceKey(CorpCurrencyStruc targetStruc, out CorpCurrencyStruc sourceStruc)
            {
                sourceStruc = new CorpCurrencyStruc();
                int foundIdx = matchList.FindIndex(x => x.targetKey == targetStruc.CorpCurrencyId);

                if (foundIdx >= 0 && foundIdx < matchList.Count)
                {
                    sourceStruc.CorpCurrencyId = matchList[foundIdx].sourceKey;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Works like GetSourceKey in the other direction: it matches on the source id and
            /// returns the target id, so 7 yields 12 for the pairing above.
            /// </summary>
            public bool GetTargetKey(CorpCurrencyStruc sourceStruc, out CorpCurrencyStruc targetStruc)
            {
                targetStruc = new CorpCurrencyStruc();
                int foundIdx = matchList.FindIndex(x => x.sourceKey == sourceStruc.CorpCurrencyId);

                if (foundIdx >= 0 && foundIdx < matchList.Count)
                {
                    targetStruc.CorpCurrencyId = matchList[foundIdx].targetKey;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Always asks for an insert, never a skip. It rewrites the caller's structure through
            /// ref, so these values are the ones that get inserted.
            /// </summary>
            public void SetInsertFields(ref CorpCurrencyStruc sourceStruc, out SkipInsertOptions skipInsert)
            {
                skipInsert = SkipInsertOptions.insertRecord;
                // ------------------------------------------------------------
                // set fieldId to -1.  This will auto-create an Id when inserted.
                // ------------------------------------------------------------
                sourceStruc.CorpCurrencyId = -1;
                // With Insert status set, the UpdateStruc methods below keep the record as Insert
                // instead of switching it to Change when MakeUnique renames it.
                sourceStruc.Status = RecordStatus.Insert;
                // ------------------------------------------------------------
                // Force new Corp Currecy to not become the default currency in the target.
                // this can be overridden later on, but the default is to leave as not default.
                // ------------------------------------------------------------
                sourceStruc.CorpDefault = 0;
            }

            /// <summary>
            /// Required Method.  Should find duplicate structure in the appropriate target list.
            /// One instance of match keys class will be contructed and passed directly into MergeCls
            /// by this structures merge routine (in here!).  The determination of what constitutes
            /// a duplicate is completely in the scope of the IMatchKeys implementation.
            /// </summary>
            /// <param name="struc"></param>
            /// <param name="tableFieldName"></param>
            /// <param name="uniqueConflict"></param>
            /// <returns>true if not unique (that is a duplicate was found)</returns>
            public bool IsDatabaseUniqueConflict(CorpCurrencyStruc struc, out string tableFieldName, out string uniqueConflict)
            {
                // No database uniqueness test is made for currencies. Every record reports no
                // conflict, with only the display name placed in tableFieldName.
                tableFieldName = "Corp Currency";
                uniqueConflict = string.Empty;
                return false;
            }
            /// <summary>
            /// Required Method.  Should call one or more instances of an ICompare interface implementation 
            /// to get a new, unique string(s) to store in the struc.
            /// </summary>
            /// <param name="targetList">The target list to check to see if the new string is unique to</param>
            /// <param name="struc">the target structure that needs a new, unique label.</param>
            /// <returns>true if new unique label was found.</returns>
            public bool MakeUnique(ref List<CorpCurrencyStruc> targetList, ref CorpCurrencyStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
            {
                // Label is made unique first, then CurrencyCode. errorMsg is reset before each
                // step so that a failure names the value that could not be made unique, and a
                // label failure returns before the currency code is tried.
                errorMsg = struc.Label + " in CorpCurrency.";
                string newLabel = struc.Label;
                if (!_mergeCls.MakeUnique(this, targetList, new CorpCurrencyCompareStrucLabelString(), ref newLabel, struc))
                    return false;
                // The new label is written back before the currency-code pass, so the structure
                // given to the second call already carries it.
                struc.Label = newLabel;
                errorMsg = struc.CurrencyCode + " in CorpCurrency.";
                string newCurrencyCode = struc.CurrencyCode;
                if (!_mergeCls.MakeUnique(this, targetList, new CorpCurrencyCompareStrucCurrencyCodeString(), ref newCurrencyCode, struc))
                    return false;
                struc.CurrencyCode = newCurrencyCode;
                return true;
            }
            public bool TranslateForeignKeys(ref CorpCurrencyStruc sourceStruc, out string errorMsg)
            {
                CorpCurrencyPrefixStruc targetCorpCurrencyPrefixStruc = new CorpCurrencyPrefixStruc();
                CorpCurrencyPrefixStruc queryCorpCurrencyPrefixStruc = new CorpCurrencyPrefixStruc();
                // The cast throws InvalidCastException if GetIMatchKeysObject returns an object of
                // another type.
                IMatchKeys<CorpCurrencyPrefixStruc> mkey = (IMatchKeys<CorpCurrencyPrefixStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpCurrencyPrefix);
                errorMsg = string.Empty;
                queryCorpCurrencyPrefixStruc.Prefix = sourceStruc.Prefix;
                // If the prefix has no recorded pairing, the currency has no parent in the target.
                // The method then returns false with a message and leaves Prefix unchanged.
                if (!mkey.GetTargetKey(queryCorpCurrencyPrefixStruc, out targetCorpCurrencyPrefixStruc))
                {
                    errorMsg = "Prefix (" + sourceStruc.Prefix + ") in CorpCurrencyPrefix not found.  No parent record.";
                    return false;
                }
                // Prefix is replaced in place, through ref, with the paired target value.
                sourceStruc.Prefix = targetCorpCurrencyPrefixStruc.Prefix;
                return true;
            }
            public bool AfterInsert(ref CorpCurrencyStruc insertedStruc, CorpCurrencyStruc origStruc)
            {
                return false;
            }
            /// <summary>
            /// Pairs a source CorpCurrencyId with the target CorpCurrencyId it corresponds to.
            /// </summary>
            private struct CorpCurrencyMatchKeys
            {
                public int targetKey;
                public int sourceKey;
            }
        }

        /// <summary>
        /// Lets MergeCls test and rewrite Label. The comparison is case-sensitive (the
        /// string.Compare default), unlike the case-insensitive label test in
        /// CorpCurrencyMergeComparer, and 60 is reported as the length limit.
        /// </summary>
        public class CorpCurrencyCompareStrucLabelString : ICompareStrucString<CorpCurrencyStruc>
        {
            int ICompareStrucString<CorpCurrencyStruc>.CompareStrucString(CorpCurrencyStruc x, string y)
            { return string.Compare(x.Label, y); }
            public int MaxStringLength()
            { return 60; }
            /// <summary>
            /// A record already marked Insert keeps that status; any other record becomes Change.
            /// </summary>
            void ICompareStrucString<CorpCurrencyStruc>.UpdateStruc(ref CorpCurrencyStruc x, string newStr)
            {
                x.Label = newStr;
                if (x.Status != RecordStatus.Insert)
                    x.Status = RecordStatus.Change;
            }
        }
        /// <summary>
        /// Follows the same pattern for CurrencyCode, reporting a limit of 4 characters.
        /// </summary>
        public class CorpCurrencyCompareStrucCurrencyCodeString : ICompareStrucString<CorpCurrencyStruc>
        {
            int ICompareStrucString<CorpCurrencyStruc>.CompareStrucString(CorpCurrencyStruc x, string y)
            { return string.Compare(x.CurrencyCode, y); }
            public int MaxStringLength()
            { return 4; }
            void ICompareStrucString<CorpCurrencyStruc>.UpdateStruc(ref CorpCurrencyStruc x, string newStr)
            {
                x.CurrencyCode = newStr;
                if (x.Status != RecordStatus.Insert)
                    x.Status = RecordStatus.Change;
            }
        }

        // Specific class that compares two CorpCurrency structures
        public class CorpCurrencyMergeComparer : IComparer<CorpCurrencyStruc>
        {
            /// <summary>
            /// Compares Label ignoring case, then CurrencyCode with case, then the number of
            /// exchange entries, then each pair of entries in Sequence order by NumberOfMonths and
            /// then ExchangeRate. It returns 0 only when all of these agree. Example: 'Euro' and
            /// 'EURO' tie, codes 'EUR' tie, and 2 entries against 3 gives -1.
            /// </summary>
            int IComparer<CorpCurrencyStruc>.Compare(CorpCurrencyStruc sourceStruc, CorpCurrencyStruc targetStruc)
            {
                int comparedValue = string.Compare(sourceStruc.Label, targetStruc.Label, true);
                if (comparedValue == 0)
                    comparedValue = string.Compare(sourceStruc.CurrencyCode, targetStruc.CurrencyCode);
                if (comparedValue == 0)
                {
                    if (sourceStruc.ExchList.Count < targetStruc.ExchList.Count)
                        return -1;
                    if (sourceStruc.ExchList.Count > targetStruc.ExchList.Count)
                        return 1;
                    IComparer<CorpCurrencyExchangeStruc> comparerVar = new CorpCurrencyExchangeComparer();
                    // Both lists are sorted in place by Sequence so that entries pair up by
                    // position. This reorders the lists the caller holds, and Sequence values
                    // themselves are never compared.
                    sourceStruc.ExchList.Sort(comparerVar);
                    targetStruc.ExchList.Sort(comparerVar);
                    // The counts are equal here, so indexing the target list with iCtr stays in
                    // range.
                    for (int iCtr = 0; iCtr < sourceStruc.ExchList.Count; iCtr++)
                    {
                        if (sourceStruc.ExchList[iCtr].NumberOfMonths < targetStruc.ExchList[iCtr].NumberOfMonths)
                            return -1;
                        if (sourceStruc.ExchList[iCtr].NumberOfMonths > targetStruc.ExchList[iCtr].NumberOfMonths)
                            return 1;
                        if (sourceStruc.ExchList[iCtr].ExchangeRate < targetStruc.ExchList[iCtr].ExchangeRate)
                            return -1;
                        if (sourceStruc.ExchList[iCtr].ExchangeRate > targetStruc.ExchList[iCtr].ExchangeRate)
                            return 1;
                    }
                }
                // This line is reached when the label or code differs, or when every exchange
                // entry matched, in which case the value is still 0.
                return comparedValue;
            }
        }

        /// <summary>
        /// Sorts exchange entries in ascending Sequence order so the comparer above can pair them
        /// up; equal sequences compare as 0.
        /// </summary>
        private class CorpCurrencyExchangeComparer : IComparer<CorpCurrencyExchangeStruc>
        {
            int IComparer<CorpCurrencyExchangeStruc>.Compare(CorpCurrencyExchangeStruc sourceStruc, CorpCurrencyExchangeStruc targetStruc)
            {
                if (sourceStruc.Sequence > targetStruc.Sequence)
                    return 1;
                if (sourceStruc.Sequence < targetStruc.Sequence)
                    return -1;
                return 0;
            }
        }
    }
}
