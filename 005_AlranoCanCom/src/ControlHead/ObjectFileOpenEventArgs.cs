/*
 * A settable property bag, derived from ControlHeadEventArgs, that carries configuration data to
 * event handlers: button texts and ids, input configs, output names, priorities, lightbar bytes,
 * siren sequences and a checksum. No property is initialised, so each one stays null until the
 * code raising the event sets it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alrano.Utilities;
using Alrano.Utilities.Enums;
using Alrano.CanCom.AmplifierIOModule;
using Alrano.CanCom.Lightbar;
using Alrano.CanCom.Siren;

namespace Alrano.CanCom.ControlHead
{
    public class ObjectFileOpenEventArgs : ControlHeadEventArgs
    {
        #region Public Properties

        public List<string> Abbreviations { get; set; }

        public ArmIdentifier ArmIdentifier { get; set; }

        public int Checksum { get; set; }

        public CustomerInfo Customerinfo { get; set; }

        public List<string> FullButtonText { get; set; }

        public List<byte> GuiButtonIds { get; set; }

        public List<InputConfig> InputConfigs { get; set; }

        /// <summary>
        /// A list of lists of byte lists; no layout is enforced here, so indexes depend on whoever
        /// fills it.
        /// </summary>
        public List<List<List<byte>>> Instructions { get; set; }

        public List<byte> LightbarData { get; set; }

        public ObservableCollection<string> OutputNames { get; set; }

        public List<byte> Priorities { get; set; }

        public List<SirenSequence> SirenSequences { get; set; }

        public List<List<Int32>> StateOffsets { get; set; }

        #endregion Public Properties
    }
}
