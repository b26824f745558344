/*
 * A graph property page's contract: initialize, check, save changes, report a tab error, reload
 * products.
 */
namespace PRIVARA.Graphics
{
    public interface IGraphPropertyViewModel
    {
        void Initialize();
        GraphPropertyViewModelSaveFlag SaveChanges();
        bool CanSaveChanges();
        bool TabHasError(out string error);
        void ReloadProductList();
    }
}
