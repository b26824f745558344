using PRIVARA.PhdSql.Tables.Rpt;

namespace PRIVARA.ViewModels.Reports
{
    /// <summary>
    /// A report definition as a leaf of the definitions tree, under its category node.
    /// </summary>
    public class ReportDefinitionViewModel : StringHierarchyViewModel
    {
        public ReportDefinitionViewModel(ReportNamesStruc definition)
        {
            Definition = definition;
            Text = definition.Label ?? string.Empty;
        }

        public ReportNamesStruc Definition { get; }

        public int ReportNamesId => Definition.ReportNamesId;
    }
}
