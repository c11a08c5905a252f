namespace DelphiToDotNetUtils
{
    /// <summary>
    /// A time the Commeter recording was interrupted.
    /// </summary>
    public class LibDAnalogInterrupt
    {
        /// <summary>
        /// Start, as an OLE automation date.
        /// </summary>
        public double BeginTime { get; set; }

        /// <summary>
        /// End, as an OLE automation date.
        /// </summary>
        public double EndTime { get; set; }

        /// <summary>
        /// Cause, see Melvitia.RecordCodecs.InterruptCause.
        /// </summary>
        public int Cause { get; set; }
    }
}
