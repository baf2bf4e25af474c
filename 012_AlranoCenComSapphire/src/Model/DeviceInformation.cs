/*
 * Mutable struct holding a device id and three device flags; assigning it copies every field.
 */
using Alrano.Controllers;

namespace Alrano.CenCom.Sapphire.Model
{
    public struct DeviceInformation
    {
        public byte DeviceId { get; set; }

        public bool DualPortSupport { get; set; }

        public bool DualPortTrafficAdvisor { get; set; }

        public bool AutoHighLow { get; set; }
    }
}
