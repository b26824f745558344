/*
 * Holds a labeled, expandable group of saved items and raises change notices for the view;
 * SortItemsByLabel swaps the item collection for a sorted copy.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	public class SavedGroupViewModel : PhdBaseViewModel
	{
		private ObservableCollection<SavedItemViewModel> _savedItems;
		private string _label;
		private bool _isExpanded;

		public ObservableCollection<SavedItemViewModel> SavedItems
		{
			get => _savedItems;
			set
			{
				_savedItems = value;
				OnPropertyChanged(nameof(SavedItems));
			}
		}

		public string Label
		{
			get => _label;
			set
			{
				if (_label != value)
				{
					_label = value;
					OnPropertyChanged(nameof(Label));
				}
			}
		}

		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					OnPropertyChanged(nameof(IsExpanded));
				}
			}
		}

		/// <summary>
		/// OrderBy is stable, so items with equal labels keep their order, and the setter raises a
		/// single SavedItems notice.
		/// </summary>
		public void SortItemsByLabel()
		{
			SavedItems = new ObservableCollection<SavedItemViewModel>(SavedItems.OrderBy((item) => item.Label));
		}
	}
}
