using System;
using System.Runtime.CompilerServices;
using PRIVARA.Constants;

namespace PRIVARA.Utilities.Extensions
{
    public static class ExceptionLogExtension
    {
        /// <summary>
        /// Logs the exception to the given log (the application log when none is given) the way
        /// LogCl.GuiLogError does, then throws it, wrapped, unless reThrow is false.
        /// </summary>
        public static void GuiLogError(this Exception ex, LogCl logcl = null, bool dialog = true, bool reThrow = true, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0)
        {
            (logcl ?? LogCl.Instance).GuiLogError(ex, dialog, memberName: memberName, sourceFilePath: sourceFilePath, errLine: errLine, isFatal: reThrow);
        }
    }
}
