using System;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.MSXUtils
{
    /// <summary>
    /// Decodes the blocks the downloading program stores beside a record.
    /// </summary>
    public static class MSXCodec
    {
        /// <summary>
        /// Size of the record information block.
        /// </summary>
        public const int SIZE_RECORD_INFORMATION = 8;

        /// <summary>
        /// Reads the record information: bytes 0-3 the firmware version (signed 32 bits, little endian),
        /// bytes 4-7 the download time (a device time, see <see cref="DateTimeConverts.BytesToDateTime"/>).
        /// Null or fewer bytes give an information that is not valid.
        /// </summary>
        public static RecordInformation ParseRecordInformation(byte[] raw)
        {
            // The length check ensures the bytes at 0-3 and from 4 exist. Longer arrays are
            // accepted and their extra bytes ignored. An invalid result leaves the other fields at
            // their defaults.
            if (raw == null || raw.Length < SIZE_RECORD_INFORMATION)
                return new RecordInformation { IsValid = false };

            return new RecordInformation
            {
                IsValid = true,
                FirmwareVersion = BitConverter.ToInt32(raw, 0),
                DownloadTime = DateTimeConverts.BytesToDateTime(raw, 4)
            };
        }
    }
}
