namespace DelphiToDotNetUtils
{
    /// <summary>
    /// Device part of a Commeter configuration.
    /// </summary>
    public class LibDConfiguration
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
    }
}
