/*
 * Raised after RunProc kills a client process that has not exited within its timeout; the message
 * names the command with any password masked.
 */
using System;
using System.Runtime.Serialization;

namespace MSBuild.MKS.Tasks.Exceptions
{
    public class TaskTimeoutException : Exception
    {
        public TaskTimeoutException()
        {
        }

        public TaskTimeoutException(string message) : base(message)
        {
        }

        public TaskTimeoutException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected TaskTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
