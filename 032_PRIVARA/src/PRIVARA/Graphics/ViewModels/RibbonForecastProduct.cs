using System;
using PRIVARA.Common;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// This class represents a product that has to do with ribbons on the graph. This product
    /// does not displayed on the graph but is used to keep track of volumes assigned to each ribbon to calc sequential point etc.
    /// </summary>
    public class RibbonForecastProduct : ForecastProductViewModel
    {
        /// <summary>
        /// The forecast data is assigned before Label is set. A null ribbonProduct or a blank label
        /// yields an empty Label, and otherwise the label is trimmed with underscores shown as
        /// spaces.
        /// </summary>
        public RibbonForecastProduct(RibbonProduct ribbonProduct, ForecastProduct forecastProduct)
        {
            RibbonProductData = ribbonProduct;
            AssignForecastData(forecastProduct);
            Label = RibbonProductData == null || string.IsNullOrWhiteSpace(RibbonProductData.Label)
                           ? string.Empty
                           : RibbonProductData.Label.Trim().Replace("_", " ");
        }

        /// <summary>
        /// ProductId, ProductType and the unit values all read RibbonProductData with no null
        /// check, so they need a non-null ribbon product.
        /// </summary>
        public override int ProductId
        {
            get { return RibbonProductData.ProductId; }
        }

        public override Product_TypesEnum ProductType
        {
            get { return RibbonProductData.TypeOf; }
        }

        /// <summary>
        /// Unit setters are ignored, so the units always follow the ribbon product data.
        /// </summary>
        public override int UnitsN
        {
            get { return RibbonProductData.UnitsN; }
            set
            {
            }
        }

        public override int UnitsD
        {
            get { return RibbonProductData.UnitsD; }
            set
            {
            }
        }

        /// <summary>
        /// Base units are the same values as the current units, so no unit conversion applies to a
        /// ribbon.
        /// </summary>
        public override int BaseUnitN
        {
            get { return RibbonProductData.UnitsN; }
        }

        public override int BaseUnitD
        {
            get { return RibbonProductData.UnitsD; }
        }

        public sealed override string Label { get; protected set; }

        protected override GraphProdTypeEnum ProductDataTypeBasedOnSettings
            => (ProductType == Product_TypesEnum.Scalar) ? GraphProdTypeEnum.MonthlySched : GraphProdTypeEnum.MonthlySched;

        /// <summary>
        /// Gets an original copy of the ribbon details
        /// </summary>
        public RibbonProduct RibbonProductData { get; }

        /// <summary>
        /// Override a method on the base product. We need to 
        /// do some extra things-- get the original volume to
        /// display while editing ribbons.
        /// </summary>
        /// <param name="forecastProduct"></param>
        protected override void AssignForecastData(ForecastProduct forecastProduct)
        {
            // The base assignment runs first so that the later steps work on the newly assigned
            // data.
            base.AssignForecastData(forecastProduct);
            ClearSegmentLockFlag();
            // get volume before product was edited and saved from the case.
            InitializeSegmentVolumes();
        }

        /// <summary>
        /// The two values are taken from the case before any edit: ultimate up to MaxFormDate and
        /// cumulative up to the case report date. Results at or below zero are stored as 0.
        /// </summary>
        private void InitializeSegmentVolumes()
        {
            double productValue = 0;
            double cumValue = 0;

            CaseEco.Instance.GetProductValue(CaseId, ScenarioId, 0, ProductId, 0, 0, CurrentUser.DefaultDate, MaxFormDate, Precedence.Projection, out productValue);
            CaseEco.Instance.GetProductValue(CaseId, ScenarioId, 0, ProductId, 0, 0, CurrentUser.DefaultDate, GraphManager.GetCaseData(this).ReportDate, Precedence.Projection, out cumValue);

            OrigUlt = productValue > 0 ? productValue : 0;
            OrigCum = cumValue > 0 ? cumValue : 0;
        }
    }
}
