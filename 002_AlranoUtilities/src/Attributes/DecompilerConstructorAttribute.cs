/*
 * Marker attribute, allowed only on constructors, with no data or behaviour of its own.
 */
using System;

namespace Alrano.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class DecompilerConstructorAttribute : Attribute
    {
        public DecompilerConstructorAttribute()
        {}
    }
}
