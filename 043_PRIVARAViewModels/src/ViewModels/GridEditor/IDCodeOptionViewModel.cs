/*
 * Pairs a base column id with a label whose display form shows underscores as spaces.
 */
namespace PRIVARA.ViewModels.ViewModels.GridEditor
{
    public class IDCodeOptionViewModel
    {
        public int    BaseColumnId { get; set; }
        public string Label        { get; set; }
        public string DisplayLabel => Label.Replace("_", " ");
    }
}
