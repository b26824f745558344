/*
 * Rebuilds a XamDataGrid's field layouts and data source from a bound ItemsSource, while
 * subclasses decide the layout shapes through CreateLayouts. A rebuild runs once when the grid
 * first loads and again on each ItemsSource change, and a null ItemsSource only empties the grid.
 * Each rebuild clears the old layouts, turns SortedFields into a renumbered OrderedFields list for
 * subclasses, and adds the new layouts. It then calls ConfigurationCompleted and assigns the data
 * source last.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.Behaviors.IGGrid
{
    public abstract class LayoutBehaviorBase<T> : Behavior<XamDataGrid> where T : IEnumerable
    {
        public static DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(T), typeof(LayoutBehaviorBase<T>), new PropertyMetadata(OnItemsSourceChanged));
        public static DependencyProperty SortedFieldsProperty =
            DependencyProperty.Register("SortedFields", typeof(SortFieldViewModelCollection), typeof(LayoutBehaviorBase<T>), new PropertyMetadata(OnSortedFieldsChanged));
        /// <summary>
        /// The spellings GetCaseColumnName tries, in this order; it returns the first one the table
        /// contains, or null if none match.
        /// </summary>
        public static string[] CaseIdNames = new[] { "Case ID", "Case Id", "CaseId"};

        /// <summary>
        /// Rebuilt on each grid update from SortedFields. When SortedFields is null, the list from
        /// the previous update is kept.
        /// </summary>
        protected IList<SortFieldViewModel> OrderedFields;

        protected abstract IList<FieldLayout> CreateLayouts();

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviour = d as LayoutBehaviorBase<T>;
            // Changes that arrive before attachment are ignored; the Loaded handler applies the
            // current value later.
            if (behaviour == null || behaviour.AssociatedObject == null)
                return;

            if (e.NewValue == null)
                behaviour.ClearGrid();
            else
                behaviour.UpdateGrid();
        }
        public T ItemsSource
        {
            get { return (T)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnSortedFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        {
        }
        public SortFieldViewModelCollection SortedFields
        {
            get { return (SortFieldViewModelCollection)GetValue(SortedFieldsProperty); }
            set { SetValue(SortedFieldsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }

        protected void ApplyCellValuePresenterStyle(Field field, Style style)
        {
            // A null style, or one aimed at another element type, is ignored rather than assigned.
            if (style == null || style.TargetType != typeof(CellValuePresenter))
                return;
            field.Settings.CellValuePresenterStyle = style;
        }

        protected virtual void ConfigurationCompleted()
        {
        }

        protected virtual void SettingDataSource()
        {

        }
        private void OnAssociatedObjectLoaded(Object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so a later Loaded event does not rebuild the layouts again.
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            UpdateGrid();
        }
        public static string GetCaseColumnName(DataTable table)
        {
            foreach (var name in CaseIdNames)
                if (table.Columns.Contains(name))
                    return name;
            return null;
        }
        private void GenerateOrderedFields()
        {
            if (SortedFields == null)
                return;

            // Sorted by Sequence and then renumbered from zero, so sequences 3, 7 and 10 become 0,
            // 1 and 2 and the gaps disappear.
            OrderedFields = SortedFields.OrderBy(field => field.Sequence).ToList();
            int  sortedFieldCount = OrderedFields.Count;
           
            for (int i = 0; i <= sortedFieldCount - 1; i++)
            {
                // case id field can be specified different way on different sites
                if (OrderedFields[i].ColumnLabel.ToUpper() == "CASEID" ||
                    OrderedFields[i].ColumnLabel.ToUpper() == "CASE ID")
                {
                    // The case ID label is replaced with the table's actual column spelling,
                    // matched case-insensitively against CASEID or CASE ID; for example, label
                    // CaseId with a column named Case ID becomes Case ID. This happens only when
                    // ItemsSource is a DataView.
                    var dv = ItemsSource as DataView;
                    if (dv != null)
                    {
                        for (int j = 0; j <= dv.Table.Columns.Count - 1; j++)
                        {
                            if (dv.Table.Columns[j].ColumnName.ToUpper() == "CASEID" ||
                                dv.Table.Columns[j].ColumnName.ToUpper() == "CASE ID")
                            {
                                OrderedFields[i].ColumnLabel = dv.Table.Columns[j].ColumnName;
                                break;
                            }
                        }
                    }
                }
                OrderedFields[i].Sequence = i;
            }
        }

        private void UpdateGrid()
        {
            if (AssociatedObject == null || AssociatedObject.FieldLayouts == null)
                return;

            ClearGrid();
            
            GenerateOrderedFields();
            
            foreach (var layout in CreateLayouts())
                AssociatedObject.FieldLayouts.Add(layout);

            ConfigurationCompleted();

            // Assigned after the new layouts are in place, so records are created against those
            // layouts.
            AssociatedObject.DataSource = ItemsSource;
        }

        private void ClearGrid()
        {
            
            // The data source is detached first. Sorting and filters are then cleared on each
            // layout before the layouts themselves are removed.
            AssociatedObject.DataSource = null;
            if (AssociatedObject.FieldLayouts != null && AssociatedObject.FieldLayouts.Count > 0)
            {
                foreach (var fl in AssociatedObject.FieldLayouts)
                {
                    fl.SortedFields.Clear();
                    fl.RecordFilters.Clear();
                }
                AssociatedObject.FieldLayouts.Clear();
            }
        }
    }
}
