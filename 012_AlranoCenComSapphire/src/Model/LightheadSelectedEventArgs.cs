/*
 * Event data carrying the selected lighthead's view model, set once in the constructor and
 * read-only to handlers afterwards.
 */
using System;
using Alrano.CenCom.Sapphire.ViewModel;

namespace Alrano.CenCom.Sapphire.Model
{
    public class LightheadSelectedEventArgs : EventArgs
    {
        #region Public Properties

        public LightheadViewModel LightheadViewModel { get; private set; }

        #endregion

        public LightheadSelectedEventArgs(LightheadViewModel lightheadViewModel)
        {
            LightheadViewModel = lightheadViewModel;
        }
    }
}
