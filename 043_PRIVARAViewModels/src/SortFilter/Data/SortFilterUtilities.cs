using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Data
{
    /// <summary>
    /// Builds the available-fields lists of the sort and filter editors.
    /// </summary>
    public class SortFilterUtilities
    {
        /// <summary>
        /// One field group per column group that holds columns usable for the given kind of
        /// definition (sort or filter), in the groups' order.
        /// </summary>
        public IList<FieldGroupViewModel> CreateFieldGroups(IList<C_ListColumnGroupsStruc> groups, ColumnType columnType)
        {
            var fieldGroups = new List<FieldGroupViewModel>();
            foreach (var group in groups)
            {
                var columns = (group.ColumnsList ?? new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<C_ListColumnsStruc>())
                    .Where(column => columnType == ColumnType.Sort ? column.SortColumn : column.FilterColumn)
                    .ToList();
                if (columns.Count == 0) continue;

                fieldGroups.Add(new FieldGroupViewModel
                {
                    Id = group.C_ListColumnGroupsId,
                    Label = group.Label,
                    Fields = new ObservableCollection<FieldViewModel>(columns.Select(column => new FieldViewModel
                    {
                        Id = column.C_ListColumnsId,
                        Label = column.Label,
                        ColumnType = columnType.ToString(),
                        CanGroup = column.CanGroup,
                        SubTotalColumn = column.SubTotalColumn,
                        ToolTip = column.Description,
                        SearchOptions = new List<string> { column.Label, group.Label }
                    }))
                });
            }
            return fieldGroups;
        }
    }
}
