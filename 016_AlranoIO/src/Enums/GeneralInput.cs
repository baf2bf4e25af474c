namespace Alrano.IO.Enums
{
    /// <summary>
    /// Physical input numbers with a fixed meaning on the Cantrol control heads.
    /// </summary>
    public static class GeneralInput
    {
        public const byte ButtonOne = 0;
        public const byte ButtonTwo = 1;
        public const byte ButtonThree = 2;
        public const byte ButtonFour = 3;
        public const byte ButtonFive = 4;
        public const byte ButtonSix = 5;
        public const byte ButtonSeven = 6;
        public const byte ButtonEleven = 10;
        public const byte PushToTalk = 39;
        public const byte PushToTalk1 = 12;
        public const byte PushToTalk2 = 14;
        public const byte Photocell = 55;
    }
}
