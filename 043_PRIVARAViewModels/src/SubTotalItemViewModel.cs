/*
 * Value node holding a nested list of child items of the same type; no behavior.
 */
using System.Collections.Generic;

namespace PRIVARA.ViewModels
{
	public class SubTotalItemViewModel : PhdBaseViewModel
	{
		public string Value { get; set; }
		public IList<SubTotalItemViewModel> Children { get; set; }
	}
}
