/*
 * Holds one named group of field view models for a tree-style list, with flags for expansion and
 * for marking the favorite group. The Fields setter moves its CollectionChanged subscription from
 * the old collection to the new one, so adding or removing fields raises notices for the derived
 * HasChildren and ChildCount properties.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PRIVARA.ViewModels.SortFilter.Shared
{
	public class FieldGroupViewModel : PhdBaseViewModel
	{
		private ObservableCollection<FieldViewModel> _fields;
		private string _label;

		private bool _isFavoriteGroup;
		private bool _isExpanded;

		#region Constructors

		/// <summary>
		/// Assigning through the Fields setter, not the backing field, attaches the collection
		/// handler from the start.
		/// </summary>
		public FieldGroupViewModel()
		{
			Fields = new ObservableCollection<FieldViewModel>();
			Label = string.Empty;
		}
		#endregion Constructors

		#region Public Properties

		public int Id { get; set; }

		public ObservableCollection<FieldViewModel> Fields
		{
			get => _fields;
			set
			{
				// Detaching stops a replaced collection from still raising notices for this group.
				if (_fields != null)
				{
					_fields.CollectionChanged -= OnFieldsCollectionChanged;
				}

				if (value != null)
				{
					value.CollectionChanged += OnFieldsCollectionChanged;
				}

				_fields = value;
				OnPropertyChanged(nameof(Fields));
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

		public bool IsFavoriteGroup
		{
			get => _isFavoriteGroup;
			set
			{
				if (_isFavoriteGroup != value)
				{
					_isFavoriteGroup = value;
					OnPropertyChanged(nameof(IsFavoriteGroup));
				}
			}
		}

		public bool HasChildren => Fields != null && Fields.Count > 0;

		public int ChildCount => Fields == null ? 0 : Fields.Count;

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
		#endregion Public Properties

		#region Private Methods

		private void OnFieldsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(HasChildren));
			OnPropertyChanged(nameof(ChildCount));
		}
		#endregion Private Methods
	}

}
