/*
 * Holds the state shared by entries in the filter editor: indentation depth, selection, activity
 * and lock flags, with change notifications for bound views. Depth zero makes an entry a root, and
 * any other depth makes it a child.
 */
namespace PRIVARA.ViewModels.SortFilter.Editing
{
	public abstract class FilterAttributeViewModel : PhdBaseViewModel
	{
		public const string IsSelectedPropertyName = "IsSelected";
		private int _indentation;
		private bool _isSelected;
		private bool _isActive;

		public int Indentation
		{
			get { return _indentation; }
			set
			{
				if (_indentation == value)
					return;

				_indentation = value;

				// IsRoot and IsChild are derived from the indentation, so they are announced along
				// with it.
				OnPropertyChanged("Indentation");
				OnPropertyChanged("IsRoot");
				OnPropertyChanged("IsChild");
			}
		}

		public bool IsRoot
		{
			get { return Indentation == 0; }
		}

		public bool IsLocked { get; set; }

		public bool IsChild
		{
			get { return !IsRoot; }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// Unlike the other setters, this one raises the notification even when the value
				// is unchanged.
				_isSelected = value;
				OnPropertyChanged(IsSelectedPropertyName);
			}
		}

		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				if (_isActive == value) return;

				_isActive = value;
				OnPropertyChanged("IsActive");
			}
		}
	}
}
