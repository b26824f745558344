/*
 * Caches one double per key of case id, scenario id and product id, in a list kept sorted by that
 * key. Save uses a binary search to either overwrite an existing entry or insert a new one at the
 * position that keeps the order, and Get uses the same search. Entries therefore have to enter
 * only through Save, or the search stops being valid.
 */
using System.Collections.Generic;

namespace PRIVARA.Graphics
{
    public class PreCumCacheCls
    {
        private struct PreCumCacheStruct : IComparer<PreCumCacheStruct>
        {
            public int CaseCaseId;
            public int CorpScenarioId;
            public int CorpProductId;
            public double PreCumValue;

            /// <summary>
            /// Orders keys by case id, then scenario id, then product id, so (1,2,3) sorts before
            /// (1,3,0). PreCumValue takes no part in the ordering.
            /// </summary>
            public int Compare(PreCumCacheStruct x, PreCumCacheStruct y)
            {
                if (x.CaseCaseId > y.CaseCaseId)
                {
                    return 1;
                }
                if (x.CaseCaseId < y.CaseCaseId)
                {
                    return -1;
                }
                if (x.CorpScenarioId > y.CorpScenarioId)
                {
                    return 1;
                }
                if (x.CorpScenarioId < y.CorpScenarioId)
                {
                    return -1;
                }
                if (x.CorpProductId > y.CorpProductId)
                {
                    return 1;
                }
                if (x.CorpProductId < y.CorpProductId)
                {
                    return -1;
                }
                return 0;
            }
        }

        private List<PreCumCacheCls.PreCumCacheStruct> PreCumCache = new List<PreCumCacheStruct>(1000);

        public void Clear()
        {
            PreCumCache?.Clear();
        }

        public bool Save(int caseCaseId, int corpScenarioId, int corpProductId, double preCumValue)
        {
            PreCumCacheStruct p1;
            p1 = default(PreCumCacheStruct);
            p1.CaseCaseId = caseCaseId;
            p1.CorpScenarioId = corpScenarioId;
            p1.CorpProductId = corpProductId;
            // The probe struct also serves as the comparer, since Compare reads only its
            // arguments. A negative result is the bitwise complement of the insertion point, so
            // ~ndx is where the new entry keeps the list sorted.
            var ndx = PreCumCache.BinarySearch(p1, p1);
            if (ndx < 0)
            {
                p1.PreCumValue = preCumValue;
                PreCumCache.Insert(~ndx, p1);
                return true;
            }
            // For an existing key, the stored value is replaced, so a key never appears twice.
            p1.PreCumValue = preCumValue;
            PreCumCache[ndx] = p1;
            return true;
        }

        public bool Get(int caseCaseId, int corpScenarioId, int corpProductId, out double preCumValue)
        {
            preCumValue = 0.0;
            PreCumCacheStruct p;
            p = default(PreCumCacheStruct);
            p.CaseCaseId = caseCaseId;
            p.CorpScenarioId = corpScenarioId;
            p.CorpProductId = corpProductId;
            // A miss returns false with preCumValue set to 0.
            int ndx = PreCumCache.BinarySearch(p, p);
            if (ndx < 0)
            {
                return false;
            }
            preCumValue = PreCumCache[ndx].PreCumValue;
            return true;
        }
    }
}
