/*
 * Extension methods on LogCl that log a message or exception together with the caller's file name,
 * member name and line number, which caller-info attributes capture. Each method writes the entry
 * through LogCl.LogMsg and, when dialog is set, also passes it to LogCl.Error. They differ in when
 * they throw afterwards. The Graph variants always throw, LogMsg throws only at Error level,
 * GuiLogError throws only when isFatal is set, and GuiLogMsg never throws. The Exception overloads
 * log ex.ExceptionInfo(true) instead of a message and wrap the original exception as the
 * InnerException of the one they throw.
 */
using System.Runtime.CompilerServices;
namespace PRIVARA.Utilities.Extensions
{
    using System;
    using System.IO;
    using Constants;
    public static class LogClExtension
    {
        /// <summary>
        /// memberName, sourceFilePath and errLine are filled in by the compiler only when the
        /// caller leaves them out; passing them explicitly replaces the captured location.
        /// </summary>
        public static void LogMsg(this LogCl logcl, LogSubsysEnum subsys, LogLevelEnum level, string msg, int errorNum = 0, int state = 0, bool dialog = false, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0)
        {
            // Example: sourceFilePath " C:\src\Form1.cs" with memberName Load gives "Form1.cs
            // Method: Load"; Trim removes the outer spaces, then GetFileName drops the folder.
            string mthd = Path.GetFileName(sourceFilePath.Trim()) + " Method: " + memberName;
            logcl.LogMsg(subsys, level, errorNum, state, mthd, errLine, msg);
            if (dialog) logcl.Error(subsys, mthd, msg, false);
            // An Error-level call throws a plain Exception carrying msg after logging, so it never
            // returns; other levels only log.
            if (level == LogLevelEnum.Error) throw new Exception(msg);
        }

        /// <summary>
        /// Here isFatal defaults to false, unlike the Exception overload, so by default this logs
        /// and returns; the level argument has no effect on throwing.
        /// </summary>
        public static void GuiLogError(this LogCl logcl, string msg, bool dialog = true, LogSubsysEnum subsys = LogSubsysEnum.GUI, LogLevelEnum level = LogLevelEnum.Error, int errorNum = 0, int state = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0, bool isFatal = false)
        {
            string mthd = Path.GetFileName(sourceFilePath.Trim()) + " Method: " + memberName;
            logcl.LogMsg(subsys, level, errorNum, state, mthd, errLine, msg);
            if (dialog) logcl.Error(subsys, mthd, msg, false);
            if (isFatal) throw new Exception(msg);
        }

        /// <summary>
        /// Defaults to Info level with no dialog, and never throws, whatever level is passed.
        /// </summary>
        public static void GuiLogMsg(this LogCl logcl, string msg, bool dialog = false, LogSubsysEnum subsys = LogSubsysEnum.GUI, LogLevelEnum level = LogLevelEnum.Info, int errorNum = 0, int state = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0)
        {
            string mthd = Path.GetFileName(sourceFilePath.Trim()) + " Method: " + memberName;
            logcl.LogMsg(subsys, level, errorNum, state, mthd, errLine, msg);
            if (dialog) logcl.Error(subsys, mthd, msg, false);
        }

        /// <summary>
        /// Here isFatal defaults to true, so by default the call throws a new Exception that names
        /// the file and method and keeps ex as its InnerException.
        /// </summary>
        public static void GuiLogError(this LogCl logcl, Exception ex, bool dialog = true, LogSubsysEnum subsys = LogSubsysEnum.GUI, LogLevelEnum level = LogLevelEnum.Error, int errorNum = 0, int state = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0, bool isFatal = true)
        {
            string mthd = Path.GetFileName(sourceFilePath.Trim()) + " Method: " + memberName;
            logcl.LogMsg(subsys, level, errorNum, state, mthd, errLine, ex.ExceptionInfo(true));
            if (dialog) logcl.Error(subsys, mthd, ex.ExceptionInfo(true), false);
            if (isFatal) throw new Exception("Error occurred in " + mthd, ex);
        }


        /// <summary>
        /// Always throws after logging, regardless of level or dialog, so code after a call to it
        /// never runs.
        /// </summary>
        public static void GraphLogError(this LogCl logcl, string msg, bool dialog = true, LogSubsysEnum subsys = LogSubsysEnum.Graphics, LogLevelEnum level = LogLevelEnum.Error, int errorNum = 0, int state = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0)
        {
            string mthd = Path.GetFileName(sourceFilePath.Trim()) + " Method: " + memberName;
            logcl.LogMsg(subsys, level, errorNum, state, mthd, errLine, msg);
            if (dialog) logcl.Error(subsys, mthd, msg, false);
            throw new Exception(msg);

        }

        /// <summary>
        /// Always throws, as the message overload does, but keeps the original exception as the
        /// InnerException of the new one.
        /// </summary>
        public static void GraphLogError(this LogCl logcl, Exception ex, bool dialog = true, LogSubsysEnum subsys = LogSubsysEnum.Graphics, LogLevelEnum level = LogLevelEnum.Error, int errorNum = 0, int state = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int errLine = 0)
        {
            string mthd = Path.GetFileName(sourceFilePath.Trim()) + " Method: " + memberName;
            logcl.LogMsg(subsys, level, errorNum, state, mthd, errLine, ex.ExceptionInfo(true));
            if (dialog) logcl.Error(subsys, mthd, ex.ExceptionInfo(true), false);
            throw new Exception("Error occurred in " + mthd, ex);
        }


    }
}
