/*
 * Describes one accessory entry: the constructor sets an AccessoryId and a DeviceId, and Bytes and
 * Name can be set afterwards. Display text comes from the enum description of Id; Description adds
 * a module suffix for the two LED ids, while ToString returns only the plain description.
 */
using System.Globalization;

using Alrano.IO.Enums;
using Alrano.Infrastructure;

namespace Alrano.CenCom.Sapphire.Model
{
    /// <summary>
    /// Local helper class describing an accessory item and its device
    /// </summary>
    public class AccessoryItemHelper
    {       
        public byte[] Bytes { get; set; }
        public string Name { get; set; }
        public AccessoryId Id { get; set; }
        /// <summary>
        /// Recomputed on every read; for example, LedModules with Logical_Module2 gives its enum
        /// description followed by ", Module 2".
        /// </summary>
        public string Description
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, 
                    "{0}{1}", 
                    WPF.EnumHelper.GetDescription(Id), 
                    GetDeviceIdDescription());                
            }
        }

        public DeviceId DeviceId { get; set; }
        
        public AccessoryItemHelper(AccessoryId accessoryId, DeviceId deviceId)
        {
            Id = accessoryId;
            DeviceId = deviceId;
        }

        private string GetDeviceIdDescription()
        {
            switch (Id)
            {
                case AccessoryId.LedModules:
                case AccessoryId.SynchronizeLeds:
                    // Every DeviceId other than Logical_Module2 is labelled Module 1, whatever its
                    // value.
                    if (DeviceId == DeviceId.Logical_Module2)
                    {
                        return ", Module 2";
                    }
                    else
                    {
                        return ", Module 1";
                    }

                // Other accessory ids get no suffix.
                default:
                    return string.Empty;
            }
        }

        public override string ToString()
        {
            // Unlike Description, this omits the module suffix.
            return string.Format(CultureInfo.InvariantCulture,
                    WPF.EnumHelper.GetDescription(Id));
        }
    }
}
