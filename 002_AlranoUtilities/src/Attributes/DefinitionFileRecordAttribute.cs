using System;

namespace Alrano.Utilities.Attributes
{   
    /// <summary>
    /// Defines a definition file record.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
    public sealed class DefinitionFileRecordAttribute : Attribute
    {
        /// <summary>
        /// Gets the field count for the record.
        /// </summary>
        public Int32 FieldCount { get; private set; }
        /// <summary>
        /// Initializes a new instance of the DefinitionFileRecordAttribute
        /// class.
        /// </summary>
        /// <param name="fieldCount">The minimum number of fields a record
        /// has.</param>
        public DefinitionFileRecordAttribute(Int32 fieldCount)
        {
            // The parameter documents this as a minimum, so a record may hold more fields than
            // this count. The value is stored unchecked.
            FieldCount = fieldCount;
        }           
    }
}
