namespace CymeTix
{
   /// <summary>
   /// These are const fields, so their values are compiled into every assembly that reads them. A
   /// change here takes effect only after those assemblies are rebuilt.
   /// </summary>
   internal sealed class Versioning
   {
      public const string Company = "MELNOVO Software, LLC";
      public const string Product = "InTouch";
      public const string Copyright = "Copyright © 2002-2023 MELNOVO Group Limited and its subsidiaries. All rights reserved.";
      public const string Trademark = "Refer to: https://sw.melnovo.com/legal/trademarks";
      /// <summary>
      /// This stays "Release" whichever configuration actually builds the code.
      /// </summary>
      public const string Configuration = "Release";
      /// <summary>
      /// Gets the Build Number.
      /// </summary>
      public const string BuildNumber = "6700";
      /// <summary>
      /// Gets the Build Maintenance Number.
      /// </summary>
      public const string BuildMaintenanceNumber = "3058";
      /// <summary>
      /// Gets the Build Revision.
      /// </summary>
      public const string BldRevision = "2";

      /// <summary>
      /// Prevent default constructor from being used since this is a static class.
      /// </summary>
      private Versioning()
      {
      }
   }

   /// <summary>
   /// The versions are strings so the leading zeros survive, e.g. "0018" rather than 18. Like
   /// Versioning, these const values only reach other assemblies when those are rebuilt.
   /// </summary>
   internal sealed class ComponentVersioning
   {
      /// <summary>
      /// Gets the component version.
      /// </summary>
      public const string ComponentVersion = "0018";
      /// <summary>
      /// Gets the component maintenance version.
      /// </summary>
      public const string ComponentMaintenanceVersion = "0000";
      /// <summary>
      /// Gets the component name.
      /// </summary>
      public const string ComponentName = "GraphicScriptFunctions";
      /// <summary>
      /// Prevent default constructor from being used since this is a static class.
      /// </summary>
      private ComponentVersioning()
      {
      }
   }
}
