#region

using System.Collections.Generic;

#endregion

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Orders links by scenario, then qualifier type, then qualifier sequence descending; nulls
    /// sort before any link.
    /// </summary>
    public class CorpQualifierTypeSortComparer : IComparer<CorpScenarioQualifierLinkCl>
    {
        public int Compare(CorpScenarioQualifierLinkCl x, CorpScenarioQualifierLinkCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0; // x == null and y == null
                }

                return -1; // x == null and y != null
            }

            if (y == null)
                return 1; // x != null and y == null

            // sort by CorpScenarioId first
            if (x.CorpScenarioId == y.CorpScenarioId)
            {
                // then sort by CorpQualifierTypeId
                if (x.CorpQualifierTypeId == y.CorpQualifierTypeId)
                {
                    // Operands are swapped here, so within one scenario and type the higher
                    // sequence comes first.
                    return y.QualifierSequence.CompareTo(x.QualifierSequence);
                }

                return x.CorpQualifierTypeId.CompareTo(y.CorpQualifierTypeId);
            }

            return x.CorpScenarioId.CompareTo(y.CorpScenarioId);
        }
    }
}
