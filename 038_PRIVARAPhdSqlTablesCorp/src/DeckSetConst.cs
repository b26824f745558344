/*
 * Four deck-set label strings, three of which contain spaces, with a public static position slot
 * each; the slots start at 0 and any assembly can write them.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using System;

    using PRIVARA.PhdSql.Tables.Base;

    public static class DeckSetConst
    {
        public const String StreamCategoryIdLbl = "Stream Category";
        public const String DeckSequenceLbl = "Deck Sequence";
        public const String DeckTypeLbl = "Deck type";
        public const String LabelLbl = "Label";
        public static int StreamCategoryIdPos;
        public static int DeckSequencePos;
        public static int DeckTypeIdPos;
        public static int LabelPos;
    }
}
