namespace Alrano.IO.Enums
{
    /// <summary>
    /// Specifies enumeration of values that identify flash
    /// patterns configured in the arrowboard controller.
    /// Pattern identifiers identify a specific flash pattern.
    /// The enumeration values should match those configured in
    /// the Arrowboard Controller (TAPatternI.Pattern)
    /// </summary>
    public enum TAPatternId
    {
        /// <summary>
        /// Invalid or unknown configuration value
        /// </summary>
        [System.ComponentModel.Description("None")]
        None = 0xFF,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidDir8 = 0x40,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidSpl8 = 0x41,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffDir8 = 0x42,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffSpl8 = 0x43,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceDir8 = 0x44,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceSpl8 = 0x45,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceDir8 = 0x46,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceSpl8 = 0x47,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceDir8 = 0x48,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceSpl8 = 0x49,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffDir8 = 0x4c,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 8 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffSpl8 = 0x4d,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidDir7 = 0x50,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidSplit7 = 0x51,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffDir7 = 0x52,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffSplit7 = 0x53,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceDir7 = 0x54,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceSplit7 = 0x55,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceDir7 = 0x56,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceSplit7 = 0x57,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceDir7 = 0x58,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceSplit7 = 0x59,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffDir7 = 0x5c,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 7 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffSplit7 = 0x5d,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidDir6 = 0x60,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidSplit6 = 0x61,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffDir6 = 0x62,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffSplit6 = 0x63,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceDir6 = 0x64,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceSplit6 = 0x65,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceDir6 = 0x66,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceSplit6 = 0x67,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceDir6 = 0x68,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceSplit6 = 0x69,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffDir6 = 0x6c,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 6 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffSplit6 = 0x6d,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidDir5 = 0x70,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidSplit5 = 0x71,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffDir5 = 0x72,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffSplit5 = 0x73,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceDir5 = 0x74,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceSplit5 = 0x75,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceDir5 = 0x76,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceSplit5 = 0x77,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceDir5 = 0x78,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceSplit5 = 0x79,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffDir5 = 0x7c,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 5 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffSplit5 = 0x7d,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidDir4 = 0x80,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On Solid")]
        SequenceOnSolidSplit4 = 0x81,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffDir4 = 0x82,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("Sequence On/Sequence Off")]
        SequenceOnSequenceOffSplit4 = 0x83,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceDir4 = 0x84,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("3 Lamp Sequence")]
        ThreeLampSequenceSplit4 = 0x85,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceDir4 = 0x86,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("2 Lamp Sequence")]
        TwoLampSequenceSplit4 = 0x87,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceDir4 = 0x88,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("1 Lamp Sequence")]
        OneLampSequenceSplit4 = 0x89,
        /// <summary>
        /// 6-elements directional pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffDir4 = 0x8c,
        /// <summary>
        /// 6-elements split pattern
        /// typically configured for 4 elements
        /// </summary>
        [System.ComponentModel.Description("CA Sequence On/Off")]
        CASequenceOnOffSplit4 = 0x8d,
    }
}
