/*
 * Holds two public integer ids; the one-argument constructor leaves id2 at zero.
 */
namespace PRIVARA.Merge
{
    public class PairClass
    {
        public int id1;
        public int id2;

        public PairClass()
        {
            id1 = 0;
            id2 = 0;
        }

        public PairClass(int inid, int inid2 = 0)
        {
            id1 = inid;
            id2 = inid2;

        }

    }
}
