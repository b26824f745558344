/*
 * Holds one graph product entry with its label, color, type and grouping values, and sorts such
 * entries by group label, then product label, then color type. Clear resets most fields to blank
 * or default values.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    using System;
    using System.Windows.Media;

    using PRIVARA.Common;

    public class GraphProductItemStruct : IComparable<GraphProductItemStruct>
    {
        #region Properties
        public int CorpProdutId { get; set; }
        public string ProductLabel { get; set; }
        public Color ProductColor { get; set; }
        public Product_TypesEnum ProductType { get; set; }
        public bool IsCumProduct { get; set; }
        public int UniqueId { get; set; }
        public GraphProdTypeEnum GraphProductColorType { get; set; }
        public int ReportStream { get; set; }
        public String GroupLabel { get; set; }
        #endregion

        #region IComaprable

        /// <summary>
        /// Group label decides first; for equal groups the product label, then the
        /// GraphProductColorType enum value, breaks the tie. For example, group "A" sorts before
        /// group "B" whatever the product labels are.
        /// </summary>
        public int CompareTo(GraphProductItemStruct struc)
        {
            int noNameMatch = this.GroupLabel.CompareTo(struc.GroupLabel);
            if (noNameMatch == 0)
            {
                noNameMatch = this.ProductLabel.CompareTo(struc.ProductLabel);
                if (noNameMatch == 0)
                {
                    noNameMatch = this.GraphProductColorType.CompareTo(struc.GraphProductColorType);
                }
            }

            return noNameMatch;
        }

        #endregion

        #region Class Methods
        /// <summary>
        /// Resets to empty labels, zero ids, Black and the None enum values; ReportStream is left
        /// as it was.
        /// </summary>
        public void Clear()
        {
            this.CorpProdutId = 0;
            this.ProductLabel = string.Empty;
            this.ProductColor = System.Windows.Media.Colors.Black;
            this.ProductType = Product_TypesEnum.None;
            this.IsCumProduct = false;
            this.GraphProductColorType = GraphProdTypeEnum.None;
            this.GroupLabel = string.Empty;
            this.UniqueId = 0;

        }
        #endregion
    }

}
