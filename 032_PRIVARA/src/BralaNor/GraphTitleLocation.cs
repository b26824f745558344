/*
 * Lists the four corners where a graph title can be placed, numbered from zero.
 */
namespace BralaNor
{
    public enum GraphTitleLocation
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3,
    }
}
