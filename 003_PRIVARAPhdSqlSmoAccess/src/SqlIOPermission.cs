/*
 * Tests whether the current process can write to a folder by creating and then deleting a probe
 * file there. The wrappers aim that test at the server's backup, data and log folders. In
 * non-local mode, any path that does not start with \\ is rejected before the disk is touched.
 */
using System;
using Microsoft.SqlServer.Management.Smo;
using System.IO;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.SmoAccess
{
    public class SqlIOPermission
    {
        private Server server;

        public SqlIOPermission(Server srv)
        {
            server = srv;
        }

        public bool hasGeneralRW(string testPath, bool isLocal=false)
        {
            return hasFileIOPermission(testPath, isLocal);
        }

        /// <summary>
        /// The data and log checks below always use non-local mode, so they pass only for UNC
        /// paths.
        /// </summary>
        public bool hasServerBackPath(bool isLocal=false)
        {
            return hasFileIOPermission(server.BackupDirectory, isLocal);
        }

        public bool hasServerDataPath()
        {
            return hasFileIOPermission(server.MasterDBPath);
        }

        public bool hasServerLogPath()
        {
            return hasFileIOPermission(server.MasterDBLogPath);
        }

        /// <summary>
        /// Returns false when the path is empty, when it is not UNC in non-local mode, when the
        /// folder is missing, or when creating testfile.txt fails. Example: D:\Bk with isLocal
        /// false returns false at once. On success the probe file is closed and deleted.
        /// </summary>
        public bool hasFileIOPermission(string dirPath, bool isLocal=false)
        {
            bool bRet = true;
            FileStream fStream = null;

            if (dirPath == null || dirPath == String.Empty)
            {
                return false;
            }

            if (!isLocal)
            {
                if (dirPath.Length < 2 || dirPath.Substring(0,2) != @"\\")
                {
                    bRet = false;
                    return bRet;
                }
            }

            if (!Directory.Exists(dirPath))
            {
                return false;
            }


            try
            {
                fStream = File.Create(dirPath + @"\" + "testfile.txt");

            }
            catch(Exception)
            {
                bRet = false;
            }

            if (bRet)
            {
                fStream.Close();
                File.Delete(dirPath + @"\" + "testfile.txt");
            }

            return bRet;
        }
    }
}
