using System;

namespace Alrano.Utilities.Attributes
{
    /// <summary>
    /// Defines a definition field attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class DefinitionFileFieldAttribute : Attribute
    {
        /// <summary>
        /// Gets the field position.
        /// </summary>
        public Int32 Position { get; private set; }

        /// <summary>
        /// Gets the field length.
        /// </summary>
        public Int32 Length { get; private set; }

        /// <summary>
        /// Initializes a new instance of the DefinitionFileFieldAttribute
        /// class.
        /// </summary>
        /// <param name="position">The field's position.</param>
        /// <param name="length">The field's length.</param>
        public DefinitionFileFieldAttribute(Int32 position, Int32 length)
        {
            // Stored as passed with no range check here; AllowMultiple = false limits each
            // property to one position and length pair.
            Position = position;
            Length = length;
        }                
    }
}
