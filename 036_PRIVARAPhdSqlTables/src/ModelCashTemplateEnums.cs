namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 to 6 in declaration order, so reordering shifts every later
	/// index.
	/// </summary>
	enum ModelCashTemplateColId
	{
		modelCashTemplateId,
		parentId,
		label,
		abbr,
		isPublished,
		doNotDelete,
		notes
	}

	/// <summary>enumeration containing event names for ModelCashtemplates</summary>
	public enum ModelCashTemplateEvEnum
	{
		/// <summary>ModelCashtemplates added event name</summary>
		ModelCashTemplateListAdded,
		/// <summary>ModelCashtemplates changed event name</summary>
		ModelCashTemplateListChanged,
		/// <summary>ModelCashtemplates deleted event name</summary>
		ModelCashTemplateListDeleted,
	}
}
