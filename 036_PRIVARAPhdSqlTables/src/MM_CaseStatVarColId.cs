/*
 * Numbers its three columns from 0, corpStaticVariableId to modelDeckId.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum MM_CaseStatVarColId
	{
		corpStaticVariableId,
		caseProjectionQualifierId,
		modelDeckId
	}
}
