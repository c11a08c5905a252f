namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// Device part of an RS logger configuration.
    /// </summary>
    public class LibConfiguration
    {
        /// <summary>
        /// Device type code.
        /// </summary>
        public int DeviceType { get; set; }

        /// <summary>
        /// Serial number.
        /// </summary>
        public int SerialNumber { get; set; }

        /// <summary>
        /// Device description characters (one byte each).
        /// </summary>
        public byte[] Description { get; set; }

        /// <summary>
        /// Number of characters of <see cref="Description"/> in use.
        /// </summary>
        public int DescriptionLen { get; set; }

        /// <summary>
        /// True when channel 5, the difference of channels 1 and 2, is recorded.
        /// </summary>
        public bool DiffChannel { get; set; }

        /// <summary>
        /// True when channel 6, the quantity computed from temperature and humidity, is recorded.
        /// </summary>
        public bool DPChannel { get; set; }
    }
}
