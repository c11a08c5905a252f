namespace DelphiToDotNetUtils
{
    /// <summary>
    /// A channel of a Commeter configuration. Strings are one-byte characters with the number in use beside them.
    /// </summary>
    public class LibDChannelConfiguration
    {
        /// <summary>
        /// ChanExists tells whether the channel is configured; ChanNumber is the channel's number
        /// as the configuration gives it.
        /// </summary>
        public bool ChanExists { get; set; }
        public int ChanNumber { get; set; }

        /// <summary>
        /// Channel type, see Melvitia.Device.DeviceChannelTypes.
        /// </summary>
        public int ChanType { get; set; }

        /// <summary>
        /// Only the first ChanDescriptionLen and ChanUnitLen bytes of these arrays are characters
        /// in use.
        /// </summary>
        public byte[] ChanDescription { get; set; }
        public int ChanDescriptionLen { get; set; }
        public byte[] ChanUnit { get; set; }
        public int ChanUnitLen { get; set; }
        public int ChanDecimalPlaces { get; set; }

        /// <summary>
        /// True when the alarm limits are watched.
        /// </summary>
        public bool ChanAlarm { get; set; }

        /// <summary>
        /// The low and high alarm limits, which apply only when ChanAlarm is true.
        /// </summary>
        public double ChanAlarmL { get; set; }
        public double ChanAlarmH { get; set; }
    }
}
