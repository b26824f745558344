/*
 * A settable non-generic list of the currently selected items.
 */
using System.Collections;

namespace PRIVARA.ViewModels
{
	public interface IMultiSelect
	{
		IList SelectedItems { get; set; }
	}
}
