/*
 * Menu events reported back: drop-down opening, key down and key up.
 */
namespace PRIVARA.ViewModels
{
    public enum CommandMenuCallbackCode
	{
		DropDownOpening,
		KeyDown,
		KeyUp,
	}
}
