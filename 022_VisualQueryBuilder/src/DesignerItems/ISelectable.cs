/*
 * Exposes a read-write IsSelected flag for items that can be selected.
 */
namespace VisualQueryBuilder.DesignerItems
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
