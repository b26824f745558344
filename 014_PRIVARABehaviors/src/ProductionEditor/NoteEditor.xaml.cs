/*
 * Code-behind for a note window that can be dragged by its header, with a Note property that reads
 * and writes the text box directly. Enter, Tab or the close button end it with DialogResult true,
 * and Escape ends it with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIVARA.Behaviors.ProductionEditor
{
	/// <summary>
	/// Interaction logic for NoteEditor.xaml
	/// </summary>
	public partial class NoteEditor
	{
		public NoteEditor()
		{
			InitializeComponent();
		}

		public string Note
		{
			get { return EditorTextField.Text; }
			set
			{
				EditorTextField.Text = value;
			}
		}

		private void OnEditorLoaded(object sender, RoutedEventArgs e)
		{
			// Queued on the dispatcher rather than run inline, so focus and select-all happen
			// after the Loaded handler has returned.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				EditorTextField.Focus();
				EditorTextField.SelectAll();
			}));
		}

		private void OnEditorHeaderMouseDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void OnEditorPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Tab)
			{
				DialogResult = true;
				Close();
			}
			else if (e.Key == Key.Escape)
			{
				DialogResult = false;
				Close();
			}
		}
	}
}
