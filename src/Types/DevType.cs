namespace Melvitia.Types
{
    /// <summary>
    /// Family of the device a record comes from.
    /// </summary>
    public enum DevType
    {
        /// <summary>
        /// First member, so an unset DevType field reads as Unknown.
        /// </summary>
        Unknown,
        MultiLogger,
        ULogger,
        Logger,
    }
}
