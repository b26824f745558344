/*
 * Dialog window that shows either content passed to its constructor or, when none is passed, its
 * DataContext as bound content. Owner, size and resizability come from the constructor. When a new
 * IDialogViewModel arrives, its properties are bound to resizing, minimum size and both titles,
 * and the previous view model is disposed of. _bindingsSet and _contentSet record which bindings
 * exist, so ClearBindings removes only those. Closing the window clears the bindings, detaches
 * behaviors and drops the view model, DataContext and content.
 */
using System; using System.Linq; using System.Collections; using System.Collections.Specialized; using System.Collections.Generic; using System.Windows; using System.Windows.Data; using System.Windows.Input; using System.Windows.Media; using System.Windows.Controls; using System.Windows.Controls.Primitives; using System.ComponentModel; using System.Xml.Serialization; using System.Xml.XPath; using System.IO; using System.Text; using System.Windows.Interactivity; 
using System.Windows; using System.Windows.Controls; using System.Windows.Media; using PRIVARA.Common; using PRIVARA.Controls.Behaviors; using PRIVARA.Controls.Custom_Controls; using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.Controls.Controls
{
	/// <summary>
	/// Interaction logic for UcDialogHostControl.xaml
	/// </summary>
	public partial class UcDialogHostControl : DialogWindow
	{
		private IDialogViewModel _dialogViewModel;

		private bool _bindingsSet;
		private bool _contentSet;

		public UcDialogHostControl(double height, double width, bool isResizable, Window parentWindow, string header = null, object content = null,	bool doNotAllowPersistence = false)
		{
			Owner = parentWindow;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Height = height;
			Width = width;
			IsResizable = isResizable;
			DoNotAllowPersistence = doNotAllowPersistence;
			
			InitializeComponent();

			// An empty or null header leaves MainTitle untouched; Title then becomes an empty
			// string.
			if (!String.IsNullOrEmpty(header))
			{
				MainTitle.Text = header;
			}

			if(content != null)
			{
				MainDialogContent.Content = content;
				_contentSet = true;
			}

			Title = header ?? String.Empty;
		}

		public override object GetContent()
		{
			return MainDialogContent.Content;
		}

		public override IDisposableComponent GetDisposableComponent()
		{
			// After Deinitialize has run on close, MainDialogContent is null and there is nothing
			// to return.
			if (MainDialogContent == null)
			{
				return null;
			}

			var mdc = MainDialogContent.Content as IDisposableComponent;
			if (mdc != null) 
			{ 
				return mdc;
			}
			
			// When the content is a data object rendered through a template, the disposable part
			// is the first child of the ContentPresenter inside MainDialogContent.
			if (VisualTreeHelper.GetChildrenCount(MainDialogContent) > 0)
			{
				ContentPresenter cp = VisualTreeHelper.GetChild(MainDialogContent, 0) as ContentPresenter;
				if (cp != null && VisualTreeHelper.GetChildrenCount(cp) > 0)
					return VisualTreeHelper.GetChild(cp, 0) as IDisposableComponent;
			}

			return null;
		}

		public IDialogViewModel DialogViewModel
		{
			get { return _dialogViewModel; }
			internal set { _dialogViewModel = value; }
		}

		/// <summary>
		/// The binding is not tracked by _bindingsSet; ClearBindings removes it only if view model
		/// bindings were also set.
		/// </summary>
		public void SetSecondaryTitleBinding(string pathName, object sourceData = null)
		{
			// Without a source the path is read from the dialog's DataContext.
			var binding = new Binding(pathName);
			if (sourceData != null)
			{
				binding.Source = sourceData;
			}
			SecondaryTitle.SetBinding(TextBlock.TextProperty, binding);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			Deinitialize();
		}

		private void OnDialogHostControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The old view model is kept so a repeated value can return early, and a replaced one
			// can be unbound and then disposed of.
			IDialogViewModel currentVm = _dialogViewModel;
			_dialogViewModel = e.NewValue as IDialogViewModel;

			if (currentVm == _dialogViewModel)
			{
				return;
			}

			if (currentVm != null)
			{
				ClearBindings();

				// Dispose of view model.
				currentVm.Dispose();
			}

			if (_dialogViewModel != null)
			{
				// These paths have no source, so they resolve against the new DataContext, which
				// is the view model.
				SetBinding(IsResizableProperty, new Binding("CanResize"));

				if (_dialogViewModel.HideDialogCloseButton)
				{
					// Hide the dialog window close button 
					CloseButtonVisibility = Visibility.Collapsed;
				}

				// Add a minimum height and width for the dialog based on the model.
				SetBinding(MinHeightProperty, new Binding("MinimumHeight"));
				SetBinding(MinWidthProperty, new Binding("MinimumWidth"));


				MainTitle.SetBinding(TextBlock.TextProperty, new Binding("DialogTitle"));
				SecondaryTitle.SetBinding(TextBlock.TextProperty, new Binding("DialogRightTitle"));

				if (!_contentSet)
				{
					// An empty binding makes the view model itself the content, but only when no
					// content was passed to the constructor.
					MainDialogContent.SetBinding(ContentControl.ContentProperty, new Binding());
				}

				// Set the title of the control to the title from the view model
				Title = _dialogViewModel.DialogTitle ?? String.Empty;


				_bindingsSet = true;
			}
		}

		private void Deinitialize()
		{
			ClearBindings();
			DetachBehaviors(this);

			DialogViewModel = null;
			DataContext = null;
			if (MainDialogContent != null)
			{
				MainDialogContent.Content = null;
			}
			// GetDisposableComponent returns null from here on.
			MainDialogContent = null;
		}

		private void ClearBindings()
		{
			if (_bindingsSet)
			{
				BindingOperations.ClearBinding(this, IsResizableProperty);
				BindingOperations.ClearBinding(this, MinHeightProperty);
				BindingOperations.ClearBinding(this, MinWidthProperty);

				BindingOperations.ClearBinding(MainTitle, TextBlock.TextProperty);
				BindingOperations.ClearBinding(SecondaryTitle, TextBlock.TextProperty);

				// Constructor content was never bound, so it is cleared rather than unbound.
				if (_contentSet)
				{
					MainDialogContent.Content = null;
				}
				else
				{
					BindingOperations.ClearBinding(MainDialogContent, ContentControl.ContentProperty);
				}

				_bindingsSet = false;
			}
		}
	}
}
