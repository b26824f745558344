/*
 * Adds a group type and an assigned-item count to a list item, both stored through the inherited
 * expression-keyed GetValue and SetValue.
 */
#region

using System.Linq.Expressions;

#endregion

namespace PRIVARA.ViewModels.ViewModels
{
    public class CustomOptionsListItem : CustomListItem
    {
        public string GroupType
        {
            get
            {
                var groupType = GetValue(() => GroupType);


                // A null or empty stored group type is reported as "Unassigned", but the stored
                // value itself stays empty.
                if (!string.IsNullOrEmpty(groupType))
                    return groupType;

                return "Unassigned";
            }

            set
            {
                SetValue(() => GroupType, value);
            }
        }

        public int AssignedItemCount
        {
            get
            {
                return GetValue(() => AssignedItemCount);
            }

            set
            {
                SetValue(() => AssignedItemCount, value);
            }
        }
    }
}
