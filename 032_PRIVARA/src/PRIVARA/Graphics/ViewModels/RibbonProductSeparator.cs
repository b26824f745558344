using PRIVARA.Common;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// This class is used to display a visual divider between the
    /// items in the grid.
    /// </summary>
    public class RibbonProductSeparator : ForecastProductViewModel
    {
        /// <summary>
        /// The separator is a grid divider only. It uses -1 for its id and type values so it can't
        /// match a real product, it has no units, and its label is a fixed "-".
        /// </summary>
        public override int ProductId => -1;

        public override Product_TypesEnum ProductType => unchecked((Product_TypesEnum) (-1));

        protected override GraphProdTypeEnum ProductDataTypeBasedOnSettings => unchecked((GraphProdTypeEnum) (-1));

        public override int UnitsN { get => 0; set { } }

        public override int UnitsD { get => 0; set { } }

        public override int BaseUnitN => 0;

        public override int BaseUnitD => 0;

        public override string Label { get => "-"; protected set { } }
    }
}
