/*
 * Holds one product row filled by CorpLinkDateClass.ProductList. The setters are internal, so
 * outside this assembly values come only through the four-argument constructor.
 */
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
    public class LdProducts {
        public int ProductId { get; internal set; }
        public string Label { get; internal set; }
        public Product_TypesEnum TypeOf { get; internal set; }
        public string TypeLabel { get; internal set; }

        public LdProducts() { }

        public LdProducts(int id, string lbl, Product_TypesEnum typeOf, string typeLabel) {
            this.ProductId = id;
            this.Label = lbl;
            this.TypeOf = typeOf;
            this.TypeLabel = typeLabel;
        }
    }
}
