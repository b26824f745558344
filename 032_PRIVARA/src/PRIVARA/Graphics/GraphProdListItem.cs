using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// A product of the graph's product selection list: the stored y-axis product item and
    /// whether the product belongs to the case's phase model.
    /// </summary>
    public class GraphProdListItem
    {
        public int CorpProductId { get; set; }
        public string ProductLabel { get; set; }
        public string GroupLabel { get; set; }
        public Color ProductColor { get; set; }
        public Product_TypesEnum ProductType { get; set; }
        public bool IsCumProduct { get; set; }
        public int UniqueId { get; set; }
        public int ReportStream { get; set; }
        public bool InPhase { get; set; }

        public static explicit operator GraphProdListItem(GraphProductItemStruct item)
        {
            return new GraphProdListItem
            {
                CorpProductId = item.CorpProdutId,
                ProductLabel = item.ProductLabel,
                GroupLabel = item.GroupLabel,
                ProductColor = item.ProductColor,
                ProductType = item.ProductType,
                IsCumProduct = item.IsCumProduct,
                UniqueId = item.UniqueId,
                ReportStream = item.ReportStream,
            };
        }
    }
}
