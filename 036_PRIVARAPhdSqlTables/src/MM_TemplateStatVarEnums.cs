namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 to 2 in declaration order.
	/// </summary>
	enum MM_TemplateStatVarColId
	{
		corpStaticVariableId,
		modelCashTemplateId,
		modelDeckId
	}
	
	/// <summary>enumeration containing event names for MM_TemplateStatVar</summary>
	public enum MM_TemplateStatVarEvEnum
	{
		/// <summary>MM_TemplateStatVar added event name</summary>
		MM_TemplateStatVarListAdded,
		/// <summary>MM_TemplateStatVar changed event name</summary>
		MM_TemplateStatVarListChanged,
		/// <summary>MM_TemplateStatVar deleted event name</summary>
		MM_TemplateStatVarListDeleted
	}
}
