// Stand-in for the platform's diagnostics logger: writes each message with its level (or custom
// flag name) and the identity name to System.Diagnostics.Trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Diagnostics
{
    public static class Logger
    {
        private static readonly List<string> customFlags = new List<string>();
        private static string identityName = AppDomain.CurrentDomain.FriendlyName;

        public static void LogSetIdentityName(string name) { identityName = name; }

        /// <summary>Registers a custom log flag by name and returns its id.</summary>
        public static int LogRegisterCustomFlag(string name)
        {
            lock (customFlags)
            {
                int index = customFlags.IndexOf(name);
                if (index < 0)
                {
                    customFlags.Add(name);
                    index = customFlags.Count - 1;
                }
                return index;
            }
        }

        public static void LogCustom(int flag, string message) { Write(FlagName(flag), message); }
        public static void LogCustom(int flag, Func<string> message) { Write(FlagName(flag), message()); }
        public static void LogCustom(string flag, Func<string> message) { Write(flag, message()); }

        public static void LogError(string message) { Write("Error", message); }
        public static void LogError(Func<string> message) { Write("Error", message()); }
        public static void LogError(Func<string> message, Exception ex) { Write("Error", message() + " " + ex); }

        public static void LogWarning(string message) { Write("Warning", message); }
        public static void LogWarning(Func<string> message) { Write("Warning", message()); }
        public static void LogWarning(Func<string> message, Exception ex) { Write("Warning", message() + " " + ex); }

        public static void LogInfo(string message) { Write("Info", message); }
        public static void LogInfo(Func<string> message) { Write("Info", message()); }

        public static void LogTrace(string message) { Write("Trace", message); }
        public static void LogTrace(Func<string> message) { Write("Trace", message()); }

        public static void LogEntry(Func<string> message, string method) { Write("Entry", method + ": " + message()); }
        public static void LogExit(Func<string> message, string method) { Write("Exit", method + ": " + message()); }

        public static void LogDispose(string typeName) { Write("Dispose", typeName); }

        private static string FlagName(int flag)
        {
            lock (customFlags)
            {
                return flag >= 0 && flag < customFlags.Count ? customFlags[flag] : flag.ToString();
            }
        }

        private static void Write(string level, string message)
        {
            Trace.WriteLine(identityName + " [" + level + "] " + message);
        }
    }
}
