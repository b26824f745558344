using PRIVARA.Core.Interfaces;

namespace PRIVARA.Core
{
    /// <summary>
    /// A notifying object that belongs to a parent view model.
    /// </summary>
    public abstract class ViewModelMember : NotifyPropertyChangedBase, IViewModelMember
    {
        public IViewModel Parent { get; private set; }

        public void SetParent(IViewModel parent)
        {
            Parent = parent;
        }

    }
}
