/*
 * Flag values for collection access; UpdatedContent (6) holds the ModifyExistingContent bit (2)
 * plus bit 4.
 */
using System;

namespace PRIVARA.Controls.Annotations
{
	[Flags]
	public enum CollectionAccessType
	{
		None = 0,
		Read = 1,
		ModifyExistingContent = 2,
		UpdatedContent = 6
	}
}
