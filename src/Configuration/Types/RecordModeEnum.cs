namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// What a record stores of each interval.
    /// </summary>
    public enum RecordModeEnum
    {
        /// <summary>
        /// The average, minimum and maximum of the interval.
        /// </summary>
        RecordModeAverage = 1,
    }
}
