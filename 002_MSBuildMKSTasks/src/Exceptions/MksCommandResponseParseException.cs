/*
 * Raised when a client reply cannot be turned into a result. RunProc wraps any exception from a
 * parsing handler in it, and GetChangePackageId throws it when no resultant ID is found.
 */
using System;
using System.Runtime.Serialization;

namespace MSBuild.MKS.Tasks.Exceptions
{
    public class MksCommandResponseParseException : Exception
    {
        public MksCommandResponseParseException()
        {
        }

        public MksCommandResponseParseException(string message) : base(message)
        {
        }

        public MksCommandResponseParseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MksCommandResponseParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
