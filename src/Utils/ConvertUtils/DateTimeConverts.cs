using System;

namespace Melvitia.Utils.ConvertUtils
{
    /// <summary>
    /// Conversions of the date and time the devices store.
    /// </summary>
    public static class DateTimeConverts
    {
        /// <summary>
        /// Start of the device time.
        /// </summary>
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Decodes a 4-byte device time at <paramref name="index"/>: seconds since 1970-01-01 00:00:00 in the
        /// device's local time, unsigned 32 bits, little endian.
        /// </summary>
        public static DateTime BytesToDateTime(byte[] data, int index)
        {
            // Read unsigned, so a set top bit adds time instead of going negative; EPOCH has no
            // Kind, so results are DateTimeKind.Unspecified.
            return EPOCH.AddSeconds(BitConverter.ToUInt32(data, index));
        }
    }
}
