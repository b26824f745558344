/*
 * Lists the arrow symbols for designer items: None, Arrow or Diamond.
 */
namespace VisualQueryBuilder.DesignerItems
{
    public enum ArrowSymbol
    {
        None,
        Arrow,
        Diamond
    }
}
