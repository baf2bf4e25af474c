namespace Alrano.IO.Enums
{
    /// <summary>
    /// How rules set for a whole state join the state's instructions; the value is the byte count
    /// the rules' closing jump covers (0x04: on to the next instruction).
    /// </summary>
    public static class GlobalRulesRelationship
    {
        public const byte Or = 0x04;
    }
}
