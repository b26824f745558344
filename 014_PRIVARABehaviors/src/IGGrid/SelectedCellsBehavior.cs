/*
 * Keeps the grid's selected cells in step, in both directions, with a bound collection of pairs of
 * field name and data item. Every change to the grid's cell selection rebuilds the whole
 * collection. Items added to or removed from the collection select or deselect the matching cells,
 * and a reset clears the grid's cell selection. Two private flags record which direction is
 * running, so neither side's change is echoed back.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace PRIVARA.Behaviors.IGGrid
{
    public class SelectedCellsBehavior : CollectionMonitorBehavior<XamDataGrid, ObservableCollection<KeyValuePair<string, object>>>
    {
        private bool _updatingUiFromProperty;
        private bool _updatingPropertyFromUi;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItems.Cells.CollectionChanged += CellsCollectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectedItems.Cells.CollectionChanged -= CellsCollectionChanged;
        }

        protected override void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_updatingPropertyFromUi)
                return;

            _updatingUiFromProperty = true;
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                {
                    var cell = GetCell(item);
                    if (cell != null)
                        cell.IsSelected = true;
                }
            if( e.OldItems != null )
                foreach (var item in e.OldItems)
                {
                    var cell = GetCell(item);
                    if (cell != null)
                        cell.IsSelected = false;
                }

            if (e.Action == NotifyCollectionChangedAction.Reset)
                AssociatedObject.SelectedItems.Cells.Clear();
            _updatingUiFromProperty = false;
        }

        private void CellsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_updatingUiFromProperty || Collection == null)
                return;

            _updatingPropertyFromUi = true;
            // Clearing and refilling raises collection events, including a Reset, which
            // ItemsCollectionChanged ignores while this flag is set; otherwise that Reset would
            // wipe the grid's selection.
            Collection.Clear();
            foreach (Cell cell in AssociatedObject.SelectedItems.Cells)
            {
                var record = cell.Record;
                var item = new KeyValuePair<string, object>(cell.Field.Name, record.DataItem);
                Collection.Add(item);
            }
            _updatingPropertyFromUi = false;
        }

        private Cell GetCell(object item)
        {
            if (!(item is KeyValuePair<string, object>))
                return null;

            var keyValueItem = (KeyValuePair<string, object>)item;
            // Finds the record for the data item and picks its cell by field name. An item with no
            // record gives null, so it is skipped.
            var record = AssociatedObject.GetRecordFromDataItem(keyValueItem.Value, true);
            return record == null ? null : record.Cells[keyValueItem.Key];
        }
    }
}
