namespace PRIVARA.PhdSql.Tables
{
	/// <summary>enumeration containing event names for layout</summary>
	public enum LayoutEvEnum
	{
		/// <summary>Custom Layout added event name</summary>
		LayoutListAdded,
		/// <summary>Custom Layout changed event name</summary>
		LayoutListChanged,
		/// <summary>Custom Layout deleted event name</summary>
		LayoutListDeleted,
	}
}
