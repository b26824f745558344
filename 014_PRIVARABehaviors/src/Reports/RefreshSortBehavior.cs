/*
 * Keeps a XamDataGrid's sort order current when rows in a DataTable are edited. It subscribes to
 * RowChanged on the table named TableName in the DataSet behind DataSource. On each in-place
 * change it asks the matching grid record to re-sort itself. Subscription happens on attach and
 * whenever DataSource changes, and the handler is removed from the old view's DataSet and on
 * detach. TableName has no change callback, so it must be set before DataSource or attach for the
 * hook to be made.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

using Infragistics.Windows.DataPresenter;
using System.Data;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.Reports
{
    public class RefreshSortBehavior : Behavior<XamDataGrid>
    {
        public static readonly DependencyProperty DataSourceProperty =
                                        DependencyProperty.Register("DataSource",
                                        typeof(DataView), typeof(RefreshSortBehavior),
                                          new PropertyMetadata(OnDataSourceChanged));

        public static readonly DependencyProperty TableNameProperty =
                                      DependencyProperty.Register("TableName",
                                      typeof(string), typeof(RefreshSortBehavior),
                                      new PropertyMetadata(null));

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (d is not RefreshSortBehavior behavior)
            {
                return;
            }

            // The old table is located by the current TableName within the old view's DataSet.
            if (e.OldValue is DataView oldView && !string.IsNullOrEmpty(behavior.TableName))
            {
                oldView.Table.DataSet.Tables[behavior.TableName].RowChanged -= behavior.RefreshSortBehaviorRowChanged;
            }

            // Inside the callback DataSource already returns the new value, so AttachEvent hooks
            // the new view's DataSet.
            if (e.NewValue != null && !string.IsNullOrEmpty(behavior.TableName))
            {
                behavior.AttachEvent();
            }

        }
        public DataView DataSource
        {
            get
            {
                return (DataView)GetValue(DataSourceProperty);
            }

            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        public string TableName
        {
            get
            {
                return (string)GetValue(TableNameProperty);
            }

            set
            {
                SetValue(TableNameProperty, value);
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            if (DataSource == null || string.IsNullOrEmpty(TableName))
            {
                return;
            }
            AttachEvent();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (DataSource == null || string.IsNullOrEmpty(TableName))
            {
                return;
            }
            DataSource.Table.DataSet.Tables[TableName].RowChanged -= RefreshSortBehaviorRowChanged;
        }

        private void RefreshSortBehaviorRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Only edits to existing rows can move them in the sort; other RowChanged actions are
            // ignored.
            if (e.Action != DataRowAction.Change)
            {
                return;
            }

            // Passing true also searches nested records; null means the row has no record in this
            // grid.
            var record = AssociatedObject.GetRecordFromDataItem(e.Row, true);
            if (record == null)
            {
                return;
            }
            record.RefreshSortPosition();
        }

        private void AttachEvent()
        {
            DataSource.Table.DataSet.Tables[TableName].RowChanged += RefreshSortBehaviorRowChanged;
        }
    }
}
