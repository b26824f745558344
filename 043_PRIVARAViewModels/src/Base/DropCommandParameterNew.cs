using PRIVARA.Core;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// What a drop behaviour hands to a view model's drop command: the dragged data, the object
    /// dropped on, an extra argument of the behaviour and where on the target it fell.
    /// </summary>
    public class DropCommandParameterNew
    {
        public object Data { get; set; }

        public object TargetObject { get; set; }

        public object Arguments { get; set; }

        public DropLocation Location { get; set; }
    }
}
