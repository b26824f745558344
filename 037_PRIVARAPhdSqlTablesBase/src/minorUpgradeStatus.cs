/*
 * Reads the database version from dbo.PhdVersion as "major_minor_build" and deletes the matching
 * cache folders under the local application data Phd folder. readVersionNumber creates and
 * destroys a named data access instance, "upMinor", on each call. DeleteSchemaCache recursively
 * deletes each subfolder whose lowercased path contains "transfercached_" followed by that
 * version.
 */
using System;
using System.Data;
using System.IO;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class minorUpgradeStatus
    {
        private PhdSqlConnStrCl connStr;

        public minorUpgradeStatus(PhdSqlConnStrCl connStr)
        {
            this.connStr = connStr;
        }

        public void DeleteSchemaCache()
        {
            string cachePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Phd";
            // Directory.GetDirectories throws if the Phd folder does not exist.
            string[] cacheDirectories = Directory.GetDirectories(cachePath);

            string versionNumber = readVersionNumber();
            for (int ix = 0; ix < cacheDirectories.Length; ix++)
            {
                // Example: version 5_2_110 matches a folder named TransferCached_5_2_110. If the
                // version read fails, the empty string makes every "transfercached_" folder match.
                if (cacheDirectories[ix].ToLower().Contains("transfercached_" + versionNumber))
                {
                    Directory.Delete(cacheDirectories[ix], true);
                }
            }
        }

        public string readVersionNumber()
        {
            string retVal = String.Empty;
            var ado = phdSqlDalCl.CreatePhdSqlDal("upMinor", connStr);

            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = @"select pv.MajorVer, pv.MinorVer, pv.BuildNumber
        from dbo.PhdVersion pv;";
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                // Only the first row is used; no rows or any error leaves an empty string.
                if (ado.Read())
                {
                    retVal = ado.GetString(0).Trim() + "_";
                    retVal = retVal + ado.GetString(1).Trim() + "_";
                    retVal = retVal + ado.GetString(2).Trim();
                }
            }
            catch (Exception)
            {
                retVal = "";
            }
            finally
            {
                ado.closeConnection();
                phdSqlDalCl.DestroyPhdSqlDal("upMinor");
            }
            return retVal;
        }
    }
}
