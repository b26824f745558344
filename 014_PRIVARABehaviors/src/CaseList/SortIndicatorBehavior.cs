/*
 * Shows or hides a grid column's SortIndicator according to a bound collection of sort-field view
 * models. The column's name is taken from the indicator's Field data context or, failing that,
 * from the nearest ancestor LabelPresenter. It is then matched against each entry's ColumnLabel,
 * and the entry's direction is mapped to the indicator's SortStatus. The indicator refreshes when
 * the collection property is replaced and when the data context changes.
 */
using System.Linq;
using System.Windows;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using System.Windows.Interactivity;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.Behaviors.CaseList
{
    public class SortIndicatorBehavior: Behavior<SortIndicator>
    {
        public static DependencyProperty SortedFieldsProperty = DependencyProperty.Register("SortedFields", typeof(SortFieldViewModelCollection), typeof(SortIndicatorBehavior), new PropertyMetadata(OnSortedFieldsChanged));

        /// <summary>
        /// Runs whenever the collection property is set to a different instance; changes inside the
        /// same collection do not trigger it.
        /// </summary>
        private static void OnSortedFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sortIndicatorBehavior = d as SortIndicatorBehavior;
            if (sortIndicatorBehavior == null) return;
            sortIndicatorBehavior.UpdateIndicator();
        }

        public SortFieldViewModelCollection SortedFields
        {
            get { return (SortFieldViewModelCollection)GetValue(SortedFieldsProperty); }
            set { SetValue(SortedFieldsProperty, value); }
        }

        protected override void OnAttached()
        {
            // With no sort fields at attach time, the DataContextChanged hook is never added, so
            // later updates come only from replacing SortedFields.
            if (SortedFields == null || SortedFields.Count == 0) return;
             
            AssociatedObject.DataContextChanged += AssociatedObjectDataContextChanged;
            UpdateIndicator();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= AssociatedObjectDataContextChanged;
        }

        private void AssociatedObjectDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateIndicator();
        }

        private void UpdateIndicator()
        {
            if (AssociatedObject == null || SortedFields == null) return;

            string fieldName;
            if (AssociatedObject.DataContext is Field)
            {
                fieldName = ((Field)AssociatedObject.DataContext).Name;
            }
            else
            {
                var dataItemPresenter = AssociatedObject.GetAncestorByType<LabelPresenter>();
                if (dataItemPresenter == null) return;
                fieldName = dataItemPresenter.Field.Name;
            }

            // Matching is by exact ColumnLabel text against the field name, and the first match
            // wins.
            var sortField = SortedFields.FirstOrDefault(field => field.ColumnLabel == fieldName);

            // A column with no matching entry keeps whatever status and visibility it already had.
            if (sortField == null) return;

            var sortStatus = GetSortStatus(sortField.SortDirection);

            AssociatedObject.SortStatus = sortStatus;
            // NotSorted collapses the indicator; ascending or descending shows it.
            AssociatedObject.Visibility = sortStatus == SortStatus.NotSorted ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Any direction other than Ascending or Descending maps to NotSorted.
        /// </summary>
        private SortStatus GetSortStatus(CaseListSortDirection sortDirection)
        {
            switch (sortDirection)
            {
                case CaseListSortDirection.Ascending:
                    return SortStatus.Ascending;
                case CaseListSortDirection.Descending:
                    return SortStatus.Descending;
                default:
                    return SortStatus.NotSorted;
            }
        }
    }
}
