using System.Collections;
using System.Collections.Generic;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.ViewModels.ViewModels.DeckEditor
{
    /// <summary>
    /// Orders grid group values by their position in ProductList, with blanks first and unlisted
    /// values last.
    /// </summary>
    public class ProductLabelComparer : IComparer
    {
        public IList<string> ProductList { get; set; }

        private const int XEqualY = 0;
        private const int XLessThanY = -1;
        private const int XGreaterThanY = 1;

        public int Compare(object x, object y)
        {
            string xval;
            string yval;

            // Both arguments must be group records; a mixed pair falls to the string path and
            // yields nulls.
            if (x is GroupByRecord && y is GroupByRecord)
            {
                // If sorting the column by group and the column has a value, then the object
                // passed in will be a type of GroupByRecord.  To compare the actual values
                // in the column, we have to cast the orginal type to GroupByRecord and then
                // grab the value from the Value property off the GroupByRecord.  The value will be a type of string.
                // This is the only way to get the actual value when grouping is enabled.
                GroupByRecord yobj = (GroupByRecord)y;
                GroupByRecord xobj = (GroupByRecord)x;

                xval = xobj.Value.ToString();
                yval = yobj.Value.ToString();
            }
            else
            {
                // For some reason, grouping by a blank column does not return GroupByRecords but instead string values
                // containing null and throw exceptions.
                xval = x as string;
                yval = y as string;
            }

            // With no list, plain ordinal order is used, and that path puts nulls before non-null
            // strings.
            if (ProductList == null || ProductList.Count == 0)
                return string.CompareOrdinal(xval, yval);

            bool xEmpty = string.IsNullOrWhiteSpace(xval);
            bool yEmpty = string.IsNullOrWhiteSpace(yval);

            if (xEmpty && yEmpty)
                return XEqualY; // Both are empty

            if (xEmpty)
                return XLessThanY; // X empty so less than y

            if (yEmpty)
                return XGreaterThanY; // Y empty so less than X

            // IndexOf is an exact, case-sensitive match, so a value that differs only in case
            // counts as unlisted.
            int xIndex = ProductList.IndexOf(xval);
            int yIndex = ProductList.IndexOf(yval);

            // Unlisted values sort after all listed ones and among themselves in ordinal order,
            // e.g. with list [B, A]: B, A, C, D.
            if (xIndex == -1 && yIndex == -1)
                return string.CompareOrdinal(xval, yval); // Both are not listed locations

            if (xIndex == -1)
                return XGreaterThanY; // X is not found so greater than

            if (yIndex == -1)
                return XLessThanY; // Y is not found so X is less than

            if (xIndex == yIndex)
                return XEqualY;

            if (xIndex >= yIndex)
                return XGreaterThanY;
            return XLessThanY;
        }
    }
}
