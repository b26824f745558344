/*
 * Numbers three columns, corpStaticVariableId 0 to modelDeckId 2.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum MM_CorpStatVarCaseProjQualiferColId
	{
		corpStaticVariableId,
		caseProjectionQualifierId,
		modelDeckId
	}
}
