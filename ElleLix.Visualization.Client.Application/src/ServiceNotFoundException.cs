using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// View app service could not be found.
    /// </summary>
    [Serializable]
    public sealed class ServiceNotFoundException : Exception
    {
        private readonly string serviceName;

        /// <summary>
        /// Default exception.
        /// </summary>
        public ServiceNotFoundException()
        {
        }

        /// <summary>
        /// Records the full name of the missing service type and keeps the default base message. A
        /// null type throws NullReferenceException.
        /// </summary>
        public ServiceNotFoundException(Type type)
        {
            serviceName = type.FullName;
        }

        /// <summary>
        /// Message.
        /// </summary>
        /// <param name="message">Message.</param>
        public ServiceNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Message and inner exception.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ServiceNotFoundException(string message, Exception innerException)
             : base(message, innerException)
        {
        }

        private ServiceNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            serviceName = info.GetString("ServiceName");
        }

        /// <summary>
        /// Exception message.
        /// </summary>
        public override string Message
        {
            get
            {
                // Without a service name, as after the message constructors, the plain base
                // message is returned unformatted.
                if (string.IsNullOrEmpty(serviceName))
                {
                    return base.Message;
                }

                return string.Format(CultureInfo.CurrentUICulture,
                    ApplicationResources.ServiceNotFoundGeneric_ErrorMessage,
                    serviceName,
                    base.Message);
            }
        }

        /// <summary>
        /// Adds the service name under the "ServiceName" key next to the base exception data.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ServiceName", serviceName);
        }
    }
}
