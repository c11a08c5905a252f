namespace Melvitia.Device
{
    /// <summary>
    /// What a Commeter channel measures, as its configuration codes it.
    /// </summary>
    public enum DeviceChannelTypes
    {
        /// <summary>
        /// These are the codes as a Commeter channel configuration holds them in ChanType.
        /// </summary>
        Temperature = 1,
        Depth = 2,
        Difference = 3,
        Pressure = 4,
        Level = 5,
    }
}
