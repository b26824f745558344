/*
 * Holds one saved item for a searchable list: ids, label, group label, search terms, protection
 * level, a user id and selection state. Setting IsSelected also sets IsActive to the same value,
 * while IsActive can still be set on its own.
 */
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	public class SavedItemViewModel : PhdBaseViewModel
	{
		/// <summary>
		/// These strings equal the property names, so handlers can compare them with PropertyName.
		/// </summary>
		public const string IsActivePropertyName = "IsActive";
		public const string IsSelectedPropertyName = "IsSelected";

		// owner or no password required is read/write
		private string _label;
		private bool _isActive;
		private bool _isReadOnly;
		private bool _isSelected;

		// applies to evaluation types only. (rollup, group, net sub)
		private ProtectionLevels _protectionLevel;
		private int _userId;

		#region Constructors

		public SavedItemViewModel()
		{
			// SearchOptions starts empty rather than null, so the search strategy's Count check
			// does not throw on a new item.
			SearchOptions = new List<string>();
		}
		#endregion Constructors

		#region Public Properties

		public int Id { get; set; }
		public bool IsNew { get; set; }
		public IList<string> SearchOptions { get; set; }
		public string GroupLabel { get; set; }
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
		public ProtectionLevels ProtectionLevel
		{
			get => _protectionLevel;
			set
			{
				if (_protectionLevel != value)
				{
					_protectionLevel = value;
					OnPropertyChanged(nameof(ProtectionLevel));
				}
			}
		}
		public int UserId
		{
			get => _userId;
			set
			{
				if (_userId != value)
				{
					_userId = value;
					OnPropertyChanged(nameof(UserId));
				}
			}
		}

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					OnPropertyChanged(IsSelectedPropertyName);
				}
				// Each flag is checked on its own: selecting an item that is already selected but
				// inactive raises only the IsActive notice.
				if (_isActive != value)
				{
					_isActive = value;
					OnPropertyChanged(IsActivePropertyName);
				}
			}
		}

		public bool IsActive
		{
			get => _isActive;
			set
			{
				if (_isActive != value)
				{
					_isActive = value;
					OnPropertyChanged(IsActivePropertyName);
				}
			}
		}

		public bool IsReadOnly
		{
			get => _isReadOnly;
			set
			{
				if (_isReadOnly != value)
				{
					_isReadOnly = value;
					OnPropertyChanged(nameof(IsReadOnly));
				}
			}
		}
		#endregion Public Properties
	}
}
