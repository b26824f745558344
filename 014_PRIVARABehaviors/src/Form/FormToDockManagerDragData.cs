/*
 * Carries a dragged form's model together with the drag event args of its drop.
 */
using Infragistics.DragDrop;

namespace PRIVARA.Behaviors.Form
{
    public class FormToDockManagerDragData
    {

        public object  Form
        {
            get;
            set;
        }

        public DragDropEventArgs DropEvent
        {
            get;
            set;
        }
    }
}
