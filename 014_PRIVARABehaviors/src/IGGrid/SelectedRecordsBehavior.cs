/*
 * Keeps a grid's record selection and a bound list in step in both directions. Changes to the list
 * arrive in ItemsCollectionChanged and set IsSelected on the matching records. The grid's
 * SelectedItemsChanged event rebuilds the list from DataGridHelper.GetSelectedRowData. Two flags
 * mark which side is writing, so each direction ignores the events caused by its own updates and
 * the two handlers do not feed each other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;
using PRIVARA.Constants;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Custom behavior allowing the sync of selected records with a passed in collection
    /// </summary>
    public class SelectedRecordsBehavior<T> : CollectionMonitorBehavior<DataPresenterBase, T>
        where T : class, INotifyCollectionChanged, IList
    {
        public static readonly DependencyProperty IncludeSelectedCellRowsProperty =
            DependencyProperty.Register("IncludeSelectedCellRows", typeof(bool), typeof(SelectedRecordsBehavior<T>),
                new PropertyMetadata(false));

        /// <summary>
        /// Set while list changes are being pushed into the grid, so the grid's selection events
        /// leave the list alone.
        /// </summary>
        private bool _updatingUiFromProperty = false;
        /// <summary>
        /// Set while the list is rebuilt from the grid, so the resulting list change events are not
        /// pushed back.
        /// </summary>
        private bool _updatingPropertyFromUi = false;

        #region Properties
        public bool IncludeSelectedCellRows
        {
            get { return (bool)GetValue(IncludeSelectedCellRowsProperty); }
            set { SetValue(IncludeSelectedCellRowsProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
                return;

            AssociatedObject.SelectedItemsChanging += AssociatedObject_SelectedItemsChanging;
            AssociatedObject.SelectedItemsChanged += OnSelectedRecordsChanged;
        }

        private void AssociatedObject_SelectedItemsChanging(object sender, SelectedItemsChangingEventArgs e)
        {
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject == null)
                return;

            AssociatedObject.SelectedItemsChanging -= AssociatedObject_SelectedItemsChanging;
            AssociatedObject.SelectedItemsChanged -= OnSelectedRecordsChanged;
        }

        protected override void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //! User selecting records in grid
            if (_updatingPropertyFromUi)
                return;

            //! Runtime code updating grid selections
            _updatingUiFromProperty = true;

            try
            {
                // Reset carries no item lists, so the whole grid selection is cleared; cell and
                // field selections are cleared too only when IncludeSelectedCellRows is on, and
                // the finally still resets the flag after this return.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    AssociatedObject.SelectedItems.Records.Clear();
                    if (IncludeSelectedCellRows)
                    {
                        AssociatedObject.SelectedItems.Cells.Clear();
                        AssociatedObject.SelectedItems.Fields.Clear();
                    }
                    return;
                }

                if (e.NewItems != null)
                {
                    //! e.NewItems - List of items successfully added
                    foreach (var item in e.NewItems)
                    {
                        // Items with no record in the grid, searched recursively, are skipped.
                        if (AssociatedObject.GetRecordFromDataItem(item, true) != null)

                            //! Set IsSelected (affects multi-select) and ensure in AssociatedObject.SelectedItems
                            AssociatedObject.GetRecordFromDataItem(item, true).IsSelected = true;
                    }
                }
                // A Replace or Move supplies both lists, and new items are selected before old
                // ones are deselected, so an item found in both lists, as in a Move, ends up
                // deselected.
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (AssociatedObject.GetRecordFromDataItem(item, true) != null)
                            AssociatedObject.GetRecordFromDataItem(item, true).IsSelected = false;
                    }
                }
            }
            finally
            {
                _updatingUiFromProperty = false;
            }
        }

        private void OnSelectedRecordsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            // A null Collection means no list is bound, so there is nothing to fill.
            if (_updatingUiFromProperty || Collection == null)
                return;

            _updatingPropertyFromUi = true;

            //! SETTING COLLECTION

            Collection.Clear();
            // The list is cleared and refilled; for an ObservableCollection with three selected
            // rows that means a Reset and three Adds, all of which ItemsCollectionChanged ignores
            // because the flag is set.
            foreach (var item in DataGridHelper.GetSelectedRowData(AssociatedObject))
            {
                Collection.Add(item);
            }

            _updatingPropertyFromUi = false;
        }
    }
}
