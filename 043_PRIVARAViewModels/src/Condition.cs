/*
 * Comparison conditions; Contains_Is is pinned at 3, so Numerical becomes 4.
 */
namespace PRIVARA.ViewModels
{
    public enum Condition
	{
		Is,
        Contains,
        Contains_Is = 3,
		Numerical,
		Date,
		Includes,
		In
	}
}
