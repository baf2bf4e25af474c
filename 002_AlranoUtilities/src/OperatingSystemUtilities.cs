using System;
using System.Security.Principal;

namespace Alrano.Utilities
{
	/// <summary>
	/// Questions about the Windows version and the user the program runs as.
	/// </summary>
	public static class OperatingSystemUtilities
	{
		/// <summary>
		/// True on Windows 7 (NT 6.1) and later.
		/// </summary>
		public static bool IsWindows7OrGreater()
		{
			OperatingSystem os = Environment.OSVersion;
			return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 1);
		}

		/// <summary>
		/// True when the current user is in the Administrators role.
		/// </summary>
		public static bool IsUserAdministrator()
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
	}
}
