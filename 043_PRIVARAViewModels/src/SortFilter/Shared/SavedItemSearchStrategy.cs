using System.Linq;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	public class SavedItemSearchStrategy : ISearchStrategy
	{
		/// <summary>
		/// Uses SavedItemViewModel's SearchOptions collection to determine one of the options matches the search text.
		/// </summary>
		/// <param name="searchText">The search text.</param>
		/// <param name="dataItem">SavedItemViewModel</param>
		/// <returns>True if expression should match.</returns>
		public bool SearchExpression(object searchText, object dataItem)
		{
			string filterString = searchText as string;
			SavedItemViewModel item = dataItem as SavedItemViewModel;
			// A null search text matches every item.
			if (filterString == null)
			{ // no filter text provided to filter on. Do not filter anything.
				return true;
			}
			if (item == null)
			{ // there is no viewModel to match the filter on. Assume this is to be filtered out.
				return false;
			}
			if (item.SearchOptions.Count == 0)
			{
				return false;
			}

			// Lowercases only the option, so the search text must already be lowercase for matches
			// to be case-insensitive.
			return item.SearchOptions.Any(option => option.ToLower().Contains(filterString));
		}
	}
}
