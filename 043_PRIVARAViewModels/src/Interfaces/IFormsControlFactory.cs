/*
 * Creates a forms control with a given default height and width.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IFormsControlFactory
    {
        IFormsControl GetControl(double defaultHeight, double defaultWidth);
    }
}
