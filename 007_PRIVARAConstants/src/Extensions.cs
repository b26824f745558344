/*
 * Extension methods that turn an exception's stack trace into readable text. ExceptionInfo builds
 * a StackTrace with file information and walks its frames from the last one back to frame 0. It
 * writes one line per frame, naming the method and its parameters, the assembly location when no
 * source file is known, and the line number. Inner exceptions are added through a recursive call.
 * The smaller helpers each read frame 0 of the trace to get its line number, file name or method
 * name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PRIVARA.Constants
{
    public static class Extensions
    {
        /// <summary>
        /// There can be many flavors of exception that we need to handle.
        /// This will identify the most interesting pieces
        /// </summary>
        /// <param name="e">exception</param>
        /// <returns>a string that details method -> method -> method for all exceptions</returns>
        public static string ExceptionInfo(this Exception e, bool includeError = true)
        {
            var message = string.Empty; // make it an empty string versus a null

            var stack = new StackTrace(e, true).GetFrames(); // Get the details by line for the original exception
            // With no frames (null here, or an empty array that skips the loop), the result is an
            // empty string.
            if (stack == null) return string.Empty;

            // loop backwards through the stack to isolate the most recent entries.
            for (var i = stack.Length-1; i >= 0; i--)
            {
                var frame = stack[i];
                var fileName = frame.GetFileName();
                var lineNumber = frame.GetFileLineNumber();
                if (!string.IsNullOrEmpty(message)) message += Environment.NewLine;

                var method = frame.GetMethod();
                var className = string.Empty;
                var type = method.DeclaringType;
                string parameters = string.Empty;

                if (type != null)
                {
                    if (method.DeclaringType != null) className = method.DeclaringType.FullName;
                    // Produces "(" plus each parameter's type and name, giving e.g.
                    // "(System.String name)" once the closing ")" is appended.
                    parameters = method.GetParameters().Aggregate("(", (current, p) => current + ((p.ParameterType?.ToString() ?? "") + " " + p.Name));
                    parameters += ")";
                }

                var assemblyName = string.Empty;
                var path = string.Empty;
                // The assembly's file name and full path are looked up only when the frame has no
                // source file name, as happens when no symbol file is available.
                if (string.IsNullOrEmpty(fileName) && type != null)
                {
                    var assem = System.Reflection.Assembly.GetAssembly(type);
                    assemblyName = Path.GetFileName(assem.Location);
                    path = Path.GetFullPath(assem.Location);
                }
                if (method.DeclaringType != null) className = method.DeclaringType.FullName;
                fileName = Path.GetFileName(fileName);
                // The first line written begins "Exception caught in" and later ones begin "Was
                // thrown by". Frame 0, where the exception was thrown, begins "Which originated
                // at".
                message += (!string.IsNullOrEmpty(message) ? (i == 0 ? "\tWhich originated at " : "\tWas thrown by ")            :
                                                             "Exception caught in ") +
                          (!string.IsNullOrEmpty(className) ? className + "."                                                     :
                                                              string.Empty) + method.Name + (string.IsNullOrEmpty(parameters) ? "()"   :
                                                                                                                                 parameters) + // if we have anything show it
                          (!string.IsNullOrEmpty(assemblyName) ? " In assembly " + assemblyName : string.Empty) +
                          (!string.IsNullOrEmpty(path) ? " Located at " + path                     : string.Empty) +
                          (!string.IsNullOrEmpty(fileName) ? " In file: " + fileName                : string.Empty) +
                          (lineNumber > 0 ? string.Format(" at Line: {0} ", lineNumber)           : string.Empty) +
                          (includeError ? Environment.NewLine + "\t=> " + e.Message              : string.Empty);

                if (e.InnerException != null)
                {
                    message += " Inner Exception => " + e.InnerException.Message;
                    // Passing false keeps the inner trace from repeating the message that was
                    // appended just before it.
                    var subMessage = ExceptionInfo(e.InnerException, false);
                    if (!string.IsNullOrEmpty(subMessage)) message += Environment.NewLine + subMessage;
                }

                // Clearing the flag limits the exception's own message to the first line written.
                includeError = false;
            }

            return message;
        }

        public static int LineNumber(this Exception exception)
        {
            var st = new StackTrace(exception, true);
            // Frame 0 is where the exception was thrown. The line number is 0 when no symbol
            // information is available.
            var frame = st.GetFrame(0);

            return frame.GetFileLineNumber();
        }

        public static string FullMethodName(this Exception exception)
        {
            var st = new StackTrace(exception, true);
            var frame = st.GetFrame(0);
            var fileName = frame.GetFileName();
            var method = frame.GetMethod();
            // Joins the source file path, not the class name, with the method name, e.g.
            // "...Foo.cs.Run". Without symbols the file part is empty.
            return fileName + "." + method.Name;
        }

        /// <summary>
        /// Return the actual file name where the exception occured
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string FileName(this Exception exception)
        {
            var st = new StackTrace(exception, true);
            var frame = st.GetFrame(0);
            return frame.GetFileName();
        }

        public static string MethodName(this Exception exception)
        {
            var st = new StackTrace(exception, true);
            var frame = st.GetFrame(0);
            return frame.GetMethod().Name;
        }
    }
}
