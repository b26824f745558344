/*
 * A single read-write IsExpanded flag for items that can expand.
 */
namespace PRIVARA.ViewModels
{
	public interface IExpandable
	{
		bool IsExpanded { get; set; }
	}
}
