namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// What a ULogger channel measures, as its configuration codes it.
    /// </summary>
    public enum ChannelTypeEnum : byte
    {
        Temperature = 1,
        RelativeHumidity = 2,
        AtmosphericPressure = 3,
        /// <summary>
        /// Codes 16-19 must stay consecutive. ConfigurationULogger subtracts BinaryInput1State from
        /// them to find the input index.
        /// </summary>
        BinaryInput1State = 16,
        BinaryInput2State = 17,
        BinaryInput3State = 18,
        BinaryInput4State = 19,
        SwitchTeploDirect = 20,
        SwitchTeploIndirect = 21,
    }
}
