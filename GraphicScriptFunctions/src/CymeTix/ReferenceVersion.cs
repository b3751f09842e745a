using System;
namespace CymeTix
{
	/// ------------------------------------------------------------------------------------
	///  Description	: Versioning should contain only non-changing constant strings. 
	///					These get baked into the dll at compile time.
	///					
	/// ------------------------------------------------------------------------------------
	sealed class Versioning
	{
		/// <summary>
		/// These constants are compiled into callers as literals, so changing one only takes effect
		/// once dependent assemblies are rebuilt.
		/// </summary>
		public const System.String Company              = "MELNOVO Software, LLC";
		public const System.String Product              = "InTouch";
        public const System.String Copyright            = "© 2021 MELNOVO Group plc and its subsidiaries. All rights reserved.";
		public const System.String Trademark            = "Refer to: https://sw.melnovo.com/legal/trademarks";
		public const System.String Configuration        = "Release";

		/// <summary>
		/// Build numbers are kept as strings so they can be joined into version text.
		/// </summary>
		public const System.String BuildNumber						= "6200";
		public const System.String BuildMaintenanceNumber			= "2127";
		public const System.String BldRevision						= "1";

		/// <summary>
		/// The private constructor prevents creating instances. The class only holds constants.
		/// </summary>
		private Versioning()
		{
		}
	}

	/// ------------------------------------------------------------------------------------ 
	///  Description	: Versioning should contain only non-changing constant strings. 
	///					These get baked into the dll at compile time.
	///					
	/// ------------------------------------------------------------------------------------ 
	sealed class ComponentVersioning
	{
		/// <summary>
		/// Component versions are zero-padded four-digit strings.
		/// </summary>
		public const System.String ComponentVersion                 = "0018";
        public const System.String ComponentMaintenanceVersion      = "0000";
        public const System.String ComponentName                    = "GraphicScriptFunctions";

		/// <summary>
		/// The private constructor keeps this class as a constants-only holder.
		/// </summary>
		private ComponentVersioning()
		{
		}
	}
	
}
