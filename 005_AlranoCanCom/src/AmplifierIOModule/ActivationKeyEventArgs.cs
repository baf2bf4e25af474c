/*
 * Event data carrying one settable string, ActivationKey, which stays null until the raiser
 * assigns it.
 */
using System;

namespace Alrano.CanCom.AmplifierIOModule 
{
    public class ActivationKeyEventArgs : EventArgs
    {
        #region Properties

        public String ActivationKey { get; set; }

        #endregion Properties

        #region Constructor

        public ActivationKeyEventArgs() : base()
        {
        }
        #endregion Constructor
    }
}
