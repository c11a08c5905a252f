namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// A row of analog values.
    /// </summary>
    public class LibAnalogSample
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
        /// A value for each channel configuration; <see cref="RSLoggerLibrary.INVALID_VALUE"/> when not valid.
        /// </summary>
        public double[] ChannelsValue { get; set; }
    }
}
