/*
 * An editable combo box that autocompletes typed text against string items. On each text change it
 * looks for an item equal to the text ignoring case, or else the first item starting with it, then
 * writes that whole item into the text box and highlights the part not yet typed. _silenceEvents
 * keeps the control's own text and selection edits from re-entering the handlers. previousValue
 * lets it recognise a deletion, when the text becomes a prefix of the last value, and leave such
 * text uncompleted. Its predicate is attached to the default view of ItemsSource and refreshed on
 * text and case-sensitivity changes, with _skipFilter cancelling one refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIVARA.Controls
{
	public class FilteredComboBox : ComboBox
	{
		/// <summary>
		/// Nesting counter: while it is non-zero, OnTextChanged and EditableTextBoxSelectionChanged
		/// return at once. It is incremented and decremented around the control's own edits.
		/// </summary>
		private int _silenceEvents;
		/// <summary>
		/// Caret position and selection length last recorded by EditableTextBoxSelectionChanged.
		/// </summary>
		private int _start, _length;
		/// <summary>
		/// One-shot flag: RefreshFilter clears it and skips exactly one refresh.
		/// </summary>
		private bool _skipFilter;
		/// <summary>
		/// Last text seen or completed, compared with new text to detect deletions.
		/// </summary>
		private string previousValue = null;

		public int SilenceEvents
		{
			get { return _silenceEvents; }
			set
			{
				_silenceEvents = value;
			}
		}

		/// <summary>
		/// Bubbling event raised from OnApplyTemplate, telling listeners that EditableTextBox can
		/// now be looked up.
		/// </summary>
		public static readonly RoutedEvent EditableTextBoxAssignedEvent =
			System.Windows.EventManager.RegisterRoutedEvent("EditableTextBoxAssigned",
				RoutingStrategy.Bubble,
				typeof(RoutedEventHandler),
				   typeof(FilteredComboBox));

		// Provide CLR accessors for the event
		public
		event RoutedEventHandler EditableTextBoxAssigned
		{
			add { AddHandler(EditableTextBoxAssignedEvent, value); }
			remove { RemoveHandler(EditableTextBoxAssignedEvent, value); }
		}

		private void RaiseEditableTextBoxAssignedEventEvent()
		{
			var newEventArgs = new RoutedEventArgs(
				EditableTextBoxAssignedEvent);
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// Text is subscribed here and again on Loaded. Loaded removes before adding, so the first
		/// load does not leave duplicate handlers for Text or for IsCaseSensitive, which is
		/// registered below.
		/// </summary>
		public FilteredComboBox()
		{
			DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(FilteredComboBox))
				.AddValueChanged(this, OnTextChanged);
			// The descriptors hold this control strongly, so both subscriptions are dropped on
			// unload and taken again on load.
			Loaded += (s, e) =>
			{
				var textDescriptor = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(FilteredComboBox));
				textDescriptor.RemoveValueChanged(this, OnTextChanged);
				textDescriptor.AddValueChanged(this, OnTextChanged);
				var caseDescriptor = DependencyPropertyDescriptor.FromProperty(IsCaseSensitiveProperty, typeof(FilteredComboBox));
				caseDescriptor.RemoveValueChanged(this, OnIsCaseSensitiveChanged);
				caseDescriptor.AddValueChanged(this, OnIsCaseSensitiveChanged);
			};
			Unloaded += (s, e) =>
			{
				DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(FilteredComboBox))
					.RemoveValueChanged(this, OnTextChanged);
				DependencyPropertyDescriptor.FromProperty(IsCaseSensitiveProperty, typeof(FilteredComboBox))
					.RemoveValueChanged(this, OnIsCaseSensitiveChanged);
			};
			RegisterIsCaseSensitiveChangeNotification();
		}

		[Description("The way the combo box treats the case sensitivity of typed text.")]
		[Category("AutoFiltered ComboBox")]
		[DefaultValue(true)]
		public bool IsCaseSensitive
		{
			[DebuggerStepThrough]
			get { return (bool)GetValue(IsCaseSensitiveProperty); }
			[DebuggerStepThrough]
			set { SetValue(IsCaseSensitiveProperty, value); }
		}

		/// <summary>
		/// Turning case sensitivity on also switches off built-in text search, then refreshes the
		/// view; turning it off only refreshes.
		/// </summary>
		protected virtual void OnIsCaseSensitiveChanged(object sender, EventArgs e)
		{
			if (IsCaseSensitive)
			{
				IsTextSearchEnabled = false;
			}
			RefreshFilter();
		}

		private void RegisterIsCaseSensitiveChangeNotification()
		{
			var textDescriptor = DependencyPropertyDescriptor.FromProperty(
				IsCaseSensitiveProperty,
				typeof(FilteredComboBox));

			textDescriptor.AddValueChanged(this, OnIsCaseSensitiveChanged);
		}

		[Description("The way the combo box behaves when it receives focus.")]
		[Category("AutoFiltered ComboBox")]
		[DefaultValue(true)]
		public bool DropDownOnFocus
		{
			[DebuggerStepThrough]
			get { return (bool)GetValue(DropDownOnFocusProperty); }
			[DebuggerStepThrough]
			set { SetValue(DropDownOnFocusProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (EditableTextBox != null)
				EditableTextBox.SelectionChanged += EditableTextBoxSelectionChanged;
			RaiseEditableTextBoxAssignedEventEvent();

		}

		/// <summary>
		/// Looks the template part up on every call; the result is null before a template is
		/// applied or when the template has no such part.
		/// </summary>
		public TextBox EditableTextBox
		{
			get
			{
				if (Template == null)
					return null;

				return Template.FindName("PART_EditableTextBox", this) as TextBox;
			}
		}

		/// <summary>
		/// previousValue is seeded here only while it is empty or whitespace; afterwards
		/// OnTextChanged keeps it current.
		/// </summary>
		private void EditableTextBoxSelectionChanged(object sender, RoutedEventArgs e)
		{
			if (_silenceEvents != 0)
				return;

			_start = ((TextBox)e.OriginalSource).SelectionStart;
			_length = ((TextBox)e.OriginalSource).SelectionLength;

			if (string.IsNullOrWhiteSpace(previousValue))
			{
				previousValue = ((TextBox)e.OriginalSource).Text;
			}
		}

		/// <summary>
		/// Opens the drop-down on focus only when there are items and DropDownOnFocus is set.
		/// </summary>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);

			if (ItemsSource != null && DropDownOnFocus)
				IsDropDownOpen = true;
		}

		public bool SkipFilter
		{
			get { return _skipFilter; }
			set
			{
				_skipFilter = value;
			}
		}

		private void RefreshFilter()
		{
			if (_skipFilter)
			{
				_skipFilter = false;
				return;
			}
			if (ItemsSource == null)
				return;

			var collectionView = CollectionViewSource.GetDefaultView(ItemsSource);
			collectionView.Refresh();
		}

		/// <summary>
		/// Keeps every non-null item, so a refresh removes only null entries from the view.
		/// </summary>
		private bool FilterPredicate(object value)
		{
			if (value == null)
				return false;

			return true;
		}

		/// <summary>
		/// Moves the predicate from the old collection's default view to the new one; views with
		/// CanFilter false are left without it.
		/// </summary>
		protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue,
			System.Collections.IEnumerable newValue)
		{
			if (newValue != null)
			{
				var collectionView = CollectionViewSource.GetDefaultView(newValue);
				if (collectionView.CanFilter)
					collectionView.Filter += FilterPredicate;
			}

			if (oldValue != null)
			{
				var collectionView = CollectionViewSource.GetDefaultView(oldValue);
				if (collectionView.CanFilter)
					collectionView.Filter -= FilterPredicate;
			}

			base.OnItemsSourceChanged(oldValue, newValue);
		}

		/// <summary>
		/// Bails out while silenced or before the template supplies the text box.
		/// </summary>
		private void OnTextChanged(object sender, EventArgs e)
		{
			if (_silenceEvents != 0 || Text == null || EditableTextBox == null)
				return;

			// Example: previousValue "Apple" and Text "App" means characters were removed, so the
			// caret goes to the end, nothing is completed, and the next refresh is skipped. Empty
			// text fails the length test and falls through.
			if (!string.IsNullOrWhiteSpace(previousValue) && Text.Length > 0 && previousValue.Length >= Text.Length && previousValue.Substring(0, Text.Length) == Text)
			{
				//this is a backspace request
				_silenceEvents++;
				EditableTextBox.Select(EditableTextBox.Text.Length, 0);
				_silenceEvents--;
				previousValue = Text;
				_skipFilter = true;
				return;
			}

			RefreshFilter();
			previousValue = Text;
			if (Text.Length > 0 && ItemsSource != null)
			{
				// Cast<string> needs every item to be a string; any other item type throws
				// InvalidCastException.
				var items = ItemsSource.Cast<string>().ToList();

				// Exact matching always ignores case, whatever IsCaseSensitive says.
				var exactMatch = items.Where(x => string.Equals(x, Text, StringComparison.CurrentCultureIgnoreCase)).ToList();

				if (exactMatch.Any())
				{
					var firstMatch = exactMatch.FirstOrDefault();

					// Silenced so that setting SelectedItem and the text does not re-enter this
					// handler.
					_silenceEvents++;
					if (firstMatch != null)
					{
						var matchLength = firstMatch.Length;
						var textLength = Text.Length;

						SelectedItem = firstMatch;
						EditableTextBox.Text = firstMatch;
						previousValue = firstMatch;

						// An exact match differing only in case has the same length, so no suffix
						// gets highlighted.
						if (matchLength > textLength)
						{
							_skipFilter = true;
							EditableTextBox.Select(textLength, matchLength - textLength);
						}
					}
					_silenceEvents--;
					return;
				}

				// The prefix match honours IsCaseSensitive. Example: typing "app" with
				// case-insensitive matching and an item "Apple" sets the text to "Apple" and
				// selects from index 3 with length 2, highlighting "le".
				string firstItem = items.Where(x => x.StartsWith(Text, !IsCaseSensitive, CultureInfo.CurrentCulture)).FirstOrDefault();

				if (firstItem != null)
				{
					_silenceEvents++;
					if (firstItem != null)
					{
						var matchLength = firstItem.Length;
						var textLength = Text.Length;

						SelectedItem = firstItem;
						EditableTextBox.Text = firstItem;
						previousValue = firstItem;

						if (matchLength > textLength)
						{
							_skipFilter = true;
							EditableTextBox.Select(textLength, matchLength - textLength);
						}
					}
					_silenceEvents--;
				}
			}
		}

		// "IsCaseSensitive" Dependency Property
		public static readonly DependencyProperty IsCaseSensitiveProperty =
			DependencyProperty.Register(nameof(IsCaseSensitive),
			typeof(bool),
			typeof(FilteredComboBox),
			new UIPropertyMetadata(false));

		// "DropDownOnFocus" Dependency Property
		public static readonly DependencyProperty DropDownOnFocusProperty =
			DependencyProperty.Register(nameof(DropDownOnFocus),
			typeof(bool),
			typeof(FilteredComboBox),
			new UIPropertyMetadata(false));
	}
}
