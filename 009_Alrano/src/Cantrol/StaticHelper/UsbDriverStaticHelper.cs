/*
 * Holds USB hardware id strings and the relative paths of the driver setup files, choosing the
 * Prerequisites\64bit or Prerequisites\32bit folder from the operating system's bitness.
 */
using System;
using System.IO;

namespace Alrano.Cantrol.StaticHelper
{
	#region UsbDriverStaticHelper

	public static class UsbDriverStaticHelper
	{
		#region Constants

		public const string CANTROL_GENERATION3_HARDWARE_ID = "USB\\VID_107C&PID_001C&MI_01";
		public const string CANport_HARDWARE_ID = "USB\\VID_107C&PID_0028";

		#endregion

		#region Properties

		public static string UsbDriverFolder
		{
			get
			{
				return Environment.Is64BitOperatingSystem ? "Prerequisites\\64bit" : "Prerequisites\\32bit";
			}
		}

		public static string UsbDriverInfFile
		{
			get
			{
				return Path.Combine(UsbDriverFolder, "alrano.inf");
			}
		}

		public static string UsbDriverPackageExecutable
		{
			get
			{
				// The executable name follows the same bitness test, so a 32-bit system gets
				// Prerequisites\32bit\AlranoDriver_x86.exe, while the inf file keeps one name in
				// both folders.
				return Environment.Is64BitOperatingSystem ?
					 Path.Combine(UsbDriverFolder, "AlranoDriver.exe") :
					 Path.Combine(UsbDriverFolder, "AlranoDriver_x86.exe");
			}
		}

		#endregion
	}

	#endregion
}
