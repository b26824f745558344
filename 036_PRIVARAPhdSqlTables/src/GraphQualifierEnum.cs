/*
 * Numbers graph qualifier columns 0 to 8 and names their list events.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphQualifierColId
	{
		graphQualifierId,
		caseCaseId,
		graphId,
		corpQualifierId,
		isBaseCaseProjection,
		qualifierLabel,
		qualifierAbbr,
		isDefault,
		isPrimary
	}
	
	public enum GraphQualifierEvEnum
	{
		GraphQualifierListAdded,
		GraphQualifierListChanged,
		GraphQualifierListDeleted,
	}
}
