/*
 * Holds a single const string; callers compile its value into themselves, so they must be rebuilt
 * after it changes.
 */
namespace PRIVARA.Common.Events
{
  public static class GlobalEditorEvents
  {
    public const string GlobalEditComplete = "GlobalEditorComplete";
  }
}
