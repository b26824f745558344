/*
 * A WPF user control that exposes its case-search settings as dependency properties so a host can
 * bind to them: a column list and the chosen column, the search text, whole-word, case-sensitive
 * and search-up flags, three commands, and a result count. Only the search text has a change
 * callback. Each change to it runs UpdateResultVisibility, which works out InSearchMode from the
 * text and then shows or hides the result-count panel declared in the XAML. The other properties
 * only carry values between the markup and the host.
 */
using PRIVARA;
using System.Windows;
using System.Windows.Controls;


namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for ucCaseSearch.xaml
	/// </summary>
	public partial class ucCaseSearch : UserControl
	{

		#region Search Columns

		/// <summary>
		/// Each entry pairs an int key with a display string. The default is null, so the list is
		/// empty until the host assigns one.
		/// </summary>
		public static readonly DependencyProperty SearchColumnsProperty =
			DependencyProperty.Register("SearchColumns", typeof(System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<int, string>>), typeof(ucCaseSearch),
				new PropertyMetadata(null));

		public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<int, string>> SearchColumns
		{
			get { return (System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<int, string>>)GetValue(SearchColumnsProperty); }
			set { SetValue(SearchColumnsProperty, value); }
		}

		/// <summary>
		/// The default is an empty KeyValuePair with Key 0 and Value null. A column whose key is 0
		/// therefore looks the same as having no selection.
		/// </summary>
		public static readonly DependencyProperty SelectedSearchColumnProperty =
			DependencyProperty.Register("SelectedSearchColumn", typeof(System.Collections.Generic.KeyValuePair<int, string>), typeof(ucCaseSearch),
			new PropertyMetadata(new System.Collections.Generic.KeyValuePair<int, string>()));

		public System.Collections.Generic.KeyValuePair<int, string> SelectedSearchColumn
		{
			get { return (System.Collections.Generic.KeyValuePair<int, string>)GetValue(SelectedSearchColumnProperty); }
			set { SetValue(SelectedSearchColumnProperty, value); }
		}

		#endregion

		#region Search Text Changed

		/// <summary>
		/// The default is string.Empty. WPF calls OnSearchTextChanged only when the value actually
		/// changes, so the default never triggers it and the panel starts with whatever visibility
		/// the XAML gives it.
		/// </summary>
		public static readonly DependencyProperty SearchTextProperty =
			DependencyProperty.Register("SearchText", typeof(string), typeof(ucCaseSearch),
				new PropertyMetadata(string.Empty, OnSearchTextChanged));


		/// <summary>
		/// Casts the sender back to the control and returns quietly if the cast fails.
		/// </summary>
		private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var owner = d as ucCaseSearch;
			if (owner == null) return;

			owner.UpdateResultVisibility();
		}

		public string SearchText
		{
			get { return (string)GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}

		#endregion

		#region Search Whole Word

		public static readonly DependencyProperty SearchWholeWordProperty =
			DependencyProperty.Register("SearchWholeWord", typeof(bool), typeof(ucCaseSearch),
				new PropertyMetadata(false));

		public bool SearchWholeWord
		{
			get { return (bool)GetValue(SearchWholeWordProperty); }
			set { SetValue(SearchWholeWordProperty, value); }
		}

		#endregion

		#region Search Case Sensitive

		public static readonly DependencyProperty SearchCaseSensitiveProperty =
			DependencyProperty.Register("SearchCaseSensitive", typeof(bool), typeof(ucCaseSearch),
				new PropertyMetadata(false));

		public bool SearchCaseSensitive
		{
			get { return (bool)GetValue(SearchCaseSensitiveProperty); }
			set { SetValue(SearchCaseSensitiveProperty, value); }
		}

		#endregion

		#region Search Up

		public static readonly DependencyProperty SearchUpProperty =
			DependencyProperty.Register("SearchUp", typeof(bool), typeof(ucCaseSearch),
				new PropertyMetadata(false));

		public bool SearchUp
		{
			get { return (bool)GetValue(SearchUpProperty); }
			set { SetValue(SearchUpProperty, value); }
		}

		#endregion


		#region NextCaseCommand

		/// <summary>
		/// Defaults to null. Nothing in this class invokes this command or the two below; it only
		/// stores what is assigned.
		/// </summary>
		public static readonly DependencyProperty NextCaseCommandProperty =
			DependencyProperty.Register("NextCaseCommand",
				typeof(System.Windows.Input.ICommand),
				typeof(ucCaseSearch),
				new PropertyMetadata(null));

		public System.Windows.Input.ICommand NextCaseCommand
		{
			get { return (System.Windows.Input.ICommand)GetValue(NextCaseCommandProperty); }
			set { SetValue(NextCaseCommandProperty, value); }
		}


		#endregion

		#region BookmarkCasesCommand

		public static readonly DependencyProperty BookmarkCasesCommandProperty =
			DependencyProperty.Register("BookmarkCasesCommand",
				typeof(System.Windows.Input.ICommand),
				typeof(ucCaseSearch),
				new PropertyMetadata(null));

		public System.Windows.Input.ICommand BookmarkCasesCommand
		{
			get { return (System.Windows.Input.ICommand)GetValue(BookmarkCasesCommandProperty); }
			set { SetValue(BookmarkCasesCommandProperty, value); }
		}
		#endregion

		#region ClearSearchCmd

		public static readonly DependencyProperty ClearSearchCmdProperty =
			DependencyProperty.Register("ClearSearchCmd",
				typeof(System.Windows.Input.ICommand),
				typeof(ucCaseSearch),
				new PropertyMetadata(null));

		public System.Windows.Input.ICommand ClearSearchCmd
		{
			get { return (System.Windows.Input.ICommand)GetValue(ClearSearchCmdProperty); }
			set { SetValue(ClearSearchCmdProperty, value); }
		}

		#endregion

		#region InSearchMode

		/// <summary>
		/// UpdateResultVisibility writes this property on every text change, so any value assigned
		/// from outside lasts only until the next edit of SearchText.
		/// </summary>
		public static readonly DependencyProperty InSearchModeProperty =
			DependencyProperty.Register("InSearchMode",
				typeof(bool), typeof(ucCaseSearch),
				new PropertyMetadata(false));

		public bool InSearchMode
		{
			get { return (bool)GetValue(InSearchModeProperty); }
			set { SetValue(InSearchModeProperty, value); }
		}

		#endregion

		#region ResultCount

		/// <summary>
		/// Defaults to 0. This class never computes the count; it only holds what is assigned.
		/// </summary>
		public static readonly DependencyProperty ResultCountProperty =
			DependencyProperty.Register("ResultCount", typeof(int), typeof(ucCaseSearch),
			new PropertyMetadata(0));

		public int ResultCount
		{
			get { return (int)GetValue(ResultCountProperty); }
			set { SetValue(ResultCountProperty, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// For example, SearchText "   " gives InSearchMode false and a Hidden panel, while "abc"
		/// gives true and Visible. InSearchMode is set first because the next line reads it back.
		/// Hidden rather than Collapsed keeps the panel's layout space, so neighbouring elements do
		/// not shift.
		/// </summary>
		private void UpdateResultVisibility()
		{
			this.InSearchMode = string.IsNullOrWhiteSpace(SearchText) == false;
			ResultCountPanel.Visibility = InSearchMode == true ? Visibility.Visible : Visibility.Hidden;
		}

		#endregion

		public ucCaseSearch()
		{
			// Builds the XAML tree, which creates ResultCountPanel. UpdateResultVisibility uses
			// that panel whenever the text changes.
			InitializeComponent();
		}
	}
}
