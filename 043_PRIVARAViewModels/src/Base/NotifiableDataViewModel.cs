using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Base of the small data items that screens bind to and that only notify their changes.
    /// </summary>
    public abstract class NotifiableDataViewModel : NotifyPropertyChangedBase
    {
    }
}
