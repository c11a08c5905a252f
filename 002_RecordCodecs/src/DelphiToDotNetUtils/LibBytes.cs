using System;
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
        /// The characters of the short string (a length byte, then the characters) at <paramref name="index"/>
        /// with room for <paramref name="room"/> characters.
        /// </summary>
        public static byte[] ShortString(byte[] config, int index, int room, out int length)
        {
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
            return value.State == FloatStateEnum.FloatValue ? value.Value : (float?)null;
        }
    }
}
