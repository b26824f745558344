/*
 * Four message box kinds: information, warning, error and question.
 */
namespace PRIVARA.ViewModels.Classes
{
	public enum PrivaraMessageBoxModes
	{
		Information,
		Warning,
		Error,
		Question
	}
}
