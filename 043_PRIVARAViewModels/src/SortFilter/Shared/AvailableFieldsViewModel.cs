using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PRIVARA.Core;
using PRIVARA.ViewModels.SortFilter.Contracts;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	/// <summary>
	/// Provides the fields that can be picked, grouped, together with the search strategy used by
	/// the field tree.
	/// </summary>
	public class AvailableFieldsViewModel : PhdBaseViewModel
	{
		readonly ISortFilterData _data;
		ObservableCollection<FieldGroupViewModel> _fieldGroups;

		public AvailableFieldsViewModel(ISortFilterData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			_data = data;
			SearchStrategy = new FieldSearchStrategy();
		}

		#region public properties
		public FieldSearchStrategy SearchStrategy { get; private set; }

		public ObservableCollection<FieldGroupViewModel> FieldGroups
		{
			get => _fieldGroups;
			set
			{
				_fieldGroups = value;
				OnPropertyChanged(nameof(FieldGroups));
			}
		}
		#endregion
		#region public methods

		/// <summary>
		/// Retrieves fields from the ISortFilterData implementation and loads them into the FieldGroups property.
		/// </summary>
		public void Initialize()
		{
			// Replaces the whole collection, so the view rebinds and every group's expansion state
			// comes from here.
			FieldGroups = new ObservableCollection<FieldGroupViewModel>(_data.GetFieldGroups());
			foreach (FieldGroupViewModel group in FieldGroups)
			{
				// By default expand the General info and id code field groups
				if (group.Label == "General Info" || group.Label == "ID Codes")
				{
					group.IsExpanded = true;
				}
			}
		}
		#endregion
		#region private methods

		/// <summary>
		/// Retrieves the favorite group field group.
		/// </summary>
		/// <returns></returns>
		private FieldGroupViewModel GetFavoriteGroup()
		{
			// Returns null when no group is marked as favorite.
			return FieldGroups.FirstOrDefault(group => group.IsFavoriteGroup);
		}

		/// <summary>
		/// Retrieves the data field by id.
		/// </summary>
		/// <param name="id">The unique identifier of the field.</param>
		/// <returns></returns>
		private FieldViewModel GetDataFieldById(int id)
		{
			foreach (FieldGroupViewModel group in FieldGroups)
			{
				// The favorite group holds copies of fields, so it is skipped and the field is
				// taken from its home group.
				if (!group.IsFavoriteGroup)
				{
					FieldViewModel field = group.Fields.FirstOrDefault(f => f.Id == id);
					if (field != null)
					{
						return field;
					}
				}
			}
			return null;
		}
		#endregion
	}
}
