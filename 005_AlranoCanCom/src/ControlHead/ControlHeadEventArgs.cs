/*
 * Event data naming a control head: its device id byte, its identifier and the list of input hosts
 * it carries.
 */
using System;
using System.Collections.Generic;
using Alrano.CanCom.Input;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.ControlHead
{
    public class ControlHeadEventArgs : EventArgs
    {
        public byte ControlHeadDeviceId { get; set; }

        public IList<InputHost> InputHosts { get; set; }

        public ControlHeadIdentifier ControlHeadIdentifier { get; set; }
    }
}
