namespace PRIVARA.ViewModels.Classes
{
	/// <summary>
	/// Pluggable matching rule used by search filtering.
	/// </summary>
	public interface ISearchStrategy
	{
		/// <summary>
		/// Search specified expression
		/// </summary>
		/// <param name="searchText">Search string</param>
		/// <param name="dataItem">Data item to search against</param>
		bool SearchExpression(object searchText, object dataItem);
	}
}
