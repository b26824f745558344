/*
 * Window edges and corners for resizing, with None meaning no resize.
 */
namespace PRIVARA.Behaviors.Window
{
	public enum ResizeDirection
	{
		None		= 0,

		Left		= 1,
		Right		= 2,

		Top			= 3,
		TopLeft		= 4,
		TopRight	= 5,

		Bottom		= 6,
		BottomLeft  = 7,
		BottomRight = 8
	}
}
