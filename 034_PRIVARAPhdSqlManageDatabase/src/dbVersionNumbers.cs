/*
 * Holds one database's version, parsed from a dotted or underscore-separated string into numbers,
 * along with its name, path, recovery model and backup and upgrade flags. Setting VersionStr runs
 * the parse. ToString and CompareTo then use only the parsed numbers, so sorting follows numeric
 * order, not text order.
 */
using System;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;
using System.Data.SqlTypes;

namespace PRIVARA.PhdSql.ManageDatabase
{
    public class dbVersionNumbers: IComparable<dbVersionNumbers>
    {
        private string versionStr;
        public string dbName { get; set; }
        public string VersionStr
        {
            get { return versionStr; }
            set
            {
                this.versionStr = value;
                // Every assignment reparses and overwrites the numeric fields. A string with fewer
                // than three parts, or a non-numeric part, makes the conversion throw.
                fromString();
            }
        }

        public int majorVersion { get; set; }
        public int minorVersion { get; set; }
        public int buildNumber { get; set; }
        public int preReleaseNumber { get; set; }
        public bool backupPassed { get; set; }
        public bool backupRequired { get; set; }
        public bool upgradePassed { get; set; }
        public string filePath { get; set; }
        public string originalVersion { get; set; }
        private void fromString()
        {
            string[] temp;
            // Any underscore needs four parts: "1_2_3_4" gives 1, 2, 3 and pre-release 4. "1.2.3"
            // leaves pre-release as it was.
            if (versionStr.IndexOf('_') < 0)
            {
                temp=versionStr.Split('.');
            }
            else
            {
                temp=versionStr.Split('_');
                this.preReleaseNumber = Convert.ToInt32(temp[3]);
            }
            this.majorVersion = Convert.ToInt32(temp[0]);
            this.minorVersion = Convert.ToInt32(temp[1]);
            this.buildNumber = Convert.ToInt32(temp[2]);
        }
        // database recovery models
        public recoveryModelEnum recoveryModel { get; set; }

        public override string ToString()
        {
            // Pre-release is dropped, so "1.2.3" and "1_2_3_4" both print "1_2_3".
            return this.majorVersion.ToString()+"_"+this.minorVersion.ToString()+"_"+this.buildNumber.ToString();
        }

        #region IComparable<dbVersionNumbers> Members

        /// <summary>
        /// Pre-release is ignored, so 1_2_3_4 equals 1_2_3_9.
        /// </summary>
        public int CompareTo(dbVersionNumbers struc)
        {
            int compareResult=this.majorVersion.CompareTo(struc.majorVersion);
            if (compareResult == 0)
            {
                compareResult = this.minorVersion.CompareTo(struc.minorVersion);
                if (compareResult == 0)
                {
                    compareResult = this.buildNumber.CompareTo(struc.buildNumber);
                }
            }
            return compareResult;
        }

        #endregion
    }
}
