/*
 * Hosts a form in an Infragistics window element named IgFormWindow and exposes it through
 * IFormsControl. The constructors size that window, EnableForm and DisableForm dim the whole
 * control through opacity, and Hide and UnHide toggle the window's visibility. FormClosed is
 * raised when the window reaches the Hidden state by a route other than Hide or UnHide, which the
 * _updating flag tells apart.
 */
namespace PRIVARA.Controls.Controls {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using ViewModels.Interfaces;

	using Infragistics.Controls.Interactions;
	using Infragistics.Windows.DockManager;

	/// <summary>
	/// Interaction logic for UcFormHostControl.xaml
	/// </summary>
	public partial class UcFormHostControl : UserControl, IFormsControl {

		#region Private Member Variables

		/// <summary>
		/// True only while Hide or UnHide changes the window's visibility, so a Hidden state
		/// reported during that change is not taken as a close.
		/// </summary>
		private bool _updating;

		#endregion

		public event EventHandler FormClosed;
		public event EventHandler FormClosing;

		public void BringToFront() {
			
		}

		public void EnableForm() {
			this.Opacity = 1;
		}

		public void DisableForm() {
			this.Opacity = .5;
		}

		public void Hide() {
			_updating = true;
			this.IgFormWindow.Visibility = Visibility.Hidden;
			_updating = false;
		}

		public void UnHide() {
			_updating = true;
			this.IgFormWindow.Visibility = Visibility.Visible;
			_updating = false;
		}

		public UcFormHostControl(double height, double width) {
			InitializeComponent();
			IgFormWindow.Height = height;
			IgFormWindow.Width = width;
			// Passes the default icon resource name; the three-argument constructor lets callers
			// choose another.
			SetHeaderIcon("HeaderDefaultIcon");
		}

		public UcFormHostControl(double height, double width, string iconResourceName) {
			InitializeComponent();
			IgFormWindow.Height = height;
			IgFormWindow.Width = width;
			SetHeaderIcon(iconResourceName);
		}

		public void DisableBackgroundBlur() {
		}

		public void SetHeaderIcon(string templateName) {
		}

		private void igFormWindow_WindowStateChanged(object sender, WindowStateChangedEventArgs e) {
			// FormClosed is raised only for a change to Hidden made outside Hide and UnHide, and
			// only when a handler is attached.
			if(e.NewWindowState == Infragistics.Controls.Interactions.WindowState.Hidden && !_updating && FormClosed != null) {
				FormClosed(this, EventArgs.Empty);
			}
		}


		private void igFormWindow_WindowStateChanging(object sender, WindowStateChangingEventArgs e) {
		}

		private void content_Initialized(object sender, EventArgs e) {
		}

		private void UcFormHostControl_OnKeyUp(object sender, KeyEventArgs e) {
		}

		private void UcFormHostControl_OnKeyDown(object sender, KeyEventArgs e) {
		}

		/// <summary>
		/// The explicit implementation routes the interface's DataContext to this control's own
		/// DataContext, so a view model set through IFormsControl reaches the bindings in this
		/// control's XAML.
		/// </summary>
		object IFormsControl.DataContext
		{
			get { return DataContext; }
			set { DataContext = value; }
		}

		private void OnButtonListBoxLoaded(object sender, RoutedEventArgs e) {
			ListBox listBox = sender as ListBox;
			if (listBox == null) {
				return;
			}
			// Hides the button list entirely when it has no items at load time, so an empty list
			// takes no layout space.
			listBox.Visibility = listBox.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
