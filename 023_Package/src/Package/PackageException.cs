/*
 * Exception type for package validation and deployment failures; only subclasses can attach an
 * inner exception, because that constructor is protected.
 */
using System;
using System.Runtime.Serialization;

namespace Package
{
    public class PackageException : ApplicationException
    {
        public PackageException(string message) : base(message) {}
        protected PackageException(string message, Exception innerException) : base(message, innerException) {}
        protected PackageException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
