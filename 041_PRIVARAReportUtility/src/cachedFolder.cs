/*
 * Builds and removes uniquely named cache folders under the user's application data folder.
 */
using System;
using System.IO;

namespace PRIVARA.ReportUtility
{
  public static class cachedFolder
  {
    public const string cachedReportSourceFolder = @"cachedReportSourceFolder";

    public static string GetNextFolder()
    {
      var localApplicationDataFolderRoot = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      // A new Guid is appended after the prefix, giving a fresh name on each call; the folder
      // itself is not created here.
      var subDir = cachedReportSourceFolder + Guid.NewGuid().ToString();

      return Path.Combine(localApplicationDataFolderRoot, subDir);
    }

    public static bool removeCachedFolder(string dirpath)
    {
      var stat = true;

      if(Directory.Exists(dirpath))
      {
        Directory.Delete(dirpath, true);

        if (Directory.Exists(dirpath))
          stat = false;
      }

      return stat;
    }
  }
}
