/*
 * Builds TA pattern instruction groups from shared prototypes. At type initialization, one
 * prototype group is created for the arm and one for the light bar, each holding only an On
 * command prototype. Both Make methods find a prototype by name, clone it and add one mask
 * instruction per bitmap. They then pass every bitmap to UpdateMask on the group's On instruction,
 * which carries the pattern. The two methods differ in the mask instruction they build, the fields
 * they set and where they insert it.
 */
using Alrano.Utilities.Fields;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanCom.Instructions
{
    public static class InstructionGroups
    {
        /// <summary>
        /// This is created once, before first use, and the same collection is shared by every
        /// caller.
        /// </summary>
        private static readonly ObservableCollection<InstructionGroup> _defaultTaInstructionGroupPrototypes = InitializeDefaultTaInstructionGroupPrototypes();
        private static ObservableCollection<InstructionGroup> InitializeDefaultTaInstructionGroupPrototypes()
        {
            return new ObservableCollection<InstructionGroup>()
            {
                new InstructionGroup()
                {
                    Name = InstructionGroupNames.TaPatternArm,
                    Instructions = new ObservableCollection<TellarelInstruction>()
                    {
                        //bar patterns
                        TellarelInstruction.MakePrototypeTellarelInstruction(InstructionNames.OnCommand, TellarelInstruction.DeviceId(DeviceNames.CanComArm))
                    }
                },
                new InstructionGroup()
                {
                    Name = InstructionGroupNames.TaPatternLightBar,
                    Instructions = new ObservableCollection<TellarelInstruction>()
                    {
                        //bar patterns
                        TellarelInstruction.MakePrototypeTellarelInstruction(InstructionNames.OnCommand, TellarelInstruction.DeviceId(DeviceNames.TellarelBar))
                    }
                }
            };
        }
        
        public static InstructionGroup MakeTAPatternInstructionGroupFromPrototypes(string name, string deviceName, Collection<byte> bitmaps, byte patternIndex)
        {
            var deviceId = TellarelInstruction.DeviceId(deviceName);

            // The name must equal the Name of one prototype, for example
            // InstructionGroupNames.TaPatternArm. All later changes are made to the group returned
            // by Clone.
            var group = DefaultTAInstructionGroupPrototypes.Find(i => i.Name == name).Clone() as InstructionGroup;
            //create a pattern mask instruction
            //add the pattern mask instruction to the group with the given mask
            for (int i = 1, j = bitmaps.Count; i <= j; i++)
            {
                // Each bitmap gets one bit, with the first bitmap getting the highest. For three
                // bitmaps, i = 1, 2, 3 gives masks 4, 2 and 1. Results fit in a byte only while
                // there are at most eight bitmaps.
                var mask = (byte)Math.Pow(2, j - i);
                var maskInstruction = TellarelInstruction.MakePrototypeTellarelInstruction(InstructionNames.SingleBytePatternMask, deviceId);
                // The bitmap goes into OutputNumber, its phase bit into Phase, and the shared
                // patternIndex into PatternIndex.
                Alrano.Utilities.Fields.FieldFunctions.UpdateField(maskInstruction.Fields, PropNames.OutputNumber, new byte[] { bitmaps[i - 1] });
                Alrano.Utilities.Fields.FieldFunctions.UpdateField(maskInstruction.Fields, PropNames.Phase, new byte[] { mask });
                Alrano.Utilities.Fields.FieldFunctions.UpdateField(maskInstruction.Fields, PropNames.PatternIndex, new byte[] { patternIndex });
                // Inserting at Count appends, so the group ends up as the On instruction followed
                // by the masks in bitmap order.
                group.Instructions.Insert(group.Instructions.Count, maskInstruction);
            }
            //grab the on instruction - its the carrier
            var onInstruction = TellarelInstruction.GetTellarelInstruction(group, InstructionNames.OnCommand, deviceId);
            // The carrier receives every bitmap, one UpdateMask call each, in list order.
            for (int i = 0, j = bitmaps.Count; i < j; i++)
            {
                TellarelInstruction.UpdateMask(onInstruction, bitmaps[i]);
            }
            return group;
        }

        /// <summary>
        /// This works like the single-byte variant but builds PatternMaskParameter instructions. It
        /// sets each bitmap through UpdateMask, stores an on time in Phase and inserts the masks
        /// ahead of the last instruction.
        /// </summary>
        public static InstructionGroup MakeTAFlashPatternInstructionGroupFromPrototypes(string name, string deviceName, Collection<byte> bitmaps, byte patternIndex)
        {
            var deviceId = TellarelInstruction.DeviceId(deviceName);

            var group = DefaultTAInstructionGroupPrototypes.Find(i => i.Name == name).Clone() as InstructionGroup;
            //create a pattern mask instruction
            //add the pattern mask instruction to the group with the given mask
            for (int i = 1, j = bitmaps.Count; i <= j; i++)
            {
                // The first two and last two positions get an on time of 1 and the middle ones get
                // 16. With five bitmaps, i = 1..5 gives 1, 1, 16, 1, 1. With four or fewer
                // bitmaps, every position gets 1.
                byte onTime = (byte)((i == 1 || i == j || i == 2 || i == j - 1) ? 1 : 16);
                var maskInstruction = TellarelInstruction.MakePrototypeTellarelInstruction(InstructionNames.PatternMaskParameter, deviceId);
                TellarelInstruction.UpdateMask(maskInstruction, bitmaps[i - 1]);
                Alrano.Utilities.Fields.FieldFunctions.UpdateField(maskInstruction.Fields, PropNames.Phase, new byte[] { onTime });
                Alrano.Utilities.Fields.FieldFunctions.UpdateField(maskInstruction.Fields, PropNames.PatternIndex, new byte[] { patternIndex });
                // Count - 1 places each mask just before the last instruction, which in these
                // prototypes is the single On command. Masks therefore precede it in bitmap order.
                // An empty group would make the index -1 and throw.
                group.Instructions.Insert(group.Instructions.Count - 1, maskInstruction);
            }
            //grab the on instruction - its the carrier
            var onInstruction = TellarelInstruction.GetTellarelInstruction(group, InstructionNames.OnCommand, deviceId);
            for (int i = 0, j = bitmaps.Count; i < j; i++)
            {
                TellarelInstruction.UpdateMask(onInstruction, bitmaps[i]);
            }
            return group;
        }

        /// <summary>
        /// This returns the shared instance itself, so callers who change its contents affect later
        /// Make calls.
        /// </summary>
        public static ObservableCollection<InstructionGroup> DefaultTAInstructionGroupPrototypes
        {
            get
            {
                return _defaultTaInstructionGroupPrototypes;
            }
        }
    }
}
