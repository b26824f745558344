/*
 * Holds a single const string; callers embed its value when compiled, so they must be rebuilt
 * after it changes.
 */
namespace PRIVARA.Common 
{
  public static class dbMgrLabels
  {
    public const string WaitHandleLabel = "BackupRestoreNaae";
  }
}
