/*
 * Reports a screen profile or profile collection document that fails schema validation while
 * loading; each constructor passes its arguments on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ElleLix.Visualization.Client.Application.Model
{
    [Serializable]
    public class ScreenProfilesSerializationException : Exception
    {
        public ScreenProfilesSerializationException()
        {
        }

        public ScreenProfilesSerializationException(string message)
            : base(message)
        {
        }

        public ScreenProfilesSerializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when the exception is rebuilt from serialized data, matching the Serializable
        /// attribute.
        /// </summary>
        protected ScreenProfilesSerializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
