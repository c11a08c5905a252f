namespace Melvitia.RecordCodecs
{

    /// <summary>
    /// Describe channel data type.
    /// </summary>
    public enum DataTypeEnum
    {
        /// <summary>
        /// Analog channel
        /// </summary>
        Analog = 0,
        /// <summary>
        /// Binary channel
        /// </summary>
        Binary = 1,
        /// <summary>
        /// Event channel
        /// </summary>
        Event = 2,
        /// <summary>
        /// Modem channel
        /// </summary>
        Modem = 3,
    }

}
