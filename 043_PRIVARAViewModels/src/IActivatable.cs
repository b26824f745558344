/*
 * A single read-write IsActive flag for objects that can be activated.
 */
namespace PRIVARA.ViewModels
{
	public interface IActivatable
	{
		bool IsActive { get; set; }

	}
}
