using ElleLix.Configuration;
using ElleLix.Diagnostics;
using System;

namespace ElleLix.ASBConfigServiceWrapper
{
    /// <summary>
    /// Contains methods to help with galaxy related information.
    /// </summary>
    public static class GalaxyHelper
    {
        /// <summary>
        ///  Determines if a galaxy is a ModernApp Galaxy or not.
        /// </summary>
        /// <param name="galaxyname">galaxy name</param>
        /// <returns>True/False</returns>
        public static bool IsModernApp(string galaxyname)
        {
            bool isModernApp = false;
            // Up-cast the char to an int so we can do the subtraction
            // needed to convert LToP.
            int guidFirstCharCode = Convert.ToInt32(galaxyname[0]) - 20;
            // Convert the int back to a char where it is now the first letter
            // of the galaxyname if it is a ModernApp to modify the name back to
            // to the actual GUID before checking if the guid is valid.
            // Send in the information if it is not a valid guid we know it's not a ModernApp. 
            char c = Convert.ToChar(guidFirstCharCode);
            string renameTo = galaxyname.Substring(1);
            renameTo = renameTo.Insert(0, c.ToString());

            if (Guid.TryParse(renameTo, out var g))
            {
                isModernApp = true;
                Logger.LogCustom(CustomLogs.GalaxyHelper, $"This galaxy {galaxyname} is a ModernApp InTouch galaxy.");
            }
            else
            {
                Logger.LogCustom(CustomLogs.GalaxyHelper, $"This galaxy {galaxyname} is NOT a ModernApp InTouch galaxy.");
            }

            return isModernApp;
        }

        internal class CustomLogs
        {
            internal static readonly int GalaxyHelper = Logger.LogRegisterCustomFlag("GalaxyHelper");
        }
    }
}
