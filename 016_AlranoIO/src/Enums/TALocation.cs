namespace Alrano.IO.Enums
{
    /// <summary>
    /// Enumeration of the TA location
    /// </summary>
    public enum TALocation
    {
        /// <summary>
        /// Sentinel value
        /// </summary>
        None,

        /// <summary>
        /// Front TA location
        /// </summary>
        Front,

        /// <summary>
        /// Rear TA location
        /// </summary>
        Rear,

        /// <summary>
        /// Upper Front Enclosure TA location
        /// </summary>
        FrontUpper,

        /// <summary>
        /// Upper Rear Enclosure TA location
        /// </summary>
        RearUpper,

        /// <summary>
        /// Arm enclosure TA location
        /// </summary>
        Arm,

        /// <summary>
        /// Front Center TA location; applies to Liberty IV
        /// </summary>
        FrontCenter,

        /// <summary>
        /// Rear Center TA location; applies to Liberty IV
        /// </summary>
        RearCenter,

        /// <summary>
        /// Expansion Port 1 TA location; applies to Freedom IV
        /// </summary>
        ExpansionOne,

        /// <summary>
        /// Expansion Port 2 TA location; applies to Freedom IV
        /// </summary>
        ExpansionTwo,
        Left = Rear,
        ExpansionModule0x18 = ExpansionOne,
        ExpansionModule0x19 = ExpansionTwo
    } // end TALocation
} // end Alrano.IO.Enums namespace
