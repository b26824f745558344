/*
 * A single read-write IsEdit flag that marks edit mode.
 */
namespace PRIVARA.ViewModels
{
	public interface IEditable
	{
		bool IsEdit { get; set; }

	}
}
