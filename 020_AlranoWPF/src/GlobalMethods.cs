using System;
using System.IO;
using Alrano.Utilities;
using Microsoft.Win32;

namespace Alrano.WPF
{
    /// <summary>
    /// File and hex helpers shared by the configurators.
    /// </summary>
    public static class GlobalMethods
    {
        /// <summary>
        /// An open-file dialog for one file of the given filter.
        /// </summary>
        public static OpenFileDialog GetOpenFileDialog(bool addExtension, bool checkFileExists, bool checkPathExists, string filter)
        {
            return new OpenFileDialog
            {
                AddExtension = addExtension,
                CheckFileExists = checkFileExists,
                CheckPathExists = checkPathExists,
                Filter = filter,
                Multiselect = false
            };
        }

        /// <summary>
        /// Writes the bytes to the file, replacing what it held.
        /// </summary>
        public static void WriteDataToFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// Reads the whole file.
        /// </summary>
        public static byte[] ReadDataFromFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Two hex digits a byte, separated by spaces when addSpaces is set ("0A FF").
        /// </summary>
        public static string ByteArrayToHexString(this byte[] bytes, bool addSpaces)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            return BitConverter.ToString(bytes).Replace("-", addSpaces ? " " : string.Empty);
        }

        /// <summary>
        /// The bytes of a string of hex digit pairs with no separators ("0AFF").
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            return GlobalFunctions.HexStringToByteArray(hex);
        }
    }
}
