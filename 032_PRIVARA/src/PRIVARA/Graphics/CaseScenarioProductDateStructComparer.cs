/*
 * Orders CaseScenarioProductDateStruct values ascending by CaseCaseId, then CorpScenarioId, then
 * CorpQualifierId.
 */
using System.Collections.Generic;

namespace PRIVARA.Graphics
{
	public class CaseScenarioProductDateStructComparer : IComparer<CaseScenarioProductDateStruct>
	{
		public int Compare(CaseScenarioProductDateStruct x, CaseScenarioProductDateStruct y)
		{
			if (x.CaseCaseId > y.CaseCaseId)
			{
				return 1;
			}
			else if (x.CaseCaseId < y.CaseCaseId)
			{
				return -1;
			}
			else if (x.CorpScenarioId > y.CorpScenarioId)
			{
				return 1;
			}
			else if (x.CorpScenarioId < y.CorpScenarioId)
			{
				return -1;
			}
			else if (x.CorpQualifierId > y.CorpQualifierId)
			{
				return 1;
			}
			else if (x.CorpQualifierId < y.CorpQualifierId)
			{
				return -1;
			}
			else
			{
				// No other field breaks the tie, so such structs compare as equal.
				return 0;
			}
		}
	}
}
