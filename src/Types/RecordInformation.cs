using System;

namespace Melvitia.Types
{
    /// <summary>
    /// What the downloading program noted of a record: the firmware it came from and when it was downloaded.
    /// </summary>
    public class RecordInformation
    {
        /// <summary>
        /// True when the information was read from valid bytes.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Firmware version of the device the record comes from.
        /// </summary>
        public int FirmwareVersion { get; set; }

        /// <summary>
        /// When the record was downloaded.
        /// </summary>
        public DateTime DownloadTime { get; set; }
    }
}
