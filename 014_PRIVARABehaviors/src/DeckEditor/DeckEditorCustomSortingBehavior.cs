/*
 * Keeps one field of a chosen field layout sorted and grouped with a ProductLabelComparer whose
 * ProductList holds the distinct product labels of the monitored collection. When the matching
 * layout initializes, the field gets the comparer as its SortComparer and an ascending group-by
 * sort description. Whenever the collection is replaced or changes, the label list is rebuilt and
 * ApplySort sets the comparer as GroupByComparer, then swaps the field's sort description for a
 * fresh one. FieldLayoutKey and FieldName choose the layout and field by exact string match.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ViewModels.DeckEditor;

namespace PRIVARA.Behaviors.DeckEditor
{
    /// <summary>
    /// Behavior providing custom sorting functionality for the Deck Editor
    /// </summary>
    public class DeckEditorCustomSortingBehavior : CollectionMonitorBehavior<XamDataGrid, SortableObservableCollection<ProductDefaults>>
    {
        #region Dependency Properties

        /// <summary>
        /// Matched against FieldLayout.Key.ToString(). With the null default no layout matches, so
        /// nothing is configured until a key is set.
        /// </summary>
        public static readonly DependencyProperty FieldLayoutKeyProperty
            = DependencyProperty.Register("FieldLayoutKey", typeof(string),
            typeof(DeckEditorCustomSortingBehavior), new PropertyMetadata(null));

        public string FieldLayoutKey
        {
            get { return (string)GetValue(FieldLayoutKeyProperty); }
            set { SetValue(FieldLayoutKeyProperty, value); }
        }

        /// <summary>
        /// Matched against Field.Name in both the initializing handler and ApplySort.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty
            = DependencyProperty.Register("FieldName", typeof(string),
            typeof(DeckEditorCustomSortingBehavior), new PropertyMetadata(null));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        #endregion

        /// <summary>
        /// Standard constructor
        /// </summary>
        public DeckEditorCustomSortingBehavior()
        {
            // One comparer instance is shared by SortComparer and GroupByComparer.
            // UpdateSortConfiguration replaces its ProductList on that same instance, so fields
            // that already hold it see the new labels.
            _comparer = new ProductLabelComparer();
            _deckComparer = new DeckTypeComparer();
        }

        /// <summary>
        /// Attaches behavior to the XamDataGrid
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.FieldLayoutInitializing += AssociatedObjectFieldLayoutInitializing;
        }
        
        /// <summary>
        /// Every add, remove, replace or reset of the collection rebuilds the label list and
        /// reapplies the sort.
        /// </summary>
        protected override void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.ItemsCollectionChanged(sender, e);
            UpdateSortConfiguration();
        }

        /// <summary>
        /// Replacing the whole collection goes through the same rebuild as an in-place change.
        /// </summary>
        protected override void OnItemsPropertyChanged(SortableObservableCollection<ProductDefaults> newCollection)
        {
            base.OnItemsPropertyChanged(newCollection);
            UpdateSortConfiguration();
        }

        private void AssociatedObjectFieldLayoutInitializing(object sender, FieldLayoutInitializingEventArgs e)
        {
            // Layouts with a different key are left untouched.
            if (e.FieldLayout.Key.ToString() != FieldLayoutKey)
                return;

            Field field = e.FieldLayout.Fields.FirstOrDefault(fld => fld.Name == FieldName);
            if (field == null)
                return;

            // At initialization only SortComparer is set. ApplySort adds GroupByComparer later, on
            // the next collection change.
            field.Settings.SortComparer = _comparer;
            e.FieldLayout.SortedFields.Add(new FieldSortDescription(FieldName, ListSortDirection.Ascending, true));
        }

        private void UpdateSortConfiguration()
        {
            // A null or empty collection gives an empty list rather than a null ProductList.
            // Example: labels A, B, A, C give one entry each for A, B and C.
            if (Items == null || Items.Count == 0)
            {
                _comparer.ProductList = new List<string>();
            }
            else
            {
                var distinct = Items.Select(product => product.ProductLabel).Distinct();
                _comparer.ProductList = distinct.ToList();
            }

            ApplySort();
        }

        private void ApplySort()
        {   
            // If no layout with the key exists yet, or the field is missing, nothing is applied
            // here.
            var layout = AssociatedObject.FieldLayouts.FirstOrDefault(fieldLayout => fieldLayout.Key.ToString() == FieldLayoutKey);
            if (layout == null)
                return;

            Field field = layout.Fields.FirstOrDefault(fld => fld.Name == FieldName);
            if (field == null)
                return;

            field.Settings.GroupByComparer = _comparer;

            // Removing any existing description for the field before adding leaves exactly one
            // group-by description, and SortedFields changes even when an equal one was already
            // present.
            FieldSortDescription sort = layout.SortedFields.FirstOrDefault(description => description.FieldName == FieldName);
            if (sort != null)
                layout.SortedFields.Remove(sort);

            layout.SortedFields.Add(new FieldSortDescription(FieldName, ListSortDirection.Ascending, true));
        }

        #region Member Variables
        private readonly ProductLabelComparer _comparer;
        private readonly DeckTypeComparer _deckComparer;
        #endregion
    }
}
