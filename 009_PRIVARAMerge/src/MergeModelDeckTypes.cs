using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    /// <summary>
    /// A public model deck as compared during the merge: the deck, its linked start date and its
    /// segments.
    /// </summary>
    public class MergeModelDeckStruc
    {
        public int ModelDeckId;
        public string Label = string.Empty;
        public int DeckTypeId;
        public int CorpProductId;
        public bool IsPublished;
        public int Action;
        public double CapValue;
        public bool DoNotApplyCap;
        public bool FixedEscalation;
        public bool UntilMajorCap;
        public int CurrencyId;
        public int UnitId;
        public CorpLinkDateStruc LinkDate = new CorpLinkDateStruc();
        public List<MergeModelDeckSegmentStruc> SegmentList = new List<MergeModelDeckSegmentStruc>();
        public RecordStatus Status;
    }

    /// <summary>
    /// One segment of a model deck.
    /// </summary>
    public struct MergeModelDeckSegmentStruc
    {
        public int Sequence;
        public int Length;
        public double SegmentValue;
    }

    /// <summary>
    /// The model decks of one merge database, reached through its data access object.
    /// </summary>
    public class ModelDeckDataCls
    {
        public IPhdAdo PhdAdo { get; }
        public PhdSqlConnStrCl ConnStr { get; }

        public ModelDeckDataCls(IPhdAdo phdAdo, PhdSqlConnStrCl connStr)
        {
            PhdAdo = phdAdo;
            ConnStr = connStr;
        }
    }

    /// <summary>
    /// A source case and the target case it was matched to.
    /// </summary>
    public struct CaseMatchStruc
    {
        public int SourceCaseId;
        public int TargetCaseId;
    }
}
