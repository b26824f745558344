using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.ViewModels.CaseList
{
    public class SortFieldViewModelCollection : List<SortFieldViewModel>
    {
        private const int DefaultSortFieldLimit = 3;
        private const string CaseNameFieldName = "Case Name";

        /// <summary>
        /// Gets a value indicating whether the collection has group fields
        /// </summary>
        public bool HasGroups
        {
            get { return this.Where(item => item.IsGroup).Any(); }
        }

        /// <summary>
        /// Gets or sets the report grouping threshold
        /// </summary>
        public int Threshold { get; set; }

        /// <summary>
        /// Gets or sets the subtotal grouping threshold
        /// </summary>
        public int SubTotalThreshold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether subtotal breaks
        /// are inserted at all grouping levels, including those
        /// with page breaks, or only for the report grand total.
        /// </summary>
        public bool OnlyGrandTotalHasSubTotals { get; set; }

        /// <summary>
        /// If the collection has more than three fields, remove
        /// the extra fields
        /// </summary>
        /// <returns></returns>
        public SortFieldViewModelCollection Reduce(int limitTo = DefaultSortFieldLimit)
        {
            // An empty collection always returns an empty collection; Threshold and the other
            // settings are not copied to the result.
            var collObj = new SortFieldViewModelCollection();
            if (this.Count == 0)
            {
                return collObj;
            }

            // keep the case name field first
            SortFieldViewModel fieldItem = this.FirstOrDefault(field => field.ColumnLabel == CaseNameFieldName);
            if (fieldItem != null)
            {
                collObj.Add(fieldItem);
            }

            // The case name field is not counted against the limit, so at most limitTo + 1 fields
            // are returned. Example: with six fields including the case name field and a limit of
            // 3, finalCount is 3 and four fields come back.
            var otherCount = fieldItem != null ? this.Count - 1 : this.Count;
            var finalCount = otherCount > limitTo ? limitTo : otherCount;
            var count = 0;
            var i = 0;
            // Fields with a negative Sequence are skipped, and the original order of the remaining
            // fields is kept.
            while (count < finalCount && i < this.Count)
            {
                if (this[i].Sequence >= 0 && this[i].ColumnLabel != CaseNameFieldName)
                {
                    collObj.Add(this[i]);
                    count++;
                }

                i++;
            }

            return collObj;
        }
    }
}
