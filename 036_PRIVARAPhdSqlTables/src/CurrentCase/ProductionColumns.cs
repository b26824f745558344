/*
 * A display descriptor for one production grid column: its label, units, formatting and product
 * settings. Sorting uses the column label, compared without regard to case.
 */
using System;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class ProductionColumns : IComparable<ProductionColumns>
    {
        public string ColumnLabel;
        public string DisplayLabel;
        /// <summary>
        /// Internal setters let only this assembly change these values; `IsDisplayed`, `Formula`
        /// and the basis and type fields can be set by any caller.
        /// </summary>
        public bool IsProduct { get; internal set; }
		public GridEditStatusEnum EditStatus { get; internal set; }
        public int ColumnIndex { get; internal set; }
        public int StatusIndex { get; internal set; }
        public int DecimalPlaces { get; internal set; }
        public int MaxWidth { get; internal set; }
        public int nUnitId { get; internal set; }
        public string nUnitLabel { get; internal set; }
        public string baseNUnitLabel { get; internal set; }
        public int dUnitId { get; internal set; }
        public string dUnitLabel { get; internal set; }
        public string baseDUnitLabel { get; internal set; }
        public int ProductId { get; internal set; }
        public bool IsDisplayed { get; set; }
        public string Formula { get; set; }
        public ProjectionBasisEnum ProjectionBasis { get; set; }
        public History_BasisEnum HistoryBasis { get; set; }
        public Product_TypesEnum typeProduct { get; set; }

        /// <summary>
        /// Compares labels ignoring case, so "Oil" and "oil" return 0. Passing a null `struc`
        /// throws when `ColumnLabel` is read.
        /// </summary>
        public int CompareTo(ProductionColumns struc)
        {
            return String.Compare(this.ColumnLabel, struc.ColumnLabel, true);
        }
    }
}
