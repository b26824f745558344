/*
 * Two horizontal directions, left or right, for moving within a grid.
 */
namespace PRIVARA.Behaviors.IGGrid
{
	public enum NavigationDirection
	{
		Left,
		Right,
	}
}
