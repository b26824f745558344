/*
 * Tree-style node holding an encoded text label, a data row, parent links, a child collection and
 * a discount option list seeded with one entry.
 */
namespace PRIVARA.ViewModels
{
	#region References

	using System.Collections.ObjectModel;
	using System.Data;
	using System.Windows.Data;
	using PRIVARA.Common;
	using PRIVARA.Core.Extensions;

	#endregion

	public class StringHierarchyViewModel : PhdBaseViewModel
	{
		#region Client Code

		public ObservableCollection<ListBoxData> DiscountList { get; private set; }

		private string _text;
		public DataRow Dr;
		public StringHierarchyViewModel Parent;
		public StringHierarchyViewModel ProjParent;
		public bool IsCopy;
		private bool _setFocused;

		public bool IsFocused
		{
			// IsFocused and IsInEditMode read and write the same field, so setting either changes
			// both, and neither raises a change notification.
			get
			{
				return _setFocused;
			}
			set
			{
				_setFocused = value;
			}
		}

		public bool IsInEditMode
		{
			get { return _setFocused; }
			set
			{
				_setFocused = value;
			}
		}

		public bool IsActiveId
		{
			get { return false; }
		}

		public Collection<AnnualDiscountRates> DiscountRates = new Collection<AnnualDiscountRates>();

		public StringHierarchyViewModel()
		{
			Parent = null;
			DiscountList = new ObservableCollection<ListBoxData>();
			// Each instance starts with a single discount option at index 0.
			ListBoxData d = new ListBoxData { Value = "n times a year", Index = 0 };
			DiscountList.Add(d);
		}

		public string Text
		{
			get
			{
				// A null field reads as an empty string; decoding turns every underscore into a
				// space and every # into /, including ones that were typed literally.
				if (_text == null) _text = string.Empty;

				return _text.Replace("_", " ").Trim().Replace("#", "/");
			}

			set
			{
				// The value must not be null; it is encoded before storing, so "a b/c" becomes
				// "a_b#c" and the getter decodes it back to "a b/c".
				string v = value.Replace(" ", "_").Trim();
				v = v.Replace("/", "#");
				_text = v;
				OnPropertyChanged("Text");
			}
		}

		public virtual SortableObservableCollection<object> Children { get; set; }

		public virtual ListCollectionView ChildrenView
		{
			get
			{
				// Without a collection or its view, a view over a new empty collection is
				// returned, a different one on each read.
				return Children == null || Children.CollectionView == null ? new SortableObservableCollection<object>().CollectionView : Children.CollectionView;
			}
		}

		public void ChildrenViewChanged()
		{
			// Lets callers tell bindings that ChildrenView should be read again.
			OnPropertyChanged("ChildrenView");
		}
		#endregion
	}
}
