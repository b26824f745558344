/*
 * Exposes a read-only ProcessId for objects that can be dropped.
 */
namespace PRIVARA.ViewModels
{
	public interface IDropObject
	{
		int ProcessId { get; }
	}
}
