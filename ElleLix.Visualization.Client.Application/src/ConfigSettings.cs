namespace ElleLix.Visualization.Client.Application
{
   using System;
   using System.Configuration;
   using System.Globalization;
   using ElleLix.Diagnostics;

   /// <summary>
   /// The config mgr.
   /// </summary>
   public class ConfigSettings
   {
      #region Static Fields
      /// <summary>
      /// The sync root.
      /// </summary>
      private static readonly object SyncRoot = new object();
      #endregion

      #region Fields

      /// <summary>
      /// The config mgr.
      /// </summary>
      private static volatile ConfigSettings configManager;

      #endregion

      #region Constructors and Destructors

      /// <summary>
      /// Prevents a default instance of the <see cref="ConfigSettings"/> class from being created. 
      /// </summary>
      private ConfigSettings()
      {
      }
      #endregion

      #region Packages
      /// <summary>
      /// Get the instance for the config mgr.
      /// </summary>
      /// <returns> The <see cref="ConfigSettings"/>. </returns>
      public static ConfigSettings GetInstance()
      {
         // Double-checked locking. The volatile field lets this unlocked read skip the lock once
         // the instance exists. The second check inside the lock stops two threads from both
         // creating it, and the instance is published only once its settings are read.
         if (configManager == null)
         {
            lock (SyncRoot)
            {
               if (configManager == null)
               {
                  ConfigSettings settings = new ConfigSettings();

                  //Initialize config on instance
                  settings.InitializeData();
                  configManager = settings;
               }
            }
         }

         return configManager;
      }

      /// <summary>
      /// Load the appSettings values.
      /// </summary>
      private void InitializeData()
      {
         // A failure while reading settings is only logged, and any flag not yet read stays false.
         try
         {
            string reorderingFlag =
                ConfigurationManager.AppSettings["IsReorderingEnabled"];
            // A missing key leaves the flag false. After trimming and lowering, only the exact
            // text "true" sets it, so "True " is true but "yes" or "1" is false.
            if (reorderingFlag != null)
            {
               IsReorderingEnabled = reorderingFlag.Trim().ToLower(CultureInfo.CurrentCulture) == "true";
            }

            string isLazyAssemblyLoadingEnabledFlag =
                ConfigurationManager.AppSettings["IsLazyAssemblyLoadingEnabled"];
            if (isLazyAssemblyLoadingEnabledFlag != null)
            {
               IsLazyAssemblyLoadingEnabled = isLazyAssemblyLoadingEnabledFlag.Trim().ToLower(CultureInfo.CurrentCulture) == "true";
            }
         }
         catch (Exception e)
         {
            Logger.LogWarning(() => ApplicationResources.ConfigSettingError, e);
         }
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets or sets a value indicating whether IsReorderingEnabled.
      /// </summary>
      public bool IsReorderingEnabled
      {
         get;
         // Settable, so callers can override the value loaded from appSettings.
         set;
      }

      /// <summary>
      /// Gets or sets a value indicating whether IsLazyAssemblyLoadingEnabled.
      /// </summary>
      public bool IsLazyAssemblyLoadingEnabled
      {
         get;
         set;
      }

      #endregion
   }
}
