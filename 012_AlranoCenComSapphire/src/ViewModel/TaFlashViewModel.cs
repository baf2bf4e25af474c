/*
 * Edits the traffic advisor flash instructions of the owner's active input and exposes them as
 * bindable properties. Setting ActiveLampCount or LightType rewrites the arm-integrated
 * instructions for device 11 in states 1 to 3. Setting EnableFront adds or removes instructions
 * for every front traffic advisor on the lightbar and on any InnerEdge accessory.
 * ParseInstructions reads the same instructions back into the backing fields; it runs when the
 * owner reports a new active input whose macro is Common10InputTaFlashEdgeControl. Updates remove
 * before they add, so instructions do not stack, and Dispose drops the owner subscription made in
 * the constructor.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.Infrastructure;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.Utilities.ExtensionMethods;

#endregion

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public class TaFlashViewModel : ViewModelBase
    {
        #region Field(s)

        /// <summary>
        /// Taken once from the owner at construction, then used to reach the controller's inputs,
        /// lightbar and accessories.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        private bool _disposed;
        /// <summary>
        /// Held for the life of this instance and subscribed to in the constructor; Dispose
        /// unsubscribes it so the owner's event no longer references this object.
        /// </summary>
        private ProgramViewModel _owner;
        /// <summary>
        /// Backing field that ParseInstructions and GetActiveLampCount write directly, bypassing
        /// the setter so that reading instructions does not rewrite them.
        /// </summary>
        private Int32 _activeLampCount;
        private bool _enableFront;
        private OutputType _lightType;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// The null check runs before the subscription, so a null owner throws before any event
        /// handler is attached.
        /// </summary>
        public TaFlashViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }
            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read through the owner on every access, so every method here acts on whichever input the
        /// owner currently has selected.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// The instructions are rewritten before the field is stored. If
        /// UpdateArmIntegratedTAInstructions throws, the old count is kept and no change is raised.
        /// Setting the current value again does nothing.
        /// </summary>
        public Int32 ActiveLampCount
        {
            get
            {
                return _activeLampCount;
            }
            set
            {
                if (value == _activeLampCount)
                {
                    return;
                }
                // The new count is paired with the current LightType, because the backing field
                // still holds the old count at this point.
                UpdateArmIntegratedTAInstructions(value, LightType);

                _activeLampCount = value;
                OnPropertyChanged("ActiveLampCount");
            }
        }

        /// <summary>
        /// Builds a new collection on every call, so callers that change the returned list do not
        /// affect other callers.
        /// </summary>
        public static Collection<Int32> AvailableLampCounts
        {
            get
            {
                return new Collection<int>
                {
                    4,
                    5,
                    6,
                    7,
                    8
                };
            }
        }

        /// <summary>
        /// Turning this on adds instructions and turning it off removes them, both on the active
        /// input's physical id. The flag is stored only after that work succeeds.
        /// </summary>
        public bool EnableFront
        {
            get
            {
                return _enableFront;
            }
            set
            {
                if (value == _enableFront)
                {
                    return;
                }

                if (value)
                {
                    AddFrontTAInstructions(ActiveInputViewModel.PhysicalId);
                }
                else
                {
                    RemoveFrontTAFlashInstructions(ActiveInputViewModel.PhysicalId);
                }

                _enableFront = value;
                OnPropertyChanged("EnableFront");
            }
        }

        /// <summary>
        /// Any non-zero count counts as having lamps, including a value read from a helper byte
        /// that is outside AvailableLampCounts.
        /// </summary>
        public bool HasArmIntegratedLamps
        {
            get
            {
                if (ActiveLampCount == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has front traffic advisor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has front traffic advisor; otherwise, <c>false</c>.
        /// </value>
        public bool HasFrontTrafficAdvisor
        {
            // The whole collection is rebuilt on each read, so the result reflects the current
            // lightbar and accessories.
            get
            {
                Collection<TrafficAdvisor> trafficAdvisorCollection = GetTrafficAdvisorCollection(TALocation.Front);
                return trafficAdvisorCollection.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has rear traffic advisor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has rear traffic advisor; otherwise, <c>false</c>.
        /// </value>
        public bool HasRearTrafficAdvisor
        {
            get
            {
                Collection<TrafficAdvisor> trafficAdvisorCollection = GetTrafficAdvisorCollection(TALocation.Rear);
                return trafficAdvisorCollection.Count > 0;
            }
        }

        /// <summary>
        /// Mirrors ActiveLampCount: the instructions are rebuilt with the current lamp count and
        /// the new type before the field changes.
        /// </summary>
        public OutputType LightType
        {
            get
            {
                return _lightType;
            }
            set
            {
                if (value == _lightType)
                {
                    return;
                }
                UpdateArmIntegratedTAInstructions(ActiveLampCount, value);

                _lightType = value;
                OnPropertyChanged("LightType");
            }
        }

        #endregion

        #region Private Method(s)

        /// <summary>
        /// Indexes states 1, 2 and 3 of the active input directly. Unlike AddTaFlashInstructions,
        /// it does not check the state count first. Each state gets the lamp bitmap as its
        /// on-instruction for device 11, followed by the arm flash instructions for that state.
        /// </summary>
        private void AddArmIntegratedTAInstructions(Int32 lampCount, OutputType lightType)
        {
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(11, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.Forward));
            ActiveInputViewModel.Input.States[1].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateOne(lampCount, lightType));

            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(11, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.Forward));
            ActiveInputViewModel.Input.States[2].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateTwo(lampCount, lightType));

            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(11, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.Forward));
            ActiveInputViewModel.Input.States[3].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateThree(lampCount, lightType));

            // The helper instruction must be unique in state 1. It is updated after the arm
            // instructions are appended, so any exception is thrown once the states have already
            // been changed.
            IEnumerable<GuiTaHelperInstruction> guiTaHelperInstructionCollection = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);

            if (guiTaHelperInstructionCollection.Count() != 1)
            {
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
            }
            guiTaHelperInstructionCollection.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
        }

        /// <summary>
        /// Adds the front TA instructions.
        /// </summary>
        /// <param name="physicalId">The physical id.</param>
        private void AddFrontTAInstructions(byte physicalId)
        {
            // For each advisor, its flash instructions are added first and then its off groups.
            // UpdateOffPatternsToLightingGroups itself returns early when off patterns are
            // disabled.
            Collection<TrafficAdvisor> trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            foreach (TrafficAdvisor trafficAdvisor in trafficAdvisorCollection)
            {
                AddTaFlashInstructions(physicalId, trafficAdvisor);
                if (trafficAdvisor.OffGroupCollection.Count != 0)
                {
                    UpdateOffPatternsToLightingGroups(physicalId, trafficAdvisor, true);
                }
            }
        }

        /// <summary>
        /// Adds the rear TA instructions.
        /// </summary>
        /// <param name="physicalId">The physical id.</param>
        private void AddRearTAInstructions(byte physicalId)
        {
            // Same sequence as the front case, applied to the rear traffic advisors.
            Collection<TrafficAdvisor> trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear));
            foreach (TrafficAdvisor trafficAdvisor in trafficAdvisorCollection)
            {
                AddTaFlashInstructions(physicalId, trafficAdvisor);
                if (trafficAdvisor.OffGroupCollection.Count != 0)
                {
                    UpdateOffPatternsToLightingGroups(physicalId, trafficAdvisor, true);
                }
            }
        }

        /// <summary>
        /// Adds the off patterns to lighting groups.
        /// </summary>
        /// <param name="physicalId">The physical id.</param>
        /// <param name="trafficAdvisor">The traffic advisor.</param>
        private void AddOffPatternsToLightingGroups(byte physicalId, TrafficAdvisor trafficAdvisor)
        {
            // Does nothing unless the owner's direction view model has ApplyOffPattern set.
            // Otherwise it behaves like UpdateOffPatternsToLightingGroups called with true.
            if (_owner.TaDirectionViewModel.ApplyOffPattern == false)
            {
                return;
            }

            Collection<CoreLighthead> offGroupCollection = trafficAdvisor.OffGroupLightheadCollection;
            // Every state except index 0 is changed.
            IEnumerable<CoreState> inputStates = _configuration.Controller.Inputs[physicalId].States.Where(state => state.Index != 0);
            foreach (CoreState state in inputStates)
            {
                state.UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, trafficAdvisor.OffGroupCollection);
                TaInstructionHelper.UpdateGroupedLightsOffPattern(state, offGroupCollection, true, trafficAdvisor.DeviceId);
            }
        }

        /// <summary>
        /// Adds the TA flash instructions.
        /// </summary>
        /// <param name="inputIndex">Index of the input.</param>
        /// <param name="trafficAdvisor">The traffic advisor.</param>
        private void AddTaFlashInstructions(byte inputIndex, TrafficAdvisor trafficAdvisor)
        {
            // The dual bitmap is applied along with the main one but is never checked by itself.
            // An advisor with an empty main bitmap adds nothing at all.
            Collection<byte> bitmapCollection = trafficAdvisor.BitmapCollection;
            Collection<byte> dualBitmapCollection = trafficAdvisor.DualBitmapCollection;
            TALocation location = trafficAdvisor.Location;
            bool disableTAFlash = false;

            // A TaDisplayInstruction already present in state 1 stops any new display instruction
            // from being added, in state 1 or in states 2 and 3. Example: with two front advisors,
            // the first call adds display instructions 5, 6 and 7, and the second call finds the
            // state-1 entry and adds none.
            IEnumerable<TaDisplayInstruction> taDisplayInstruction = _configuration.Controller.Inputs[inputIndex].States[1].Instructions.OfType<TaDisplayInstruction>().Select(instruction => instruction);
            if (taDisplayInstruction.Count() > 0)
            {
                disableTAFlash = true;
            }

            if (bitmapCollection.Count > 0)
            {
                _configuration.Controller.Inputs[inputIndex].States[1].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, bitmapCollection);
                _configuration.Controller.Inputs[inputIndex].States[1].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, dualBitmapCollection);
                _configuration.Controller.Inputs[inputIndex].States[1].Instructions.AddRange(TaInstructionHelper.GetTaFlashInstructionsForStateOne(trafficAdvisor, location));

                if (disableTAFlash != true)
                {
                    _configuration.Controller.Inputs[inputIndex].States[1].Instructions.Add(new TaDisplayInstruction(5));
                }
                // States 2 and 3 are written only when the input has them, so an input with two
                // states gets only state-1 instructions.
                if (_configuration.Controller.Inputs[inputIndex].States.Count > 2)
                {
                    _configuration.Controller.Inputs[inputIndex].States[2].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, bitmapCollection);
                    _configuration.Controller.Inputs[inputIndex].States[2].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, dualBitmapCollection);
                    _configuration.Controller.Inputs[inputIndex].States[2].Instructions.AddRange(TaInstructionHelper.GetTaFlashInstructionsForStateTwo(trafficAdvisor, location));

                    if (disableTAFlash != true)
                    {
                        _configuration.Controller.Inputs[inputIndex].States[2].Instructions.Add(new TaDisplayInstruction(6));
                    }
                }
                if (_configuration.Controller.Inputs[inputIndex].States.Count > 3)
                {
                    _configuration.Controller.Inputs[inputIndex].States[3].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, bitmapCollection);
                    _configuration.Controller.Inputs[inputIndex].States[3].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, dualBitmapCollection);
                    _configuration.Controller.Inputs[inputIndex].States[3].Instructions.AddRange(TaInstructionHelper.GetTaFlashInstructionsForStateThree(trafficAdvisor, location));
                    if (disableTAFlash != true)
                    {
                        _configuration.Controller.Inputs[inputIndex].States[3].Instructions.Add(new TaDisplayInstruction(7));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the lamp count from the high four bits of the single GuiTaHelperInstruction in
        /// state 1. Example: a helper byte of 0x62 (98) shifted right by 4 gives 6. With no helper
        /// instruction the count stays as it was, and with more than one it throws. Raises no
        /// change notification.
        /// </summary>
        public void GetActiveLampCount(byte input)
        {
            IEnumerable<GuiTaHelperInstruction> guiTaHelperInstruction = _configuration.Controller.Inputs[input].States[1].Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);
            if (guiTaHelperInstruction.Count() > 0)
            {
                if (guiTaHelperInstruction.Count() != 1)
                {
                    throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
                }
                byte helper = guiTaHelperInstruction.ElementAt(0).Helper;
                _activeLampCount = helper >> 4;
            }
        }

        /// <summary>
        /// Gets the traffic advisor collection.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns></returns>
        private Collection<TrafficAdvisor> GetTrafficAdvisorCollection(TALocation location)
        {
            // Gathers the lightbar's advisors for the location, then adds those of the first
            // InnerEdge accessory if one exists. The result is a new collection.
            InnerEdge innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;
            Collection<TrafficAdvisor> collection = new Collection<TrafficAdvisor>(_configuration.Controller.Lightbar.GetTrafficAdvisorCollection(location));
            if (innerEdge != null)
            {
                collection.AddRange(innerEdge.GetTrafficAdvisorCollection(location));
            }
            return collection;
        }

        /// <summary>
        /// Assigns the backing fields directly rather than through the setters, so reading the
        /// input never rewrites its instructions. All three properties are then announced together.
        /// </summary>
        internal void ParseInstructions()
        { 
            //update the traffic advisor type
            IEnumerable<SingleBytePatternInstruction> trafficAdvisorTypeCollection = ActiveInputViewModel.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == 11);
            // Looks first for pattern instructions on device 11 and falls back to the lightbar's
            // device id. If neither exists, _lightType keeps its previous value.
            if(trafficAdvisorTypeCollection.Count() == 0)
            {
                trafficAdvisorTypeCollection = ActiveInputViewModel.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId);
            }
            if (trafficAdvisorTypeCollection.Count() > 0)
            {
                // Only the first matching instruction is read. A HighLow value equal to 164
                // selects High, and any other value selects Low.
                _lightType = (trafficAdvisorTypeCollection.ElementAt(0).HighLow == 164) ? OutputType.High : OutputType.Low;
            }

            InnerEdge innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;
            Collection<byte> frontTaOutputCollection = new Collection<byte>();
            // Builds the same front collection as GetTrafficAdvisorCollection, inline, in order to
            // collect every output number used by a front advisor.
            Collection<TrafficAdvisor> allFrontTrafficAdvisorCollection = new Collection<TrafficAdvisor>(_configuration.Controller.Lightbar.GetTrafficAdvisorCollection(TALocation.Front));
            if (innerEdge != null)
            {
                allFrontTrafficAdvisorCollection.AddRange(innerEdge.GetTrafficAdvisorCollection(TALocation.Front));
            }
            foreach (TrafficAdvisor trafficAdvisor in allFrontTrafficAdvisorCollection)
            {
                frontTaOutputCollection.AddRange(trafficAdvisor.BitmapCollection);
            }
            // Front is treated as enabled when state one has any lightbar pattern instruction on
            // an output that a front traffic advisor uses, and disabled otherwise.
            IEnumerable<SingleBytePatternInstruction> enableFrontInstruction = ActiveInputViewModel.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId && frontTaOutputCollection.Contains(instruction.OutputNumber));
            _enableFront = enableFrontInstruction.Count() > 0;

            IEnumerable<GuiTaHelperInstruction> guiTaHelperInstructionCollection = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);
            // Uses the same upper-nibble rule and the same single-instance check as
            // GetActiveLampCount.
            if (guiTaHelperInstructionCollection.Count() > 0)
            {
                if (guiTaHelperInstructionCollection.Count() != 1)
                {
                    throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
                }
                byte helper = guiTaHelperInstructionCollection.ElementAt(0).Helper;
                _activeLampCount = helper >> 4;
            }
            OnPropertyChanged("ActiveLampCount");
            OnPropertyChanged("LightType");
            OnPropertyChanged("EnableFront");
        }

        /// <summary>
        /// Removes the arm integrated TA instructions.
        /// </summary>
        private void RemoveArmIntegratedTAInstructions()
        {
            // For each of states 1 to 3, outputs 0 through 7 of device 11 are switched off and
            // their single-byte pattern instructions are removed. This clears whatever any lamp
            // count could have added.
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(11, false, false, new Collection<byte>
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6, 
                7
            });
            ActiveInputViewModel.Input.States[1].RemoveSingleBytePatternInstructions(11, new Collection<byte>
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6, 
                7
            });

            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(11, false, false, new Collection<byte>
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6, 
                7
            });
            ActiveInputViewModel.Input.States[2].RemoveSingleBytePatternInstructions(11, new Collection<byte>
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6, 
                7
            });

            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(11, false, false, new Collection<byte>
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6, 
                7
            });
            ActiveInputViewModel.Input.States[3].RemoveSingleBytePatternInstructions(11, new Collection<byte>
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6, 
                7
            });
        }

        /// <summary>
        /// Works on every front advisor, whether or not its flash instructions are currently
        /// present, and turns off its off groups the same way.
        /// </summary>
        private void RemoveFrontTAFlashInstructions(byte physicalId)
        {
            Collection<TrafficAdvisor> trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            {
                foreach (TrafficAdvisor trafficAdvisor in trafficAdvisorCollection)
                {
                    RemoveTAFlashInstructions(physicalId, trafficAdvisor);
                    if (trafficAdvisor.OffGroupCollection.Count != 0)
                    {
                        UpdateOffPatternsToLightingGroups(physicalId, trafficAdvisor, false);
                    }
                }
            }
        }

        /// <summary>
        /// Rear counterpart of RemoveFrontTAFlashInstructions.
        /// </summary>
        private void RemoveRearTAFlashInstructions(byte physicalId)
        {
            Collection<TrafficAdvisor> trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear));
            {
                foreach (TrafficAdvisor trafficAdvisor in trafficAdvisorCollection)
                {
                    RemoveTAFlashInstructions(physicalId, trafficAdvisor);
                    if (trafficAdvisor.OffGroupCollection.Count != 0)
                    {
                        UpdateOffPatternsToLightingGroups(physicalId, trafficAdvisor, false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every state except index 0. The on-instruction for the main bitmap is cleared,
        /// and the dual bitmap is cleared only when it is non-empty. Pattern instructions are then
        /// removed one output at a time. This method does not itself remove TaDisplayInstruction
        /// entries.
        /// </summary>
        private void RemoveTAFlashInstructions(byte physicalId, TrafficAdvisor trafficAdvisor)
        {
            Collection<byte> dualBitmapCollection = trafficAdvisor.DualBitmapCollection;
            IEnumerable<CoreState> inputStates = _configuration.Controller.Inputs[physicalId].States.Where(state => state.Index != 0);
            foreach (CoreState state in inputStates)
            {
                state.UpdateOnInstruction(trafficAdvisor.DeviceId, false, false, trafficAdvisor.BitmapCollection);
                if (dualBitmapCollection.Count > 0)
                {
                    state.UpdateOnInstruction(trafficAdvisor.DeviceId, false, false, dualBitmapCollection);
                }
                foreach (byte outputNumber in trafficAdvisor.BitmapCollection)
                {
                    state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId,
                        new Collection<byte>
					{
						outputNumber
					});
                }
                foreach (byte outputNumber in dualBitmapCollection)
                {
                    state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId,
                        new Collection<byte>
					{
						outputNumber
					});
                }
            }
        }

        /// <summary>
        /// Removing first means that repeated lamp-count or light-type changes replace the arm
        /// instructions rather than adding to them.
        /// </summary>
        private void UpdateArmIntegratedTAInstructions(Int32 lampCount, OutputType lightType)
        {
            RemoveArmIntegratedTAInstructions();
            AddArmIntegratedTAInstructions(lampCount, lightType);
        }

        /// <summary>
        /// Updates the front TA flash instructions.
        /// </summary>
        /// <param name="location">The location.</param>
        public void UpdateFrontTAFlashInstructions(byte location)
        {
            if (HasFrontTrafficAdvisor == false)
            {
                return;
            }

            RemoveFrontTAFlashInstructions(location);
            AddFrontTAInstructions(location);
        }

        /// <summary>
        /// Updates the rear TA flash instructions.
        /// </summary>
        /// <param name="location">The location.</param>
        public void UpdateRearTAFlashInstructions(byte location)
        {
            if (HasRearTrafficAdvisor == false)
            {
                return;
            }

            RemoveRearTAFlashInstructions(location);
            AddRearTAInstructions(location);
        }

        /// <summary>
        /// value true switches the advisor's off groups on and value false switches them off, in
        /// every state except index 0. Nothing is changed when ApplyOffPattern is false.
        /// </summary>
        private void UpdateOffPatternsToLightingGroups(byte physicalId, TrafficAdvisor trafficAdvisor, bool value)
        {
            if (_owner.TaDirectionViewModel.ApplyOffPattern == false)
            {
                return;
            }

            Collection<CoreLighthead> offGroupCollection = trafficAdvisor.OffGroupLightheadCollection;
            IEnumerable<CoreState> inputStates = _configuration.Controller.Inputs[physicalId].States.Where(state => state.Index != 0);
            foreach (CoreState state in inputStates)
            {
                state.UpdateOnInstruction(trafficAdvisor.DeviceId, false, value, trafficAdvisor.OffGroupCollection);
                TaInstructionHelper.UpdateGroupedLightsOffPattern(state, offGroupCollection, value, trafficAdvisor.DeviceId);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Passes the active-input change on to this view model's bindings. It re-reads
        /// instructions only for inputs using the Common10InputTaFlashEdgeControl macro; for any
        /// other input, the fields keep the values parsed from the previous one.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                if (ActiveInputViewModel.Input.GetMacro() == Macro.Common10InputTaFlashEdgeControl)
                {
                    this.ParseInstructions();
                }
            }
        }

        /// <summary>
        /// The _disposed flag makes the unsubscribe run at most once. base.Dispose is called on
        /// every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && _owner != null)
                {
                    _owner.PropertyChanged -= owner_PropertyChanged;
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
