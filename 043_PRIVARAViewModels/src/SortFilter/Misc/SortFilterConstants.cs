/*
 * Shared ids and labels for sort and filter editing. The iteration strings are format patterns, so
 * " Copy {0}" with 2 gives " Copy 2".
 */
namespace PRIVARA.ViewModels.SortFilter.Misc
{
	public class SortFilterConstants
	{
		public const int AddNewItemId = -1;
		public const int DefaultOptionId = 1;
		public const string NewLabelIterationString = " {0}";
		public const string CopyLabelIterationString = " Copy {0}";
		public const string NewFilterLabel = "New Filter";

		public const int SortGrandTotalColumnId = 0;		
		public const string NewSortLabel = "New Sort";
	}
}
