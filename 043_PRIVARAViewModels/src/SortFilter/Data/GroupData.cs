/*
 * Loads the sort/filter groupings from the shared corp groupings instance and exposes their
 * distinct labels; Load must run before GetGroupLabels, which otherwise finds no list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels.SortFilter.Data
{
    public class GroupData
    {
        private readonly CorpGroupingsStruc _data;

        private List<CorpGroupingsStruc> _queryableGroups;

        public GroupData()
        {
            _data = new CorpGroupingsStruc();
        }

        public void Load()
        {
            // A fresh list on each call keeps repeated loads from piling up duplicate groups.
            _queryableGroups = new List<CorpGroupingsStruc>();
            CorpGroupingsClass.CorpGroupingsClassInstance.getByGroupType(GroupTablesEnum.SortsFilters).ForEach(x => _queryableGroups.Add(x));
        }

        public IList<string> GetGroupLabels()
        {
            // Duplicate labels collapse to one, in first-seen order.
            return _queryableGroups.Select(group => group.Label).Distinct().ToList();
        }
    }
}
