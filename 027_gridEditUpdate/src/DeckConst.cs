/*
 * Maps the columns of a staged deck result set to positions, and holds one row of it as a
 * DeckStruc. PrimeOrdinals looks up each label against a SqlDataReader once and stores each
 * position in a static field, so the Pos fields then hold the indexes for reading rows of that
 * reader. The positions are shared by the whole process, and priming for another reader or another
 * deck replaces all of them at once. The date column's label depends on the deck, so PrimeOrdinals
 * takes the deck label and passes it to LinkDateLbl.
 */
using System;
using System.Data.SqlClient;

namespace gridEditUpdate
{
    /// <summary>
    /// Column ordinals for the staged price, expense and shrinkage deck rows. The Pos fields stay
    /// zero until PrimeOrdinals has run against a reader of the staged table.
    /// </summary>
    public static class DeckConst
    {
        /// <summary>
        /// Each Pos field holds the zero-based column index found for its matching Lbl constant
        /// below, or -1 after priming if the reader has no such column.
        /// </summary>
        public static int CaseIdPos;
        public static int OrigCaseIdPos;
        /// <summary>
        /// paranetIdPos is filled from parentIdLbl, not from a constant of its own name.
        /// </summary>
        public static int paranetIdPos;
        public static int CorpQualifierIdPos;
        public static int CaseProductStreamIdPos;
        public static int psd_sequencePos;
        public static int CaseNamePos;
        public static int ProductPos;
        public static int UnitPos;
        public static int isEnergyPos;
        public static int StreamPos;
        public static int DeckTypePos;
        public static int ModelPos;
        public static int ModelDeckIdPos;
        public static int PublishedPos;
        public static int ModelDeckSegmentIdPos;
        public static int SequencePos;
        public static int SegmentValuePos;
        public static int Md_linkDateIdPos;
        public static int LengthPos;
        public static int CapValuePos;
        public static int DoNotApplyCapPos;
        public static int ld_LinkDateIdPos;
        public static int ld_caseCaseIdPos;
        /// <summary>
        /// LinkDatePos has no Lbl constant; its label comes from LinkDateLbl, so its value depends
        /// on the deck label passed to PrimeOrdinals.
        /// </summary>
        public static int LinkDatePos;
        public static int ld_LinkTypePos;
        public static int ld_OffsetPos;
        public static int ld_ProductIdPos;
        public static int ld_LinkSegmentPos;
        public static int ld_cumValPos;
        public static int ld_InvalidPos;
        public static int LinkDateStrPos;
        public static int FillerRowPos;
        public static int RecordStatusPos;
        public static int SysIdPos;

        /// <summary>
        /// Each label must match its staged column name exactly apart from letter case, because
        /// Ordinal ignores case but nothing else; spaces and punctuation, such as the # in "# of
        /// Months", must be the same.
        /// </summary>
        public const String CaseIdLbl = "Case Id";
        public const String OrigCaseIdLbl = "OrigCaseId";
        public const String parentIdLbl = "ParentId";
        public const String CorpQualifierIdLbl = "CorpQualifierId";
        public const String CaseProductStreamIdLbl = "CaseProductStreamId";
        public const String psd_sequenceLbl = "psd_sequence";
        public const String CaseNameLbl = "Case Name";
        public const String ProductLbl = "Product";
        public const String UnitLbl = "Unit";
        public const String isEnergyLbl = "Is Energy";
        public const String StreamLbl = "Stream";
        public const String DeckTypeLbl = "Deck Type";
        public const String ModelLbl = "Model";
        public const String ModelDeckIdLbl = "ModelDeckId";
        public const String PublishedLbl = "Published";
        public const String ModelDeckSegmentIdLbl = "ModelDeckSegmentId";
        public const String SequenceLbl = "Sequence";
        public const String SegmentValueLbl = "Segment Value";
        public const String Md_linkDateIdLbl = "Md_linkDateId";
        public const String LengthLbl = "# of Months";
        public const String CapValueLbl = "Cap Value";
        public const String DoNotApplyCapLbl = "DoNotApplyCap";
        public const String ld_LinkDateIdLbl = "ld_LinkDateId";
        public const String ld_caseCaseIdLbl = "ld_caseCaseId";
        public const String ld_LinkTypeLbl = "ld_LinkType";
        public const String ld_OffsetLbl = "ld_Offset";
        public const String ld_ProductIdLbl = "ld_ProductId";
        public const String ld_LinkSegmentLbl = "ld_LinkSegment";
        public const String ld_cumValLbl = "ld_cumVal";
        public const String ld_InvalidLbl = "ld_Invalid";
        public const String LinkDateStrLbl = "LinkDateStr";
        public const String FillerRowLbl = "FillerRow";
        public const String RecordStatusLbl = "RecordStatus";
        public const String SysIdLbl = "SysId";

        /// <summary>
        /// The date column is named after the deck: "Pri. Date", "Exp. Date" or "Shr. Date".
        /// </summary>
        public static String LinkDateLbl(string deckLabel)
        {
            // The switch matches exact text, so letter case counts: "prices" or a null label falls
            // to the default and gives "Shr. Date", as does any deck other than the two named.
            switch (deckLabel)
            {
                case "Prices":
                    return "Pri. Date";
                case "Expenses":
                    return "Exp. Date";
                default:
                    return "Shr. Date";
            }
        }

        /// <summary>
        /// Call once per reader, before reading rows by position. Is Energy, ParentId and Stream
        /// are not held by every deck table; a column the reader lacks gets position -1.
        /// </summary>
        public static void PrimeOrdinals(SqlDataReader reader, string deckLabel)
        {
            // Every lookup runs even when an earlier one finds nothing, because a missing column
            // gives -1 instead of throwing, so once the call returns each field reflects this
            // reader alone.
            CaseIdPos = Ordinal(reader, CaseIdLbl);
            OrigCaseIdPos = Ordinal(reader, OrigCaseIdLbl);
            paranetIdPos = Ordinal(reader, parentIdLbl);
            CorpQualifierIdPos = Ordinal(reader, CorpQualifierIdLbl);
            CaseProductStreamIdPos = Ordinal(reader, CaseProductStreamIdLbl);
            psd_sequencePos = Ordinal(reader, psd_sequenceLbl);
            CaseNamePos = Ordinal(reader, CaseNameLbl);
            ProductPos = Ordinal(reader, ProductLbl);
            UnitPos = Ordinal(reader, UnitLbl);
            isEnergyPos = Ordinal(reader, isEnergyLbl);
            StreamPos = Ordinal(reader, StreamLbl);
            DeckTypePos = Ordinal(reader, DeckTypeLbl);
            ModelPos = Ordinal(reader, ModelLbl);
            ModelDeckIdPos = Ordinal(reader, ModelDeckIdLbl);
            PublishedPos = Ordinal(reader, PublishedLbl);
            ModelDeckSegmentIdPos = Ordinal(reader, ModelDeckSegmentIdLbl);
            SequencePos = Ordinal(reader, SequenceLbl);
            SegmentValuePos = Ordinal(reader, SegmentValueLbl);
            Md_linkDateIdPos = Ordinal(reader, Md_linkDateIdLbl);
            LengthPos = Ordinal(reader, LengthLbl);
            CapValuePos = Ordinal(reader, CapValueLbl);
            DoNotApplyCapPos = Ordinal(reader, DoNotApplyCapLbl);
            ld_LinkDateIdPos = Ordinal(reader, ld_LinkDateIdLbl);
            ld_caseCaseIdPos = Ordinal(reader, ld_caseCaseIdLbl);
            // For deckLabel "Expenses" this looks up "Exp. Date"; a price table primed with any
            // other deck label gets -1 here unless it also has that other date column.
            LinkDatePos = Ordinal(reader, LinkDateLbl(deckLabel));
            ld_LinkTypePos = Ordinal(reader, ld_LinkTypeLbl);
            ld_OffsetPos = Ordinal(reader, ld_OffsetLbl);
            ld_ProductIdPos = Ordinal(reader, ld_ProductIdLbl);
            ld_LinkSegmentPos = Ordinal(reader, ld_LinkSegmentLbl);
            ld_cumValPos = Ordinal(reader, ld_cumValLbl);
            ld_InvalidPos = Ordinal(reader, ld_InvalidLbl);
            LinkDateStrPos = Ordinal(reader, LinkDateStrLbl);
            FillerRowPos = Ordinal(reader, FillerRowLbl);
            RecordStatusPos = Ordinal(reader, RecordStatusLbl);
            SysIdPos = Ordinal(reader, SysIdLbl);
        }

        /// <summary>
        /// Position of the column named label, ignoring case, or -1 when the reader has none.
        /// </summary>
        private static int Ordinal(SqlDataReader reader, string label)
        {
            // Scans the columns left to right and stops at the first match, so of two columns that
            // differ only in case, the lower index wins; a reader with zero fields returns -1 at
            // once.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // The third argument makes the comparison ignore case under the current culture,
                // so "case id" matches "Case Id".
                if (string.Compare(reader.GetName(i), label, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// One staged deck row, with one field per column read, plus Action, which the validations
    /// set from the deck type (1 replace, 2 percent, 3 add).
    /// </summary>
    public class DeckStruc
    {
        /// <summary>
        /// The fields match the Pos columns one for one, except Action, which has no column; ids
        /// and flags are ints, SegmentValue, CapValue and ld_cumVal are doubles, and the rest are
        /// strings.
        /// </summary>
        public int CaseId;
        public int OrigCaseId;
        public int ParentId;
        public int CorpQualifierId;
        public int CaseProductStreamId;
        public int psd_sequence;
        public String CaseName;
        public String Product;
        public String Unit;
        public String isEnergy;
        public String Stream;
        public String DeckType;
        public String Model;
        public int ModelDeckId;
        public String Published;
        public int ModelDeckSegmentId;
        public int Sequence;
        public double SegmentValue;
        public int Md_linkDateId;
        /// <summary>
        /// Length holds the "# of Months" column as text, not as a number.
        /// </summary>
        public String Length;
        public double CapValue;
        public String DoNotApplyCap;
        public int ld_LinkDateId;
        public int ld_caseCaseId;
        public String LinkDate;
        public int ld_LinkType;
        public int ld_Offset;
        public int ld_ProductId;
        public int ld_LinkSegment;
        public double ld_cumVal;
        public int ld_Invalid;
        public String LinkDateStr;
        public int FillerRow;
        public int RecordStatus;
        public int SysId;
        public int Action;
    }
}
