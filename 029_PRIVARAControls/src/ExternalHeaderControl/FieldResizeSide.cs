/*
 * Which side of a field, left or right, a resize acts on.
 */
namespace PRIVARA.Controls.ExternalHeaderControl
{
	public enum FieldResizeSide
	{
		Left,
		Right
	}
}
