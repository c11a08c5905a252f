namespace Melvitia.Configuration.Types.ULogger
{
    /// <summary>
    /// How a ULogger record is kept.
    /// </summary>
    public enum RecordTypeULoggerEnum
    {
        /// <summary>
        /// Stops when the memory is full: a fixed record.
        /// </summary>
        RecordTypeFixed = 0,
    }
}
