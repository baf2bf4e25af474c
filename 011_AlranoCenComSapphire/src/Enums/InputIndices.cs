namespace Alrano.CenCom.Sapphire.Enums
{
    /// <summary>
    /// Physical ids of the wired inputs the properties column treats on their own (flash, park
    /// kill and traffic switches). Bytes, so they compare equal to an input's PhysicalId. None of
    /// them is in the CenCom's input table (0 to 55), so those options stay hidden there.
    /// </summary>
    public static class InputIndices
    {
        public const byte FlashLeft = 0xC0;
        public const byte FlashRight = 0xC1;
        public const byte FlashSwitch = 0xC2;
        public const byte ParkKill = 0xC3;
        public const byte ParkKill1 = 0xC4;
        public const byte Traffic = 0xC5;
        public const byte Traffic1 = 0xC6;
        public const byte Traffic2 = 0xC7;
        public const byte Traffic3 = 0xC8;
    }
}
