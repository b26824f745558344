/*
 * Supplies an ordering for graph title entries that compares six identifying keys one after
 * another. The first key that differs decides the result.
 */
using System.Collections.Generic;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Orders graph titles information by product code, stream interest, stream, zone, qualifier and scenario.
    /// </summary>
    internal class GraphTitlesComparer : IComparer<GraphTitlesInfoStruct>
    {
        /// <summary>
        /// Each key decides only when the earlier ones are equal. For example, with equal PCode,
        /// CorpStreamInterestId 3 against 5 returns -1 whatever the later keys hold.
        /// CorpStreamInterestId is compared as an int, and 0 is returned only when all six keys
        /// match.
        /// </summary>
        int IComparer<GraphTitlesInfoStruct>.Compare(GraphTitlesInfoStruct s1, GraphTitlesInfoStruct s2)
        {
            if (s1.PCode < s2.PCode)
            {
                return -1;
            }
            if (s1.PCode > s2.PCode)
            {
                return 1;
            }

            if ((int)s1.CorpStreamInterestId < (int)s2.CorpStreamInterestId)
            {
                return -1;
            }
            if ((int)s1.CorpStreamInterestId > (int)s2.CorpStreamInterestId)
            {
                return 1;
            }

            if (s1.StreamId < s2.StreamId)
            {
                return -1;
            }
            if (s1.StreamId > s2.StreamId)
            {
                return 1;
            }

            if (s1.ZoneID < s2.ZoneID)
            {
                return -1;
            }
            if (s1.ZoneID > s2.ZoneID)
            {
                return 1;
            }

            if (s1.CorpQualifierId < s2.CorpQualifierId)
            {
                return -1;
            }
            if (s1.CorpQualifierId > s2.CorpQualifierId)
            {
                return 1;
            }

            if (s1.ScenarioId < s2.ScenarioId)
            {
                return -1;
            }
            if (s1.ScenarioId > s2.ScenarioId)
            {
                return 1;
            }

            return 0;
        }
    }
}
