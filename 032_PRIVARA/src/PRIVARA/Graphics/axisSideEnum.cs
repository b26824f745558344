/*
 * leftAxis and nearAxis share 1, and rightAxis and farAxis share 2, so ToString may return either
 * alias.
 */
namespace PRIVARA.Graphics
{
    public enum axisSideEnum
    {
        leftAxis = 1,
        nearAxis = 1,
        rightAxis = 2,
        farAxis = 2,
    }
}
