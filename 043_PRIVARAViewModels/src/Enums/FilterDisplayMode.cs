namespace PRIVARA.ViewModels.Enums
{
    /// <summary>
    /// Which items a filtered list shows: all, the pinned (public) ones or the keyed (private)
    /// ones.
    /// </summary>
    public enum FilterDisplayMode
    {
        All = 1,
        Pin = 2,
        Key = 3
    }
}
