/*
 * Opens a finished report file in the program the system associates with its extension. startView
 * first calls the Windows shell function AssocQueryString, through the P/Invoke declaration and
 * its two-call wrapper, to get the document type name for the extension. Only when it finds one
 * does it start a process whose file name is the report path. The two enums carry the flag and
 * string-kind values passed to that function.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIVARA.ReportUtility
{
  [Flags]
  public enum AssocF : uint
  {
    None = 0,
    Init_NoRemapCLSID = 0x1,
    Init_ByExeName = 0x2,
    Open_ByExeName = 0x2,
    Init_DefaultToStar = 0x4,
    Init_DefaultToFolder = 0x8,
    NoUserSettings = 0x10,
    NoTruncate = 0x20,
    Verify = 0x40,
    RemapRunDll = 0x80,
    NoFixUps = 0x100,
    IgnoreBaseClass = 0x200,
    Init_IgnoreUnknown = 0x400,
    Init_FixedProgId = 0x800,
    IsProtocol = 0x1000,
    InitForFile = 0x2000
  }

  public enum AssocStr
  {
    Command = 1,
    Executable,
    FriendlyDocName,
    FriendlyAppName,
    NoOpen,
    ShellNewValue,
    DDECommand,
    DDEIfExec,
    DDEApplication,
    DDETopic,
    InfoTip,
    QuickTip,
    TileInfo,
    ContentType,
    DefaultIcon,
    ShellExtension,
    DropTarget,
    DelegateExecute,
    SupportedUriProtocols,
    Max,
  }

  public class PhdReportViewer
  {
    string            reportPath;
    string            rptExt;

    [System.Runtime.InteropServices.DllImport("Shlwapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [System.Runtime.InteropServices.Out] System.Text.StringBuilder pszOut, ref uint pcchOut);

    public PhdReportViewer(string rptPath)
    {
      this.reportPath = rptPath;
      this.rptExt = Path.GetExtension(rptPath);
    }

    /// <summary>
    /// Returns 1 for a null or empty path, 2 when the extension has no association, and 0 once the
    /// process is started; start failures are rethrown wrapped.
    /// </summary>
    public int startView()
    {
      int               res = 0;
      string            readProgram;

      if (this.reportPath == null || this.reportPath == string.Empty)
        return 1;

      try
      {
        readProgram = PhdReportViewer.AssocQueryString(AssocStr.FriendlyDocName, rptExt);
      }
      catch (InvalidOperationException)
      {
        return 2;
      }
      if(readProgram == string.Empty)
      {
        return 2;
      }

      var p = new Process();
      try
      {
        p.StartInfo.FileName = this.reportPath;
        p.Start();
          
      }
      catch(Exception ex)
      {
        throw new Exception("no good", ex);
      }
      return res;
    }

  
    public static string AssocQueryString(AssocStr association, string extension)
    {
      uint length = 0;
      // The first call passes no buffer and gets the required length, counting the terminating
      // null, through length; it must return 1 (S_FALSE) for that case, and the filled call must
      // return 0 (S_OK).
      uint ret = AssocQueryString(AssocF.None, AssocStr.FriendlyDocName, extension, null, null, ref length);
      if (ret != 1)
      {
        throw new InvalidOperationException("Could not determine associated string");
      }

      var sb = new StringBuilder((int)length);
      ret = AssocQueryString(AssocF.None, AssocStr.FriendlyDocName, extension, null, sb, ref length);
      if (ret != 0)
      {
        throw new InvalidOperationException("Could not determine associated string");
      }

      return sb.ToString();
    }
  }
}
