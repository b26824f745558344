/*
 * Holds an upgrade version number with a file path and orders instances by major, minor, build and
 * then pre-release number, each compared as an integer.
 */
namespace PRIVARA.PhdSql.ManageDatabase
{
    public class upgradeVerNumber : System.IComparable<upgradeVerNumber>
    {
        public int majVer;
        public int minVer;
        public int bldNumber;
        public int preReleaseNumber;
        /// <summary>
        /// Not part of the ordering, so entries with equal numbers compare as 0 whatever their
        /// paths.
        /// </summary>
        public string filePath;

        public int CompareTo(upgradeVerNumber struc)
        {
            int majVal = majVer.CompareTo(struc.majVer);
            if (majVal == 0)
            {
                int minVal = minVer.CompareTo(struc.minVer);
                if (minVal == 0)
                {
                    int bldVal = bldNumber.CompareTo(struc.bldNumber);
                    if (bldVal == 0)
                    {
                        return preReleaseNumber.CompareTo(struc.preReleaseNumber);
                    }
                    return bldVal;
                }
                return minVal;
            }
            return majVal;
        }
    }
}
