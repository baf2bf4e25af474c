/*
 * Applies the byte parameters of a decoded instruction to a CoreState. Arm-set updates change one
 * input interaction, and tone updates pick a siren sequence by a 1-based index. Cruise, power and
 * pattern-mask updates set properties on every output whose BitmapIndex bit is set in a bitmask
 * built from the parameters. GUI TA inversion updates unpack flag bits and a lamp count from a
 * single byte. Every helper reads fixed byte positions through enum casts, so the parameter list
 * must be long enough for the positions it uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Linq;
using System.Windows.Threading;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Output;
using Alrano.CanCom.Output.Enums;
using Alrano.CanCom.Siren;
using Alrano.CanCom.State;
using Alrano.Inputs.Enums;
using Alrano.Utilities;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Helpers;
using Alrano.Utilities.Interfaces;

namespace Alrano.CanCom.AmplifierIOModule
{
	public partial class CoreController : IDisposable, INotifyPropertyChanged
	{
		#region Private Methods  ====================================================================== Private Methods

		/// <summary>
		/// Acts only when exactly one interaction matches the physical id in the parameters, so a
		/// missing or duplicated id leaves the state unchanged. It then arms that interaction only
		/// if controller.Inputs also holds exactly one input with that id and the state byte is
		/// below its NumberOfStates. Otherwise the interaction is set to ArmToNone.
		/// </summary>
		private static void PerformArmSetUpdates(CoreController controller, CoreState coreState,
			List<byte> parameters, CoreConstraint constraint)
		{
			// The Where query is lazy, so Count() and each ElementAt(0) below enumerate
			// InputInteractions again.
			var sourceInput = coreState.InputInteractions.Where(inputInteraction =>
					inputInteraction.Input.PhysicalId == parameters[(Int32)ManualInput.InputPhysicalId]);
			if (sourceInput.Count() == 1)
			{
				var inputs = controller.Inputs.Where(input =>
					input.PhysicalId == Convert.ToInt32(parameters[(Int32)ManualInput.InputPhysicalId]));
				// Example: for an input with NumberOfStates 3, a state byte of 2 arms state 2,
				// while a state byte of 3 fails the range check and falls through to ArmToNone.
				if (inputs.Count() == 1 &&
					(parameters[(Int32)ManualInput.State] >= 0) &&
					(parameters[(Int32)ManualInput.State] < inputs.ElementAt(0).NumberOfStates))
				{
					// The constraint is assigned as the same object passed in, with no Clone call.
					sourceInput.ElementAt(0).InputAction = InputAction.ArmState;
					sourceInput.ElementAt(0).SetStateIndex = parameters[(Int32)ManualInput.State];
					sourceInput.ElementAt(0).Constraint = constraint;

				}
				else
				{
					sourceInput.ElementAt(0).InputAction = InputAction.ArmToNone;
				}
			}
		}

		/// <summary>
		/// ToneToPlay is 1-based: byte 1 selects sirenSequences[0], and byte 0 fails the first
		/// check. Example: with 4 sequences, byte 4 selects index 3, but byte 5 gives 4, which is
		/// not below Count, so SirenToneToActivate keeps its previous value.
		/// </summary>
		private static void PerformArmToneCommandUpdates(CoreInput coreInput, CoreState coreState,
			List<byte> parameters, List<SirenSequence> sirenSequences, CoreConstraint constraint, Boolean playAsOverride)
		{
			if ((parameters[(Int32)SirenTonePattern.ToneToPlay] - 1 >= 0) &&
					(parameters[(Int32)SirenTonePattern.ToneToPlay] - 1 < sirenSequences.Count))
			{
				// The clone of the chosen sequence becomes the tone to activate, and the next two
				// lines tag that object with the override flag and the constraint.
				coreState.SirenToneToActivate = sirenSequences[parameters[(Int32)SirenTonePattern.ToneToPlay] - 1].Clone() as SirenSequence;
				coreState.SirenToneToActivate.PlayAsOverrideTone = playAsOverride;
				coreState.SirenToneToActivate.Constraint = constraint;
			}
		}

		/// <summary>
		/// The whole parameter list becomes the mask, and BitArray numbers bits least-significant
		/// first within each byte. Example: parameters [0x05, 0x01] set indexes 0, 2 and 8. Outputs
		/// with BitmapIndex 255 are skipped. Any other BitmapIndex must fall inside the mask's bit
		/// count, or the BitArray indexer throws. Arm cruise commands touch the four arm output
		/// collections, lightbar cruise commands touch only LightbarPatterns, and other command
		/// types change nothing.
		/// </summary>
		private static void PerformCruiseUpdates(CoreState coreState,
			List<byte> parameters, CruiseMode cruiseMode, InstructionTypes cmdType, CoreConstraint constraint)
		{
			var bitArrayPatternMask = new BitArray(parameters.ToArray());

			if ((cmdType == InstructionTypes.ArmCruiseOn) ||
				(cmdType == InstructionTypes.ArmCruiseOff))
			{
				foreach (var coreOutput in coreState.LedOutput1To16Patterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						// The same cruiseMode argument serves both the On and Off commands. The
						// constraint object is shared by every matched output rather than cloned.
						coreOutput.CruiseMode.Property = cruiseMode;
						coreOutput.CruiseMode.Constraint = constraint;
					}
				}

				foreach (var coreOutput in coreState.LedOutput17To32Patterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.CruiseMode.Property = cruiseMode;
						coreOutput.CruiseMode.Constraint = constraint;
					}
				}

				foreach (var coreOutput in coreState.HighCurrentOutputsPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.CruiseMode.Property = cruiseMode;
						coreOutput.CruiseMode.Constraint = constraint;
					}
				}

				foreach (var coreOutput in coreState.TAOutputsPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.CruiseMode.Property = cruiseMode;
						coreOutput.CruiseMode.Constraint = constraint;
					}
				}
			}
			else if ((cmdType == InstructionTypes.LbCruiseOn) ||
					 (cmdType == InstructionTypes.LbCruiseOff))
			{
				foreach (var coreOutput in coreState.LightbarPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.CruiseMode.Property = cruiseMode;
						coreOutput.CruiseMode.Constraint = constraint;
					}
				}
			}
		}

		/// <summary>
		/// Bit layout of the single byte: bit 3 is the control head display, bit 2 the arm TA
		/// inversion, bit 1 the front lightbar inversion, bit 0 the rear lightbar inversion, and
		/// the upper nibble is the arm lamp count.
		/// </summary>
		private static void PerformGuiTaInversionUpdates(CoreState coreState,
					List<byte> parameters, CoreConstraint constraint)
		{
			// Set the Control Head TA display
			coreState.ArmTAFlashPattern.UpdateControlHeadDisplay = ((parameters[(Int32)GuiTaInversion.GuiTaInversion] & 0x08) == 0x08);

			// Set the arm TA output pattern inversion state
			coreState.ArmTAFlashPattern.InvertTAPattern = ((parameters[(Int32)GuiTaInversion.GuiTaInversion] & 0x04) == 0x04);

			// Set the front lightbar TA output pattern inversion state
			coreState.FrontLightbarTAFlashPattern.InvertTAPattern = ((parameters[(Int32)GuiTaInversion.GuiTaInversion] & 0x02) == 0x02);

			// Set the rear lightbar TA output pattern inversion state
			coreState.RearLightbarTAFlashPattern.InvertTAPattern = ((parameters[(Int32)GuiTaInversion.GuiTaInversion] & 0x01) == 0x01);

			// Example: 0x6D (0110 1101) sets the display, arm and rear inversion flags, clears
			// front inversion, and gives a lamp count of 6. An upper nibble of 0 maps to a lamp
			// count of 8.
			var armOutputEnableSelect = parameters[(Int32)GuiTaInversion.GuiTaInversion] >> 4;
			coreState.ArmTAFlashPattern.LampCount = armOutputEnableSelect != 0 ? armOutputEnableSelect : 8;
		}

		/// <summary>
		/// Byte 0 carries the flash pattern id, and delay, phase and duty cycle come from their
		/// PatternMask positions. The 64-bit mask selects the outputs. The pattern is looked up
		/// again for each matched output, so outputs do not share one pattern instance. A returned
		/// FlashPatternId of 255 leaves that output untouched.
		/// </summary>
		private static void PerformPatternMaskUpdates(CoreState coreState, List<byte> parameters,
					InstructionTypes cmdType, CoreConstraint constraint)
		{
			// create bitarray of the patterns masks from the bytes 4 - 11
			var patternMaskParameters = parameters.GetRange(4, 8);
			// GetRange(4, 8) needs at least 12 parameters; with fewer it throws.
			var bitArrayPatternMask = new BitArray(patternMaskParameters.ToArray());

			if (cmdType == InstructionTypes.ArmPatternMask)
			{
				foreach (var coreOutput in coreState.LedOutput1To16Patterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						// Update the pattern
						var flashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
						if ((Int32)flashPattern.FlashPatternId != 255)
						{
							coreOutput.OutputPattern = flashPattern;
							coreOutput.OutputPattern.Delay = parameters[(Int32)PatternMask.PatternDelay];
							coreOutput.OutputPattern.Phase = (PatternPhase)parameters[(Int32)PatternMask.PatternPhase];
							// The duty cycle byte is split by nibble, and the high nibble is kept
							// in place rather than shifted. Example: 0xA3 gives flashing and
							// steady maximums of 0xA0 and a low power duty cycle of 0x03. The full
							// byte also feeds UpdateTargetOutputType.
							coreOutput.FlashingMaximumDutyCycle =
									(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.SteadyMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.LowPowerDutyCycle = (Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0x0F);
							coreOutput.OutputPattern.TargetOutputType =
								UpdateTargetOutputType(parameters[(Int32)PatternMask.DutyCycle]);
							// Each output's pattern gets the result of its own Clone call on the
							// constraint, whereas the cruise and power helpers assign the passed
							// constraint directly.
							coreOutput.OutputPattern.Constraint = constraint.Clone() as CoreConstraint;
						}
					}
				}

				foreach (var coreOutput in coreState.LedOutput17To32Patterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						// Update the pattern
						var flashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
						if ((Int32)flashPattern.FlashPatternId != 255)
						{
							coreOutput.OutputPattern = flashPattern;
							coreOutput.OutputPattern.Delay = parameters[(Int32)PatternMask.PatternDelay];
							coreOutput.OutputPattern.Phase = (PatternPhase)parameters[(Int32)PatternMask.PatternPhase];
							coreOutput.FlashingMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.SteadyMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.LowPowerDutyCycle = (Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0x0F);
							coreOutput.OutputPattern.TargetOutputType =
								UpdateTargetOutputType(parameters[(Int32)PatternMask.DutyCycle]);
							coreOutput.OutputPattern.Constraint = constraint.Clone() as CoreConstraint;
						}
					}
				}

				foreach (var coreOutput in coreState.HighCurrentOutputsPatterns)
				{
					// This loop has no 255 check, so every high-current BitmapIndex must be below
					// 64 for the mask indexer.
					if (bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						// Update the pattern
						var flashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
						if ((Int32)flashPattern.FlashPatternId != 255)
						{
							coreOutput.OutputPattern = flashPattern;
							coreOutput.OutputPattern.Delay = parameters[(Int32)PatternMask.PatternDelay];
							coreOutput.OutputPattern.Phase = (PatternPhase)parameters[(Int32)PatternMask.PatternPhase];
							coreOutput.FlashingMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.SteadyMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.LowPowerDutyCycle = (Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0x0F);
							coreOutput.OutputPattern.TargetOutputType =
								UpdateTargetOutputType(parameters[(Int32)PatternMask.DutyCycle]);
							coreOutput.OutputPattern.Constraint = constraint.Clone() as CoreConstraint;
						}
					}
				}

				foreach (var coreOutput in coreState.TAOutputsPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						// Update the pattern
						var flashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
						if ((Int32)flashPattern.FlashPatternId != 255)
						{
							coreOutput.OutputPattern = flashPattern;
							coreOutput.OutputPattern.Delay = parameters[(Int32)PatternMask.PatternDelay];
							coreOutput.OutputPattern.Phase = (PatternPhase)parameters[(Int32)PatternMask.PatternPhase];
							coreOutput.FlashingMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.SteadyMaximumDutyCycle =
								(Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0xF0);
							coreOutput.LowPowerDutyCycle = (Byte)(parameters[(Int32)PatternMask.DutyCycle] & 0x0F);
							coreOutput.OutputPattern.TargetOutputType =
								UpdateTargetOutputType(parameters[(Int32)PatternMask.DutyCycle]);
							coreOutput.OutputPattern.Constraint = constraint.Clone() as CoreConstraint;

							// Once any masked TA output takes a valid pattern, the arm TA flash
							// pattern switches to output-page patterns. At the same time, all TA
							// outputs are enabled, including the ones the mask did not select.
							coreState.ArmTAFlashPattern.UseOutputPagePatterns = true;
							foreach (var output in coreState.TAOutputsPatterns)
							{
								output.TaOutputEnabled = true;
							}
						}
					}
				}
			}
			else if (cmdType == InstructionTypes.LbPatternMask)
			{
				// Lightbar outputs receive the pattern, delay, phase, target type and constraint,
				// but no duty cycle fields are written for them.
				foreach (var coreOutput in coreState.LightbarPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						// Update the pattern
						var flashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
						if ((Int32)flashPattern.FlashPatternId != 255)
						{
							coreOutput.OutputPattern = flashPattern;
							coreOutput.OutputPattern.Delay = parameters[(Int32)PatternMask.PatternDelay];
							coreOutput.OutputPattern.Phase = (PatternPhase)parameters[(Int32)PatternMask.PatternPhase];
							coreOutput.OutputPattern.TargetOutputType =
								UpdateTargetOutputType(parameters[(Int32)PatternMask.DutyCycle]);
							coreOutput.OutputPattern.Constraint = constraint.Clone() as CoreConstraint;
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same mask-and-select path as PerformCruiseUpdates, writing powerMode and the
		/// shared constraint instead. The whole parameter list forms the bitmask, and command types
		/// other than the four power commands change nothing.
		/// </summary>
		private static void PerformPowerUpdates(CoreState coreState, List<byte> parameters, PowerMode powerMode,
					InstructionTypes cmdType, CoreConstraint constraint)
		{
			var bitArrayPatternMask = new BitArray(parameters.ToArray());

			if ((cmdType == InstructionTypes.ArmHighPower) ||
				(cmdType == InstructionTypes.ArmLowPower))
			{
				foreach (var coreOutput in coreState.LedOutput1To16Patterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.PowerMode.Property = powerMode;
						coreOutput.PowerMode.Constraint = constraint;
					}
				}

				foreach (var coreOutput in coreState.LedOutput17To32Patterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.PowerMode.Property = powerMode;
						coreOutput.PowerMode.Constraint = constraint;
					}
				}

				foreach (var coreOutput in coreState.HighCurrentOutputsPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.PowerMode.Property = powerMode;
						coreOutput.PowerMode.Constraint = constraint;
					}
				}

				foreach (var coreOutput in coreState.TAOutputsPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.PowerMode.Property = powerMode;
						coreOutput.PowerMode.Constraint = constraint;
					}
				}
			}
			else if ((cmdType == InstructionTypes.LbHighPower) ||
					 (cmdType == InstructionTypes.LbLowPower))
			{
				foreach (var coreOutput in coreState.LightbarPatterns)
				{
					if ((coreOutput.BitmapIndex != 255) && bitArrayPatternMask[coreOutput.BitmapIndex])
					{
						coreOutput.PowerMode.Property = powerMode;
						coreOutput.PowerMode.Constraint = constraint;
					}
				}
			}
		}
		#endregion
	}
}
