using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.CanCom.Output.Enums;
using Alrano.CanCom.Siren;
using Alrano.CanCom.State;
using Alrano.Inputs.Enums;
using Alrano.Utilities.Enums;


namespace Alrano.CanCom.AmplifierIOModule
{
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Splits the raw instruction bytes into master instructions. The first byte of each
        /// instruction holds its length; a length of 0 stands for a three byte instruction.
        /// </summary>
        private static Stack<InstructionMaster> UpdateInstructionsToMasterInstructions(List<byte> instructions)
        {
            // Works on a copy because the loop below removes consumed bytes, so the caller's list
            // is never shortened.
            var instructionsList = new List<byte>(instructions);
            var polledInstructions = new Stack<InstructionMaster>();
            
                    //Get the instruction length
                    while (instructionsList.Count > 0)
                    {
                        var lengthOfInstruction = new List<byte>();
                        // The first byte of each instruction is its total length, including that
                        // length byte. A value of 0 means a three byte instruction with no
                        // parameters. For any other value it must be at least 3 and no larger than
                        // the bytes left, or GetRange throws.
                        var lengthOfInstructionSection = instructionsList[0];
                        if(lengthOfInstructionSection == 0)
                        {
                        lengthOfInstructionSection = 3;
                        }
                        else
                        {
                        // Parameter bytes start at index 3. For example, a length byte of 5 gives
                        // 5 - 3 = 2 parameter bytes, taken from indices 3 and 4.
                        lengthOfInstruction = instructionsList.GetRange(3, lengthOfInstructionSection - 3);
                        
                        }
                        // The lookup key is built from the first three bytes, so the length byte
                        // is part of the key. At least three bytes must remain, even when a length
                        // byte of 0 is read.
                        var firstKey = new CoreInstruction(instructionsList[0], instructionsList[1], instructionsList[2]);
                        // Unknown keys are not pushed, but their bytes are still removed below, so
                        // parsing carries on with the next instruction.
                        if (CoreInstruction.instructionDictionary.ContainsKey(firstKey))
                        {
                            // The stored bytes hold the whole instruction, header included, not
                            // only the parameters.
                            var bytes = new List<byte>(instructionsList.GetRange(0, lengthOfInstructionSection));
                            var itType = CoreInstruction.instructionDictionary[firstKey];
                            polledInstructions.Push(new InstructionMaster
                                {
                                    InstructionType = itType,
                                    Bytes = bytes
                                });
                        }
                        // Advances to the next instruction. If this step is dropped, the loop
                        // never ends.
                        instructionsList.RemoveRange(0, lengthOfInstructionSection);
                    }

            // Enumerating a Stack yields its items from the top, that is newest first. Pushing
            // them onto a second stack reverses the order again. For input A, B, C,
            // polledInstructions has C on top, and the returned stack has A on top, so popping
            // gives the instructions in file order.
            var instr = new Stack<InstructionMaster>();
                    foreach (var ins in polledInstructions)
                    {
                        instr.Push(ins);
                    }

                    return instr;
                
        }


        /// <summary>
        /// Applies an instruction to the state and its GUI properties. Selecting the control head 
        /// intensity adds the constraint into the constraint tree for proper modification markings.
        /// </summary>
        private static void UpdatePropertiesAndGuiBasedOnInstructionType(CoreController controller, 
          CoreInput coreInput, CoreState coreState, 
          InstructionTypes cmdType, List<byte> parameters, 
          List<SirenSequence> sirenSequences, CoreConstraint constraint)
        {
         
          // Every case that reads parameters[0] needs at least one parameter byte, or an
          // ArgumentOutOfRangeException is thrown.
          switch (cmdType)
          {
            case InstructionTypes.ArmActivate:
              PerformArmActivateDeactivateUpdates(coreState, 
                parameters, 
                InputAction.Activate, constraint);
              break;
            case InstructionTypes.ArmBacklightIntensity:
            case InstructionTypes.HhchBacklightIntensity:
            case InstructionTypes.LchBacklightIntensity:
            case InstructionTypes.SasBacklightIntensity:
                    // The enable flag and the constraint are set before the value, so the GUI
                    // shows the option as selected and marks it as modified through the constraint
                    // tree.
                    coreState.EnableControlHeadBacklightIntensity.Property = true;
                    coreState.EnableControlHeadBacklightIntensity.Constraint = constraint;
                    coreState.BacklightIntensity = parameters[0];
              break;
            case InstructionTypes.ArmCruiseOn:
              PerformCruiseUpdates(coreState, parameters, 
                CruiseMode.On, 
                cmdType, constraint);
              break;
            case InstructionTypes.ArmCruiseOff:
              PerformCruiseUpdates(coreState, parameters, 
                CruiseMode.Off, 
                cmdType, constraint);
              break;
            case InstructionTypes.ArmDeactivate:
              PerformArmActivateDeactivateUpdates(coreState, 
                parameters, 
                InputAction.Deactivate, constraint);
              break;
            case InstructionTypes.ArmHighPower:
              PerformPowerUpdates(coreState, 
                parameters, 
                PowerMode.High, 
                cmdType, constraint);
              break;
            case InstructionTypes.ArmIndicatorIntensity:
            case InstructionTypes.HhchIndicatorIntensity:
            case InstructionTypes.LchIndicatorIntensity:
            case InstructionTypes.SasIndicatorIntensity:
                    coreState.EnableControlHeadIndicatorIntensity.Property = true;
                    coreState.EnableControlHeadIndicatorIntensity.Constraint = constraint;
                    coreState.IndicatorIntensity = parameters[0];
              break;
            case InstructionTypes.ArmLowPower:
              PerformPowerUpdates(coreState, 
                parameters, 
                PowerMode.Low, 
                cmdType, constraint);
              break;
            case InstructionTypes.ArmOverrideTone:
              PerformArmToneCommandUpdates(coreInput, 
                coreState, 
                parameters, sirenSequences, constraint, true);
              break;
            case InstructionTypes.ArmPatternMask:
              PerformPatternMaskUpdates(coreState, parameters, 
                cmdType, constraint);
              break;
            case InstructionTypes.ArmSet:
              PerformArmSetUpdates(controller, coreState, 
                parameters, constraint);
             
              break;
            case InstructionTypes.ArmSingleBytePattern:
              PerformSingleBytePatternUpdates(coreState, 
                parameters, 
                cmdType, constraint);
              break;
            case InstructionTypes.ArmTaDisplay:
              // An operating mode of None is ignored and leaves the current Operation unchanged,
              // instead of clearing it.
              if (((TAOperatingMode)parameters[0]) 
                  == TAOperatingMode.None)
                break;
              coreState.ArmTAFlashPattern.Operation = (TAOperatingMode)parameters[0];
              break;
            case InstructionTypes.ArmTone:
              PerformArmToneCommandUpdates(coreInput, coreState, parameters, sirenSequences, constraint, false);
              break;
            case InstructionTypes.GuiTaPageHelper:
              PerformGuiTaInversionUpdates(coreState, 
                parameters, constraint);
              break;
                        case InstructionTypes.HhchActivityTone:
            case InstructionTypes.LchActivityTone:
            case InstructionTypes.SasActivityTone:
                    coreState.EnableActivityTone.Property = true;
                    coreState.EnableActivityTone.Constraint = constraint;
              break;
            case InstructionTypes.ArmCruiseIntensity:
            case InstructionTypes.LbCruiseIntensity:
                    coreState.EnableCruiseLightIntensity.Property = true;
                    coreState.EnableCruiseLightIntensity.Constraint = constraint;
                    coreState.CruiseLightIntensity = parameters[0];
              break;
            case InstructionTypes.LbCruiseOn:
              PerformCruiseUpdates(coreState, parameters, 
                CruiseMode.On, 
                cmdType, constraint);
              break;
            case InstructionTypes.LbCruiseOff:
              PerformCruiseUpdates(coreState, parameters, 
                CruiseMode.Off, 
                cmdType, constraint);
              break;
            case InstructionTypes.LbHighPower:
              PerformPowerUpdates(coreState, parameters, 
                PowerMode.High, 
                cmdType, constraint);
              break;
            case InstructionTypes.LbLowPower:
              PerformPowerUpdates(coreState, 
                parameters, PowerMode.Low, 
                cmdType, constraint);
              break;
            case InstructionTypes.LbPatternMask:
                PerformPatternMaskUpdates(coreState, parameters, 
                    cmdType, constraint);
                break;
            case InstructionTypes.LbSingleBytePattern:
              PerformSingleBytePatternUpdates(coreState, 
                parameters, cmdType, constraint);
              break;
            // These types are recognised but change nothing in the state. They are listed here so
            // that they do not fall through to the invalid instruction dialog.
            case InstructionTypes.ArmOn:
            case InstructionTypes.ArmOff:
            case InstructionTypes.LbOn:
            case InstructionTypes.LbOff:
            case InstructionTypes.Terminator000:
            case InstructionTypes.Terminator300:
            case InstructionTypes.Hybrid:
            case InstructionTypes.Hybrid2:
              //Do Nothing!
              break;
            default:
              // An unrecognised type only shows a modal dialog. Nothing is thrown, so the caller
              // continues with the next instruction.
              var instruction = new InvalidInstruction();
              instruction.ShowDialog();
              break;
          }
        }

        /// <summary>
        /// Maps a raw target byte to an output type. Both 0x51 and 0xA1 map to ArmOutput. Any byte
        /// not listed maps to None, not to an error.
        /// </summary>
        private static TargetOutputType UpdateTargetOutputType(byte targetOutputType)
        {
            switch (targetOutputType)
            {
                case 0x51:
                case 0xA1:
                    return TargetOutputType.ArmOutput;
                case 0xA4:
                    return TargetOutputType.Front;
                case 0xAA:
                    return TargetOutputType.Rear;
                default:
                    return TargetOutputType.None;
            }
        }

        /// <summary>
        /// Takes the 16 bit binary representation of the file signature 
        /// and compairs that to the bytes from the file.  If they are not 
        /// the same, it shows a dialog box informing the 
        /// user the file could not be read due to a damaged file.
        /// </summary>
        private static bool VerifySignature(CoreHeader coreHeader, byte lsbSignature, byte msbSignature)
        {
            // The two bytes are combined little-endian style. For example, msb 0x12 and lsb 0x34
            // give 0x1234. The result is compared with the header's Signature.
            var coreHeaderSignature = (msbSignature << 8) + lsbSignature;
            if (coreHeaderSignature == coreHeader.Signature) return true;
            // On a mismatch the dialog is shown before false is returned, so callers should not
            // show a second error.
            var fileSignatureDoesNotMatch = new FileSignatureDoesNotMatch();
            fileSignatureDoesNotMatch.ShowDialog();
            return false;
        }

    /// <summary>
    /// If the InputInteaction is already attached to the given Input (the one being removed) and if that InputInteaction is 
    /// assigned to the state being removed, the Input Interaction should be set to a Blank row.
    /// </summary>
    public void HandleAffectedInputActionsOnStateRemoved(CoreInput input, int stateIndexToRemove)
    {
      //Loop through all Inputs.
      foreach (var inputToChange in this.Inputs)
      {
        //Loop through the states of a given input.
        foreach (var stateToChange in inputToChange.States)
        {                               
          //Find InputInteactions that are the same as the InputInteraction that is being deleted.
          var inputInteractionsAffected =
            stateToChange.InputInteractions.Where
            (interaction => 
              interaction.Input.PhysicalId == input.PhysicalId 
              && interaction.SetStateIndex == stateIndexToRemove);

          //Loop through the inputInteractions affected and set them both to Blank rows.
          foreach (var inputInteraction in inputInteractionsAffected)
          {
                        // Both fields are reset together, so the interaction becomes a Blank row
                        // that no longer points at the removed state index. Only the items'
                        // properties change, not the collection, so the lazy Where can still be
                        // enumerated safely.
                        inputInteraction.SetStateIndex = 0;
                        inputInteraction.InputAction = InputAction.Blank;
          }
        }
      }
    }

        /// <summary>
        /// Iterate through all inputs, states, inputInteractions, children constraints and remove the ones that are
        /// attached to the input state that the user just deleted.
        /// </summary>
        public void HandleAffectedConstraintsOnStateRemoved(CoreInput input, int stateIndexToRemove)
        {
            // Matches are collected first and removed only after every search is done. The Get
            // methods return lazy queries over the same Children collections, so removing while
            // they are being enumerated would invalidate the enumeration.
            var constraintsToBeDeletedFromTree = new List<Helper>();
            //Loop through all Inputs.
            foreach (var inputToChange in this.Inputs)
            {
        //Loop through the states of a given input.
        foreach (var stateToChange in inputToChange.States)
        {
          //Find constraints on InputActions that assosciate to the state removed.
          var actionConstraintsToRemove = GetInputActionConstraintsToDelete(input.PhysicalId, stateToChange.InputInteractions, stateIndexToRemove);
          // ToArray runs each lazy query right away, while the tree is still unchanged.
          constraintsToBeDeletedFromTree.AddRange(actionConstraintsToRemove.ToArray());

          //Output Patterns
          var outputPatternConstraintsToRemove = GetOutputPatternConstraintsToDelete(input.PhysicalId, stateToChange.OutputsMaster, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(outputPatternConstraintsToRemove.ToArray());

          //Siren Sequences
          var sirenToneConstraintsToRemove = GetSirenToneConstraintsToDelete(input.PhysicalId, stateToChange.SirenToneToActivate, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(sirenToneConstraintsToRemove.ToArray());

                    //Cruise Mode
          var cruiseModeConstraintsToRemove = GetCruiseModeConstraintsToDelete(input.PhysicalId, stateToChange.OutputsMaster, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(cruiseModeConstraintsToRemove.ToArray());

          //Power Mode
          var powerModeConstraintsToRemove = GetPowerModeConstraintsToDelete(input.PhysicalId, stateToChange.OutputsMaster, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(powerModeConstraintsToRemove.ToArray());

          //Arm TAFlashPattern
          var armTaFlashPattern = GetArmTAFlashPatternConstraintsToDelete(input.PhysicalId, stateToChange.ArmTAFlashPattern, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(armTaFlashPattern.ToArray());

          //FrontLightbar TAFlashPattern
          var frontLightbarTaFlashPattern = GetFrontLightbarTAFlashPatternConstraintsToDelete(input.PhysicalId, stateToChange.FrontLightbarTAFlashPattern, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(frontLightbarTaFlashPattern.ToArray());

          //RearLightbar TAFlashPattern
          var rearLightbarTaFlashPattern = GetRearLightbarTAFLashPatternConstraintsToDelete(input.PhysicalId, stateToChange.RearLightbarTAFlashPattern, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(rearLightbarTaFlashPattern.ToArray());

          //Backlight Intensity
          var selectedBacklightIntensity = GetBacklightIntensityConstraintsToDelete(input.PhysicalId, stateToChange.EnableControlHeadBacklightIntensity, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(selectedBacklightIntensity.ToArray());

          //Indicator Intensity
          var selectedIndicatorIntensity = GetIndicatorIntensityConstraintsToDelete(input.PhysicalId, stateToChange.EnableControlHeadIndicatorIntensity, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(selectedIndicatorIntensity.ToArray());

          //Cruise Light Intensity
          var selectedCruiseLightIntensity = GetCruiseLightIntensityConstratinsToDelete(input.PhysicalId, stateToChange.EnableCruiseLightIntensity, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(selectedCruiseLightIntensity.ToArray());

          //Activity Tone
          var selectedActivityTone = GetActivityToneConstraintsToDelete(input.PhysicalId, stateToChange.EnableActivityTone, stateIndexToRemove);
          constraintsToBeDeletedFromTree.AddRange(selectedActivityTone.ToArray());
        }
            }

            //Remove all the constraints found from the tree.
            foreach (var helper in constraintsToBeDeletedFromTree)
            {
                // Each constraint is removed from the children of the object that owns it, which
                // Helper recorded. The constraint objects themselves are left untouched.
                helper.Constrained.Constraint.Children.Remove(helper.Constraint);
            }
        }


        /// <summary>
        /// Get all the constraints for the Input Actions That will need to be removed from the constraint tree
        /// </summary>
        private IEnumerable<Helper> GetInputActionConstraintsToDelete(byte physicalId, ObservableCollection<InputInteraction> inputInteractions, int stateIndexToRemove)
    {
          //Get all the input interactions that have children constraints.
          //Flatten the input interactions and children input interactions into one object.
          //Select only the children input interactions that are constrained to the same input and state as the state being deleted.
          //Map the input interaction and its constraint into a Helper.
          var affectedAndChildFlattenedWithConstraints = 
            inputInteractions.Where
              (interaction => interaction.Constraint.Children.Count() > 0)
            .SelectMany
              (interaction => interaction.Constraint.Children, (interaction, constraint) => new {interaction, constraint})
            .Where
              (e => ((CoreConstraint) e.constraint).SelectedInput != null 
                  && ((CoreConstraint) e.constraint).SelectedState != null 
                  && ((CoreConstraint) e.constraint).SelectedInput.PhysicalId == physicalId
              && ((CoreConstraint) e.constraint).SelectedState.OrdinalIndex == stateIndexToRemove)
            .Select
              (e => new Helper { Constrained = e.interaction, Constraint = e.constraint});

          // The query is lazy. It runs only when the caller enumerates it.
          return affectedAndChildFlattenedWithConstraints;
    }


        /// <summary>
        /// Get all the constraints for the Output Patterns That will need to be removed from the constraint tree
        /// </summary>
        private IEnumerable<Helper> GetOutputPatternConstraintsToDelete(byte physicalId, ObservableCollection<CoreOutput> outputsMaster, int stateIndexToRemove)
        {
          // Same matching rule as for input actions, applied to each output's OutputPattern. The
          // Helper records the OutputPattern itself as the owner, so removal targets its
          // Constraint.Children.
          var affectedAndChildFlattenedWithConstraints =
            outputsMaster.Where
              (output => output.OutputPattern.Constraint.Children.Count() > 0)
            .SelectMany
              (output => output.OutputPattern.Constraint.Children, (output, constraint) => new {output, constraint})
            .Where
              (e => ((CoreConstraint) e.constraint).SelectedInput != null 
                  && ((CoreConstraint) e.constraint).SelectedState != null 
                  && ((CoreConstraint) e.constraint).SelectedInput.PhysicalId == physicalId 
                  && ((CoreConstraint) e.constraint).SelectedState.OrdinalIndex == stateIndexToRemove)
            .Select
              (e => new Helper { Constrained = e.output.OutputPattern, Constraint = e.constraint});

          return affectedAndChildFlattenedWithConstraints;
        }

        /// <summary>
        /// Get all the constraints for the Siren Sequences That will need to be removed from the constraint tree
        /// </summary>
        private IEnumerable<Helper> GetSirenToneConstraintsToDelete(byte physicalId, SirenSequence sirenToneToActivate, int stateIndexToRemove)
        {
            // A state with no siren tone has nothing to remove, so an empty sequence is returned
            // and no null is dereferenced.
            if (sirenToneToActivate == null) return Enumerable.Empty<Helper>();
            // Here the Count check runs for every child, inside the filter, rather than as a
            // separate pre-filter. The result is the same.
            var affectedAndChildFlattenedWithConstraints = sirenToneToActivate.Constraint.Children.Where
                (
                    constraint => sirenToneToActivate.Constraint.Children.Count() > 0
                        && ((CoreConstraint) constraint).SelectedInput != null
                        && ((CoreConstraint) constraint).SelectedState != null
                        && ((CoreConstraint) constraint).SelectedInput.PhysicalId == physicalId
                        && ((CoreConstraint) constraint).SelectedState.OrdinalIndex == stateIndexToRemove)
                .Select
                (
                    constraint => new Helper { Constrained = sirenToneToActivate, Constraint = constraint });

            return affectedAndChildFlattenedWithConstraints;
        }


        /// <summary>
        /// Get all the constraints for the Cruise Modes That will need to be removed from the constraint tree
        /// </summary>
        private IEnumerable<Helper> GetCruiseModeConstraintsToDelete(byte physicalId, ObservableCollection<CoreOutput> outputsMaster, int stateIndexToRemove)
        {
            // The Helper owner is the output's CruiseMode, so matching children are later removed
            // from CruiseMode.Constraint.Children.
            var affectedAndChildFlattenedWithConstraints =
            outputsMaster.Where
                (output => output.CruiseMode.Constraint.Children.Count() > 0)
            .SelectMany
                (output => output.CruiseMode.Constraint.Children, (output, constraint) => new { output, constraint })
            .Where
                (e => ((CoreConstraint)e.constraint).SelectedInput != null
                    && ((CoreConstraint)e.constraint).SelectedState != null
                    && ((CoreConstraint)e.constraint).SelectedInput.PhysicalId == physicalId
                    && ((CoreConstraint)e.constraint).SelectedState.OrdinalIndex == stateIndexToRemove)
            .Select
                (e => new Helper { Constrained = e.output.CruiseMode, Constraint = e.constraint });

            return affectedAndChildFlattenedWithConstraints;
        }

        /// <summary>
        /// Get all the constraints for the Power Modes That will need to be removed from the constraint tree
        /// </summary>
        private IEnumerable<Helper> GetPowerModeConstraintsToDelete(byte physicalId, ObservableCollection<CoreOutput> outputsMaster, int stateIndexToRemove)
        {
            // The Helper owner is the output's PowerMode, so matching children are later removed
            // from PowerMode.Constraint.Children.
            var affectedAndChildFlattenedWithConstraints =
            outputsMaster.Where
                (output => output.PowerMode.Constraint.Children.Count() > 0)
            .SelectMany
                (output => output.PowerMode.Constraint.Children, (output, constraint) => new { output, constraint })
            .Where
                (e => ((CoreConstraint)e.constraint).SelectedInput != null
                    && ((CoreConstraint)e.constraint).SelectedState != null
                    && ((CoreConstraint)e.constraint).SelectedInput.PhysicalId == physicalId
                    && ((CoreConstraint)e.constraint).SelectedState.OrdinalIndex == stateIndexToRemove)
            .Select
                (e => new Helper { Constrained = e.output.PowerMode, Constraint = e.constraint });

            return affectedAndChildFlattenedWithConstraints;
        }

        /// <summary>
        /// Get all the constraints for the Arm TAFlash Pattern That will need to be removed from the constraint tree
        /// </summary>
        private IEnumerable<Helper> GetArmTAFlashPatternConstraintsToDelete(byte physicalId, TAFlashPattern armTAFlashPattern, int stateIndexToRemove)
        {
            // The pattern is cast to CoreFlashPattern to reach its Constraint. A TAFlashPattern of
            // another type throws InvalidCastException, and a null pattern throws as well. The
            // Helper keeps the uncast pattern as the owner.
            var affectedAndChildFlattenedWithConstraints =
            ((CoreFlashPattern)armTAFlashPattern).Constraint.Children.Where
                (constraint => ((CoreFlashPattern)armTAFlashPattern).Constraint.Children.Count() > 0
                    && ((CoreConstraint)constraint).SelectedInput != null
                    && ((CoreConstraint)constraint).SelectedState != null
                    && ((CoreConstraint)constraint).SelectedInput.PhysicalId == physicalId
                    && ((CoreConstraint)constraint).SelectedState.OrdinalIndex == stateIndexToRemove)
            .Select
                (constraint => new Helper { Constrained = armTAFlashPattern, Constraint = constraint });

            return affectedAndChildFlattenedWithConstraints;
        }
  }
}
