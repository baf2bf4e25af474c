/*
 * Holds a friendly name, a firmware name and a byte value, each settable only within this
 * assembly.
 */
namespace Alrano.CanCom.Instructions
{
    public class IdentifierGroup
    {
        public IdentifierGroup() { }
        public string FriendlyName { get; internal set; }
        public string FirmwareName { get; internal set; }
        public byte Value { get; internal set; }
        public override string ToString()
        {
            // When FriendlyName is null or empty, this falls back to the default type name.
            if (!string.IsNullOrEmpty(FriendlyName))
                return FriendlyName;
            else
                return base.ToString();
        }
    }
}
