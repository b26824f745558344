/*
 * Holds one row of label text (class, category, subcategory, and the next class and category). It
 * orders rows case-insensitively by class label and then by category label; the other three labels
 * play no part in ordering.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Corp {
    public class AllPRMSLabels : IComparer<AllPRMSLabels>, IComparable<AllPRMSLabels> {

        public string classLabel { get; set; }
        public string categoryLabel { get; set; }
        public string nextClass { get; set; }
        public string nextCat { get; set; }
        public string subcategoryLabel { get; set; }
        public AllPRMSLabels() {

        }

        public int CompareTo(AllPRMSLabels struc) {
            return Compare(this, struc);
        }

        public int Compare(AllPRMSLabels ls, AllPRMSLabels rs) {

            // Ignoring case, "Reserve" and "reserve" tie here and fall through to the category
            // comparison. A null label sorts before any non-null one.
            int retVal = String.Compare(ls.classLabel, rs.classLabel, true);

            if (retVal == 0) {
                retVal = String.Compare(ls.categoryLabel, rs.categoryLabel, true);
            }

            return retVal;
        }


    }
}
