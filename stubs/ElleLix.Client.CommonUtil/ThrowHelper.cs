// Stand-in for the client utility library's ThrowHelper: argument guards, argument first and its
// name second.
using System;

namespace ElleLix.Client.CommonUtil
{
    public static class ThrowHelper
    {
        public static void ThrowIfArgumentNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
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
    }
}
