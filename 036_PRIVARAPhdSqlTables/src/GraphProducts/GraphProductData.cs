/*
 * Holds two plain data records: the display settings for one product plotted on a graph, and a
 * product listed with its label, type and units. Each constructor calls its Clear method, so a new
 * instance starts from the values Clear sets rather than from language defaults.
 */
using System;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.GraphProducts {
    public class GraphProductData {
        public int GraphId { get; set; }
        public int GraphProductId { get; set; }
        public int CorpProductId { get; set; }
        public int CorpStreamId { get; set; }
        public int CorpStreamCategoryId { get; set; }

        public Stream_InterestEnum StreamInterest { get; set; }
        public bool PlotCum { get; set; }
        public int CompletionId { get; set; }
        public int NormalizeId { get; set; }
        public bool NotInPhase { get; set; }    //20120915
        public bool IsCashFormula { get; set; }     //20130618
        public int ProductOrder { get; set; }
        public TitlePositionEnum TitlePosition { get; set; }
        public bool GraphEndLabel { get; set; }
        public bool GraphHistory { get; set; }
        public bool GraphForcast { get; set; }
        public bool PlotDaily { get; set; }
        public PlotMethodEnum PlotMethod { get; set; }
        public int YAttrib { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public int BaseUnitD { get; set; }
        public int UnitsD { get; set; }
        public int BaseUnitN { get; set; }
        public int UnitsN { get; set; }
        public int DisplayDecimalPoints { get; set; }
        public int AutoScale { get; set; }      //note that this is not boolean but an integer.
        public RecordStatus Status { get; set; }

        public string ProdLabel { get; set; }
        public string StreamLabel { get; set; }
        public Product_TypesEnum TypeOf { get; set; }

        public GraphProductData() { Clear(); }
        /// <summary>
        /// Uses -1 to mark ids and most numeric settings as unset, but resets NormalizeId to 0.
        /// AutoScale, DisplayDecimalPoints, PlotMethod, ProdLabel, StreamLabel and TypeOf are not
        /// touched here. On a fresh instance they hold 0 or null, and on a reused one they keep
        /// their earlier values.
        /// </summary>
        public void Clear() {
            GraphId = -1;
            GraphProductId = -1;
            CorpProductId = -1;
            CorpStreamId = -1;
            CorpStreamCategoryId = -1;
            StreamInterest = Stream_InterestEnum.Int_Gross;
            PlotCum = false;
            CompletionId = -1;
            NormalizeId = 0;
            NotInPhase = false;                         //20120915
            IsCashFormula = false;                      //20130618
            ProductOrder = -1;
            TitlePosition = TitlePositionEnum.Left;
            GraphEndLabel = false;
            GraphHistory = false;
            GraphForcast = false;
            PlotDaily = false;
            YAttrib = -1;
            MinY = -1;
            MaxY = -1;
            BaseUnitD = -1;
            UnitsD = -1;
            BaseUnitN = -1;
            UnitsN = -1;
            // Marks the record as Clean after the reset.
            Status = RecordStatus.Clean;
        }//end clear
    }//end class GraphProductData


    public class RibbonProduct : IComparable<RibbonProduct> {
        public int ProductId { get; set; }
        public string Label { get; set; }
        public Product_TypesEnum  TypeOf { get; set; }
        public int UnitsN { get; set; }
        public int UnitsD { get; set; }
        public string UnitsNLabel { get; set; }
        public string UnitsDLabel { get; set; }

        public RibbonProduct() { Clear(); }
        /// <summary>
        /// Resets only id, label and type. The units and unit labels keep whatever they held, which
        /// on a new instance is 0 or null.
        /// </summary>
        public void Clear() {
            ProductId  = -1;
            Label = string.Empty;
            TypeOf = Product_TypesEnum.None;
        }//end clear
        /// <summary>
        /// Orders by ProductId ascending, for example id 5 against id 12 gives a negative result. A
        /// cleared product with id -1 therefore sorts ahead of any product with a non-negative id.
        /// </summary>
        public int CompareTo(RibbonProduct struc) {
            return (this.ProductId.CompareTo(struc.ProductId));
        }//end CompareTo
    }//end class RibbonProduct


}
