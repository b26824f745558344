using System.Diagnostics;

namespace PRIVARA.PhdSql.SmoAccess
{
    /// <summary>
    /// Makes the named trace sources; the program's configuration sets their switches and
    /// listeners.
    /// </summary>
    public static class TraceSourcesCl
    {
        public static TraceSource MakeTraceSource(string name)
        {
            return new TraceSource(name);
        }
    }
}
