/*
 * Wraps one merge match criterion as a selectable tree item. For IdCode the caller's label is
 * used; otherwise it uses the enum member's name. That label also serves as the display text, the
 * criterion's own label and the only search option.
 */
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class MergeMatchCriteriaViewModel : TreeItemViewModel
    {
        public MergeMatchCriteriaViewModel(MatchCriteriaEnum mcEnum, int idCode = 0, PhdVariantType typeCode = (PhdVariantType)(-1), string label = " ")
        {
            if (mcEnum == MatchCriteriaEnum.IdCode)
                Label = label;
            else
                Label = System.Enum.GetName(typeof(MatchCriteriaEnum), (int)mcEnum);
            MergeMatchCriteria = new MatchCriteriaStruc(mcEnum, idCode, typeCode, Label);
            Text = Label;
            ToolTip = string.Empty;
            IsActivatable = true;
            SearchOptions = new List<string> { Label };
        }

        public MatchCriteriaStruc MergeMatchCriteria
        { get; private set; }

        public string Label
        { get; private set; }
    }
}
