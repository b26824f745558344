namespace PRIVARA.Controls
{
    /// <summary>
    /// Data context of the investment landscape editor; the editor tells its own context apart by
    /// this type.
    /// </summary>
    public class InvestmentLandscapeEditorViewModel
    {
    }
}
