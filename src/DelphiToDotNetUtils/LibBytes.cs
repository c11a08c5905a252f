using System;
using System.Collections.Generic;
using Melvitia.Errors;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.DelphiToDotNetUtils
{
    /// <summary>
    /// Reads the fields the record libraries share.
    /// </summary>
    internal static class LibBytes
    {
        /// <summary>
        /// The value of a channel that has no valid value.
        /// </summary>
        public const double INVALID_VALUE = -99999999;

        /// <summary>
        /// Byte that ends a record's entries.
        /// </summary>
        public const byte TAG_END = 0xFF;

        /// <summary>
        /// Reads a record: checks the data and the <paramref name="configSize"/>-byte configuration, reads the
        /// configuration, then each entry (a tag byte, <paramref name="entrySize"/> bytes in all) up to
        /// <see cref="TAG_END"/> or the end of the data. False with a report in <paramref name="reports"/> when the
        /// data or configuration is missing, the configuration has another size, or an entry is unknown or cut short.
        /// </summary>
        public static bool ReadRecord(byte[] data, byte[] config, int configSize, List<ErrorReport> reports,
            Action<byte[]> readConfiguration, Func<byte, int> entrySize, Action<int> readEntry)
        {
            // Only the first problem is kept and it ends the loop, so one call adds at most one
            // report.
            ErrorReport failure = null;
            if (data == null)
                failure = new ErrorReport(0, ErrorCodes.CODEC_RECORD_NULLDATA);
            else if (config == null || config.Length != configSize)
                failure = new ErrorReport(0, ErrorCodes.ConfigInvalidLength);
            else
            {
                // The configuration is read before any entry, because the entrySize callback can
                // depend on it. For example, the RS logger analog row size comes from the existing
                // channels.
                readConfiguration(config);
                int index = 0;
                // A TAG_END byte or the end of the data ends the record normally. Empty data reads
                // the configuration and returns true with no entries.
                while (failure == null && index < data.Length && data[index] != TAG_END)
                {
                    int size = entrySize(data[index]);
                    // Size 0 means an unknown tag. Stopping here also keeps index from never
                    // advancing.
                    if (size == 0)
                        failure = new ErrorReport(index, ErrorCodes.CODEC_UNEXPECTED_DATA);
                    else if (index + size > data.Length)
                        failure = new ErrorReport(index, ErrorCodes.CODEC_TAIL_2_SHORT);
                    else
                    {
                        // Entries read before a later failure stay with the caller.
                        readEntry(index);
                        index += size;
                    }
                }
            }
            if (failure != null)
                reports.Add(failure);
            return failure == null;
        }

        /// <summary>
        /// The characters of the short string (a length byte, then the characters) at <paramref name="index"/>
        /// with room for <paramref name="room"/> characters.
        /// </summary>
        public static byte[] ShortString(byte[] config, int index, int room, out int length)
        {
            // The length byte is capped at the room, so a length byte of 30 in a 24-character
            // field gives 24. The array always holds room bytes, and those past length are not
            // characters in use. AsSpan throws when index + 1 + room passes the end.
            length = Math.Min((int)config[index], room);
            return config.AsSpan(index + 1, room).ToArray();
        }

        /// <summary>
        /// A device time (<see cref="DateTimeConverts.BytesToDateTime"/>) as an OLE automation date.
        /// </summary>
        public static double Time(byte[] data, int index)
        {
            return DateTimeConverts.BytesToDateTime(data, index).ToOADate();
        }

        /// <summary>
        /// A 4-byte value (<see cref="FloatAndStateCommon"/>); null when it is not good.
        /// </summary>
        public static float? Value(byte[] data, int index)
        {
            FloatAndStateCommon value = new FloatAndStateCommon(data, index);
            // Any state other than FloatValue gives null, so callers never see the value of a bad
            // reading.
            return value.State == FloatStateEnum.FloatValue ? value.Value : (float?)null;
        }
    }
}
