using PRIVARA.Core.Interfaces;

namespace PRIVARA.ViewModels.MergeWizard
{
    /// <summary>
    /// Holds the merge implementation the main window assigns before it opens the merge wizard.
    /// </summary>
    public static class IMergeMgr
    {
        public static IMerge iMerge { get; set; }
    }
}
