/*
 * Holds a mutable pair of double coordinates, copied by value on assignment.
 */
namespace PRIVARA.Graphics
{
    public struct SchedSegPoint
    {
        public double x;
        public double y;

        public SchedSegPoint(double _x, double _y)
        {
            x = _x;
            y = _y;
        }
    }
}
