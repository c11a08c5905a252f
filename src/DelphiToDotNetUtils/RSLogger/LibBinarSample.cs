namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// A row of binary states.
    /// </summary>
    public class LibBinarSample
    {
        /// <summary>
        /// Time as an OLE automation date.
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// 0 a plain row, 1 the first row after an interrupt, 2 a row with fluctuation.
        /// </summary>
        public int Interrupt { get; set; }

        /// <summary>
        /// A state for each channel configuration.
        /// </summary>
        public bool[] ChannelsValue { get; set; }
    }
}
