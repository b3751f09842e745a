using System;

using Microsoft.Win32;

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// Defines the log call accessory info, it's an internal class
	/// it can't be called from other assembly which causes
	/// a compile/load error due to not have certain dependency assembly
	/// </summary>
	internal sealed class aaVisLogger
	{
		private static bool m_initialized = false;
		private static bool m_logInternalDiagnostics = false;

		// Exposes the internal diagnostics/messages to the logger only when
		// you have a registry entry like below 
		//[HKEY_LOCAL_MACHINE\SOFTWARE\ElleLix\Framework]
		//"LogInternalDiagnostics"=dword:00000001 (0 = false, Any thing > 0 is true)
		private const string MessagePrefix = "WW Internal Diagnostics: ";

		/// <summary>
		/// Writes only when the registry switch LogInternalDiagnostics is above zero; the switch is
		/// read once per process.
		/// </summary>
		public static void LogErrorInternal(string msg)
		{
			if (!m_initialized)
			{
				Initialize();
			}

			if (m_logInternalDiagnostics)
			{
				Diagnostics.Logger.LogError(MessagePrefix + msg);
			}
		}

		public static void LogWarningInternal(string msg)
		{
			if (!m_initialized)
			{
				Initialize();
			}

			if (m_logInternalDiagnostics)
			{
				Diagnostics.Logger.LogWarning(MessagePrefix + msg);
			}
		}

		public static void LogInfoInternal(string msg)
		{
			if (!m_initialized)
			{
				Initialize();
			}

			if (m_logInternalDiagnostics)
			{
				Diagnostics.Logger.LogInfo(MessagePrefix + msg);
			}
		}

		private static void Initialize()
		{
			// The flag is set first, so a missing key or a failed read is never retried and
			// logging stays off.
			m_initialized = true;

			using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ElleLix\Framework"))
			{
                if (subkey != null)
                {
                    int value = 0;
                    // A registry value that is not a DWORD leaves logging off.
                    value = ((value = (subkey.GetValue("LogInternalDiagnostics", value) as int? ?? 0)) > 0) ? 1 : 0;
                    m_logInternalDiagnostics = (value > 0) ? true : false;
                }
			}

			if (m_logInternalDiagnostics)
			{
				Diagnostics.Logger.LogInfo(MessagePrefix + "Internal diaognostics logging is enabled.");
			}
		}

		#region Log Dispose Error

		/// <summary>
		/// Called when an object is finalized without having been disposed
		/// </summary>
		/// <param name="type">Actual type of the object</param>
		public static void LogDisposeError(Type type)
		{
		}

		#endregion
	}
}
