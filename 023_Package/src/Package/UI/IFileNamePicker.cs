/*
 * Returns a chosen file name given the current one; WindowModel stores the result through setters
 * that turn blank into null.
 */
namespace Package.UI
{
    public interface IFileNamePicker
    {
        string PickFileName(string previousFileName);
    }
}
