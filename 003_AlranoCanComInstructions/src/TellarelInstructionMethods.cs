/*
 * Packs two 4-bit values into a single byte and unpacks them again, with the first subfield in the
 * high nibble and the second in the low nibble. Both methods swallow ArgumentOutOfRangeException.
 */
using System;
using System.Windows;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Fields;

namespace Alrano.CanCom.Instructions
{
    /// <summary>
    /// Override methods for specific instructions
    /// </summary>
    public static class TellarelInstructionMethods
    {
        public static void PackMaxOnTimeLowPowerDutyCycle(Field field)
        {
            try
            {
                // Packing happens only when there are exactly two subfields of one byte each. For
                // example, subfields 0x3 and 0xA pack to 0x3A.
                if (SubfieldsValid(field))
                    field.SetBytesValues(new byte[] { (byte)((field.Subfields[0].Bytes[0].Element << 4) | field.Subfields[1].Bytes[0].Element) });
            }
            catch (ArgumentOutOfRangeException){ }
        } //PackMaxOnTimeLowPowerDutyCycle

        public static void UnpackMaxOnTimeLowPowerDutyCycle(Field field)
        {
            try
            {
                // The field's first byte is split back into its two nibbles, so 0x3A gives 0x3 and
                // 0xA.
                field.Subfields[0].SetBytesValues(new byte[] { (byte)(field.Bytes[0].Element >> 4) });
                field.Subfields[1].SetBytesValues(new byte[] { (byte)(field.Bytes[0].Element & 0xF) });
            }
            catch (ArgumentOutOfRangeException) { }
        } //UnpackMaxOnTimeLowPowerDutyCycle

        private static bool SubfieldsValid(Field field)
        {
            return field.Subfields.Count == 2 && field.Subfields[0].Bytes.Count == 1 && field.Subfields[1].Bytes.Count == 1;
        } //SubfieldsValid
    }
}
