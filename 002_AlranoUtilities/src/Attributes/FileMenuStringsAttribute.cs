/*
 * Marks one property with a menu bar name, default file extension and default file name, all fixed
 * when the attribute is constructed.
 */
using System;

namespace Alrano.Utilities.Attributes {

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FileMenuStringsAttribute : Attribute {
        /// <summary>
        /// Values are stored as given, and null or empty strings are not checked.
        /// </summary>
        public FileMenuStringsAttribute(string menuBarName, string defaultFileExtension, string defaultFileName) {
            MenuBarName = menuBarName;
            DefaultFileExtension = defaultFileExtension;
            DefaultFileName = defaultFileName;
        }

        public string MenuBarName { get; private set; }

        public string DefaultFileExtension { get; private set; }

        public string DefaultFileName { get; private set; }
    }
}
