/*
 * Tells the Save button apart from the SaveCopy button.
 */
namespace PRIVARA.ViewModels.Classes
{
    public enum SaveButtonEnum
	{
		Save,
		SaveCopy
	}
}
