/*
 * Event data carrying a byte mapping set at construction plus a settable object.
 */
using System;

namespace Alrano.Utilities.EventArguments
{
    public class RequestMappingEventArgs : EventArgs
    {
        public RequestMappingEventArgs(Byte mapping)
        {
            Mapping1 = mapping;
        }

        public Object Mapping2 { get; set; }

        public Byte Mapping1 { get; set; }
    }
}
