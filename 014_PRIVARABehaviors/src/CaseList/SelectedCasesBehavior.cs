/*
 * Keeps a XamDataGrid's selected records and a bindable list of selected DataRows in step in both
 * directions. When the grid's selection changes, each selected DataRowView is turned into its row
 * and the resulting list is written to SelectedCases. When a new SelectedCases list is set, it is
 * mapped back to the matching DataRowView items of the grid's DataSource and assigned as the
 * grid's selection. Two flags stop each direction from echoing into the other. While the grid is
 * zero high, pushing into the grid is held back until the first size change that gives it a
 * positive height.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.CaseList
{
    public class SelectedCasesBehavior : Behavior<XamDataGrid>
    {
        #region SelectedCases DependencyProperty Definition

        public static readonly DependencyProperty SelectedCasesProperty =
            DependencyProperty.Register("SelectedCases",
                                        typeof(List<DataRow>),
                                        typeof(SelectedCasesBehavior),
                                        new PropertyMetadata(null, OnSelectedCasesChanged));

        public List<DataRow> SelectedCases
        {
            get { return (List<DataRow>)this.GetValue(SelectedCasesProperty); }
            set { this.SetValue(SelectedCasesProperty, value); }
        }

        /// <summary>
        /// Pushes a new list into the grid, except when the list came from the grid itself or the
        /// grid is still zero high. In that last case OnSizeChanged does the update once the grid
        /// gains height.
        /// </summary>
        private static void OnSelectedCasesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SelectedCasesBehavior behavior))
            {
                return;
            }

            if (behavior._updatingCollectionFromGrid)
            {
                return;
            }

            if (Math.Abs(behavior.AssociatedObject.ActualHeight) < double.Epsilon)
            {
                return;
            }

            behavior.UpdateGrid();
        }

        #endregion SelectedCases DependencyProperty Definition

        private readonly DependencyPropertyDescriptor _selectedDataItemsDescriptor;
        private readonly DependencyPropertyDescriptor _actualHeightDescriptor;
        private bool _updatingCollectionFromGrid;
        private bool _updatingGridFromCollection;
        private bool _disableExpansion;

        public SelectedCasesBehavior()
        {
            this._actualHeightDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(FrameworkElement));
            this._selectedDataItemsDescriptor = DependencyPropertyDescriptor.FromProperty(DataPresenterBase.SelectedDataItemsProperty, typeof(DataPresenterBase));
        }

        protected override void OnAttached()
        {
            base.OnAttached();


            this._selectedDataItemsDescriptor?.AddValueChanged(this.AssociatedObject, this.OnSelectedDataItemsChanged);
            this.AssociatedObject.Loaded += this.OnLoaded;
            this.AssociatedObject.RecordExpanding += this.OnRecordExpanding;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.RecordExpanding -= this.OnRecordExpanding;
        }

        /// <summary>
        /// The Loaded handler removes itself, so SizeChanged is subscribed only once however often
        /// the grid loads.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.AssociatedObject.Loaded -= this.OnLoaded;
            this.AssociatedObject.SizeChanged += this.OnSizeChanged;
        }

        /// <summary>
        /// Only a height change from zero to a positive value calls UpdateGrid: 0 to 300 does,
        /// while 300 to 250 and 0 to 0 do not.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged == false)
            {
                return;
            }

            if (Math.Abs(e.PreviousSize.Height) < double.Epsilon)
            {
                if (e.NewSize.Height > 0)
                {
                    this.UpdateGrid();
                }
            }
        }

        /// <summary>
        /// Ignored while UpdateGrid is assigning the selection. Otherwise SelectedCases is replaced
        /// with a new list of each selected DataRowView's Row, or an empty list when nothing is
        /// selected.
        /// </summary>
        private void OnSelectedDataItemsChanged(object sender, EventArgs e)
        {
            if (this._updatingGridFromCollection)
            {
                return;
            }

            // Raised around the write so OnSelectedCasesChanged does not push the same list
            // straight back into the grid.
            this._updatingCollectionFromGrid = true;
            var selectedDataItems = (object[])this.AssociatedObject.SelectedDataItems;

            if ((selectedDataItems == null) || (selectedDataItems.Length == 0))
            {
                this.SelectedCases = new List<DataRow>();
            }
            else
            {
                this.SelectedCases = ((object[])this.AssociatedObject.SelectedDataItems).Cast<DataRowView>().Select(drv => drv.Row).ToList();
            }
            this._updatingCollectionFromGrid = false;
        }

        private void OnRecordExpanding(object sender, RecordExpandingEventArgs e)
        {
            e.Cancel = this._disableExpansion;
        }

        /// <summary>
        /// Selects the DataRowView items whose Row is in SelectedCases, in DataSource order; rows
        /// not in the DataSource are dropped, and a null list clears the selection. Example:
        /// SelectedCases {A, C} with a DataSource of views over A, B and C selects the views over A
        /// and C.
        /// </summary>
        private void UpdateGrid()
        {
            // The first flag keeps the assignment below from rewriting SelectedCases; the second
            // makes OnRecordExpanding cancel any record expansion raised meanwhile.
            this._updatingGridFromCollection = true;
            this._disableExpansion = true;
            var grid = this.AssociatedObject;

            object[] selectedCases = this.SelectedCases == null
                ? new object[0]
                : (grid.DataSource?.OfType<DataRowView>() ?? Enumerable.Empty<DataRowView>()).Where(drv => this.SelectedCases.Contains(drv.Row)).Cast<object>().ToArray();
            grid.SelectedDataItems = selectedCases;
            
            this._disableExpansion = false;
            this._updatingGridFromCollection = false;
        }
    }
}
