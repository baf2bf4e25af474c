/*
 * Event data carrying the selected output's view model, set once by the constructor and read-only
 * to handlers.
 */
using System;
using Alrano.CenCom.Sapphire.ViewModel;

namespace Alrano.CenCom.Sapphire.Model
{
    public class OutputSelectedEventArgs : EventArgs
    {
        #region Public Properties

        public OutputViewModel OutputViewModel { get; private set; }

        #endregion

        public OutputSelectedEventArgs(OutputViewModel outputViewModel)
        {
            OutputViewModel = outputViewModel;
        }
    }
}
