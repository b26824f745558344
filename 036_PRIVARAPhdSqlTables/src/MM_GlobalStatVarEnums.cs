namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 and 1 in declaration order.
	/// </summary>
	enum MM_GlobalStatVarColId
	{
		corpStaticVariableId,
		modelDeckId
	}
	
	/// <summary>enumeration containing event names for MM_GlobalStatVar</summary>
	public enum MM_GlobalStatVarEvEnum
	{
		/// <summary>MM_GlobalStatVar added event name</summary>
		MM_GlobalStatVarListAdded,
		/// <summary>MM_GlobalStatVar changed event name</summary>
		MM_GlobalStatVarListChanged,
		/// <summary>MM_GlobalStatVar deleted event name</summary>
		MM_GlobalStatVarListDeleted
	}
}
