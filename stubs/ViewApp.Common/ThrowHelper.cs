// Stand-in for the client common library's ThrowHelper: argument guards that throw the standard
// argument exceptions, taking the argument first and its name second.
using System;

namespace ElleLix.Visualization.Client.Common
{
    public static class ThrowHelper
    {
        public static void ThrowIfArgumentNull<T>(T argument, string argumentName) where T : class
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ThrowIfArgumentNullOrEmpty(string argument, string argumentName)
        {
            ThrowIfArgumentNull(argument, argumentName);
            if (argument.Length == 0)
            {
                throw new ArgumentException("Value cannot be empty.", argumentName);
            }
        }

        public static void ThrowIfArgumentNullOrWhiteSpace(string argument, string argumentName)
        {
            ThrowIfArgumentNull(argument, argumentName);
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException("Value cannot be empty or white space.", argumentName);
            }
        }

        /// <summary>Throws when a service the caller resolved is not available.</summary>
        public static void ThrowIfServiceIsNull<T>(T service) where T : class
        {
            if (service == null)
            {
                throw new InvalidOperationException("The service " + typeof(T).Name + " is not available.");
            }
        }
    }
}
