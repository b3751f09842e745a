/*
 * Locates and loads a splash image from a Branding folder under the application base directory.
 * GetSplashScreenImagePath prefers a culture-specific subfolder and falls back to the folder
 * itself, and GetSplashImage turns an existing path into a BitmapImage. Both return null instead
 * of throwing when the file is absent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Media.Imaging;

namespace ElleLix.Visualization.Client.Application
{
    public static class SplashScreenUtil
    {
        private const string SplashScreenImageName = "Splash.png";

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Intentional use.")]
        public static BitmapImage GetSplashImage(string splashScreenImagePath)
        {
            try
            {
                if ((!string.IsNullOrWhiteSpace(splashScreenImagePath)) && File.Exists(splashScreenImagePath))
                {
                    return new BitmapImage(new Uri(splashScreenImagePath));
                }

                return null;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        public static string GetSplashScreenImagePath(string cultureName)
        {
            try
            {
                string appBrandingPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Branding");
                // For culture "fr-FR" this probes Branding\fr-FR\Splash.png. An empty culture name
                // is dropped by Path.Combine, so this probe becomes the same as the fallback
                // below. A null one makes Path.Combine throw ArgumentNullException, which the
                // catch does not handle.
                var splashScreenImagePath = Path.Combine(appBrandingPath, cultureName, SplashScreenImageName);
                if (File.Exists(splashScreenImagePath))
                {
                    return splashScreenImagePath;
                }

                splashScreenImagePath = Path.Combine(appBrandingPath, SplashScreenImageName);
                if (File.Exists(splashScreenImagePath))
                {
                    return splashScreenImagePath;
                }

                return null;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }
    }
}
