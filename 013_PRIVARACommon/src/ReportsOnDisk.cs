/*
 * Keeps a static catalogue of report executables, each with an MD5 hash of its contents, sorted by
 * file name. FillList scans a directory, skips files whose path contains "host", and adds or
 * updates entries through addFile, which keeps the list sorted. Every lookup is a binary search on
 * the name, ignoring case, so all changes to the list should go through these methods. The
 * catalogue is shared process-wide, and its entries stay until they are replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using System.IO;

namespace PRIVARA.Common
{

    /// <summary>
    /// Ordering uses only reportName, ignoring case, so two entries with the same name but
    /// different hashes count as equal in searches.
    /// </summary>
    public class rptHashCodes : IComparable<rptHashCodes>
    {
        public string reportName { get; set; }
        public string HashId { get; set; }

        public int CompareTo(rptHashCodes x)
        {
            return String.Compare(this.reportName, x.reportName, true);
        }
    }

    public static class ReportsOnDisk
    {
        private static String dirPath;
        public const string reportSubDirLabel = @"\reports";
        private const string rptExtension = @"*.exe";
        public static List<rptHashCodes> rptCodes = new List<rptHashCodes>();


        public static bool CompareId(rptHashCodes ls, rptHashCodes rs)
        {
            bool rtn = false;
            if (String.Compare(ls.HashId, rs.HashId, true) == 0)
            {
                rtn = true;
            }
            return rtn;
        }

        public static void FillList(String dPath)
        {
            dirPath = dPath;
            FillList();
        }

        public static void FillList()
        {
            // With no directory given, the folder used is the "reports" subfolder of the current
            // working directory.
            if ((dirPath == null) || (dirPath == String.Empty))
            {
                dirPath = Directory.GetCurrentDirectory() + reportSubDirLabel;
            }

            if (!DirExists())
            {
                return;
            }

            String[] reportPaths = Directory.GetFiles(dirPath, rptExtension);
            {
                foreach (string fName in reportPaths)
                {
                    // The test is case-sensitive and covers the full path, so a directory name
                    // that contains "host" excludes every file in it.
                    if (!fName.Contains("host"))
                    {
                        String hCode = GetHashId(fName);
                        String rptName = Path.GetFileName(fName);
                        addFile(hCode, rptName);
                    }
                }
            }
            // The path is cleared after the scan, so the next parameterless FillList falls back to
            // the working-directory default.
            dirPath = String.Empty;
        }
        /// <summary>
        /// Keeps rptCodes sorted. A new name goes in at the slot BinarySearch reports; for "a.exe"
        /// and "c.exe", adding "b.exe" gives ~1, which is inserted at index 1. A name already
        /// present only has its hash updated.
        /// </summary>
        public static void addFile(String hashId, String fName)
        {
            rptHashCodes hc = new rptHashCodes();
            hc.HashId = hashId;
            hc.reportName = fName;

            if (rptCodes.Count > 0)
            {
                int ix = rptCodes.BinarySearch(hc);
                if (ix < 0)
                {
                    rptCodes.Insert(~ix, hc);
                }
                else
                {
                    if ((ix >= 0) && (String.Compare(hashId, rptCodes[ix].HashId, true) != 0))
                    {
                        rptCodes[ix].HashId = hashId;
                    }
                }

            }
            else
            {
                rptCodes.Add(hc);
            }

        }

        /// <summary>
        /// Overwrites the destination file and then refreshes its hash in the list. It returns
        /// false if either step throws.
        /// </summary>
        public static bool replaceFile(String sourceFile, String destFile, String hashCode)
        {
            bool rtn = true;
            try
            {
                File.Copy(sourceFile, destFile, true);
                replaceFileInList(destFile, hashCode);
            }
            catch (Exception)
            {
                rtn = false;
            }
            return rtn;
        }

        /// <summary>
        /// This updates an entry only when the name is already listed; a name that is not listed is
        /// not added.
        /// </summary>
        public static void replaceFileInList(String fPath, String hashCode)
        {
            rptHashCodes hc = new rptHashCodes();
            hc.HashId = hashCode;
            hc.reportName = Path.GetFileName(fPath);
            int ix = rptCodes.BinarySearch(hc);
            if (ix >= 0)
            {
                rptCodes[ix] = hc;
            }
        }
        /// <summary>
        /// Produces 32 uppercase hexadecimal characters, two for each of MD5's 16 bytes.
        /// </summary>
        public static string GetHashId(String fPath)
        {
            MD5 md5 = MD5.Create();
            FileStream fs = File.Open(fPath, FileMode.Open, FileAccess.Read);

            byte[] hashValue = md5.ComputeHash(fs);
            fs.Close();

            return ByteArrayToString(hashValue);
        }

        private static string ByteArrayToString(byte[] arrInput)
        {
            StringBuilder sOutput = new StringBuilder();
            for (int i = 0; i < arrInput.Length; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }
        private static bool DirExists()
        {
            bool rtn = true;
            if ((dirPath == null) || (dirPath == String.Empty))
            {
                rtn = false;
            }
            else if (!Directory.Exists(dirPath))
            {
                rtn = false;
            }
            return rtn;
        }
        /// <summary>
        /// This checks the in-memory list, not the file system, so its answer reflects the last
        /// FillList or addFile call.
        /// </summary>
        public static bool fileOnDisk(String fPath)
        {
            rptHashCodes hc = new rptHashCodes();
            bool rtn = false;
            // This uses the name with its extension, as the list holds names with ".exe".
            hc.reportName = Path.GetFileName(fPath);
            if (rptCodes.BinarySearch(hc) >= 0)
            {
                rtn = true;
            }
            return rtn;
        }

        /// <summary>
        /// The result is true only when the name is listed and its stored hash equals hashId,
        /// ignoring case.
        /// </summary>
        public static bool currentFileOnDisk(String fPath, String hashId)
        {
            rptHashCodes hc = new rptHashCodes();
            bool rtn = false;
            hc.reportName = Path.GetFileName(fPath);
            int ix = rptCodes.BinarySearch(hc);
            if ((ix >= 0) && (String.Compare(hashId, rptCodes[ix].HashId, true) == 0))
            {
                rtn = true;
            }
            return rtn;
        }
    }

}
