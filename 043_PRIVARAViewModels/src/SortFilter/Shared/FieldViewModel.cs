using System.Collections.Generic;
using System.Windows.Input;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	/// <summary>
	/// Defines the view model used by the SortFilter module.
	/// </summary>
	public class FieldViewModel : PhdBaseViewModel
	{
		#region member variables
		private string _label;
		private string _tooltip;
		private string _columnType;

		private bool _isSelected;
		private bool _isActive;
		private bool _isFavorite;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FieldViewModel class.
		/// </summary>
		public FieldViewModel()
		{
			// Starts empty, so the field never matches a search until options are added.
			SearchOptions = new List<string>();
			Label = string.Empty;
		}

		#endregion

		#region public ICommand properties

		/// <summary>
		/// Gets and sets the AddFavoriteCommand.
		/// </summary>
		public ICommand AddFavoriteCommand { get; set; }

		/// <summary>
		/// Gets and sets the RemoveFavoriteCommand.
		/// </summary>
		public ICommand RemoveFavoriteCommand { get; set; }

		#endregion

		#region public properties

		/// <summary>
		/// Gets and sets the field id.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Gets and sets the search options.
		/// </summary>
		public IList<string> SearchOptions { get; set; }

		/// <summary>
		/// Gets and sets a value indicating whether this instance can be grouped.
		/// </summary>
		public bool CanGroup { get; set; }

		/// <summary>
		/// Gets and sets the label.
		/// </summary>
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

		/// <summary>
		/// Gets and sets the column type.
		/// </summary>
		public string ColumnType
		{
			get => _columnType;
			set
			{
				if (_columnType != value)
				{
					_columnType = value;
					OnPropertyChanged(nameof(ColumnType));
				}
			}
		}

		/// <summary>
		/// Gets and sets if the item is selected.
		/// </summary>
		public bool IsSelected
		{
			// Raises a notification on every set, even when the value is unchanged.
			get => _isSelected;
			set
			{
				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));

				// active needs to change at the same time as isSelected.
				IsActive = value;
			}
		}

		/// <summary>
		/// Gets and sets if the item is active or added to the grouping or sorting.
		/// </summary>
		public bool IsActive
		{
			get => _isActive;
			set
			{
				if (_isActive != value)
				{
					_isActive = value;
					OnPropertyChanged(nameof(IsActive));
				}
			}
		}

		public bool IsFavorite
		{
			get => _isFavorite;
			set
			{
				if (_isFavorite != value)
				{
					_isFavorite = value;
					OnPropertyChanged(nameof(IsFavorite));
				}
			}
		}

		public string ToolTip
		{
			get => _tooltip;
			set
			{
				if (_tooltip != value)
				{
					_tooltip = value;
					OnPropertyChanged(nameof(ToolTip));
				}
			}
		}

		/// <summary>
		/// Determine whether Subtotals will be provided for the column.
		/// </summary>
		public bool SubTotalColumn { get; set; }
		#endregion
	}
}
