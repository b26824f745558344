/*
 * Holds five string lists for combo box columns to bind to; each ConvertTo method replaces one
 * list's contents with the given items. The collections are created once and only refilled, so
 * bindings stay attached and see each change through collection notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VisualQueryBuilder.Windows
{
    /// <summary>
    /// Choice lists for the combo box columns of the query type windows.
    /// </summary>
    public class ViewModelModeler
    {
        /// <summary>
        /// Get-only, so a bound collection is never swapped for another instance.
        /// </summary>
        public ObservableCollection<string> FieldListing { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> SortListing { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> TableListing { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> TotalListing { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> CrosstabListing { get; } = new ObservableCollection<string>();

        public void ConvertToFieldListing(List<string> items) => Fill(FieldListing, items);
        public void ConvertToSortListing(List<string> items) => Fill(SortListing, items);
        public void ConvertToTableListing(List<string> items) => Fill(TableListing, items);
        public void ConvertToTotalListing(List<string> items) => Fill(TotalListing, items);
        public void ConvertToCrosstabListing(List<string> items) => Fill(CrosstabListing, items);

        /// <summary>
        /// Always clears first, so each call replaces the list.
        /// </summary>
        private static void Fill(ObservableCollection<string> listing, List<string> items)
        {
            // Clear raises a reset notification before the items are added one by one.
            listing.Clear();
            foreach (string item in items)
                listing.Add(item);
        }
    }
}
