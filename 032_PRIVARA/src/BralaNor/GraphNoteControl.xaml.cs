using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIVARA.Graphics;

namespace BralaNor {
	/// <summary>
	/// XAML code behind for <see cref="GraphNoteControl"/>
	/// </summary>
	public partial class GraphNoteControl : AnnotationControl, IGraphNoteControl {
		public bool IsEditable { get; set; } = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="GraphNoteControl"/> class.
		/// </summary>
		public GraphNoteControl() {
			// This call is required by the designer.
			InitializeComponent();
		}

		/// <summary>
		/// Gets the editable note container view model from the data context.
		/// </summary>
		public GraphNoteControlViewModel ViewModel {
			get {
				return DataContext as GraphNoteControlViewModel;
			}
		}

		/// <summary>
		/// Gets a reference to the XAML text box associated with editing the note text.
		/// </summary>
		public TextBox EditTextElement {
			get {
				return EditTextBox;
			}
		}

		/// <summary>
		/// Gets a reference to the XAML border element that defines the selection/background/border colors and thickness.
		/// </summary>
		public Border MainBorderElement {
			get {
				return MainBorder;
			}
		}

		bool _isInEditMode = false;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="GraphNoteControl"/> is in editmode.
		/// </summary>
		/// <value>True when the control is in edit mode.</value>
		public bool IsInEditMode {
			get {
				return _isInEditMode;
			}
			set {
				// When IsEditable is false, setting this property does nothing, so an already
				// active edit stays active until editing is allowed again.
				if (IsEditable == false) return;
				_isInEditMode = value;

				// Entering edit mode requires a view model; without one the flag is still set but
				// the text box is never shown, leaving the control flagged as editing.
				if ( value ) {
					if ( ViewModel == null ) return;
					ViewModel.OverrideMinHeight();

					EditTextElement.Text = ViewModel.NoteText;
					EditTextElement.Visibility = Visibility.Visible;
					EditTextElement.IsHitTestVisible = true;

					TextElement.Visibility = Visibility.Hidden;

					ViewModel.AnnotationIsInEditMode();
				} else {
					EditTextElement.Text = string.Empty;
					EditTextElement.Visibility = Visibility.Collapsed;
					EditTextElement.IsHitTestVisible = false;

					TextElement.Visibility = Visibility.Visible;

					// Unlike the entering branch, this branch has no null check on the view model,
					// so leaving edit mode depends on a data context of GraphNoteControlViewModel
					// being present.
					ViewModel.AnnotationIsInEditMode();

					// The minimum height is restored only after the text box collapses, passing
					// the current ActualHeight so the note keeps the size it had while editing.
					ViewModel.ResetOverrideMinHeight( ActualHeight );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the note is highlighted.
		/// </summary>
		public bool IsHighlighted {
			get {
				return MouseOverBorder.Visibility == Visibility.Visible;
			}
			set {
				MouseOverBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Handles the mouse action for hovering over the note, disparate binding sets
		/// on the control and the view model.
		/// </summary>
		/// <param name="highlightNote">True to highlight the note.</param>
		public void HighlightNoteOnMouseAction( bool highlightNote ) {
			if ( ViewModel == null ) return;

			ViewModel.IsHighlighted = highlightNote;
			// Both the view model flag and the hover border are set, because each is bound to
			// different elements.
			IsHighlighted = highlightNote;
		}

		/// <summary>
		/// Executes the edit note command of the view model if the command can be executed.
		/// </summary>
		public void EditNote() {
			if ( ( ViewModel != null ) && ( ViewModel.EditNoteCommand.CanExecute( null ) ) ) {
				ViewModel.EditNoteCommand.Execute( null );
			}
		}

		/// <summary>
		/// Sets the control as being in edit mode.
		/// </summary>
		public void EnterEditMode() {
			if ( IsEditable == false ) return;
			if ( ViewModel == null ) return;
			// Re-entering edit mode is skipped so that text already typed is not overwritten with
			// the stored note text.
			if ( IsInEditMode ) return;

			IsInEditMode = true;

			// Focus and selection are queued on the dispatcher so they run after the visibility
			// change takes effect; a collapsed text box cannot take focus.
			Dispatcher.BeginInvoke( (System.Action)delegate {
				EditTextElement.Focus();
				EditTextElement.SelectAll();
			} );
		}

		/// <summary>
		/// Takes the updated text in the text element and saves it to the view model mote text, then sets the control out of edit mode.
		/// </summary>
		public void AcceptEdit() {
			if ( IsEditable == false ) return;

			// Only update if there is content in the textbox, else treat as a cancel
			if ( ( ViewModel != null ) && ( !string.IsNullOrWhiteSpace( EditTextElement.Text ) ) ) {
				ViewModel.NoteText = EditTextElement.Text;
				SaveAnnotationChanges();

				GraphManager.IsDirty = true;
			}

			// Edit mode ends whether the text was accepted or treated as a cancel.
			IsInEditMode = false;
		}

		/// <summary>
		/// Saves the changes to the annotation data (only note text for now) back into the active graph data.
		/// </summary>
		private void SaveAnnotationChanges() {
			if ( ( ViewModel.Data != null ) && ( GraphManager.ActiveGraph != null ) && ( GraphManager.ActiveGraph.GraphData != null ) ) {
				// The stored annotation is looked up by NoteId in the active graph's list; if no
				// annotation matches, nothing is saved, although IsDirty is still set by the
				// caller.
				AnnotationData data = GraphManager.ActiveGraph.AnnotationsList.FirstOrDefault( n => n.NoteId == ViewModel.Data.NoteId );
				if ( data != null ) {
					GraphManager.ActiveGraph.GraphData.SaveGraphAnnotation( data );
				}
			}
		}

		#region IGraphNoteControl Members

		event RoutedEventHandler IGraphNoteControl.Loaded {
			add {
				Loaded += value;
			}
			remove {
				Loaded -= value;
			}
		}

		Size IGraphNoteControl.DesiredSize {
			get {
				return DesiredSize;
			}
		}

		double IGraphNoteControl.ActualWidth {
			get {
				return ActualWidth;
			}
		}

		double IGraphNoteControl.MinWidth {
			get {
				return MinWidth;
			}
		}

		double IGraphNoteControl.ActualHeight {
			get {
				return ActualHeight;
			}
		}

		double IGraphNoteControl.MinHeight {
			get {
				return MinHeight;
			}
		}

		double IGraphNoteControl.Opacity {
			get {
				return Opacity;
			}
			set {
				Opacity = value;
			}
		}

		System.Windows.Media.Geometry IGraphNoteControl.Clip {
			get {
				return Clip;
			}
			set {
				Clip = value;
			}
		}

		#endregion
	}
}
