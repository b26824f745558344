/*
 * Contract for starting or cancelling a login attempt; neither call returns a value.
 */
namespace PRIVARA.ViewModels.Classes
{
	public interface IAttemptLogin
	{
		void AttemptLogin();
		void CancelLogin();
	}
}
