/*
 * Exception that PackageMain treats as a help request: its message is printed and the process
 * exits with code 0.
 */
using System;
using System.Runtime.Serialization;

namespace Packager
{
    public class ShowHelpException : Exception
    {
        public ShowHelpException(string message) : base(message) {}

        protected ShowHelpException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
