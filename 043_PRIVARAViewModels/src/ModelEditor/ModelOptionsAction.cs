/*
 * Three actions, Percent, Add and Multiply, with explicit values 0 to 2.
 */
namespace PRIVARA.ViewModels.ModelEditor
{
    public enum ModelOptionsAction
    {
        Percent = 0,
        Add = 1,
        Multiply = 2,
    }
}
