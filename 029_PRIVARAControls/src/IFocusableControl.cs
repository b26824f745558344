/*
 * Contract for a control that can be told to take focus.
 */
namespace PRIVARA.Controls
{
	public interface IFocusableControl
	{
		void SetFocus();
	}
}
