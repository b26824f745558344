namespace PRIVARA.PhdSql.Tables
{
	/// <summary>enumeration containing event names for MCT Static Variables</summary>
	public enum MCTStaticVariablesEvEnum
		{
			/// <summary>MCT Static Variables added event name</summary>
			MCTStaticVariablesListAdded,
			/// <summary>MCT Static Variables changed event name</summary>
			MCTStaticVariablesListChanged,
			/// <summary>MCT Static Variables deleted event name</summary>
			MCTStaticVariablesListDeleted,
		}
}
