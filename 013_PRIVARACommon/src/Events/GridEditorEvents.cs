/*
 * Holds a single const string event name, which callers embed at compile time.
 */
namespace PRIVARA.Common.Events
{
  public static class GridEditorEvents
  {
    public const string GridEditComplete = "GridEditComplete";
  }
}
