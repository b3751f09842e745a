/*
 * Exception type with the four standard constructors (none, message, message with inner exception,
 * and the protected serialization constructor), each passing its arguments straight to Exception
 * with no added state.
 */
using System;
using System.Runtime.Serialization;

namespace ElleLix.Visualization.Client.Application
{
    [Serializable]
    public class AppLoadException : Exception
    {
        public AppLoadException()
            : base()
        {
        }

        public AppLoadException(string message)
            : base(message)
        {
        }

        public AppLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AppLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
