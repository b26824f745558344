using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace PRIVARA.Common.Zip
{
    /// <summary>
    /// Packs a folder into one zip file and unpacks zip files into a folder
    /// (report packages, transfer files, upgrade scripts).
    /// </summary>
    public class PhdZipFiles
    {
        /// <summary>
        /// Writes every file under sourceDir into targetDir\fileName + extension, replacing an
        /// older file of that name; the archive itself is never packed into itself.
        /// </summary>
        public void ZipDirectory(string targetDir, string sourceDir, string fileName, string extension)
        {
            string zipPath = Path.Combine(targetDir, fileName + extension);
            string fullZip = Path.GetFullPath(zipPath);
            string[] files = Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories)
                .Where(f => !string.Equals(Path.GetFullPath(f), fullZip, StringComparison.OrdinalIgnoreCase)).ToArray();
            if (File.Exists(zipPath))
                File.Delete(zipPath);
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                string root = Path.GetFullPath(sourceDir);
                foreach (string f in files)
                {
                    string entry = Path.GetFullPath(f).Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    zip.CreateEntryFromFile(f, entry.Replace('\\', '/'));
                }
            }
        }

        /// <summary>
        /// Unpacks zipFile (a name within targetDir, or a full path) into targetDir.
        /// </summary>
        public void UnZipFiles(string targetDir, string zipFile, bool overwrite)
        {
            Extract(Path.Combine(targetDir, zipFile), targetDir, "", overwrite);
        }

        /// <summary>
        /// Unpacks every zip file in sourceDir matching searchPattern ("" for all) into targetDir.
        /// </summary>
        public void UnZipDirectory(string sourceDir, string targetDir, string searchPattern)
        {
            string pattern = string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern;
            foreach (string f in Directory.GetFiles(sourceDir, pattern))
                Extract(f, targetDir, "", true);
        }

        /// <summary>
        /// Unpacks zipFile (a name within sourceDir, or a full path) into targetDir, keeping only
        /// entries that match searchPattern ("" for all).
        /// </summary>
        public void UnZipFileToDirectory(string sourceDir, string targetDir, string zipFile, string searchPattern)
        {
            Extract(Path.Combine(sourceDir, zipFile), targetDir, searchPattern, true);
        }

        static void Extract(string zipPath, string targetDir, string searchPattern, bool overwrite)
        {
            Directory.CreateDirectory(targetDir);
            string root = Path.GetFullPath(targetDir);
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.Name.Length == 0)
                        continue;
                    if (!string.IsNullOrEmpty(searchPattern) && !Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(e.Name, searchPattern, Microsoft.VisualBasic.CompareMethod.Text))
                        continue;
                    string dest = Path.GetFullPath(Path.Combine(root, e.FullName));
                    if (!overwrite && File.Exists(dest))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    e.ExtractToFile(dest, true);
                }
            }
        }
    }
}
