/*
 * Builds lists of lamp instructions for traffic advisor sequences on a fixed ARM lamp set, on
 * lightbars and on traffic advisor devices. The three flash state builders put fixed lamp
 * positions into phase groups of pattern mask instructions. GetTaFlashInstructions then maps those
 * positions onto a traffic advisor's own outputs. The sweep builders emit one single-byte pattern
 * instruction per lamp, with a one-hot bitmask counting down from the top bit. The output order
 * comes from the static _bitmaps table, from the lightbar's reported indexes, or from the traffic
 * advisor's lighthead list, and is reversed for some direction and location pairs. The only shared
 * state is the _bitmaps table, which GetBitmap hands out and the other methods only read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Output;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Provides methods for interacting with the series of microcodes that create a traffic advisor sequence.
    /// </summary>
    public static class TaInstructionHelper
    {
        #region Public methods

        /// <summary>
        /// Gets the ARM TA flash state one state instructions.
        /// </summary>
        /// <param name="lampCount">The amount of lamps that work with the TA sequence, ranges from 4 through 8.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <returns>A collection of <see cref="InstructionBase"/> objects that is needed by the End Device to run a TA state one sequence.</returns>
        public static Collection<InstructionBase> GetArmTaFlashInstructionsForStateOne(int lampCount, OutputType outputType)
        {
            // Groups are appended in phase order, 0x01, 0x02, 0x04 and then 0x08, so the
            // collection's order follows the phase bytes.
            var instructions = new Collection<InstructionBase>();
            // Pattern byte shared by every group of state one. State two uses the same grouping
            // with a different pattern byte.
            const byte flashOut = 148;
            // Halogen outputs get one modifier byte and every other output type gets the other.
            // The byte goes in the duty cycle slot of each instruction, and GetTaFlashInstructions
            // later reads it back as MaxOnTimeLowPowerDutyCycle.
            var outputModifier = outputType == OutputType.Halogen
                                    ? (byte)164
                                    : (byte)161;

            // Each group is a 64-bit array whose set bits are lamp positions from the forward
            // bitmap table for this count. A fresh array is made before each later group, so no
            // bits carry over from the previous group.
            var bitArray = new BitArray(64);
            // Placeholder only: every case replaces it with the bytes of the current bit array
            // before adding an instruction.
            var bitmaps = new Collection<byte>();
            // In every case the positions set are exactly the forward bitmap for that lamp count,
            // each used once. Every lamp therefore belongs to exactly one phase group, and
            // GetTaFlashInstructions relies on that to translate positions into outputs.
            switch (lampCount)
            {
                // Four lamps, forward positions 0, 1, 6 and 7. Phase 0x01 lights the first and
                // third lamps (positions 0 and 6), and phase 0x02 lights the second and fourth
                // (positions 1 and 7), so alternate lamps flash in turn.
                case 4:
                    bitArray.Set(0, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    // Arguments in constructor order are device 14, pattern byte, delay 0, phase,
                    // modifier and lamp bits. GetTaFlashInstructions copies the pattern, delay,
                    // phase and modifier unchanged and replaces only the device and the bits.
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    break;
                // Five lamps, positions 0, 1, 3, 6 and 7. It uses the same two pairs as four
                // lamps, plus a third group in phase 0x04 that holds only the middle lamp at
                // position 3.
                case 5:
                    bitArray.Set(0, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    break;
                // Six lamps, positions 0, 1, 3, 4, 6 and 7. There are three pairs, each joining a
                // lamp with the one three places later in forward order; for example positions 0
                // and 4 are the first and fourth lamps.
                case 6:
                    bitArray.Set(0, true);
                    bitArray.Set(4, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    break;
                // Seven lamps, positions 0, 1, 2, 3, 5, 6 and 7. The first lamp flashes alone in
                // phase 0x01, and the other six form pairs in phases 0x02, 0x04 and 0x08.
                case 7:
                    bitArray.Set(0, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(5, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(2, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x08, outputModifier, bitmaps));
                    break;
                // Eight lamps form four pairs of positions four apart: (0,4), (1,5), (2,6) and
                // (3,7), in phases 0x01 through 0x08.
                case 8:
                    bitArray.Set(0, true);
                    bitArray.Set(4, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(5, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(2, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x08, outputModifier, bitmaps));
                    break;

                // A count outside 4 to 8 throws before anything is returned, so callers get either
                // a full set of groups or an exception.
                default:
                    throw new ArgumentException(Strings.InvalidLampCountMessage);
            }

            return instructions;
        }

        /// <summary>
        /// Gets the ARM TA flash state two instructions.
        /// </summary>
        /// <param name="lampCount">The amount of lamps that work with the TA sequence, ranges from 4 through 8.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <returns>A collection of <see cref="InstructionBase"/> objects that is needed by the End Device to run a TA state two sequence.</returns>
        public static Collection<InstructionBase> GetArmTaFlashInstructionsForStateTwo(int lampCount, OutputType outputType)
        {
            // Builds the same groups and phases as state one for every lamp count; only the
            // pattern byte below differs. The two states stay aligned only while their groupings
            // are kept identical.
            var instructions = new Collection<InstructionBase>();
            // Pattern byte used by every group of state two.
            const byte flashOut = 149;
            var outputModifier = outputType == OutputType.Halogen
                                    ? (byte)164
                                    : (byte)161;

            // As in state one, each group gets its own 64-bit array of lamp positions taken from
            // the forward bitmap table.
            var bitArray = new BitArray(64);
            var bitmaps = new Collection<byte>();
            switch (lampCount)
            {
                case 4:
                    bitArray.Set(0, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    break;
                case 5:
                    bitArray = new BitArray(64);
                    bitArray.Set(0, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    break;
                case 6:
                    bitArray.Set(0, true);
                    bitArray.Set(4, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    break;
                case 7:
                    bitArray.Set(0, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(5, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(2, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x08, outputModifier, bitmaps));
                    break;
                case 8:
                    bitArray.Set(0, true);
                    bitArray.Set(4, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x01, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(1, true);
                    bitArray.Set(5, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x02, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(2, true);
                    bitArray.Set(6, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x04, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(3, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 0x08, outputModifier, bitmaps));
                    break;

                // Counts outside 4 to 8 throw, the same as in state one.
                default:
                    throw new ArgumentException(Strings.InvalidLampCountMessage);
            }

            return instructions;
        }

        /// <summary>
        /// Gets the ARM TA flash state three instructions.
        /// </summary>
        /// <param name="lampCount">The amount of lamps that work with the TA sequence, ranges from 4 through 8.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <returns>A collection of <see cref="InstructionBase"/> objects that is needed by the End Device to run a TA state three sequence.</returns>
        public static Collection<InstructionBase> GetArmTaFlashInstructionsForStateThree(int lampCount, OutputType outputType)
        {
            // State three splits the lamps into two groups instead of pairs: phase 1 holds the
            // lower positions and phase 16 the upper ones.
            var instructions = new Collection<InstructionBase>();
            // Pattern byte for both groups of state three.
            const byte flashOut = 12;
            var outputModifier = outputType == OutputType.Halogen
                                    ? (byte)164
                                    : (byte)161;

            var bitArray = new BitArray(64);
            var bitmaps = new Collection<byte>();
            // Each case puts the first half of the forward order in the first group and the rest
            // in the second. With an odd count the middle lamp joins the first group; for example
            // five lamps split into 0, 1, 3 and 6, 7, and seven lamps into 0 to 3 and 5, 6, 7.
            switch (lampCount)
            {
                // Four lamps: positions 0 and 1, the first two lamps, against 6 and 7, the last
                // two.
                case 4:
                    bitArray.Set(0, true);
                    bitArray.Set(1, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 1, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(6, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 16, outputModifier, bitmaps));
                    break;
                case 5:
                    bitArray.Set(0, true);
                    bitArray.Set(1, true);
                    bitArray.Set(3, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 1, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(6, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 16, outputModifier, bitmaps));
                    break;
                // Six lamps: positions 0, 1, 3 against 4, 6, 7, three lamps on each side.
                case 6:
                    bitArray.Set(0, true);
                    bitArray.Set(1, true);
                    bitArray.Set(3, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 1, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(4, true);
                    bitArray.Set(6, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 16, outputModifier, bitmaps));
                    break;
                case 7:
                    bitArray.Set(0, true);
                    bitArray.Set(1, true);
                    bitArray.Set(2, true);
                    bitArray.Set(3, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 1, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(5, true);
                    bitArray.Set(6, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 16, outputModifier, bitmaps));
                    break;
                // Eight lamps: positions 0 to 3 against 4 to 7.
                case 8:
                    bitArray.Set(0, true);
                    bitArray.Set(1, true);
                    bitArray.Set(2, true);
                    bitArray.Set(3, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 1, outputModifier, bitmaps));
                    bitArray = new BitArray(64);
                    bitArray.Set(4, true);
                    bitArray.Set(5, true);
                    bitArray.Set(6, true);
                    bitArray.Set(7, true);
                    bitmaps = new Collection<byte>(bitArray.ToByteArray());
                    instructions.Add(new PatternMaskInstruction(14, flashOut, 0, 16, outputModifier, bitmaps));
                    break;

                // Counts outside 4 to 8 throw.
                default:
                    throw new ArgumentException(Strings.InvalidLampCountMessage);
            }

            return instructions;
        }

        /// <summary>
        /// Gets the ARM TA instructions.
        /// </summary>
        /// <param name="pattern">The traffic advisor pattern.</param>
        /// <param name="lampCount">The amount of lamps that work with the TA sequence.</param>
        /// <param name="direction">The direction the TA should go.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <returns>A collection of <see cref="InstructionBase"/> objects that is needed by the End Device to run a TA sequence.</returns>
        /// <exception cref="System.ArgumentException">Passed lampCount argument must be between 4 and 8 (inclusive). - lampCount</exception>
        /// <exception cref="System.ArgumentException">Passed pattern argument is not a valid Traffic Advisor Pattern. - pattern</exception>
        public static Collection<InstructionBase> GetArmTaInstructions(TAFlashPattern pattern, int lampCount, TADirection direction, OutputType outputType)
        {
            // A missing pattern is reported as ArgumentException rather than
            // ArgumentNullException, before any lookup runs.
            if (pattern == null)
            {
                throw new ArgumentException(Strings.PatternParameter);
            }

            // GetBitmap throws for a count outside 4 to 8 and picks the forward or reversed list
            // from the direction, so this method does no reversing of its own. The list returned
            // is the shared static table entry, and it is only read here.
            var bitmap = GetBitmap(lampCount, direction);
            // One pattern index serves every lamp; the lamps differ only in output and bitmask.
            var patternIndex = PatternReader.GetTAPatternIndex(pattern, lampCount, direction);

            var instructions = new Collection<InstructionBase>();
            // i runs from 1 to lampCount, and bitmap[i - 1] gives the output of the i-th lamp in
            // sweep order.
            for (var i = 1; i <= lampCount; i++)
            {
                // The mask is one-hot and counts down from the top bit. With five lamps, i = 1
                // gives 2^4 = 16 and i = 5 gives 2^0 = 1, so the first lamp in sweep order takes
                // the highest bit. The largest value, 128 at eight lamps, still fits in a byte.
                var bitmask = (byte)Math.Pow(2, (lampCount - i));
                // Recomputed on each pass but depends only on outputType, so every lamp gets the
                // same modifier byte.
                var outputModifier = outputType == OutputType.Halogen
                                         ? (byte)164
                                         : (byte)161;

                // Device 14 and the 0x00 byte are the same for every ARM lamp, and the bitmap
                // entry supplies the output. For example, four lamps sweeping Right use {7, 6, 1,
                // 0}, so output 7 gets mask 8 and output 0 gets mask 1.
                var instruction = new SingleBytePatternInstruction(
                    14,
                    0x00,
                    outputModifier,
                    bitmap[i - 1],
                    patternIndex,
                    bitmask);

                instructions.Add(instruction);
            }

            return instructions;
        }

        /// <summary>
        /// Gets the ARM bitmap for a lamp count in the left (forward) order; null for a count
        /// outside 4 to 8.
        /// </summary>
        public static Collection<byte> GetBitmap(int lampCount)
        {
            // An out-of-range count gives null here instead of the exception the two-argument
            // overload throws, so callers must check for null.
            if (lampCount < Constants.MINIMUM_LAMP_COUNT || lampCount > Constants.MAXIMUM_LAMP_COUNT)
            {
                return null;
            }

            // Left selects the forward list for the count; for example 5 gives {0, 1, 3, 6, 7}.
            // This is the same shared list held in the static table, so callers must not modify
            // it.
            return GetBitmap(lampCount, TADirection.Left);
        }

        /// <summary>
        /// Gets the state one TA flash instructions for a traffic advisor of a lightbar or
        /// accessory: the ARM state one groups, on the traffic advisor's device and outputs.
        /// </summary>
        public static Collection<InstructionBase> GetTaFlashInstructionsForStateOne(TrafficAdvisor trafficAdvisor, TALocation location)
        {
            // The location argument is not used. The lighthead count picks the ARM grouping and
            // must be 4 to 8, or the ARM builder throws. OutputType.Led fixes the non-halogen
            // modifier byte, which the remapping then carries onto every traffic advisor
            // instruction.
            return GetTaFlashInstructions(trafficAdvisor, GetArmTaFlashInstructionsForStateOne(trafficAdvisor.LightheadCollection.Count, OutputType.Led));
        }

        /// <summary>
        /// State two counterpart. It remaps the state two ARM groups onto the traffic advisor's
        /// device and outputs, with the LED modifier; the location is not used.
        /// </summary>
        public static Collection<InstructionBase> GetTaFlashInstructionsForStateTwo(TrafficAdvisor trafficAdvisor, TALocation location)
        {
            return GetTaFlashInstructions(trafficAdvisor, GetArmTaFlashInstructionsForStateTwo(trafficAdvisor.LightheadCollection.Count, OutputType.Led));
        }

        /// <summary>
        /// State three counterpart. The two half groups of state three are moved onto the traffic
        /// advisor's outputs in the same way, so the lower half of its lightheads shares phase 1
        /// and the upper half phase 16.
        /// </summary>
        public static Collection<InstructionBase> GetTaFlashInstructionsForStateThree(TrafficAdvisor trafficAdvisor, TALocation location)
        {
            return GetTaFlashInstructions(trafficAdvisor, GetArmTaFlashInstructionsForStateThree(trafficAdvisor.LightheadCollection.Count, OutputType.Led));
        }

        /// <summary>
        /// Turns the off pattern of the traffic advisor's off group on (value true) or off in a
        /// state: one Off pattern mask per lighthead, with its flashing maximum and low power duty
        /// cycles packed into one byte.
        /// </summary>
        public static void UpdateGroupedLightsOffPattern(CoreState state, Collection<CoreLighthead> offGroupCollection, bool value, byte deviceId)
        {
            // Passes every argument through unchanged; the work happens in the state's own method.
            state.UpdateGroupedLightsOffPattern(offGroupCollection, value, deviceId);
        }

        /// <summary>
        /// Gets the bitmap for the indexed lightheads.
        /// </summary>
        /// <param name="lampCount">The lamp count.</param>
        /// <param name="direction">The sweep of the sequence.</param>
        /// <returns>The indexes of the lightheads for the set.</returns>
        public static Collection<byte> GetBitmap(int lampCount, TADirection direction)
        {
            // Unlike the one-argument overload, an out-of-range count throws here.
            if (lampCount < Constants.MINIMUM_LAMP_COUNT || lampCount > Constants.MAXIMUM_LAMP_COUNT)
            {
                throw new ArgumentException(Strings.InvalidLampCountMessage);
            }

            // Index into _bitmaps. Each even entry holds the forward order for a count and the
            // next odd entry its reverse, from 8 lamps at 0 and 1 down to 4 lamps at 8 and 9.
            var index = 0; // assign bitmap data to this array index
            switch (lampCount)
            {
                case 8:
                    // Split and Flash share the forward list with Left; only Right takes the
                    // reversed one. A direction not named in the inner switch keeps index 0, which
                    // returns the 8-lamp forward list whatever the count.
                    switch (direction)
                    {
                        case TADirection.Left:
                        case TADirection.Split:
                        case TADirection.Flash:
                            index = 0;
                            break;
                        case TADirection.Right:
                            index = 1;
                            break;
                    }

                    // The table entry itself is returned, not a copy, so a change made by a caller
                    // would alter the result of every later call for that count and direction.
                    return _bitmaps[index];
                case 7:
                    switch (direction)
                    {
                        case TADirection.Left:
                        case TADirection.Split:
                        case TADirection.Flash:
                            index = 2;
                            break;
                        case TADirection.Right:
                            index = 3;
                            break;
                    }

                    return _bitmaps[index];
                // For example, six lamps going Right give index 5, which is {7, 6, 4, 3, 1, 0}.
                case 6:
                    switch (direction)
                    {
                        case TADirection.Left:
                        case TADirection.Split:
                        case TADirection.Flash:
                            index = 4;
                            break;
                        case TADirection.Right:
                            index = 5;
                            break;
                    }

                    return _bitmaps[index];
                case 5:
                    switch (direction)
                    {
                        case TADirection.Left:
                        case TADirection.Split:
                        case TADirection.Flash:
                            index = 6;
                            break;
                        case TADirection.Right:
                            index = 7;
                            break;
                    }

                    return _bitmaps[index];
                case 4:
                    switch (direction)
                    {
                        case TADirection.Left:
                        case TADirection.Split:
                        case TADirection.Flash:
                            index = 8;
                            break;
                        case TADirection.Right:
                            index = 9;
                            break;
                    }

                    return _bitmaps[index];
            }

            return _bitmaps[0];
        }


        /// <summary>
        /// Gets the bitmap indexes from the lightbar with the given TA location.
        /// </summary>
        /// <param name="lightbar">The lightbar.</param>
        /// <param name="location">The lightbar location.</param>
        /// <returns>The bitmap indexes of the traffic advisor lightheads.</returns>
        private static Collection<byte> GetBitmapFromLightbar(Output.Lightbar lightbar, TALocation location)
        {
            // The lightbar supplies the output indexes of its traffic advisor lightheads for the
            // given location.
            var bitmap = lightbar?.GetTrafficAdvisorBitmapIndexCollection(location);

            // Only bars without internal sequence support have their list reordered. The reorder
            // itself changes only lists of 7 or 8 entries and leaves every other count as it is.
            if (!lightbar.InternalSequenceSupported)
            {
                ReorderBitmapForLightbarTAWithSevenOrEightLightheads(ref bitmap);
            }

            return bitmap;
        }

        /// <summary>
        /// Gets the high low duty cycle for driving the traffic advisor.
        /// </summary>
        /// <param name="lightbar">The lightbar.</param>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>
        /// Collection of high low values for the traffic advisor.
        /// </returns>
        private static Collection<byte> GetHighLowArray(Output.Lightbar lightbar, Collection<byte> bitmap)
        {
            // Built in the same order as bitmap, one duty cycle byte per index. This lets the two
            // collections be reversed together and still line up entry for entry.
            var highLowArray = new Collection<byte>();
            foreach (var index in bitmap)
            {
                // Takes the first lighthead whose BitmapIndex matches. If none matches, indexing
                // the empty list throws ArgumentOutOfRangeException, so every index in bitmap must
                // belong to one of the bar's lightheads.
                var lighthead = lightbar.Lightheads.Where(light => light.BitmapIndex == index).ToList()[0];

                // The duty cycle is requested with FlashPatternId.None, not with the TA pattern
                // being built.
                highLowArray.Add(lighthead.GetMaxOnTimeLowPowerDutyCycle(FlashPatternId.None));
            }

            return highLowArray;
        }

        /// <summary>
        /// Gets the lightbar traffic advisor instructions.
        /// </summary>
        /// <param name="lightbar">The lightbar.</param>
        /// <param name="pattern">The pattern.</param>
        /// <param name="taLocation">The ta location.</param>
        /// <param name="direction">The direction.</param>
        /// <returns>
        /// InstructionBase collection for traffic advisor.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Passed Lightbar argument is null. - lightbar</exception>
        public static Collection<InstructionBase> GetLightbarTaInstructions(
            Output.Lightbar lightbar,
            TAFlashPattern pattern,
            TALocation taLocation,
            TADirection direction)
        {
            // Checked before the bitmap lookup, which reads the lightbar's properties directly.
            if (lightbar == null)
            {
                throw new ArgumentNullException(Strings.LightbarParameter);
            }

            // The list goes through RemoveDuplicates before it is counted, so lightheadCount, the
            // masks and the pattern lookup all use the size after that step.
            var bitmap =
                new Collection<byte>(
                    GetBitmapFromLightbar(lightbar, taLocation).RemoveDuplicates().ToList());

            // Duty cycle bytes in bitmap order, one per entry.
            var highLow = GetHighLowArray(lightbar, bitmap);

            var lightheadCount = bitmap.Count;

            // The count after RemoveDuplicates, together with pattern and direction, is what
            // selects the pattern index passed to every instruction below.
            var patternIndex = PatternReader.GetTAPatternIndex(pattern, lightheadCount, direction);

            var instructionBases = new Collection<InstructionBase>();

            // Whether the device is listed in PatternUploadableBars decides which branch runs.
            // Each branch applies the reversal test that follows.
            if (!Output.Lightbar.PatternUploadableBars.Contains(lightbar.DeviceId))
            {
                // && binds tighter than ||, so the order is reversed when sweeping Right at a rear
                // location or Left at a front location. For example, Left on FrontUpper reverses
                // and Left on Rear does not.
                if (direction == TADirection.Right
                    && (taLocation == TALocation.Rear ||
                    taLocation == TALocation.RearUpper ||
                    taLocation == TALocation.RearCenter)
                    || direction == TADirection.Left
                    && (taLocation == TALocation.Front ||
                    taLocation == TALocation.FrontUpper ||
                    taLocation == TALocation.FrontCenter))
                {
                    // The bitmap and the duty cycle bytes are reversed together, each through a
                    // new list, so entry i of both still refers to the same lighthead.
                    var updatedBitmap = new List<byte>(bitmap);
                    updatedBitmap.Reverse();
                    bitmap = new Collection<byte>(updatedBitmap);

                    var updatedHigh = new List<byte>(highLow);
                    updatedHigh.Reverse();
                    highLow = new Collection<byte>(updatedHigh);
                }
            }
            else
            {
                // The same reversal rule applies to bars listed as pattern uploadable.
                if (Output.Lightbar.PatternUploadableBars.Contains(lightbar.DeviceId))
                {
                    if (direction == TADirection.Right
                        && (taLocation == TALocation.Rear ||
                        taLocation == TALocation.RearUpper ||
                        taLocation == TALocation.RearCenter)
                        || direction == TADirection.Left
                        && (taLocation == TALocation.Front ||
                        taLocation == TALocation.FrontUpper ||
                        taLocation == TALocation.FrontCenter))
                    {
                        var updatedBitmap = new List<byte>(bitmap);
                        updatedBitmap.Reverse();
                        bitmap = new Collection<byte>(updatedBitmap);

                        var updatedHigh = new List<byte>(highLow);
                        updatedHigh.Reverse();
                        highLow = new Collection<byte>(updatedHigh);
                    }
                }
            }

            // Entry i - 1 of the ordered bitmap becomes the i-th lamp, and the first entry carries
            // the highest mask bit, as in the ARM builder.
            for (var i = 1; i <= lightheadCount; i++)
            {
                // Seven outputs give masks 64, 32, 16, 8, 4, 2 and 1, in bitmap order.
                var bitmask = (byte)Math.Pow(2, (lightheadCount - i));

                // Looked up only for the dual-port check below. If nothing matches, the result is
                // null and only the main instruction is added.
                var lighthead = lightbar.Lightheads.ToList().Find(light => light.BitmapIndex == bitmap[i - 1]);

                // Uses the bar's own device id and the entry's own duty byte instead of the fixed
                // ARM values.
                var instruction = new SingleBytePatternInstruction(
                    lightbar.DeviceId,
                    0x00,
                    highLow[i - 1],
                    bitmap[i - 1],
                    patternIndex,
                    bitmask);
                instructionBases.Add(instruction);

                //this functionality is for RRLP dual port TA's.
                if (lighthead != null && lighthead.LightType == LightType.DualPortTrafficAdvisor)
                {
                    // A dual-port lighthead gets a second instruction on its DualPortIndex output
                    // with the same mask, pattern and duty byte, so both ports flash in the same
                    // step. The result can therefore hold more instructions than lightheadCount.
                    instructionBases.Add(new SingleBytePatternInstruction(
                        lightbar.DeviceId,
                        0x00,
                        highLow[i - 1],
                        (lighthead.DualPortIndex),
                        patternIndex,
                        bitmask));
                }
            }

            return instructionBases;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets all the instructions associated with the given TA.
        /// </summary>
        /// <param name="trafficAdvisor">The traffic advisor.</param>
        /// <param name="pattern">The pattern.</param>
        /// <param name="taLocation">The traffic advisor location on the vehicle.</param>
        /// <param name="direction">The sweep direction of the TA.</param>
        /// <returns>A collection of instructions for the TA.</returns>
        /// <exception cref="System.ArgumentNullException">The TA must not be null. - trafficAdvisor</exception>
        public static Collection<InstructionBase> GetTaInstructions(
            TrafficAdvisor trafficAdvisor,
            TAFlashPattern pattern,
            TALocation taLocation,
            TADirection direction)
        {
            // A null traffic advisor fails here, before any of its collections is read.
            if (trafficAdvisor == null)
            {
                throw new ArgumentNullException(Strings.LightbarParameter);
            }

            //these variables get swapped later by direction if necessary.
            var lightheads = trafficAdvisor.LightheadCollection;
            // Wraps the traffic advisor's bytes for use in the loop. The reversal below goes
            // through new List copies, so the traffic advisor's own lighthead and duty collections
            // keep their order.
            var highLow = new Collection<byte>(trafficAdvisor.HighLowArray);

            // The count comes from the lighthead list, so HighLowArray must hold at least as many
            // entries or highLow[i - 1] throws.
            var lightheadCount = lightheads.Count;

            // One pattern index for every lighthead, chosen from the pattern, the count and the
            // direction.
            var patternIndex = PatternReader.GetTAPatternIndex(pattern, lightheadCount, direction);

            var instructionBases = new Collection<InstructionBase>();

            // Same rule as for lightbars: reverse for Right at a rear location or Left at a front
            // location. Here the lighthead objects are reversed rather than bare indexes.
            if (direction == TADirection.Right
                && (taLocation == TALocation.Rear ||
                    taLocation == TALocation.RearUpper ||
                    taLocation == TALocation.RearCenter) 
                   || direction == TADirection.Left
                   && (taLocation == TALocation.Front ||
                       taLocation == TALocation.FrontUpper ||
                       taLocation == TALocation.FrontCenter))
            {
                // Lightheads and duty bytes are reversed together, so each lighthead keeps its own
                // duty byte after the swap.
                var updatedlightheads = new List<CoreLighthead>(lightheads);
                updatedlightheads.Reverse();
                lightheads = new Collection<CoreLighthead>(updatedlightheads);

                var updatedHigh = new List<byte>(highLow);
                updatedHigh.Reverse();
                highLow = new Collection<byte>(updatedHigh);
            }

            for (int i = 1; i <= lightheadCount; i++)
            {
                // Four lightheads give masks 8, 4, 2 and 1, in the possibly reversed order.
                var bitmask = (byte)Math.Pow(2, (lightheadCount - i));

                var lighthead = lightheads[i - 1];

                // A null entry in the lighthead list still gets an instruction, addressed to
                // output 0xFF, but never a dual-port one.
                var index = lighthead != null ? lighthead.BitmapIndex : (byte)0xFF;

                lighthead?.GetMaxOnTimeLowPowerDutyCycle((FlashPatternId)patternIndex);

                // The device and duty byte come from the traffic advisor and its HighLowArray; the
                // output comes from the lighthead's BitmapIndex.
                var instruction = new SingleBytePatternInstruction(
                    trafficAdvisor.DeviceId,
                    0x00,
                    highLow[i - 1],
                    (index),
                    patternIndex,
                    bitmask);
                instructionBases.Add(instruction);

                // handle special cases such as TA 
                // lightheads which have multiple 
                // bitmask channels.
                if (lighthead != null && lighthead.LightType == LightType.DualPortTrafficAdvisor)
                {
                    // Second instruction for the other port, with the same mask, pattern and duty
                    // byte, on output DualPortIndex.
                    instructionBases.Add(new SingleBytePatternInstruction(
                        trafficAdvisor.DeviceId,
                        0x00,
                        highLow[i - 1],
                        (lighthead.DualPortIndex),
                        patternIndex,
                        bitmask));
                }
            }

            return instructionBases;
        }

        /// <summary>
        /// Moves ARM TA flash instructions onto a traffic advisor: lamp n of the ARM order becomes
        /// the traffic advisor's n-th lighthead, on the traffic advisor's device.
        /// </summary>
        private static Collection<InstructionBase> GetTaFlashInstructions(TrafficAdvisor trafficAdvisor, Collection<InstructionBase> armInstructions)
        {
            // Forward ARM order for this count; for example five lightheads give {0, 1, 3, 6, 7}.
            // Entry i is the ARM position that stands for lighthead i. GetBitmap throws for counts
            // outside 4 to 8.
            var armBitmap = GetBitmap(trafficAdvisor.LightheadCollection.Count, TADirection.Left);
            // Output indexes of the traffic advisor's lightheads, read by position. The collection
            // needs at least as many entries as armBitmap.
            var bitmaps = trafficAdvisor.BitmapCollection;
            var instructions = new Collection<InstructionBase>();
            // Only PatternMaskInstruction entries are moved, and any other type in the ARM list is
            // dropped. The three ARM flash builders produce only that type.
            foreach (var armInstruction in armInstructions.OfType<PatternMaskInstruction>())
            {
                // Rebuilds the ARM group's bits from its stored bytes, so each position can be
                // tested by index.
                var armBits = new BitArray(armInstruction.Bitmap.ToArray());
                var bitArray = new BitArray(64);
                // Example: five lightheads with bitmaps {10, 11, 12, 13, 14}, and an ARM group
                // with bits 0 and 6 set. At i = 0, position 0 matches and bit 10 is set; at i = 3,
                // position 6 matches and bit 13 is set.
                for (int i = 0; i < armBitmap.Count; i++)
                {
                    if (armBits[armBitmap[i]])
                    {
                        // An output index of 64 or more falls outside the 64-bit array and makes
                        // Set throw.
                        bitArray.Set(bitmaps[i], true);
                    }
                }
                // Pattern, delay, phase and duty byte pass through from the ARM group, so every
                // state keeps its phases; only the device and the bits change.
                instructions.Add(new PatternMaskInstruction(trafficAdvisor.DeviceId, armInstruction.Pattern, armInstruction.Delay, armInstruction.Phase, armInstruction.MaxOnTimeLowPowerDutyCycle, new Collection<byte>(bitArray.ToByteArray())));
            }
            return instructions;
        }

        /// <summary>
        /// Determines whether the specified instructions has traffic advisor instructions.
        /// </summary>
        /// <param name="instructions">The instructions.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="trafficAdvisorBitmaps">The traffic advisor bitmaps.</param>
        /// <returns>
        ///   <c>true</c> if the specified instructions has traffic advisor instructions; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasTaInstructions(Collection<InstructionBase> instructions, byte deviceId, Collection<byte> trafficAdvisorBitmaps)
        {
            // True when any single-byte pattern instruction for deviceId has an OutputNumber
            // listed in trafficAdvisorBitmaps. Pattern mask instructions, such as those the flash
            // states build, are not counted.
            return instructions.OfType<SingleBytePatternInstruction>().Where(
                    instruction => instruction.DeviceId == deviceId && trafficAdvisorBitmaps.Exists(bitmap => instruction.OutputNumber == bitmap)).Count() > 0;
        }

        /// <summary>
        /// Initializes the traffic advisor bitmaps.
        /// </summary>
        /// <returns>The collection of available bitmaps.</returns>
        private static Collection<Collection<byte>> InitializeTABitmaps()
        {
            // Ten lists in pairs per lamp count, from 8 down to 4, forward then reversed. Each
            // smaller set drops middle positions from the 8-lamp set: 7 drops 4, 6 drops 2 and 5,
            // 5 drops 2, 4 and 5, and 4 keeps only 0, 1, 6 and 7. GetBitmap's fixed indexes depend
            // on this exact order.
            var result = new ObservableCollection<Collection<byte>>
                                            {
                                                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 },
                                                new Collection<byte> { 7, 6, 5, 4, 3, 2, 1, 0 },
                                                new Collection<byte> { 0, 1, 2, 3, 5, 6, 7 },
                                                new Collection<byte> { 7, 6, 5, 3, 2, 1, 0 },
                                                new Collection<byte> { 0, 1, 3, 4, 6, 7 },
                                                new Collection<byte> { 7, 6, 4, 3, 1, 0 },
                                                new Collection<byte> { 0, 1, 3, 6, 7 },
                                                new Collection<byte> { 7, 6, 3, 1, 0 },
                                                new Collection<byte> { 0, 1, 6, 7 },
                                                new Collection<byte> { 7, 6, 1, 0 }
                                            };

            return result;
        }

        /// <summary>
        /// Reorders the bitmap for lightbars traffic advisor.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        private static void ReorderBitmapForLightbarTAWithSevenOrEightLightheads(ref Collection<byte> bitmap)
        {
            // Changes the passed list in place; the ref parameter is not reassigned. Seven entries
            // a0 to a6 become a0, a1, a6, a2, a5, a3, a4, moving the last two into the middle.
            if (bitmap.Count == 7)
            {
                var ch5 = bitmap[5];
                var ch6 = bitmap[6];

                // The higher index is removed first, so the lower one has not shifted when it is
                // removed.
                bitmap.RemoveAt(6);
                bitmap.RemoveAt(5);

                // Inserting at 2 first shifts the later entries by one, so the insert at 4 puts
                // ch5 between a2 and a3.
                bitmap.Insert(2, ch6);
                bitmap.Insert(4, ch5);
            }
            else
            {
                // Eight entries a0 to a7 become a0, a1, a7, a2, a3, a6, a4, a5. Any other count is
                // left unchanged.
                if (bitmap.Count == 8)
                {
                    var ch6 = bitmap[6];
                    var ch7 = bitmap[7];

                    bitmap.RemoveAt(7);
                    bitmap.RemoveAt(6);

                    bitmap.Insert(2, ch7);
                    bitmap.Insert(5, ch6);
                }
            }
        }

        #endregion

        #region Private fields
        // Available bitmaps for each count
        private static Collection<Collection<byte>> _bitmaps = InitializeTABitmaps();
        #endregion
    }
}
