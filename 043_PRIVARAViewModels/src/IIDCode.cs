/*
 * A filterable view of id codes, with its filter text and display mode.
 */
using System.Windows.Data;

namespace PRIVARA.ViewModels
{
	public interface IIDCode
	{
		ListCollectionView IdCodesView { get; }

		string IdCodefilterString { get; set; }

		int FilterDisplayMode { get; set; }
	}
}
