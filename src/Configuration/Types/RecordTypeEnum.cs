namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// How a Multilogger record is started and stopped.
    /// </summary>
    public enum RecordTypeEnum
    {
        /// <summary>
        /// Started and stopped by hand: a fixed record.
        /// </summary>
        RTMANUAL = 0,
    }
}
