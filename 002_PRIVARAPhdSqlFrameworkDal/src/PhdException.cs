/*
 * Defines the data layer's exception type, built either from a plain message or by wrapping
 * another exception. It carries settable diagnostics for subsystem, state, resource, line number
 * and procedure name.
 */
using System;

namespace PRIVARA.PhdSql.Framework.Dal
{
    using PRIVARA.Constants;

    public class PhdDbException : System.Exception
    {
        public PhdDbException(string message) : base(message) { }

        /// <summary>
        /// Rethrows another error under this type, keeping its message and the error itself as
        /// the inner exception.
        /// </summary>
        public PhdDbException(System.Exception inner) : base(inner.Message, inner) { }

        public LogSubsysEnum SystemId { get; set; }
        public int State { get; set; }
        public string ResourceId { get; set; }
        public int LineNumber { get; set; }
        public string ProcedureName { get; set; }

        private void toTrace()
        {
        }

        /// <summary>
        /// Assigns all five diagnostic properties in one call; the public setters allow the same
        /// values to be set one at a time.
        /// </summary>
        private void setProperties(LogSubsysEnum systemId, int state, int lineNumber, string procName, string resourceId)
        {
            SystemId = systemId;
            State = state;
            LineNumber = lineNumber;
            ProcedureName = procName;
            ResourceId = resourceId;
        }
    }
}
