namespace PRIVARA.Core.Interfaces
{
    /// <summary>
    /// Marks a view model; IViewModelMember uses it for its parent.
    /// </summary>
    public interface IViewModel
    {
    }
}
