/*
 * Which side, left or right, a button's menu is aligned to.
 */
namespace PRIVARA.Controls
{
	public enum ButtonMenuAlignment
	{
		Left,
		Right
	}
}
