namespace PRIVARA.PhdSql.Tables
{
	/// <summary>enumeration containing event names for table labels</summary>
	public enum LabelOwnerInterestTypeEvEnum
	{
		/// <summary>Label ownerInterestTypes added event name</summary>
		LabelOwnerInterestTypeListAdded,
		/// <summary>Label ownerInterestTypes changed event name</summary>
		LabelOwnerInterestTypeListChanged,
		/// <summary>Label ownerInterestTypes deleted event name</summary>
		LabelOwnerInterestTypeListDeleted,
	}
}
