/*
 * Selects a project or scenario properties grid, valued 0 and 1.
 */
namespace PRIVARA.ViewModels.ViewModels
{
    public enum PropertiesGridType
    {
        Project = 0,
        Scenario = 1
    }
}
