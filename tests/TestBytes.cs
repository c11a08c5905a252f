using System;
using System.Text;

namespace Melvitia.RecordCodecs.Tests
{
    /// <summary>
    /// Writes the little-endian values the records are made of.
    /// </summary>
    internal static class TestBytes
    {
        /// <summary>
        /// Times are stored as whole seconds since this epoch, truncated to an unsigned 32-bit
        /// count.
        /// </summary>
        public static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Low byte first.
        /// </summary>
        public static void U16(byte[] b, int i, int v) { b[i] = (byte)v; b[i + 1] = (byte)(v >> 8); }

        public static void U32(byte[] b, int i, uint v) { BitConverter.GetBytes(v).CopyTo(b, i); }

        public static void F32(byte[] b, int i, float v) { BitConverter.GetBytes(v).CopyTo(b, i); }

        /// <summary>A value that is not good: a NaN whose low 16 bits are the error number.</summary>
        public static void Error(byte[] b, int i, int error) { U32(b, i, 0x7FC00000u | (uint)error); }

        public static void Time(byte[] b, int i, DateTime t) { U32(b, i, (uint)(t - Epoch).TotalSeconds); }

        /// <summary>
        /// Latin-1 gives one byte per character, so "°" takes one byte and Short's length byte
        /// matches the byte count; no terminator is written, so the buffer's zeros end the text.
        /// </summary>
        public static void Str(byte[] b, int i, string s) { Encoding.Latin1.GetBytes(s).CopyTo(b, i); }

        /// <summary>A Pascal short string: a length byte, then the characters.</summary>
        public static void Short(byte[] b, int i, string s) { b[i] = (byte)s.Length; Str(b, i + 1, s); }
    }
}
