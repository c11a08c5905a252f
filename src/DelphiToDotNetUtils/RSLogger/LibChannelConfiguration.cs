namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// A channel of an RS logger configuration. Strings are one-byte characters with the number in use beside them.
    /// </summary>
    public class LibChannelConfiguration
    {
        /// <summary>
        /// ChanNumber is 1-6, the channel's place in the configuration; list index is ChanNumber -
        /// 1.
        /// </summary>
        public int ChanNumber { get; set; }
        public bool ChanExists { get; set; }

        /// <summary>
        /// Channel type: the low nibble is the quantity, see <see cref="RSLoggerLibrary"/>.
        /// </summary>
        public int ChanType { get; set; }

        /// <summary>
        /// Only the first ...Len bytes of each array are in use. Channel 6 gets its description and
        /// unit from the computed quantity.
        /// </summary>
        public byte[] ChanDescription { get; set; }
        public int ChanDescriptionLen { get; set; }
        public byte[] ChanUnit { get; set; }
        public int ChanUnitLen { get; set; }
        /// <summary>
        /// These are the titles of the high and low state of a binary channel.
        /// </summary>
        public byte[] ChanBinOnDescription { get; set; }
        public int ChanBinOnDescriptionLen { get; set; }
        public byte[] ChanBinOffDescription { get; set; }
        public int ChanBinOffDescriptionLen { get; set; }
        public int ChanDecimalPlaces { get; set; }

        /// <summary>
        /// True when the alarm limits are watched.
        /// </summary>
        public bool ChanAlarm { get; set; }

        /// <summary>
        /// For temperature channels the limits are in °F when RecordTempUnit was set at open.
        /// </summary>
        public double ChanAlarmL { get; set; }
        public double ChanAlarmH { get; set; }
    }
}
