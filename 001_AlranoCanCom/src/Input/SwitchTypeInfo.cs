/*
 * Holds the configuration of one input switch and packs it into the two bytes returned by ToArray.
 * Byte 0 carries the input mode in its low bits with the activation, save-state, wrapping and
 * enabled flags above it, and byte 1 carries the hard-activation target in seven bits with the
 * report flag on top. Every setter raises PropertyChanged, and InputMode additionally raises
 * InputModeChangedEvent with the old and new modes.
 */
using System;
using System.ComponentModel;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.Input.Events;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.Input
{
    public class SwitchTypeInfo : ICloneable, INotifyPropertyChanged
    {


        public event EventHandler<InputSwitchModeEventArgs> InputModeChangedEvent;


        private ActivationType _activationType;
        public ActivationType ActivationType
        {
            get { return _activationType; }
            set
            {
                _activationType = value;
                OnPropertyChanged("ActivationType");
            }
        }

        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        private byte _hardActivationTarget;

        public byte HardActivationTarget
        {
            get { return _hardActivationTarget; }
            set
            {
                // The accepted range is 0 to 127 so the target fits the low seven bits of
                // ToArray's second byte, whose bit 7 holds ReportHardActivations.
                if (value < 0 || value > 127)
                    throw new ArgumentOutOfRangeException(Resources.hardActivationTargetOutOfRange, value,
                                                          Resources.hardActivationRange);

                _hardActivationTarget = value;
                OnPropertyChanged("HardActivationTarget");
            }
        }

        private InputOperation _inputMode;

        public InputOperation InputMode
        {
            get { return _inputMode; }
            set
            {
               // The arguments are built before the field changes so PreviousInputMode still holds
               // the old mode; the event fires on every assignment, including one that repeats the
               // current mode.
               InputSwitchModeEventArgs inputModeChanged= new InputSwitchModeEventArgs{PreviousInputMode=InputMode,NewInputMode=value};

                _inputMode = value;
                OnPropertyChanged("InputMode");

                // Raised after PropertyChanged, so these handlers already read the new value
                // through the property.
                if (InputModeChangedEvent != null)
                    InputModeChangedEvent(this, inputModeChanged);
            }
        }

        private bool _reportHardActivations;

        public bool ReportHardActivations
        {
            get { return _reportHardActivations; }
            set
            {
                _reportHardActivations = value;
                OnPropertyChanged("ReportHardActivations");
            }
        }

        private bool _saveState;
        public bool SaveState
        {
            get { return _saveState; }
            set
            {
                _saveState = value;
                OnPropertyChanged("SaveState");
            }
        }

        private bool _wrapping;
        public bool Wrapping
        {
            get { return _wrapping; }
            set
            {
                _wrapping = value;
                OnPropertyChanged("Wrapping");
            }
        }


        public virtual byte[] ToArray()
        {
            var inputConfiguration = new byte[2];
            // The mode value fills the low bits and the flags are added as 0x10 active-low, 0x20
            // save state, 0x40 wrapping and 0x80 enabled; for example a mode whose value is 2,
            // active-low and enabled gives 0x02 + 0x10 + 0x80 = 0x92.
            inputConfiguration[0] = (byte)InputMode;

            if (ActivationType == ActivationType.ActiveLow)
                inputConfiguration[0] += 0x10;

            if (SaveState)
                inputConfiguration[0] += 0x20;

            if (Wrapping)
                inputConfiguration[0] += 0x40;

            if (Enabled)
                inputConfiguration[0] += 0x80;

            // Bit 7 reports hard activations and the low seven bits hold the target, so reporting
            // on with target 5 gives 0x80 | 0x05 = 0x85.
            byte activationTargetByte = ReportHardActivations ? (byte) 0x80 : (byte) 0x00;

            activationTargetByte |= HardActivationTarget;

            inputConfiguration[1] = activationTargetByte;

            return inputConfiguration;
        }

        public virtual object Clone()
        {
            // Event subscribers are not carried over; setting InputMode here raises the new
            // instance's events before anyone can have subscribed.
            return new SwitchTypeInfo()
                       {
                           ActivationType = ActivationType,
                           InputMode = InputMode,
                           Enabled = Enabled,
                           Wrapping = Wrapping,
                           SaveState = SaveState,
                           ReportHardActivations = ReportHardActivations,
                           HardActivationTarget = HardActivationTarget
                       };
        }

        public event PropertyChangedEventHandler PropertyChanged;


        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
