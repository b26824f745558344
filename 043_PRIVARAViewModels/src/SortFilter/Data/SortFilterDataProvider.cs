/*
 * Bundles one item data source with the group data so both travel as a single argument, for
 * example to GetEditor, and load together. The constructor rejects null for either, and Load loads
 * the item data before the group data.
 */
using System;
using PRIVARA.ViewModels.SortFilter.Contracts;

namespace PRIVARA.ViewModels.SortFilter.Data
{
    public class SortFilterDataProvider
    {
        public SortFilterDataProvider(ISortFilterData itemData, GroupData groupData)
        {
            if (itemData == null)
            {
                throw new ArgumentNullException(nameof(itemData));
            }

            if (groupData == null)
            {
                throw new ArgumentNullException(nameof(groupData));
            }

            ItemData = itemData;
            GroupData = groupData;
        }

        public ISortFilterData ItemData { get; private set; }
        public GroupData GroupData { get; private set; }


        public void Load()
        {
            ItemData.Load();
            GroupData.Load();
        }
    }
}
