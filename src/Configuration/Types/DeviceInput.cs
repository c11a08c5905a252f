namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// An input of a device that channels measure from.
    /// </summary>
    public class DeviceInput
    {
        /// <summary>
        /// Input number on the device.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// True when the probe on the input is binary.
        /// </summary>
        public bool IsProbeBinary { get; set; }

        /// <summary>
        /// Input description.
        /// </summary>
        public string Description { get; set; }
    }
}
