namespace PRIVARA.ViewModels.DatabaseManager
{
	/// <summary>
	/// Database Manager Operation
	/// </summary>
	public enum DatabaseManagerBroadcastOperation
	{
		/// <summary>
		/// Delete
		/// </summary>
		Delete,

		/// <summary>
		/// Restore
		/// </summary>
		Restore
	}
}
