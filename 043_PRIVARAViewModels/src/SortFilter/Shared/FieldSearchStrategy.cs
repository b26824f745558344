using System.Linq;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	/// <summary>
	/// Defines the FieldSearchStrategy.
	/// </summary>
	public class FieldSearchStrategy : ISearchStrategy
	{
		/// <summary>
		/// Uses FieldViewModel's SearchOptions collection to determine one of the options matches the search text.
		/// </summary>
		/// <param name="searchText">The search text.</param>
		/// <param name="dataItem">FieldViewModel</param>
		/// <returns>True if expression should match.</returns>
		public bool SearchExpression(object searchText, object dataItem)
		{
			string filterString = searchText as string;
			FieldViewModel field = dataItem as FieldViewModel;
			// A null or non-string search text matches every field.
			if (filterString == null)
			{ // no filter text provided to filter on. Do not filter anything.
				return true;
			}
			if (field == null)
			{ // there is no viewModel to match the filter on. Assume this is to be filtered out.
				return false;
			}
			if (field.SearchOptions.Count == 0)
			{
				return false;
			}

			// Only the option is lowercased, not the search text, so the match is case-insensitive
			// only when the search text is already lowercase.
			return field.SearchOptions.Any(option => option.ToLower().Contains(filterString));
		}
	}
}
