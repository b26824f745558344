/*
 * A single read-write IsSelection flag.
 */
namespace PRIVARA.ViewModels
{
	public interface ISelectable
	{
		bool IsSelection { get; set; }
	}
}
