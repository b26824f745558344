/*
 * Names the join kinds, int-backed, with Inner as 0 and so the default.
 */
namespace VisualQueryBuilder.Entities
{
    public enum JoinType : int
    {
        Inner,
        Full,
        Left,
        Right
    }
}
