/*
 * Names the button combinations a message box can offer.
 */
namespace PRIVARA.ViewModels.Classes
{
	public enum PrivaraMessageBoxButtons
	{
		Ok,
		OkCancel,
		YesNo,
		YesNoCancel,
		RenameSavecpyCancel,
		SaveDiscardClose,
		OkClose,
		OverwriteCancel
	}
}
