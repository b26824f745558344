/*
 * Dialog outcomes, stored in IDialogViewModel.DialogResult and passed to OnDialogClosed.
 */
namespace PRIVARA.ViewModels.Classes
{
	public enum PrivaraDialogResults
	{
		Yes,
		Yes2,
		No,
		Cancel
	}
}
