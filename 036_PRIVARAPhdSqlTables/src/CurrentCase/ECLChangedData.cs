/*
 * Holds one product's changed forecast and cumulative values with their grid position, plus the
 * changes of dependent products; a new or cleared instance sets product, row and column indexes to
 * -1.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class EclChangedData
    {
        public int productId { get; set; }
        public int RowIndex { get; set; }
        public int RowsToAdd { get; set; }
        public int ColumnIndex { get; set; }
        public int CumableColumnIndex { get; set; }
        public ProdDates productionDates;
        public double[] forecastValues;
        public double[] cumValues;
        public List<EclChangedData> DependentProducts;

        internal DateTime eclChangedDate
        {
            get
            {
                // Returns the later of maxHistDate and minProjDate; when they are equal,
                // minProjDate is returned.
                if (productionDates.minProjDate.CompareTo(productionDates.maxHistDate) < 0) return productionDates.maxHistDate;
                else return productionDates.minProjDate;
            }
        }

        public EclChangedData()
        {
            Clear();
        }

        public void Clear()
        {
            productId = -1;
            RowIndex = -1;
            ColumnIndex = -1;
            CumableColumnIndex = -1;
            forecastValues = null;
            cumValues = null;
            // The constructor creates the list; later calls empty the same list in place.
            if (DependentProducts == null)
                DependentProducts = new List<EclChangedData>();
            else DependentProducts.Clear();
        }
    }
}
