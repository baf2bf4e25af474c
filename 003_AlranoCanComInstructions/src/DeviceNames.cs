namespace Alrano.CanCom.Instructions
{
    /// <summary>
    /// Names of the bus devices; each is a key of TellarelInstruction.DeviceIds.
    /// </summary>
    public static class DeviceNames
    {
        public const string CanComArm = "CanComArm";
        public const string HandHeldControlHead = "HandHeldControlHead";
        public const string LargeControlHead = "LargeControlHead";
        public const string SixAndSlideControlHead = "SixAndSlideControlHead";
        public const string TellarelBar = "TellarelBar";
        public const string TellarelBarNoOp = "TellarelBarNoOp";
        public const string Placeholder = "Placeholder";
    }
}
