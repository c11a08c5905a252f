namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// A time the binary recording was interrupted.
    /// </summary>
    public class LibBinarInterrupt
    {
        /// <summary>
        /// Start, as an OLE automation date.
        /// </summary>
        public double BeginTime { get; set; }

        /// <summary>
        /// End, as an OLE automation date.
        /// </summary>
        public double EndTime { get; set; }
    }
}
