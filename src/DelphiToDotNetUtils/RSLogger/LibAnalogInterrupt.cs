namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// A time the analog recording was interrupted.
    /// </summary>
    public class LibAnalogInterrupt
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
