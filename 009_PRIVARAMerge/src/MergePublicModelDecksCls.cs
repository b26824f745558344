/*
 * Copies model-deck data from a source database into a target database during a merge. Nested
 * types plug model decks into the generic MergeCls framework: a match-key list pairs source and
 * target ModelDeckId values, two comparers decide full or partial equality of decks, and a label
 * helper supports unique labels. The static routines work directly in SQL, with
 * Add_Corp_New_Existing_ModelAttbDeckVals driving the inserts of new decks, their segments and
 * Model.Attributes, and the re-copy of existing decks that differ. Those steps share the
 * PhdMerge.TempMergeCorp_ModelDeckIDAdded table, which maps each source deck id to its target id,
 * so decks must be inserted before segments and attributes read that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Per-run merge state for model decks: table accessors for both databases, the two deck
    /// comparers and an optional source filter. The static methods further down never touch these
    /// fields and work only through the connections and arrays passed to them.
    /// </summary>
    public class MergePublicModelDecksCls
    {
        MergeCls _mergeCls = null;
        /// <summary>
        /// Reads decks through the source IPhdAdo and connection string held by MergeCls;
        /// _targetTable does the same with the target settings.
        /// </summary>
        ModelDeckDataCls _sourceTable;
        ModelDeckDataCls _targetTable;
        /// <summary>
        /// The full comparer checks every deck field, while _PartialMatchComparer leaves out
        /// CapValue, DoNotApplyCap, FixedEscalation, UntilMajorCap, CurrencyId and UnitId, so two
        /// decks that differ only in CapValue match partially but not fully.
        /// </summary>
        IComparer<MergeModelDeckStruc> _FullMatchComparer;
        IComparer<MergeModelDeckStruc> _PartialMatchComparer;
        IMatchKeys<MergeModelDeckStruc> _matchKeys;
        /// <summary>
        /// Stays null when the caller omits the filter argument.
        /// </summary>
        IListFilter<MergeModelDeckStruc> _sourceListFilter;


        /// <summary>
        /// Both table accessors are built from the MergeCls source and target properties, so
        /// mergeCls must already carry both IPhdAdo objects and both connection strings when this
        /// runs.
        /// </summary>
        public MergePublicModelDecksCls(MergeCls mergeCls, bool overwriteFlag, IListFilter<MergeModelDeckStruc> sourceListFilter = null)
        {
            _mergeCls = mergeCls;
            _sourceTable = new ModelDeckDataCls(mergeCls.MergeSourceIPhdAdo, mergeCls.MergeSourcePhdSqlConnStrCl);
            _targetTable = new ModelDeckDataCls(mergeCls.MergeTargetIPhdAdo, mergeCls.MergeTargetPhdSqlConnStrCl);
            _FullMatchComparer = new FullMergeModelDeckMergeComparer();
            _PartialMatchComparer = new PartialMergeModelDeckMergeComparer();
            _sourceListFilter = sourceListFilter;

           

        }

        #region Merge ModelDeck match keys
        /// <summary>
        /// Match-key store for model decks: records which source ModelDeckId became which target
        /// ModelDeckId, answers lookups in either direction, and rewrites a source deck's foreign
        /// keys into target ids through the match keys of the tables a deck depends on.
        /// </summary>
        public class ModelDeckMatchKeysClass : IMatchKeys<MergeModelDeckStruc>
        {
            MergeCls _mergeCls = null;
            /// <summary>
            /// Match keys of the parent tables, fetched from MergeCls in the constructor;
            /// TranslateForeignKeys asks each one for the target value of a source key.
            /// </summary>
            IMatchKeys<CorpUnitStruc> _iMatchKeysCorpUnit;
            /// <summary>
            /// Scratch values reused by every TranslateForeignKeys call: the pre value carries the
            /// source key in, and the post value receives the matched target record.
            /// </summary>
            CorpUnitStruc preCorpUnitStruc;
            CorpUnitStruc postCorpUnitStruc;

            IMatchKeys<CorpProductStruc> _iMatchCorpProduct;
            CorpProductStruc preCorpProductStruc;
            CorpProductStruc postCorpProductStruc;

            IMatchKeys<CorpQualifierTypeStruc> _iMatchCorpQualifierType;
            CorpQualifierTypeStruc preCorpQualifierTypeStruc = new CorpQualifierTypeStruc();
            CorpQualifierTypeStruc postCorpQualifierTypeStruc = new CorpQualifierTypeStruc();
            /// <summary>
            /// Case keys differ from the other parents: the lookup value goes into SourceCaseId and
            /// the answer is read from TargetCaseId.
            /// </summary>
            IMatchKeys<CaseMatchStruc> _IMatchCaseCases;
            CaseMatchStruc preCaseCasesStruc;
            CaseMatchStruc postCaseCasesStruc;


            /// <summary>
            /// Returns the list itself boxed as object, so later Add calls are visible through the
            /// reference a caller already holds.
            /// </summary>
            public object GetMatchList()
            {
                return matchList;
            }

            /// <summary>
            /// One source-to-target pairing; both values are ModelDeckId values from their own
            /// database.
            /// </summary>
            private struct MergeModelDeckStrucMatchKeys
            {
                public int targetKey;
                public int sourceKey;
            }

            /// <summary>
            /// Pairs kept in the order they were added; duplicates are kept too, and both lookups
            /// return the earliest matching pair.
            /// </summary>
            private List<MergeModelDeckStrucMatchKeys> matchList = new List<MergeModelDeckStrucMatchKeys>();

            /// <summary>
            /// Each cast throws InvalidCastException if MergeCls hands back an object of another
            /// type; a null result passes the cast and only fails later, when TranslateForeignKeys
            /// calls through it.
            /// </summary>
            public ModelDeckMatchKeysClass(MergeCls mergeCls)
            {
                _mergeCls = mergeCls;

                _iMatchKeysCorpUnit = (IMatchKeys<CorpUnitStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpUnit);
                _iMatchCorpProduct = (IMatchKeys<CorpProductStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpProduct);
                _iMatchCorpQualifierType = (IMatchKeys<CorpQualifierTypeStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpQualifierType);
                _IMatchCaseCases = (IMatchKeys<CaseMatchStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CaseCases);
            }

            /// <summary>
            /// Appends three non-null int columns and one row per stored pair, so dt must not
            /// already contain columns with these names or Columns.Add throws. Every row carries
            /// MergeTableEnum.ModelDeck as TableId; for example the pairs source 5 to target 12 and
            /// source 6 to target 13 give rows (ModelDeck, 12, 5) and (ModelDeck, 13, 6). The
            /// result is always true.
            /// </summary>
            public bool LoadToDataTable(ref DataTable dt)
            {

                MergeTableEnum tableName = MergeTableEnum.ModelDeck;
                dt.Columns.Add("TableId", typeof(int)).AllowDBNull = false;
                dt.Columns.Add("TargetId", typeof(int)).AllowDBNull = false;
                dt.Columns.Add("SourceId", typeof(int)).AllowDBNull = false;

                for (int i = 0; i < matchList.Count; i++)
                {
                    dt.Rows.Add(new object[] { tableName, matchList[i].targetKey, matchList[i].sourceKey});
                }
                return true;
            }

            /// <summary>
            /// Stores the pair by ModelDeckId only; crudAction has no effect here, and nothing
            /// stops the same source id being added twice.
            /// </summary>
            public void Add(MergeModelDeckStruc sourceStruc, MergeModelDeckStruc targetStruc,
                MatchCrudAction crudAction = MatchCrudAction.Overwrite)
            {
                MergeModelDeckStrucMatchKeys mkKeys = new MergeModelDeckStrucMatchKeys();
                mkKeys.sourceKey = sourceStruc.ModelDeckId;
                mkKeys.targetKey = targetStruc.ModelDeckId;
                matchList.Add(mkKeys);
            }

            /// <summary>
            /// Searches by target id and returns a fresh struct whose only set field is
            /// ModelDeckId; every other field keeps its default. With pairs 5 to 12 and 7 to 12,
            /// asking for target 12 yields source 5, because FindIndex stops at the first hit. With
            /// no match the result is false and the out struct stays default.
            /// </summary>
            public bool GetSourceKey(MergeModelDeckStruc targetStruc, out MergeModelDeckStruc sourceStruc)
            {
                sourceStruc = new MergeModelDeckStruc();
                int idx = matchList.FindIndex(x => x.targetKey == targetStruc.ModelDeckId);
                if (idx < 0 || idx >= matchList.Count)
                    return false;
                sourceStruc.ModelDeckId = matchList[idx].sourceKey;
                return true;
            }
            /// <summary>
            /// Mirror of GetSourceKey: searches the sourceKey side and fills only ModelDeckId with
            /// the paired target id, or returns false with a default struct.
            /// </summary>
            public bool GetTargetKey(MergeModelDeckStruc sourceStruc, out MergeModelDeckStruc targetStruc)
            {
                targetStruc = new MergeModelDeckStruc();
                int idx = matchList.FindIndex(x => x.sourceKey == sourceStruc.ModelDeckId);
                if (idx < 0 || idx >= matchList.Count)
                    return false;
                targetStruc.ModelDeckId = matchList[idx].targetKey;
                return true;
            }

            /// <summary>
            /// Every deck is inserted, never skipped: the status becomes Insert and the source
            /// ModelDeckId is replaced by -1, so no source id remains in the struct.
            /// </summary>
            public void SetInsertFields(ref MergeModelDeckStruc struc, out SkipInsertOptions skipInsert)
            {
                skipInsert = SkipInsertOptions.insertRecord;
                struc.Status = RecordStatus.Insert;
                struc.ModelDeckId = -1;
            }

            /// <summary>
            /// No deck ever reports a unique-key conflict here; both out strings are empty and the
            /// answer is false.
            /// </summary>
            public bool IsDatabaseUniqueConflict(MergeModelDeckStruc struc, out string tableFieldName, out string uniqueConflict)
            {
                tableFieldName = string.Empty;
                uniqueConflict = string.Empty;
                return (false);
            }

            /// <summary>
            /// errorMsg is filled before the call so the caller has the label text whether or not
            /// uniqueness fails. The label is copied out, adjusted by MergeCls.MakeUnique against
            /// targetList using the label comparer below, and written back only on success; on
            /// failure struc keeps its old label.
            /// </summary>
            public bool MakeUnique(ref List<MergeModelDeckStruc> targetList, ref MergeModelDeckStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
            {
                errorMsg = struc.Label + " in ModelDeck.";
                string label = struc.Label;
                // Supplies the label comparison, the length limit and the label write-back that
                // MergeCls.MakeUnique is given.
                MergeModelDeckCompareStrucLabelString mkCompStrucLabelStr = new MergeModelDeckCompareStrucLabelString();
                if (!_mergeCls.MakeUnique<MergeModelDeckStruc>(this, targetList, mkCompStrucLabelStr, ref label, struc, targetListUpdateIdx))
                    return (false);
                struc.Label = label;
                return (true);
            }

            /// <summary>
            /// Rewrites each source foreign key into its target value in the order unit, product,
            /// link-date product, link-date case. A key of zero or below counts as absent and is
            /// left as it is. The first key without a match stops the method with false and a
            /// message; because sourceStruc is passed by ref, keys rewritten before that point stay
            /// rewritten. Example: UnitId 4 mapped to 9 and an unmatched CorpProductId 3 leave
            /// UnitId 9 and return false.
            /// </summary>
            public bool TranslateForeignKeys(ref MergeModelDeckStruc sourceStruc, out string errorMsg)
            {
                errorMsg = string.Empty;

                if (sourceStruc.UnitId > 0)
                {
                    // Only the key field of the reused scratch value is set before the lookup; its
                    // other fields keep whatever the previous call left in them.
                    preCorpUnitStruc.CorpUnitId = sourceStruc.UnitId;

                    if (!_iMatchKeysCorpUnit.GetTargetKey(preCorpUnitStruc, out postCorpUnitStruc))
                    {
                        errorMsg = "ToUnit (" + sourceStruc.UnitId.ToString() + ") in modelattributes not found. No parent CorpUnit record.";
                        return (false);
                    }
                    sourceStruc.UnitId = postCorpUnitStruc.CorpUnitId;
                }



                // The deck's own product goes through the CorpProduct match keys; the same keys
                // serve the link-date product below.
                if (sourceStruc.CorpProductId > 0)
                {
                    preCorpProductStruc.CorpProductId = sourceStruc.CorpProductId;

                    if (!_iMatchCorpProduct.GetTargetKey(preCorpProductStruc, out postCorpProductStruc))
                    {
                        errorMsg = "CorpProductId (" + sourceStruc.CorpProductId.ToString() + ") in ModelDeck not found.  No parent CorpProduct record.";
                        return (false);
                    }
                    sourceStruc.CorpProductId = postCorpProductStruc.CorpProductId;
                }

               
                // The link date carries its own product key, translated through the same
                // CorpProduct match keys as the deck's product.
                if (sourceStruc.LinkDate.ProductId > 0)
                {
                    preCorpProductStruc.CorpProductId = sourceStruc.LinkDate.ProductId;

                    if (!_iMatchCorpProduct.GetTargetKey(preCorpProductStruc, out postCorpProductStruc))
                    {
                        errorMsg = "ProductId in the linked date (" + sourceStruc.LinkDate.ProductId.ToString() + ") in ModelDeck not found.  No parent CorpProduct record.";
                        return (false);
                    }
                    sourceStruc.LinkDate.ProductId = postCorpProductStruc.CorpProductId;
                }
                if (sourceStruc.LinkDate.CaseCaseId > 0)
                {
                    // The case lookup is keyed by SourceCaseId and its result is read from
                    // TargetCaseId of the returned match.
                    preCaseCasesStruc.SourceCaseId = sourceStruc.LinkDate.CaseCaseId;

                    if (!_IMatchCaseCases.GetTargetKey(preCaseCasesStruc, out postCaseCasesStruc))
                    {
                        errorMsg = "CaseCaseId in the linked date (" + sourceStruc.LinkDate.CaseCaseId.ToString() + ") in ModelDeck not found.  No parent CorpProduct record.";
                        return (false);
                    }
                    sourceStruc.LinkDate.CaseCaseId = postCaseCasesStruc.TargetCaseId;
                }

                return true;
            }

            /// <summary>
            /// Always false: nothing further is done for a deck once it has been inserted.
            /// </summary>
            public bool AfterInsert(ref MergeModelDeckStruc insertedStruc, MergeModelDeckStruc origStruc)
            {
                return (false);
            }
        }
        #endregion


        #region Merge Classes
        /// <summary>
        /// Orders segments by Sequence, then Length, then SegmentValue, all ascending; the deck
        /// comparers sort segment lists with it before pairing them up. Example: a segment with
        /// Sequence 1 and Length 2 sorts before one with Sequence 1 and Length 3, whatever their
        /// values.
        /// </summary>
        public class CompareModelSegments : IComparer<MergeModelDeckSegmentStruc>
        {

            int IComparer<MergeModelDeckSegmentStruc>.Compare(MergeModelDeckSegmentStruc s, MergeModelDeckSegmentStruc t)
            {

                if (s.Sequence > t.Sequence)
                    return 1;
                if (s.Sequence < t.Sequence)
                    return -1;
                if (s.Length > t.Length)
                    return 1;
                if (s.Length < t.Length)
                    return -1;
                if (s.SegmentValue > t.SegmentValue)
                    return 1;
                if (s.SegmentValue < t.SegmentValue)
                    return -1;

                return 0;
            }
        }

        /// <summary>
        /// Orders link dates field by field: CaseCaseId, LinkDate, LinkType, Offset, ProductId,
        /// LinkSegment, CumVal. The first differing field decides the sign, so two link dates
        /// compare as 0 only when all seven fields agree.
        /// </summary>
        public class CompareLinkDateStruc : IComparer<CorpLinkDateStruc>
        {
            int IComparer<CorpLinkDateStruc>.Compare(CorpLinkDateStruc s, CorpLinkDateStruc t)
            {
                if (s.CaseCaseId > t.CaseCaseId)
                    return 1;
                if (s.CaseCaseId < t.CaseCaseId)
                    return -1;
                if (s.LinkDate > t.LinkDate)
                    return 1;
                if (s.LinkDate < t.LinkDate)
                    return -1;
                if (s.LinkType > t.LinkType)
                    return 1;
                if (s.LinkType < t.LinkType)
                    return -1;
                if (s.Offset > t.Offset)
                    return 1;
                if (s.Offset < t.Offset)
                    return -1;
                if (s.ProductId > t.ProductId)
                    return 1;
                if (s.ProductId < t.ProductId)
                    return -1;
                if (s.LinkSegment > t.LinkSegment)
                    return 1;
                if (s.LinkSegment < t.LinkSegment)
                    return -1;
                if (s.CumVal > t.CumVal)
                    return 1;
                if (s.CumVal < t.CumVal)
                    return -1;


                return 0;
            }
        }

        /// <summary>
        /// Full equality of two decks for matching. Checks run from deck type and product through
        /// the label, published flag, action, cap settings, currency, unit and link date, then the
        /// segments; the first difference decides the sign and 0 means every checked field agrees.
        /// </summary>
        public class FullMergeModelDeckMergeComparer : IComparer<MergeModelDeckStruc>
        {
            IComparer<MergeModelDeckSegmentStruc> segComparer = new CompareModelSegments();
            IComparer<CorpLinkDateStruc> linkDateComparer = new CompareLinkDateStruc();

            int IComparer<MergeModelDeckStruc>.Compare(MergeModelDeckStruc sourceStruc, MergeModelDeckStruc targetStruc)
            {
                int retVal = 0;

        
                

                if (sourceStruc.DeckTypeId > targetStruc.DeckTypeId)
                    return 1;
                if (sourceStruc.DeckTypeId < targetStruc.DeckTypeId)
                    return -1;
                if (sourceStruc.CorpProductId > targetStruc.CorpProductId)
                    return 1;
                if (sourceStruc.CorpProductId < targetStruc.CorpProductId)
                    return -1;

                // The label check ignores case, so labels "Base" and "BASE" do not separate two
                // decks.
                retVal = string.Compare(sourceStruc.Label, targetStruc.Label, true);
                if (retVal != 0)
                    return retVal;

                // A published deck ranks after an unpublished one; the same true-after-false rule
                // holds for every bool check below.
                if (sourceStruc.IsPublished && !targetStruc.IsPublished)
                    return 1;
                if (!sourceStruc.IsPublished && targetStruc.IsPublished)
                    return -1;
                if (sourceStruc.Action > targetStruc.Action)
                    return 1;
                if (sourceStruc.Action < targetStruc.Action)
                    return -1;
                if (sourceStruc.CapValue > targetStruc.CapValue)
                    return 1;
                if (sourceStruc.CapValue < targetStruc.CapValue)
                    return -1;
                if (sourceStruc.DoNotApplyCap && !targetStruc.DoNotApplyCap)
                    return 1;
                if (!sourceStruc.DoNotApplyCap && targetStruc.DoNotApplyCap)
                    return -1;
                if (sourceStruc.FixedEscalation && !targetStruc.FixedEscalation)
                    return 1;
                if (!sourceStruc.FixedEscalation && targetStruc.FixedEscalation)
                    return -1;
                if (sourceStruc.UntilMajorCap && !targetStruc.UntilMajorCap)
                    return 1;
                if (!sourceStruc.UntilMajorCap && targetStruc.UntilMajorCap)
                    return -1;
                if (sourceStruc.CurrencyId > targetStruc.CurrencyId)
                    return 1;
                if (sourceStruc.CurrencyId < targetStruc.CurrencyId)
                    return -1;
                if (sourceStruc.UnitId > targetStruc.UnitId)
                    return 1;
                if (sourceStruc.UnitId < targetStruc.UnitId)
                    return -1;


                // Link dates are compared in full with CompareLinkDateStruc before any segment is
                // examined.
                retVal = linkDateComparer.Compare(sourceStruc.LinkDate, targetStruc.LinkDate);
                if (retVal != 0)
                    return retVal;

                // A difference in segment count decides before content is looked at: a deck with 3
                // segments ranks after one with 2, whatever the values.
                if (sourceStruc.SegmentList.Count > targetStruc.SegmentList.Count)
                    return 1;
                if (sourceStruc.SegmentList.Count < targetStruc.SegmentList.Count)
                    return -1;

                // Both lists are sorted in place on every call, so the decks passed in come back
                // with SegmentList reordered by Sequence, and the stored order of segments never
                // affects the result. Example: source segments with Sequence 2 then 1 and target
                // segments with Sequence 1 then 2 compare equal once sorted.
                sourceStruc.SegmentList.Sort(segComparer);
                targetStruc.SegmentList.Sort(segComparer);
                for (int i = 0; i < sourceStruc.SegmentList.Count; i++)
                {
                    retVal = segComparer.Compare(sourceStruc.SegmentList[i], targetStruc.SegmentList[i]);
                    if (retVal != 0)
                        return retVal;
                }

                return 0;   // Perfect Match!
            }
        }


        /// <summary>
        /// Looser match used alongside the full comparer: the same checks without CapValue,
        /// DoNotApplyCap, FixedEscalation, UntilMajorCap, CurrencyId and UnitId. A pair that
        /// compares 0 here but not under the full comparer differs only in those six fields.
        /// </summary>
        public class PartialMergeModelDeckMergeComparer : IComparer<MergeModelDeckStruc>
        {
        
            IComparer<MergeModelDeckSegmentStruc> segComparer = new CompareModelSegments();
            IComparer<CorpLinkDateStruc> linkDateComparer = new CompareLinkDateStruc();

            int IComparer<MergeModelDeckStruc>.Compare(MergeModelDeckStruc sourceStruc, MergeModelDeckStruc targetStruc)
            {
                int retVal = 0;

               
              

                if (sourceStruc.DeckTypeId > targetStruc.DeckTypeId)
                    return 1;
                if (sourceStruc.DeckTypeId < targetStruc.DeckTypeId)
                    return -1;
                if (sourceStruc.CorpProductId > targetStruc.CorpProductId)
                    return 1;
                if (sourceStruc.CorpProductId < targetStruc.CorpProductId)
                    return -1;

                retVal = string.Compare(sourceStruc.Label, targetStruc.Label, true);
                if (retVal != 0)
                    return retVal;

                if (sourceStruc.IsPublished && !targetStruc.IsPublished)
                    return 1;
                if (!sourceStruc.IsPublished && targetStruc.IsPublished)
                    return -1;
                if (sourceStruc.Action > targetStruc.Action)
                    return 1;
                if (sourceStruc.Action < targetStruc.Action)
                    return -1;

                // Link dates and segments are still compared in full, so a change to any segment
                // breaks even a partial match.
                retVal = linkDateComparer.Compare(sourceStruc.LinkDate, targetStruc.LinkDate);
                if (retVal != 0)
                    return retVal;

                if (sourceStruc.SegmentList.Count > targetStruc.SegmentList.Count)
                    return 1;
                if (sourceStruc.SegmentList.Count < targetStruc.SegmentList.Count)
                    return -1;

                // Sorts both segment lists in place, with the same side effect on the callers'
                // decks as in the full comparer.
                sourceStruc.SegmentList.Sort(segComparer);
                targetStruc.SegmentList.Sort(segComparer);
                for (int i = 0; i < sourceStruc.SegmentList.Count; i++)
                {
                    retVal = segComparer.Compare(sourceStruc.SegmentList[i], targetStruc.SegmentList[i]);
                    if (retVal != 0)
                        return retVal;
                }

                return 0;   // Perfect Match!
            }
        }

        /// <summary>
        /// Label access for MergeCls.MakeUnique: compares a deck label with a candidate string,
        /// reports the length limit and writes the chosen label back into the deck.
        /// </summary>
        public class MergeModelDeckCompareStrucLabelString : ICompareStrucString<MergeModelDeckStruc>
        {
            int ICompareStrucString<MergeModelDeckStruc>.CompareStrucString(MergeModelDeckStruc x, string y)
            {
                // Case-sensitive comparison, unlike the case-insensitive label check in the deck
                // comparers: here "Base" and "base" count as different labels.
                return string.Compare(x.Label, y);
            }

            public int MaxStringLength()
            {
                // Deck labels are limited to 60 characters.
                return 60;		// Maximum: "tblPublicModelDeck.dbo.ModelDeck.Label"
            }

            /// <summary>
            /// Writes the new label and marks the record changed, except that a record already
            /// marked Insert keeps its Insert status.
            /// </summary>
            void ICompareStrucString<MergeModelDeckStruc>.UpdateStruc(ref MergeModelDeckStruc x, string newStr)
            {
                x.Label = newStr;
                if (x.Status != RecordStatus.Insert)
                    x.Status = RecordStatus.Change;
            }
        }
        #endregion

        /// <summary>
        /// Function to compare Unmatched ModelDeckId in table with the Src and Trg table
        /// </summary>
        public static List<string> Check_IfCorpModelDeckMimatched(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, List<string> sLstUnmatched_ModelDeckIDSrc,
            string[,] s2DArr_NewModelAttb)
        {
            bool blIsExisits = false;
            string sPublished, sAction, sCapValue, sDoNotApplyCap, sCorpQualifierTypeId, sLinkDateId;
            string sFixedEscalation, sUnitId, sDunitId, sMdlDkIDSrc, sMdlDkIDTrg;
            string sPublishedTrg, sActionTrg, sCapValueTrg, sDoNotApplyCapTrg, sCorpQualifierTypeIdTrg, sLinkDateIdTrg;
            string sFixedEscalationTrg, sUnitIdTrg, sDunitIdTrg;
            string sTemp = "";
            try
            {
                // All compared values start empty, and the shared merge status message is cleared
                // before any work.
                sMdlDkIDSrc = sMdlDkIDTrg = sPublished = sAction = sCapValue = sDoNotApplyCap = sCorpQualifierTypeId = sLinkDateId = "";
                sFixedEscalation = sUnitId = sDunitId = "";
                sPublishedTrg = sActionTrg = sCapValueTrg = sDoNotApplyCapTrg = sCorpQualifierTypeIdTrg = sLinkDateIdTrg = "";
                sFixedEscalationTrg = sUnitIdTrg = sDunitIdTrg = "";
                MergeCls.sMsg_CaseMerge = "";
                // Row 0 column 0 of the array holds the pair count N as text, and rows 0 to N-1
                // hold a source id in column 1 and a target id in column 2, so row 0 is both the
                // count and the first pair. A count of 0 skips all work and returns the list
                // unchanged; non-numeric text throws and is wrapped below.
                if (Convert.ToInt32(s2DArr_NewModelAttb[0, 0]) > 0)
                {
                    // Every source id is tried against every target id, N times N lookups, so a
                    // source deck counts as matched if it equals any target deck in the array, not
                    // only its own row's partner.
                    for (int ic = 0; ic < Convert.ToInt32(s2DArr_NewModelAttb[0, 0]); ic++)
                    {
                        for (int ik = 0; ik < Convert.ToInt32(s2DArr_NewModelAttb[0, 0]); ik++)
                        {
                            sMdlDkIDSrc = s2DArr_NewModelAttb[ic, 1];
                            sMdlDkIDTrg = s2DArr_NewModelAttb[ik, 2];

                            blIsExisits = false;
                            // Source ids already in the unmatched list are skipped; the list is
                            // also the result, so ids added during this run are skipped on later
                            // passes as well.
                            if (sLstUnmatched_ModelDeckIDSrc.Count > 0)
                            {
                                blIsExisits = MergeCorporateDataCls.GetBol_SearchedValExistsinList(sMdlDkIDSrc, sLstUnmatched_ModelDeckIDSrc);
                            }
                            else
                            {
                                blIsExisits = false;
                            }
                            if (!blIsExisits)
                            {
                                DataTable dtModelDeckSrc = new DataTable();
                                DataTable dtModelDeckTrg = new DataTable();
                                // Both queries go through phdAdo: the source one reaches the
                                // source tables only through the sSourceServerDBName prefix, which
                                // is glued directly before "dbo.ModelDeck" and so must end with
                                // its own separator, while the target one uses the connection's
                                // own database. Each must return a row or Rows[0] throws, and that
                                // error is wrapped by the catch below.
                                sTemp = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM "
                                    + sSourceServerDBName + "dbo.ModelDeck where ModelDeckId = " + sMdlDkIDSrc + "";
                                dtModelDeckSrc = phdAdo.LoadDataTable(sTemp, "dbo.ModelDeck");
                                sTemp = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM "
                                    + "dbo.ModelDeck where ModelDeckId = " + sMdlDkIDTrg + "";
                                dtModelDeckTrg = phdAdo.LoadDataTable(sTemp, "dbo.ModelDeck");
                                // Values are compared as trimmed text; column 8, UntilMajorCap, is
                                // selected by the query but never copied out, so it takes no part
                                // in the comparison.
                                sPublished = dtModelDeckSrc.Rows[0][1].ToString().TrimEnd();
                                sPublishedTrg = dtModelDeckTrg.Rows[0][1].ToString().TrimEnd();
                                sAction = dtModelDeckSrc.Rows[0][2].ToString().TrimEnd();
                                sActionTrg = dtModelDeckTrg.Rows[0][2].ToString().TrimEnd();
                                sCapValue = dtModelDeckSrc.Rows[0][3].ToString().TrimEnd();
                                sCapValueTrg = dtModelDeckTrg.Rows[0][3].ToString().TrimEnd();
                                sDoNotApplyCap = dtModelDeckSrc.Rows[0][4].ToString().TrimEnd();
                                sDoNotApplyCapTrg = dtModelDeckTrg.Rows[0][4].ToString().TrimEnd();
                                sCorpQualifierTypeId = dtModelDeckSrc.Rows[0][5].ToString().TrimEnd();
                                sCorpQualifierTypeIdTrg = dtModelDeckTrg.Rows[0][5].ToString().TrimEnd();
                                sLinkDateId = dtModelDeckSrc.Rows[0][6].ToString().TrimEnd();
                                sLinkDateIdTrg = dtModelDeckTrg.Rows[0][6].ToString().TrimEnd();
                                sFixedEscalation = dtModelDeckSrc.Rows[0][7].ToString().TrimEnd();
                                sFixedEscalationTrg = dtModelDeckTrg.Rows[0][7].ToString().TrimEnd();
                                sUnitId = dtModelDeckSrc.Rows[0][9].ToString().TrimEnd();
                                sUnitIdTrg = dtModelDeckTrg.Rows[0][9].ToString().TrimEnd();
                                sDunitId = dtModelDeckSrc.Rows[0][10].ToString().TrimEnd();
                                sDunitIdTrg = dtModelDeckTrg.Rows[0][10].ToString().TrimEnd();


                                // All nine fields equal means the source deck has a match, and
                                // break ends the search over target rows for this source.
                                if (sPublished == sPublishedTrg && sAction == sActionTrg && sCapValue == sCapValueTrg && sDoNotApplyCap == sDoNotApplyCapTrg && sCorpQualifierTypeId == sCorpQualifierTypeIdTrg && sLinkDateId == sLinkDateIdTrg && sFixedEscalation == sFixedEscalationTrg && sUnitId == sUnitIdTrg && sDunitId == sDunitIdTrg)
                                {
                                    break;
                                }
                                else
                                {
                                    // The source id is recorded only after the last target row has
                                    // failed. Example: N = 3 and no equal target: ik 0 and 1 do
                                    // nothing, ik 2 satisfies 3 == 2 + 1 and the source id is
                                    // appended.
                                    if (Convert.ToInt32(s2DArr_NewModelAttb[0, 0]) == ik + 1)
                                    {
                                        //Unmatched record
                                        sLstUnmatched_ModelDeckIDSrc.Add(sMdlDkIDSrc);
                                    }
                                }
                            }
                        }

                    }
                }
                // Returns the same list object that was passed in, now possibly extended.
                return sLstUnmatched_ModelDeckIDSrc;
            }
            catch (Exception Ex)
            {
                // Any failure, including a missing row or a bad count, is rethrown wrapped with
                // the method name.
                throw (new Exception("Error in Check_IfCorpModelDeckMimatched().", Ex));
            }
        }

        
        /// <summary>
        /// Function to compare Unmatched ModelDeckIditems in table with the Src and Trg table -ModelDeckSegment table comaparison
        /// </summary>
        public static List<string> Check_IfCorpModelDeckSegmentMismatched(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, List<string> sLstUnmatched_ModelDeckIDSrc,
            string[,] s2DArr_NewModelAttb)
        {
            bool blIsExisits = false;
            string sSequenceTrg, sModelDeckIDsrc, sTemp, sSequence, sCChgSrc, sCChgTrg, sSegVal;
            string sModelDeckIDTrg;
            try
            {
                sTemp = sSequence = sCChgSrc = sCChgTrg = sModelDeckIDsrc = sModelDeckIDTrg = sSequenceTrg = sSegVal = "";
                MergeCls.sMsg_CaseMerge = "";
                // Same array layout as the deck check, but here each source id is compared only
                // with the target id on its own row.
                if (Convert.ToInt32(s2DArr_NewModelAttb[0, 0]) > 0)
                {
                    for (int ic = 0; ic < Convert.ToInt32(s2DArr_NewModelAttb[0, 0]); ic++)
                    {

                        sModelDeckIDsrc = s2DArr_NewModelAttb[ic, 1];
                        sModelDeckIDTrg = s2DArr_NewModelAttb[ic, 2];
                        blIsExisits = false;

                        if (sLstUnmatched_ModelDeckIDSrc.Count > 0)
                        {
                            blIsExisits = MergeCorporateDataCls.GetBol_SearchedValExistsinList(sModelDeckIDsrc, sLstUnmatched_ModelDeckIDSrc);
                        }
                        else
                        {
                            blIsExisits = false;
                        }
                        if (!blIsExisits)
                        {
                            DataTable dtModelDeckSegmentSrc = new DataTable();
                            // Source segments come through phdAdo with the source database prefix;
                            // a source deck without segments adds nothing to the list.
                            sTemp = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM "
                                + sSourceServerDBName + "Model.DeckSegment where ModelDeckId = " + sModelDeckIDsrc + "";
                            dtModelDeckSegmentSrc = phdAdo.LoadDataTable(sTemp, "Model.DeckSegment");
                            if (dtModelDeckSegmentSrc.Rows.Count > 0)
                            {

                                int ij = 0;
                                // Every source segment needs some equal target segment; the target
                                // segments are reloaded from the database for each source segment
                                // and scanned from the first row.
                                foreach (DataRow itmDtMdlAttbSrc in dtModelDeckSegmentSrc.Rows)
                                {
                                    DataTable dtModelDeckSegmentTrg = new DataTable();
                                    sTemp = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM "
                                        + "Model.DeckSegment where ModelDeckId = " + sModelDeckIDTrg + "";
                                    dtModelDeckSegmentTrg = phdAdo.LoadDataTable(sTemp, "Model.DeckSegment");
                                    // A target deck with no segments yields no comparison at all,
                                    // so the source id is not recorded even when the source deck
                                    // has segments.
                                    if (dtModelDeckSegmentTrg.Rows.Count > 0)
                                    {
                                        int ik = 0;
                                        foreach (DataRow itmDtMdlAttbTrg in dtModelDeckSegmentTrg.Rows)
                                        {
                                            sSequence = dtModelDeckSegmentSrc.Rows[ij][2].ToString().TrimEnd();
                                            sSequenceTrg = dtModelDeckSegmentTrg.Rows[ik][2].ToString().TrimEnd();

                                            sCChgSrc = dtModelDeckSegmentSrc.Rows[ij][3].ToString().TrimEnd();
                                            sCChgTrg = dtModelDeckSegmentTrg.Rows[ik][3].ToString().TrimEnd();
                                            sSegVal = dtModelDeckSegmentSrc.Rows[ij][4].ToString().TrimEnd();
                                            sTemp = dtModelDeckSegmentTrg.Rows[ik][4].ToString().TrimEnd();

                                            // Sequence, Length and SegmentValue must all match as
                                            // trimmed text; sTemp is reused to hold the target
                                            // SegmentValue.
                                            if (sSequence == sSequenceTrg && sCChgSrc == sCChgTrg && sSegVal == sTemp)
                                            {
                                                ik = 0;
                                                break;
                                            }
                                            else
                                            {
                                                // Recorded only when the last target segment fails.
                                                // Because this runs once per source segment, a deck
                                                // with two unmatched segments is appended twice.
                                                // Example: source segments A and B against target
                                                // segment C: A fails at C and is added, then B fails
                                                // at C and the same id is added again.
                                                if (dtModelDeckSegmentTrg.Rows.Count == ik + 1)
                                                {
                                                    //Unmatched record
                                                    sLstUnmatched_ModelDeckIDSrc.Add(sModelDeckIDsrc);
                                                }
                                            }
                                            ik++;
                                        }
                                    }
                                    ij++;
                                }
                            }
                        }
                    }
                }
                // Returns the caller's list, extended in place.
                return sLstUnmatched_ModelDeckIDSrc;
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Check_IfCorpModelDeckSegmentMismatched().", Ex));
            }
        }

        /// <summary>
        /// Function to insert the New ModelAttributes , and Updates Existing ModelAttributes and Deck , Deckseg
        /// </summary>
        public static bool Add_Corp_New_Existing_ModelAttbDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
            string sSourceServerDBName, string[,] s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs,
            string[,] s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs)
        {
            string sSqlQuery = "";
            int sCntr = 0;
            string[,] s2dArr_ModelDeck = new string[3, 3];
            List<string> sLst_MdlDkSrc = new List<string>();
            try
            {
               
                // Prepares the source-to-target deck id table in the target database; every later
                // step in this method reads or writes it.
                MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdoTarget, "TempMergeCorp_ModelDeckIDAdded",
                       "Model.Deck", "ModelDeckId", "ModelDeckIdSrc", "ModelDeckIdTrg", "IsNewModelDeckIdAdded");


                // New decks are handled only when the count at [0,0] of the new-deck array is
                // positive and the id table exists.
                if (Convert.ToInt32(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    // dbo.sysobjects has a row for an object only if it exists, so a count above 0
                    // means PhdMerge.TempMergeCorp_ModelDeckIDAdded is present.
                    sSqlQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id(" + "'PhdMerge.TempMergeCorp_ModelDeckIDAdded'" + ")";
                    if (phdAdoTarget.ExecuterScalar<int>(sSqlQuery, CommandType.Text) > 0)
                    {
                        sSqlQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id(" + "'PhdMerge.TempMergeCorp_ModelDeckIDAdded'" + ")";
                        if (phdAdoTarget.ExecuterScalar<int>(sSqlQuery, CommandType.Text) > 0)
                        {
                            // To add InsertNew_ModelDeckSeg,Corp_New_ModelDeck(Model.Deck)
                            if (System.Convert.ToInt32(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                            {
                                // Collects the source ids from column 1 of rows 0 to N-1.
                                for (sCntr = 0; sCntr < System.Convert.ToInt32(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[0, 0]); sCntr++)
                                {
                                    sLst_MdlDkSrc.Add(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[sCntr, 1]);
                                }
                                // Decks go first: Add_Corp_New_ModelDeckVals writes a map row with
                                // flag 1 for each deck it inserts, and the segment and attribute
                                // steps read those rows to find target ids.
                                Add_Corp_New_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs);
                                // Reads back the flag-1 map rows as a 2D array, which
                                // Add_Corp_Model_DeckSegment uses both for the source id list and
                                // for translating each segment's deck id.
                                sSqlQuery = "SELECT ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded FROM " +
                                "PhdMerge.TempMergeCorp_ModelDeckIDAdded where IsNewModelDeckIdAdded = " + "1" + "";
                                s2dArr_ModelDeck = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSqlQuery, phdAdoTarget,
                                    "PhdMerge.TempMergeCorp_ModelDeckIDAdded");
                                Add_Corp_Model_DeckSegment(phdAdoSource, phdAdoTarget, sSourceServerDBName,
                                    s2dArr_ModelDeck);
                            }

                            //To add TRG end - New Model Attributes , changed to List
                            sLst_MdlDkSrc = MergeCorporateDataCls.LoadList_From2DArr(1, s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs);
                            // The source id list is rebuilt from column 1 of the new-deck array;
                            // each of its ids must already have a map row, written by the deck
                            // step above.
                            Add_TRG_New_ModelAttributes(phdAdoSource, phdAdoTarget, sSourceServerDBName, sLst_MdlDkSrc);
                        }
                    }
                }
                // Existing pairs are compared and, where they differ, copied as new decks; this
                // branch also requires the id table.
                if (System.Convert.ToInt32(s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    sSqlQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id(" + "'PhdMerge.TempMergeCorp_ModelDeckIDAdded'" + ")";
                    if (phdAdoTarget.ExecuterScalar<int>(sSqlQuery, CommandType.Text) > 0)
                    {
                        Add_Existing_MdlAttbDkSegVals(phdAdoSource, phdAdoTarget, sSourceServerDBName,
                                        s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs);
                        sSqlQuery = "SELECT ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded FROM " +
                            "PhdMerge.TempMergeCorp_ModelDeckIDAdded where IsNewModelDeckIdAdded = " + "0" + "";
                        s2dArr_ModelDeck = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSqlQuery, phdAdoTarget,
                            "PhdMerge.TempMergeCorp_ModelDeckIDAdded");
                    }
                }
                    // Returns true on completion; every failure surfaces as a wrapped exception
                    // rather than as false.
                    return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_Corp_New_Existing_ModelAttbDeckVals().", Ex));
            }
        }

        /// <summary>
        /// Function to Add Cases Override Static Var
        /// </summary>
        public static int Add_New_MergeCorpOverrideStaticVar(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            string sQString, sCorpStaticVariableId, sLabel, sTypeOf, sIsCashFormula, sModelDeckId, sXmal, sCanOverride;
            string sTemp = "";
            try
            {
                sCorpStaticVariableId = sLabel = sTypeOf = sIsCashFormula = sModelDeckId = sXmal = sCanOverride = "";

                // The shared status message is cleared first, so it stays empty when no row is
                // merged.
                MergeCls.sMsg_CaseMerge = "";
                // Staging table built in the column order of the source query; its rows are
                // bulk-inserted into the target in one call.
                System.Data.DataTable dtOverrideStaticVar = new System.Data.DataTable();
                dtOverrideStaticVar.Columns.Add("CorpStaticVariableId", typeof(int));
                dtOverrideStaticVar.Columns.Add("Label", typeof(string));
                dtOverrideStaticVar.Columns.Add("TypeOf", typeof(int));
                dtOverrideStaticVar.Columns.Add("IsCashFormula", typeof(int));
                dtOverrideStaticVar.Columns.Add("ModelDeckId", typeof(int));
                dtOverrideStaticVar.Columns.Add("xmal", typeof(string));
                dtOverrideStaticVar.Columns.Add("CanOverride", typeof(int));


                // Reads every source static variable with no filter; the source database is
                // reached through the sSourceServerDBName prefix.
                sQString = "SELECT CorpStaticVariableId,Label,TypeOf,IsCashFormula,ModelDeckId,xmal,CanOverride" +
                    " FROM " + sSourceServerDBName + "Corp.StaticVariable";

                //entire Src data get to list
                int iCount, i;
                System.Data.DataTable dtMergeCorpOverrideStaticVarSrc = new System.Data.DataTable();
                dtMergeCorpOverrideStaticVarSrc = phdAdoSource.LoadDataTable(sQString, "Cases.OverrideStaticVar");

                if (dtMergeCorpOverrideStaticVarSrc.Rows.Count > 0)
                {
                    i = iCount = 0;
                    foreach (DataRow itmDt in dtMergeCorpOverrideStaticVarSrc.Rows)
                    {
                        // The id column gets the running counter, which starts at 0 and drops by
                        // one per row: three rows receive ids 0, -1 and -2, never the source ids.
                        sCorpStaticVariableId = i.ToString();
                        sLabel = dtMergeCorpOverrideStaticVarSrc.Rows[iCount][1].ToString().TrimEnd();
                        sTypeOf = dtMergeCorpOverrideStaticVarSrc.Rows[iCount][2].ToString().TrimEnd();
                        // TypeOf, IsCashFormula and CanOverride are each passed through
                        // Convert.ToInt32; text that is not an integer throws and aborts the whole
                        // step before anything is inserted.
                        int j = Convert.ToInt32(sTypeOf);

                        sIsCashFormula = dtMergeCorpOverrideStaticVarSrc.Rows[iCount][3].ToString().TrimEnd();
                        int k = Convert.ToInt32(sIsCashFormula);

                        // ModelDeckId is copied as the source value, with no translation to a
                        // target deck id.
                        sModelDeckId = dtMergeCorpOverrideStaticVarSrc.Rows[iCount][4].ToString().TrimEnd();
                        sXmal = dtMergeCorpOverrideStaticVarSrc.Rows[iCount][5].ToString().TrimEnd();
                        sCanOverride = dtMergeCorpOverrideStaticVarSrc.Rows[iCount][6].ToString().TrimEnd();
                        int l = Convert.ToInt32(sCanOverride);

                        // Values are added as strings, and DataTable converts them to the column
                        // types, so a value that does not convert throws at this point.
                        dtOverrideStaticVar.Rows.Add(sCorpStaticVariableId, sLabel, sTypeOf, sIsCashFormula, sModelDeckId, sXmal, sCanOverride);

                        i--;
                        iCount++;
                    }
                }

                // The bulk insert runs once for all rows and only when the source had any; the
                // success message is set only after it returns.
                if (dtOverrideStaticVar.Rows.Count > 0)
                {

                    phdAdoTarget.bulkInsert("Corp.StaticVariable", dtOverrideStaticVar, false);
                    MergeCls.sMsg_CaseMerge = "Cases Override Static Var  Data Merged.";
                }
                // Returns 1 whenever no exception occurs, including when the source table is
                // empty.
                return (1);
            }
            catch (Exception Ex)
            {
                // On failure the status message holds the full exception text before the wrapped
                // exception is thrown.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_New_MergeCorpOverrideStaticVar()." + Ex.ToString();
                throw (new Exception("Error in Add_New_MergeCorpOverrideStaticVar().", Ex));
            }
        }

        /// <summary>
        /// function to Update  ModelAttributes,Deck,Deckseg to Target DB from Src
        /// </summary>
        public static bool Add_Existing_MdlAttbDkSegVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
            string sSourceServerDBName, string[,] s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs)
        {
            string sSqlQuery = "";
            List<string> sLst_MdlDkSrc = new List<string>();
            string sExistingAttrSrc, sExistingAttrTrg;
            bool bliSmatched = false;
            try
            {
                string sMdlDkSrcLbl, sMdlDkTrgLbl, sMdlDkSrcPductId, sMdlDkTrgPductId, sMdlDkSrcDkTypId,
                    sMdlDkTrgDkTyId, sMdlDkSrcUntId, sMdlDkTrgUntId;
                string sMdlDkSrcCurId, sMdlDkTrgCurId, sSRCMdlDkID, sTRGMdlDkID;
                string sMdlDkSrcCV, sMdlDkSrcDNAC, sMdlDkSrcCTI, sMdlDkSrcLID, sMdlDkSrcFE, sMdlDkSrcUMC, sMdlDkSrcUId, sMdlDkSrcDUId;
                string sMdlDkTrgCV, sMdlDkTrgDNAC, sMdlDkTrgCTI, sMdlDkTrgLID, sMdlDkTrgFE, sMdlDkTrgUMC, sMdlDkTrgUId, sMdlDkTrgDUId;
                string sCapValueSrc, sDoNotApplyCapSrc, sCorpQualifierTypeIdSrc, sLinkDateIdSrc, sFixedEscalationSrc;
                string sUntilMajorCapSrc, sUnitIdSrc, sDunitIdSrc;
                string sCapValueTrg, sDoNotApplyCapTrg, sCorpQualifierTypeIdTrg, sLinkDateIdTrg, sFixedEscalationtTrg;
                string sUntilMajorCapTrg, sUnitIdtTrg, sDunitIdtTrg;
                string sLinkDateSrc, sLinkDateTrg;
                sCapValueSrc = sDoNotApplyCapSrc = sCorpQualifierTypeIdSrc = sLinkDateIdSrc = sFixedEscalationSrc = sUntilMajorCapSrc = sUnitIdSrc = sDunitIdSrc = "";
                sCapValueTrg = sDoNotApplyCapTrg = sCorpQualifierTypeIdTrg = sLinkDateIdTrg = sFixedEscalationtTrg = sUntilMajorCapTrg = sUnitIdtTrg = sDunitIdtTrg = "";
                sMdlDkSrcLbl = sMdlDkTrgLbl = sMdlDkSrcPductId = sMdlDkTrgPductId = sMdlDkSrcDkTypId = sMdlDkTrgDkTyId = sMdlDkSrcUntId = sMdlDkTrgUntId = "";
                sMdlDkSrcCurId = sMdlDkTrgCurId = sMdlDkSrcCV = sMdlDkSrcDNAC = sMdlDkSrcCTI = sMdlDkSrcLID = sMdlDkSrcFE = sMdlDkSrcUMC = sMdlDkSrcUId = sMdlDkSrcDUId = sSRCMdlDkID = sTRGMdlDkID = "";
                sMdlDkTrgCV = sMdlDkTrgDNAC = sMdlDkTrgCTI = sMdlDkTrgLID = sMdlDkTrgFE = sMdlDkTrgUMC = sMdlDkTrgUId = sMdlDkTrgDUId = "";
                sLinkDateSrc = sLinkDateTrg = "";

                // These column layouts are replaced by whatever LoadDataTable returns below.
                System.Data.DataTable dtMdlAttb_DK_DS_Src = new System.Data.DataTable();
                dtMdlAttb_DK_DS_Src.Columns.Add("CapValue", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("DoNotApplyCap", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("CorpQualifierTypeId", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("FixedEscalation", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("LinkDateId", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("UntilMajorCap", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("UnitId", typeof(string));
                dtMdlAttb_DK_DS_Src.Columns.Add("DUnitId", typeof(string));

                System.Data.DataTable dtMdlAttb_DK_DS_Target = new System.Data.DataTable();
                dtMdlAttb_DK_DS_Target.Columns.Add("CapValue", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("DoNotApplyCap", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("CorpQualifierTypeId", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("FixedEscalation", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("LinkDateId", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("UntilMajorCap", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("UnitId", typeof(string));
                dtMdlAttb_DK_DS_Target.Columns.Add("DUnitId", typeof(string));

                // For each existing source/target pair, decides whether the source deck differs
                // from its target in deck fields or segments. A differing deck is copied into the
                // target as a new deck with new segments and attributes, and an identical one is
                // only recorded in the id table.
                if (System.Convert.ToInt32(s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    for (int intCounter = 0; intCounter < System.Convert.ToInt32(s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]); intCounter++)
                    {
                        bliSmatched = false;
                        sSRCMdlDkID = s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 1];

                        //sqlquery for Src
                        sSqlQuery = "SELECT distinct MdlDk.CapValue,MdlDk.DoNotApplyCap,MdlDk.CorpQualifierTypeId,MdlDk.LinkDateId,MdlDk.FixedEscalation,MdlDk.UntilMajorCap,MdlDk.UnitId,MdlDk.DUnitId" +
                        " from " + sSourceServerDBName + "Model.Attributes MdlAtb " +
                            "Inner Join Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
                        "WHERE MdlDk.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 1] + "";
                        // The query joins Model.Attributes to Model.Deck, so a row comes back only
                        // when the deck has an attribute row; only the Model.Attributes name
                        // carries the source prefix.
                        dtMdlAttb_DK_DS_Src = phdAdoSource.LoadDataTable(sSqlQuery, "Model.Attributes");

                        if (dtMdlAttb_DK_DS_Src.Rows.Count > 0)
                        {
                            int iloopCount = 0;
                            foreach (DataRow itmDataRow in dtMdlAttb_DK_DS_Src.Rows)
                            {
                                // Columns follow the SELECT order: 0 CapValue, 1 DoNotApplyCap, 2
                                // CorpQualifierTypeId, 3 LinkDateId, 4 FixedEscalation, 5
                                // UntilMajorCap, 6 UnitId, 7 DUnitId.
                                sMdlDkSrcCV = dtMdlAttb_DK_DS_Src.Rows[iloopCount][0].ToString().TrimEnd();

                                sMdlDkSrcDNAC = dtMdlAttb_DK_DS_Src.Rows[iloopCount][1].ToString().TrimEnd();
                                // Bit columns arrive as "True" or "False" text; anything other
                                // than "True", including the empty text of a NULL, becomes "0".
                                if (sMdlDkSrcDNAC == "True")
                                    sMdlDkSrcDNAC = "1";
                                else
                                    sMdlDkSrcDNAC = "0";

                                sMdlDkSrcCTI = dtMdlAttb_DK_DS_Src.Rows[iloopCount][2].ToString().TrimEnd();
                                // Column 3 is the LinkDateId; it is held in
                                // sCorpQualifierTypeIdSrc and used to fetch the LinkDate value, so
                                // link dates are compared by that value rather than by their ids.
                                sCorpQualifierTypeIdSrc = dtMdlAttb_DK_DS_Src.Rows[iloopCount][3].ToString().TrimEnd();
                                sSqlQuery = "SELECT distinct LinkDate from " + sSourceServerDBName + "Corp.LinkDate where LinkDateId = " + sCorpQualifierTypeIdSrc + "";
                                sLinkDateSrc = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, sSqlQuery);
                                sFixedEscalationSrc = dtMdlAttb_DK_DS_Src.Rows[iloopCount][4].ToString().TrimEnd();
                                if (sFixedEscalationSrc == "True")
                                    sFixedEscalationSrc = "1";
                                else
                                    sFixedEscalationSrc = "0";
                                sMdlDkSrcUMC = dtMdlAttb_DK_DS_Src.Rows[iloopCount][5].ToString().TrimEnd();
                                if (sMdlDkSrcUMC == "True")
                                    sMdlDkSrcUMC = "1";
                                else
                                    sMdlDkSrcUMC = "0";

                                sMdlDkSrcUId = dtMdlAttb_DK_DS_Src.Rows[iloopCount][6].ToString().TrimEnd();
                                sMdlDkSrcDUId = dtMdlAttb_DK_DS_Src.Rows[iloopCount][7].ToString().TrimEnd();
                            }
                        }
                        //sqlquery for Trg
                        sTRGMdlDkID = s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 2];
                        // The target side uses the target connection with unprefixed table names
                        // and normalises its values the same way.
                        sSqlQuery = "SELECT distinct MdlDk.CapValue, MdlDk.DoNotApplyCap,MdlDk.CorpQualifierTypeId,MdlDk.LinkDateId,MdlDk.FixedEscalation,MdlDk.UntilMajorCap,MdlDk.UnitId,MdlDk.DUnitId" +
                            " from Model.Attributes MdlAtb " +
                            "Inner Join Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
                            "WHERE MdlDk.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 2] + "";
                        dtMdlAttb_DK_DS_Target = phdAdoTarget.LoadDataTable(sSqlQuery, "Model.Attributes");

                        if (dtMdlAttb_DK_DS_Target.Rows.Count > 0)
                        {
                            int iloopCount = 0;
                            foreach (DataRow itmDataRow in dtMdlAttb_DK_DS_Target.Rows)
                            {
                                sMdlDkTrgCV = dtMdlAttb_DK_DS_Target.Rows[iloopCount][0].ToString().TrimEnd();

                                sMdlDkTrgDNAC = dtMdlAttb_DK_DS_Target.Rows[iloopCount][1].ToString().TrimEnd();
                                if (sMdlDkTrgDNAC == "True")
                                    sMdlDkTrgDNAC = "1";
                                else
                                    sMdlDkTrgDNAC = "0";

                                sMdlDkTrgCTI = dtMdlAttb_DK_DS_Target.Rows[iloopCount][2].ToString().TrimEnd();
                                sCorpQualifierTypeIdTrg = dtMdlAttb_DK_DS_Target.Rows[iloopCount][3].ToString().TrimEnd();
                                // Same link-date lookup on the target, keyed by the target deck's
                                // LinkDateId from column 3.
                                sSqlQuery = "SELECT distinct LinkDate from Corp.LinkDate where LinkDateId = " + sCorpQualifierTypeIdTrg + "";
                                sLinkDateTrg = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sSqlQuery);
                                sFixedEscalationtTrg = dtMdlAttb_DK_DS_Target.Rows[iloopCount][4].ToString().TrimEnd();
                                if (sFixedEscalationtTrg == "True")
                                    sFixedEscalationtTrg = "1";
                                else
                                    sFixedEscalationtTrg = "0";

                                sMdlDkTrgUMC = dtMdlAttb_DK_DS_Target.Rows[iloopCount][5].ToString().TrimEnd();
                                if (sMdlDkTrgUMC == "True")
                                    sMdlDkTrgUMC = "1";
                                else
                                    sMdlDkTrgUMC = "0";

                                sMdlDkTrgUId = dtMdlAttb_DK_DS_Target.Rows[iloopCount][6].ToString().TrimEnd();
                                sMdlDkTrgDUId = dtMdlAttb_DK_DS_Target.Rows[iloopCount][7].ToString().TrimEnd();
                            }
                        }
                        bool bDeckDiffers = false;
                        // Eight deck-level comparisons; any difference marks the deck for copying
                        // even when its segments match.
                        if (sMdlDkSrcCV != sMdlDkTrgCV || sMdlDkSrcDNAC != sMdlDkTrgDNAC || sMdlDkSrcCTI != sMdlDkTrgCTI || sFixedEscalationSrc != sFixedEscalationtTrg || sLinkDateSrc != sLinkDateTrg || sMdlDkSrcUMC != sMdlDkTrgUMC || sMdlDkSrcUId != sMdlDkTrgUId || sMdlDkSrcDUId != sMdlDkTrgDUId)
                        {
                            bDeckDiffers = true;
                        }

                        // bliSmatched was reset at the top of the pair, so segment comparison runs
                        // for every pair.
                        if (!bliSmatched)
                        {
                            //To compare ModelDeckSegment
                            List<string> sModDeckSeg_SegVal_SRC = new List<string>();
                            List<string> sModDeckSeg_SegVal_TRG = new List<string>();
                            string sModelDeckSegValueSrc, sModelDeckSegValueTrg;
                            dtMdlAttb_DK_DS_Target = new System.Data.DataTable();
                            dtMdlAttb_DK_DS_Target.Columns.Add("Sequence", typeof(string));
                            dtMdlAttb_DK_DS_Target.Columns.Add("SegmentValue", typeof(string));

                            dtMdlAttb_DK_DS_Src = new System.Data.DataTable();
                            dtMdlAttb_DK_DS_Src.Columns.Add("Sequence", typeof(string));
                            dtMdlAttb_DK_DS_Src.Columns.Add("SegmentValue", typeof(string));

                            // Segment values are read ordered by Sequence so both lists line up
                            // position by position; DISTINCT drops repeated (SegmentValue,
                            // Sequence) pairs, and Length is not read.
                            sSqlQuery = "SELECT distinct MdlDkSeg.SegmentValue,MdlDkSeg.Sequence" +
                        " from " + sSourceServerDBName + "Model.Attributes MdlAtb " +
                            "Inner Join Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
                            "Inner Join Model.DeckSegment MdlDkSeg ON MdlDk.ModelDeckId = MdlDkSeg.ModelDeckId" +
                        " WHERE MdlAtb.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 1] + "" + " Order by MdlDkSeg.Sequence";
                            dtMdlAttb_DK_DS_Src = phdAdoSource.LoadDataTable(sSqlQuery, "Model.DeckSegment");

                            if (dtMdlAttb_DK_DS_Src.Rows.Count > 0)
                            {
                                int iloopCount = 0;
                                foreach (DataRow itmDataRow in dtMdlAttb_DK_DS_Src.Rows)
                                {
                                    sModelDeckSegValueSrc = dtMdlAttb_DK_DS_Src.Rows[iloopCount][0].ToString().TrimEnd();
                                    sModDeckSeg_SegVal_SRC.Add(sModelDeckSegValueSrc);
                                    iloopCount++;
                                }
                            }

                            sSqlQuery = "SELECT distinct MdlDkSeg.SegmentValue,MdlDkSeg.Sequence" +
                        " from Model.Attributes MdlAtb " +
                            "Inner Join Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
                            "Inner Join Model.DeckSegment MdlDkSeg ON MdlDk.ModelDeckId = MdlDkSeg.ModelDeckId" +
                        " WHERE MdlAtb.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 2] + "" + " Order by MdlDkSeg.Sequence";
                            dtMdlAttb_DK_DS_Target = phdAdoTarget.LoadDataTable(sSqlQuery, "Model.DeckSegment");
                            if (dtMdlAttb_DK_DS_Target.Rows.Count > 0)
                            {
                                int iloopCount = 0;
                                foreach (DataRow itmDataRow in dtMdlAttb_DK_DS_Target.Rows)
                                {
                                    sModelDeckSegValueTrg = dtMdlAttb_DK_DS_Target.Rows[iloopCount][0].ToString().TrimEnd();
                                    sModDeckSeg_SegVal_TRG.Add(sModelDeckSegValueTrg);
                                    iloopCount++;
                                }
                            }

                            // Different counts mark a mismatch; otherwise values are compared
                            // position by position and the first difference stops the loop.
                            // Example: source values 10, 20 against target 10, 25 differ at
                            // position 1.
                            if (sModDeckSeg_SegVal_SRC.Count != sModDeckSeg_SegVal_TRG.Count)
                            {
                                bliSmatched = true;
                            }
                            if (!bliSmatched)
                            {
                                for (int icnt = 0; icnt < sModDeckSeg_SegVal_SRC.Count; icnt++)
                                {
                                    sModelDeckSegValueSrc = sModDeckSeg_SegVal_SRC[icnt];
                                    sModelDeckSegValueTrg = sModDeckSeg_SegVal_TRG[icnt];
                                    if (sModelDeckSegValueSrc != sModelDeckSegValueTrg)
                                    {
                                        bliSmatched = true;
                                        break;
                                    }
                                }
                            }


                            // A difference in deck fields or segments creates a new target deck
                            // rather than changing the matched one; its id comes back as text and
                            // is empty when no source deck row was found, in which case segments
                            // and attributes are skipped.
                            if (bliSmatched || bDeckDiffers)
                            {
                                sSRCMdlDkID = "";
                                sSRCMdlDkID = Add_Corp_Exist_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName,
                                    s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 1]);
                                if (!string.IsNullOrEmpty(sSRCMdlDkID))
                                {
                                    // Segments and attributes are attached to the newly created
                                    // target deck id, not to the existing target from column 2.
                                    Add_Corp_ExistModel_DeckSegment(phdAdoSource, phdAdoTarget, sSourceServerDBName,
                                        s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 1], sSRCMdlDkID);
                                    Add_TRG_Exist_ModelAttributes(phdAdoSource, phdAdoTarget, sSourceServerDBName,
                                        s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 1], sSRCMdlDkID);
                                }
                            }
                            else
                            {
                                // Identical decks are only recorded: the source id from column 1
                                // maps to the existing target id from column 2 with flag 1.
                                sSqlQuery = "Insert into PhdMerge.TempMergeCorp_ModelDeckIDAdded(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) " +
                                   "Values(" + sSRCMdlDkID + "," + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[intCounter, 2] + ",1)";
                                phdAdoTarget.ExecuteNonQuery(sSqlQuery);
                            }
                        }
                    }
                }



                // Returns true on completion; failures are rethrown wrapped.
                return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_Existing_MdlAttbDkSegVals().", Ex));
            }
        }

        /// <summary>
        /// function to Add New Model Deck
        /// </summary>
        public static bool Add_Corp_New_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                    string sSourceServerDBName, string[,] s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs)
        {
            string sMdlDkID, sPublished, sAction, sCapValue, sDoNotApplyCap, sCorpQualifierTypeId, sLinkDateId;
            string sFixedEscalation, sUntilMajorCap, sUnitId, sDunitId, sMDSrcIDs,
                sInsertIntoText;
            string sQueryString;
            sMdlDkID = sPublished = sAction = sCapValue = sDoNotApplyCap = sCorpQualifierTypeId = "";
            sLinkDateId = sFixedEscalation = sUntilMajorCap = sUnitId = sDunitId = sMDSrcIDs = sInsertIntoText = "";
            string sInsert;
            string sTrgLinkDateId = "";
            try
            {
                System.Data.DataTable dtTblModelDk = new System.Data.DataTable();
                dtTblModelDk.Columns.Add("ModelDeckId", typeof(int));
                dtTblModelDk.Columns.Add("IsPublished", typeof(string));
                dtTblModelDk.Columns.Add("Action", typeof(string));
                dtTblModelDk.Columns.Add("CapValue", typeof(string));
                dtTblModelDk.Columns.Add("DoNotApplyCap", typeof(string));
                dtTblModelDk.Columns.Add("CorpQualifierTypeId", typeof(string));
                dtTblModelDk.Columns.Add("LinkDateId", typeof(string));
                dtTblModelDk.Columns.Add("FixedEscalation", typeof(string));
                dtTblModelDk.Columns.Add("UntilMajorCap", typeof(string));
                dtTblModelDk.Columns.Add("UnitId", typeof(string));
                dtTblModelDk.Columns.Add("DUnitId", typeof(string));


                int iCount, iMaxTid;
                System.Data.DataTable dtMergeCorpNEXIST_ModelDeckDataSrc = new System.Data.DataTable();
                // Nothing happens when the count at [0,0] is 0 or less.
                if (Convert.ToInt32(s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    // All source ids from column 1 are joined into one IN list so the decks load
                    // in a single query; rows return in database order, and each row's own
                    // ModelDeckId is used for its map entry.
                    sMDSrcIDs = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs, 1);
                    sQueryString = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM " +
                        sSourceServerDBName + "Model.Deck where ModelDeckId in(" + sMDSrcIDs + ")";
                    dtMergeCorpNEXIST_ModelDeckDataSrc = phdAdoSource.LoadDataTable(sQueryString, "Model.Deck");
                    iCount = 0;
                    if (dtMergeCorpNEXIST_ModelDeckDataSrc.Rows.Count > 0)
                    {
                        // iMaxTid is read once before the inserts and then advanced by one per
                        // row, so the map relies on the first insert receiving exactly this id and
                        // each later insert the next integer; any other id assignment would map
                        // source decks to the wrong target rows.
                        iMaxTid = MergeCorporateDataCls.Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
                        foreach (DataRow itmDt in dtMergeCorpNEXIST_ModelDeckDataSrc.Rows)
                        {
                            sMdlDkID = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][0].ToString().TrimEnd();
                            sPublished = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][1].ToString().TrimEnd();
                            // Example: an IsPublished value of False, or NULL, is written as 0.
                            if (sPublished == "True")
                                sPublished = "1";
                            else
                                sPublished = "0";
                            sAction = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][2].ToString().TrimEnd();


                            sCapValue = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][3].ToString().TrimEnd();

                            sDoNotApplyCap = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][4].ToString().TrimEnd();
                            if (sDoNotApplyCap == "True")
                                sDoNotApplyCap = "1";
                            else
                                sDoNotApplyCap = "0";

                            sCorpQualifierTypeId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][5].ToString().TrimEnd();

                            sLinkDateId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][6].ToString().TrimEnd();
                            // The source LinkDateId is passed to AddGet_LinkDate and its return
                            // value is written as the target LinkDateId; a null return is written
                            // as empty text.
                            sTrgLinkDateId = Merge.MergeCorporateDataCls.AddGet_LinkDate(phdAdoSource, phdAdoTarget, sLinkDateId, sSourceServerDBName);
                            sFixedEscalation = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][7].ToString().TrimEnd();
                            if (sFixedEscalation == "True")
                                sFixedEscalation = "1";
                            else
                                sFixedEscalation = "0";
                            sUntilMajorCap = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][8].ToString().TrimEnd();
                            if (sUntilMajorCap == "True")
                                sUntilMajorCap = "1";
                            else
                                sUntilMajorCap = "0";
                            sUnitId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][9].ToString().TrimEnd();
                            sDunitId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][10].ToString().TrimEnd();

                            // IsPublished and Action are written unquoted and must be numeric
                            // text; the other values are quoted with any single quote doubled.
                            // ModelDeckId is not written, so the target table supplies it.
                            sInsert = "Insert into Model.Deck(IsPublished,Action,CapValue,DoNotApplyCap,CorpQualifierTypeId,LinkDateId,FixedEscalation,UntilMajorCap,UnitId,DUnitId)" +
                             " Values(" + sPublished + "," + sAction + ",'" + sCapValue.Replace("'", "''") + "', '" + sDoNotApplyCap + "','" + sCorpQualifierTypeId.Replace("'", "''") + "','" + (sTrgLinkDateId ?? "").Replace("'", "''") + "','" + sFixedEscalation + "','" + sUntilMajorCap + "','" + sUnitId.Replace("'", "''") + "','" + sDunitId.Replace("'", "''") + "')";
                            phdAdoTarget.ExecuteNonQuery(sInsert);
                            sQueryString = iMaxTid.ToString();
                            // Records the pair with flag 01, which SQL reads as the integer 1, the
                            // value the caller selects for new decks.
                            sInsert = "Insert into PhdMerge.TempMergeCorp_ModelDeckIDAdded(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) Values("
                                + sMdlDkID + "," + sQueryString + ",01)";
                            phdAdoTarget.ExecuteNonQuery(sInsert);

                            // Advances the expected target id in step with the insert just made.
                            iMaxTid++;
                            iCount++;
                        }

                    }
                }
                return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_Corp_New_ModelDeckVals().", Ex));
            }
        }

        /// <summary>
        /// function to Add Exisitng Model Deck
        /// </summary>
        public static string Add_Corp_Exist_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                    string sSourceServerDBName, string sSRCMdlDkID)
        {
            string sMdlDkID, sPublished, sAction, sCapValue, sDoNotApplyCap, sCorpQualifierTypeId, sLinkDateId;
            string sFixedEscalation, sUntilMajorCap, sUnitId, sDunitId, sInsertIntoText;
            string sQueryString, sInsert, sMaxID;
            sMdlDkID = sPublished = sAction = sCapValue = sDoNotApplyCap = sCorpQualifierTypeId = "";
            sLinkDateId = sFixedEscalation = sUntilMajorCap = sUnitId = sDunitId = sInsertIntoText = "";
            string sTrgLinkDateId = "";
            try
            {

                sMaxID = "";
                System.Data.DataTable dtTblModelDk = new System.Data.DataTable();
                dtTblModelDk.Columns.Add("ModelDeckId", typeof(int));
                dtTblModelDk.Columns.Add("IsPublished", typeof(string));
                dtTblModelDk.Columns.Add("Action", typeof(string));
                dtTblModelDk.Columns.Add("CapValue", typeof(string));
                dtTblModelDk.Columns.Add("DoNotApplyCap", typeof(string));
                dtTblModelDk.Columns.Add("CorpQualifierTypeId", typeof(string));
                dtTblModelDk.Columns.Add("LinkDateId", typeof(string));
                dtTblModelDk.Columns.Add("FixedEscalation", typeof(string));
                dtTblModelDk.Columns.Add("UntilMajorCap", typeof(string));
                dtTblModelDk.Columns.Add("UnitId", typeof(string));
                dtTblModelDk.Columns.Add("DUnitId", typeof(string));


                int iCount, iMaxTid;
                System.Data.DataTable dtMergeCorpNEXIST_ModelDeckDataSrc = new System.Data.DataTable();
                // Loads the single source deck by id; the IN list holds one id here.
                sQueryString = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM " +
                    sSourceServerDBName + "Model.Deck where ModelDeckId in(" + sSRCMdlDkID + ")";
                dtMergeCorpNEXIST_ModelDeckDataSrc = phdAdoSource.LoadDataTable(sQueryString, "Model.Deck");
                iCount = 0;
                if (dtMergeCorpNEXIST_ModelDeckDataSrc.Rows.Count > 0)
                {
                    // As in Add_Corp_New_ModelDeckVals, this id is taken to be the one the insert
                    // below receives.
                    iMaxTid = MergeCorporateDataCls.Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
                    foreach (DataRow itmDt in dtMergeCorpNEXIST_ModelDeckDataSrc.Rows)
                    {
                        sMdlDkID = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][0].ToString().TrimEnd();
                        sPublished = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][1].ToString().TrimEnd();
                        if (sPublished == "True")
                            sPublished = "1";
                        else
                            sPublished = "0";
                        sAction = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][2].ToString().TrimEnd();
                        sCapValue = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][3].ToString().TrimEnd();
                        sDoNotApplyCap = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][4].ToString().TrimEnd();
                        if (sDoNotApplyCap == "True")
                            sDoNotApplyCap = "1";
                        else
                            sDoNotApplyCap = "0";

                        sCorpQualifierTypeId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][5].ToString().TrimEnd();

                        sLinkDateId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][6].ToString().TrimEnd();
                        sTrgLinkDateId = Merge.MergeCorporateDataCls.AddGet_LinkDate(phdAdoSource, phdAdoTarget, sLinkDateId, sSourceServerDBName);

                        sFixedEscalation = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][7].ToString().TrimEnd();
                        if (sFixedEscalation == "True")
                            sFixedEscalation = "1";
                        else
                            sFixedEscalation = "0";
                        sUntilMajorCap = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][8].ToString().TrimEnd();
                        if (sUntilMajorCap == "True")
                            sUntilMajorCap = "1";
                        else
                            sUntilMajorCap = "0";
                        sUnitId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][9].ToString().TrimEnd();
                        sDunitId = dtMergeCorpNEXIST_ModelDeckDataSrc.Rows[iCount][10].ToString().TrimEnd();

                        // Same insert layout and quoting as for new decks, with the link date
                        // translated through AddGet_LinkDate.
                        sInsert = "Insert into Model.Deck(IsPublished,Action,CapValue,DoNotApplyCap,CorpQualifierTypeId,LinkDateId,FixedEscalation,UntilMajorCap,UnitId,DUnitId)" +
                             " Values(" + sPublished + "," + sAction + ",'" + sCapValue.Replace("'", "''") + "', '" + sDoNotApplyCap + "','" + sCorpQualifierTypeId.Replace("'", "''") + "','" + (sTrgLinkDateId ?? "").Replace("'", "''") + "','" + sFixedEscalation + "','" + sUntilMajorCap + "','" + sUnitId.Replace("'", "''") + "','" + sDunitId.Replace("'", "''") + "')";
                        phdAdoTarget.ExecuteNonQuery(sInsert);
                        // sMaxID is the return value; it stays empty when no source row was found,
                        // which the caller tests before copying segments and attributes.
                        sMaxID = iMaxTid.ToString();
                        sInsert = "Insert into PhdMerge.TempMergeCorp_ModelDeckIDAdded(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) Values("
                            + sMdlDkID + "," + sMaxID + ",01)";
                        // The copied deck is recorded in the id table with flag 1, like a newly
                        // added deck.
                        phdAdoTarget.ExecuteNonQuery(sInsert);
                    }

                }

                return (sMaxID);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_Corp_Exist_ModelDeckVals().", Ex));
            }
        }

        /// <summary>
        /// function to Add New Model Attributes
        /// </summary>
        public static bool Add_TRG_New_ModelAttributes(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                    string sSourceServerDBName, List<string> sLst_MdlDkID_From2DAArrSRC
        )
        {
            int i = 0, sCntr = 0, iMaxTid;
            string sMdlDkID, sTRGMdlDkID, sCurrencyId, sLabel, sProductId, sDeckTypeId, sTRGCurencyId, sTRGProductId;
            string sDeckTypeIdTrg, sDeckTypeLabel;
            string sLabelArr, sTRGLAbelValArr;
            string sTRGProductLabel, sMdlDkSrcIds;
            try
            {
                sMdlDkID = sTRGMdlDkID = sCurrencyId = sLabel = sProductId = sDeckTypeId = sTRGCurencyId = sTRGProductId = "";
                sDeckTypeIdTrg = sDeckTypeLabel = "";
                sLabelArr = sTRGLAbelValArr = "";
                sTRGProductLabel = sMdlDkSrcIds = "";


                System.Data.DataTable dtMergeCorpMdlAtbDataSrc = new System.Data.DataTable();
                System.Data.DataTable dtTblModelDk = new System.Data.DataTable();
                dtTblModelDk.Columns.Add("ModelDeckId", typeof(int));
                dtTblModelDk.Columns.Add("CurrencyId", typeof(string));
                dtTblModelDk.Columns.Add("Label", typeof(string));
                dtTblModelDk.Columns.Add("ProductId", typeof(string));
                dtTblModelDk.Columns.Add("DeckTypeId", typeof(string));

                // An empty list inserts nothing and returns true.
                if (sLst_MdlDkID_From2DAArrSRC.Count > 0)
                {
                    // Source ids are joined into one IN list so all attribute rows load in a
                    // single query.
                    sMdlDkSrcIds = MergeCorporateDataCls.Get_StrwithCommafromList(sLst_MdlDkID_From2DAArrSRC);
                    string sQueryString = "SELECT ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId FROM " +
                                    sSourceServerDBName + "Model.Attributes" + " where ModelDeckId in(" + sMdlDkSrcIds + ")";
                    dtMergeCorpMdlAtbDataSrc = phdAdoSource.LoadDataTable(sQueryString, "Model.Attributes");
                    if (dtMergeCorpMdlAtbDataSrc.Rows.Count > 0)
                    {
                        // iMaxTid is advanced per row, but the inserted ModelDeckId comes from the
                        // id table lookup further down.
                        iMaxTid = MergeCorporateDataCls.Get_MaxIDfromTable("ModelDeckId", "Model.Attributes", phdAdoTarget);

                        foreach (DataRow itmdataRow in dtMergeCorpMdlAtbDataSrc.Rows)
                        {
                            sMdlDkID = dtMergeCorpMdlAtbDataSrc.Rows[i][0].ToString().TrimEnd();

                            sTRGMdlDkID = iMaxTid.ToString();
                            sCurrencyId = dtMergeCorpMdlAtbDataSrc.Rows[i][1].ToString().TrimEnd();
                            //function to get the CorpCurrencyId value from Target DB's Corp.Currency table using Label
                            sLabelArr = "N'" + sCurrencyId.Replace("'", "''") + "'";
                            sLabelArr = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                            "Label", sSourceServerDBName + "Corp.Currency", "CorpCurrencyId", sLabelArr, "Source");

                            sLabelArr = "N'" + (sLabelArr ?? "").Replace("'", "''") + "'";
                            sTRGLAbelValArr = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                            "CorpCurrencyId", "Corp.Currency"
                                            , "Label", sLabelArr, "");
                            sCurrencyId = sTRGLAbelValArr;
                            sLabel = dtMergeCorpMdlAtbDataSrc.Rows[i][2].ToString().TrimEnd();

                            //To get Target Product value from Src.
                            sProductId = dtMergeCorpMdlAtbDataSrc.Rows[i][3].ToString().TrimEnd();
                            sTRGProductId = "";
                            string sQString;
                            // Without PhdMerge.TempMergeCorp_CorpProd the loop stops at this row
                            // and the method still returns true, so this and the remaining
                            // attribute rows are not inserted.
                            if (phdAdoTarget.ExecuterScalar<int>(("SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id(" + "'PhdMerge.TempMergeCorp_CorpProd'" + ")"),
                                CommandType.Text) <= 0)
                                break;
                            // The target product id is read from the CorpProd id table by the
                            // source product id.
                            sQString = "SELECT CorpProdIdTrg FROM PhdMerge.TempMergeCorp_CorpProd where CorpProdIdSrc = " + sProductId + "";
                            sTRGProductId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sQString);

                            //Model.DeckTypes
                            //Select to get the DeckTypeId from SRC Model.DeckTypes TABLE
                            sDeckTypeId = dtMergeCorpMdlAtbDataSrc.Rows[i][4].ToString().TrimEnd();

                            // Deck types are translated the same way as currencies, through
                            // ModelDeckLabel in the source and then the target Model.DeckTypes.
                            sDeckTypeLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                            "ModelDeckLabel", sSourceServerDBName + "Model.DeckTypes", "DeckTypeId",
                                            sDeckTypeId, "Source");

                            sDeckTypeLabel = "N'" + (sDeckTypeLabel ?? "").Replace("'", "''") + "'";
                            sDeckTypeIdTrg = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                            "DeckTypeId", "Model.DeckTypes"
                                            , "ModelDeckLabel", sDeckTypeLabel, "");
                            sDeckTypeId = sDeckTypeIdTrg;

                            // The target ModelDeckId comes from the id table, so
                            // Add_Corp_New_ModelDeckVals must already have written a row for this
                            // source id.
                            sQString = "SELECT ModelDeckIdTrg FROM PhdMerge.TempMergeCorp_ModelDeckIDAdded where ModelDeckIdSrc = " + sMdlDkID + "";
                            sTRGMdlDkID = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sQString);

                            // ModelDeckId and CurrencyId are written unquoted, the label with
                            // single quotes doubled, and ProductId and DeckTypeId as quoted text.
                            sQString = "Insert into Model.Attributes" + "(ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId) Values("
                                + sTRGMdlDkID + "," + sCurrencyId + ",'" + sLabel.Replace("'", "''") + "','" + sTRGProductId
                                + "','" + sDeckTypeId + "')";
                            phdAdoTarget.ExecuteNonQuery(sQString);

                            sTRGMdlDkID = iMaxTid.ToString();

                            iMaxTid++;
                            i++;
                        }
                    }

                }
                return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_TRG_New_ModelAttributes().", Ex));
            }
        }

        /// <summary>
        /// function to Add Existing Model Attributes
        /// </summary>
        public static bool Add_TRG_Exist_ModelAttributes(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                    string sSourceServerDBName, string sSRCMdlDkID, string sTRGMdlDkID)
        {
            int i = 0;

            string sMdlDkID, sTRGModelDeckId, sCurrencyId, sLabel, sProductId, sDeckTypeId, sTRGCurencyId, sTRGProductId;
            string sDeckTypeIdTrg, sDeckTypeLabel;
            string sLabelArr, sTRGLAbelValArr, sLabelArrTrg;
            string sTRGProductLabel;
            string sQueryString, sInsert;
            try
            {
                sMdlDkID = sTRGModelDeckId = sCurrencyId = sLabel = sProductId = sDeckTypeId = sTRGCurencyId = sTRGProductId = "";
                sDeckTypeIdTrg = sDeckTypeLabel = sQueryString = sInsert = "";
                sLabelArr = sTRGLAbelValArr = sLabelArrTrg = "";
                sTRGProductLabel = "";

                System.Data.DataTable dtMergeCorpMdlAtbDataSrc = new System.Data.DataTable();
                System.Data.DataTable dtTblModelDk = new System.Data.DataTable();
                dtTblModelDk.Columns.Add("ModelDeckId", typeof(int));
                dtTblModelDk.Columns.Add("CurrencyId", typeof(string));
                dtTblModelDk.Columns.Add("Label", typeof(string));
                dtTblModelDk.Columns.Add("ProductId", typeof(string));
                dtTblModelDk.Columns.Add("DeckTypeId", typeof(string));

                // Reads the attribute rows of one source deck and inserts them under the target
                // deck id passed in as sTRGMdlDkID.
                sQueryString = "SELECT ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId FROM " +
                                    sSourceServerDBName + "Model.Attributes" + " where ModelDeckId = " + sSRCMdlDkID + "";
                dtMergeCorpMdlAtbDataSrc = phdAdoSource.LoadDataTable(sQueryString, "Model.Attributes");
                if (dtMergeCorpMdlAtbDataSrc.Rows.Count > 0)
                {
                    int iMaxTid = MergeCorporateDataCls.Get_MaxIDfromTable("ModelDeckId", "Model.Attributes", phdAdoTarget);
                    foreach (DataRow itmdataRow in dtMergeCorpMdlAtbDataSrc.Rows)
                    {

                        sCurrencyId = dtMergeCorpMdlAtbDataSrc.Rows[i][1].ToString().TrimEnd();

                        // Same two-step currency translation by label as in
                        // Add_TRG_New_ModelAttributes.
                        sLabelArr = "N'" + sCurrencyId.Replace("'", "''") + "'";
                        sLabelArr = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                        "Label", sSourceServerDBName + "Corp.Currency", "CorpCurrencyId", sLabelArr, "Source");

                        sLabelArr = "N'" + (sLabelArr ?? "").Replace("'", "''") + "'";
                        sTRGLAbelValArr = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                        "CorpCurrencyId", "Corp.Currency"
                                        , "Label", sLabelArr, "");
                        sCurrencyId = sTRGLAbelValArr;

                        sLabel = dtMergeCorpMdlAtbDataSrc.Rows[i][2].ToString().TrimEnd();
                        string sTempLbl = sLabel;
                        // The label goes through AddDigitatEndofLabelNew against Label in the
                        // target Model.Attributes, and that result, with quotes doubled, is what
                        // gets inserted.
                        sLabel = MergeCorporateDataCls.AddDigitatEndofLabelNew(phdAdoTarget, sTempLbl,
                            "Model.Attributes", "Label", "Label");


                        sTempLbl = sLabel;
                        sLabel = sTempLbl.Replace("'", "''");
                        //To get Target Product value from Src.
                        sProductId = dtMergeCorpMdlAtbDataSrc.Rows[i][3].ToString().TrimEnd();
                        sTRGProductId = "";
                        // Without the CorpProd id table the loop stops and nothing further is
                        // inserted, yet the method returns true.
                        if (phdAdoTarget.ExecuterScalar<int>(("SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id(" + "'PhdMerge.TempMergeCorp_CorpProd'" + ")"), CommandType.Text) <= 0)
                            break;
                        sQueryString = "SELECT CorpProdIdTrg FROM PhdMerge.TempMergeCorp_CorpProd where CorpProdIdSrc = " + sProductId + "";
                        sTRGProductId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sQueryString);
                        //Select to get the DeckTypeId from SRC Model.DeckTypes TABLE
                        sDeckTypeId = dtMergeCorpMdlAtbDataSrc.Rows[i][4].ToString().TrimEnd();

                        // Deck type is translated through ModelDeckLabel, from the source table to
                        // the target one.
                        sDeckTypeLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                        "ModelDeckLabel", sSourceServerDBName + "Model.DeckTypes", "DeckTypeId",
                                        sDeckTypeId, "Source");

                        sDeckTypeLabel = "N'" + (sDeckTypeLabel ?? "").Replace("'", "''") + "'";
                        sDeckTypeId = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget,
                                        "DeckTypeId", "Model.DeckTypes"
                                        , "ModelDeckLabel", sDeckTypeLabel, "");

                        // The given target deck id and the translated currency are written
                        // unquoted; the other values are quoted text.
                        sQueryString = "Insert into Model.Attributes" + "(ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId) Values("
                            + sTRGMdlDkID + "," + sCurrencyId + ",'" + sLabel + "','" + sTRGProductId + "','" +
                            sDeckTypeId + "')";
                        phdAdoTarget.ExecuteNonQuery(sQueryString);
                    }
                }
                return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_TRG_Exist_ModelAttributes().", Ex));
            }
        }

        /// <summary>
        /// function to  Add New Model DeckSegment
        /// </summary>
        public static bool Add_Corp_Model_DeckSegment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                    string sSourceServerDBName, string[,] s2DArr_MdlDkIdsSrcTrg_FromTmpTbl
        )
        {
            string sQString, sValues, sLength, sModelDeckSegmentId, sModelDeckId, sArrMdDKTrgSegVal, sArrMdDKSrcIDS;
            string iCurSeg, s2DArr_ModelDeckCol1Split, s2DArr_ModelDeckCol2Split;
            string sTemp = "";

            try
            {
                string sSequence, sCChange, sCChgTrg, sSeqVal;
                string sArrMdDKSEQ;
                sQString = sValues = sLength = sModelDeckSegmentId = sModelDeckId = sArrMdDKTrgSegVal = "";
                sArrMdDKSrcIDS = "";
                iCurSeg = s2DArr_ModelDeckCol1Split = s2DArr_ModelDeckCol2Split = "";
                sSequence = sCChange = sCChgTrg = sSeqVal = "";
                sArrMdDKSEQ = "";
                // Clears the shared status message before copying segments.
                MergeCls.sMsg_CaseMerge = "";
                int iTempModelDeckSegId;
                System.Data.DataTable dtMergeCorpMdlAtbDataSrc = new System.Data.DataTable();
                dtMergeCorpMdlAtbDataSrc.Columns.Add("ModelDeckSegmentId", typeof(int));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("ModelDeckId", typeof(string));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("Sequence", typeof(string));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("Length", typeof(string));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("SegmentValue", typeof(string));

                iTempModelDeckSegId = -1;
                // Source deck ids come from column 1 of the id array and are loaded with one IN
                // query.
                sArrMdDKSrcIDS = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_MdlDkIdsSrcTrg_FromTmpTbl, 1);
                DataTable dtModelDeckSegmentSrc = new DataTable();
                sTemp = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM "
                                + sSourceServerDBName + "Model.DeckSegment where ModelDeckId in(" + sArrMdDKSrcIDS + ")";
                dtModelDeckSegmentSrc = phdAdoSource.LoadDataTable(sTemp, "Model.DeckSegment");

                int iloopCount = 0;
                foreach (DataRow itmDtMdlAttbSrc in dtModelDeckSegmentSrc.Rows)
                {
                    // Each staged row gets a distinct negative ModelDeckSegmentId counting down
                    // from -1: three segments get -1, -2 and -3.
                    sModelDeckSegmentId = iTempModelDeckSegId.ToString();
                    // The target deck id is the value found in the id array for this segment's
                    // source ModelDeckId.
                    sModelDeckId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dtModelDeckSegmentSrc.Rows[iloopCount][1].ToString().TrimEnd(),
                        s2DArr_MdlDkIdsSrcTrg_FromTmpTbl);

                    sSequence = dtModelDeckSegmentSrc.Rows[iloopCount][2].ToString().TrimEnd();
                    sLength = dtModelDeckSegmentSrc.Rows[iloopCount][3].ToString().TrimEnd();
                    sSeqVal = dtModelDeckSegmentSrc.Rows[iloopCount][4].ToString().TrimEnd();
                    dtMergeCorpMdlAtbDataSrc.Rows.Add(sModelDeckSegmentId, sModelDeckId, sSequence, sLength, sSeqVal);
                    iTempModelDeckSegId = iTempModelDeckSegId - 1;
                    iloopCount++;
                }
                // The bulk insert runs only when at least one segment was read.
                if (dtMergeCorpMdlAtbDataSrc.Rows.Count > 0)
                {
                    phdAdoTarget.bulkInsert("Model.DeckSegment", dtMergeCorpMdlAtbDataSrc, false);
                }

                return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_Corp_Model_DeckSegment().", Ex));
            }
        }

        /// <summary>
        /// function to Add Existing Model DeckSegment
        /// </summary>
        public static bool Add_Corp_ExistModel_DeckSegment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                    string sSourceServerDBName, string sSRCMdlDkID, string sTRGMdlDkID
        )
        {
            string sQString, sValues, sLength, sModelDeckSegmentId, sArrMdDKTrgSegVal;
            string iCurSeg, s2DArr_ModelDeckCol1Split, s2DArr_ModelDeckCol2Split;
            string sTemp = "";

            try
            {
                string sSequence, sCChange, sCChgTrg, sSeqVal;
                string sArrMdDKSEQ;
                sQString = sValues = sLength = sModelDeckSegmentId = sArrMdDKTrgSegVal = "";

                iCurSeg = s2DArr_ModelDeckCol1Split = s2DArr_ModelDeckCol2Split = "";
                sSequence = sCChange = sCChgTrg = sSeqVal = "";
                sArrMdDKSEQ = "";
                MergeCls.sMsg_CaseMerge = "";
                int iTempModelDeckSegId;
                System.Data.DataTable dtMergeCorpMdlAtbDataSrc = new System.Data.DataTable();
                dtMergeCorpMdlAtbDataSrc.Columns.Add("ModelDeckSegmentId", typeof(int));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("ModelDeckId", typeof(string));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("Sequence", typeof(string));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("Length", typeof(string));
                dtMergeCorpMdlAtbDataSrc.Columns.Add("SegmentValue", typeof(string));

                // Segments of one source deck are copied with ModelDeckId replaced by the given
                // target id; segment ids count down from -1 as in Add_Corp_Model_DeckSegment.
                iTempModelDeckSegId = -1;
                DataTable dtModelDeckSegmentSrc = new DataTable();
                sTemp = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM "
                                + sSourceServerDBName + "Model.DeckSegment where ModelDeckId = " + sSRCMdlDkID + "";
                dtModelDeckSegmentSrc = phdAdoSource.LoadDataTable(sTemp, "Model.DeckSegment");

                int iloopCount = 0;
                foreach (DataRow itmDtMdlAttbSrc in dtModelDeckSegmentSrc.Rows)
                {
                    sModelDeckSegmentId = iTempModelDeckSegId.ToString();

                    sSequence = dtModelDeckSegmentSrc.Rows[iloopCount][2].ToString().TrimEnd();
                    sLength = dtModelDeckSegmentSrc.Rows[iloopCount][3].ToString().TrimEnd();
                    sSeqVal = dtModelDeckSegmentSrc.Rows[iloopCount][4].ToString().TrimEnd();
                    // Every row takes the caller's target deck id, since only one source deck is
                    // read here.
                    dtMergeCorpMdlAtbDataSrc.Rows.Add(sModelDeckSegmentId, sTRGMdlDkID, sSequence, sLength, sSeqVal);
                    iTempModelDeckSegId = iTempModelDeckSegId - 1;
                    iloopCount++;
                }
                // The bulk insert runs only when the source deck had segments.
                if (dtMergeCorpMdlAtbDataSrc.Rows.Count > 0)
                {
                    phdAdoTarget.bulkInsert("Model.DeckSegment", dtMergeCorpMdlAtbDataSrc, false);
                }


                return (true);
            }
            catch (Exception Ex)
            {
                throw (new Exception("Error in Add_Corp_ExistModel_DeckSegment().", Ex));
            }
        }
    }
}
