/*
 * A view model that knows its parent: the parent is assigned through SetParent and read back
 * through Parent.
 */
using Caliburn.Micro;
using System.ComponentModel;

namespace PRIVARA.Core.Interfaces
{
    public interface IViewModelMember : IViewModel, INotifyPropertyChangedEx, INotifyPropertyChanged
    {
        void SetParent(IViewModel parent);

        IViewModel Parent { get; }
    }
}
