/*
 * Event data carrying a settable AutoHighLow flag and a LightbarLength integer, starting as false
 * and 0 until the raiser sets them.
 */
using System;

namespace Alrano.CanCom.AmplifierIOModule
{
    public class LightbarEventArgs : EventArgs
    {
        public bool AutoHighLow { get; set; }
        public Int32 LightbarLength { get; set; }
        #region Constructor

        public LightbarEventArgs() : base()
        {
            
        }
        
        #endregion Constructor
    }
}
