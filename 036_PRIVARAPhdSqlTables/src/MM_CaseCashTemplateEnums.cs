namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 to 2 in declaration order.
	/// </summary>
	enum MM_CaseCashTemplateColId
	{
		caseCashTemplateId,
		modelCashtemplateId,
		caseScenarioId
	}
	
	/// <summary>enumeration containing event names for MM_CaseCashTemplate</summary>
	public enum MM_CaseCashTemplateEvEnum
	{
		/// <summary>MM_CaseCashTemplate added event name</summary>
		MM_CaseCashTemplateListAdded,
		/// <summary>MM_CaseCashTemplate changed event name</summary>
		MM_CaseCashTemplateListChanged,
		/// <summary>MM_CaseCashTemplate deleted event name</summary>
		MM_CaseCashTemplateListDeleted
	}
}
