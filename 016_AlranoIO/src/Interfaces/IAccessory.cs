using Alrano.IO.Enums;
using System.Collections.ObjectModel;

namespace Alrano.IO.Interfaces
{
    /// <summary>
    /// Contract for an attached accessory as a byte record. Bytes returns the current properties,
    /// and UpdateProperties takes a collection in the same form to replace the accessory Id, port
    /// map key and device Id. PortMappingTableKey selects which mapping table entry
    /// GetBitmapIndexCollection uses for a bar position.
    /// </summary>
    public interface IAccessory
    {
        /// <summary>
        /// Specifies which accessory identity to use; can be written to by the DeviceManager
        /// </summary>
        AccessoryId AccessoryId { get; }
        /// <summary>
        /// Gets a byte collection with all the current device properties
        /// </summary>
        /// <returns></returns>
        Collection<byte> Bytes();
        /// <summary>
        /// Specifies which device identity to use; can be written to by the DeviceManager
        /// </summary>
        DeviceId DeviceId { get; }
        /// <summary>
        /// Specifies which port map table key to be used
        /// </summary>
        PortMappingTableKey PortMappingTableKey { get; }
        /// <summary>
        /// Returns the bitmap indexes that pertain to a given array position
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        Collection<byte> GetBitmapIndexCollection(BarLocation position);
        /// <summary>
        /// Update the accessory with new values for Id, port map key, and device Id
        /// </summary>
        /// <param name="bytes"></param>
        void UpdateProperties(Collection<byte> bytes);
    }
}
