/*
 * The read-only command, parameter and enabled state that a menu item exposes.
 */
using System.Windows.Input;

namespace PRIVARA.ViewModels
{
	public interface ICommandMenuItem
	{
		ICommand Command { get; }
		object CommandParameter { get; }
		bool IsEnabled { get; }

	}
}
