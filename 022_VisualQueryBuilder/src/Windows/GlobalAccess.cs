/*
 * Exposes one static field through which code can reach a query builder control.
 */
namespace VisualQueryBuilder.Windows
{
    public class GlobalAccess
    {
        public static UcVisualQueryBuilder MainUserInterface;
    }
}
