/*
 * Numbers graph scenario columns from graphScenarioId 0 to hasData 11 and names their list events.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphScenarioColId
	{
		graphScenarioId,
		caseCaseId,
		graphId,
		corpScenarioId,
		corpQualifierId,
		isBaseCaseProjection,
		currentScenarioId,
		label,
		abbr,
		qualLabel,
		qualAbbr,
		hasData
	}
	
	public enum GraphScenarioEvEnum
	{
		GraphScenarioListAdded,
		GraphScenarioListChanged,
		GraphScenarioListDeleted,
	}
}
