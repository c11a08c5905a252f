namespace Melvitia.Types
{
    /// <summary>
    /// Firmware version of a device: Data[0] major, Data[1] minor.
    /// </summary>
    public class FirmwareMelvitiaType
    {
        /// <summary>
        /// Creates the version from its bytes.
        /// </summary>
        public FirmwareMelvitiaType(byte[] data)
        {
            // The caller's array is kept, not copied, so later writes to it show in Data.
            Data = data;
        }

        /// <summary>
        /// Version bytes.
        /// </summary>
        public byte[] Data { get; private set; }
    }
}
