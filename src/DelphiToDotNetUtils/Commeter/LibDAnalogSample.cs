namespace DelphiToDotNetUtils
{
    /// <summary>
    /// A row of Commeter values.
    /// </summary>
    public class LibDAnalogSample
    {
        /// <summary>
        /// Time as an OLE automation date.
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// State of the row, see Melvitia.RecordCodecs.Commeter.Library.LibDAnalogSampleState.
        /// </summary>
        public int Interrupt { get; set; }

        /// <summary>
        /// A value for each channel configuration; -99999999 when not valid.
        /// </summary>
        public double[] ChannelsValue { get; set; }
    }
}
