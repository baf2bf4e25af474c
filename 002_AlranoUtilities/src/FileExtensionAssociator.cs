using System.IO;
using Microsoft.Win32;

namespace Alrano.Utilities
{
	/// <summary>
	/// Registers a file extension for the current user (HKCU\Software\Classes).
	/// </summary>
	public static class FileExtensionAssociator
	{
		/// <summary>
		/// Points the extension at the running ClickOnce executable. A ClickOnce install moves with
		/// every update, so the association is written again at each start.
		/// </summary>
		public static void AssociateClickOnce(string extension, string executablePath, string description, string iconPath)
		{
			string progId = Path.GetFileNameWithoutExtension(executablePath) + extension;

			using (RegistryKey classes = Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
			{
				using (RegistryKey extensionKey = classes.CreateSubKey(extension))
					extensionKey.SetValue(string.Empty, progId);

				using (RegistryKey progIdKey = classes.CreateSubKey(progId))
				{
					progIdKey.SetValue(string.Empty, description);

					using (RegistryKey iconKey = progIdKey.CreateSubKey("DefaultIcon"))
						iconKey.SetValue(string.Empty, iconPath);

					using (RegistryKey commandKey = progIdKey.CreateSubKey(@"shell\open\command"))
						commandKey.SetValue(string.Empty, "\"" + executablePath + "\" \"%1\"");
				}
			}
		}
	}
}
