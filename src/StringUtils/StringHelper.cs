using System;
using System.Text;

namespace Melvitia.StringUtils
{
    /// <summary>
    /// Reads the fixed-length strings of the devices' memory.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Returns the one-byte (Latin-1) characters of <paramref name="text"/> from <paramref name="start"/>:
        /// at most <paramref name="length"/> and <paramref name="maxLength"/> of them, up to the first NUL.
        /// </summary>
        public static string GetTerminatedString(byte[] text, int start, int length, int maxLength = int.MaxValue)
        {
            // Clamped at zero so a start at or past the end yields an empty string; 10 bytes,
            // start 8 and length 5 give count 2.
            int count = Math.Max(0, Math.Min(Math.Min(length, maxLength), text.Length - start));
            int end = Array.IndexOf(text, (byte)0, start, count);
            // IndexOf returns an absolute index, hence the subtraction of start.
            return Encoding.Latin1.GetString(text, start, end < 0 ? count : end - start);
        }
    }
}
