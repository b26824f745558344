using System;

namespace gridEditUpdate
{
    /// <summary>
    /// A product with its numerator and denominator unit labels. Lists of these sort and search by
    /// product label alone, ignoring case.
    /// </summary>
    public class ProductUnitLabels : IComparable<ProductUnitLabels>
    {
        public string productLabel;
        public string numeratorLabel;
        public string denominatorLabel;

        public int CompareTo(ProductUnitLabels struc)
        {
            return String.Compare(productLabel, struc.productLabel, true);
        }
    }
}
