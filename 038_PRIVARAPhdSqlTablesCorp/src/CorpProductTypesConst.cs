/*
 * Four product-type label strings with a static position slot each; the labels are internal
 * constants and the slots are process-wide mutable statics that read 0 until assigned.
 */
using System;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public static class CorpProductTypesConst
    {
        internal const String CorpProductTypesIdLbl = "CorpProductTypesId";
        internal const String DisplayLabelLbl = "DisplayLabel";
        internal const String LabelLbl = "Label";
        internal const String DescriptionLbl = "Description";
        internal static int CorpProductTypesIdPos;
        internal static int DisplayLabelPos;
        internal static int LabelPos;
        internal static int DescriptionPos;
    }
}
