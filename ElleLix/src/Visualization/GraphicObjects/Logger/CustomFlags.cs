/*
 * Registers three custom log flags by name with the library logger, and forwards this package's
 * log calls to it unchanged. The registered ids are held in static readonly fields and are set
 * before CustomFlags is first used. They are the values LogCustom expects as its flag argument.
 */
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicObjects
{
    /// <summary>
    /// The package's logger: its custom flags, and the log calls handed on to ElleLix.Diagnostics.Logger.
    /// </summary>
    internal static class Logger
    {
    internal static class CustomFlags
    {
        internal static readonly int ObjectWizard = Diagnostics.Logger.LogRegisterCustomFlag("ObjectWizard");
        internal static readonly int Conversion = Diagnostics.Logger.LogRegisterCustomFlag("Conversion");
        internal static readonly int ViewAppReference = Diagnostics.Logger.LogRegisterCustomFlag( "ResolveViewAppReference" );
    }

        /// <summary>
        /// Inside this namespace a bare Logger means this class, so each forwarder names
        /// Diagnostics.Logger to reach the library logger rather than calling itself.
        /// </summary>
        internal static void LogCustom(int flag, string message) { Diagnostics.Logger.LogCustom(flag, message); }
        internal static void LogError(string message) { Diagnostics.Logger.LogError(message); }
        internal static void LogWarning(string message) { Diagnostics.Logger.LogWarning(message); }
        internal static void LogTrace(string message) { Diagnostics.Logger.LogTrace(message); }
        internal static void LogSetIdentityName(string name) { Diagnostics.Logger.LogSetIdentityName(name); }
    }
} // namespace ElleLix.Visualization.GraphicObjects
