/*
 * Builds a display name for instruction records: the record's Name, followed by a matching command
 * identifier in parentheses when one is found in TellarelInstruction.CommandIds. ToString returns
 * that name whenever it is not empty.
 */
using System.Globalization;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Fields;

namespace Alrano.CanCom.Instructions
{
    /// <seealso cref="Alrano.Utilities.Fields.Record" />
    public abstract class Instruction : Record
    {
        /// <summary>
        /// Name with its command number, for the InstructionList debug control.
        /// </summary>
        public string DebugName
        {
            get
            {
                // The lookup compares each FriendlyName with Name using ==, and it runs again on
                // every read of DebugName.
                IdentifierGroup commandId = TellarelInstruction.CommandIds.Find(i => i.FriendlyName == Name);
                if (commandId != null)
                {
                    return string.Format (CultureInfo.CurrentCulture, "{0} ({1})", Name, commandId);
                }
                else
                {
                    return Name;
                }
            }
        }

        public override string ToString()
        {
            // When Name is empty and no identifier matches, the record's base ToString is used
            // instead.
            if (!string.IsNullOrEmpty(DebugName))
                return DebugName;
            else
                return base.ToString();
        } //ToString

        protected Instruction() { }
    }
}
