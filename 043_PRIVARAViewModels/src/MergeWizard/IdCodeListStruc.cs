/*
 * One id code list entry: display label, group label, the CorpIdCodeId and its variant type.
 */
using PRIVARA.Common;
using System;

namespace PRIVARA.ViewModels.MergeWizard
{
    public struct IdCodeListStruc
    {
        public String Label;
        public String GroupLabel;
        public Int32 CorpIdCodeId;
        public PhdVariantType typeIdCode;
    }
}
