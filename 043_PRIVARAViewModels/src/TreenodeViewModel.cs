/*
 * Base tree node with change-notifying state for selection, expansion, editing, category and
 * favourite flags, text, model and usage. Children holds the child nodes, and ChildrenView is the
 * cached default WPF view over them that filters attach to. Subclasses react to expansion through
 * IsExpandedChanged and supply IsInFavList. Dispose walks the children recursively before
 * disposing the base view model.
 */
namespace PRIVARA.ViewModels
{
	#region References

	using System;
	using PRIVARA.PhdSql.CaseList;
	using PRIVARA.Core.Extensions;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Data;

	#endregion

	public abstract class TreenodeViewModel : PhdBaseViewModel, IDisposable
	{
		#region Instance Constants

		private string _text = string.Empty;
		private bool _isSelected;
		private bool _isExpanded;
		private bool _isEditing;
		private ObservableCollection<TreenodeViewModel> _chapters;
		private ListCollectionView _childrenView;
		private bool _isCategory;
		private bool _isMetaItem;
		private bool _isFav;
		private object _model;
		private bool _isUsed;

		#endregion

		#region Constructors

		/// <summary>
		/// Shared by every node of every subclass: it holds the last node set as selected and is
		/// not cleared when that node is deselected.
		/// </summary>
		protected static TreenodeViewModel _selectedItem;
		protected TreenodeViewModel()
		{
		}

		public abstract bool IsInFavList { get; set; }

		#endregion


		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				// Selecting a node under a group also expands that group; deselecting changes
				// nothing else.
				if (_isSelected)
				{
					if (Parent is TreenodeGroupsViewModel)
						Parent.IsExpanded = true;
					_selectedItem = this;
				}

				OnPropertyChanged("IsSelected");
			}
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				_isExpanded = value;
				// The hook runs after the field is stored, so a group's report to its tree parent
				// already sees the new value.
				IsExpandedChanged(value);

				OnPropertyChanged("IsExpanded");
			}
		}

		public bool IsEditing
		{
			get { return _isEditing; }
			set
			{
				_isEditing = value;
				OnPropertyChanged("IsEditing");
				// EditorVisibility derives from IsEditing, so both are notified.
				OnPropertyChanged("EditorVisibility");
			}
		}

		public Visibility EditorVisibility
		{
			get
			{
				if (_isEditing == false)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		#region Protected virtual methods

		protected virtual void IsExpandedChanged(bool value)
		{
		}

		#endregion

		public ListCollectionView ChildrenView
		{
			// The view is cached on first read and is rebuilt after Children is replaced.
			get { return _childrenView ?? (_childrenView = (ListCollectionView)CollectionViewSource.GetDefaultView(_chapters)); }
		}

		public ObservableCollection<TreenodeViewModel> Children
		{
			get { return _chapters; }
			set
			{
				if (_chapters == value) return;
				_chapters = value;
				_childrenView = null;

				OnPropertyChanged("Children");
				OnPropertyChanged("ChildrenView");
			}
		}

		public int Id { get; set; }

		public bool IsCategory
		{
			get { return _isCategory; }
			set
			{
				_isCategory = value;
				OnPropertyChanged("IsCategory");
			}
		}

		public bool IsMetaItem
		{
			get { return _isMetaItem; }
			set
			{
				_isMetaItem = value;
				OnPropertyChanged("IsMetaItem");
			}
		}

		public bool IsFav
		{
			get { return _isFav; }
			set
			{
				_isFav = value;
				OnPropertyChanged("IsFav");
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (_text == value) return;
				_text = value;
				OnPropertyChanged("Text");
			}
		}

		public bool IsUsed
		{
			get
			{
				// Usage is forced off on read while the current case id is zero or below, whatever
				// value was last assigned.
				if (CurrentCaseCl.Instance.CaseId <= 0)
					_isUsed = false;
				return _isUsed;
			}
			set
			{
				_isUsed = value;
				OnPropertyChanged("IsUsed");
				// BoldUsed is notified too, so subclasses that derive the font weight from IsUsed
				// update.
				OnPropertyChanged("BoldUsed");
			}
		}

		public object Model
		{
			get { return _model; }
			set
			{
				_model = value;
				OnPropertyChanged("Model");
			}
		}

		public bool CanDelete { get; set; }

		public Visibility DeleteButtonVisibility
		{
			get
			{
				if (!CanDelete)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public virtual FontWeight BoldUsed { get { return FontWeights.Normal; } }

		public bool IsNotInFavList
		{
			get { return IsInFavList == false; }
		}

		public TreenodeViewModel Parent { get; set; }

		public bool IsBeingAdded { get; set; }

		public void Dispose()
		{
			// Children are disposed before the finalizer is suppressed and the base view model is
			// disposed.
			Dispose(true);
			GC.SuppressFinalize(this);
			base.Dispose();
		}

		protected void Dispose(bool native)
		{
			// The flag is not used; each child disposes its own children in turn, and clearing
			// _chapters means a second call skips them.
			if (_chapters != null)
			{
				_chapters.ForEach(x => x.Dispose());
				_chapters = null;
				_childrenView = null;
			}
		}
	}
}
