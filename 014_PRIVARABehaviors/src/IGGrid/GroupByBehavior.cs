/*
 * Applies grouping to one field layout of a XamDataGrid from a bound collection of field-name and
 * ascending-flag pairs. Each pair becomes a group-by sort description. Whenever the collection,
 * its contents or FieldLayoutKey change, the groups applied last time are removed and the current
 * ones are applied afresh. The layout key and a copy of the applied pairs are kept, so the next
 * update can undo exactly what this one did.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.IGGrid
{
    public class GroupByBehavior: CollectionMonitorBehavior<XamDataGrid, ObservableCollection<KeyValuePair<string, bool>>>
    {
        #region Dependency Properties (CLR Properties)

        /// <summary>
        /// Key of the field layout to group. It is compared with each layout's Key.ToString(), so a
        /// layout whose key text does not match gets no groups.
        /// </summary>
        public static readonly DependencyProperty FieldLayoutKeyProperty =
            DependencyProperty.Register("FieldLayoutKey", typeof(string), typeof(GroupByBehavior),
                new PropertyMetadata(null, OnFieldLayoutKeyChanged));

        private static void OnFieldLayoutKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is GroupByBehavior behavior))
                return;

            behavior.UpdateGroups();
        }

        public string FieldLayoutKey
        {
            get => (string)GetValue(FieldLayoutKeyProperty);
            set => SetValue(FieldLayoutKeyProperty, value);
        }

        /// <summary>
        /// When true, each grouped field is also collapsed in the grid.
        /// </summary>
        public static readonly DependencyProperty HideGroupedFieldsProperty = DependencyProperty.Register(nameof(HideGroupedFields), typeof(bool), typeof(GroupByBehavior), new PropertyMetadata(false));

        public bool HideGroupedFields
        {
            get => (bool)GetValue(HideGroupedFieldsProperty);
            set => SetValue(HideGroupedFieldsProperty, value);
        }


        #endregion // Dependency Properties (CLR Properties)

        /// <summary>
        /// Key and pairs from the last update that reached the end of UpdateGroups;
        /// ClearCurrentGroups reads them to undo that grouping.
        /// </summary>
        private string _currentFieldLayoutKey;
        private IList<KeyValuePair<string, bool>> _currentGroups;

        protected override void OnItemsPropertyChanged(ObservableCollection<KeyValuePair<string, bool>> newCollection)
        {
            UpdateGroups();
        }

        protected override void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateGroups();
        }

        private void UpdateGroups()
        {
            if (AssociatedObject == null)
                return;

            // Old groups are cleared before the null and layout checks. Setting Items to null, or
            // FieldLayoutKey to a key with no layout, therefore removes the grouping.
            ClearCurrentGroups();

            if (Items == null)
                return;

            var targetFieldLayout = AssociatedObject.FieldLayouts.FirstOrDefault(layout => layout.Key.ToString() == FieldLayoutKey);
            if (targetFieldLayout == null)
                return;

            foreach (var pair in Items)
            {
                // A true value means ascending and false means descending.
                var sortDirection = TranslateBoolToSortDirection(pair.Value);
                // Any existing sort on the same field is removed first, so the field is not sorted
                // twice. For example, the pair ("Name", false) replaces any Name sort with a
                // descending group-by sort.
                var currentSort = targetFieldLayout.SortedFields.FirstOrDefault(field => field.FieldName == pair.Key);
                if (currentSort != null)
                    targetFieldLayout.SortedFields.Remove(currentSort);
                targetFieldLayout.SortedFields.Add(new FieldSortDescription(pair.Key, sortDirection, true));

                if(HideGroupedFields)
                {
                    var field = targetFieldLayout.Fields.FirstOrDefault(fieldItem => fieldItem.Name == pair.Key);
                    if(field != null)
                        field.Visibility = Visibility.Collapsed;
                }
            }

            _currentFieldLayoutKey = FieldLayoutKey;
            // The pairs are copied, so later edits to Items cannot change what ClearCurrentGroups
            // will undo.
            _currentGroups = new List<KeyValuePair<string, bool>>(Items.Select(item => new KeyValuePair<string, bool>(item.Key, item.Value)));
        }

        private void ClearCurrentGroups()
        {
            // Nothing to undo when no update has completed or it applied no groups.
            if (string.IsNullOrWhiteSpace(_currentFieldLayoutKey) || _currentGroups == null || _currentGroups.Count == 0)
                return;

            var targetFieldLayout = AssociatedObject.FieldLayouts.FirstOrDefault(layout => layout.Key.ToString() == _currentFieldLayoutKey);
            if (targetFieldLayout == null)
                return;

            foreach (var pair in _currentGroups)
            {
                var currentSort = targetFieldLayout.SortedFields.FirstOrDefault(field => field.FieldName == pair.Key);
                if (currentSort != null)
                {
                    // Removing the sort also sets the field back to Visible, whether or not
                    // HideGroupedFields had collapsed it.
                    targetFieldLayout.SortedFields.Remove(currentSort);
                    var field = targetFieldLayout.Fields.FirstOrDefault(fieldItem => fieldItem.Name == pair.Key);
                    if (field != null)
                        field.Visibility = Visibility.Visible;
                }
            }
        }

        private ListSortDirection TranslateBoolToSortDirection(bool value)
        {
            return value ? ListSortDirection.Ascending : ListSortDirection.Descending;
        }
    }
}
