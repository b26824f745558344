namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 and 1; the pair links a case product projection to a model
	/// projection.
	/// </summary>
	enum MML_CaseProdModelLinkColId
	{
		caseProductProjectionId,
		modelProjectionId
	}
	
	/// <summary>enumeration containing event names for MML_CaseProdModelLink</summary>
	public enum MML_CaseProdModelLinkEvEnum
	{
		/// <summary>MML_CaseProdModelLink added event name</summary>
		MML_CaseProdModelLinkListAdded,
		/// <summary>MML_CaseProdModelLink changed event name</summary>
		MML_CaseProdModelLinkListChanged,
		/// <summary>MML_CaseProdModelLink deleted event name</summary>
		MML_CaseProdModelLinkListDeleted
	}
}
