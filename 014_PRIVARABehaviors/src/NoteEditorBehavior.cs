/*
 * A behavior for a toggle button that, when the button is checked, opens a modal note editor
 * dialog holding the bound Text, placed near the button. If the dialog is accepted, the edited
 * note goes back into Text and, when the button sits inside a XamTextEditor, into that editor too.
 * The button is always unchecked afterwards so it can be pressed again.
 */
using Infragistics.Windows.Editors;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;
using PRIVARA.Behaviors.ProductionEditor;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors
{
    public class NoteEditorBehavior : Behavior<ToggleButton>
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register ("Text", typeof ( string ) , typeof ( NoteEditorBehavior ) , new PropertyMetadata ( null ) );

        public string Text { get => ( string ) GetValue (TextProperty); set => SetValue ( TextProperty , value ); }

        protected override void OnAttached ()
        {
            base.OnAttached ( );
            // Only Checked is handled, so the unchecking done at the end of the handler does not
            // reopen the dialog.
            base.AssociatedObject.Checked  += OnNoteToggleChecked;
           
        }
        protected override void OnDetaching ()
        {
            base.OnDetaching ( );
            base.AssociatedObject.Checked  -= OnNoteToggleChecked;
        }

        #region [Helpers]
        private void OnNoteToggleChecked ( object sender , RoutedEventArgs e )
        {
            // This is null when the button is not inside a XamTextEditor, and then the button
            // itself is used to find the owner window.
            var xte = PHDWinWPFHelper.GetVisualParent<XamTextEditor>(AssociatedObject);
            
            var visPar = xte != null ? xte as Visual : base.AssociatedObject;
            var owner = PHDWinWPFHelper.GetVisualParent<System.Windows.Window>(visPar);
            if ( owner is null ) 
                owner = Application.Current.MainWindow;
            NoteEditor dlg = new NoteEditor()
            {
                Note = this.Text,
                Owner = owner               
            };
            PositionWindowOverControl(dlg , owner);
            dlg.ShowDialog ( );

            // DialogResult is nullable, so closing the dialog without accepting leaves Text
            // unchanged.
            if ( dlg.DialogResult == true )
            {
                Text = dlg.Note;
                if ( xte != null )
                {
                   xte.StartEditMode ( );
                    xte.Text = Text;
                }
            }
            this.AssociatedObject.IsChecked = false;
        }
        public  void PositionWindowOverControl ( System.Windows.Window newWindow , System.Windows.Window parentWindow )
        {
            //  Find the screen coordinates of the associated object
            if ( !( VisualTreeHelper.GetParent ( this.AssociatedObject ) is FrameworkElement parent ) )
                return;
            // The parent's top-left corner is used, not the button's own. Without a
            // FrameworkElement parent the dialog keeps its default position.
            Point screenCoords = parent.PointToScreen ( new Point ( 0 , 0 ) );

            // Adjust for DPI Scaling Factors
            PresentationSource ps = PresentationSource.FromVisual ( parentWindow );
            if ( ps is null || ps.CompositionTarget is null )
                return;
            // PointToScreen gives device pixels and this converts them to device-independent
            // units, so at 150% scaling (300,150) becomes (200,100).
            Point pt = ps.CompositionTarget.TransformFromDevice.Transform ( screenCoords );
            pt.Y -= 34;

            //  Find the screen bounds
            Rect screenBounds = PHDWinWPFHelper.GetScreenBounds ( parentWindow );
            // This only keeps the window inside the right and bottom edges. With Right 1920, Width
            // 400 and X 1700, X becomes 1520. A NaN Width fails the comparison and skips the
            // adjustment.
            if ( pt.X + newWindow.Width > screenBounds.Right )
                pt.X = screenBounds.Right - newWindow.Width;
            if ( pt.Y + newWindow.Height > screenBounds.Bottom )
                pt.Y = screenBounds.Bottom - newWindow.Height;

            //  Place the new window
            newWindow.Top = pt.Y;
            newWindow.Left = pt.X;
        }
        #endregion
    }
}
