using Alrano.IO.Enums;
using System.Collections.ObjectModel;

namespace Alrano.IO.Interfaces
{
    /// <summary>
    /// Interface which provides eligible device Ids
    /// </summary>
    public interface IEligibleDevices
    {
        /// <summary>
        /// Collection of device Ids which are eligible as a device's bitmap setting
        /// </summary>
        Collection<byte> EligibleDeviceIds { get; }
    } // end IEligibleDevices
}
