/*
 * Raised by RunProc when the client exits with a nonzero code; the message holds the exit code and
 * the command line with the password masked. The constructors follow the standard exception
 * pattern.
 */
using System;
using System.Runtime.Serialization;

namespace MSBuild.MKS.Tasks.Exceptions
{
    public class MksCommandException : Exception
    {
        public MksCommandException()
        {
        }

        public MksCommandException(string message) : base(message)
        {
        }

        public MksCommandException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MksCommandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
