/*
 * Compares CAN messages by the content of their Message byte arrays, so a HashSet keeps one entry
 * per distinct frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrano.CanModule.Models;

namespace Alrano.CanModule.Helpers
{
    internal class CanMessageComparer : EqualityComparer<CanMessage>
    {
        public override bool Equals(CanMessage x, CanMessage y)
        {
            if( x==null || y == null )
            {
                return false;
            }
            return x.Message.SequenceEqual(y.Message);
        }

        public override int GetHashCode(CanMessage obj)
        {
            if (obj == null)
            {
                return 0;
            }
            try
            {
                // Hashes bytes 2 to 5. If the array is shorter than six bytes or null, ToInt32
                // throws, and all such messages share int.MaxValue as their hash.
                return BitConverter.ToInt32(obj.Message, 2);
            }
            catch (Exception)
            {
                return int.MaxValue;
            }
        }
    }
}
