/*
 * Identifies an instruction by three bytes (length, device id and command id) and maps each known
 * triple to an InstructionTypes value through one shared static table.
 * InitializeInstructionsDictionary builds that table once, during type initialization, and passes
 * a CoreInstructionEqualityComparer to it. Because of the comparer, a freshly constructed
 * CoreInstruction finds its entry by comparing the three byte values rather than the object
 * reference. Callers build a CoreInstruction from the bytes they hold and look it up in
 * instructionDictionary.
 */
using System.Collections.Generic;

namespace Alrano.CanCom.Instructions
{
    public class CoreInstruction
    {
        /// <summary>
        /// Length, DeviceId and CommandId together form the lookup key and all three can be set. An
        /// instance changed after it is stored as a key gets a new hash, so it is no longer found.
        /// </summary>
        public byte Length { get; set; }
        public byte DeviceId { get; set; }
        public byte CommandId { get; set; }

        public CoreInstruction(byte length, byte deviceId, byte commandId)
        {
            this.Length = length; 
            this.DeviceId = deviceId; 
            this.CommandId = commandId;
        }

        /// <summary>
        /// The collection initializer calls Add for each entry, so a repeated triple would throw
        /// ArgumentException while the static field initializes. The type would then fail with
        /// TypeInitializationException on first use.
        /// </summary>
        private static Dictionary<CoreInstruction, InstructionTypes> InitializeInstructionsDictionary()
        {
            // CoreInstruction does not override Equals or GetHashCode, so without this comparer
            // keys would match by reference. A new instance would then never find an entry.
            CoreInstructionEqualityComparer comparer = new CoreInstructionEqualityComparer();
            // A command id alone does not identify a type. For example, 0x0b/0x0b/0x00 is ArmOff
            // while 0x0b/0x10/0x00 is LbOff. Terminator000 and Terminator300 differ only in the
            // length byte.
            var dictionary = new Dictionary<CoreInstruction, InstructionTypes>(comparer)
            {
                {new CoreInstruction(0x04, 0x0b, 0x83), InstructionTypes.ArmActivate},
                {new CoreInstruction(0x04, 0x0b, 0x0c), InstructionTypes.ArmIndicatorIntensity},
                {new CoreInstruction(0x04, 0x0b, 0x08), InstructionTypes.ArmCruiseIntensity},
                {new CoreInstruction(0x0b, 0x0b, 0x04), InstructionTypes.ArmCruiseOff},
                {new CoreInstruction(0x0b, 0x0b, 0x05), InstructionTypes.ArmCruiseOn},
                {new CoreInstruction(0x04, 0x0b, 0x87), InstructionTypes.ArmDeactivate},
                {new CoreInstruction(0x04, 0x0b, 0x0b), InstructionTypes.ArmBacklightIntensity},
                {new CoreInstruction(0x04, 0x0b, 0x86), InstructionTypes.ArmGoTo},
                {new CoreInstruction(0x0b, 0x0b, 0x03), InstructionTypes.ArmHighPower},
                {new CoreInstruction(0x05, 0x0b, 0x84), InstructionTypes.ArmIf},
                {new CoreInstruction(0x05, 0x0b, 0x85), InstructionTypes.ArmIfNot},
                {new CoreInstruction(0x0b, 0x0b, 0x02), InstructionTypes.ArmLowPower},
                {new CoreInstruction(0x0b, 0x0b, 0x00), InstructionTypes.ArmOff},
                {new CoreInstruction(0x0b, 0x0b, 0x01), InstructionTypes.ArmOn},
                {new CoreInstruction(0x04, 0x0b, 0x12), InstructionTypes.ArmOverrideTone},
                {new CoreInstruction(0x0f, 0x0b, 0x07), InstructionTypes.ArmPatternMask},
                {new CoreInstruction(0x05, 0x0b, 0x82), InstructionTypes.ArmSet},
                {new CoreInstruction(0x08, 0x0b, 0x06), InstructionTypes.ArmSingleBytePattern},
                {new CoreInstruction(0x04, 0x0b, 0x18), InstructionTypes.ArmTaDisplay},
                {new CoreInstruction(0x04, 0x0b, 0x10), InstructionTypes.ArmTone},
                {new CoreInstruction(0x04, 0x0b, 0x80), InstructionTypes.GuiTaPageHelper},
                {new CoreInstruction(0x05, 0x41, 0x0a), InstructionTypes.HhchActivityTone},
                {new CoreInstruction(0x04, 0x41, 0x0b), InstructionTypes.HhchIndicatorIntensity},
                {new CoreInstruction(0x04, 0x41, 0x0c), InstructionTypes.HhchBacklightIntensity},
                {new CoreInstruction(0x04, 0x10, 0x08), InstructionTypes.LbCruiseIntensity},
                {new CoreInstruction(0x0b, 0x10, 0x04), InstructionTypes.LbCruiseOff},
                {new CoreInstruction(0x0b, 0x10, 0x05), InstructionTypes.LbCruiseOn},
                {new CoreInstruction(0x0b, 0x10, 0x03), InstructionTypes.LbHighPower},
                {new CoreInstruction(0x0b, 0x10, 0x02), InstructionTypes.LbLowPower},
                {new CoreInstruction(0x0b, 0x10, 0x00), InstructionTypes.LbOff},
                {new CoreInstruction(0x0b, 0x10, 0x01), InstructionTypes.LbOn},
                {new CoreInstruction(0x0f, 0x10, 0x07), InstructionTypes.LbPatternMask},
                {new CoreInstruction(0x08, 0x10, 0x06), InstructionTypes.LbSingleBytePattern},
                {new CoreInstruction(0x05, 0x42, 0x0a), InstructionTypes.LchActivityTone},
                {new CoreInstruction(0x04, 0x42, 0x0b), InstructionTypes.LchIndicatorIntensity},
                {new CoreInstruction(0x04, 0x42, 0x0c), InstructionTypes.LchBacklightIntensity},
                {new CoreInstruction(0x05, 0x43, 0x0a), InstructionTypes.SasActivityTone},
                {new CoreInstruction(0x04, 0x43, 0x0b), InstructionTypes.SasIndicatorIntensity},
                {new CoreInstruction(0x04, 0x43, 0x0c), InstructionTypes.SasBacklightIntensity},
                {new CoreInstruction(0x00, 0x00, 0x00), InstructionTypes.Terminator000},
                {new CoreInstruction(0x03, 0x00, 0x00), InstructionTypes.Terminator300}
            };
            return dictionary;
        }

        /// <summary>
        /// This is a single table shared by all callers. It is filled by its initializer before the
        /// field is first read.
        /// </summary>
        public static Dictionary<CoreInstruction, InstructionTypes> instructionDictionary = InitializeInstructionsDictionary();
    }
}
