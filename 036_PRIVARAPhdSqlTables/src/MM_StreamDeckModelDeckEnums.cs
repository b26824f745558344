namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 and 1; the pair links a stream deck to a model deck.
	/// </summary>
	enum MM_StreamDeckModelDeckColId
	{
		prodStreamDeckId,
		modelDeckId
	}
	
	/// <summary>enumeration containing event names for MM_StreamDeckModelDeck</summary>
	public enum MM_StreamDeckModelDeckEvEnum
	{
		/// <summary>MM_StreamDeckModelDeck added event name</summary>
		MM_StreamDeckModelDeckListAdded,
		/// <summary>MM_StreamDeckModelDeck changed event name</summary>
		MM_StreamDeckModelDeckListChanged,
		/// <summary>MM_StreamDeckModelDeck deleted event name</summary>
		MM_StreamDeckModelDeckListDeleted
	}
}
