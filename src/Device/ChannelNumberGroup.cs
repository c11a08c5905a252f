namespace Melvitia.Device
{
    /// <summary>
    /// Physical numbers of the pseudo channels a codec adds.
    /// </summary>
    public enum ChannelNumberGroup
    {
        /// <summary>
        /// The channel of interrupt samples.
        /// </summary>
        Interrupt = 11,
    }
}
