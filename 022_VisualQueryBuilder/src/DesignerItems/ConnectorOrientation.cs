/*
 * Gives the side a connector faces; None, value 0, is the default.
 */
namespace VisualQueryBuilder.DesignerItems
{
    public enum ConnectorOrientation
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
