using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.GraphProducts
{
    /// <summary>
    /// This is the class representing every product produced by seamless forecast (ie kept in case_product_projection_table)
    /// </summary>
    public class ForecastProduct : IComparable<ForecastProduct>
    {
        /// <summary>
        /// which scenario this belongs to....primary key of case table in database
        /// </summary>
        public int CaseId { get; set; }
        /// <summary>
        /// This is the lookup case id that this forecast is produced by
        /// </summary>
        public int lookupCaseId { get; internal set; }


        /// <summary>
        /// This is the unique identifier for this particular forecast in the database
        /// </summary>
        public int CaseProjectionQualifierId { get; set; }
        
        /// <summary>
        /// this identifies the auto forecast that this was produced by
        /// </summary>
        public int QualifierId { get; set; }

        /// <summary>
        /// identifies the product that was forecast for this case and projection (autoid)
        /// </summary>
        public int CaseProductProjectionId { get; set; }
        /// <summary>
        /// identifies the product that was forecast for this case and projection (foreign key of quantity table)
        /// </summary>
        public int ProductId { get; set; }
        /// <summary>
        /// Type of product that this forecast produced.  included for speed purposes
        /// </summary>
        public Product_TypesEnum ProductTypeId { get; set; } // included for speed purposes
        public int ModelProjectionId { get; set; }
        /// <summary>
        /// What the cum was at the beginning of this forecast (in case model product was switched)
        /// </summary>
        public double beginCum { get; set; }
        

        /// <summary>
        /// Projection start date
        /// </summary>
        public CorpLinkDateStruc ProjectionStartDate { get; set; }  // projection start date....
        public bool LockMajEUR { get; set; }
        public int CumXProd { get; set; }       // use which product for cum crossover
        public bool ProjHasPrecedence { get; set; }
        public History_BasisEnum HistoryBasis { get; set; }
        public ProjectionBasisEnum ProjectionBasis { get; set; }
        public phdBaseListCl<GraphSegmentInfoStruc> Segments { get; set; }
        /// <summary>
        /// If you save a chart with a projection as case_lock then you can't delete this case.
        /// This is different from the database record status although it contains it.
        /// </summary>
        public RecordStatus Status { get; set; }


        /// <summary>
        /// default constructor
        /// </summary>
        public ForecastProduct() { Clear(); }

        /// <summary>
        /// resets back to default
        /// </summary>
        public void Clear()
        {
            // Clear leaves CaseId, lookupCaseId, QualifierId, CaseProductProjectionId and beginCum
            // unchanged. Only the fields below are reset.
            CaseProjectionQualifierId = -1;
            ProductId = -1;
            ProductTypeId = Product_TypesEnum.None;
            ModelProjectionId = -1;
            ProjectionStartDate = new CorpLinkDateStruc();
            LockMajEUR = false;
            CumXProd = -1;
            // Unlike the other flags, ProjHasPrecedence defaults to true.
            ProjHasPrecedence = true;
            HistoryBasis = History_BasisEnum.None;
            ProjectionBasis = ProjectionBasisEnum.None;
            // On the first call, from the constructor, the list does not exist yet. After that the
            // same list is emptied rather than replaced, so anything holding a reference to
            // Segments sees it empty.
            if (Segments == null) { Segments = new phdBaseListCl<GraphSegmentInfoStruc>(); }
            else { Segments.Clear(); }
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Compares one forecast product with another
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public int CompareTo(ForecastProduct struc)
        {
            // Only CaseId, then ProductId, decide the order. Two forecasts for the same case and
            // product compare as 0 even when dates, segments or status differ, so sorted lists and
            // binary searches treat them as the same entry. struc must not be null.
            int d = CaseId.CompareTo(struc.CaseId);
            if (d == 0)
            { d = ProductId.CompareTo(struc.ProductId); }
            return d;
        }
    }
}
