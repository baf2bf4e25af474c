/*
 * Models one input as an observable, ordered list of states, with timing and switch settings and
 * change notifications for bound views. Any change to States renumbers every state's OrdinalIndex.
 * Choosing a mode outside the momentary and analog ones trims the input to two states and caps it
 * there. GetOperations encodes one state into bytes by appending command groups in a fixed order,
 * ending with a conditional terminator. Around that encoding, TA-type patterns may be copied out,
 * blanked and put back. The clone methods copy settings and give the copy its own cloned states.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.State;
using Alrano.CanCom.Instructions;
using Alrano.Utilities.Fields;
using Alrano.CanCom.Output;
using Alrano.Utilities.ExtensionMethods;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input.Events;

namespace Alrano.CanCom.Input
{
    [Serializable]
    public class CoreInput : INotifyPropertyChanged
    {
        public CoreState ActiveState
        {
            get { return _activeState; }

            set
            {
                // Null is ignored, so the previous state stays and no change is raised.
                if (value != null)
                {
                    _activeState = value;
                    OnPropertyChanged("ActiveState");
                }
            }
        }

        public InputDisplayProperty DisplayProperty { get; set; }

        public int DoubleClickTime { get; set; }
        
        public int HoldTime { get; set; }

        public string HoldTimeStringDisplay
        {
            get { return HoldTimeTranslator.RetrieveHoldTimeStringValue(HoldTime); }
        }

        public double HoldTimeValueDisplay
        {
            get { return HoldTimeTranslator.RetrieveHoldTimeTickValue(HoldTime); }
            set
            {
                HoldTime = HoldTimeTranslator.RetrieveHoldTimeValue(value);
                // The string display is derived from HoldTime, so it is the property announced
                // after the translator stores the new value.
                OnPropertyChanged("HoldTimeStringDisplay");
            }
        }

        public int MaximumStateCount { get; set; }

        public int MinimumStateCount
        {
            get { return _minimumStateCount; }
        }

        /// <summary>
        /// The count is narrowed to a byte, matching the 255 cap MaximumStateCount gets for
        /// momentary and analog modes.
        /// </summary>
        public virtual byte NumberOfStates { get { return (byte)States.Count; } }

        public byte PhysicalId { get; set; }

        public byte Priority
        {
            get { return _priority; }

            set
            {
                _priority = value;
                OnPropertyChanged("Priority");
            }
        }

        public ObservableCollection<CoreState> States { get; set; }

        public byte StateTableOffset { get; set; }

        public SwitchTypeInfo SwitchValues { get; set; }

        static CoreInput()
        {
        }

        /// <summary>
        /// The parameterless form uses 255 as the physical id.
        /// </summary>
        public CoreInput() : this(255) {}

        public CoreInput(byte id)
        {
            DoubleClickTime = 50;
            DisplayProperty = new InputDisplayProperty();
            PhysicalId = id;
            HoldTimeValueDisplay = 18.8;
            States = new ObservableCollection<CoreState>();
            // The handler is attached before the initial states are added, so any change event
            // they raise numbers them 0 and 1.
            States.CollectionChanged += States_CollectionChanged;
            States.AddRange(new[] { new CoreState(), new CoreState() });
            ActiveState = States[1];
            SwitchValues = new SwitchTypeInfo();
            
            SwitchValues.ActivationType = ActivationType.ActiveHigh;
            SwitchValues.Enabled = true;
            SwitchValues.InputMode = InputOperation.Momentary;
            MaximumStateCount = 255;        
            SwitchValues.Wrapping = true;
            // Attached only after the defaults above are assigned, so those assignments never
            // reach the handler.
            SwitchValues.InputModeChangedEvent += SwitchValues_InputModeChangedEvent;
        }

        private void SwitchValues_InputModeChangedEvent(object sender, InputSwitchModeEventArgs e)
        {
            // These modes allow up to 255 states and leave the existing states untouched.
            if ((SwitchValues.InputMode == InputOperation.Momentary) ||
                (SwitchValues.InputMode == InputOperation.MomentaryDouble) ||
                (SwitchValues.InputMode == InputOperation.MomentaryHoldOff) ||
                (SwitchValues.InputMode == InputOperation.Analog))
            {
                MaximumStateCount = 255;
                return;
            }

            // Other modes allow two states. Extra states are removed after the modal notice
            // closes, whatever its result. Removal runs from the end so the remaining indices stay
            // valid: with 4 states, indices 3 then 2 go. The second state becomes active even if
            // the first was active before.
            if (States.Count > 2)
            {
                OnlyTwoStates window = new OnlyTwoStates();
                window.ShowDialog();
                for (int i = States.Count - 1; i > 1; i--)
                {
                    States.RemoveAt(i);
                }

                ActiveState = States[1];
            }

            MaximumStateCount = 2;
        }

        private void AssignStateOrdinalIndices()
        {
            int i = 0;
            foreach (CoreState state in States)
            {
                state.OrdinalIndex = i++;
            }
        }

        /// <summary>
        /// stateNumber indexes States directly. The on and off masks are instance fields reused
        /// across calls, so they are reset before ProcessOutputMasks works on this state. Lightbar
        /// TA patterns are blanked just before the lightbar on commands, and TA output patterns
        /// just before the output pattern commands. The bytes are copied to the array before either
        /// set is restored.
        /// </summary>
        public virtual byte[] GetOperations(int stateNumber)
        {
            List<CoreFlashPattern> preservedTaOutputPatterns = new List<CoreFlashPattern>();
            List<ImportLightbarOutput> preservedLightbarPatterns = new List<ImportLightbarOutput>();
            List<byte> operations = new List<byte>();
            outputOffMasks.SetAll(false);
            outputOnMasks.SetAll(false);
            CoreState state = States[stateNumber];
            state.PrepareMasterCollections();
            this.ProcessOutputMasks(state);
            operations.AddRange(state.AddCruiseIntensityCommand());
            operations.AddRange(state.AddLightbarCruiseOnCommand());
            operations.AddRange(state.AddLightbarCruiseOffCommand());
            operations.AddRange(state.AddLightbarLowPowerCommand());
            operations.AddRange(state.AddLightbarHighPowerCommand());
            operations.AddRange(state.AddArmCruiseOnCommand());
            operations.AddRange(state.AddArmCruiseOffCommand());
            operations.AddRange(state.AddArmLowPowerCommand());
            operations.AddRange(state.AddArmHighPowerCommand());
            preservedLightbarPatterns = PreserveThenClearSimulateOnlyLightbarPatterns(state);
            operations.AddRange(state.AddLightbarOnCommands());
            operations.AddRange(this.AddArmOnCommand());
            operations.AddRange(this.AddArmOffCommand());
            preservedTaOutputPatterns = PreserveThenClearSimulateOnlyTAPatterns(state);
            operations.AddRange(state.AddOutputPatternCommands());
            operations.AddRange(state.AddTaCommandBytes());
            operations.AddRange(state.AddInputActivateDeactivateCommands());
            operations.AddRange(state.AddActivityToneCommands());
            operations.AddRange(state.AddBacklightIntensityCommands());
            operations.AddRange(state.AddIndicatorIntensityCommands());
            operations.AddRange(this.SetupGenericSirenInstructions(state));
            // The end tag always appears and cannot be trimmed off
            operations.AddRange(TellarelInstruction.MakePrototypeConditionalTerminator().Fields.CumulativeBytes());
            byte[] operationsArray = new byte[operations.Count];
            operations.CopyTo(operationsArray);
            RestorePreservedTAPatternsForSimulation(state, preservedTaOutputPatterns);
            RestorePreservedLightbarPatternsForSimulation(state, preservedLightbarPatterns);
            return operationsArray;
        }

        /// <summary>
        /// Working state shared with the command builders that GetOperations calls. Of the masks,
        /// only the on and off ones are cleared at the start of each call.
        /// </summary>
        protected internal bool processOutputsOn, processOutputsOff;

        protected internal BitArray outputOnMasks = new BitArray(64, false);
        protected internal BitArray outputOffMasks = new BitArray(64, false);
        protected internal BitArray outputPatternMasks = new BitArray(64, false);

        #region Handle Outputs for Simulate/CleanBuild

        /// <summary>
        /// Returns null when no lightbar entry holds a TAFlashPattern, and then nothing is cleared.
        /// Otherwise every such entry is cloned before any clearing, so the clones keep the real
        /// patterns. Each live entry is then matched by BitmapIndex and given a blank
        /// TAFlashPattern, but only when exactly one entry matches.
        /// </summary>
        private List<ImportLightbarOutput> PreserveThenClearSimulateOnlyLightbarPatterns(CoreState state)
        {
            List<ImportLightbarOutput> clearedLightheads = new List<ImportLightbarOutput>();
            var lightheads = from lights in state.LightbarPatterns 
                                where lights.OutputPattern is TAFlashPattern
                                select lights;
            
            if (lightheads.Count() == 0)
            {
                return null;
            }

            // Save off a copy of the lightheads first (but only if there are TA Patterns)
            foreach (var lighthead in lightheads)
            {
                clearedLightheads.Add(lighthead.Clone() as ImportLightbarOutput);
            }

            // Now clear out the TA Patterns so that they won't be sent to Simulate
            foreach (var lighthead in clearedLightheads)
            {
                var result = from clearPattern in state.LightbarPatterns
                                where clearPattern.BitmapIndex == lighthead.BitmapIndex
                                select clearPattern;

                if (result.Count() == 1)
                {
                    result.ElementAt(0).OutputPattern = new TAFlashPattern();
                }
            }

            return clearedLightheads;
        }

        /// <summary>
        /// When the arm pattern uses output page patterns, nothing is preserved or cleared and null
        /// is returned. Otherwise each TA output's pattern is cloned by position and replaced with
        /// a blank CoreFlashPattern.
        /// </summary>
        private List<CoreFlashPattern> PreserveThenClearSimulateOnlyTAPatterns(CoreState state)
        {
            if (state.ArmTAFlashPattern.UseOutputPagePatterns)
            {
                return null;
            }

            List<CoreFlashPattern> preservedTAPatterns = new List<CoreFlashPattern>();
            for (int i = 0; i < state.TAOutputsPatterns.Count; i++)
            {
                preservedTAPatterns.Add(state.TAOutputsPatterns[i].OutputPattern.Clone() as CoreFlashPattern);
                state.TAOutputsPatterns[i].OutputPattern = new CoreFlashPattern();
            }

            return preservedTAPatterns;
        }

        /// <summary>
        /// Null means nothing was preserved. Entries are matched by BitmapIndex under the same
        /// exactly-one rule as the clearing step.
        /// </summary>
        private void RestorePreservedLightbarPatternsForSimulation(CoreState state, List<ImportLightbarOutput> preservedLightbarOutputs)
        {
            if (preservedLightbarOutputs == null)
            {
                return;
            }

            foreach (var output in preservedLightbarOutputs)
            {
                var result = from outputToUpdate in state.LightbarPatterns
                                where outputToUpdate.BitmapIndex == output.BitmapIndex
                                select outputToUpdate;

                if (result.Count() == 1)
                {
                    result.ElementAt(0).OutputPattern = output.OutputPattern;
                }
            }
        }

        /// <summary>
        /// Patterns are restored by position, so the count and order of TAOutputsPatterns must not
        /// change between the preserve call and this one.
        /// </summary>
        private void RestorePreservedTAPatternsForSimulation(CoreState state, List<CoreFlashPattern> preservedTAPatterns)
        {
            if (preservedTAPatterns == null)
            {
                return;
            }

            for (int i = 0; i < state.TAOutputsPatterns.Count; i++)
            {
                state.TAOutputsPatterns[i].OutputPattern = preservedTAPatterns[i];
            }
        }

        #endregion

        private int _minimumStateCount = 2;
        private CoreState _activeState;
        private byte _priority;

        private void States_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AssignStateOrdinalIndices();
        }

        /// <summary>
        /// DisplayProperty.Text's string form is used when it is non-empty; otherwise the base type
        /// name is returned.
        /// </summary>
        public override string ToString()
        {
            if (DisplayProperty.Text != null)
            {
                if (!string.IsNullOrEmpty(DisplayProperty.Text.ToString()))
                {
                    return DisplayProperty.Text.ToString();
                }

                return base.ToString();
            }

            return base.ToString();
        }

        #region CLONING

        /// <summary>
        /// The states list holds clones, and ActiveState is the clone's copy of the source's
        /// active state.
        /// </summary>
        public virtual object Clone()
        {
            // The new input comes with two default states and its own switch settings. The states
            // are cleared and replaced with clones, and the handler is re-wired to the cloned
            // SwitchValues. ActiveState is first pointed at the source's object. It is moved to
            // the clone at the same index only when the source's active state is in its own list;
            // otherwise the clone keeps that shared reference.
            CoreInput clonedInput = new CoreInput();
            clonedInput.ActiveState = this.ActiveState;
            clonedInput.DisplayProperty = this.DisplayProperty.Clone() as InputDisplayProperty;
            clonedInput.DoubleClickTime = this.DoubleClickTime;
            clonedInput.HoldTime = this.HoldTime;
            clonedInput.MaximumStateCount = this.MaximumStateCount;
            clonedInput.PhysicalId = this.PhysicalId;
            clonedInput.Priority = this.Priority;
            clonedInput.StateTableOffset = this.StateTableOffset;
            clonedInput.SwitchValues = this.SwitchValues.Clone() as SwitchTypeInfo;
            clonedInput.SwitchValues.InputModeChangedEvent += clonedInput.SwitchValues_InputModeChangedEvent;
            clonedInput.States.Clear();
            foreach (CoreState state in States)
            {
                clonedInput.States.Add(state.Clone() as CoreState);
            }

            int activeIndex = States.IndexOf(this.ActiveState);
            if (activeIndex >= 0)
            {
                clonedInput.ActiveState = clonedInput.States[activeIndex];
            }

            return clonedInput;
        }

        public virtual object CloneAllButPhysicalId()
        {
            // Same as Clone except PhysicalId, which stays at the constructor default of 255.
            CoreInput clonedInput = new CoreInput();
            clonedInput.ActiveState = this.ActiveState;
            clonedInput.DisplayProperty = this.DisplayProperty.Clone() as InputDisplayProperty;
            clonedInput.DoubleClickTime = this.DoubleClickTime;
            clonedInput.HoldTime = this.HoldTime;
            clonedInput.MaximumStateCount = this.MaximumStateCount;
            clonedInput.Priority = this.Priority;
            clonedInput.StateTableOffset = this.StateTableOffset;
            clonedInput.SwitchValues = this.SwitchValues.Clone() as SwitchTypeInfo;
            clonedInput.SwitchValues.InputModeChangedEvent += clonedInput.SwitchValues_InputModeChangedEvent;
            clonedInput.States.Clear();
            foreach (CoreState state in States)
            {
                clonedInput.States.Add(state.Clone() as CoreState);
            }

            int activeIndex = States.IndexOf(this.ActiveState);
            if (activeIndex >= 0)
            {
                clonedInput.ActiveState = clonedInput.States[activeIndex];
            }

            return clonedInput;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
    }
}
