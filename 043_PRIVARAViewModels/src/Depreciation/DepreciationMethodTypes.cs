namespace PRIVARA.ViewModels.Depreciation
{
    /// <summary>
    /// The depreciation methods the model screen treats specially, by their
    /// Model.DepreciationMethods ids.
    /// </summary>
    public enum DepreciationMethodTypes
    {
        StraightLine = 1,
        Rate = 2,
        Nonresidential = 3,
        Custom = 4
    }
}
