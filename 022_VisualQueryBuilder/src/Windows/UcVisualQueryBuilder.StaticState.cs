/*
 * Holds static state shared by every instance of the query builder control, plus a DataGrid
 * combo-box column that hands its own ItemsSource binding to each cell's combo box.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VisualQueryBuilder.DesignerItems;
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder.Windows
{
    public partial class UcVisualQueryBuilder : UserControl
    {
        /// <summary>
        /// Fixed array of 100 canvas slots; an index of 100 or more throws.
        /// </summary>
        public static DesignerCanvas[] _dc = new DesignerCanvas[100];

        private static bool loadingIsInProgress;
        /// <summary>
        /// Parallel fixed arrays of 5000 slots; every slot starts null and must be filled before
        /// use.
        /// </summary>
        public static Collection<Connector>[] Connectors = new Collection<Connector>[5000];
        public static Dictionary<Connector, TableEntity>[] ConnectorsAlias = new Dictionary<Connector, TableEntity>[5000];

        /// <summary>
        /// Two separate connection-keyed maps, one of X and one of Y values.
        /// </summary>
        public static Dictionary<Connection, double> ConnectionsX = new Dictionary<Connection, double>();
        public static Dictionary<Connection, double> ConnectionsY = new Dictionary<Connection, double>();

        /// <summary>
        /// Registered with null metadata, so the property defaults to false.
        /// </summary>
        public static readonly DependencyProperty SuppressLoginOnLoadProperty = DependencyProperty.Register("SuppressLoginOnLoad", typeof(bool), typeof(UcVisualQueryBuilder), null);
    }

    public class DataGridComboBoxColumnWithBinding : DataGridComboBoxColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var element = base.GenerateEditingElement(cell, dataItem);
            CopyItemsSource(element);

            return element;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var element = base.GenerateElement(cell, dataItem);
            CopyItemsSource(element);

            return element;
        }

        /// <summary>
        /// Called for both display and editing elements, so cells bind the same way in either mode.
        /// </summary>
        private void CopyItemsSource(FrameworkElement element)
        {
            var itemsSourceBinding = BindingOperations.GetBinding(this, ItemsSourceProperty);
            // With no binding on the column, the element keeps whatever the base class produced.
            if (itemsSourceBinding == null)
                return;
            BindingOperations.SetBinding(element, ItemsControl.ItemsSourceProperty, itemsSourceBinding);
        }
    }
}
