using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    public partial class CorpClassificationsEditViewModel : PhdBaseViewModel
    {
        /// <summary>
        /// The classification grids being edited, each with its rows as Children.
        /// </summary>
        public ObservableCollection<GridItem> Grids { get; } = new ObservableCollection<GridItem>();

        /// <summary>
        /// The label a row takes: trimmed, the row's own label when left blank, and numbered
        /// ("_1", "_2", ...) when another row of the same grid holds it.
        /// </summary>
        public string ValidateLabel(GridItem item, string label)
        {
            if (string.IsNullOrWhiteSpace(label)) return item.Label;
            var siblings = Grids.Contains(item) ? Grids : Grids.FirstOrDefault(g => g.Children.Contains(item))?.Children;
            if (siblings == null) return label.Trim();
            return label.Trim().GetUniqueLabel(siblings.Where(g => g != item).Select(g => g.Label), "_{0}", int.MaxValue);
        }
    }
}
