/*
 * Finds where inputs and outputs are referenced by state settings and constraints, writes a
 * summary of one input to XML, and pastes copied states onto an input. FindAllReferences walks
 * every input's states and records matching settings in each state's InputReferenceObjects, which
 * the other reference helpers also fill or trim. The FindInput… helpers are lazy LINQ queries
 * keyed on a physical input id: each yields the constrained setting once for every constraint
 * child that selects both an input with that id and a state. The collection-based helpers also
 * remove the yielded setting from the owning output's InputReferenceObjects as results are
 * enumerated. ApplyInputCopyPasteRules may show a confirmation dialog and persist the user's
 * choice in application settings before replacing an input's states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Collections.ObjectModel;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Output;
using Alrano.CanCom.Output.Enums;
using Alrano.CanCom.State;
using Alrano.CanCom.Properties;
using System.Collections;
using System.Xml;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.Inputs.Enums;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities;
using System.ComponentModel;

namespace Alrano.CanCom.AmplifierIOModule
{
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {

        /// <summary>
        /// Returns one CoreFindReference per input that has at least one state whose named enable
        /// setting is turned on, listing only those states.
        /// </summary>
        private ObservableCollection<CoreFindReference> FindAllReferences(string propertyName)
        {
            List<CoreFindReference> coreFindReferenceList = new List<CoreFindReference>();

            // cycle through inputs
            foreach (CoreInput input in Inputs)
            {
                // A fresh result per input, kept only if some state matched, so inputs with no
                // matches never appear in the returned collection.
                CoreFindReference foundReference = new CoreFindReference();
                foreach (CoreState state in input.States)
                {
                    // Clearing happens for every state before the switch, so a property name that
                    // matches none of the cases still empties every state's reference list and
                    // yields an empty result.
                    state.InputReferenceObjects.Clear();
                    switch (propertyName)
                    {
                        // Only these four names are recognised; each adds at most one object per
                        // state, so a state's list holds zero or one entry after this pass.
                        case "Enable Activity Tone":
                            if (state.EnableActivityTone.Property == true)
                            {
                                state.InputReferenceObjects.Add(state.EnableActivityTone);
                            }
                            break;
                        case "Enable Control Head Backlight Intensity":
                            if (state.EnableControlHeadBacklightIntensity.Property == true)
                            {
                                state.InputReferenceObjects.Add(state.EnableControlHeadBacklightIntensity);
                            }
                            break;
                        case "Enable Control Head Indicator Intensity":
                            if (state.EnableControlHeadIndicatorIntensity.Property == true)
                            {
                                state.InputReferenceObjects.Add(state.EnableControlHeadIndicatorIntensity);
                            }
                            break;
                        case "Enable Cruise Light Intensity":
                            if (state.EnableCruiseLightIntensity.Property == true)
                            {
                                state.InputReferenceObjects.Add(state.EnableCruiseLightIntensity);
                            }
                            break;
                    }
                    // Example: an input with three states where two have EnableActivityTone on
                    // gives one reference carrying those two states.
                    if (state.InputReferenceObjects.Count > 0)
                    {
                        foundReference.States.Add(state);
                    }
                }
                if (foundReference.States.Count > 0)
                {
                    foundReference.Input = input;
                    coreFindReferenceList.Add(foundReference);
                }
            }
            return new ObservableCollection<CoreFindReference>(coreFindReferenceList);
        }

        /// <summary>
        /// Yields the input interactions of the state that have an action other than None and are
        /// wired to the input whose PhysicalId matches.
        /// </summary>
        private IEnumerable<IConstrained> FindInputActions(int physicalId, CoreState searchState)
        {
            return searchState.InputInteractions.Where(inputAction => inputAction.InputAction != InputAction.None && inputAction.Input.PhysicalId == physicalId).Select(inputAction => inputAction as IConstrained);
        }

        /// <summary>
        /// Yields the state's EnableActivityTone once per constraint child that selects a state and
        /// an input with the given PhysicalId; two such children yield the same object twice.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedActivityTone(int physicalId, CoreState searchState)
        {
            // Children whose SelectedInput or SelectedState is null are skipped before PhysicalId
            // is read.
            return searchState.EnableActivityTone.Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.EnableActivityTone as IConstrained);
        }

        /// <summary>
        /// Same matching rule as the activity tone search, applied to the ArmTAFlashPattern setting
        /// viewed as a CoreFlashPattern.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedArmTaPattern(int physicalId, CoreState searchState)
        {
            return (searchState.ArmTAFlashPattern as CoreFlashPattern).Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.ArmTAFlashPattern as IConstrained);
        }

        /// <summary>
        /// Same matching rule, applied to the control head backlight intensity enable setting.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedBacklightIntensity(int physicalId, CoreState searchState)
        {
            return searchState.EnableControlHeadBacklightIntensity.Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.EnableControlHeadBacklightIntensity as IConstrained);
        }

        /// <summary>
        /// Same matching rule, applied to the cruise light intensity enable setting.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedCruiselightIntensity(int physicalId, CoreState searchState)
        {
            return searchState.EnableCruiseLightIntensity.Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.EnableCruiseLightIntensity as IConstrained);
        }

        /// <summary>
        /// Searches all outputs whose CruiseMode is not None for constraint children that select a
        /// state and an input with the given PhysicalId.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstraintedCruiseModeFromCollection(int physicalId, ObservableCollection<CoreOutput> outputs)
        {
            // Because the query is lazy, the removal passed to Set runs only when the result is
            // enumerated, once per matching child; the yielded CruiseMode is read from Set's
            // return value.
            return
                outputs
                .Where(output => !(output.CruiseMode.Property == CruiseMode.None))
                .SelectMany(output => output.CruiseMode.Constraint.Children, (output, constraint) => new { output, constraint })
                 .Where(e => (e.constraint as CoreConstraint).SelectedInput != null && (e.constraint as CoreConstraint).SelectedState != null && (e.constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId)
                               .Select(e => e.output.Set(o => o.InputReferenceObjects.Remove(o.CruiseMode))
                                                .CruiseMode);
        }

        /// <summary>
        /// Same matching rule, applied to the front lightbar TA flash pattern.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedFrontLightbarTaPattern(int physicalId, CoreState searchState)
        {
            return (searchState.FrontLightbarTAFlashPattern as CoreFlashPattern).Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.FrontLightbarTAFlashPattern as IConstrained);
        }

        /// <summary>
        /// Same matching rule, applied to the control head indicator intensity enable setting.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedIndicatorIntensity(int physicalId, CoreState searchState)
        {
            return searchState.EnableControlHeadIndicatorIntensity.Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.EnableControlHeadIndicatorIntensity as IConstrained);
        }

        /// <summary>
        /// Pairs each active input interaction with each of its constraint children, yielding the
        /// interaction once per child that selects a state and an input with the given PhysicalId.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstraintedInputActions(int physicalId, CoreState searchState)
        {
            return
                searchState.InputInteractions
                .Where(inputAction => !(inputAction.InputAction == InputAction.None))
                .SelectMany(inputAction => inputAction.Constraint.Children, (inputAction, constraint) => new { inputAction, constraint })
                 .Where(e => (e.constraint as CoreConstraint).SelectedInput != null && (e.constraint as CoreConstraint).SelectedState != null && (e.constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId)
                .Select(e => e.inputAction as IConstrained)
                ;
        }

        /// <summary>
        /// Like the cruise mode search, but skips outputs whose pattern display name equals the
        /// None resource text and removes OutputPattern from the output's reference list on
        /// enumeration.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstraintedPatternFromCollection(int physicalId, ObservableCollection<CoreOutput> outputs)
        {
            return
                outputs
                .Where(output => output.OutputPattern.DisplayName != Resources.None)
                .SelectMany(output => output.OutputPattern.Constraint.Children, (output, constraint) => new { output, constraint })
                 .Where(e => (e.constraint as CoreConstraint).SelectedInput != null && (e.constraint as CoreConstraint).SelectedState != null && (e.constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId)
                               .Select(e => e.output.Set(o => o.InputReferenceObjects.Remove(o.OutputPattern))
                                                                    .OutputPattern);
        }

        /// <summary>
        /// Same matching rule, applied to the siren tone to activate.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedSirenTone(int physicalId, CoreState searchState)
        {
            // A state may have no siren tone, so a null tone gives an empty sequence instead of
            // reading its constraint.
            if (searchState.SirenToneToActivate == null) { return Enumerable.Empty<IConstrained>() as IEnumerable<IConstrained>; }
            return searchState.SirenToneToActivate.Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.SirenToneToActivate as IConstrained);
        }

        /// <summary>
        /// Like the cruise mode search, but for PowerMode, removing the output's PowerMode from its
        /// reference list as each match is enumerated.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstraintedPowerModeFromCollection(int physicalId, ObservableCollection<CoreOutput> outputs)
        {
            return
                outputs
                .Where(output => !(output.PowerMode.Property == PowerMode.None))
                .SelectMany(output => output.PowerMode.Constraint.Children, (output, constraint) => new { output, constraint })
                 .Where(e => (e.constraint as CoreConstraint).SelectedInput != null && (e.constraint as CoreConstraint).SelectedState != null && (e.constraint as CoreConstraint).SelectedInput.PhysicalId == physicalId)
                               .Select(e => e.output.Set(o => o.InputReferenceObjects.Remove(o.PowerMode))
                                                    .PowerMode);
        }

        /// <summary>
        /// Same matching rule, applied to the rear lightbar TA flash pattern.
        /// </summary>
        private IEnumerable<IConstrained> FindInputConstrainedRearLightbarTaPattern(int physicalId, CoreState searchState)
        {
            return (searchState.RearLightbarTAFlashPattern as CoreFlashPattern).Constraint.Children.Where(foundReference => ((foundReference as CoreConstraint).SelectedInput != null) && ((foundReference as CoreConstraint).SelectedState != null) && ((foundReference as CoreConstraint).SelectedInput.PhysicalId == physicalId)).Select(foundReference => searchState.RearLightbarTAFlashPattern as IConstrained);
        }

        /// <summary>
        /// Adds up to three settings of an output to the state's reference list, in the order
        /// pattern, cruise mode, power mode; an output with none set adds nothing, and repeated
        /// calls add duplicates.
        /// </summary>
        private static void AddOutputReferences(CoreState searchState, CoreOutput foundOutput)
        {
            // add pattern to referencelist if it represents a pattern
            if (foundOutput.OutputPattern.FlashPatternId != FlashPatternTellarelId.None)
            {
                searchState.InputReferenceObjects.Add(foundOutput.OutputPattern);
            }
            // add CruiseMode to referenceList if it reference CruiseMode
            if (foundOutput.CruiseMode.Property != CruiseMode.None)
            {
                searchState.InputReferenceObjects.Add(foundOutput.CruiseMode);
            }
            // add PowerMode to referenceList if it reference PowerMode
            if (foundOutput.PowerMode.Property != PowerMode.None)
            {
                searchState.InputReferenceObjects.Add(foundOutput.PowerMode);
            }
        }

        /// <summary>
        /// Writes one element named after the input's runtime type, holding its input mode, state
        /// count, button label and physical id as child elements in that order.
        /// </summary>
        private static void AppendXmlInputData(CoreInput input, XmlTextWriter xmlTextWriter)
        {
            // The element name comes from GetType().Name, so subclasses of CoreInput produce
            // differently named elements.
            xmlTextWriter.WriteStartElement(input.GetType().Name);

            xmlTextWriter.WriteStartElement(Resources.InputType);
            xmlTextWriter.WriteValue(input.SwitchValues.InputMode.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement(Resources.StateCount);
            xmlTextWriter.WriteValue(input.States.Count.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement(Resources.ButtonText);
            string xmlDisplayText = string.Empty;

            // A GuiButtonId of 0xFF takes the label from the abbreviation; any other id looks up
            // the tag name instead.
            if (input.DisplayProperty.GuiButtonId == 0xFF)
            {
                xmlDisplayText = input.DisplayProperty.Abbreviation;
            }
            else
            {
                xmlDisplayText = GuiButtonLabeler.RetrieveGuiButtonTagName(input.DisplayProperty.GuiButtonId);
                // Example: a tag name of "A\nB_IMG" becomes "A B" after newlines turn into spaces
                // and the "_IMG" and "TEXT" fragments are removed.
                xmlDisplayText = xmlDisplayText.Replace("\n", " ");
                xmlDisplayText = xmlDisplayText.Replace("_IMG", string.Empty);

                xmlDisplayText = xmlDisplayText.Replace("TEXT", string.Empty);
            }
            xmlTextWriter.WriteValue(xmlDisplayText);
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement(Resources.ButtonPhysicalID);
            xmlTextWriter.WriteValue(input.PhysicalId.ToString());
            xmlTextWriter.WriteEndElement();

            // WriteFullEndElement always emits an explicit closing tag for the outer element.
            xmlTextWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Custom code which attempts to unpack a copied input data and apply the states
        /// to the input which is being considered for pasting
        /// 
        /// There are cases that must be accounted for in this operation
        /// 
        /// 1. The copied states, and recieving input are both multistate in mode, and matching input types ( Fade between intensities ) 
        /// 2. The copied states is binary and the recieving input if boolean and the types match ( 2 State On / Off )
        /// 3. The copied states is binary and the recieving input is multistate in mode, and the inputs are same type ( 2 State to 3 State Outputs )
        /// 4. The copied states is multistate, and the recieving input is biary, and the types match ( 3 State to 2 State Outputs )
        ///    In this case clear the state we are copying to and use only as many states as the recieving input requires
        /// 
        /// </summary>
        /// <returns>
        /// CoreInput relevant to the recieving input configuration
        /// </returns>
        private object ApplyInputCopyPasteRules(CoreInput inputToUpdate, Input.Enums.InputOperation copiedInputsType, ObservableCollection<CoreState> copyInputsStates)
        {
            // A null state collection skips the dialog and returns null, as does a declined
            // confirmation, so callers get null in both cases.
            if (copyInputsStates != null)
            {
                // test the appropriateness of merging copied states onto the selected input
                bool userConfirmedUpdate = true;
                // The warning is shown only while the setting allows it; when skipped, the paste
                // proceeds as confirmed.
                if (Settings.Default.ShowCopyPasteDialog)
                {
                    CopyPasteWarning dialog = new CopyPasteWarning();
                    dialog.ShowDialog();
                    // The dialog is modal, so its result is read only after the user closes it.
                    userConfirmedUpdate = dialog.DialogResult.Value;
                    // Ticking the checkbox turns the warning off and saves the setting, so later
                    // pastes go ahead without asking.
                    if (dialog.checkBoxDoNotDisplay.IsChecked.HasValue && dialog.checkBoxDoNotDisplay.IsChecked.Value)
                    {
                        Settings.Default.ShowCopyPasteDialog = false;
                        Settings.Default.Save();
                    }
                }

                if (userConfirmedUpdate)
                {
                    // The receiving mode comes from the switch values, not from the states cleared
                    // next, so it is unaffected by the clear.
                    Input.Enums.InputOperation pasteInputsType = inputToUpdate.SwitchValues.InputMode;

                    // clear the input down to the defaults ewquired of the input for the recieving CoreState
                    inputToUpdate.States.Clear();
                    // Multi-state into Simple copies only the first MinimumStateCount states;
                    // copyInputsStates must hold at least that many or the indexer throws.
                    // Example: three copied states onto a Simple input with a minimum of two keeps
                    // states 0 and 1 and drops the third.
                    if ((copiedInputsType != Input.Enums.InputOperation.Simple) && (pasteInputsType == Input.Enums.InputOperation.Simple))
                    {
                        // In the event we are copying a multi state input into a single state input, we must account
                        // for the number of inputs required by the recieving reciever to act as a simple input
                        for (int index = 0; index < inputToUpdate.MinimumStateCount; index++)
                        {
                            // append the duplicated StateData to the CoreInput
                            inputToUpdate.States.Add(copyInputsStates[index].Clone() as CoreState);
                        }
                    }
                    else
                    {
                        // Every other mode pairing takes all copied states, so two states pasted
                        // onto a multi-state input leave it with exactly two states, regardless of
                        // how many it held before.
                        foreach (CoreState state in copyInputsStates)
                        {
                            // append the duplicated StateData to the CoreInput
                            inputToUpdate.States.Add(state.Clone() as CoreState);
                        }
                    }
                    // return the CoreInput
                    return inputToUpdate;
                }
                return null;
            }
            return null;
        }
    }
}
