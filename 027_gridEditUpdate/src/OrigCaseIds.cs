/*
 * Two sortable record types: one orders label sets by deck type, then product, then model,
 * ignoring case; the other orders case id groups by their original case id alone.
 */
using System;
using System.Collections.Generic;

namespace gridEditUpdate
{
    public class ModelLabels : IComparable<ModelLabels>
    {
        public String modelLabel { get; set; }

        public String productLabel { get; set; }

        public String deckTypeLabel { get; set; }

        public String streamLabel { get; set; }

        /// <summary>
        /// The stream label is never compared, so two items that differ only there sort as equal.
        /// For example, ("A","x","m") against ("a","X","M") returns 0. String.Compare treats a null
        /// as less than any string.
        /// </summary>
        public int CompareTo(ModelLabels struc)
        {
            int returnValue = String.Compare(this.deckTypeLabel, struc.deckTypeLabel, true);

            if (returnValue == 0)
            {
                returnValue = String.Compare(this.productLabel, struc.productLabel, true);
                if (returnValue == 0)
                {
                    returnValue = String.Compare(this.modelLabel, struc.modelLabel, true);
                }
            }

            return returnValue;
        }
    }


    public class OrigCaseIds : IComparable<OrigCaseIds>
    {
        public List<int> investmentIds;   
        public int origCaseId;
        public int origOwnerQualId;
        public int origInvestQualId;
        public int newInvestQualId;
        public int primaryIndex;

        /// <summary>
        /// Only origCaseId decides the order. The id list and qualifier ids take no part, so
        /// entries with the same origCaseId compare equal.
        /// </summary>
        public int CompareTo(OrigCaseIds struc)
        {
            return this.origCaseId.CompareTo(struc.origCaseId);            
        }
    }
}
