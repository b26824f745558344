/*
 * Extends ListBox with a tunnelling routed event registered as "ContractNote" and exposed as
 * PreviewContractNote. Handlers attach through the CLR wrapper. The private helper raises the
 * event from this list box, so it travels down from the root toward it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace PRIVARA.Controls
{
    public class NotesListBox : ListBox
    {

        /// <summary>
        /// Tunnel routing means ancestors see the event before this control does.
        /// </summary>
        public static readonly RoutedEvent PreviewContractNoteEvent = System.Windows.EventManager.RegisterRoutedEvent("ContractNote", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(NotesListBox));
        
       
        public event RoutedEventHandler PreviewContractNote
        {
            add { AddHandler(PreviewContractNoteEvent, value); }
            remove { RemoveHandler(PreviewContractNoteEvent, value); }
        }

        void RaiseContractNoteEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(NotesListBox.PreviewContractNoteEvent);
            RaiseEvent(newEventArgs);
        }

    }
}
