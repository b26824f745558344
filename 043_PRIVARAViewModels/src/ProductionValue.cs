using System;
using System.Collections.Generic;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One production amount for one product in one month.
    /// </summary>
    public class ProductionValue
    {
        public ProductionValue(int productId, DateTime date, double amount)
        {
            ProductId = productId;
            ProductionMonth = date;
            ProductionAmount = amount;           
        }

        /// <summary>
        /// ProductId field
        /// </summary>
        public int ProductId { get; }

        /// <summary>
        /// ProductionMonth field
        /// </summary>
        public DateTime ProductionMonth { get; }

        /// <summary>
        /// ProductionAmount field
        /// </summary>
        public double ProductionAmount { get; }
    }

    /// <summary>
    /// The values of one production column, keyed by product and, for test columns, a test
    /// completion id.
    /// </summary>
    public class ProductionColumnValues
    {
        /// <summary>
        /// A null testCompletionId means the column is not tied to a test completion. The list
        /// starts empty and Loaded false until values are fetched.
        /// </summary>
        public ProductionColumnValues(int productId, int? testCompletionId = null)
        {
            CorpProductId = productId;
            TestCompletionId = testCompletionId;
            ProductionValues = new List<ProductionValue>();
        }

        /// <summary>
        /// CorpProductId field
        /// </summary>
        public int CorpProductId { get; }

        /// <summary>
        /// TestCompletionId field
        /// </summary>
        public int? TestCompletionId { get; }

        /// <summary>
        /// Production column can be filtered during refreshing
        /// </summary>
        public DateTime? FilteredStartDate { get; set; }

        /// <summary>
        /// Production column can be filtered during refreshing
        /// </summary>
        public DateTime? FilteredEndDate { get; set; }

        /// <summary>
        /// Status that will be true after ProductionColumnValues has been fetched
        /// </summary>
        public bool Loaded { get; set; }

        /// <summary>
        /// ProductionValues field
        /// </summary>
        public List<ProductionValue> ProductionValues { get; }
    }

}
