namespace Melvitia.RecordCodecs.Commeter.Library
{
    /// <summary>
    /// State of a Commeter row of values.
    /// </summary>
    public enum LibDAnalogSampleState
    {
        /// <summary>
        /// The first row after the recording was interrupted.
        /// </summary>
        SAVED_PROG_INTERRUPT = 1,

        /// <summary>
        /// A row with fluctuation.
        /// </summary>
        FLUMAG = 2,
    }
}
