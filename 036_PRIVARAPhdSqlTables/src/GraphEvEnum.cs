namespace PRIVARA.PhdSql.Tables
{
	/// <summary>enumeration containing event names for graphs</summary>
	public enum GraphEvEnum
	{
		/// <summary>graph added event name</summary>
		GraphListAdded,
		/// <summary>graph changed event name</summary>
		GraphListChanged,
		/// <summary>graph deleted event name</summary>
		GraphListDeleted,
	}
}
