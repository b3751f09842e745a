/*
 * Exception type with the four standard constructors (empty, message, message plus inner
 * exception, and the protected serialization constructor), each forwarding its arguments unchanged
 * to Exception and adding no fields.
 */
using System;
using System.Runtime.Serialization;

namespace ElleLix.Visualization.Client.Application
{
    [Serializable]
    public class AppSettingsSerializationException : Exception
    {
        public AppSettingsSerializationException() : base()
        {
        }

        public AppSettingsSerializationException(string message) : base(message)
        {
        }

        public AppSettingsSerializationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected AppSettingsSerializationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
